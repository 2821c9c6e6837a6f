/*
 * Prerequisite that is met while the scratch-off system is enabled and not force-disabled. It is
 * checked after session post-init and then rechecked only on level changes, so a flag change is
 * noticed at the next level change.
 */
using UnityEngine;

public class FeaturePrerequisiteScratchOffUnlocked : FeaturePrerequisite
{
	public override bool IsMet
	{
		get
		{
			if (ScratchOffManager.SystemEnabled && !ScratchOffManager.SystemForceDisabled)
			{
				return true;
			}
			return false;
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
		// Removing a handler that was never added does nothing, so this is harmless when init
		// found the prerequisite already met.
		Progression.on_level_change_event -= on_level_change_listener;
	}
}
