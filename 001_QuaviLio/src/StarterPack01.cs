/*
 * Starter offer pack that is always enabled. It becomes activatable once the base requirements
 * hold and the lifetime coin drop count reaches a threshold, read from A/B variables under a
 * serialized id. It also saves and loads a per-pack placement coin drop flag, keyed by m_save_key.
 */
using UnityEngine;
using System;

public class StarterPack01 : OfferPackBase
{
	#region Save Properties
	/// <summary>
	/// {0} takes the pack's save key, so each pack keeps its own flag.
	/// </summary>
	private const string HAS_SHOWN_PLACEMENT_COIN_DROP_SAVE_KEY = "OfferPackManager::{0}::HasShownPlacementCoinDrop";
	#endregion

	#region Properties

	public override bool IsEnabled
	{
		get { return true; }
	}

	public override bool IsActivationRequirementMet
	{
		// The negated less-than means at least the threshold: 50 drops against a threshold of 50
		// qualifies.
		get { return base.IsActivationRequirementMet && !(Statistics.CoinsDroppedLifetime < ABVariables.get_int(m_requirement_coins_leanplum_id)); }
	}

    public override string[] RequirementsDebugInfo
    {
        get
        {
			var required_drops = ABVariables.get_int(m_requirement_coins_leanplum_id);
            return new string[]
			{
				string.Format("Convert Req Met: {0}", IsConversionRequirementMet ? "T" : "F"),
				string.Format(">= Drop Reqs ({0}/{1}): {2}", Statistics.CoinsDroppedLifetime,required_drops, Statistics.CoinsDroppedLifetime >= required_drops ? "T" : "F"),
			};
        }
    }

	#endregion

	/// <summary>
	/// Id of the A/B variable that holds the required coin drop count.
	/// </summary>
	[SerializeField]
	string m_requirement_coins_leanplum_id = string.Empty;

	private bool m_has_shown_placement_coin_drop = false;

	#region instance functions
	public override void init()
	{
		base.init();
	}

	public override void save()
	{
		base.save();
		SaveSystemHelper.save_bool(string.Format(HAS_SHOWN_PLACEMENT_COIN_DROP_SAVE_KEY, m_save_key), m_has_shown_placement_coin_drop);
	}

	protected override void load()
	{
		base.load();
		m_has_shown_placement_coin_drop = SaveSystemHelper.load_bool(String.Format(HAS_SHOWN_PLACEMENT_COIN_DROP_SAVE_KEY, m_save_key));
	}
	#endregion
}
