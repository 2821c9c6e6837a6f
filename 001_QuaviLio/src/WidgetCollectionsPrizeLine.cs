/*
 * Binds one Collection to a row of the prize-line list and mirrors its state into named values,
 * which the theming engine reads under the prefix "PrizeScreen.{m_widget_identifier}.". Awake
 * registers those values and the row's button callbacks under the same prefix. populate moves
 * event subscriptions from the previous collection to the new one. refresh copies tier, unlock,
 * offer and badge state plus four per-prize slots into the values. Button presses raise the static
 * on_prize_selected_event, which CollectionsManagerDialog and every row hear, so other rows can
 * clear their highlight.
 */
using UnityEngine;
using System;
using MissionControl;

public class WidgetCollectionsPrizeLine : WidgetScrollable, ICallbackProvider, INamedValueProvider
{
	// the following constants are used to determine timing of when to
	// play sounds - a longer wait is needed for lower tiers because there are
	// more prizes to reveal
	private const float LOWER_TIER_SOUND_DELAY = 0.8f; 
	
	//==============================================
	//
	//  Named Values for the Themeing engine
	//
	//==============================================
	private NamedValueString m_collection_name;
	/// <summary>
	/// Each field is a handle returned by NamedValueRegistry in register_named_values. refresh only
	/// calls set_value on them, so Awake must run before it.
	/// </summary>
	private NamedValueInt m_tier_level;
	private NamedValueInt m_platinum_tier_count;
	private NamedValueInt m_unlock_level;
	private NamedValueBool m_is_unlocked;
	private NamedValueInt m_max_tier_unlocked;
	private NamedValueBool m_upgrade_available;
	private NamedValueBool m_offer_available;
	private NamedValueBool m_new_badge_visible;

	// the following named values use a tacked on number to 
	// specified the specific one.  For example  PrizeCount1
	private NamedValueObject[] m_prize_objects;
	private NamedValueInt[] m_prize_rarity;
	private NamedValueInt[] m_prize_counts;
	private NamedValueInt[] m_prizes_needed;
	private NamedValueBool[] m_prize_reqs_met;

	/// <summary>
	/// Holds 0 after populate or the upgrade button, and the pressed button index after a prize
	/// click. It becomes -1 once another row's selection clears it.
	/// </summary>
	private NamedValueInt m_current_selection;
	
	/// <summary>
	/// Static, so one selection reaches the dialog and every live row.
	/// </summary>
	public static event Action<string, int> on_prize_selected_event;

	// note: all references to "selected" use the data index, i.e. 0=tier prize, 
	//    1=prize 1, ...  However, the index passed back from the callback
	//    is the button index, so index_in - 1 should be used to determine 
	//    which prize is selected.
	
	
	Collection m_collection;
	public override ISortable Data
	{
		get { return m_collection; }
	}

	public string PrizeLineIdentifier
	{
		get { return m_collection == null ? null : m_collection.PrizeLineIdentifier; }
	}
	
