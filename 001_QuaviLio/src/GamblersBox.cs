using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;

// Main script controller for the Gamblers Box mini game
public class GamblersBox : MonoBehaviour
{
	//------------------------------------------------------------------------//
	// CONSTANTS
	//------------------------------------------------------------------------//
	private const string ANIM_INTRO_NAME = "GamblerUI_Intro";
	private const string ANIM_REWARD_NAME = "GamblerUI_rewardAnimation";

	//------------------------------------------------------------------------//
	// INSPECTOR PROPERTIES
	//------------------------------------------------------------------------//
	[SerializeField] GamblersBoxSlot m_flyoff_slot;
	[SerializeField] UIPanel         m_clipping_panel;
	[SerializeField] UILabel         m_reward_description_label;
	[SerializeField] Animation       m_animations;
	[SerializeField] int   m_max_slots_to_pass                  = 15;
	[SerializeField] float m_x_amount_to_shift_left_per_frame   = 15;
	[SerializeField] float m_x_distance_between_sprites         = 120;
	// Min and max sprite sizes when they are the furthest and closest to their start points respectively
	[SerializeField] float m_min_sprite_scaling = 90;
	[SerializeField] float m_max_sprite_scaling = 111;

	//------------------------------------------------------------------------//
	// EVENTS
	//------------------------------------------------------------------------//
	public event Action on_box_visible_event;
	public event Action on_coin_flyoff_complete_event;

	//------------------------------------------------------------------------//
	// MEMBERS
	//------------------------------------------------------------------------//
	bool           m_showing_box = false;
	[SerializeField] GamblersBoxSlot[]  m_gambler_slots = new GamblersBoxSlot[5];
	public GamblersBoxSlot[] Slots
	{
		get
		{
			return m_gambler_slots;
		}
	}

	Bounds m_clipping_bounds = new Bounds();
	Sound.SoundFX[] m_tick_sounds = new Sound.SoundFX[]
	{
		Sound.SoundFX.CasinoChanceChipTick1,
		Sound.SoundFX.CasinoChanceChipTick2,
		Sound.SoundFX.CasinoChanceChipTick3,
		Sound.SoundFX.CasinoChanceChipTick4,
		Sound.SoundFX.CasinoChanceChipTick5
	};

	//------------------------------------------------------------------------//
	// Initialization
	//------------------------------------------------------------------------//
	void Awake()
	{
		// The clip region's z and w are its width and height, so these bounds span the visible
		// window centred on the panel; scaling and fall-off checks both measure against them.
		m_clipping_bounds = new Bounds(m_clipping_panel.cachedTransform.localPosition,
			new Vector3(m_clipping_panel.baseClipRegion.z, m_clipping_panel.baseClipRegion.w, 1));
	}

	//------------------------------------------------------------------------//
	// Tests for validity
	//------------------------------------------------------------------------//
	[ConditionalAttribute("UNITY_EDITOR")]
	void validity_checks()
	{
		Utility.serialized_field_null_check(this);
	}

