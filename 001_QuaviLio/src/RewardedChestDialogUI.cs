using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Displays a dialog with configurable background and box.
/// </summary>
public class RewardedChestDialogUI : MonoBehaviour, ICallbackProvider, INamedValueProvider
{
	[SerializeField] private Animation m_open_animation;				      // Animation reference
	[SerializeField] private AnimationClip[] m_open_animation_clips;	      // Clip array
	[SerializeField] private AnimationClip m_chest_idle_animation;			  // Idle animation clip
	[SerializeField] private AnimationClip m_chest_open_animation;			  // Open animation clip
	/// <summary>
	/// Seconds between the start of display and the tap-to-open prompt appearing.
	/// </summary>
	[SerializeField] private float m_tap_to_open_idle_time = 2f;		      // tap to open idle time (t = 0)
	[SerializeField] private float m_tap_to_claim_idle_time = 2f;		      // tap to claim idle time (t = 0)

	// Named Values
	private NamedValueBool m_back_button_enabled;							  // Enable back button named Value
	private NamedValueInt m_coin_reward_amount;						          // Coin reward amount
	private NamedValueInt m_seasonal_coin_reward_amount;					  // Seasonal Coin amount
	private NamedValueBool m_box_opened;                                      // Determines if the box has been opened - used to intermediate animations and reward display
	private NamedValueBool m_tap_to_open_enabled;						      // tap to open visibility
	private NamedValueBool m_tap_to_claim_enabled;						      // tap to claim visibility
	private NamedValueTexture m_background;									  // Background named value
	private NamedValueObject m_chest_object;								  // Chest object
	private NamedValueString m_chest_animation_clip;					      // Animation clip name

	// Rewards
	private NamedValueObject[] m_reward_objects = new NamedValueObject[5];	  // Array of reward 3d models
	private NamedValueString[] m_reward_texts = new NamedValueString[5];	  // Array of reward text
	private NamedValueInt[] m_reward_amounts = new NamedValueInt[5];	      // Array of reward amounts
	private NamedValueInt[] m_reward_rarity_values = new NamedValueInt[5];	  // Array of reward rarity values

	// Internal
	private Chest m_current_chest;
	private int m_current_num_rewards;
	private bool m_box_open_started;
	private float m_time_since_display;

	// Static events
	public static event System.Action<RewardedChestSource, string> on_claim_reward_back_button_clicked_event;
	public static event System.Action<RewardedChestSource, string> on_open_chest_clicked_event;
	public static event System.Action<RewardedChestSource, string> on_claim_rewards_clicked_event;

	/// <summary>
	/// Callback registry
	/// </summary>
	public void register_callbacks(bool for_validation = false)
	{
		DefaultCallbackRegistry.Instance.register_callback("RewardedChest.OnBackButtonClicked", new CallbackRegistryDelegate(on_back_button_clicked));
		DefaultCallbackRegistry.Instance.register_callback("RewardedChest.OnOpenBoxButtonClicked", new CallbackRegistryDelegate(on_open_box_clicked));
		DefaultCallbackRegistry.Instance.register_callback("RewardedChest.on_claim_rewards_button_clicked", new CallbackRegistryDelegate(on_claim_rewards_button_clicked));
	}

	/// <summary>
	/// Named values registry
	/// </summary>
	public void register_named_values()
	{
		//Root
		m_back_button_enabled = NamedValueRegistry.Root.set_bool("RewardedChest.BackButtonEnabled", false);
		m_tap_to_open_enabled = NamedValueRegistry.Root.set_bool("RewardedChest.TapToOpenEnabled", false);
		m_tap_to_claim_enabled = NamedValueRegistry.Root.set_bool("RewardedChest.TapToClaimEnabled", false);
		m_box_opened = NamedValueRegistry.Root.set_bool("RewardedChest.BoxOpened", false);
		m_background = NamedValueRegistry.Root.set_texture("RewardedChest.Background", null);
		m_chest_object = NamedValueRegistry.Root.set_object("RewardedChest.ChestObject", null);
		// Reads the idle clip name during Awake, so the idle clip must be assigned before this
		// object awakes.
		m_chest_animation_clip = NamedValueRegistry.Root.set_string("RewardedChest.ChestAnimation", m_chest_idle_animation.name);
		m_coin_reward_amount = NamedValueRegistry.Root.set_int("RewardedChest.CoinRewardAmount", 0);
		m_seasonal_coin_reward_amount = NamedValueRegistry.Root.set_int("RewardedChest.SeasonalCoinRewardAmount", 0);

		// Rewards
        for (int i = 0; i < 5; i++)
        {
            m_reward_objects[i] = NamedValueRegistry.Root.set_object("RewardedChest.RewardObject_" + (i + 1), null);
			m_reward_rarity_values[i] = NamedValueRegistry.Root.set_int("RewardedChest.RewardRarity_" + (i + 1), 0);
			m_reward_amounts[i] = NamedValueRegistry.Root.set_int("RewardedChest.RewardAmount_" + (i + 1), 0);
			m_reward_texts[i] = NamedValueRegistry.Root.set_string("RewardedChest.RewardText_" + (i + 1), string.Empty);
        }
	}

	/// <summary>
	/// Set up registries
	/// </summary>
	private void Awake()
	{
		register_callbacks();
		register_named_values();
	}

