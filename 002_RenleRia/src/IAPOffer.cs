using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A product of the store as the game sells it: its name (e.g. "offer.starter.pack.one"), the store's product id,
/// prices and the actions a paid purchase grants. The offers come from the IAPOfferCatalog settings asset; each
/// action entry is "Name:value", Name being an IAPOfferActionName.
/// </summary>
[Serializable]
public class IAPOffer
{
	/// <summary>
	/// The action classes by their IAPOfferActionName, found once in the loaded assemblies.
	/// </summary>
	private static Dictionary<string, Type> s_action_types = null;

	[SerializeField] private string m_name = string.Empty;
	[SerializeField] private string m_product_id = string.Empty;
	[SerializeField] private string m_price = string.Empty;
	[SerializeField] private string m_usd_price = string.Empty;
	[SerializeField] private bool m_enabled = true;
	[SerializeField] private string m_decoy_data = string.Empty;
	[SerializeField] private string[] m_actions = new string[0];

	private List<IAPOfferAction> m_offer_actions = null;
	private bool m_actions_valid = true;

	/// <summary>
	/// Raised with the offer when a purchase of it was paid, after its actions were granted.
	/// </summary>
	public event Action<IAPOffer> on_purchase_successful_event;

	/// <summary>
	/// Raised with the offer and the reason when a purchase of it failed (not paid, cancelled, not sellable).
	/// </summary>
	public event Action<IAPOffer, string> on_purchase_failed_event;

	/// <summary>
	/// The offer's name, the key of IAPManager.get_offer_by_name.
	/// </summary>
	public string Name
	{
		get { return m_name; }
	}

	/// <summary>
	/// The store's product id (the name when the catalogue gives none).
	/// </summary>
	public string ProductId
	{
		get { return string.IsNullOrEmpty(m_product_id) ? m_name : m_product_id; }
	}

	/// <summary>
	/// The price to show, e.g. "$4.99".
	/// </summary>
	public string Price
	{
		get { return m_price; }
	}

	/// <summary>
	/// The price in US dollars, e.g. "$4.99" (read with en-US currency rules by the callers).
	/// </summary>
	public string USDPrice
	{
		get { return m_usd_price; }
	}

	/// <summary>
	/// What a decoy (crossed-out "worth") display of the offer shows.
	/// </summary>
	public string DecoyData
	{
		get { return m_decoy_data; }
	}

	/// <summary>
	/// True when the offer can be sold: enabled in the catalogue and every action entry valid.
	/// </summary>
	public bool OfferEnabled
	{
		get
		{
			ensure_actions();
			return m_enabled && m_actions_valid;
		}
	}

	/// <summary>
	/// The actions a paid purchase grants, in the catalogue's order.
	/// </summary>
	public List<IAPOfferAction> OfferActions
	{
		get
		{
			ensure_actions();
			return m_offer_actions;
		}
	}

	/// <summary>
	/// The units of the consumable actions by action name (e.g. "Dollars" → 50); units of one name add up.
	/// </summary>
	public Dictionary<string, int> consumable_info
	{
		get
		{
			Dictionary<string, int> info = new Dictionary<string, int>();
			foreach (IAPOfferAction action in OfferActions)
			{
				if (!(action is IAPOfferActionConsumable))
				{
					continue;
				}

				int count;
				info.TryGetValue(action.ActionName, out count);
				info[action.ActionName] = count + action.num_consumables;
			}

			return info;
		}
	}

	/// <summary>
	/// The descriptions of the entitlement actions by action name (e.g. "RemoveAds").
	/// </summary>
	public Dictionary<string, List<string>> entitlement_info
	{
		get
		{
			Dictionary<string, List<string>> info = new Dictionary<string, List<string>>();
			foreach (IAPOfferAction action in OfferActions)
			{
				IAPOfferActionEntitlement entitlement = action as IAPOfferActionEntitlement;
				if (entitlement == null)
				{
					continue;
				}

				List<string> descriptions;
				if (!info.TryGetValue(action.ActionName, out descriptions))
				{
					descriptions = new List<string>();
					info[action.ActionName] = descriptions;
				}

				descriptions.Add(entitlement.get_entitlement_description());
			}

			return info;
		}
	}

	/// <summary>
	/// An empty offer (the catalogue fills the fields).
	/// </summary>
	public IAPOffer()
	{
	}

