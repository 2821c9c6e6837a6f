/*
 * Popup that sells bonus items for dozer dollars: the prize box always, plus at most one of coin
 * walls or gift coins, chosen once in Start by an A/B test that also sets that item's cost and,
 * for gift coins, the amount. Start must run before the first show_popup, because
 * load_screen_resources instantiates prefabs only under the UI parents that Start activated. Each
 * showing builds its prefab instances and refreshes the bindable affordability flags. Closing,
 * going to the shop or tapping a purchase destroys those instances again. A purchase hides the
 * popup and then either activates the power, opens the not-enough-dollars dialog, or plays a
 * refusal sound.
 */
using UnityEngine;
using EZData;

public class BonusItemsPopup : MonoBehaviour
{
	#region Private Members
	//Resources
	private const ResourceManager.ResourceId BONUS_ITEM_SCREEN_RESOURCE_ID = ResourceManager.ResourceId.BonusItemsScreen;
	private const ResourceManager.ResourceId PRIZE_BOX_BONUS_RESOURCE_ID = ResourceManager.ResourceId.PrizeBoxBonus;
	private const ResourceManager.ResourceId COIN_WALLS_BONUS_RESOURCE_ID = ResourceManager.ResourceId.CoinWallsBonus;
	private const ResourceManager.ResourceId GIFT_COINS_BONUS_RESOURCE_ID = ResourceManager.ResourceId.GiftCoinsBonus;

	/// <summary>
	/// Values used when the three-way availability test is absent: gift coins cost 6 dozer dollars
	/// for 10 coins, and coin walls cost 4.
	/// </summary>
	private const int GIFT_COINS_COST = 6;
	private const int GIFT_COINS_AMOUNT = 10;
	private const int COIN_WALL_COST = 4;

	[SerializeField] private BonusItemConfirmationDialog m_bonus_item_confirmation_dialog = null;
	[SerializeField] private BonusItemNotEnoughDozerDollarsDialog m_bonus_item_not_enough_dozer_dollars_dialog = null;
	[SerializeField] private PrizeBoxPremiumPower m_prize_box_premium_power = null;
	[SerializeField] private CoinWallsPremiumPower m_coin_walls_premium_power = null;
	[SerializeField] private GiftCoinsPremiumPower m_gift_coins_premium_power = null;

	/// <summary>
	/// The coin walls and gift coins parents are switched on only when the test picks that item,
	/// and their activeSelf later decides which prefabs load_screen_resources creates.
	/// </summary>
	[SerializeField] private GameObject m_prize_box_ui_parent = null;
	[SerializeField] private GameObject m_coin_walls_ui_parent = null;
	[SerializeField] private GameObject m_gift_coins_ui_parent = null;
	/// <summary>
	/// The prize box parent is moved here when no additional item is offered, so it sits alone.
	/// </summary>
	[SerializeField] private Transform m_prize_box_ui_solo_position = null;

	/// <summary>
	/// Prefab instances that exist only while the popup is shown; each is created in
	/// load_screen_resources and destroyed in unload_screen_resources.
	/// </summary>
	private GameObject m_bonus_screen_game_object = null;
	private GameObject m_prize_box_game_object = null;
	private GameObject m_coin_walls_game_object = null;
	private GameObject m_gift_coins_game_object = null;

	private readonly Property<bool> _privateVisibleProperty = new Property<bool>();
	/// <summary>
	/// Bindable affordability flags for the three purchase buttons, set by
	/// refresh_purchase_button_highlights from each power's can_afford.
	/// </summary>
	private readonly Property<bool> m_has_enough_dozer_dollars_for_prize_box_property = new Property<bool>();
	private readonly Property<bool> m_has_enough_dozer_dollars_for_coin_walls_property = new Property<bool>();
	private readonly Property<bool> m_has_enough_dozer_dollars_for_gift_coins_property = new Property<bool>();
	#endregion //Private Members

