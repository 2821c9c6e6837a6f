/*
 * Prerequisite that is met while the progression level lies between m_xp_min_level and
 * m_xp_max_level, as MathHelper.within judges it. The default maximum of int.MaxValue leaves only
 * the minimum in effect. If unmet after session post-init, it rechecks on each level change and
 * stops listening once met.
 */
using UnityEngine;

public class FeaturePrerequisiteXpLevel : FeaturePrerequisite
{
	[SerializeField]
	private int m_xp_min_level;

	[SerializeField]
	private int m_xp_max_level = int.MaxValue;

	public int XpMinLevel
	{
		get
		{
			return m_xp_min_level;
		}
		// Setting the range does not re-run init, so an existing level subscription stays as it
		// is.
		set
		{
			m_xp_min_level = value;
		}
	}

	public int XpMaxLevel
	{
		get
		{
			return m_xp_max_level;
		}
		set
		{
			m_xp_max_level = value;
		}
	}

	public override bool IsMet
	{
		get
		{
			return MathHelper.within(MonoBehaviourSingleton<Progression>.Instance.CurrentLevel, m_xp_min_level, m_xp_max_level);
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
