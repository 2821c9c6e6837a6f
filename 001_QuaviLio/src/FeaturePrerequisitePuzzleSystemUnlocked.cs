/*
 * Prerequisite that is met once the progression level reaches the registry's
 * "PuzzleSystemUnlockLevel" value. It checks once after the session's post-init event. If unmet,
 * it watches level changes; on the first change that meets it, it stops watching and asks the base
 * class to try unlocking the feature.
 */
using UnityEngine;

public class FeaturePrerequisitePuzzleSystemUnlocked : FeaturePrerequisite
{
	public override bool IsMet
	{
		get
		{
			return MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= NamedValueRegistry.Root.get_int("PuzzleSystemUnlockLevel");
		}
	}

	private void Awake()
	{
		CoinDozerSessionManager.on_post_init_event += on_post_init_listener;
	}

	private void OnDestroy()
	{
		Progression.on_level_change_event -= on_level_change_listener;
	}

	private void on_post_init_listener()
	{
		init();
		// Unsubscribing after the first call makes the setup run only once.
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
}