	/// <summary>
	/// Outcomes of the availability test; the numbers match the option indexes passed to the test
	/// cases.
	/// </summary>
	private enum AdditionalBonusItems
	{
		None = 0,
		CoinWalls = 1,
		GiftCoins = 2
	}


	#region Public Properties
	public CoinWallsPremiumPower CoinWallsPower { get { return m_coin_walls_premium_power;}}

	public Property<bool> VisibleProperty { get { return _privateVisibleProperty; } }
	public bool Visible
	{
		get { return VisibleProperty.GetValue(); }
		private set { VisibleProperty.SetValue(value); }
	}
	public Property<bool> HasEnoughDozerDollarsForPrizeBoxProperty { get { return m_has_enough_dozer_dollars_for_prize_box_property; } }
	public bool HasEnoughDozerDollarsForPrizeBox
	{
		get { return HasEnoughDozerDollarsForPrizeBoxProperty.GetValue(); }
		private set { HasEnoughDozerDollarsForPrizeBoxProperty.SetValue(value); }
	}

	public Property<bool> HasEnoughDozerDollarsForCoinWallsProperty
	{
		get { return m_has_enough_dozer_dollars_for_coin_walls_property; }
	}

	public bool HasEnoughDozerDollarsForCoinWalls
	{
		get { return HasEnoughDozerDollarsForCoinWallsProperty.GetValue();}
		private set { HasEnoughDozerDollarsForCoinWallsProperty.SetValue(value);}
	}

	public Property<bool> HasEnoughDozerDollarsForGiftCoinsProperty
	{
		get { return m_has_enough_dozer_dollars_for_gift_coins_property; }
	}

	public bool HasEnoughDozerDollarsForGiftCoins
	{
		get { return HasEnoughDozerDollarsForGiftCoinsProperty.GetValue();}
		private set { HasEnoughDozerDollarsForGiftCoinsProperty.SetValue(value);}
	}

	#endregion //Public Properties