	/// <summary>
	/// The actions whose IAPOfferActionName is the given name.
	/// </summary>
	public List<IAPOfferAction> get_offer_actions_of_type(string action_name)
	{
		return OfferActions.Where(action => action.ActionName == action_name).ToList();
	}

	/// <summary>
	/// Buys the offer through the store. The answer comes as on_purchase_successful_event or
	/// on_purchase_failed_event (of the offer, then of IAPManager); an offer that cannot be sold now fails at once.
	/// </summary>
	public void purchase(Dictionary<string, string> metric_parameters, string developer_payload = null)
	{
		IAPManager.Instance.make_purchase(this, metric_parameters, developer_payload);
	}

	/// <summary>
	/// True when the offer holds entitlements only and the player owns all of them already.
	/// </summary>
	public bool is_fully_owned()
	{
		bool has_entitlement = false;
		foreach (IAPOfferAction action in OfferActions)
		{
			IAPOfferActionEntitlement entitlement = action as IAPOfferActionEntitlement;
			if (entitlement == null || !entitlement.IsUnlocked)
			{
				return false;
			}

			has_entitlement = true;
		}

		return has_entitlement;
	}

	/// <summary>
	/// Grants every action once (IAPManager calls it for a paid purchase).
	/// </summary>
	public void grant_actions()
	{
		foreach (IAPOfferAction action in OfferActions)
		{
			action.unlock_from_purchase();
		}
	}

	/// <summary>
	/// Raises on_purchase_successful_event.
	/// </summary>
	public void notify_purchase_successful()
	{
		if (on_purchase_successful_event != null)
		{
			on_purchase_successful_event(this);
		}
	}

	/// <summary>
	/// Raises on_purchase_failed_event.
	/// </summary>
	public void notify_purchase_failed(string error)
	{
		if (on_purchase_failed_event != null)
		{
			on_purchase_failed_event(this, error);
		}
	}

	/// <summary>
	/// Makes the actions from the entries on first need. An unknown name, an entry without ':' or a value the
	/// action refuses is logged and makes the offer not sellable, so nothing less than the offer says is sold.
	/// </summary>
	private void ensure_actions()
	{
		if (m_offer_actions != null)
		{
			return;
		}

		m_offer_actions = new List<IAPOfferAction>();
		m_actions_valid = true;
		foreach (string entry in m_actions ?? new string[0])
		{
			IAPOfferAction action = create_action(entry);
			if (action == null)
			{
				m_actions_valid = false;
				DebugManager.log(LogLevel.LogError, string.Format("IAPOffer {0}: invalid action \"{1}\"", m_name, entry));
				continue;
			}

			m_offer_actions.Add(action);
		}
	}

	/// <summary>
	/// The initialized action of an entry "Name:value", null when it is not valid.
	/// </summary>
	private static IAPOfferAction create_action(string entry)
	{
		if (string.IsNullOrEmpty(entry))
		{
			return null;
		}

		int separator = entry.IndexOf(':');
		if (separator <= 0)
		{
			return null;
		}

		string name = entry.Substring(0, separator).Trim();
		string value = entry.Substring(separator + 1).Trim();

		Type type;
		if (!get_action_types().TryGetValue(name, out type))
		{
			return null;
		}

		IAPOfferAction action = (IAPOfferAction)System.Activator.CreateInstance(type, true);
		if (!action.initialize(value))
		{
			return null;
		}

		action.num_consumables = action.get_num_consumables();
		return action;
	}

	/// <summary>
	/// The concrete IAPOfferAction classes with an IAPOfferActionName, by that name.
	/// </summary>
	private static Dictionary<string, Type> get_action_types()
	{
		if (s_action_types != null)
		{
			return s_action_types;
		}

		Dictionary<string, Type> types = new Dictionary<string, Type>();
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] assembly_types;
			try
			{
				assembly_types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException exception)
			{
				assembly_types = exception.Types.Where(t => t != null).ToArray();
			}

			foreach (Type type in assembly_types)
			{
				if (type.IsAbstract || !typeof(IAPOfferAction).IsAssignableFrom(type))
				{
					continue;
				}

				IAPOfferActionNameAttribute attribute = (IAPOfferActionNameAttribute)Attribute.GetCustomAttribute(type, typeof(IAPOfferActionNameAttribute));
				if (attribute != null && !types.ContainsKey(attribute.Name))
				{
					types.Add(attribute.Name, type);
				}
			}
		}

		s_action_types = types;
		return s_action_types;
	}
}
