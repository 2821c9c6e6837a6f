/*
 * A scene component holding one promo's identifier, A/B variable name and dialog resource. It
 * publishes itself in a static list so InternalInterstitialPromo constructors can look it up by
 * identifier. Instances join the list in Awake and leave it in OnDestroy, so lookups only find
 * live components.
 */
using System.Collections.Generic;
using UnityEngine;

public class InternalInterstitialPromoSerialData : MonoBehaviour
{
    [SerializeField]
    private string m_identifier;

    [SerializeField]
    private string m_ab_variable_name;

    [SerializeField]
    private ResourceID m_interstitial_resource_id;

    static List<InternalInterstitialPromoSerialData> s_serial_data_list = new List<InternalInterstitialPromoSerialData>();

    public string Identifier
    {
        get
        {
            return m_identifier;
        }
    }

    public string AbVariableName
    {
        get
        {
            return m_ab_variable_name;
        }
    }

    public ResourceID InterstitialResourceId
    {
        get
        {
            return m_interstitial_resource_id;
        }
    }

    void Awake()
    {
        add_serial_data(this);
    }

    void OnDestroy()
    {
        s_serial_data_list.Remove(this);
    }

    private static void add_serial_data(InternalInterstitialPromoSerialData data)
    {
        // With duplicate identifiers the first one to run Awake wins. Later ones are not added,
        // and their OnDestroy finds nothing to remove.
        if (!s_serial_data_list.Exists(x => x.Identifier == data.Identifier))
        {
            s_serial_data_list.Add(data);
        }
    }

    public static InternalInterstitialPromoSerialData get_serial_data(string identifier)
    {
        // Returns null when no live component carries the identifier.
        InternalInterstitialPromoSerialData result = s_serial_data_list.Find(x => x.Identifier == identifier);

        return result;
    }
}
