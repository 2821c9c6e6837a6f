using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Serves the game's own interstitials to the ad system's placements: each placement has a waterfall list of
/// interstitial identifiers (from the A/B values), and a request shows the first of them that can show now.
/// </summary>
public static class InternalInterstitialAdapter
{
	/// <summary>
	/// Every internal interstitial by identifier; null until the first placement is added.
	/// </summary>
	public static Dictionary<string, InternalInterstitial> all_interstitials = null;

	private static readonly Dictionary<string, List<InternalInterstitial>> s_placements = new Dictionary<string, List<InternalInterstitial>>();

	/// <summary>
	/// Sets the placement's waterfall from identifiers; unknown identifiers are logged and left out. The first call
	/// makes one instance of each internal interstitial class.
	/// </summary>
	public static void add_placement(string placement_id, string[] interstitial_identifiers)
	{
		if (all_interstitials == null)
		{
			all_interstitials = create_all();
		}

		List<InternalInterstitial> list = new List<InternalInterstitial>();
		foreach (string identifier in interstitial_identifiers ?? new string[0])
		{
			InternalInterstitial interstitial;
			if (identifier != null && all_interstitials.TryGetValue(identifier.Trim(), out interstitial))
			{
				list.Add(interstitial);
			}
			else
			{
				DebugManager.log(LogLevel.LogWarning, string.Format("InternalInterstitialAdapter: no internal interstitial \"{0}\" for {1}", identifier, placement_id));
			}
		}

		s_placements[placement_id] = list;
	}

	/// <summary>
	/// The placement's waterfall, empty for an unknown placement.
	/// </summary>
	public static IEnumerable<InternalInterstitial> get_interstitials_for_placement(string placement_id)
	{
		List<InternalInterstitial> list;
		if (placement_id != null && s_placements.TryGetValue(placement_id, out list))
		{
			return list;
		}

		return new List<InternalInterstitial>();
	}

	/// <summary>
	/// A request of the placement: shows the first interstitial of its waterfall that can show and returns true;
	/// false (nothing shown, no fill) when none can, another internal interstitial shows already, or the placement
	/// is unknown.
	/// </summary>
	public static bool show(string placement_alias, string placement_id)
	{
		if (InternalInterstitial.IsShowingAny)
		{
			return false;
		}

		foreach (InternalInterstitial interstitial in get_interstitials_for_placement(placement_id))
		{
			if (interstitial.can_show())
			{
				interstitial.show(placement_alias, placement_id);
				return true;
			}
		}

		return false;
	}

	private static Dictionary<string, InternalInterstitial> create_all()
	{
		Dictionary<string, InternalInterstitial> result = new Dictionary<string, InternalInterstitial>();
		foreach (Type type in typeof(InternalInterstitial).Assembly.GetTypes().OrderBy(t => t.FullName, StringComparer.Ordinal))
		{
			if (type.IsAbstract || !type.IsSubclassOf(typeof(InternalInterstitial)) || type.GetConstructor(Type.EmptyTypes) == null)
			{
				continue;
			}

			InternalInterstitial interstitial = (InternalInterstitial)System.Activator.CreateInstance(type);
			if (!string.IsNullOrEmpty(interstitial.Identifier) && !result.ContainsKey(interstitial.Identifier))
			{
				result.Add(interstitial.Identifier, interstitial);
			}
		}

		return result;
	}
}