	/// <summary>
	/// Called when the list rebinds this row, possibly to a different collection or to null.
	/// Running coroutines are stopped and the old collection's handlers removed first, so a reused
	/// row never refreshes for data it no longer shows.
	/// </summary>
	public override void populate(object data)
	{
		StopAllCoroutines();
		if (m_collection != null)
		{
			m_collection.on_prize_count_changed_event -= on_prize_count_changed_listener;
			m_collection.on_tier_limit_unlock_event -= on_tier_limit_unlock_listener;
			Collection.on_collection_unlocked -= on_collection_unlocked_listener;
			Collection.on_prize_bonus_level_changed_event -= on_prize_bonus_level_changed_listener;
			Collection.on_prize_sold_event -= on_prize_sold_listener;
			// The refactor-only events are removed under the flag's current value, the same
			// condition used when they were added.
			if (MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled)
			{
				Collection.on_update_tier_event -= on_update_tier_listener;
				Collection.on_prizeline_offer_changed_event -= on_prizeline_offer_changed_listener;
			}
		}
		
		m_collection = (data as Collection);
		
		// A null entry, such as the leading empty slot from CollectionsManagerDialog.fetch_data,
		// hides the row and leaves it unsubscribed.
		if (m_collection == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}		
		
		m_collection.on_prize_count_changed_event += on_prize_count_changed_listener;
		m_collection.on_tier_limit_unlock_event += on_tier_limit_unlock_listener;
		Collection.on_collection_unlocked += on_collection_unlocked_listener;
		Collection.on_prize_bonus_level_changed_event += on_prize_bonus_level_changed_listener;
		Collection.on_prize_sold_event += on_prize_sold_listener;
		if (MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled)
		{
			Collection.on_update_tier_event += on_update_tier_listener;
			Collection.on_prizeline_offer_changed_event += on_prizeline_offer_changed_listener;
		}
		
		// A fresh binding starts with slot 0, the tier entry, as the current selection.
		m_current_selection.set_value(0);
		
		NGUITools.SetActive(gameObject, true);
		refresh();
	}	
	
	/// <summary>
	/// Copies the bound collection's state into the named values; does nothing while unbound.
	/// </summary>
	public override void refresh()
	{
		
		if (m_collection == null)
		{
			return;
		}
		
		
		m_collection_name.set_value(m_collection.CollectionDisplayInfo.collection_name);
		m_tier_level.set_value(m_collection.Tier);
		m_platinum_tier_count.set_value(m_collection.PlatinumTierCount);
		m_unlock_level.set_value(m_collection.UnlockLevel);
		m_is_unlocked.set_value(!m_collection.IsLocked);
		m_max_tier_unlocked.set_value(m_collection.TierLimit);

		m_upgrade_available.set_value(m_collection.is_tier_limit_increase_available());

		m_offer_available.set_value(m_collection.IsPrizeSpawnOfferActive);
		
		m_new_badge_visible.set_value(m_collection.ShowNewBadge);
		
		
		int tier =  m_collection.Tier;
		CollectionsManager.TierData[] tiers = MonoBehaviourSingleton<CollectionsManager>.Instance.TierRequirementsData;
		// A tier beyond the requirements table uses the last row. For example, tier 7 with five
		// rows reads row 4.
		if (tier >= tiers.Length)
			tier = tiers.Length-1;
		
		
		for (int j=0; j<4; j++)
		{	
			
			int prize_count = m_collection.get_prize_count(j);
			m_prize_counts[j].set_value(prize_count);

			Rarity rarity = m_collection.ItemPrefabs[j].Rarity;
			// The required count depends on the prize's rarity at that tier. PrizeReqsMet turns
			// true once the count reaches it, e.g. 3 owned against 3 needed is met.
			int needed = tiers[tier].get_required_prize_count(rarity);
			m_prizes_needed[j].set_value(needed);
			m_prize_reqs_met[j].set_value(prize_count >= needed);
			m_prize_rarity[j].set_value((int)rarity);		
			m_prize_objects[j].set_value(m_collection.get_prize_display_prefab(j));
		}
	}

	
	
	//==============================================
	//
	//  Callbacks
	//
	//==============================================
	public void register_callbacks(bool for_validation = false)
	{
		// create the string to match the specific callbacks with the widget index
		string prefix = string.Format("PrizeScreen.{0}.", m_widget_identifier);
		DefaultCallbackRegistry.Instance.register_callback(prefix+"on_upgrade_button_clicked", on_upgrade_button_clicked);
		DefaultCallbackRegistry.Instance.register_callback(prefix+"on_select_prize_button_clicked", on_select_prize_button_clicked);
	}
	
