/*
 * Met while the player's level for the configured bonus type lies within the min-max range, read
 * from the bonus system on each IsMet query; it hooks the session manager's post-init event to run
 * the init hook.
 */
using UnityEngine;

public class FeaturePrerequisiteBonusLevel : FeaturePrerequisite
{
	//-------------------------Serialized Attributes-------------------------
	[SerializeField] private int m_min_bonus_level = 0;
	[SerializeField] private string m_bonus_type = string.Empty;
	/// <summary>
	/// With this default cap, the range is in effect bounded only from below.
	/// </summary>
	[SerializeField] private int m_max_bonus_level = int.MaxValue;

	//----------------------------Public Interface----------------------------
	public string BonusType
	{
		get { return m_bonus_type; }
	}

	public int MinBonusLevel
	{
		get { return m_min_bonus_level; }
	}

	public int MaxBonusLevel
	{
		get { return m_max_bonus_level; }
	}

	public override bool IsMet
	{
		get
		{
			int bonus_level = MonoBehaviourSingleton<BonusSystem>.Instance.get_bonus_level(m_bonus_type);
			bool within_bonus_range = MathHelper.within(bonus_level, m_min_bonus_level, m_max_bonus_level);
			return within_bonus_range;
		}
	}

	//----------------------------MonoBehaviour Implementation----------------------------
	private void Awake()
	{
		CoinDozerSessionManager.on_post_init_event += on_post_init_listener;
	}

	//----------------------------Event Listeners----------------------------
	private void on_post_init_listener()
	{
		init();
		// Removing itself here keeps later post-init events from calling init again.
		CoinDozerSessionManager.on_post_init_event -= on_post_init_listener;
	}
}
