/*
 * Drives the daily-quest reward dialog by publishing its state as named values and reacting to two
 * registered button callbacks. Awake registers both callbacks and creates one flag set plus five
 * reward slots, each holding an object, amount, rarity and caption. A caller fills the slots
 * through set_values. Update then raises the tap-to-open flag after an idle delay. Opening plays
 * animations and, once the open clip's length has passed, marks the box opened so Update can raise
 * the tap-to-claim flag after a second delay. The open and claim clicks are forwarded to listeners
 * through static events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script for handling the Daily Quests reward dialog
/// </summary>
public class DailyQuestRewardDialogUI : MonoBehaviour, ICallbackProvider, INamedValueProvider
{
	public static event System.Action on_open_chest_clicked_event;

	public static event System.Action on_claim_rewards_clicked_event;

	[SerializeField] UnityEngine.Animation m_open_animation;
	[SerializeField] AnimationClip[] m_open_animation_clips;

	[SerializeField] Animation[] m_open_chest_animations;
	[SerializeField] AnimationClip m_open_chest_animation_clip;

	[SerializeField] float m_tap_to_open_idle_time = 2.0f;
	[SerializeField] float m_tap_to_claim_idle_time = 2.0f;
	/// <summary>
	/// Each per-slot array is sized to MAX_NUM_POSSIBLE_REWARDS, and register_named_values fills
	/// every entry, so set_values must not run before Awake.
	/// </summary>
	NamedValueObject[] m_reward_objects = new NamedValueObject[MAX_NUM_POSSIBLE_REWARDS];
	NamedValueString[] m_reward_texts = new NamedValueString[MAX_NUM_POSSIBLE_REWARDS];
	NamedValueInt[] m_reward_amounts = new NamedValueInt[MAX_NUM_POSSIBLE_REWARDS];
	NamedValueInt[] m_reward_rarity_values = new NamedValueInt[MAX_NUM_POSSIBLE_REWARDS];
	NamedValueInt m_coin_reward_amount;
	NamedValueBool m_box_opened;
	NamedValueBool m_tap_to_open_enabled;
	NamedValueBool m_tap_to_claim_enabled;
	int m_current_num_rewards;
	bool m_box_open_started;
	float m_time_since_display;
	/// <summary>
	/// This also picks the clip set_values samples and bounds which clip index opening can use.
	/// </summary>
	const int MAX_NUM_POSSIBLE_REWARDS = 5;

	#region ICallbackProvider implementation

	/// <exclude />
	public void register_callbacks(bool for_validation = false)
	{
		DefaultCallbackRegistry.Instance.register_callback("DailyQuests.OnOpenBoxButtonClicked", on_open_box_clicked);
		DefaultCallbackRegistry.Instance.register_callback("DailyQuests.on_claim_rewards_button_clicked", on_claim_rewards_button_clicked);
	}

	#endregion

	#region INamedValueProvider implementation

	/// <exclude />
	public void register_named_values()
	{
		m_tap_to_open_enabled = NamedValueRegistry.Root.set_bool("DailyQuests.TapToOpenEnabled", false);
		m_tap_to_claim_enabled = NamedValueRegistry.Root.set_bool("DailyQuests.TapToClaimEnabled", false);
		m_box_opened = NamedValueRegistry.Root.set_bool("DailyQuests.BoxOpened", false);
		m_coin_reward_amount = NamedValueRegistry.Root.set_int("DailyQuests.CoinRewardAmount", 0);

		// The registered keys are numbered from 1 ("RewardObject_1" … "RewardObject_5") while the
		// arrays are indexed from 0.
		for (int i = 0; i < MAX_NUM_POSSIBLE_REWARDS; ++i)
		{
			m_reward_objects[i] = NamedValueRegistry.Root.set_object("DailyQuests.RewardObject_" + (i + 1), null);
			m_reward_rarity_values[i] = NamedValueRegistry.Root.set_int("DailyQuests.RewardRarity_" + (i + 1), 0);
			m_reward_amounts[i] = NamedValueRegistry.Root.set_int("DailyQuests.RewardAmount_" + (i + 1), 0);
			m_reward_texts[i] = NamedValueRegistry.Root.set_string("DailyQuests.RewardText_" + (i + 1), string.Empty);
		}
	}

	#endregion

	void Awake()
	{
		register_callbacks();
		register_named_values();
	}

	public void set_values(int num_coins, List<SaveableRewardInfo> rewards)
	{
		// Samples the clip at index 4, the one opening uses for five rewards, at time 0 to put the
		// dialog's pose at that clip's first frame before new rewards are shown.
		m_open_animation[m_open_animation_clips[MAX_NUM_POSSIBLE_REWARDS - 1].name].clip.SampleAnimation(gameObject, 0.0f);

		m_box_open_started = false;
		m_box_opened.set_value(false);
		m_tap_to_claim_enabled.set_value(false);
		m_coin_reward_amount.set_value(num_coins);

		for (int i = 0; i < MAX_NUM_POSSIBLE_REWARDS; ++i)
		{
			// Slots past the list's end are cleared so values from an earlier display do not
			// linger. For two rewards, slots 3 to 5 are emptied and m_current_num_rewards ends at
			// 2.
			if (rewards.Count <= i)
			{
				m_reward_objects[i].set_value(null);
				m_reward_amounts[i].set_value(0);
				m_reward_rarity_values[i].set_value(0);
				m_reward_texts[i].set_value(string.Empty);
			}
			else
			{
				GameObject go = rewards[i].Reward.gameObject;
				go.transform.localPosition = MathHelper.VECTOR3_ZERO;
				m_reward_objects[i].set_value(go);
				m_reward_amounts[i].set_value(rewards[i].NumToSpawn);
				m_reward_rarity_values[i].set_value((int)rewards[i].Rarity);
				// For example, NumToSpawn 3 and DisplayName "Gem" give "3 Gems", while NumToSpawn
				// 1 gives just "Gem".
				m_reward_texts[i].set_value(string.Format("{0}{1}{2}",
														rewards[i].NumToSpawn > 1? rewards[i].NumToSpawn.ToString() + " " : string.Empty,
														rewards[i].DisplayName,
														rewards[i].NumToSpawn > 1? "s" : string.Empty));
				m_current_num_rewards = i + 1;
			}
		}
	}

	void Update()
	{
		// The same timer serves both phases. Each time it reaches the threshold it sets the flag
		// and restarts from zero, and the flag stays true until set_values or a click clears it.
		if (!m_box_open_started)
		{
			m_time_since_display += Time.deltaTime;
			if (m_time_since_display >= m_tap_to_open_idle_time)
			{
				m_tap_to_open_enabled.set_value(true);
				m_time_since_display = 0.0f;
			}
		}
		// we use an elseif here, because if we just opened the box,
		// we don't want to start listening to claim clicks right away,
		// we want to wait until the user sees the items
		else if (m_box_opened.get_value())
		{
			m_time_since_display += Time.deltaTime;
			if (m_time_since_display >= m_tap_to_claim_idle_time)
			{
				m_tap_to_claim_enabled.set_value(true);
				m_time_since_display = 0.0f;
			}
		}
	}

	/// <exclude/>
	public void on_open_box_clicked(int index, GameObject button)
	{
		// Repeated taps are ignored until set_values clears m_box_open_started.
		if (m_box_open_started)
		{
			return;
		}

		m_box_open_started = true;

		m_tap_to_open_enabled.set_value(false);

		// we use an event, so callbacks can easily be registered to trigger when this button is clicked
		if (on_open_chest_clicked_event != null)
		{
			on_open_chest_clicked_event();
		}

		// ActiveTier is used directly as an index, so there must be one chest animation per tier.
		m_open_chest_animations[MonoBehaviourSingleton<DailyQuestManager>.Instance.ActiveTier].Play(m_open_chest_animation_clip.name, PlayMode.StopAll);

		// The clip is chosen by reward count. Three rewards play clip index 2.
		m_open_animation.Play(m_open_animation_clips[m_current_num_rewards - 1].name, PlayMode.StopAll);

		// we want to wait until the box is open to show the rewards,
		// so the numbers count up after the rewards are present
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.ScratchOffLowLevelChestOpen);
		// opened_box runs only after the chosen clip's length, so the claim timer in Update does
		// not start until the open animation finishes.
		GameHelper.wait_to_call(this, opened_box, m_open_animation_clips[m_current_num_rewards - 1].length);
	}

	/// <exclude/>
	void opened_box()
	{
		m_box_opened.set_value(true);
	}

	void on_claim_rewards_button_clicked(int index, GameObject button)
	{
		if (on_claim_rewards_clicked_event != null)
		{
			on_claim_rewards_clicked_event();
		}
	}
}