	//==============================================
	//
	//  Named Values
	//
	//==============================================
	public void register_named_values()
	{
		// create the string to match the specific named values with the widget index
		string prefix = string.Format("PrizeScreen.{0}.", m_widget_identifier);
		m_collection_name = NamedValueRegistry.Root.set_string(prefix + "CollectionName", string.Empty);
		m_tier_level = NamedValueRegistry.Root.set_int(prefix + "TierLevel",0);
		m_platinum_tier_count = NamedValueRegistry.Root.set_int(prefix + "PlatinumTierCount", 0);
		m_unlock_level = NamedValueRegistry.Root.set_int(prefix+ "UnlockLevel",0);
		m_is_unlocked = NamedValueRegistry.Root.set_bool(prefix + "IsUnlocked",false);
		m_max_tier_unlocked = NamedValueRegistry.Root.set_int(prefix + "MaxTierUnlocked",0);
		m_upgrade_available = NamedValueRegistry.Root.set_bool(prefix + "UpgradeAvailable",false);
		m_offer_available = NamedValueRegistry.Root.set_bool(prefix + "OfferAvailable",false);
		m_new_badge_visible = NamedValueRegistry.Root.set_bool(prefix + "NewBadge",false);

		
		m_prize_counts = new NamedValueInt[4];
		m_prizes_needed = new NamedValueInt[4];
		m_prize_rarity = new NamedValueInt[4];
		m_prize_objects = new NamedValueObject[4];
		m_prize_reqs_met = new NamedValueBool[4];
		for (int j=0; j<4; j++)
		{
			m_prize_counts[j] = NamedValueRegistry.Root.set_int(prefix + "PrizeCount" + j,0);
			m_prizes_needed[j] = NamedValueRegistry.Root.set_int(prefix + "PrizesNeeded" + j,0);
			m_prize_rarity[j] = NamedValueRegistry.Root.set_int(prefix + "PrizeRarity" + j,0);
			m_prize_objects[j] = NamedValueRegistry.Root.set_object(prefix + "PrizeObject" + j, null);
			m_prize_reqs_met[j] = NamedValueRegistry.Root.set_bool(prefix + "PrizeReqsMet" + j,false);
		}
		m_current_selection = NamedValueRegistry.Root.set_int(prefix + "CurrentSelection", 0);
	}

	/// <summary>
	/// Callbacks and named values are registered here, before any populate, because refresh writes
	/// to them. The row also listens to its peers' selections and to the screen-closed signal for
	/// its whole lifetime.
	/// </summary>
	protected void Awake()
	{
		register_callbacks(false);
		register_named_values();
		
		on_prize_selected_event += on_prize_selected_listener;
		CollectionsManagerDialog.on_prizeline_screen_closed += on_prizeline_screen_closed_listener;

		// The cannot-sell handler is static, so s_static_init_done makes it attach once for all
		// rows, giving one sound per failed sale rather than one per row.
		if (!s_static_init_done)
		{
			Collection.on_prize_cannot_sell_event += on_prize_cannot_sell_listener;
			s_static_init_done = true;
		}
					
	}

	/// <summary>
	/// The listeners added in populate are removed here only when a collection was bound; those
	/// added in Awake are always removed. Anything not unhooked keeps this destroyed widget
	/// referenced by the static events.
	/// </summary>
	void OnDestroy()
	{
		if(m_collection != null)
		{
			m_collection.on_prize_count_changed_event -= on_prize_count_changed_listener;
			m_collection.on_tier_limit_unlock_event -= on_tier_limit_unlock_listener;
			Collection.on_collection_unlocked -= on_collection_unlocked_listener;
			Collection.on_prize_bonus_level_changed_event -= on_prize_bonus_level_changed_listener;
			Collection.on_prize_sold_event -= on_prize_sold_listener;
			Collection.on_update_tier_event -= on_update_tier_listener;
			Collection.on_prizeline_offer_changed_event -= on_prizeline_offer_changed_listener;
		}

		on_prize_selected_event -= on_prize_selected_listener;
		CollectionsManagerDialog.on_prizeline_screen_closed -= on_prizeline_screen_closed_listener;
	}
	
	private void on_upgrade_button_clicked(int index_in, GameObject object_in)
	{
		open_upgrade_dialog();
	}

