/*
 * Scene component holding one interstitial's config, looked up by identifier through a static
 * registry. Each instance registers itself in Awake and removes itself in OnDestroy.
 * add_all_serial_data also registers every component that FindObjectsOfType returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class InternalInterstitialIAPSerialData : MonoBehaviour
{
	static List<InternalInterstitialIAPSerialData> s_serial_data_list = new List<InternalInterstitialIAPSerialData>();
	
	[SerializeField]
	string m_identifier;
	[SerializeField]
	string m_ab_variable_name;
	[SerializeField]
	ResourceID m_interstitial_resource_id;
	[SerializeField]
	string m_offer_name;
	/// <summary>
	/// In seconds; zero or less means the interstitial gets no dismiss countdown.
	/// </summary>
	[SerializeField]
	float m_dismiss_time;
	[SerializeField]
	float m_dismiss_warning_time;
	
	public string Identifier
	{
		get { return m_identifier; }
	}

	public string AbVariableName
	{
		get { return m_ab_variable_name; }
	}

	public ResourceID InterstitialResourceId
	{
		get { return m_interstitial_resource_id; }
	}
	
	public string OfferName
	{
		get { return m_offer_name; }
	}

	public float DismissTime
	{
		get { return m_dismiss_time; }
	}

	public float DismissWarningTime
	{
		get { return m_dismiss_warning_time; }
	}

	void Awake()
	{
		add_serial_data(this);
	}

	void OnDestroy()
	{
		s_serial_data_list.Remove(this);
	}
	
	public static void add_all_serial_data()
	{
		var existing_serial_data = FindObjectsOfType<InternalInterstitialIAPSerialData>();

		foreach(InternalInterstitialIAPSerialData serial_data in existing_serial_data)
		{
			add_serial_data(serial_data);
		}
	}

	/// <summary>
	/// The first component registered with an identifier wins; later ones with the same identifier
	/// are ignored while it stays registered.
	/// </summary>
	static void add_serial_data(InternalInterstitialIAPSerialData data)
	{
		if(!s_serial_data_list.Exists(x => x.Identifier == data.Identifier))
		{
			s_serial_data_list.Add(data);
		}
	}
	
	/// <summary>
	/// Returns null when no component with that identifier is registered.
	/// </summary>
	public static InternalInterstitialIAPSerialData get_serial_data(string identifier)
	{
		var ad_network_serial_data = s_serial_data_list.Find(x => x.Identifier == identifier);

		return ad_network_serial_data;
	}
}
