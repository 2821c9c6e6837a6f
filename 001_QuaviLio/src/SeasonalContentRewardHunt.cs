using System.Collections.Generic;

using UnityEngine;

public class SeasonalContentRewardHunt : SeasonalContentBase, INamedValueProvider 
{
	private const string SEASONAL_CONTENT_USE_SAVED_VALUES_SAVE_KEY                         = "SeasonalContentRewardHunt.UseSavedValues";
	private const string SEASONAL_CONTENT_INDEX_LIST_SAVE_KEY                               = "SeasonalContentRewardHunt.IndexList";
	private const string SEASONAL_CONTENT_REWARDS_REVEALED_LIST_SAVE_KEY                    = "SeasonalContentRewardHunt.RewardsRevealedList";
	private const string SEASONAL_CONTENT_AWAITING_CLAIM_STATE_SAVE_KEY                     = "SeasonalContentRewardHunt.AwaitingClaim";

	List<NamedValueInt> m_reward_type_active_index;
	List<NamedValueInt> m_reward_type_amounts;
	List<NamedValueBool> m_reward_displayed;
	List<int> m_randomized_indexes;

	bool m_use_saved_values;
	string m_saved_index_list = string.Empty;
	string m_saved_reveal_state = string.Empty;

	public bool ArePrizesRemaining
	{
		get
		{
			foreach (NamedValueBool reward_displayed in m_reward_displayed)
			{
				if (!reward_displayed.get_value())
				{
					return true;
				}
			}

			return false;
		}
	}
	public bool IsAwaitingClaim { get; set; }
	
	public override void init()
	{
		base.init();

		// Set up premium currency cost on re-buy button.
		NamedValueRegistry.Root.set_int("SeasonalContentRewardHunt.ReplayPremiumCurrencyCost", ABVariables.SEASONAL_CONTENT_REWARD_HUNT_REPLAY_PREMIUM_CURRENCY_COST.Value);
	}

	public override void register_named_values()
	{
		base.register_named_values();

		// All lists are sized from the active-event reward count, and slot i starts out showing
		// reward i.
		m_reward_type_active_index = new List<NamedValueInt>(MiniGameRewardCount);
		m_reward_type_amounts = new List<NamedValueInt>(MiniGameRewardCount);
		m_reward_displayed = new List<NamedValueBool>(MiniGameRewardCount);
		m_randomized_indexes = new List<int>(MiniGameRewardCount);
		
		for (int i = 0; i < MiniGameRewardCount; ++i)
		{
			m_randomized_indexes.Add(i);

			m_reward_type_active_index.Add(NamedValueRegistry.Root.set_int(string.Format("SeasonalContentRewardHunt.Item{0}.RewardIndex", i), i));
			m_reward_type_amounts.Add(NamedValueRegistry.Root.set_int(string.Format("SeasonalContentRewardHunt.Reward{0}.Amount", i), 0));
			m_reward_displayed.Add(NamedValueRegistry.Root.set_bool(string.Format("SeasonalContentRewardHunt.Item{0}.RewardDisplayed", i), false));
		}

		// Placeholder cost until init writes the configured value.
		NamedValueRegistry.Root.set_int("SeasonalContentRewardHunt.ReplayPremiumCurrencyCost", 0); // Set default before player getting into scene.

		// Only want to register named values if game is not playing
		if (!Application.isPlaying)
		{
			// Outside play mode only, so the editor can list the dialog's named values.
			DialogSeasonalContentRewardHunt dialog = m_seasonal_content_dialog.GetComponent<DialogSeasonalContentRewardHunt>();
			if (dialog != null)
			{
				dialog.register_named_values(this);
			}
		}
	}

	public override GameObject open_reward_minigame()
	{
		// Precalculate reward values
		for (int i = 0; i < MiniGameRewardCount; ++i)
		{
			m_reward_type_amounts[i].set_value(CurrentMiniGameRewards[i].get_reward_amount(0));
		}

		// Resumes a saved board when one exists. Otherwise it reshuffles, for example on first
		// play or after close.
		if (m_use_saved_values && m_saved_index_list != string.Empty)
		{
			setup_saved_game();
		}
		else
		{
			setup_random_game();
		}

		// Set after setup so later saves keep this board until close_reward_minigame resets it.
		m_use_saved_values = true;

		// We must do this before the parent is called otherwise the pre-state for the game doesn't work
		GameObject dialog = base.open_reward_minigame();

		return dialog;
	}
	
	// Virtual callback to use for when the dialog sets up (since some dialogs take screen filler time!)
	protected override void on_after_reward_minigame_opened()
	{
		// We must do this after opening the game so that it runs and lets the dialog set up
		DialogSeasonalContentRewardHunt dialog = m_seasonal_content_dialog.GetComponent<DialogSeasonalContentRewardHunt>();
		if (dialog != null)
		{
			dialog.setup_game_state(this);
		}

		base.on_after_reward_minigame_opened();
	}

	public override void close_reward_minigame(int total_seasonal_points_awarded)
	{
		m_use_saved_values = false;
		m_saved_index_list = string.Empty;
		m_saved_reveal_state = string.Empty;

		for (int i = 0; i < MiniGameRewardCount; ++i)
		{
			if (m_reward_displayed[i].get_value())
			{
				RewardBase reward = CurrentMiniGameRewards[m_randomized_indexes[i]];
				// Coins, dozer dollars and seasonal points are left out, so only other revealed
				// rewards are queued to drop.
				if (!(reward is RewardCoin) &&
					!(reward is RewardDozerDollar) &&
					!(reward is RewardSeasonalPoints))
				{
					m_rewards_to_drop.Add(reward);
				}
			}
		}

		base.close_reward_minigame(total_seasonal_points_awarded);
	}

