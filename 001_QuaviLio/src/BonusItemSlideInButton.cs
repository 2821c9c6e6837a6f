using UnityEngine;
using System;

/// <summary>
/// Class for displaying either a single bonus item or a linked
/// premium item in the standard bonus item slide in location on
/// the hud toast.
/// </summary>
public class BonusItemSlideInButton : BonusItemButton
{
	[SerializeField] protected ToastBase m_button;	// Button prefab which may be used by singly or
												// by just the named values

	[SerializeField] private bool m_send_display_event_to_metrics;
	[SerializeField] protected BonusToastPlacement m_toast_placement;
	[SerializeField] protected float m_hide_delay_seconds = 3.0f; //delay between hiding last button and the other

	public static event Action<string> on_button_metrics_displayed_event;

	public bool Active
	{
		get; private set;
	}

	public BonusToastPlacement ToastPlacement
	{
		get { return this.m_toast_placement; }
	}

	/// <summary>
	///	Display the bonus item if applicable.
	/// </summary>
	/// <param name="item">The PremiumItem that this toast should represent.</param>
	public virtual void display(PremiumItem item)
	{
		if (this.m_button == null)
		{
			return;
		}

		// register for the callback in the xml for when the ad toast is clicked
		DefaultCallbackRegistry.Instance.register_callback(string.Format("Toast.{0}.WatchAdButtonClicked", this.m_premium_item_identifier), this.watch_ad_button_clicked);

		this.m_premium_item = item;
		this.update_cost();

		this.m_button.show();
		// The toast is shown and then paused so it stays visible until hide_immediate unpauses it.
		this.m_button.pause();

		this.Active = true;

		// The display metric is only sent when the serialized flag is on; subclasses can change
		// the id through MetricsIdentifier.
		if (this.m_send_display_event_to_metrics && on_button_metrics_displayed_event != null)
		{
			on_button_metrics_displayed_event(this.MetricsIdentifier);
		}
	}

	/// <summary>
	/// Hides associated bonus item button immediate.
	/// </summary>
	public void hide_immediate()
	{
		if (this.m_button == null)
		{
			return;
		}

		this.m_button.unpause();

		this.Active = false;
	}
}
