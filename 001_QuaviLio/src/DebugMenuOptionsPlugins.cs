/*
 * Builds a nested in-game debug menu for ads, rewarded offers, achievements, automation status and
 * account login. Each menu method creates a DebugMenuFunction, inserts entries (either a plain
 * label or a label with a click action), and opens the result through
 * DebugMenuDisplay.Instance.open_sub_menu. Navigation starts at debug_menu_items; an entry that
 * names another menu method opens that submenu when clicked. Label text is built by string
 * concatenation when a menu method runs, so every shown value is a snapshot taken at that moment.
 * The one piece of shared mutable state, s_last_social_network_type, carries the requested login
 * service from login_social to on_account_login_listener, which runs later when the login event
 * fires.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

[DebugMenuMainFunctionClassAttribute]
public static class DebugMenuOptionsPlugins {

	/// <summary>
	/// Markup colors passed to DebugMenuDisplay.get_colored_string; COLOR_INACTIVE marks a status
	/// line whose limit currently blocks the placement, and COLOR_ACTIVE marks every other case.
	/// </summary>
	private const String COLOR_ACTIVE = "#92CD00";
	private const String COLOR_INACTIVE = "#CD2900";

	/// <summary>
	/// Holds the service type of a login started from this menu, so the login event handler knows
	/// which account type to create. INVALID means no menu-started login is waiting for a response.
	/// </summary>
	private static AccountServiceType s_last_social_network_type = AccountServiceType.INVALID;

	[DebugMenuMainFunction("[Plugins]", 8)]
	private static void debug_menu_items () {
		// Each menu receives a delegate back to the method that builds it, so the same method can
		// be invoked to produce that menu again.
		var main = new DebugMenuFunction(debug_menu_items);

		main.insert("[Interstitials]", interstitials_menu);
		main.insert("[Incentivized]", incentivized_menu);
		main.insert("[Banners]", banners_menu);
		main.insert("[Achievements]", achievements_menu);
		main.insert("[GCAutomation]", gc_automation_menu);
		main.insert("[Social]", social_menu);

		DebugMenuDisplay.Instance.open_sub_menu(main);
	}

	/************
	 * Interstitials
	 *************/

	private static void interstitials_menu () {
		var menu = new DebugMenuFunction(interstitials_menu, 0.25f);

		// The label shows the flag's value at build time; clicking flips the current value, so the
		// label text does not change until the menu is built again.
		menu.insert("Disable All: " + MonoBehaviourSingleton<InterstitialInfo>.Instance.DebugDisable,
				() => MonoBehaviourSingleton<InterstitialInfo>.Instance.DebugDisable =
				      !MonoBehaviourSingleton<InterstitialInfo>.Instance.DebugDisable);

		menu.insert(">" + AdSystemCoinDozer.Status);

		menu.insert("[Global]", global_interstitial_menu);
		menu.insert("[External]", external_interstitial_menu);
		menu.insert("[Internal]", internal_interstitial_menu);

		// Copying kvp.Value into a local gives each click action its own interstitial to open.
		foreach (var kvp in InterstitialInfo.Instance.InterstitialPlacements) {
			var interstitial = kvp.Value;
			menu.insert("[" + interstitial.Name + "]", () => interstitial_menu(interstitial));
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void global_interstitial_menu () {
		var menu = new DebugMenuFunction(global_interstitial_menu, 0.25f);

		menu.insert("GlobCooldown: " + InterstitialInfo.GlobalCooldown);
		menu.insert("GlobFreqCapTimesShown: " + InterstitialInfo.GlobalFrequencyCapTimesShown);
		menu.insert("GlobFreqCapTimeBlock: " + InterstitialInfo.GlobalFrequencyCapTimeBlock);
		menu.insert("GlobFreqCap: " + InterstitialInfo.GlobalFrequencyCap);

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void internal_interstitial_menu () {
		var menu = new DebugMenuFunction(internal_interstitial_menu, 0.25f);

		menu.insert("Internal Interstitials Enabled: " + AdSystemCoinDozer.InternalInterstitialsEnabled,
				() => { });

		menu.insert(String.Format("Views Without Purchase: {0}", InternalInterstitialIAP.NumViewsWithoutPurchase));

		// The null check means the [IAP] and [Promo] entries are simply left out when no internal
		// interstitial collection exists.
		var interstitials = InternalInterstitialAdapter.all_interstitials;
		if (interstitials != null) {
			// The filtering runs when the entry is clicked, not when the menu is built. It keeps
			// only the entries whose value has the given runtime type and copies them into a new
			// dictionary with the same keys.
			menu.insert("[IAP]",
					() => internal_interstitial_type_menu(
							interstitials.Where(x => x.Value is InternalInterstitialIAP).ToDictionary(x => x.Key, x => x.Value)));

			menu.insert("[Promo]",
					() => internal_interstitial_type_menu(
							interstitials.Where(x => x.Value is InternalInterstitialPromo).ToDictionary(x => x.Key, x => x.Value)));
		}
		
		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void external_interstitial_menu () {
		var menu = new DebugMenuFunction(external_interstitial_menu, 0.25f);

		menu.insert("External Interstitials Enabled: " + AdSystemCoinDozer.ExternalInterstitialsEnabled,
				() => { });

		// AdsEnabled is negated, so this line reads True when ads are turned off.
		menu.insert("Remove Ads Active: " + !AdSystemCoinDozer.AdsEnabled);

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void internal_interstitial_type_menu (Dictionary<String, InternalInterstitial> interstitials) {
		// The rebuild delegate captures the same filtered dictionary, so rebuilding shows the same
		// set of interstitials with fresh cooldown values.
		var menu = new DebugMenuFunction(() => internal_interstitial_type_menu(interstitials), 0.25f, "internal_interstitial_iap_menu");

		foreach (var kvp in interstitials) {
			// Entries that are not InternalInterstitialBase have no cooldown to show, so they get
			// no line.
			var base_interstitial = kvp.Value as InternalInterstitialBase;
			if (base_interstitial == null) {
				continue;
			}
			// CooldownRemaining is treated as seconds; for example, 90 becomes a 1:30 TimeSpan
			// before formatting. Clicking the line sets Cooldown to 0 for that interstitial.
			menu.insert(
					kvp.Key + " Cooldown: " + DateTimeUtilities.get_formatted_time_span(TimeSpan.FromSeconds(base_interstitial.CooldownRemaining)),
					() => base_interstitial.Cooldown = 0);
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void interstitial_menu (Interstitial interstitial) {
		var menu = new DebugMenuFunction(() => interstitial_menu(interstitial), 0.25f, "interstitial_menu");

		// The counter line is added only for the placement with this exact name, and that
		// placement is then cast to IdleInterstitial to read its counter and threshold.
		if (interstitial.Name == "IdleInterstitial") {
			var idleInterstitial = interstitial as IdleInterstitial;
			menu.insert(idleInterstitial.Counter + " / " + idleInterstitial.ShowTimeThreshold);
		}

		menu.insert(">" + interstitial.Status);

		menu.insert("Show Now", () => show_interstitial(interstitial));

		menu.insert("Leanplum: " + interstitial.VariableID);
		menu.insert("Allowed: " + interstitial.Allowed);
		menu.insert("Currently Enabled: " + interstitial.Enabled);

		menu.insert("LastShown: " + interstitial.LastShownDate);
		menu.insert("Cooldown: " + interstitial.CooldownTimeSpan);

		menu.insert("GlobalCooldown? " + (interstitial.GlobalCooldownEnabled ? "Yes" : "No"));
		menu.insert("GlobalCap? " + (interstitial.GlobalFrequencyCapEnabled ? "Yes" : "No"));

		menu.insert("NewUserCooldown: " + interstitial.NewUserCooldownTimeSpan);
		menu.insert("UpdUserCooldown: " + interstitial.UpdatingUserCooldownTimeSpan);

		menu.insert("NewUserCooldownCoin: " + interstitial.NewUserCooldownCoins);
		menu.insert("UpdUserCooldownCoin: " + interstitial.UpdatingUserCooldownCoins);

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	/// <summary>
	/// Makes a forced show as likely as possible to find internal content before handing the
	/// placement to the ad system.
	/// </summary>
	private static void show_interstitial (Interstitial interstitial) {
		if (AdSystemCoinDozer.InternalInterstitialsEnabled) {
			// OfType is deferred, so both loops below enumerate the placement's result again, and
			// entries that are not InternalInterstitialBase are skipped each time.
			var interstitialsForPlacement = InternalInterstitialAdapter.get_interstitials_for_placement(interstitial.PlacementID).OfType<InternalInterstitialBase>();
			var anyReady = false;
			foreach (var interstitialItr in interstitialsForPlacement) {
				// A CooldownRemaining of zero or less counts as ready; one ready interstitial is
				// enough, and the scan stops there.
				if (interstitialItr.CooldownRemaining <= 0) {
					anyReady = true;
					break;
				}
			}
			// Cooldowns are cleared only when none is ready. For example, with remaining cooldowns
			// of 30 and 60, both become 0; with 0 and 60, nothing changes. An empty placement
			// leaves nothing to reset.
			if (!anyReady) {
				foreach (var interstitialItr in interstitialsForPlacement) {
					interstitialItr.Cooldown = 0;
				}
			}
		}
		// This call happens whether or not internal interstitials are enabled and whether or not
		// any cooldown was reset.
		AdSystemCoinDozer.Instance.show_interstitial(interstitial);
	}

	/************
	 * Banners
	 *************/

	private static void banners_menu () {
		var menu = new DebugMenuFunction(banners_menu, 0.25f);

		menu.insert("AreBannersTempDisabled: " + AdSystemCoinDozer.AreBannersTempDisabled);
		menu.insert("Show Banner", () => AdSystemCoinDozer.Instance.show_banner());
		menu.insert("Hide Banner", () => AdSystemCoinDozer.Instance.disable_banner());
		menu.insert("Next Banner", () => AdSystemCoinDozer.Instance.next_banner());

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	/************
	 * Incentivized
	 *************/

	private static void incentivized_menu () {
		var menu = new DebugMenuFunction(incentivized_menu, 0.25f);

		menu.insert("[OfferWall]", offerwall_menu);
		menu.insert("[Video]", video_menu);

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void offerwall_menu () {
		var menu = new DebugMenuFunction(offerwall_menu, 0.25f);

		menu.insert("Show OfferWall For Coins",
				() => { OfferWallManagerCoinDozer.Instance.show_offerwall(OfferWallPlacement.DebugFreeCoins); });

		menu.insert("Show OfferWall For Premium Currency", () => OfferWallManagerCoinDozer.Instance.show_offerwall(OfferWallPlacement.DebugFreePremiumCurrency));

		menu.insert(String.Format("OfferWallTutorials: {0}", OfferWallManagerCoinDozer.Instance.IsTutorialEnabled),
				() => OfferWallManagerCoinDozer.Instance.IsTutorialEnabled = !OfferWallManagerCoinDozer.Instance.IsTutorialEnabled);
		
		menu.insert(String.Format("OfferWallVideoTutorials: {0}", OfferWallManagerCoinDozer.Instance.IsVideoTutorialEnabled),
				() => OfferWallManagerCoinDozer.Instance.IsVideoTutorialEnabled = !OfferWallManagerCoinDozer.Instance.IsVideoTutorialEnabled);

		menu.insert(String.Format("OfferWallForceVideoFail: {0}", OfferWallManagerCoinDozer.Instance.ForceTutorialVideoFail),
				() => OfferWallManagerCoinDozer.Instance.ForceTutorialVideoFail = !OfferWallManagerCoinDozer.Instance.ForceTutorialVideoFail);

		menu.insert("+1 TapJoy Points",
				() => DebugMenuOptionsGameSystems.award_offerwall_coins(1));

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void video_menu () {
		var menu = new DebugMenuFunction(video_menu, 0.25f);

		menu.insert("[Onboarding]", video_onboarding_menu);
		menu.insert("[Global]", global_video_limit_menu);

		// Each entry calls the incentivized_menu overload that takes an Incentivized, not the
		// parameterless menu above. Each closure keeps its own placement.
		foreach (var kvp in IncentivizedInfo.Instance.IncentivizedPlacements) {
			var incentivized = kvp.Value;
			menu.insert("[" + incentivized.PlacementType + "]", () => incentivized_menu(incentivized));
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void video_onboarding_menu () {
		var menu = new DebugMenuFunction(video_onboarding_menu, 0.25f);

		menu.insert("Enabled: " + IncentiveManager.Instance.IsVideoOnboardingEnabled,
				() => IncentiveManager.Instance.IsVideoOnboardingEnabled = !IncentiveManager.Instance.IsVideoOnboardingEnabled);

		menu.insert("NEC Primary Offer Limit: " + NotEnoughCurrencyDialogManager.Instance.OnboardingPrimaryOfferLimit);
		// The limit moves by one per click, and the label above keeps its build-time value until
		// the menu is rebuilt.
		menu.insert(" + Limit", () => NotEnoughCurrencyDialogManager.Instance.OnboardingPrimaryOfferLimit++);
		menu.insert(" - Limit", () => NotEnoughCurrencyDialogManager.Instance.OnboardingPrimaryOfferLimit--);
		// Reset restores the limit from the A/B variable's current value rather than from a stored
		// copy.
		menu.insert(" Reset Limit", () => NotEnoughCurrencyDialogManager.Instance.OnboardingPrimaryOfferLimit = ABVariables.INCENT_VIDEO_ONBOARDING_NOT_ENOUGH_PRIMARY_CURRENCY_OFFER_LIMIT.Value);
		menu.insert(" Num Displays: " + NotEnoughCurrencyDialogManager.Instance.OnboardingPrimaryOfferDisplays);
		// The method group is bound to the current manager instance when the menu is built.
		menu.insert(" Reset Displays", NotEnoughCurrencyDialogManager.Instance.debug_reset_nec_primary_video_onboarding_values);

		menu.insert("NEC Premium Offer Limit: " + NotEnoughCurrencyDialogManager.Instance.OnboardingPremiumOfferLimit);
		menu.insert("  + Limit", () => NotEnoughCurrencyDialogManager.Instance.OnboardingPremiumOfferLimit++);
		menu.insert("  - Limit", () => NotEnoughCurrencyDialogManager.Instance.OnboardingPremiumOfferLimit--);
		menu.insert("  Reset Limit", () => NotEnoughCurrencyDialogManager.Instance.OnboardingPremiumOfferLimit = ABVariables.INCENT_VIDEO_ONBOARDING_NOT_ENOUGH_PRIMARY_CURRENCY_OFFER_LIMIT.Value);
		menu.insert("  Num Displays: " + NotEnoughCurrencyDialogManager.Instance.OnboardingPremiumOfferDisplays);
		menu.insert("  Reset Displays", NotEnoughCurrencyDialogManager.Instance.debug_reset_nec_premium_video_onboarding_values);

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void global_video_limit_menu () {
		var menu = new DebugMenuFunction(global_video_limit_menu, 0.25f);

		menu.insert(">Global");

		menu.insert("Cooldown: " + ABVariables.INCENT_VIDEO_GLOBAL_COOLDOWN.Value);
		menu.insert("RemainingCooldown: " + IncentivizedInfo.Instance.GlobalCooldownTimeRemaining);

		menu.insert("FrequencyCap: " + ABVariables.INCENT_VIDEO_GLOBAL_FREQUENCY_CAP.Value);
		menu.insert("CurrentViews: " + IncentivizedInfo.Instance.GlobalFrequencyCapTimesShown);
		menu.insert("Increment Views", () => { });
		menu.insert("ResetDate: " + IncentivizedInfo.Instance.GlobalFrequencyCapResetDate);
		menu.insert("ResetCooldown", () => { });
		menu.insert("ResetViews", () => { });

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void incentivized_menu (Incentivized incentivized) {
		var menu = new DebugMenuFunction(() => incentivized_menu(incentivized), 0.25f, "incentivized_menu");
		menu.insert(">" + incentivized.PlacementType);

		menu.insert(">" + incentivized.Status);

		menu.insert("Show Now", () => show_video_ad_coins(incentivized.PlacementType));

		menu.insert("Leanplum: " + incentivized.VariableID);
		menu.insert("Currently Enabled: " + incentivized.Enabled);

		// The status line is marked inactive only when the placement uses the global cooldown and
		// that cooldown still has time remaining. A placement that opts out always shows as
		// active.
		String color = (incentivized.GlobalCooldownEnabled && (IncentivizedInfo.Instance.GlobalCooldownTimeRemaining > 0)) ? COLOR_INACTIVE : COLOR_ACTIVE;
		String line = DebugMenuDisplay.get_colored_string(color, String.Format("GlobalCooldown Enabled? {0}", incentivized.GlobalCooldownEnabled ? "Yes" : "No"));
		menu.insert(line);

		// All three conditions must hold for the inactive color. For example, with a cap of 5, 5
		// views shown and a reset date later than now, the line is inactive; once the reset date
		// passes, it shows active even with 5 views.
		color = (incentivized.GlobalFrequencyCapEnabled && (IncentivizedInfo.Instance.GlobalFrequencyCapResetDate > DateTime.Now) && (IncentivizedInfo.Instance.GlobalFrequencyCapTimesShown >= IncentivizedInfo.Instance.GlobalFrequencyCap)) ? COLOR_INACTIVE : COLOR_ACTIVE;
		line = DebugMenuDisplay.get_colored_string(color, String.Format("GlobalCap Enabled? {0}", incentivized.GlobalFrequencyCapEnabled ? "Yes" : "No"));
		menu.insert(line);

		menu.insert("Cooldown: " + incentivized.Cooldown);
		color = (incentivized.CooldownTimeRemaining > 0) ? COLOR_INACTIVE : COLOR_ACTIVE;
		line = DebugMenuDisplay.get_colored_string(color, String.Format("Cooldown Time Remaining: {0}", incentivized.CooldownTimeRemaining));
		menu.insert(line);

		menu.insert("FrequencyCap: " + incentivized.FrequencyCap);
		// This is the same test using the placement's own cap, reset date and view count, without
		// any opt-in flag.
		color = ((incentivized.FrequencyCapResetDate > DateTime.Now) && (incentivized.FrequencyCapTimesShown >= incentivized.FrequencyCap)) ? COLOR_INACTIVE : COLOR_ACTIVE;
		line = DebugMenuDisplay.get_colored_string(color, String.Format("CurrentViews: {0}", incentivized.FrequencyCapTimesShown));
		menu.insert(line);
		menu.insert("CapResetDate: " + incentivized.FrequencyCapResetDate);
		menu.insert("ResetCooldown", () => { });
		menu.insert("ResetViews", () => {  });

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	/// <summary>
	/// Every forced show from the rewarded menu asks for a coin reward, whatever the placement.
	/// </summary>
	private static void show_video_ad_coins (IncentVideoPlacement placement) {
		IncentiveManager.Instance.show_incentivized(placement, IncentiveRewardType.AddCoins);
	}

	/************
	 * Social
	 *************/

	private static void social_menu () {
		var menu = new DebugMenuFunction(social_menu, 0.25f);

		// Clicking copies the current GCID to the clipboard through NGUITools.clipboard.
		menu.insert("GCID: " + AccountsManager.Instance.GCID, () => NGUITools.clipboard = AccountsManager.Instance.GCID);

		// The choice of service depends on the platform. iOS gets GAME_CENTER entries, non-Amazon
		// platforms get GOOGLE entries, and Amazon gets neither. When signed in, a service logout
		// is offered only if that service's adapter reports being logged in.
		if (Platforms.IsiOS) {
			if (AccountsManager.Instance.IsLoggedIn) {
				if (AccountsManager.Instance.get_account_adapter(AccountServiceType.GAME_CENTER).IsLoggedIn) {
					menu.insert("Logout GameCenter", () => AccountsManager.Instance.logout(AccountServiceType.GAME_CENTER));
				}
				// Logging out with INVALID rather than a specific service type is what the "Logout
				// GCID" entry sends.
				menu.insert("Logout GCID", () => AccountsManager.Instance.logout(AccountServiceType.INVALID));
				menu.insert("Detach GameCenter", () => AccountsManager.Instance.debug_detach_service_from_current_account(new List<AccountServiceType>() { AccountServiceType.GAME_CENTER },  true));
			} else {
				menu.insert("Login GameCenter", () => login_social(AccountServiceType.GAME_CENTER));
			}
		} else if (!Platforms.IsAmazon) {
			if (AccountsManager.Instance.IsLoggedIn) {
				if (AccountsManager.Instance.get_account_adapter(AccountServiceType.GOOGLE).IsLoggedIn) {
					menu.insert("Logout GooglePlayGames", () => AccountsManager.Instance.logout(AccountServiceType.GOOGLE));
				}
				menu.insert("Logout GCID", () => AccountsManager.Instance.logout(AccountServiceType.INVALID));
				menu.insert("Detach GooglePlayGames", () => AccountsManager.Instance.debug_detach_service_from_current_account(new List<AccountServiceType>() { AccountServiceType.GOOGLE }, true));
			} else {
				menu.insert("Login GooglePlayGames", () => login_social(AccountServiceType.GOOGLE));
			}
		}

		// These entries appear on every platform and in every login state. The fake login passes
		// fixed test strings.
		menu.insert("Perform Fake Login", () => AccountsManager.Instance.set_up_unit_testing_environment("gc_id", "username", "Anonymous"));
		menu.insert("Remove Fake Login", () => AccountsManager.Instance.shut_down_unit_testing_environment());

		// Resetting the user GUID is offered only while no account is logged in.
		if (!AccountsManager.Instance.IsLoggedIn) {
			menu.insert("Reset User GUID", () => UserIDs.reset_user_guid(String.Empty));
		}

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	private static void login_social (AccountServiceType social_type) {
		// The type must be stored before the listener is attached so that the handler can read it
		// when the login response arrives.
		s_last_social_network_type = social_type;
		AccountsManager.on_account_login_event += on_account_login_listener;
		// The editor uses the login overload that takes two empty strings. Devices log in by
		// service type with the true flag.
		if (UnityEngine.Application.isEditor) {
			AccountsManager.Instance.login(String.Empty, String.Empty);
		} else {
			AccountsManager.Instance.login(s_last_social_network_type, true);
		}
	}

	/// <summary>
	/// If the response says the account does not exist, the handler creates one for the stored
	/// service type and stays subscribed for the response that follows. Any other result clears the
	/// stored type and detaches the handler, ending the sequence.
	/// </summary>
	private static void on_account_login_listener (AccountResponseInfo info) {
		if (info.ErrorCode == AccountsApiRelay.ErrorCode.ACCOUNT_NOT_EXISTS) {
			AccountsManager.Instance.create_account(s_last_social_network_type);
		} else {
			s_last_social_network_type = AccountServiceType.INVALID;
			AccountsManager.on_account_login_event -= on_account_login_listener;
		}
	}

	/************
	 * Achievements
	 *************/

	private static void achievements_menu () {
		var menu = new DebugMenuFunction(achievements_menu, 0.25f);

		// Each entry adds a fixed amount to the named achievement's value through its Id, which
		// lets progress thresholds be reached without playing.
		menu.insert("Add Coins Dropped 50",
				() => Achievements.Instance.debug_increment_achievement_value(Achievements.ACHIEVEMENT_COINS_COLLECTED_1000000.Id, 50));
		menu.insert("Add Coins Dropped 100",
				() => Achievements.Instance.debug_increment_achievement_value(Achievements.ACHIEVEMENT_COINS_COLLECTED_1000000.Id, 100));
		menu.insert("Add Coins Dropped 1000",
				() => Achievements.Instance.debug_increment_achievement_value(Achievements.ACHIEVEMENT_COINS_COLLECTED_1000000.Id, 1000));
		menu.insert("Add Coins Dropped 10000",
				() => Achievements.Instance.debug_increment_achievement_value(Achievements.ACHIEVEMENT_COINS_COLLECTED_1000000.Id, 10000));

		menu.insert("Add GhostHunt Completed 10",
				() => Achievements.Instance.debug_increment_achievement_value(AchievementsHaunted.ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_1000.Id, 10));
		menu.insert("Add GhostHunt Completed 50",
				() => Achievements.Instance.debug_increment_achievement_value(AchievementsHaunted.ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_1000.Id, 50));
		menu.insert("Add GhostHunt Completed 100",
				() => Achievements.Instance.debug_increment_achievement_value(AchievementsHaunted.ACHIEVEMENT_GHOST_HUNTS_TIMES_PLAYED_1000.Id, 100));

		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}

	/************
	 * GCAutomation
	 *************/

	private static void gc_automation_menu () {
		// Unlike the other submenus, this one is built without the float argument, so it uses the
		// constructor's other overload.
		var menu = new DebugMenuFunction(gc_automation_menu);
		// Shows whether automation is enabled at the moment the menu is built; the entry has no
		// click action.
		menu.insert("GCAutomation enabled: " + Automation.Instance.IsEnabled);

		menu.insert("Log GCAutomation filepath", () => { });
		DebugMenuDisplay.Instance.open_sub_menu(menu);
	}
}
