using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bonus item (boost) the player buys with premium currency through BonusItemsManager, or gets
/// for watching a video: the manager checks can_activate, calls apply_effects, takes
/// PremiumCurrencyCost and calls purchase_completed. Each item counts its activations over the
/// player's lifetime (saved), publishes its cost to the UI under "Boost.&lt;Identifier&gt;.*" and
/// raises on_premium_currency_updated_event whenever the cost is recomputed (after a change of the
/// player's premium currency or of the boost sale), so buttons refresh. Older items priced in
/// DozerDollarCost keep that price as their premium currency base cost.
/// </summary>
public abstract class PremiumItem : PremiumPower
{
	const string SAVE_KEY_PREFIX = "Boosts.";

	/// <summary>
	/// Raised whenever an item recomputes its premium currency cost.
	/// </summary>
	public static event System.Action on_premium_currency_updated_event;

	/// <summary>
	/// The item's name (BonusItemsManager.get_item, toasts, metrics).
	/// </summary>
	[SerializeField] protected string m_identifier;
	/// <summary>
	/// Machines the item is offered on; none means every machine.
	/// </summary>
	[SerializeField] MachineNames[] m_valid_machines = new MachineNames[0];
	/// <summary>
	/// The reason recorded when the premium currency is taken.
	/// </summary>
	[SerializeField] PlayerResourceChangeType m_change_type = PlayerResourceChangeType.ActivateBonusItem;
	/// <summary>
	/// The video reward whose completion applies the item for free.
	/// </summary>
	[SerializeField] IncentiveRewardType m_video_reward_type;
	/// <summary>
	/// The dialog that asks the player to confirm the purchase.
	/// </summary>
	[SerializeField] ResourceID m_confirmation_dialog_resource_id = new ResourceID();

	NamedValueInt m_cost_value;
	NamedValueBool m_video_available_value;
	bool m_listening;

	public string Identifier { get { return m_identifier; } }

	public PlayerResourceChangeType ChangeType { get { return m_change_type; } }

	public ResourceID ConfirmationDialogResourceID { get { return m_confirmation_dialog_resource_id; } }

	/// <summary>
	/// What the confirmation dialog shows: the current price.
	/// </summary>
	public Dictionary<DialogParamType, object> DialogDisplayParams
	{
		get
		{
			Dictionary<DialogParamType, object> display_params = new Dictionary<DialogParamType, object>();
			display_params.Add(DialogParamType.DozerDollarCost, PremiumCurrencyCost);
			return display_params;
		}
	}

	/// <summary>
	/// The legacy (dozer dollar) price; items that override it are priced by it.
	/// </summary>
	public new virtual int DozerDollarCost
	{
		get { return base.DozerDollarCost; }
		set { base.DozerDollarCost = value; }
	}

	/// <summary>
	/// The price before any sale; by default the legacy price.
	/// </summary>
	public virtual int PremiumCurrencyBaseCost { get { return DozerDollarCost; } }

	/// <summary>
	/// The price now: the base cost less the boost sale discount while a sale runs (rounded up).
	/// </summary>
	public int PremiumCurrencyCost
	{
		get
		{
			int base_cost = PremiumCurrencyBaseCost;
			BonusItemsSale sale = MonoBehaviourSingleton<BonusItemsSale>.Instance;
			if (base_cost <= 0 || sale == null || !sale.IsBoostSaleActive) { return base_cost; }
			float discount = Mathf.Clamp01(sale.BoostSalePercentage);
			return Mathf.CeilToInt(base_cost * (1f - discount));
		}
	}

	/// <summary>
	/// Whether the item can be had for a video now; none by default.
	/// </summary>
	public virtual bool IsVideoAvailable { get { return false; } }

	/// <summary>
	/// Times the item was applied over the player's lifetime (saved at once).
	/// </summary>
	public int ActivationsLifetime
	{
		get { return SaveSystemHelper.get_int(build_save_key("ActivationsLifetime"), 0); }
		set { SaveSystemHelper.set_int(build_save_key("ActivationsLifetime"), value); }
	}

	string build_save_key(string postfix)
	{
		return string.Format("{0}{1}.{2}", SAVE_KEY_PREFIX, m_identifier, postfix);
	}

