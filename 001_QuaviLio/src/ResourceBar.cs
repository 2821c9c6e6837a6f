/*
 * A slide-in bar that reacts when premium currency is spent. Every live bar is in a static list,
 * so the Visibility setter can tween them all, and each bar shows a fly-off with the spent amount
 * when the balance drops. A bar subscribes to balance changes in Awake and unsubscribes in
 * OnDestroy.
 */
using UnityEngine;

public class ResourceBar : MonoBehaviour
{
	[SerializeField]
	private UILabel m_spend_text;

	[SerializeField]
	private GameObject m_premium_currency_fly_off_parent;

	[SerializeField]
	private TweenPosition m_tween_position;

	/// <summary>
	/// The bars alive now; Visibility slides them all.
	/// </summary>
	private static readonly System.Collections.Generic.List<ResourceBar> s_bars = new System.Collections.Generic.List<ResourceBar>();

	private static bool s_visibility = false;

	/// <summary>
	/// Whether the resource bar is wanted on screen: setting it slides every live bar in (show) or
	/// out (hide); dialogs that show the bar set it while they are visible.
	/// </summary>
	public static bool Visibility
	{
		get { return s_visibility; }
		set
		{
			s_visibility = value;
			for (int i = 0; i < s_bars.Count; i++)
			{
				if (value)
				{
					s_bars[i].show();
				}
				else
				{
					s_bars[i].hide();
				}
			}
		}
	}

	public void show()
	{
		if ((Object)m_tween_position != (Object)null)
		{
			((UITweener)m_tween_position).PlayForward();
		}
	}

	public void hide()
	{
		if ((Object)m_tween_position != (Object)null)
		{
			((UITweener)m_tween_position).PlayReverse();
		}
	}

	/// <summary>
	/// Slides the bar out like hide, then destroys it once the reverse tween finishes.
	/// </summary>
	public void dismiss()
	{
		if ((Object)m_tween_position != (Object)null)
		{
			EventDelegate.Add(((UITweener)m_tween_position).onFinished, on_tween_position_finished);
			((UITweener)m_tween_position).PlayReverse();
		}
	}

	private void on_tween_position_finished()
	{
		// The handler is removed before destroying, so the tween's finish list no longer refers to
		// this bar.
		EventDelegate.Remove(((UITweener)m_tween_position).onFinished, on_tween_position_finished);
		Object.Destroy(base.gameObject);
	}

	public void on_player_resource_changed_listener(PlayerResourceType resource_type, int dollars, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		if (resource_type == PlayerResourceType.PremiumCurrency && delta < 0)
		{
			// Delta is negative here, so the label shows its minus sign, e.g. -25.
			m_spend_text.text = delta.ToString();
			m_premium_currency_fly_off_parent.SetActive(true);
		}
	}

	private void OnDestroy()
	{
		if ((Object)m_tween_position != (Object)null)
		{
			EventDelegate.Remove(((UITweener)m_tween_position).onFinished, on_tween_position_finished);
		}
		PlayerResource.on_player_resource_changed_event -= on_player_resource_changed_listener;
		// Leaving the list keeps Visibility from calling into a destroyed bar.
		s_bars.Remove(this);
	}

	private void Awake()
	{
		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
		s_bars.Add(this);
	}
}