	/// <summary>
	/// Initializes the chest data.
	/// </summary>
	public void set_values(int num_coins, int num_seasonal_coins, List<SaveableRewardInfo> rewards, Chest chest)
	{
		// Save chest info
		m_current_chest = chest;

		// Setup Animation
		m_open_animation[m_open_animation_clips[4].name].clip.SampleAnimation(this.gameObject, 0f);

		// Enable back button based on user settings
		m_back_button_enabled.set_value(chest.AllowBackButton);
        // Reset here so a reused dialog can be opened again, since on_open_box_clicked ignores
        // clicks once this is set.
        m_box_open_started = false;
        m_box_opened.set_value(false);
        m_tap_to_claim_enabled.set_value(false);
        m_chest_animation_clip.set_value(m_chest_idle_animation.name);

		// Enable coin reward
		m_coin_reward_amount.set_value(num_coins);

		// Enable seasonal coin rewards
		if (SeasonalContentManager.Instance.IsPhaseActive && MachineProxy.CurrentMachine.Identifier != "Casino")
		{
			m_seasonal_coin_reward_amount.set_value(num_seasonal_coins);
		}
		else
		{
			m_seasonal_coin_reward_amount.set_value(0);
		}

		// Set background
		m_background.set_value(chest.RewardBackground);

		// Set Chest
		m_chest_object.set_value(chest.ChestObject);

		// Create the rewards
		for (int i = 0; i < 5; i++)
		{
			// Slots past the reward count are blanked so a previous chest's rewards don't linger.
			if (rewards.Count <= i)
			{
				m_reward_objects[i].set_value(null);
				m_reward_amounts[i].set_value(0);
				m_reward_rarity_values[i].set_value(0);
				m_reward_texts[i].set_value(string.Empty);
			}
			else
			{
				SaveableRewardInfo reward = rewards[i];

				GameObject obj = reward.Reward.gameObject;
				// The reward object is reparented by the UI, so its local position is zeroed to
				// sit at the slot origin.
				obj.transform.localPosition = MathHelper.VECTOR3_ZERO;

				m_reward_objects[i].set_value(obj);
				m_reward_amounts[i].set_value(reward.NumToSpawn);
				m_reward_rarity_values[i].set_value((int)reward.Rarity);
				// For example 3 of "Gem" reads "3 Gems" and 1 reads "Gem"; names that already end
				// in s still get another.
				m_reward_texts[i].set_value(string.Format("{0}{1}{2}", 
					reward.NumToSpawn > 1 ? reward.NumToSpawn.ToString() + " " : string.Empty,
					reward.DisplayName,
					reward.NumToSpawn > 1 ? "s" : string.Empty));

				// Only set when there is at least one reward; with an empty list it keeps its
				// previous value, and opening would index clip -1 if that value is 0.
				m_current_num_rewards = i + 1;
			}
		}
	}

	/// <summary>
	/// Rides the tap to open/claim countdowns
	/// </summary>
    private void Update()
    {
        if (!m_box_open_started)
        {
            m_time_since_display += Time.deltaTime;

			if (m_time_since_display >= m_tap_to_open_idle_time)
            {
				m_tap_to_open_enabled.set_value(true);
                // The timer resets after the prompt shows, so the value is set again every idle
                // period while unopened.
                m_time_since_display = 0f;
            }
        }
        else if (m_box_opened.get_value())
        {
			m_time_since_display += Time.deltaTime;

			if (m_time_since_display >= m_tap_to_claim_idle_time)
			{
				m_tap_to_claim_enabled.set_value(true);
                m_time_since_display = 0f;
			}
        }
    }

	/// <summary>
	/// Opens up the UI after the player clicks the box
	/// </summary>
	public void on_open_box_clicked(int index, GameObject button)
	{
		// Guards against double taps replaying the animation and firing the open event twice.
		if (m_box_open_started)
        {
            return;
        }

        m_box_open_started = true;

		// Disable buttons right away
		m_back_button_enabled.set_value(false);
        m_tap_to_open_enabled.set_value(false);

		// Notify listeners that the chest was opened
		if(on_open_chest_clicked_event != null)
		{
            on_open_chest_clicked_event(m_current_chest.Source, m_current_chest.ChestType);
		}

        // Play open animation
        m_chest_animation_clip.set_value(m_chest_open_animation.name);
        // Each reward count has its own clip: clip n-1 plays for n rewards, so at least as many
        // clips as rewards are needed.
        m_open_animation.Play(m_open_animation_clips[m_current_num_rewards - 1].name, PlayMode.StopAll);

        // If any sound file is associated with this dialog, then play it now.
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.ScratchOffLowLevelChestOpen);

		// Mark animation ended
        GameHelper.wait_to_call(this, delegate{
            // Runs after the clip length, which starts the tap-to-claim countdown in Update.
            m_box_opened.set_value(true);
        }, m_open_animation_clips[m_current_num_rewards - 1].length);
	}

	/// <summary>
	/// Fires after the player closes the dialog
	/// </summary>
	private void on_back_button_clicked(int index, GameObject button)
	{
		if(on_claim_reward_back_button_clicked_event != null)
		{
            on_claim_reward_back_button_clicked_event(m_current_chest.Source, m_current_chest.ChestType);
		}
	}

	/// <summary>
	/// Claims the player's rewards
	/// </summary>
	private void on_claim_rewards_button_clicked(int index, GameObject button)
	{
		if(on_claim_rewards_clicked_event != null)
		{
			on_claim_rewards_clicked_event(m_current_chest.Source, m_current_chest.ChestType);
		}
	}

	/// <summary>
	/// Closes the dialog via the hardware back button only while the back button is enabled
	/// </summary>
	/// <returns>if the back button press was eaten</returns>
	public bool on_hardware_back_pressed()
	{
		if (m_back_button_enabled.get_value())
		{
			MonoBehaviourSingleton<DialogManager>.Instance.close(this.gameObject);
            if (on_claim_reward_back_button_clicked_event != null)
            {
                on_claim_reward_back_button_clicked_event(m_current_chest.Source, m_current_chest.ChestType);
            }
        }
		// The press is always consumed, even when the back button is disabled and nothing happens.
		return true;
	}
}