	/// <summary>
	/// Called by BonusItemsManager.init: publishes the cost and video state and follows the
	/// player's premium currency and the boost sale.
	/// </summary>
	public virtual void init()
	{
		m_cost_value = NamedValueRegistry.Root.set_int(string.Format("Boost.{0}.Cost", m_identifier), 0);
		m_video_available_value = NamedValueRegistry.Root.set_bool(string.Format("Boost.{0}.VideoAvailable", m_identifier), false);
		if (!m_listening)
		{
			PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
			BonusItemsSale.on_boost_sale_changed_event += update_cost;
			m_listening = true;
		}
		update_cost();
		refresh_video_available();
	}

	protected virtual void OnDestroy()
	{
		if (!m_listening) { return; }
		PlayerResource.on_player_resource_changed_event -= on_player_resource_changed_listener;
		BonusItemsSale.on_boost_sale_changed_event -= update_cost;
		m_listening = false;
	}

	/// <summary>
	/// Whether the item is offered on the machine.
	/// </summary>
	public bool is_valid_for_machine(MachineNames machine)
	{
		return m_valid_machines == null || m_valid_machines.Length == 0 || System.Array.IndexOf(m_valid_machines, machine) >= 0;
	}

	/// <summary>
	/// True when the player holds the premium currency the item costs now (a free item always).
	/// </summary>
	public override bool can_afford()
	{
		int cost = PremiumCurrencyCost;
		if (cost <= 0) { return true; }
		PlayerResourceManager resources = MonoBehaviourSingleton<PlayerResourceManager>.Instance;
		return resources != null && resources.has_amount(PlayerResourceType.PremiumCurrency, cost);
	}

	/// <summary>
	/// An item bought through activate (the bonus items popup) pays its current premium currency
	/// cost, recorded with its change type; false, taking nothing, when the player lacks it.
	/// </summary>
	protected override bool purchase()
	{
		int cost = PremiumCurrencyCost;
		if (cost <= 0) { return true; }
		PlayerResourceManager resources = MonoBehaviourSingleton<PlayerResourceManager>.Instance;
		return resources != null && resources.remove_amount(PlayerResourceType.PremiumCurrency, cost, m_change_type, gameObject.name, m_identifier);
	}

	/// <summary>
	/// What the item does when bought or earned.
	/// </summary>
	public override void apply_effects()
	{
	}

	/// <summary>
	/// Called after the premium currency was taken (items whose price rises per purchase count it).
	/// </summary>
	public virtual void purchase_completed()
	{
	}

	/// <summary>
	/// Publishes the current cost and tells listeners that it may have changed.
	/// </summary>
	protected virtual void update_cost()
	{
		if (m_cost_value != null) { m_cost_value.set_value(PremiumCurrencyCost); }
		if (on_premium_currency_updated_event != null) { on_premium_currency_updated_event(); }
	}

	/// <summary>
	/// Publishes whether the item can be had for a video now.
	/// </summary>
	public void refresh_video_available()
	{
		if (m_video_available_value != null) { m_video_available_value.set_value(IsVideoAvailable); }
	}

	/// <summary>
	/// Shows the item's video at the placement; when it completes the item is applied for free.
	/// </summary>
	public void apply_effects_with_video_watching(IncentVideoPlacement placement)
	{
		IncentiveManager incentive_manager = MonoBehaviourSingleton<IncentiveManager>.Instance;
		if (incentive_manager == null)
		{
			Debug.LogError(string.Format("PremiumItem({0}): no IncentiveManager to show the video", m_identifier), this);
			return;
		}
		incentive_manager.show_incentivized(placement, m_video_reward_type);
	}

	/// <summary>
	/// The item's video was watched: it is applied without charge.
	/// </summary>
	protected void on_video_complete_listener()
	{
		apply_effects();
		refresh_video_available();
	}

	/// <summary>
	/// The item's video failed: nothing is applied; the video offer is refreshed.
	/// </summary>
	protected void on_video_failed_listener()
	{
		refresh_video_available();
	}

	void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		if (resource_type == PlayerResourceType.PremiumCurrency) { update_cost(); }
	}
}
