using System;
using System.Linq;
using UnityEngine;

public class CoinManager : MonoBehaviourSingleton<CoinManager>
{
	/// <summary>
	/// A special coin is spawned only when the field holds this many special coins or fewer, which
	/// here means none.
	/// </summary>
	const int BONUS_COINS_ON_SPECIAL_DELETE_THRESHOLD = 0;

	public const string ITEM_SYSTEM_IDENTIFIER = "Coin";
	
	public static event System.Action<Coin, int, bool>	on_coin_collected_event;	// amount collected (with rescued_from_gutter flag)
	public static event System.Action<Coin>				on_coin_guttered_event;		// gutters coins
	/// <summary>
	/// Coins given to the player with a source: the new balance, the amount given and where it came from.
	/// </summary>
	public static event System.Action<int, int, PlayerResourceChangeSource> on_coins_added_event;

	/// <summary>
	/// The player's coin balance (the primary currency).
	/// </summary>
	public int PlayerCoins
	{
		get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency); }
	}


	/**
	 * Initialize coin manager
	 */
	public void init()
	{
		StopwatchHelper.Start();
		StopwatchHelper.Stop();
	}

	/**
	 * Create coin with specified group id into current machine.
	 */
	public ItemCollectable create_item(string group_id, string item_id, bool display_only = false)
	{
		if(!MachineProxy.HasCurrentMachine)
		{
			return null;
		}
		ItemCollectable coin_script = MachineProxy.CurrentMachine.create_item(group_id, item_id, display_only);
		return coin_script;
	}

	/// <summary>
	/// Gives the player coins (a negative amount takes them, if the player has that many). A gain with a
	/// source is announced through on_coins_added_event, which picks the HUD message by the source; a
	/// gain without one (a reward trigger) is not announced.
	/// </summary>
	public void add_coin_to_player(int amount, PlayerResourceChangeSource? source)
	{
		PlayerResourceManager player_resource_manager = MonoBehaviourSingleton<PlayerResourceManager>.Instance;
		if (amount < 0)
		{
			player_resource_manager.remove_amount(PlayerResourceType.PrimaryCurrency, -amount, get_change_type(source));
			return;
		}
		if (amount == 0)
		{
			return;
		}

		player_resource_manager.add_amount(PlayerResourceType.PrimaryCurrency, amount, get_change_type(source));

		if (source.HasValue && on_coins_added_event != null)
		{
			on_coins_added_event(PlayerCoins, amount, source.Value);
		}
	}

	/// <summary>
	/// The change type the resource change is reported under for a coin source; no source is a reward.
	/// </summary>
	static PlayerResourceChangeType get_change_type(PlayerResourceChangeSource? source)
	{
		if (!source.HasValue)
		{
			return PlayerResourceChangeType.Reward;
		}
		switch (source.Value)
		{
			case PlayerResourceChangeSource.Debug:				return PlayerResourceChangeType.Debug;
			case PlayerResourceChangeSource.Tutorial:			return PlayerResourceChangeType.Tutorial;
			case PlayerResourceChangeSource.IAP:				return PlayerResourceChangeType.InAppPurchase;
			case PlayerResourceChangeSource.MysteryBox:			return PlayerResourceChangeType.MysteryBox;
			case PlayerResourceChangeSource.GameCenter:			return PlayerResourceChangeType.GameCenter;
			case PlayerResourceChangeSource.OfferWall:			return PlayerResourceChangeType.OfferWall;
			case PlayerResourceChangeSource.IncentiveAd:		return PlayerResourceChangeType.IncentiveAd;
			case PlayerResourceChangeSource.AddCoinsIncentive:	return PlayerResourceChangeType.AddCoinsIncentive;
			default:											return PlayerResourceChangeType.Reward;	// the daily gift
		}
	}

	/**
	 * Processes external collect event
	 */
	public void collect_item(ItemCollectable item)
	{
		if(item == null)
		{
			return;
		}

		if(item.SystemId != ITEM_SYSTEM_IDENTIFIER)
		{
			return;
		}

		Coin coin_script = item.GetComponent<Coin>();
		if(coin_script != null)
		{
			process_coin_collected(coin_script);
		}
	}

	/**
	 * Processes external gutter event
	 */
	public void gutter_item(ItemCollectable item)
	{
		if(item == null)
		{
			return;
		}

		if(item.SystemId != ITEM_SYSTEM_IDENTIFIER)
		{
			return;
		}

		Coin coin_script = item.GetComponent<Coin>();
		if(coin_script != null)
		{
			process_guttered_coin(coin_script);
			return;
		}
	}

	public void discard_item(ItemCollectable item)
	{
		if(item == null)
		{
			return;
		}

		if(item.SystemId != ITEM_SYSTEM_IDENTIFIER)
		{
			return;
		}

		Coin coin_script = item.GetComponent<Coin>();
		if(coin_script != null)
		{
			remove_coin(coin_script.gameObject);
			return;
		}
	}

	public void delist_item(ItemCollectable item)
	{
		if(item == null)
		{
			return;
		}

		if(item.SystemId != ITEM_SYSTEM_IDENTIFIER)
		{
			return;
		}

	}

	/**
	 * Collects the coin and returns it to its respective coin pool.
	 */
	void process_coin_collected(Coin coin, bool rescued_from_gutter = false)
	{
		if(coin == null)
		{
			return;
		}

		// The balance is read before activators run, so the event reports only what this
		// collection added.
		int cached_primary_currency_amount = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency);


		// Add coin value to balance
		Activator.activate_all_activators(coin, Activator.TriggerType.OnCollection);


		if (on_coin_collected_event != null)
		{
			int coin_diff = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency) - cached_primary_currency_amount;
			on_coin_collected_event(coin, coin_diff, rescued_from_gutter);
		}

		// Removal comes last, so the listeners still get a live coin.
		remove_coin(coin.gameObject);

	}

	/**
	 * Process a rescued coin score and effects
	 */
	public void process_rescued_coin_from_gutter(Coin coin_script)
	{
		process_coin_collected(coin_script, true);
	}
	
	/**
	 * Rolls to a bonus recovery, rescuing a coin 
	 */
	bool redeemed_coin_via_recover_bonus(Coin coin)
	{
		if(UnityHelper.get_random_chance_from_0_to_1(MonoBehaviourSingleton<BonusSystem>.Instance.SaveCoinFromGutter.Value))
		{
			process_rescued_coin_from_gutter(coin);
			return true;
		}
		return false;
	}


	/**
	 * Redeem coins or send coins back to pool on guttering.
	 */
	void process_guttered_coin(Coin coin)
	{
		// If not a regular coin, there is a chance to save it from the gutter
		if(coin.IsCategoryBasicCoin == false && redeemed_coin_via_recover_bonus(coin))
		{
			Activator.activate_all_activators(coin, Activator.TriggerType.OnSavedFromGutter);
			return;
		}

		Activator.activate_all_activators(coin, Activator.TriggerType.OnGutter);

		if (on_coin_guttered_event != null)
		{
			on_coin_guttered_event(coin);
		}

		// Removal comes last, so the activators and listeners still get a live coin.
		remove_coin(coin.gameObject);
	}

	void remove_coin(GameObject coin_object)
	{
		Coin coin_script = coin_object.GetComponent<Coin>();

		// Read before the coin is pooled and destroyed, since its state afterwards cannot be
		// relied on.
		bool is_basic_coin = coin_script.IsCategoryBasicCoin;

		// Destroy.
		Coin.send_coin_to_pool(coin_object);
		MonoBehaviourSingleton<ItemStorage>.Instance.destroy_item(coin_object, true);

		if(is_basic_coin == false)
		{
			// Guarantee some special coins.
			guarantee_minimum_special_coin_count();
		}
	}

	// Some bonuses rely on at least one special coin appearing on field in order to work.
	void guarantee_minimum_special_coin_count()
	{
		if(!MachineProxy.IsMachineLoaded)
		{
			return;
		}

		int num_special_coins = 0;
		// Every coin on the field whose group is not "Basic" counts as special.
		foreach(ItemCollectable iter in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField)
		{
			if(iter.SystemId != ITEM_SYSTEM_IDENTIFIER)
			{
				continue;
			}
			if(iter.GroupId == "Basic")
			{
				continue;
			}
			num_special_coins++;
		}

		if(num_special_coins <= BONUS_COINS_ON_SPECIAL_DELETE_THRESHOLD)
		{
			MachineProxy.CurrentMachine.spawn_special();
		}
	}

	void Awake()
	{
		MonoBehaviourSingleton<CoinManager>.Instance = this;
	}
}
