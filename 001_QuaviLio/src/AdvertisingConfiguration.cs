/*
 * Holds inspector-set offer wall settings, one TapJoyConfiguration and one AarkiConfiguration per
 * store or device variant, and hands out the one that matches the running build. TapJoyConfig and
 * AarkiConfig first check Platforms.platform. On android they then check Platforms.IsAmazon, and
 * on iOS they check CoinDozerPlatforms.IsPro; on any other platform they return null.
 * is_config_enabled builds on those getters, so callers such as the offer wall classes and the
 * test-case picker only ever see the variant for the current build.
 */
using UnityEngine;

public class AdvertisingConfiguration : MonoBehaviour
{
    [SerializeField] private TapJoyConfiguration tapjoy_iphone_config;

    [SerializeField] private TapJoyConfiguration tapjoy_iphone_pro_config;

    [SerializeField] private TapJoyConfiguration tapjoy_ipad_config;

    [SerializeField] private TapJoyConfiguration tapjoy_ipad_pro_config;

    [SerializeField] private TapJoyConfiguration tapjoy_google_config;

    [SerializeField] private TapJoyConfiguration tapjoy_amazon_config;


    [SerializeField] private AarkiConfiguration aarki_iphone_config;

    [SerializeField] private AarkiConfiguration aarki_iphone_pro_config;

    [SerializeField] private AarkiConfiguration aarki_ipad_config;

    [SerializeField] private AarkiConfiguration aarki_ipad_pro_config;

    [SerializeField] private AarkiConfiguration aarki_google_config;

    [SerializeField] private AarkiConfiguration aarki_amazon_config;

    /// <summary>
    /// Seconds, serialized with a default of 2; it is only exposed through PointQueryTimeout here.
    /// </summary>
    [SerializeField] private int point_query_timeout_in_seconds = 2;

    public int PointQueryTimeout
    {
        get { return point_query_timeout_in_seconds; }
    }

    /// <summary>
    /// Example: on android with IsAmazon true this returns tapjoy_amazon_config, and on an iOS_ipad
    /// build with IsPro false it returns tapjoy_ipad_config. Callers must handle null, which any
    /// platform outside the three checked ones yields.
    /// </summary>
    public TapJoyConfiguration TapJoyConfig
    {
        get
        {
            if (Platforms.platform == Platform.android)
            {
                if (Platforms.IsAmazon)
                {
                    return tapjoy_amazon_config;
                }
                return tapjoy_google_config;
            }
            if (Platforms.platform == Platform.iOS_ipad)
            {
                if (CoinDozerPlatforms.IsPro)
                {
                    return tapjoy_ipad_pro_config;
                }
                return tapjoy_ipad_config;
            }
            if (Platforms.platform == Platform.iOS_iphone)
            {
                if (CoinDozerPlatforms.IsPro)
                {
                    return tapjoy_iphone_pro_config;
                }
                return tapjoy_iphone_config;
            }
            return null;
        }
    }

    /// <summary>
    /// Uses the same selection as TapJoyConfig over the Aarki fields, so both getters always agree
    /// on which variant is active.
    /// </summary>
    public AarkiConfiguration AarkiConfig
    {
        get
        {
            if (Platforms.platform == Platform.android)
            {
                if (Platforms.IsAmazon)
                {
                    return aarki_amazon_config;
                }
                return aarki_google_config;
            }
            if (Platforms.platform == Platform.iOS_ipad)
            {
                if (CoinDozerPlatforms.IsPro)
                {
                    return aarki_ipad_pro_config;
                }
                return aarki_ipad_config;
            }
            if (Platforms.platform == Platform.iOS_iphone)
            {
                if (CoinDozerPlatforms.IsPro)
                {
                    return aarki_iphone_pro_config;
                }
                return aarki_iphone_config;
            }
            return null;
        }
    }

    /// <summary>
    /// A provider counts as enabled only if its config exists for this platform and has enabled
    /// set; the getter is evaluated again for each check.
    /// </summary>
    public bool is_config_enabled(OfferWallProviders provider)
    {
        switch (provider)
        {
            case OfferWallProviders.TapJoy:
                return TapJoyConfig != null && TapJoyConfig.enabled;
            case OfferWallProviders.Aarki:
                return AarkiConfig != null && AarkiConfig.enabled;
            // NativeX has no config here, so it is never enabled.
            case OfferWallProviders.NativeX:
                return false;
            // All is true only when both TapJoy and Aarki are enabled, which is what lets it enter
            // the random pool in AdvertisingManager.
            case OfferWallProviders.All:
                return TapJoyConfig != null && TapJoyConfig.enabled && AarkiConfig != null && AarkiConfig.enabled;
            default:
                return false;
        }
    }
}

/// <summary>
/// Per-variant TapJoy settings edited in the inspector; when enabled, the id and key are passed to
/// TapjoyPlugin.RequestTapjoyConnect.
/// </summary>
[System.Serializable]
public class TapJoyConfiguration
{
    [SerializeField] public bool enabled;

    [SerializeField] public string application_id = string.Empty;

    [SerializeField] public string application_secret_key = string.Empty;
}

/// <summary>
/// Per-variant Aarki settings. The key and id go to AarkiAndroid.registerApp, and the placement id
/// is used both to show the wall and to check the balance.
/// </summary>
[System.Serializable]
public class AarkiConfiguration
{
    [SerializeField] public bool enabled;

    [SerializeField] public string application_id = string.Empty;

    [SerializeField] public string client_security_key = string.Empty;

    [SerializeField] public string offer_wall_placement_id = string.Empty;
}
