using UnityEngine;

/**
 Handles the special coin spawn circumstances:
 Special coins spawn when a certain number of coins are collected in quick succession.
 */

public class CoinBonusSystem : MonoBehaviourSingleton<CoinBonusSystem> {
	/// <summary>
	/// Raised when the bonus counter reaches the requirement; the counter is reset to zero before
	/// it fires.
	/// </summary>
	public static event System.Action on_spawn_special_event = null;
	public static event System.Action on_silver_bonus_event = null;
	public static event System.Action<int> on_multicoin_bonus_event = null;


	/// <summary>
	/// Accumulated special points, scaled by the timed boost factor, that build toward a special
	/// spawn.
	/// </summary>
	private int m_bonus_counter = 0;

	private const int COIN_BONUS_REQUIREMENT_AFTER_GOT_PRIZE_ONCE = 90;
	private const int COIN_BONUS_REQUIREMENT = 40;

	private const int MULTICOIN_BONUS_SILVER_THRESHOLD = 3;

	// Purpose is to balance, balancing tweaks here reflect the number of coins required to trigger a special drop
	//						  0  1   2   3   4   5   6
	private static readonly int[] MULTICOIN_BONUS_INCREMENTS = new int[]
	{
		0, 11, 23, 36, 50, 65, 81
	};

	private static readonly int[] RIDE_PIECE_MULTICOIN_BONUS_INCREMENTS = new int[]
	{
		0, 7, 16, 25, 35, 45,56
	};

	// The time since the last coin was collected (in seconds) so that it no longer counts as being a bonus
	private const float MAX_DELAY_BETWEEN_COIN_BONUSES = 1.0f;

	private const string SINGLE_COIN_POPUP = "SingleCoin";
	private const string DOUBLE_COIN_POPUP = "DoubleCoin";
	private const string TRIPLE_COIN_POPUP = "TripleCoin";
	private const string COIN_ATTACK_POPUP = "CoinAttack";

	/// <summary>
	/// Starts at the higher requirement until init consults whether a prize has spawned before.
	/// </summary>
	private int m_bonus_counter_requirement = COIN_BONUS_REQUIREMENT_AFTER_GOT_PRIZE_ONCE;

	private static TimedBoostBonusMode s_timed_boost_bonus_mode = null;

	/// <summary>
	/// Time.time of the latest collected coin on the main screen; compared in Update to close a
	/// run.
	/// </summary>
	private float m_time_of_last_coin_bonus = 0.0f;
	private int m_coins_collected_since_last_bonus = 0;	// For counting the amount of coins collected in a multibonus.

	[SerializeField] private TutorialPrompt m_coin_attack_tutorial_prompt;
	
	public void init() {
		StopwatchHelper.Start(string.Empty);
		CollectionsManager.on_prize_spawned_event += on_prize_spawned_listener;
		CoinManager.on_coin_collected_event += on_coin_collected_listener;
		
		set_bonus_counter_requirement();
		
		// Must be set before any coin run closes, because increment_bonus_counter dereferences it
		// unchecked.
		s_timed_boost_bonus_mode = BoostManager.get_timed_boost(BoostType.TimedBoostBonusMode) as TimedBoostBonusMode;

		PopupManager.on_popup_animation_done_event += popup_animation_done_listener;
		StopwatchHelper.Stop(string.Empty);
	}

	// coin event
	private void on_coin_collected_listener(Coin coin, int coins_earned, bool rescued_from_gutter) {
		if (Menus.CurrentScreen == ScreenType.Main) {
			track_coin_collection_for_bonus(coin);
		}		
	}

	// once no coin has been collected for a while, count the collected run towards the bonus counter
	private void Update() {
		if (!MachineProxy.HasCurrentMachine) {
			return;
		}

		// A run closes once more than one second passes with no further coin, so a run of 3 coins
		// adds the table entry for 3, not three single entries.
		if (m_coins_collected_since_last_bonus > 0 && (Time.time - m_time_of_last_coin_bonus) > MAX_DELAY_BETWEEN_COIN_BONUSES) {
			increment_bonus_counter(m_coins_collected_since_last_bonus);
			m_coins_collected_since_last_bonus = 0;
		}
	}
	
