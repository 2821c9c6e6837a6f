using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of an ad network adapter, a component beside the ad system. The adapter also implements the kinds of ad
/// it serves (IInterstitial, IIncentivized, IBanner) and reports results to the callback handler object named in
/// initialize.
/// </summary>
public abstract class AdWrapperBase : MonoBehaviour
{
	/// <summary>
	/// The network's name, the prefix of the results it reports (e.g. "IronSource").
	/// </summary>
	public abstract string get_identity();

	/// <summary>
	/// Starts the network; results go to the object named callback_handler.
	/// </summary>
	public abstract void initialize(string callback_handler);

	/// <summary>
	/// Stops the network.
	/// </summary>
	public abstract void shutdown();

	/// <summary>
	/// Makes the network serve test ads.
	/// </summary>
	public abstract void enable_test_mode();

	/// <summary>
	/// Sets up the network's interstitials from the ad profile's values.
	/// </summary>
	public virtual void create_platform_interstitial(Dictionary<string, object> value_table)
	{
	}

	/// <summary>
	/// Sets up the network's incentivized ads from the ad profile's values.
	/// </summary>
	public virtual void create_platform_incentivized(Dictionary<string, object> value_table)
	{
	}

	/// <summary>
	/// Sets up the network's banners from the ad profile's values.
	/// </summary>
	public virtual void create_platform_banner(Dictionary<string, object> value_table)
	{
	}
}
