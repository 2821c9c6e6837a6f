/*
 * Prerequisite that chains features: it is met when the referenced FeatureLock is unlocked. If it
 * is unmet after session post-init, it listens to that lock's change event.
 */
using System.Diagnostics;
using UnityEngine;

public class FeaturePrerequisiteUnlock : FeaturePrerequisite
{
	[SerializeField]
	private FeatureLock m_feature_lock;

	public override bool IsMet
	{
		get
		{
			return !m_feature_lock.IsLocked;
		}
	}

	private void Awake()
	{
		CoinDozerSessionManager.on_post_init_event += on_post_init_listener;
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_feature_lock == null)
		{
		}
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
			m_feature_lock.on_feature_lock_change_event += on_feature_lock_change_listener;
		}
	}

	private void on_feature_lock_change_listener(bool is_locked)
	{
		// The is_locked argument is ignored; the base call rechecks every prerequisite, this one
		// included.
		unlock_feature_if_all_prerequisites_met(base.gameObject);
	}
}