	/// <summary>
	/// Also called by CollectionsManagerDialog when the first upgrade tutorial prompt is dismissed.
	/// The dialog turns index 0 into its tier entry. With a null identifier, every bound row, this
	/// one included, then drops its selection to -1.
	/// </summary>
	public void open_upgrade_dialog()
	{
		m_current_selection.set_value(0);

		if (on_prize_selected_event != null && m_collection != null)
		{
			// Use a null prize_line_identifier when the PrizeLineRefactor A/B Test segment is enabled so 
			// that the selection listener will notify our registrant (CollectionsManagerDialog), which will
			// update the CID (Current Infobox Dialog)
			if (MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled)
				on_prize_selected_event(null, 0);
			else
				on_prize_selected_event(m_collection.PrizeLineIdentifier, 0);
		}

		if (m_collection != null)
		{
			MonoBehaviourSingleton<CollectionsManagerUI>.Instance.show_unlock_tiers_popup(m_collection);
		}
	}
		
	/// <summary>
	/// index_in is the button index; the dialog subtracts one, while this row stores it unchanged.
	/// This row's own listener ignores the event because the identifiers match.
	/// </summary>
	private void on_select_prize_button_clicked(int index_in, GameObject object_in)
	{
		m_current_selection.set_value(index_in);
		
		if (on_prize_selected_event != null && m_collection != null)
			on_prize_selected_event(m_collection.PrizeLineIdentifier, index_in);
	}
	
	/// <summary>
	/// Clears the highlight on rows other than the selected one; unbound rows and the matching row
	/// keep theirs.
	/// </summary>
	private void on_prize_selected_listener(string collection_identifier, int selection_index)
	{
		if (m_collection == null || m_collection.PrizeLineIdentifier == collection_identifier)
			return;
		
		m_current_selection.set_value(-1);
	}
	
	
	/// <summary>
	/// Every model change the row subscribes to ends in a full refresh; no partial update is done.
	/// </summary>
	private void on_prize_count_changed_listener()
	{
		refresh();
	}
	
	private void on_collection_unlocked_listener(string prize_line_identifier)
	{
		refresh();
	}
	
	private void on_tier_limit_unlock_listener(int tier)
	{
		refresh();
	}
	
	/// <summary>
	/// The event is static, so every bound row plays the sell sound and refreshes on any sale.
	/// </summary>
	private void on_prize_sold_listener(int sell_value)
	{
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell);
		refresh();
	}
	
	private void on_update_tier_listener()
	{
		refresh();
	}

	private void on_prizeline_offer_changed_listener()
	{
		refresh();
	}
	
	/// <summary>
	/// Clears the new badge on the model as well as on screen, so it stays hidden when the row next
	/// refreshes.
	/// </summary>
	private void on_prizeline_screen_closed_listener()
	{
		if (m_collection != null)
		{
			m_collection.ShowNewBadge = false;
			m_new_badge_visible.set_value(false);
		}
	}

	/// <summary>
	/// Filtered to this row's collection. When the bonus level falls, the sell sound plays at once
	/// and the relock sound after LOWER_TIER_SOUND_DELAY. For example, level 2 to 1 plays both,
	/// while 1 to 2 plays neither.
	/// </summary>
	private void on_prize_bonus_level_changed_listener(string prize_line_identifier, int bonus_level_before, int bonus_level_now)
	{
		if (m_collection.PrizeLineIdentifier == prize_line_identifier)
		{
			refresh();
			if (bonus_level_now < bonus_level_before) {		
				MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell);
				MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CollectionRelocked, LOWER_TIER_SOUND_DELAY);
			}
		}
	}
	
	static void on_prize_cannot_sell_listener()
	{
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CannotSell);
	}

	/// <summary>
	/// Shared by all rows. It is set once the static cannot-sell handler is attached and is never
	/// reset.
	/// </summary>
	private static bool s_static_init_done = false;
}