	#region Unity Methods
	/// <summary>
	/// Logs an error for each inspector reference left unassigned; the Conditional attribute
	/// removes calls to it from builds without UNITY_EDITOR.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_bonus_item_confirmation_dialog == null)
		{
			Debug.LogError("m_bonus_item_confirmation_dialog not hooked up!", this);
		}
		if (m_bonus_item_not_enough_dozer_dollars_dialog == null)
		{
			Debug.LogError("m_bonus_item_not_enough_dozer_dollars_dialog not hooked up!", this);
		}
		if (m_prize_box_premium_power == null)
		{
			Debug.LogError("m_prize_box_bonus_item not hooked up!", this);
		}
		if (m_coin_walls_premium_power == null)
		{
			Debug.LogError("m_coin_walls_premium_power not hooked up!", this);
		}
		if (m_prize_box_ui_parent == null)
		{
			Debug.LogError("m_prize_box_ui_objects not hooked up!", this);
		}
		if (m_coin_walls_ui_parent == null)
		{
			Debug.LogError("m_coin_walls_ui_objects not hooked up!", this);
		}
		if (m_gift_coins_ui_parent == null)
		{
			Debug.LogError("m_gift_coins_ui_objects not hooked up!", this);
		}
		if (m_prize_box_ui_solo_position == null)
		{
			Debug.LogError("m_prize_box_ui_solo_position not hooked up!", this);
		}
	}

	private void Awake()
	{
		Visible = false;
	}

	private void Start()
	{
		perform_bonus_item_ab_tests();
	}

	/// <summary>
	/// Picks which additional bonus item the popup offers and lays out the UI to match, before any
	/// showing loads prefabs.
	/// </summary>
	private void perform_bonus_item_ab_tests()
	{
		MultivariativeTest<AdditionalBonusItems> bonus_item_test;

		// When the three-way availability test exists, None is one of its cases. Otherwise a
		// two-case test lists only CoinWalls and GiftCoins.
		if (MultivariativeTest<AdditionalBonusItems>.has_test("BonusItemAvailablityABCTest"))
		{
			bonus_item_test = new MultivariativeTest<AdditionalBonusItems>(
				AdditionalBonusItems.None,
				"AdditionalBonusItems",
				"BonusItemAvailablityABCTest",
				new VariativeCase<AdditionalBonusItems>[] {
					new VariativeCase<AdditionalBonusItems>("NoNewItems", 0, AdditionalBonusItems.None, 1),
					new VariativeCase<AdditionalBonusItems>("GrantCoinWallsPower", 1, AdditionalBonusItems.CoinWalls, 1),
					new VariativeCase<AdditionalBonusItems>("GrantGiftCoinsPower", 2, AdditionalBonusItems.GiftCoins, 1)
				},
				true
				);
		}
		else
		{
			bonus_item_test = new MultivariativeTest<AdditionalBonusItems>(
				AdditionalBonusItems.None,
				"NarrowedBonusItems",
				"NarrowedBonusItemsABTest",
				new VariativeCase<AdditionalBonusItems>[] {
					new VariativeCase<AdditionalBonusItems>("CoinWallsPower", 1, AdditionalBonusItems.CoinWalls, 1),
					new VariativeCase<AdditionalBonusItems>("GiftCoinsPower", 2, AdditionalBonusItems.GiftCoins, 1)
				},
				true
				);
		}
		// Exactly one branch runs. None only repositions the prize box, while each other case
		// activates its UI parent and then sets the item's price.
		if (bonus_item_test.Value == AdditionalBonusItems.None)
		{
			m_prize_box_ui_parent.transform.position = m_prize_box_ui_solo_position.position;
		}
		else if (bonus_item_test.Value == AdditionalBonusItems.CoinWalls)
		{
			// The parent is activated before the cost is set. If the power component sits under
			// this parent, its Awake runs on activation and seeds DozerDollarCost from the
			// serialized field, so setting the cost afterwards keeps the tested value.
			m_coin_walls_ui_parent.SetActive(true);
			determine_coin_walls_cost();
		}
		else if (bonus_item_test.Value == AdditionalBonusItems.GiftCoins)
		{
			m_gift_coins_ui_parent.SetActive(true);
			determine_gift_coins_amount_and_cost();
		}
	}

	private void load_screen_resources()
	{
		// The screen prefab goes under this popup, and the prize box always loads. The other two
		// load only if Start activated their parent.
		m_bonus_screen_game_object = instantiate_resource_prefab(BONUS_ITEM_SCREEN_RESOURCE_ID, transform);
		m_prize_box_game_object = instantiate_resource_prefab(PRIZE_BOX_BONUS_RESOURCE_ID, m_prize_box_ui_parent.transform);
		if (m_coin_walls_ui_parent.activeSelf)
		{
			m_coin_walls_game_object = instantiate_resource_prefab(COIN_WALLS_BONUS_RESOURCE_ID, m_coin_walls_ui_parent.transform);
		}
		if (m_gift_coins_ui_parent.activeSelf)
		{
			m_gift_coins_game_object = instantiate_resource_prefab(GIFT_COINS_BONUS_RESOURCE_ID, m_gift_coins_ui_parent.transform);
		}
	}

	private GameObject instantiate_resource_prefab(ResourceManager.ResourceId resource_id, Transform parent_transform)
	{
		// Returns an active instance placed under parent_transform with the prefab's own local
		// position, rotation and scale.
		GameObject resources_prefab = ResourceManager.load_from_resources<GameObject>(resource_id);
		GameObject prefab_instance = ((GameObject)Object.Instantiate(resources_prefab));
		
		Transform bonus_screen_transform = prefab_instance.transform;
		Transform bonus_screen_resource_transform = resources_prefab.transform;
		
		// Assigning parent keeps the instance's world pose, so the prefab's local values are
		// copied back afterwards to place it relative to the new parent as authored.
		bonus_screen_transform.parent = parent_transform;
		bonus_screen_transform.localPosition = bonus_screen_resource_transform.localPosition;
		bonus_screen_transform.localRotation = bonus_screen_resource_transform.localRotation;
		bonus_screen_transform.localScale = bonus_screen_resource_transform.localScale;
		
		// Activates the instance even if the prefab was saved inactive.
		prefab_instance.SetActive(true);
		return prefab_instance;
	}

	private void unload_screen_resources()
	{
		// The additional-item fields may still hold null if their item was not loaded this
		// showing.
		Destroy(m_bonus_screen_game_object);
		Destroy(m_prize_box_game_object);
		Destroy(m_coin_walls_game_object);
		Destroy(m_gift_coins_game_object);
		// The unused-asset unload is requested after the Destroy calls, which Unity carries out at
		// the end of the current frame.
		MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();
	}

	private void determine_coin_walls_cost()
	{
		int cost = COIN_WALL_COST;
		// Coin walls are priced by test only alongside the three-way availability test. For
		// example, without it the cost stays COIN_WALL_COST, 4, and with it the cost is 2, 3 or 4.
		if (MultivariativeTest<AdditionalBonusItems>.has_test("BonusItemAvailablityABCTest"))
		{
			MultivariativeTest<int> cost_test = new MultivariativeTest<int>(
				3,
				"CoinWallsPowerCost",
				"CoinWallsCostABTest",
				new VariativeCase<int>[] {
					new VariativeCase<int>("CoinWallsCost2DD", 0, 2, null),
					new VariativeCase<int>("CoinWallsCost3DD", 1, 3, null),
					new VariativeCase<int>("CoinWallsCost4DD", 2, COIN_WALL_COST, null)
				},
				true
			);
			// The chosen cost overwrites the price the power took from its serialized field in
			// Awake.
			cost = cost_test.Value;
		}
		m_coin_walls_premium_power.DozerDollarCost = cost;
	}

	private void determine_gift_coins_amount_and_cost()
	{
		// These defaults (6 dollars for 10 coins, not offering 5) stay in force unless the
		// three-way availability test exists.
		int cost = GIFT_COINS_COST;
		int amount = GIFT_COINS_AMOUNT;
		bool offer_5_gift_coins = false;
		if (MultivariativeTest<AdditionalBonusItems>.has_test("BonusItemAvailablityABCTest"))
		{
			// Option indexes identify the cases inside the amount test and are kept apart from the
			// amounts they carry.
			const int AMOUNT_5_CASE_OPTION = 0;
			const int AMOUNT_10_CASE_OPTION = 1;

			MultivariativeTest<int> amount_test = new MultivariativeTest<int>(
				5,
				"GiftCoinsPowerAmount",
				"GiftCoinsAmountABTest",
				new VariativeCase<int>[] {
					new VariativeCase<int>("GiftCoinsAmount5", AMOUNT_5_CASE_OPTION, 5, null),
					new VariativeCase<int>("GiftCoinsAmount10", AMOUNT_10_CASE_OPTION, GIFT_COINS_AMOUNT, null)
				},
				true
			);

			const int COST_5_CASE_OPTION = 0;
			const int COST_6_CASE_OPTION = 1;
			const int COST_7_CASE_OPTION = 2;

			// The three cost options keep indexes 0, 1 and 2, but the prices behind them depend on
			// the amount: 2, 3 and 4 for 5 coins.
			int cost_case_5 = 2;
			int cost_case_6 = 3;
			int cost_case_7 = 4;

			offer_5_gift_coins = (amount_test.Value == 5);
			// For 10 coins the cost options become 3, 5 and 6, so the case names built below read
			// GiftCoinsCost3DD, GiftCoinsCost5DD and GiftCoinsCost6DD.
			if (!offer_5_gift_coins)
			{
				cost_case_5 = 3;
				cost_case_6 = 5;
				cost_case_7 = 6;
			}

			// The cost test runs only after the amount is known, because its case prices and names
			// come from that amount.
			MultivariativeTest<int> cost_test = new MultivariativeTest<int>(
				3,
				"GiftCoinsPowerCost",
				"GiftCoinsCostABTest",
				new VariativeCase<int>[] {
					new VariativeCase<int>("GiftCoinsCost" + cost_case_5.ToString() + "DD", COST_5_CASE_OPTION, cost_case_5, null),
					new VariativeCase<int>("GiftCoinsCost" + cost_case_6.ToString() + "DD", COST_6_CASE_OPTION, cost_case_6, null),
					new VariativeCase<int>("GiftCoinsCost" + cost_case_7.ToString() + "DD", COST_7_CASE_OPTION, cost_case_7, null)
				},
				true
			);
			cost = cost_test.Value;
			amount = amount_test.Value;
		}
		// The power receives the cost, the amount it grants and the bindable flag for the 5-coin
		// offer together.
		m_gift_coins_premium_power.DozerDollarCost = cost;
		m_gift_coins_premium_power.GiftCoinsAmount = amount;
		m_gift_coins_premium_power.Offer5GiftCoins = offer_5_gift_coins;
	}

	#endregion //Unity Methods

	public void close_popup()
	{
		// Full dismissal: hides the popup and the resource bar, releases the NGUI input blocker
		// and destroys this showing's prefab instances.
		Visible = false;
		ResourceBar.Visibility = false;
		NGUIInputBlocker.set_ngui_blocker_status (false);
		this.unload_screen_resources();
	}

	public void show_popup()
	{
		// Prefabs load before the popup becomes visible, and the affordability flags are refreshed
		// on every showing, because the balance may have changed since the last one.
		this.load_screen_resources();
		Visible = true;
		ResourceBar.Visibility = true;
		refresh_purchase_button_highlights();
	}

	public void refresh_purchase_button_highlights()
	{
		// Each flag mirrors can_afford only, so an item that is affordable but currently unable to
		// activate still shows as affordable.
		HasEnoughDozerDollarsForPrizeBox = m_prize_box_premium_power.can_afford();
		HasEnoughDozerDollarsForCoinWalls = m_coin_walls_premium_power.can_afford();
		HasEnoughDozerDollarsForGiftCoins = m_gift_coins_premium_power.can_afford();
	}

	public void get_dozer_dollars_button_on_click()
	{
		// Unlike close_popup, this leaves the resource bar and the NGUI input blocker unchanged
		// while switching to the shop screen.
		Menus.set_screen(ScreenType.DozerDollarShop);
		Visible = false;
		unload_screen_resources();
	}

	public void tap_to_purchase_prize_box()
	{
		purchase_premium_power(m_prize_box_premium_power);
	}

	public void tap_to_purchase_coin_walls()
	{
		purchase_premium_power(m_coin_walls_premium_power);
	}

	public void tap_to_purchase_gift_coins()
	{
		purchase_premium_power(m_gift_coins_premium_power);
	}

	private void purchase_premium_power(PremiumPower premium_power)
	{
		// The popup and resource bar are hidden before the outcome is known. Only the
		// not-enough-dollars branch brings the resource bar back.
		Visible = false;
		ResourceBar.Visibility = false;

		// With either reference missing, the method stops here, leaving the popup hidden.
		if (m_bonus_item_not_enough_dozer_dollars_dialog == null || premium_power == null)
		{
			return;
		}

		// can_activate comes first, and activate runs the check again, then spends the dollars and
		// applies the effect.
		if (premium_power.can_activate())
		{
			premium_power.activate();
		}
		else if (!premium_power.can_afford())
		{
			// Reached only when the power cannot be afforded. An affordable power that still
			// refuses to activate, such as a prize box already opening, falls through to the
			// refusal sound instead.
			m_bonus_item_not_enough_dozer_dollars_dialog.show_dialog();
			ResourceBar.Visibility = true;
		}
		else
		{
			//Play a generic negative sound
			State.s_sound_script.play_sfx(Sound.SoundFX.CannotActivate);
		}
		// All three outcomes end with the screen prefabs destroyed.
		unload_screen_resources();
	}

	public void hardware_back_button_up()
	{
		// The hardware back and menu keys both dismiss the popup the same way as its close button.
		close_popup();
	}

	public void hardware_menu_button_up()
	{
		close_popup();
	}
}
