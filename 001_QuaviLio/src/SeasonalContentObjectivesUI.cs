using UnityEngine;

public class SeasonalContentObjectivesUI : ScreenScrollable, ICallbackProvider, INamedValueProvider
{
	private const string SCREEN_IDENTIFIER						= "SeasonalContentObjectives";
	private const string HOW_TO_EARN_FTUE_COMPLETED_SAVE_KEY	= "SeasonalContentObjectivesUI.HowToEarnFTUECompleted";
	
	[SerializeField] ResourceLoader m_how_to_earn_resource_loader;

	GameObject m_how_to_earn_overlay;
	NamedValueBool m_how_to_earn_visible;
	NamedValueBool m_how_to_earn_ftue_visible;


	public void register_callbacks(bool for_validation = false)
	{
		DefaultCallbackRegistry.Instance.register_callback("SeasonalContentObjectivesUI.on_back_pressed_receiver", on_back_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("SeasonalContentObjectivesUI.on_how_to_earn_back_pressed_receiver", on_how_to_earn_back_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("SeasonalContentObjectivesUI.on_spawn_seasonal_prize_pressed_receiver", on_spawn_seasonal_prize_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("SeasonalContentObjectivesUI.on_how_to_earn_pressed_receiver", on_how_to_earn_pressed_receiver);
		DefaultCallbackRegistry.Instance.register_callback("SeasonalContentObjectivesUI.on_watch_video_pressed_receiver", on_watch_video_pressed_receiver);
	}

	
	public void register_named_values()
	{
		m_how_to_earn_visible = NamedValueRegistry.Root.set_bool("SeasonalContentObjectivesUI.HowToEarnVisible", false);
		m_how_to_earn_ftue_visible = NamedValueRegistry.Root.set_bool("SeasonalContentObjectivesUI.HowToEarnFTUEVisible", false);
	}
	
	protected override void Awake()
	{
		base.Awake();

		register_callbacks();
		register_named_values();
		
		// The help button stays highlighted until the player has opened the help overlay once, and
		// that is then remembered in the save.
		m_how_to_earn_ftue_visible.set_value(!SaveSystemHelper.load_bool(HOW_TO_EARN_FTUE_COMPLETED_SAVE_KEY, false));
		
		// Unsubscribed in OnDestroy. The event is static, so a screen that was never unsubscribed
		// would still be called after it is gone.
		WidgetSeasonalContentObjectiveTier.on_claim_pressed_event += on_claim_pressed_listener;

		// Rebuild with the data...
		m_scrollable_base.rebuild(fetch_data());

		PremiumItem seasonal_prize_item = MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item("SeasonalPrize");
		if (seasonal_prize_item != null)
		{
			// Refreshing here switches the prize item into its video-discount state before the
			// player sees the screen.
			seasonal_prize_item.refresh_video_available(); // Slight hack. This forces the item into a "watch a video for a discount" state if one is available.
		}
	}
	
	void OnEnable()
	{
		// Deferred so the scroll list has laid out its rebuilt data before snapping to the first
		// unclaimed tier.
		GameHelper.wait_to_call(this, () =>
		{
			m_scrollable_base.snap_to_data(get_first_unclaimed_tier());
		});
	}
	
	void OnDestroy()
	{
		WidgetSeasonalContentObjectiveTier.on_claim_pressed_event -= on_claim_pressed_listener;
	}

	private void on_back_pressed_receiver(int index_in, GameObject object_in)
	{
		MonoBehaviourSingleton<DialogManager>.Instance.close(this.gameObject);
	}

	private void on_how_to_earn_pressed_receiver(int index_in, GameObject object_in)
	{
		// Help is offered only while the event is active.
		if (SeasonalContentManager.Instance.CurrentPhase != EventContentManager.EventContentPhase.Active)
		{
			return;
		}

		// A second press while the overlay exists would load it twice and subscribe the back
		// button twice.
		if (m_how_to_earn_overlay != null) // Appease multiple-button hyperactivity.
		{
			return;
		}

		if (m_how_to_earn_ftue_visible.get_value()) // Hide the "FTUE button", if it's visible.
		{
			m_how_to_earn_ftue_visible.set_value(false);
			SaveSystemHelper.save_bool(HOW_TO_EARN_FTUE_COMPLETED_SAVE_KEY, true);
		}

		// Hook back button up for closing out the loaded video.
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.on_hardware_back_button_up_event += on_how_to_earn_back_pressed_listener;

		// Subscribing before loading means the hardware back button can always close this overlay.
		m_how_to_earn_overlay = m_how_to_earn_resource_loader.load();
		m_how_to_earn_visible.set_value(true);
	}

	private void on_how_to_earn_back_pressed_receiver(int index_in, GameObject object_in)
	{
		on_how_to_earn_back_pressed_listener();
	}

	/// <summary>
	/// Unsubscribes first, even with no overlay, so repeated back presses never pile up handlers.
	/// </summary>
	private void on_how_to_earn_back_pressed_listener()
	{
		// A stack of back button signal subscribers is forming...insight!
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.on_hardware_back_button_up_event -= on_how_to_earn_back_pressed_listener;

		if (m_how_to_earn_overlay == null)
		{
			return;
		}

		// The field still refers to the destroyed object, which Unity treats as null, so the guard
		// in the open handler lets help reopen.
		Destroy(m_how_to_earn_overlay);
		m_how_to_earn_visible.set_value(false);
	}

	/// <summary>
	/// A successful purchase closes the screen. On failure the shortfall dialog shows the item's
	/// premium price.
	/// </summary>
	private void on_spawn_seasonal_prize_pressed_receiver(int index_in, GameObject object_in)
	{
		// Make sure we can buy the purchasable first...
		if (!MonoBehaviourSingleton<BonusItemsManager>.Instance.purchase_item("SeasonalPrize", SCREEN_IDENTIFIER))
		{
			// Since we didn't have enough currency to make the purchase, direct into the generic openable for not enough currency.
			PremiumItem item = MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item("SeasonalPrize");
			MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "SeasonalPrize", item.PremiumCurrencyCost);
		}
		else
		{
			MonoBehaviourSingleton<DialogManager>.Instance.close(this.gameObject);
		}
	}

	private void on_watch_video_pressed_receiver(int index_in, GameObject object_in)
	{
		// Update the purchaseable index to account for player watching videos for the discount on the obtainable.
		PremiumItem item = MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item("SeasonalPrize");
		if (item != null)
		{
			// The button index is cast straight to a video placement, so button indexes must match
			// the enum values.
			item.apply_effects_with_video_watching((IncentVideoPlacement)index_in);
			
			// Close the dialog again now for the Seasonal Prize force button since you can spend premium (include !free) to push through the reward collection within this dialog.
			DialogBase dialog_base = DialogBase.find_dialog_base(this.gameObject);
			if (dialog_base != null)
			{
				MonoBehaviourSingleton<DialogManager>.Instance.close(dialog_base.gameObject);
			}
		}
	}

	private void on_claim_pressed_listener()
	{
		// Closes the screen once nothing more can be claimed.
		if (SeasonalContentManager.Instance.CurrentSeasonalContent != null && SeasonalContentManager.Instance.CurrentSeasonalContent.IsMaxClaimLimitReached)
		{
			// We're finished claiming everything! Close out the dialog.
			MonoBehaviourSingleton<DialogManager>.Instance.close(this.gameObject);
		}
	}

	protected override ISortable[] fetch_data()
	{
		// The tiers array is sorted in place, so the event's own Tiers order changes too.
		SeasonalContentObjectiveTier[] data = SeasonalContentManager.Instance.CurrentSeasonalContent.Tiers;

		SortingHelper.sort<SeasonalContentObjectiveTier>(data, SortType.Weight);

		return data;
	}

	private SeasonalContentObjectiveTier get_first_unclaimed_tier()
	{
		// Walks the sorted data, so the result is the lowest-weight tier not yet rewarded. Null
		// means everything is claimed.
		ISortable[] tiers = m_scrollable_base.Data;
		if (tiers == null)
		{
			return null;
		}

		for (int i = 0; i < tiers.Length; ++i)
		{
			SeasonalContentObjectiveTier objective_tier = tiers[i] as SeasonalContentObjectiveTier;
			if (objective_tier == null)
			{
				continue;
			}

			if (!objective_tier.HasBeenRewarded)
			{
				return objective_tier;
			}
		}

		return null;
	}
}
