/*
 * Configures one mini game reward: the RewardBase to grant, its display data and its draw weight.
 * WeightedChance adds a bonus from BonusSystem to the serialized base weight, so a weight of 1
 * with a bonus of 0.5 draws as 1.5; an empty bonus identifier adds 0. The Awake checks run only in
 * the editor.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class MiniGameReward : MonoBehaviour
{
	public RewardBase Reward { get { return m_reward; } }
	[SerializeField] private RewardBase m_reward;

	public float WeightedChance { get { return m_reward_weight + AdditionalWeightBonus; } }
	[SerializeField] private float m_reward_weight = 1.0f;
	[SerializeField] private string m_additional_weight_bonus_identifier = string.Empty;
	
	public float AdditionalWeightBonus
	{
		get
		{
			if (string.IsNullOrEmpty(m_additional_weight_bonus_identifier))
			{
				return 0;
			}
			return Convert.ToSingle(BonusSystem.Instance.get_bonus_value(m_additional_weight_bonus_identifier));
		}
	}

	public UISprite Graphic { get { return m_sprite; } }
	[SerializeField] private UISprite m_sprite;

	public string Description { get { return m_reward_description; } }
	[SerializeField] private string m_reward_description = string.Empty;

	public GameObject RewardIconPrefab { get { return m_reward_icon_prefab; } }
	[SerializeField] private GameObject m_reward_icon_prefab;

	public string MetricsIdentifier { get { return m_metrics_identifier; } }
	[SerializeField] private string m_metrics_identifier = string.Empty;

	private void Awake()
	{
		validity_checks();
	}

	/// <summary>
	/// The checks run only when UNITY_EDITOR is defined.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_reward == null)
		{
			Debug.LogError("Reward is null", this);
		}

		if (m_sprite == null && m_reward_icon_prefab == null)
		{
			Debug.LogError("Sprite and reward icon prefab are null", this);
		}
	}
}
