/*
 * Polls the Escape and Menu keys each frame and routes a release. The static press event fires on
 * every back release, even with buttons disabled, but on a menu release only when they are
 * enabled. The back path then walks a chain of screens that may take the press, with the general
 * menus last. The editor-only debug methods enter the same paths. Both flags are false until Awake
 * sets them.
 */
using System;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Handles incoming input from hardware buttons.
/// </summary>
public class HardwareButtonInputManager : MonoBehaviourSingleton<HardwareButtonInputManager>
{
	public static event Action on_hardware_button_pressed_event;
	/// <summary>
	/// With any subscriber attached, the back release stops here, so neither the welcome dialog
	/// check nor Menus sees it.
	/// </summary>
	public event Action on_hardware_back_button_up_event;

	public bool AreHardwareButtonsEnabled
	{
		get; set;
	}

	/// <summary>
	/// The back button alone (tutorials turn it off while they show); the press event still fires.
	/// </summary>
	public bool IsBackButtonEnabled
	{
		get; set;
	}

	private void Awake()
	{
		// Set the singleton instance reference
		Instance = this;
		AreHardwareButtonsEnabled = true;
		IsBackButtonEnabled = true;
	}

	[Conditional("UNITY_EDITOR")]
	public void debug_hardware_menu_button()
	{
		on_hardware_menu_button_up();
	}

	[Conditional("UNITY_EDITOR")]
	public void debug_hardware_back_button()
	{
		on_hardware_back_button_up();
	}

	private void Update()
	{
		// Escape is checked first, so if both keys are released in the same frame only the back
		// path runs.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			on_hardware_back_button_up();
		}
		else if (Input.GetKeyUp(KeyCode.Menu))
		{
			on_hardware_menu_button_up();
		}
	}

	private void on_hardware_back_button_up()
	{
		if (on_hardware_button_pressed_event != null)
		{
			on_hardware_button_pressed_event();
		}

		if (!AreHardwareButtonsEnabled || !IsBackButtonEnabled)
		{
			return;
		}
		
		// Order matters: each check from here on can consume the press and end routing, so a
		// tutorial wins over the jackpot machine, the seasonal mini game, chests and the rest.
		if (MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing)
		{
			MonoBehaviourSingleton<TutorialManager>.Instance.hardware_back_button_up();
			return;
		}

		if (Platforms.IsJackpot && MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.IsViewingSlotMachine)
		{
			MonoBehaviourSingleton<JackpotSlotMachineUI>.Instance.on_hardware_back_button_pressed();
			return;
		}

		if (SeasonalContentManager.Instance.IsEnabled && SeasonalContentManager.Instance.IsRewardMiniGameActive)
		{
			SeasonalContentManager.Instance.on_hardware_back_button_pressed();
			return;
		}
		
		// The chest manager's return value tells whether it consumed the press.
		if (MonoBehaviourSingleton<RewardedChestManager>.Instance.on_hardware_back_pressed())
		{
			return;
		}

		if (MonoBehaviourSingleton<IncentiveManager>.Instance.IsVideoLoadingScreenDisplayed)
		{
			return;
		}

		// OfferWall has an unblockable native loading screen display that gets shown to the user
		if(MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsLoadingScreenDisplayed)
		{
			return;
		}

		if (on_hardware_back_button_up_event != null)
		{
			on_hardware_back_button_up_event();
			return;
		}

		if (DialogWelcomeBack.DisableBackButton && DialogWelcomeBack.IsDisplayed)
		{
			return;
		}

		MonoBehaviourSingleton<Menus>.Instance.hardware_back_button();
	}

	private void on_hardware_menu_button_up()
	{
		if (!AreHardwareButtonsEnabled)
		{
			return;
		}

		if (on_hardware_button_pressed_event != null)
		{
			on_hardware_button_pressed_event();
		}

		// While an interstitial or more-games content is pending, the menu release only raises the
		// press event.
		if (AdSystemCoinDozer.IsInterstitialActive || AdSystemCoinDozer.IsWaitingForMoreGamesContent)
		{
			return;
		}
		
		MonoBehaviourSingleton<Menus>.Instance.hardware_menu_button();
	}
}
