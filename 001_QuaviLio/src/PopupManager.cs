/*
 * Shows prefab-based popups in a fixed set of screen slots, with one visible popup per slot and a
 * stack of waiting prefabs behind it. Callers go through request_popup, which checks a nested
 * enable counter and per-id cooldowns, gets a prefab from the cache or by loading it, and then
 * either shows it at once or queues it. display_popup creates one instance per popup id and keeps
 * it in a cache for reuse. When a shown Popup reports completion, its slot is freed and the top of
 * that slot's stack is shown next. Awake must run before any request, because it sizes the
 * per-slot arrays to match the serialized location data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupManager : MonoBehaviourSingleton<PopupManager>
{
	[Serializable]
	private class PopupLocationData
	{
		public PopupLocations location;
		public Transform popup_target;
	}

	public enum PopupLocations
	{
		Center,
		BottomLeft,
		BottomRight
	}

	private const string BASE_RESOURCE_ADDRESS = "Popups/";

	private const string GENERIC_STYLE = "Generic";

	[SerializeField]
	private PopupLocationData[] m_popup_location_data;

	private bool m_popups_enabled = true;

	/// <summary>
	/// Counts nested disable_popups calls; popups stay off until enable_popups brings this back to
	/// zero.
	/// </summary>
	private int m_disable_counter;

	/// <summary>
	/// Indexed in parallel with m_popup_location_data: slot i holds its waiting prefabs here and
	/// its showing instance in m_current_popups[i].
	/// </summary>
	private Stack<GameObject>[] m_popup_stacks;

	private GameObject[] m_current_popups;

	/// <summary>
	/// Per popup id, the Time.time before which a new request for that id is dropped.
	/// </summary>
	private Dictionary<string, float> m_display_times = new Dictionary<string, float>();

	private Dictionary<string, Popup> m_cached_popups = new Dictionary<string, Popup>();

	public static event Action<string> on_popup_complete_event;

	public static event Action<string> on_popup_animation_done_event;

	public bool PopupsEnabled
	{
		get
		{
			return m_popups_enabled;
		}
	}

	/// <summary>
	/// True when any slot has an active popup or any slot's queue is not empty.
	/// </summary>
	public bool IsPopupShowing
	{
		get
		{
			GameObject[] current_popups = m_current_popups;
			foreach (GameObject gameObject in current_popups)
			{
				if (gameObject != null && gameObject.activeSelf)
				{
					return true;
				}
			}
			Stack<GameObject>[] popup_stacks = m_popup_stacks;
			foreach (Stack<GameObject> stack in popup_stacks)
			{
				if (stack.Count > 0)
				{
					return true;
				}
			}
			return false;
		}
	}

	public void Awake()
	{
		MonoBehaviourSingleton<PopupManager>.Instance = this;
		m_current_popups = new GameObject[m_popup_location_data.Length];
		m_popup_stacks = new Stack<GameObject>[m_popup_location_data.Length];
		for (int i = 0; i < m_popup_location_data.Length; i++)
		{
			m_popup_stacks[i] = new Stack<GameObject>();
		}
	}

	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		MachineProxy.on_machine_close_event += on_machine_close_listener;
		StopwatchHelper.Stop(string.Empty);
	}

	/// <summary>
	/// Each call undoes one disable_popups, and force_enable clears all nesting at once. Example:
	/// two disables followed by one enable leave the counter at 1, so popups stay off.
	/// </summary>
	public void enable_popups(bool force_enable = false)
	{
		if (force_enable)
		{
			m_disable_counter = 0;
		}
		else if (m_disable_counter > 0)
		{
			m_disable_counter--;
		}
		m_popups_enabled = (m_disable_counter == 0);
	}

	public void disable_popups()
	{
		m_disable_counter++;
		// Only the first disable in a nested run hides and clears the slots; later calls only
		// raise the count.
		if (m_disable_counter > 1)
		{
			return;
		}
		m_popups_enabled = false;
		if (m_popup_location_data != null)
		{
			for (int i = 0; i < m_popup_location_data.Length; i++)
			{
				m_popup_stacks[i].Clear();
				if (m_current_popups[i] != null)
				{
					m_current_popups[i].SetActive(false);
					m_current_popups[i] = null;
				}
			}
		}
		// The slots were hidden just above, so the cached instances that belonged to them are
		// inactive by now and get destroyed.
		clear_cached_popups();
	}

	public GameObject request_popup(bool override_current, PopupLocations location, string popup_id, string style = GENERIC_STYLE)
	{
		if (!PopupsEnabled)
		{
			return null;
		}
		float value = 0f;
		if (m_display_times.TryGetValue(popup_id, out value) && value > Time.time)
		{
			return null;
		}
		// Example: popup_id LevelUp with the default style gives Popups/Generic/LevelUp.
		string path = BASE_RESOURCE_ADDRESS + style + "/" + popup_id;
		GameObject popup_prefab = null;
		if (m_cached_popups.ContainsKey(popup_id))
		{
			popup_prefab = m_cached_popups[popup_id].gameObject;
		}
		else
		{
			popup_prefab = MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(path);
		}
		if (popup_prefab == null)
		{
			return null;
		}
		// Only the first entry with a matching location is used; a location with no entry returns
		// null and records nothing.
		for (int i = 0; i < m_popup_location_data.Length; i++)
		{
			if (m_popup_location_data[i].location != location)
			{
				continue;
			}
			Popup popup = popup_prefab.GetComponent<Popup>();
			if (override_current)
			{
				if (m_current_popups[i] != null)
				{
					Popup current_popup = m_current_popups[i].GetComponent<Popup>();
					// A lower OverridePriority than the popup on screen rejects the request; an
					// equal or higher one takes its place and discards the slot's queue.
					if (popup.OverridePriority < current_popup.OverridePriority)
					{
						return null;
					}
				}
				m_popup_stacks[i].Clear();
			}
			if (popup != null && popup.CooldownTime > 0f)
			{
				// The cooldown starts as soon as the popup is accepted, whether it is shown now or
				// only queued.
				m_display_times[popup_id] = Time.time + popup.CooldownTime;
			}
			if (override_current || m_current_popups[i] == null)
			{
				return display_popup(location, popup_prefab);
			}
			// The queue is a stack, so the most recently queued popup is shown next; a queued
			// request returns null.
			m_popup_stacks[i].Push(popup_prefab);
			return null;
		}
		return null;
	}

	private GameObject display_popup(PopupLocations location, GameObject popup)
	{
		if (!PopupsEnabled)
		{
			return null;
		}
		if (popup == null)
		{
			return null;
		}
		for (int i = 0; i < m_popup_location_data.Length; i++)
		{
			if (m_popup_location_data[i].location != location)
			{
				continue;
			}
			// Playback time of the first state of the outgoing popup's animation, carried over to
			// the incoming popup below.
			float animation_time = 0f;
			if (m_current_popups[i] != null)
			{
				Animation outgoing_animation = m_current_popups[i].GetComponentInChildren<Animation>();
				if (outgoing_animation != null && outgoing_animation.isPlaying)
				{
					IEnumerator enumerator = outgoing_animation.GetEnumerator();
					try
					{
						if (enumerator.MoveNext())
						{
							AnimationState state = (AnimationState)enumerator.Current;
							animation_time = state.time;
						}
					}
					finally
					{
						IDisposable disposable;
						if ((disposable = (enumerator as IDisposable)) != null)
						{
							disposable.Dispose();
						}
					}
				}
			}
			if (m_current_popups[i] != null)
			{
				m_current_popups[i].SetActive(false);
			}
			string popupId = popup.GetComponent<Popup>().PopupId;
			if (!m_cached_popups.ContainsKey(popupId))
			{
				// One instance per PopupId; later displays reactivate this same object.
				GameObject popup_instance = UnityEngine.Object.Instantiate(popup);
				m_cached_popups[popupId] = popup_instance.GetComponent<Popup>();
			}
			m_current_popups[i] = m_cached_popups[popupId].gameObject;
			m_current_popups[i].SetActive(true);
			Popup component = m_current_popups[i].GetComponent<Popup>();
			// Local position and scale are saved because assigning transform.parent keeps world
			// values; restoring them puts the popup in its prefab layout under the slot's target.
			Vector3 localPosition = m_current_popups[i].transform.localPosition;
			Vector3 localScale = m_current_popups[i].transform.localScale;
			m_current_popups[i].transform.parent = m_popup_location_data[i].popup_target;
			m_current_popups[i].transform.localPosition = localPosition;
			m_current_popups[i].transform.localScale = localScale;
			// Unless the popup asks to restart, every state of its animation jumps to the outgoing
			// popup's time (e.g. 0.4 s), so the animation continues across the swap.
			if (!component.AlwaysAnimateFromBeginning)
			{
				Animation incoming_animation = m_current_popups[i].GetComponentInChildren<Animation>();
				if (incoming_animation != null)
				{
					IEnumerator enumerator2 = incoming_animation.GetEnumerator();
					try
					{
						while (enumerator2.MoveNext())
						{
							AnimationState state = (AnimationState)enumerator2.Current;
							state.time = animation_time;
						}
					}
					finally
					{
						IDisposable disposable2;
						if ((disposable2 = (enumerator2 as IDisposable)) != null)
						{
							disposable2.Dispose();
						}
					}
				}
			}
			if (component != null)
			{
				// A cached instance is shown many times, so earlier subscriptions are removed before
				// they are added again on every display.
				component.on_popup_complete_event -= popup_complete_listener;
				component.on_popup_default_animation_done_event -= popup_animation_done_listener;
				component.on_popup_complete_event += popup_complete_listener;
				component.on_popup_default_animation_done_event += popup_animation_done_listener;
			}
			return m_current_popups[i];
		}
		return null;
	}

	private void popup_animation_done_listener(string popup_id)
	{
		if (PopupManager.on_popup_animation_done_event != null)
		{
			PopupManager.on_popup_animation_done_event(popup_id);
		}
	}

	/// <summary>
	/// A popup dropped from the cache by clear_cached_popups while it was showing is destroyed
	/// here, not hidden. Once its slot is freed, the next queued prefab for that slot is shown.
	/// </summary>
	private void popup_complete_listener(string popup_id)
	{
		for (int i = 0; i < m_popup_location_data.Length; i++)
		{
			if (m_current_popups[i] != null)
			{
				Popup component = m_current_popups[i].GetComponent<Popup>();
				if (component.PopupId == popup_id)
				{
					if (m_cached_popups.ContainsKey(popup_id))
					{
						m_current_popups[i].SetActive(false);
					}
					else
					{
						UnityEngine.Object.Destroy(m_current_popups[i]);
					}
					m_current_popups[i] = null;
					if (PopupManager.on_popup_complete_event != null)
					{
						PopupManager.on_popup_complete_event(popup_id);
					}
					if (m_popup_stacks[i].Count > 0)
					{
						display_popup(m_popup_location_data[i].location, m_popup_stacks[i].Pop());
					}
				}
			}
		}
	}

	public void clear_cached_popups()
	{
		foreach (KeyValuePair<string, Popup> cached_popup in m_cached_popups)
		{
			GameObject gameObject = cached_popup.Value.gameObject;
			// Active instances stay in the scene; once they are out of the cache, they are
			// destroyed when they complete.
			if (!gameObject.activeSelf)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		m_cached_popups.Clear();
	}

	private void on_machine_close_listener()
	{
		clear_cached_popups();
	}
}