	//------------------------------------------------------------------------//
	// PUBLIC METHODS
	//------------------------------------------------------------------------//
	public void show_box()
	{
		// Guards against re-entry, since a second call would reset slots and restart the intro
		// mid-animation.
		if (m_showing_box) return;

		m_showing_box = true;
		gameObject.SetActive(true);
		reset_all_slots();
		m_animations.Play(ANIM_INTRO_NAME);
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoChanceChipStart);
	}

	public void hide_box()
	{
		m_showing_box = false;
	}

	void reset_all_slots()
	{
		// Clear the description label so when it shows up on the minigame box, it is empty
		m_reward_description_label.text = string.Empty;
		foreach (GamblersBoxSlot slot in Slots)
		{
			slot.gameObject.SetActive(true);
			slot.reset();
		}

		// Flyoff slot is hidden until it is to be used
		m_flyoff_slot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Slot i receives reward i, so available_rewards must not hold more entries than Slots or the
	/// indexing throws.
	/// </summary>
	public void start_cycling_reel(List<MiniGameReward> available_rewards, string winning_reward_identifier)
	{
		LinkedList<GamblersBoxSlot> box_slot_queue = new LinkedList<GamblersBoxSlot>();
		// Set up the rewards in the box slots
		for (int i = 0; i < available_rewards.Count; ++i)
		{
			GamblersBoxSlot slot = Slots[i];
			slot.reset();
			slot.RewardIdentifier = available_rewards[i].Reward.Identifier;
			RewardChanceChipCoinShower coin_reward = available_rewards[i].Reward as RewardChanceChipCoinShower;
			if (coin_reward != null)
			{
				string formatted_currency_amount = coin_reward.CurrentRewardAmount.ToString();
				slot.Description = coin_reward.IsJackpot ? "Jackpot" : formatted_currency_amount + " Coins";
				slot.RewardAmountLabel.text = coin_reward.IsJackpot ? string.Empty : formatted_currency_amount;
			}
			slot.set_sprite_data(available_rewards[i].Graphic);
			box_slot_queue.AddLast(slot);
		}

		// Register for event listening
		GamblersBoxNeedleCollision.on_gamblers_box_slot_trigger_event += on_gamblers_box_slot_trigger_listener;

		StartCoroutine(start_cycling_coroutine(box_slot_queue, winning_reward_identifier));
	}

	IEnumerator start_cycling_coroutine(LinkedList<GamblersBoxSlot> box_slot_queue, string winning_reward_identifier)
	{
		// The same vector is passed into each pass, but adjust_all_slots overwrites its copy per
		// slot, so this starting size has no lasting effect.
		Vector3 sprite_scaling = new Vector3(m_max_sprite_scaling, m_max_sprite_scaling, 1);
		int num_slots_to_fall_off = 0;
		// Counts wraparounds, not frames: with 15 and 5 slots, the reel turns three full times
		// before it starts looking for the winner.
		while (num_slots_to_fall_off < m_max_slots_to_pass)
		{
			bool did_slot_fall_off = cycle_reel_internal(box_slot_queue, sprite_scaling, m_x_amount_to_shift_left_per_frame, false, winning_reward_identifier);
			if (did_slot_fall_off)
			{
				++num_slots_to_fall_off;
			}

			yield return new WaitForEndOfFrame();
		}

		// Hands off to a second coroutine rather than looping here, so the fast phase and the
		// search-and-slowdown phase stay separate.
		StartCoroutine(finish_cycling_coroutine(box_slot_queue, winning_reward_identifier));

		yield break;
	}

	IEnumerator finish_cycling_coroutine(LinkedList<GamblersBoxSlot> box_slot_queue, string winning_reward_identifier)
	{
		Vector3 sprite_scaling = new Vector3(m_max_sprite_scaling, m_max_sprite_scaling, 1);

		// Pass the slots until we reach the winning reward
		bool winning_reward_fell_off = false;
		while (!winning_reward_fell_off)
		{
			// Keeps full speed until the winning slot itself wraps to the back; if no slot carries
			// the winning identifier this loop never ends.
			winning_reward_fell_off = cycle_reel_internal(box_slot_queue, sprite_scaling, m_x_amount_to_shift_left_per_frame, true, winning_reward_identifier);

			yield return new WaitForEndOfFrame();
		}

		// Slow down the reel gradually until winning reward is centered in the box
		GamblersBoxSlot winning_slot = box_slot_queue.Last.Value;
		float winning_slot_starting_distance = winning_slot.CachedTransform.localPosition.x;
		bool stop_spinning = false;
		while (!stop_spinning)
		{
			// Runs from 0 at the start distance to 1 at the centre, so the step eases from full
			// speed down to 1 unit per frame. With start 300 and x 150, the step is the midpoint
			// of 15 and 1, which is 8.
			float distance_parameter = 1 - winning_slot.CachedTransform.localPosition.x / winning_slot_starting_distance;
			float decreasing_x_shift_amount = Mathf.Lerp(m_x_amount_to_shift_left_per_frame, 1, distance_parameter);
			stop_spinning = slowdown_reel(box_slot_queue, sprite_scaling, decreasing_x_shift_amount, winning_slot);

			yield return new WaitForEndOfFrame();
		}

		// Play animation to flyoff winning slot
		play_flyoff_animation(winning_slot);

		// Remove listener
		GamblersBoxNeedleCollision.on_gamblers_box_slot_trigger_event -= on_gamblers_box_slot_trigger_listener;

		yield break;
	}

	bool cycle_reel_internal(LinkedList<GamblersBoxSlot> box_slot_queue, Vector3 sprite_scaling, float x_amount_to_shift_left_per_frame, bool in_finish_mode, string winning_reward_identifier)
	{
		// Adjust box slot queue
		adjust_all_slots(box_slot_queue, sprite_scaling, x_amount_to_shift_left_per_frame);

		// Check if the current front slot is no longer visible, and handle it if it is
		GamblersBoxSlot falloff_slot = handle_slot_falling_off(box_slot_queue);
		if (falloff_slot != null)
		{
			if (!in_finish_mode)
			{
				return true;
			}
			else
			{
				if (falloff_slot.RewardIdentifier == winning_reward_identifier)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		return false;
	}

	bool slowdown_reel(LinkedList<GamblersBoxSlot> box_slot_queue, Vector3 sprite_scaling, float x_amount_to_shift_left_per_frame, GamblersBoxSlot winning_slot)
	{
		// Adjust box slot queue
		adjust_all_slots(box_slot_queue, sprite_scaling, x_amount_to_shift_left_per_frame);

		// Check if the winning slot is near center, and stop the cycling if it
		float winning_slot_x = winning_slot.CachedTransform.localPosition.x;
		// Once the slot overshoots past the centre, shifting by the negative overshoot moves
		// everything right so the winner lands exactly at 0.
		if (winning_slot_x < 0)
		{
			adjust_all_slots(box_slot_queue, sprite_scaling, -winning_slot_x);
			return true;
		}
		else
		{
			handle_slot_falling_off(box_slot_queue);
			return false;
		}
	}

	void adjust_all_slots(LinkedList<GamblersBoxSlot> box_slot_queue, Vector3 sprite_scaling, float x_amount_to_shift_left_per_frame)
	{
		foreach (GamblersBoxSlot slot in box_slot_queue)
		{
			// Shift box slot to the left
			Vector3 new_shift_position = slot.CachedTransform.localPosition;
			new_shift_position.x -= x_amount_to_shift_left_per_frame;

			// Scaling the sprite when it appears/disappears into/from the box
			float scaling_parameter = 1 - Mathf.Abs(slot.CachedTransform.localPosition.x / m_clipping_bounds.extents.x);
			float new_sprite_size = Mathf.Lerp(m_min_sprite_scaling, m_max_sprite_scaling, scaling_parameter);
			sprite_scaling.Set(new_sprite_size, new_sprite_size, 1);

			// Set the new positions/transforms
			slot.CachedTransform.localPosition = new_shift_position;
			slot.Sprite.cachedTransform.localScale = sprite_scaling;

			// Update the alpha based on the scaling/distance parameter
			slot.Sprite.alpha = scaling_parameter;
			slot.RewardAmountLabel.alpha = scaling_parameter;
		};
	}

	GamblersBoxSlot handle_slot_falling_off(LinkedList<GamblersBoxSlot> box_slot_queue)
	{
		// Get first slot
		GamblersBoxSlot falloff_slot = box_slot_queue.First.Value;

		// Compare bounds between the first slot and the mask
		float min_x_clip_bounds = m_clipping_bounds.min.x;
		// A slot wraps only when its right edge has fully left the left clip edge, so it is never
		// seen jumping.
		if (falloff_slot.Bounds.max.x < min_x_clip_bounds)
		{
			// Move the box slot to the position after the last slot, and remove it from its position in the queue and re-insert it at the back
			GamblersBoxSlot new_last_slot = box_slot_queue.Last.Value;
			box_slot_queue.RemoveFirst();

			Vector3 new_position = new_last_slot.CachedTransform.localPosition;
			// Placing the wrapped slot one spacing past the current last slot keeps the gaps even
			// without re-reading the rest of the reel.
			new_position.x += m_x_distance_between_sprites;
			falloff_slot.CachedTransform.localPosition = new_position;

			box_slot_queue.AddLast(falloff_slot);
			return falloff_slot;
		}

		return null;
	}

	void play_flyoff_animation(GamblersBoxSlot winning_slot)
	{
		// Replace flyoff slot sprite with winning slot sprite
		m_flyoff_slot.Sprite.atlas = winning_slot.Sprite.atlas;
		m_flyoff_slot.Sprite.spriteName = winning_slot.Sprite.spriteName;
		m_flyoff_slot.RewardAmountLabel.text = winning_slot.RewardAmountLabel.text;

		// For animation purpose, replace current box slot with a transparent flyoff slot from corresponding prefab
		m_flyoff_slot.gameObject.SetActive(true);
		// The real slot is hidden so that only the animated copy is visible during the reward
		// animation.
		winning_slot.gameObject.SetActive(false);
		m_animations.Play(ANIM_REWARD_NAME);
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoChanceChipFlyoff);
	}

	//------------------------------------------------------------------------//
	// EVENT LISTENERS
	//------------------------------------------------------------------------//
	void on_gamblers_box_slot_trigger_listener(GamblersBoxSlot slot)
	{
		m_reward_description_label.text = slot.Description;
		// Plays one tick variant chosen at random per slot passing the needle, to avoid a
		// repeating sound.
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(m_tick_sounds.get_random_entry());
	}

	/// <summary>
	/// Called from outside, presumably by the intro animation's end, to tell listeners the box is
	/// ready to spin.
	/// </summary>
	public void box_tween_complete_receiver()
	{
		if (on_box_visible_event != null)
		{
			on_box_visible_event();
		}
	}

	public void coin_flyoff_complete_receiver()
	{
		if (on_coin_flyoff_complete_event != null)
		{
			on_coin_flyoff_complete_event();
		}
	}
}
