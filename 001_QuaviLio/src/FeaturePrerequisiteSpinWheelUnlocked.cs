/*
 * Prerequisite that is met when the spin wheel manager reports it is unlocked. It is checked after
 * session post-init and, if unmet, rechecked on each level change until it holds; it then
 * unsubscribes and asks the base class to unlock the feature.
 */
using UnityEngine;

public class FeaturePrerequisiteSpinWheelUnlocked : FeaturePrerequisite
{
	public override bool IsMet
	{
		get
		{
			return MonoBehaviourSingleton<SpinWheelManager>.Instance.IsUnlocked;
		}
	}

	private void Awake()
	{
		CoinDozerSessionManager.on_post_init_event += on_post_init_listener;
	}

	private void on_post_init_listener()
	{
		init();
		CoinDozerSessionManager.on_post_init_event -= on_post_init_listener;
	}

	protected override void init()
	{
		if (!IsMet)
		{
			Progression.on_level_change_event += on_level_change_listener;
		}
	}

	private void on_level_change_listener(int new_level, int old_level)
	{
		if (IsMet)
		{
			Progression.on_level_change_event -= on_level_change_listener;
			unlock_feature_if_all_prerequisites_met(base.gameObject);
		}
	}

	private void OnDestroy()
	{
		Progression.on_level_change_event -= on_level_change_listener;
	}
}
