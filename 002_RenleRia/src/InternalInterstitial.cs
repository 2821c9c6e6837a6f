using System;

/// <summary>
/// Base of the game's own full-screen interstitials (offers and promotions), which the ad system shows through
/// InternalInterstitialAdapter before, or instead of, the networks' ads. At most one shows at a time.
/// </summary>
public abstract class InternalInterstitial
{
	/// <summary>
	/// The interstitial showing now, null when none.
	/// </summary>
	private static InternalInterstitial s_showing = null;

	/// <summary>
	/// Raised with the interstitial when it shows.
	/// </summary>
	public static event Action<InternalInterstitial> on_show_event;

	/// <summary>
	/// Raised with the interstitial when it is dismissed.
	/// </summary>
	public static event Action<InternalInterstitial> on_dismiss_event;

	/// <summary>
	/// Raised with the placement's alias when an interstitial that the placement asked for could not show after all.
	/// </summary>
	public static event Action<string> on_fail_event;

	/// <summary>
	/// The name the interstitial goes by in the placements' waterfall lists.
	/// </summary>
	public abstract string Identifier { get; }

	/// <summary>
	/// True while any internal interstitial shows.
	/// </summary>
	public static bool IsShowingAny
	{
		get { return s_showing != null; }
	}

	/// <summary>
	/// Whether the interstitial may show now; the base allows it.
	/// </summary>
	public virtual bool can_show()
	{
		return true;
	}

	/// <summary>
	/// Shows the interstitial for the placement: marks it the one showing and raises on_show_event. Subclasses
	/// open their dialog first.
	/// </summary>
	public virtual void show(string placement_alias, string placement_id)
	{
		s_showing = this;

		if (on_show_event != null)
		{
			on_show_event(this);
		}
	}

	/// <summary>
	/// Ends the show (the dialog closed): raises on_dismiss_event; does nothing when this interstitial is not
	/// showing.
	/// </summary>
	public void dismiss()
	{
		if (s_showing != this)
		{
			return;
		}

		s_showing = null;

		if (on_dismiss_event != null)
		{
			on_dismiss_event(this);
		}
	}

	/// <summary>
	/// Reports that the interstitial could not show for the placement: raises on_fail_event.
	/// </summary>
	public void on_fail(string placement_alias, string placement_id)
	{
		if (on_fail_event != null)
		{
			on_fail_event(placement_alias);
		}
	}

	/// <summary>
	/// Reports a button pressed on the interstitial (nothing in the game listens for it).
	/// </summary>
	public void on_click(string button_id)
	{
	}

	/// <summary>
	/// Debug: closes the interstitial at once; the base dismisses it.
	/// </summary>
	public virtual void debug_force_dismiss()
	{
		dismiss();
	}
}
