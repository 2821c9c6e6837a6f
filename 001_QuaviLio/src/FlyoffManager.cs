using System.Collections;
using UnityEngine;

/// <summary>
/// Shows flyoffs: pooled UI objects made from a ResourceID that appear, travel and vanish. It also
/// flies currency icons from a reward to the HUD counter, holding the counter until they land.
/// The manager sits in the UI of the Main scene.
/// </summary>
public class FlyoffManager : MonoBehaviourSingleton<FlyoffManager>
{
	[SerializeField] private int m_global_max = 20;							// Most flyoffs one burst may show.
	[SerializeField] private Transform m_screens_root = null;				// Parent of flyoffs of the Screens depth.
	[SerializeField] private Transform m_popups_root = null;				// Parent of flyoffs of the Popups depth.
	[SerializeField] private Transform m_collection_bin_origin = null;		// Where collected items leave the machine on screen.
	[SerializeField] private float m_delay_between_resource_flyoffs = 0.1f;
	[SerializeField] private int m_primary_currency_per_flyoff = 10;		// Coins shown by one coin icon.

	[SerializeField] private ResourceID m_main_screen_primary_flyoff = null;
	[SerializeField] private ResourceID m_main_screen_premium_flyoff = null;
	[SerializeField] private ResourceID m_main_screen_seasonal_points_flyoff = null;
	[SerializeField] private WidgetPlayerResource m_main_screen_primary_widget = null;
	[SerializeField] private WidgetPlayerResource m_main_screen_premium_widget = null;
	[SerializeField] private WidgetPlayerResource m_main_screen_seasonal_points_widget = null;

	/// <summary>
	/// Most flyoffs a caller should show in one burst.
	/// </summary>
	public int GlobalMax { get { return m_global_max; } }

	/// <summary>
	/// Where collected items leave the machine on screen.
	/// </summary>
	public Transform CollectionBinOrigin { get { return m_collection_bin_origin; } }

	/// <summary>
	/// Makes sure both parents exist; without serialized ones, flyoffs go under this object.
	/// </summary>
	public void init()
	{
		if (m_screens_root == null)
		{
			m_screens_root = transform;
		}
		if (m_popups_root == null)
		{
			m_popups_root = m_screens_root;
		}
	}

	/// <summary>
	/// Creates and plays one flyoff. Returns null when the resource cannot be made into a flyoff.
	/// </summary>
	public FlyoffBase show_flyoff(ResourceID flyoff_resource_id, Choreography.Options options = default(Choreography.Options))
	{
		if (flyoff_resource_id == null || !flyoff_resource_id.IsValid)
		{
			return null;
		}

		init();
		FlyoffBase flyoff = MonoBehaviourSingleton<ResourceManager>.Instance.create<FlyoffBase>(flyoff_resource_id, m_screens_root);
		if (flyoff == null)
		{
			return null;
		}
		if (flyoff.Depth == FlyoffDepth.Popups && m_popups_root != m_screens_root)
		{
			flyoff.transform.parent = m_popups_root;
		}

		flyoff.show(options);
		return flyoff;
	}

	/// <summary>
	/// Shows count flyoffs with the same options, each started delay_between seconds after the
	/// previous one.
	/// </summary>
	public void show_flyoffs(ResourceID flyoff_resource_id, Choreography.Options options, int count, float delay_between)
	{
		for (int i = 0; i < count; ++i)
		{
			show_flyoff(flyoff_resource_id, options);
			options.ShowDelay += delay_between;
		}
	}

	/// <summary>
	/// Seconds one flyoff of this resource stays up, read from its prefab; 0 when it has none.
	/// </summary>
	public float get_flyoff_duration(ResourceID flyoff_resource_id)
	{
		GameObject prefab = MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(flyoff_resource_id);
		FlyoffBase flyoff = prefab != null ? prefab.GetComponent<FlyoffBase>() : null;
		return flyoff != null ? flyoff.TravelDuration : 0.0f;
	}

	/// <summary>
	/// The active UI object of that name, used as a flyoff start or target; null when none shows.
	/// </summary>
	public Transform get_flyoff_transform(string flyoff_transform_name)
	{
		GameObject found = GameObject.Find(flyoff_transform_name);
		return found != null ? found.transform : null;
	}

	/// <summary>
	/// Flies icons for a currency reward from start to the counter widget. One icon stands for
	/// one premium unit or m_primary_currency_per_flyoff primary units, at most GlobalMax. With
	/// pause_destination the counter holds its old value until the icons land. Returns the
	/// seconds until the last icon lands.
	/// </summary>
	public float show_resource_flyoffs(ResourceID flyoff_resource_id, int amount, WidgetPlayerResource destination, float delay, Transform start, bool pause_destination, bool is_premium)
	{
		return show_resource_flyoffs_from(flyoff_resource_id, amount, destination, delay, start, pause_destination, is_premium);
	}

	/// <summary>
	/// Flies coin icons from a screen position to the main HUD coin counter.
	/// </summary>
	public void show_main_screen_primary_flyoff(int amount, Vector3 start)
	{
		show_resource_flyoffs_from(m_main_screen_primary_flyoff, amount, m_main_screen_primary_widget, 0.0f, start, true, false);
	}

	/// <summary>
	/// Flies dozer dollar icons from a screen position to the main HUD premium counter.
	/// </summary>
	public void show_main_screen_premium_flyoff(int amount, Vector3 start)
	{
		show_resource_flyoffs_from(m_main_screen_premium_flyoff, amount, m_main_screen_premium_widget, 0.0f, start, true, true);
	}

	/// <summary>
	/// Flies seasonal point icons from a screen position to the main HUD seasonal counter, one
	/// icon per point.
	/// </summary>
	public void show_main_screen_seasonal_points_flyoff(int amount, Vector3 start)
	{
		show_resource_flyoffs_from(m_main_screen_seasonal_points_flyoff, amount, m_main_screen_seasonal_points_widget, 0.0f, start, true, true);
	}

	/// <summary>
	/// start is a Transform or a Vector3, as BezierPath.Options takes it.
	/// </summary>
	private float show_resource_flyoffs_from(ResourceID flyoff_resource_id, int amount, WidgetPlayerResource destination, float delay, object start, bool pause_destination, bool one_flyoff_per_unit)
	{
		if (amount <= 0)
		{
			return 0.0f;
		}

		int count = one_flyoff_per_unit ? amount : (amount + m_primary_currency_per_flyoff - 1) / Mathf.Max(1, m_primary_currency_per_flyoff);
		count = Mathf.Clamp(count, 1, m_global_max);

		Choreography.Options options = new Choreography.Options();
		options.ShowDelay = delay;
		options.BezierOptions.Start = start;
		options.BezierOptions.End = destination != null ? destination.FlyoffDestination : null;
		options.BezierOptions.IsEndMoving = true;

		show_flyoffs(flyoff_resource_id, options, count, m_delay_between_resource_flyoffs);

		float total_duration = delay + (count - 1) * m_delay_between_resource_flyoffs + get_flyoff_duration(flyoff_resource_id);

		if (destination != null && pause_destination)
		{
			destination.pause();
			StartCoroutine(release_destination(destination, total_duration));
		}
		return total_duration;
	}

	private IEnumerator release_destination(WidgetPlayerResource destination, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (destination != null)
		{
			destination.unpause();
			destination.impact();
		}
	}

	private void Awake()
	{
		Instance = this;
	}
}
