/*
 * Drives the collections screen: a scrolling list of prize-line rows, plus an info box that
 * describes the tier entry or prize the player picked. Rows report clicks through the static
 * WidgetCollectionsPrizeLine.on_prize_selected_event. The listener here stores the chosen
 * collection and prize index, and update_smart_values pushes the derived state into the
 * CollectionsManagerUI singleton and the CollectionInfoWidget. Opening the dialog runs init once
 * and clears the selection; after layout it scrolls to CollectionToSeek and may start a two-step
 * upgrade tutorial. Subscriptions made in Awake and init are removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CollectionsManagerDialog : ScreenScrollable, IDialogCallbacks, ICallbackProvider, ICallbackRegistry
{
	const string PRIZE_SCROLL_MARKER_SUFFIX = "_Marker";

	/// <summary>
	/// Raised from on_disable. Each prize-line row subscribes to it in its Awake and clears its new
	/// badge when the screen closes.
	/// </summary>
	public static Action on_prizeline_screen_closed = null;
	
	/// <summary>
	/// Holds the named button handlers wired in register_callbacks. The explicit ICallbackRegistry
	/// members below forward to it.
	/// </summary>
	CallbackRegistry m_callbacks = new CallbackRegistry();
	
	[SerializeField]
	ResourceID m_sell_text_flyoff_resource_id;

	[SerializeField]
	Transform m_sell_text_flyoff_parent;

    [SerializeField]
    TutorialPrompt m_upgrade_tutorial_prompt1;

    [SerializeField]
    TutorialPrompt m_upgrade_tutorial_prompt2;

	Collection m_selected_collection;
	/// <summary>
	/// Set by other code before the dialog opens. jump_to_prize_line consumes it once and resets it
	/// to empty, so reopening the dialog does not scroll again.
	/// </summary>
	public static string CollectionToSeek { get; set; }
	/// <summary>
	/// Kept after the seek so the tutorial dismiss handlers know which collection and row to act
	/// on.
	/// </summary>
	Collection m_seek_collection;
	/// <summary>
	/// -1 means the tier/upgrade entry of m_selected_collection is picked; 0 and up index
	/// ItemPrefabs and the prize counts. It is set to the row's button index minus one, so button 0
	/// maps to -1 and button 2 maps to prize 1.
	/// </summary>
	int m_selected_prize_index = -1;
	/// <summary>
	/// Guards the one-time subscriptions and list build in init. It also makes update_smart_values
	/// do nothing until init has run.
	/// </summary>
	bool m_initialized;
	List <SimpleTextFlyoff> m_sell_flyoff_pool;
	CollectionInfoWidget m_collection_info_widget;
	/// <summary>
	/// Gathered in Awake with inactive children included, so on_dismiss_upgrade_tutorial1 can
	/// search every row for the seek collection.
	/// </summary>
	WidgetCollectionsPrizeLine[] m_widget_collections_prizeline;

	/// <summary>
	/// Binds the three info-box button names to their handlers. The for_validation flag does not
	/// change what is registered.
	/// </summary>
	public void register_callbacks(bool for_validation = false)
	{
		m_callbacks.register_callback("on_sell_button_clicked", on_sell_button_clicked);
		m_callbacks.register_callback("on_info_back_button_clicked", on_info_back_button_clicked);
		m_callbacks.register_callback("on_upgrade_button_clicked", on_upgrade_button_clicked);
	}

	protected override void Awake()
	{
		base.Awake();
		
		// Sales drive the coin flyoff, and a closed tier-upgrade dialog may reselect the prize
		// line. Both handlers are removed in OnDestroy.
		Collection.on_prize_sold_event += on_prize_sold_listener;
		CollectionsManagerUI.on_upgrade_tier_dialog_closed_event += on_upgrade_tier_dialog_closed_listener;

        m_widget_collections_prizeline = GetComponentsInChildren<WidgetCollectionsPrizeLine>(true);
    }

    public void init()
	{
		// Only the first call subscribes and builds the list, so repeated enables do not stack
		// duplicate handlers. Every call still refreshes the info box.
		if (m_initialized == false)
		{
			m_initialized = true;
			int num_collections = MonoBehaviourSingleton<CollectionsManager>.Instance.Collections.Length;

			WidgetCollectionsPrizeLine.on_prize_selected_event += on_prize_selected_listener;
			Collection.on_collection_unlocked += on_prize_collection_unlocked_listener;
			
			// Rows are bound from fetch_data. A collection unlocking later triggers the same
			// rebuild in on_prize_collection_unlocked_listener.
			m_scrollable_base.rebuild(fetch_data());
			// Tier-limit listeners go on every collection in Collections, not only the available
			// ones shown, so any tier unlock refreshes the info box.
			for (int i = 0; i < num_collections; ++i)
			{
				MonoBehaviourSingleton<CollectionsManager>.Instance.Collections[i].on_tier_limit_unlock_event += on_tier_limit_unlock_listener;
			}

			register_callbacks();
			m_sell_flyoff_pool = new List <SimpleTextFlyoff>();
		}
		
		update_smart_values();
	}

	protected override ISortable[] fetch_data()
	{
		// The collections are sorted by weight, then copied one slot to the right, so index 0
		// stays null. A row handed null by populate deactivates itself, so that first data slot
		// hides its row. Example: three available collections yield {null, c0, c1, c2}.
		Collection[] available_collections = MonoBehaviourSingleton<CollectionsManager>.Instance.AvailableCollections;
		SortingHelper.sort(available_collections, SortType.Weight, false);
		int count = available_collections.Length;

		Collection[] collections_with_counters = new Collection[available_collections.Length + 1];
		Array.Copy(available_collections, 0, collections_with_counters, 1, count);
		return collections_with_counters;
	}

	private void on_tier_limit_unlock_listener(int tier_level)
	{
		update_smart_values();
	}

	/// <summary>
	/// Every row raises this for any selection. The dialog keeps only the latest collection and
	/// shifted index, then redraws the info box.
	/// </summary>
	private void on_prize_selected_listener(string collection_name, int selection_index)
	{
		m_selected_collection = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier(collection_name);
		m_selected_prize_index = selection_index - 1;	
		update_smart_values();
	}
	
	private void on_prize_collection_unlocked_listener(string prize_line_identifier)
	{
		m_scrollable_base.rebuild(fetch_data());
	}

	public void on_upgrade_tier_dialog_closed_listener()
	{
		// if the prizeline is offering the open box trinket, select it after the dialog closes
		Collection prizeline = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier(MonoBehaviourSingleton<CollectionsManagerUI>.Instance.SelectedPrizelineIdentifier);

		if (prizeline != null && prizeline.IsPrizeSpawnOfferActive)
		{
			// Index 0 becomes -1 in on_prize_selected_listener, so the offer is presented through
			// the tier entry of the info box.
			on_prize_selected_listener(prizeline.PrizeLineIdentifier, 0);
		}
	}
	
	/// <summary>
	/// Recomputes everything the info box shows from m_selected_collection and
	/// m_selected_prize_index, writing flags into CollectionsManagerUI and values into the info
	/// widget. There are three cases: no collection, the tier entry (-1), or a prize (0 and up).
	/// ShowInfoBox ends true only for the last two.
	/// </summary>
	private void update_smart_values()
	{
		if (!m_initialized)
		{
			return;
		}
		
		// Looked up once and cached; the lookup repeats only while the field is still null.
		if (m_collection_info_widget == null) 
		{
			m_collection_info_widget = GetComponentInChildren<CollectionInfoWidget>();
		}

		if (m_selected_collection != null)
		{
			string base_bonus = m_selected_collection.CollectionDisplayInfo.base_bonus_text;
			string upper_tier_bonus = m_selected_collection.CollectionDisplayInfo.higher_tier_bonus_text;
			
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.SelectedPrizelineIdentifier = m_selected_collection.PrizeLineIdentifier;			
			
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsPrizeBoxOfferActive = m_selected_collection.IsPrizeSpawnOfferActive;			
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsPrizeBoxVideoOfferActive = m_selected_collection.IsPrizeSpawnVideoOfferAvailable;
			// Reset on every redraw; purchase state is not read from the collection here.
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsPrizeBoxOfferPurchased = false;
			
			
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.PrizeName = m_selected_collection.DisplayName;
			
			if (m_collection_info_widget != null)
			{
				// Tier 0 shows only the base bonus. Any higher tier appends the upper-tier text
				// after a space.
				m_collection_info_widget.TierRewardText = m_selected_collection.Tier == 0 ? base_bonus : base_bonus + " " + upper_tier_bonus;
				m_collection_info_widget.PrizelineSpawnPremiumCost = m_selected_collection.PrizelineSpawnPremiumCost;				
				m_collection_info_widget.PrizelineSpawnDecoyCost = m_selected_collection.PrizelineSpawnDecoyCost;
				m_collection_info_widget.PrizelineSpawnVideoDecoyCost = m_selected_collection.PrizelineSpawnVideoDecoyCost;
				m_collection_info_widget.PrizelineID = m_selected_collection.PrizeLineIdentifier;
				// True when the premium currency on hand is at least the spawn cost. For example,
				// holding 40 against a cost of 50 gives false.
				m_collection_info_widget.CanAffordPrizelineSpawn = 
					MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency) >= m_selected_collection.PrizelineSpawnPremiumCost;
			}
			
		
			// Tier entry: selling is disabled. With the refactor flag on, prize display prefab 3
			// is passed as the preview; without it, no preview object is passed.
			if (m_selected_prize_index == -1) 
			{		
				MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsTierSelected = true;
				MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsPrizeSelected = false;
				m_collection_info_widget.SellingWillLock = false;				
				m_collection_info_widget.CanSell = false;					
				m_collection_info_widget.set_selected_prize_object(m_selected_collection, MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled ? m_selected_collection.get_prize_display_prefab(3) : null);

				MonoBehaviourSingleton<CollectionsManagerUI>.Instance.show_popup_for_bonus_button_hit(m_selected_collection);
			} 
			else 
			{
				MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsTierSelected = false;
				MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsPrizeSelected = true;								
				m_collection_info_widget.set_selected_prize_object(m_selected_collection, m_selected_collection.get_prize_display_prefab(m_selected_prize_index));
				m_collection_info_widget.SellingWillLock = m_selected_collection.will_selling_lock_bonus(m_selected_prize_index);					
                // Selling is allowed only while at least one of this prize is owned.
                // SellingWillLock comes from will_selling_lock_bonus for the same index.
                m_collection_info_widget.CanSell = m_selected_collection.get_prize_count(m_selected_prize_index) >= 1;
                // A rare prize with display name "Gem" and sell value 25 gives "Sell 1 Rare Gem
                // for 25 Coins."; non-rare prizes omit the word "Rare".
                string info_text = string.Format("Sell 1 {0}{1} for {2} Coins.", m_selected_collection.ItemPrefabs[m_selected_prize_index].Rarity == Rarity.Rare ? "Rare " : string.Empty, m_selected_collection.ItemPrefabs[m_selected_prize_index].DisplayName, m_selected_collection.ItemPrefabs[m_selected_prize_index].SellValue.ToString());
				m_collection_info_widget.SellText = info_text;				
			}
		} 
		else 
		{			
			// No collection: both selection flags and the offer flags are cleared, so ShowInfoBox
			// below becomes false.
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsTierSelected = false;
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsPrizeSelected = false;			
			m_collection_info_widget.SellingWillLock = false;				
			m_collection_info_widget.CanSell = false; 		
			m_collection_info_widget.set_selected_prize_object(m_selected_collection, null);			
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsPrizeBoxOfferActive = false;
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsPrizeBoxOfferPurchased = false;
		}
		
		MonoBehaviourSingleton<CollectionsManagerUI>.Instance.ShowInfoBox = MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsTierSelected || MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsPrizeSelected;
	}
		
	/// <summary>
	/// Sells using the stored prize index. The redraw after it recomputes CanSell and the sell text
	/// from the new counts.
	/// </summary>
	void on_sell_button_clicked(int index, GameObject game_object)
	{
		if (m_selected_collection != null) 
		{
			m_selected_collection.sell_trinket(m_selected_prize_index);		
			// force this to update the costs
			update_smart_values();
		} 
	}

	/// <summary>
	/// Clearing the collection sends update_smart_values down its no-selection branch, which hides
	/// the info box.
	/// </summary>
	void on_info_back_button_clicked(int index, GameObject game_object)
	{
		m_selected_collection = null;
		update_smart_values();
	}

	void on_upgrade_button_clicked(int index, GameObject game_object)
	{
		// when this is hit, show a popup that lists the requirements
		if (m_selected_collection != null) 
		{
			// popup for the click on the button
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.show_unlock_tiers_popup(m_selected_collection);
			update_smart_values();
		}
	}
	
	/// <summary>
	/// These members forward to m_callbacks, so UI bindings can look up the names registered in
	/// register_callbacks.
	/// </summary>
	IEnumerable<string> ICallbackRegistry.get_callbacks()
	{
		return m_callbacks.get_callbacks();
	}
	
	void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
	{
		m_callbacks.register_callback(name, callback);
	}
	
	bool ICallbackRegistry.call(string name, int index, GameObject game_object)
	{
		return m_callbacks.call(name, index, game_object);
	}
	
	void IDialogCallbacks.on_create(){}
	void IDialogCallbacks.on_destroy(){}
	
	/// <summary>
	/// Order matters. init must run first, or the m_initialized guard would skip the redraw.
	/// Clearing the selection makes the screen open with the info box hidden.
	/// </summary>
	void IDialogCallbacks.on_enable()
	{
		init();
		m_selected_collection = null;
		update_smart_values();
		GameHelper.wait_to_call(this, jump_to_prize_line); // need to wait for layout to be finished to jump to index 
	}

    /// <summary>
    /// Does nothing unless CollectionToSeek is set. Otherwise it scrolls the list to that
    /// collection, may start the upgrade tutorial, and clears the request.
    /// </summary>
    void jump_to_prize_line()
    {
        if (!string.IsNullOrEmpty(CollectionsManagerDialog.CollectionToSeek))
        {
            m_seek_collection = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier(CollectionsManagerDialog.CollectionToSeek);
            m_scrollable_base.snap_to_data(m_seek_collection);
            display_upgrade_ftue(m_seek_collection.PrizeLineIdentifier);
            CollectionsManagerDialog.CollectionToSeek = string.Empty;
        }
    }

    void display_upgrade_ftue(string collection_name)
    {
        // All four gates must pass: both feature flags on, and both tutorial prompts pointing at
        // valid resources.
        if (MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineFTUEEnabled && MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled && m_upgrade_tutorial_prompt1.ResourceId.IsValid && m_upgrade_tutorial_prompt2.ResourceId.IsValid)
        {

            Collection prize_line = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier(collection_name);
            // Cheeky trick - given our use of LeanPlum segments for feature flagging and A/B testing, we can have a separate segment certify
            // that the user experience Prize Line FTUE flow and gate tutorial unlock by segment member ship.
            bool tutorial_has_been_shown = MonoBehaviourSingleton<TutorialManager>.Instance.get_has_been_shown(m_upgrade_tutorial_prompt1);
            // Skip everyone who's unlocked a tier, and only show the tutorial if it has never been shown before, and a tier limit unlock is in fact available
            if (!tutorial_has_been_shown && prize_line.Tier == 0 && prize_line.is_tier_limit_increase_available())            
            {
                // Both prompts are queued with their dismiss handlers, but only the first is shown
                // now. Dismissing it opens the upgrade dialog and shows the second.
                MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_upgrade_tutorial_prompt1, on_dismiss_upgrade_tutorial1);
                MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_upgrade_tutorial_prompt2, on_dismiss_upgrade_tutorial2);
                // The first prompt is moved down 100 units unless this is the top-weighted
                // collection. The offset is written onto the prompt and is not reset here.
                if(prize_line != MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_with_highest_sort_weight())
                {
                    m_upgrade_tutorial_prompt1.DisplayPositionOffset = new Vector3(0, -100, 0);
                }

                MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_upgrade_tutorial_prompt1);
            }
        }
    }

    /// <summary>
    /// Finds the row bound to the seek collection, opens its upgrade dialog as if its button were
    /// pressed, then shows the second prompt. If no row matches, the second prompt is not shown.
    /// </summary>
    private void on_dismiss_upgrade_tutorial1()
    {
        for (int p = 0; p < m_widget_collections_prizeline.Length; ++p)
        {
            WidgetCollectionsPrizeLine widget = m_widget_collections_prizeline[p];
            if (widget.PrizeLineIdentifier == m_seek_collection.PrizeLineIdentifier)
            {
                widget.open_upgrade_dialog();

                MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_upgrade_tutorial_prompt2);
                break;
            }
        }
    }

    /// <summary>
    /// Completes the tutorial upgrade for real: it unlocks every available tier on the seek
    /// collection, marks a prize offer active, and publishes the new tier. The tier before
    /// unlocking is captured first so the upgrade dialog's fly-off can animate from it. The fly-off
    /// is skipped if that dialog or its PrizeTierUpgradeUI component is absent.
    /// </summary>
    private void on_dismiss_upgrade_tutorial2()
    {
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.TierUpgrade);

        int prior_tier = m_seek_collection.Tier;
        m_seek_collection.unlock_available_tiers();
        m_seek_collection.IsPrizeSpawnOfferActive = true; //  Note: this is a fib for the FTUE, and we want to show a prize for free immediately after buying the tiers
        MonoBehaviourSingleton<CollectionsManagerUI>.Instance.PrizeTier = m_seek_collection.Tier;

        DialogBase dungeon_result_ui_dialog_base = MonoBehaviourSingleton<DialogManager>.Instance.get_dialog("PrizeTierUpgradeRefactor");
        if (dungeon_result_ui_dialog_base != null)
        {
            PrizeTierUpgradeUI prize_tier_upgrade_dialog = dungeon_result_ui_dialog_base.GetComponent<PrizeTierUpgradeUI>();
            if (prize_tier_upgrade_dialog != null)
            {
                prize_tier_upgrade_dialog.play_fly_off(prior_tier);

            }
        }
    }

    /// <summary>
    /// Shows "+value" on a pooled text flyoff for each sale; nothing happens if no flyoff resource
    /// is set.
    /// </summary>
    private void on_prize_sold_listener(int sell_value)
	{
		if (!m_sell_text_flyoff_resource_id.IsValid)
			return;

		// Fetch a non-playing flyoff from the pool, and create one if none is free
		SimpleTextFlyoff flyoff = m_sell_flyoff_pool.FirstOrDefault(x => !x.IsPlaying);
		if (flyoff == null)
		{
			flyoff = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_sell_text_flyoff_resource_id, m_sell_text_flyoff_parent, true).GetComponent<SimpleTextFlyoff>();
			m_sell_flyoff_pool.Add(flyoff);
		}

		if (flyoff != null)
			flyoff.show("+" + sell_value);
	}
	
	/// <summary>
	/// Unhooks the listeners added in Awake and init. Removing a handler that was never added, as
	/// when init never ran, has no effect. The per-collection loop runs only when Collections is
	/// non-null.
	/// </summary>
	void OnDestroy()
	{
		Collection.on_prize_sold_event -= on_prize_sold_listener;
		WidgetCollectionsPrizeLine.on_prize_selected_event -= on_prize_selected_listener;
		Collection.on_collection_unlocked -= on_prize_collection_unlocked_listener;
		CollectionsManagerUI.on_upgrade_tier_dialog_closed_event -= on_upgrade_tier_dialog_closed_listener;
		if (MonoBehaviourSingleton<CollectionsManager>.Instance.Collections != null)
		{
			int num_collections = MonoBehaviourSingleton<CollectionsManager>.Instance.Collections.Length;
			for (int i = 0; i < num_collections; ++i)
			{
				MonoBehaviourSingleton<CollectionsManager>.Instance.Collections[i].on_tier_limit_unlock_event -= on_tier_limit_unlock_listener;
			}
		}
	}

	/// <summary>
	/// Tells every row the screen closed so each clears its new badge, then clears the menu-level
	/// new badge.
	/// </summary>
	void IDialogCallbacks.on_disable()
	{
		if (on_prizeline_screen_closed != null)
		{
			on_prizeline_screen_closed();
		}
		MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsMenuScreenNewBadgeActive = false;
	}

	void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list){}
	void IDialogCallbacks.on_showing(){}
	void IDialogCallbacks.on_shown(){}
	void IDialogCallbacks.on_covering(){}
	void IDialogCallbacks.on_covered(){}
	void IDialogCallbacks.on_uncovering(){}
	void IDialogCallbacks.on_uncovered(){}
	void IDialogCallbacks.on_hiding(){}
	void IDialogCallbacks.on_hidden(){}
}
