using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene manager of the boosts: every boost is a child object of it. init sets up and loads each
/// child boost; the static getters find a boost by its type.
/// </summary>
public class BoostManager : MonoBehaviourSingleton<BoostManager>
{
	private static bool s_optimization_timed_boost_hud = false;

	private readonly Dictionary<BoostType, BoostBase> m_boosts = new Dictionary<BoostType, BoostBase>();
	private TimedBoostBase[] m_timed_boosts = new TimedBoostBase[0];

	/// <summary>
	/// Debug switch for the timed boost HUD optimization.
	/// </summary>
	public static bool OptimizationTimedBoostHUD
	{
		get { return s_optimization_timed_boost_hud; }
		set { s_optimization_timed_boost_hud = value; }
	}

	private void Awake()
	{
		MonoBehaviourSingleton<BoostManager>.Instance = this;
	}

	/// <summary>
	/// Registers every child boost (inactive ones too) by type, then runs each one's init and load.
	/// A second boost of the same type is reported and left out.
	/// </summary>
	public void init()
	{
		StopwatchHelper.Start();
		m_boosts.Clear();
		List<TimedBoostBase> timed_boosts = new List<TimedBoostBase>();

		BoostBase[] boosts = GetComponentsInChildren<BoostBase>(true);
		for (int i = 0; i < boosts.Length; i++)
		{
			BoostBase boost = boosts[i];
			if (m_boosts.ContainsKey(boost.Type))
			{
				Debug.LogError("BoostManager: more than one boost of type " + boost.Type, boost);
				continue;
			}

			m_boosts.Add(boost.Type, boost);
			TimedBoostBase timed_boost = boost as TimedBoostBase;
			if (timed_boost != null)
			{
				timed_boosts.Add(timed_boost);
			}
		}
		m_timed_boosts = timed_boosts.ToArray();

		foreach (BoostBase boost in m_boosts.Values)
		{
			boost.init();
			boost.load();
		}
		StopwatchHelper.Stop();
	}

	/// <summary>
	/// The boost of that type, or null when there is none (or no manager).
	/// </summary>
	public static BoostBase get_boost(BoostType type)
	{
		BoostManager manager = MonoBehaviourSingleton<BoostManager>.Instance;
		if (manager == null)
		{
			return null;
		}

		BoostBase boost;
		manager.m_boosts.TryGetValue(type, out boost);
		return boost;
	}

	/// <summary>
	/// The timed boost of that type, or null when there is none or it is not a timed boost.
	/// </summary>
	public static TimedBoostBase get_timed_boost(BoostType type)
	{
		return get_boost(type) as TimedBoostBase;
	}

	/// <summary>
	/// Every timed boost, active or not; empty before init.
	/// </summary>
	public static TimedBoostBase[] get_timed_boosts()
	{
		BoostManager manager = MonoBehaviourSingleton<BoostManager>.Instance;
		return manager == null ? new TimedBoostBase[0] : manager.m_timed_boosts;
	}
}
