using UnityEngine;
using System.Collections;

/// <summary>
/// Tap here indicator.
/// Attach this component to a GameObject that uses a TextMesh or TextMeshPro to show text telling user to tap.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class TapHereIndicator : MonoBehaviour
{
	private const float TAP_HERE_BUTTON_FLICKER_INTERVAL_SECONDS = 0.5f;

	/// <summary>
	/// Set through TapHereHidden; hides the hint even while the indicator is active.
	/// </summary>
	private bool m_is_tap_here_button_hidden;

	// Flag that gets set when this object is activated and false when this object is deactivated.
	private bool m_is_tap_here_button_active;

	// Flag that gets set when the active screen is the main screen.
	private bool m_is_on_main_screen;

	private Renderer m_cached_renderer;

	public bool TapHereHidden
	{
		// Counts as hidden when inactive too, so the flashing loop never shows the text after a
		// coin drop.
		get { return (m_is_tap_here_button_active == false || m_is_tap_here_button_hidden == true); }
		set
		{
			m_is_tap_here_button_hidden = value;
			if (value == true)
			{
				// Only hiding takes effect at once; clearing the flag waits for the next flash
				// tick to show the text.
				m_cached_renderer.enabled = false;
			}
		}
	}

	private void Awake()
	{
		m_cached_renderer = GetComponent<Renderer>(); // Cache a renderer component for getting the meshRenderer component

		Menus.on_after_screen_change_event += on_screen_change_listener;
		CoinDropSystem.coin_drop_event += coin_drop_listener;
		// Read at wake-up because screen changes before this point are never received.
		m_is_on_main_screen = (Menus.CurrentScreen == ScreenType.Main) ? true : false;

		set_tap_here_button_active(true);
	}

	private void OnDestroy()
	{
		Menus.on_after_screen_change_event -= on_screen_change_listener;
		// The events are static, so the handlers are removed here to stop them firing on a
		// destroyed object.
		CoinDropSystem.coin_drop_event -= coin_drop_listener;
	}

	/// <summary>
	/// Starts or stops the coroutine that flashes the tap here text when it is relevant.
	/// </summary>
	/// <param name="is_activate">True to activate the tap here mesh, false to deactivate it.</param>
	private void set_tap_here_button_active(bool is_activate)
	{
		// Repeated calls are ignored, so one coin drop ends it once and only one flashing
		// coroutine ever runs.
		if (m_is_tap_here_button_active == is_activate)
		{
			return;
		}

		m_is_tap_here_button_active = is_activate;

		if (m_is_tap_here_button_active == true)
		{
			StartCoroutine(tap_here_flashing_coroutine());
		}
		else
		{
			m_cached_renderer.enabled = false;
			ActivatorMetrics metrics = gameObject.GetComponent<ActivatorMetrics>();
			if (metrics != null)
			{
				// Reports the first coin drop once, when the hint turns off.
				metrics.request();
			}
		}
	}

	private IEnumerator tap_here_flashing_coroutine()
	{
		while (m_is_tap_here_button_active)
		{
			// Switches on only if it was off, so the text blinks every 0.5 seconds: visible half
			// the time.
			m_cached_renderer.enabled = !TapHereHidden && !m_cached_renderer.enabled && m_is_on_main_screen; // Enabling render requires the machine to be visible and on the main screen
			yield return new WaitForSeconds(TAP_HERE_BUTTON_FLICKER_INTERVAL_SECONDS);
		}
	}

	private void coin_drop_listener(Coin coin)
	{
		set_tap_here_button_active(false); // Deactivate this tap here indicator on a coin drop
	}

	private void on_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
	{
		// Hide depending on different screens.
		if (new_screen == ScreenType.Main)
		{
			m_is_on_main_screen = true;
		}
		else
		{
			m_is_on_main_screen = false;
			// Validation to turn it of in any case, only placed here
			m_cached_renderer.enabled = false;
		}
	}
}