	private void increment_bonus_counter(int count) {		
		// Runs longer than the table are capped at index 6; a run of 9 coins scores like a run of
		// 6 (81, or 56 with a ride piece).
		count = Mathf.Clamp(count, 0, MULTICOIN_BONUS_INCREMENTS.Length - 1);
		// If you have an item on board that modifies coin collection
		// use an alternate multiplier to let you get coins more quickly
		int increment = 0;
		if (MonoBehaviourSingleton<ItemStorage>.Instance.IsRidePieceOnBoard) {
			increment = RIDE_PIECE_MULTICOIN_BONUS_INCREMENTS[count];
		} else {
			increment = MULTICOIN_BONUS_INCREMENTS[count];
		}
		// Example: 36 points with a factor of 1.5 gives 54; rounding keeps the counter an integer.
		m_bonus_counter += (int)Mathf.Round(increment * s_timed_boost_bonus_mode.ActiveFactorSpecialPoints);
		// check for silver bonus
		if (count > MULTICOIN_BONUS_SILVER_THRESHOLD) {
			if (on_silver_bonus_event != null) {
				on_silver_bonus_event();
			}
		}
		// Check for very hype medallion bonus
		if (m_bonus_counter >= m_bonus_counter_requirement - MonoBehaviourSingleton<BonusSystem>.Instance.SpecialDropFrequencyModifier.Value) {
			m_bonus_counter = 0;

			if (on_spawn_special_event != null) {
				on_spawn_special_event();
			}
		}
	}

	private void set_bonus_counter_requirement() {
		// First spawn needs 40 points; once any prize has spawned, later ones need 90.
		if (MonoBehaviourSingleton<CollectionsManager>.Instance.HasSpawnedBefore) {
			m_bonus_counter_requirement = COIN_BONUS_REQUIREMENT_AFTER_GOT_PRIZE_ONCE;
		}
		else {
			m_bonus_counter_requirement = COIN_BONUS_REQUIREMENT;
		}
	}

	public void on_prize_spawned_listener(string prize_name, CollectionsManager.PrizeSpawnType spawn_type, int ftue_index) {
		// Refreshed on each prize spawn so the requirement switches to the higher value after the
		// first prize.
		set_bonus_counter_requirement();
	}

	private void track_coin_collection_for_bonus(Coin coin) {
		m_time_of_last_coin_bonus = Time.time;
		m_coins_collected_since_last_bonus++;
		play_coin_bonus(m_coins_collected_since_last_bonus, coin);
	}

	private void play_coin_bonus(int count, Coin coin) {
		// suppress bonus popup flash on second screen
		if (Menus.CurrentScreen != ScreenType.Main) {
			return;
		}
		if (count > 0) {
			if (count == 1) {
				// A lone special coin gets no popup; two or more coins always show one regardless
				// of coin type.
				if (coin.IsCategoryBasicCoin) {
					MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.BottomRight, SINGLE_COIN_POPUP, "OriginalMachine");
				}
			} else if (count == 2) {
				MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.BottomRight, DOUBLE_COIN_POPUP, "OriginalMachine");
			} else if (count == 3) {
				MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.BottomRight, TRIPLE_COIN_POPUP, "OriginalMachine");
			} else {
				MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.BottomRight, COIN_ATTACK_POPUP, "OriginalMachine");
			}

			// Fires on every coin after the first in a run, with the running count, not once per
			// run.
			if (count > 1 && on_multicoin_bonus_event != null) {
				on_multicoin_bonus_event(count);
			}
		}
		
		return;
	}

	private void Awake() {
		MonoBehaviourSingleton<CoinBonusSystem>.Instance = this;
	}

	private void popup_animation_done_listener(string type) {
		// The coin attack tutorial is shown only once, after the first four-or-more coin popup
		// finishes animating.
		if (type == COIN_ATTACK_POPUP) {
			bool has_shown = MonoBehaviourSingleton<TutorialManager>.Instance.get_has_been_shown(m_coin_attack_tutorial_prompt);
			if (!has_shown) {
				MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_coin_attack_tutorial_prompt);
				MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_coin_attack_tutorial_prompt);
			}
		}
	}
}