	private void setup_random_game()
	{
		// Shuffling only reorders, so the indexes stay a permutation of 0 to count minus 1.
		m_randomized_indexes.shuffle();

		IsAwaitingClaim = false;
		for (int i = 0; i < m_reward_type_active_index.Count; ++i)
		{
			m_reward_type_active_index[i].set_value(m_randomized_indexes[i]);
			m_reward_displayed[i].set_value( false );
		}

		// Note: dialog sets up the game state from this data at a later date...
	}
	
	private void setup_saved_game()
	{
		// Unpack the index list
		string[] index_list = m_saved_index_list.Split(',');

		// A board saved with a different reward count cannot be played back, so deal a fresh one.
		if (index_list.Length != m_randomized_indexes.Count + 1 || m_saved_reveal_state.Length != m_reward_type_active_index.Count)
		{
			setup_random_game();
			return;
		}

		// Unpack the random indexes from the save state
		for (int i = 0; i < m_randomized_indexes.Count; ++i)
		{
			// Expects one entry per reward. The trailing comma adds an empty last
			// entry, which is never read. A count mismatch was handled above.
			m_randomized_indexes[i] = int.Parse(index_list[i]);
		}

		// Unpack the reveal state from the save state
		char[] reveal_state = m_saved_reveal_state.ToCharArray();

		// Play the game state back
		for (int i = 0; i < m_reward_type_active_index.Count; ++i)
		{
			m_reward_type_active_index[i].set_value(m_randomized_indexes[i]);
			// The reveal string needs one character per reward; '1' means revealed.
			m_reward_displayed[i].set_value(reveal_state[i] == '1');
		}

		// Note: dialog sets up the game state from this data at a later date...
	}

	public RewardBase get_revealed_reward(int index)
	{
		// If not a valid index of a valid revealed index return nothing
		if (!m_reward_displayed.is_index_valid(index) || !m_reward_displayed[index].get_value())
		{
			return null;
		}

		// Return the randomized object's revealed reward
		return CurrentMiniGameRewards[m_randomized_indexes[index]];
	}

	public void set_reward_displayed(int index, bool value)
	{
		m_reward_displayed[index].set_value(value);
	}

	public bool get_reward_displayed(int index)
	{
		return m_reward_displayed[index].get_value();
	}

	public bool attempt_play_on_purchase()
	{
		// The cost is checked and then charged from the same configured value. On failure no
		// currency is taken.
		int premium_currency_cost = ABVariables.SEASONAL_CONTENT_REWARD_HUNT_REPLAY_PREMIUM_CURRENCY_COST.Value;

		// Make sure player has enough currency to refresh game
		if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, premium_currency_cost))
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, premium_currency_cost, PlayerResourceChangeType.SeasonalMiniGameGiftHunt, null, "PlayOn");
			return true;
		}
		
		// Not enough currency! Bring up another currency
		MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "SeasonalMiniGame", premium_currency_cost);
		return false;
	}

	public override void load_game_state()
	{
		base.load_game_state();

		m_use_saved_values	= SaveSystemHelper.load_bool(SEASONAL_CONTENT_USE_SAVED_VALUES_SAVE_KEY, false);
		IsAwaitingClaim		= SaveSystemHelper.load_bool(SEASONAL_CONTENT_AWAITING_CLAIM_STATE_SAVE_KEY, false);
		m_saved_index_list	= SaveSystemHelper.get_string(SEASONAL_CONTENT_INDEX_LIST_SAVE_KEY, string.Empty);
		m_saved_reveal_state = SaveSystemHelper.get_string(SEASONAL_CONTENT_REWARDS_REVEALED_LIST_SAVE_KEY, string.Empty);
	}

	public override void save_game_state()
	{
		base.save_game_state();

		SaveSystemHelper.save_bool(SEASONAL_CONTENT_USE_SAVED_VALUES_SAVE_KEY, m_use_saved_values);
		SaveSystemHelper.save_bool(SEASONAL_CONTENT_AWAITING_CLAIM_STATE_SAVE_KEY, IsAwaitingClaim);

		// The string fields are rebuilt on every save, and left empty when no board is in
		// progress.
		m_saved_index_list = string.Empty;
		m_saved_reveal_state = string.Empty;
		if (m_use_saved_values)
		{
			// Save the random index so the player is seeing the same order each time
			foreach (int index in m_randomized_indexes)
			{
				// Example: order 2,0,1 is saved as "2,0,1," and reveals of true, false, true as
				// "101".
				m_saved_index_list += index + ",";
			}

			// Save the revealed state
			foreach (NamedValueBool reward_displayed in m_reward_displayed)
			{
				m_saved_reveal_state += reward_displayed.get_value() ? "1" : "0";
			}
		}

		SaveSystemHelper.set_string(SEASONAL_CONTENT_INDEX_LIST_SAVE_KEY, m_saved_index_list);
		SaveSystemHelper.set_string(SEASONAL_CONTENT_REWARDS_REVEALED_LIST_SAVE_KEY, m_saved_reveal_state);
	}
}
