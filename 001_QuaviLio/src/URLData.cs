/*
 * Maps the apps the game knows about to launch schemes, store links and package names. The
 * instance side, reached through the lazily made Instance, resolves an AppType to a package and
 * then to a store deep link for the build's store. The static side holds two dictionaries keyed by
 * AdSystem.InternalAdType. init fills them for the build's distribution, and get_app_external_url
 * and get_app_internal_url read them, so init has to run before those lookups. Until it does,
 * every lookup logs a warning and returns null. A few properties instead pick a launch scheme by
 * the running device, and two more return fixed policy addresses.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plain class with no base type: the lazily made instance serves AppType lookups, while the
/// promoted-app tables and their accessors are all static and work without it.
/// </summary>
public class URLData
{
	/// <summary>
	/// Store page formats of an Android package, as GCUtilityToolsAndroid opens them.
	/// </summary>
	private const string GOOGLE_PLAY_URL_FORMAT = "market://details?id={0}";
	private const string AMAZON_URL_FORMAT = "amzn://apps/android?p={0}";

	/// <summary>
	/// Stays null until Instance is first read; nothing else assigns it.
	/// </summary>
	private static URLData s_instance = null;

	/// <summary>
	/// The lookup by AppType (the flavours of this game and the apps it promotes), made on first use.
	/// </summary>
	public static URLData Instance
	{
		// Builds the instance on first read; every later read returns that same object.
		get
		{
			if (s_instance == null)
			{
				s_instance = new URLData();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// The package (bundle identifier) of the app of that type. Only the running app's own package is
	/// known to the build; any other app reads as empty, with a warning, so it never counts as installed.
	/// </summary>
	public string get_package_by_app_type(AppType app_type)
	{
		if (app_type == Platforms.AppType)
		{
			return Application.bundleIdentifier;
		}

		DebugManager.log(LogLevel.Warning, "URLData: No package data for '" + app_type.ToString() + "'", null);
		return string.Empty;
	}

	/// <summary>
	/// The store page of the app of that type for this build's store: Google Play or the Amazon
	/// Appstore page of its package. Empty when the package is unknown, and on iOS stores, whose pages
	/// go by a store id the build does not carry.
	/// </summary>
	public string get_url_by_app_type(AppType app_type)
	{
		string package_name = get_package_by_app_type(app_type);
		if (string.IsNullOrEmpty(package_name))
		{
			return string.Empty;
		}

		switch (Config.DistributionWithoutAttributes)
		{
			case Config.DistributionType.Google:
				return string.Format(GOOGLE_PLAY_URL_FORMAT, package_name);
			case Config.DistributionType.Amazon:
				return string.Format(AMAZON_URL_FORMAT, package_name);
			// iPhone, iPad and their Pro distributions land here, as does any other value, so they
			// get an empty result after the warning.
			default:
				DebugManager.log(LogLevel.Warning, "URLData: No store URL data for '" + app_type.ToString() + "' on this platform", null);
				return string.Empty;
		}
	}

	// URL Schemes for internal urls, used to launch the app from another
	private const string HORSE_FRENZY_INTERNAL_URL_IPHONE = "horsefrenzy://";
	private const string HORSE_FRENZY_INTERNAL_URL_IPAD = "horsefrenzyforipad://";
	
	/// <summary>
	/// iOS external entries are full store web links, whereas the Google and Amazon entries below
	/// are bare package names, so get_app_external_url hands back a package name rather than a URL
	/// on Android builds.
	/// </summary>
	private const string HORSE_FRENZY_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/horse-frenzy/id395317832?mt=8";
	private const string HORSE_FRENZY_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/horse-frenzy-for-ipad/id413594876?mt=8";
	private const string HORSE_FRENZY_EXTERNAL_URL_GOOGLE = "com.dalratec.HorseFrenzy";
	/// <summary>
	/// static readonly rather than const because string.Empty is a field, not a compile-time
	/// constant; an empty value marks an app with no package on that store, yet init still stores
	/// it, so the lookup finds a key and logs no warning.
	/// </summary>
	private static readonly string HORSE_FRENZY_EXTERNAL_URL_AMAZON = string.Empty;
	
	private const string PRIZE_CLAW_INTERNAL_URL_IPHONE = "prizeclaw://";
	private const string PRIZE_CLAW_INTERNAL_URL_IPAD = "prizeclawhd://";
	
	private const string PRIZE_CLAW_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/prize-claw/id434800417?mt=8";
	private const string PRIZE_CLAW_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/prize-claw-hd/id454233285?mt=8";
	private const string PRIZE_CLAW_EXTERNAL_URL_GOOGLE = "com.dalratec.PrizeClaw";
	private const string PRIZE_CLAW_EXTERNAL_URL_AMAZON = "com.dalratec.PrizeClaw";
	
	/// <summary>
	/// One scheme serves both iPhone and iPad for this app, unlike the apps above, which have one
	/// per device.
	/// </summary>
	private const string PAPLINKO_INTERNAL_URL_IOS = "paplinko://";
	
	private const string PAPLINKO_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/paplinko/id543697247?mt=8";
	/// <summary>
	/// Holds the same text as the iPhone entry above, so both iOS distributions send users to one
	/// link.
	/// </summary>
	private const string PAPLINKO_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/paplinko/id543697247?mt=8";	
	private const string PAPLINKO_EXTERNAL_URL_GOOGLE = "com.dalratec.Paplinko";
	private const string PAPLINKO_EXTERNAL_URL_AMAZON = "com.dalratec.Paplinko";
		
	private const string COOKIE_DOZER_INTERNAL_URL_IPHONE = "cookiedozer://";
	private const string COOKIE_DOZER_INTERNAL_URL_IPAD = "cookiedozeripad://";
	
	private const string COOKIE_DOZER_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/cookie-dozer/id377624008?mt=8";
	private const string COOKIE_DOZER_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/cookie-dozer-for-ipad/id429974502?mt=8";
	private const string COOKIE_DOZER_EXTERNAL_URL_GOOGLE = "com.leftover.CookieDozer";
	private static readonly string COOKIE_DOZER_EXTERNAL_URL_AMAZON = string.Empty;
	
	private const string COIN_DOZER_SEASONS_INTERNAL_URL_IPHONE = "coindozerseasons://";
	private const string COIN_DOZER_SEASONS_INTERNAL_URL_IPAD = "coindozerseasonsipad://";
	
	private const string COIN_DOZER_SEASONS_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/coin-dozer-seasons/id405589767?mt=8";
	private const string COIN_DOZER_SEASONS_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/coin-dozer-seasons-hd/id446647072?mt=8";
	private const string COIN_DOZER_SEASONS_EXTERNAL_URL_GOOGLE = "com.dalratec.CoinDozerSeasons";
	private static readonly string COIN_DOZER_SEASONS_EXTERNAL_URL_AMAZON = string.Empty;
	
	private const string COIN_DOZER_WORLD_TOUR_INTERNAL_URL_IPHONE = "coindozerworldtour://";
	private const string COIN_DOZER_WORLD_TOUR_INTERNAL_URL_IPAD = "coindozerworldtouripad://";
	
	private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/coin-dozer-world-tour/id412840230?mt=8";
	private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/coin-dozer-world-tour-hd/id458642688?mt=8";
	private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_GOOGLE = "com.dalratec.CoinDozerWorld";
	private static readonly string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_AMAZON = string.Empty;
	
	private const string COIN_DOZER_PRO_INTERNAL_URL_IPHONE = "coindozerpro://";
	private const string COIN_DOZER_PRO_INTERNAL_URL_IPAD = "coindozerprohd://";
	
	private const string COIN_DOZER_PRO_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/coin-dozer-pro/id396825331?mt=8";
	private const string COIN_DOZER_PRO_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/coin-dozer-pro-for-ipad/id413385230?mt=8";
	/// <summary>
	/// This app has no package on either Android store, so both Android builds map it to an empty
	/// string.
	/// </summary>
	private static readonly string COIN_DOZER_PRO_EXTERNAL_URL_GOOGLE = string.Empty;
	private static readonly string COIN_DOZER_PRO_EXTERNAL_URL_AMAZON = string.Empty;
	
	/// <summary>
	/// A single iOS scheme and link cover both devices for this app and the next one.
	/// </summary>
	private const string SONGZ_INTERNAL_URL_IOS = "songz://";
	private const string SONGZ_EXTERNAL_URL_IOS = "http://itunes.apple.com/us/app/4-pics-1-song/id633827057?mt=8";
	private const string SONGZ_EXTERNAL_URL_GOOGLE = "com.dalratec.songz";
	private const string SONGZ_EXTERNAL_URL_AMAZON = "com.dalratec.songz";
	
	private const string MOVIEZ_INTERNAL_URL_IOS = "moviez://";
	private const string MOVIEZ_EXTERNAL_URL_IOS = "https://itunes.apple.com/us/app/4-pics-1-movie!/id695984727?mt=8";
	private const string MOVIEZ_EXTERNAL_URL_GOOGLE = "com.dalratec.moviez";
	private const string MOVIEZ_EXTERNAL_URL_AMAZON = "com.dalratec.moviez";

    /// <summary>
    /// Fixed addresses, returned by the properties below on every platform with no distribution or
    /// device check.
    /// </summary>
    private const string PRIVACY_POLICY_URL = "http://dalratec.example/index.php?mid=PrivacyPolicy";
	private const string TERMS_OF_SERVICE_URL = "http://dalratec.example/index.php?mid=TermsOfService";

    /// <summary>
    /// Shared by all callers and empty until init runs. init writes through the indexer, so calling
    /// it again overwrites entries instead of throwing on duplicate keys.
    /// </summary>
    private static Dictionary<AdSystem.InternalAdType, string> s_internal_urls = new Dictionary<AdSystem.InternalAdType, string>();
    private static Dictionary<AdSystem.InternalAdType, string> s_external_urls = new Dictionary<AdSystem.InternalAdType, string>();
    

    /////////////////////////////////////////////
	// Internal
	public static string HorseFrenzyInternalURL
	{
		// Chooses by Platforms.platform (the running device), not by the Config distribution that
		// init uses; any device other than iPad or iPhone logs a warning and gets an empty string.
		get
		{
			if(Platforms.platform == Platform.iPad)
			{
				return HORSE_FRENZY_INTERNAL_URL_IPAD;
			}
			else if(Platforms.platform == Platform.iPhone)
			{
				return HORSE_FRENZY_INTERNAL_URL_IPHONE;
			}
			else
			{
				DebugManager.log(LogLevel.Warning, "URLData: No HorseFrenzyInternalURL Data For Your Platform", null);
				return string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Same device split as HorseFrenzyInternalURL: the iPad scheme on iPad, the iPhone scheme on
	/// iPhone, and empty with a warning elsewhere.
	/// </summary>
	public static string PrizeClawInternalURL
	{
        get
        {
            if (Platforms.platform == Platform.iPad)
            {
                return PRIZE_CLAW_INTERNAL_URL_IPAD;
            }
            else if (Platforms.platform == Platform.iPhone)
            {
                return PRIZE_CLAW_INTERNAL_URL_IPHONE;
            }
            else
            {
                DebugManager.log(LogLevel.Warning, "URLData: No PrizeClawInternalURL Data For Your Platform", null);
                return string.Empty;
            }
        }
	}
	
	/// <summary>
	/// Either iOS device gets the one shared scheme; every other platform gets empty with a
	/// warning.
	/// </summary>
	public static string PaplinkoInternalURL
	{
        get
        {
            if (Platforms.platform == Platform.iPad || Platforms.platform == Platform.iPhone)
            {
                return PAPLINKO_INTERNAL_URL_IOS;
            }
            else
            {
                DebugManager.log(LogLevel.Warning, "URLData: No PaplinkoInternalURL Data For Your Platform", null);
                return string.Empty;
            }
        }
	}

    /// <summary>
    /// Returns the constant directly, with no lookup in the dictionaries and no dependence on init.
    /// </summary>
    public static string PrivacyPolicyURL
    {
        get { return PRIVACY_POLICY_URL; }
    }

	public static string TermsOfServiceURL
	{
		get{ return TERMS_OF_SERVICE_URL; }
	}

    /// <summary>
    /// Fills both dictionaries for the build's distribution. It must run before
    /// get_app_external_url or get_app_internal_url, or those return null. Each handled case writes
    /// all nine InternalAdType keys in both tables.
    /// </summary>
    public static void init()
    {
        Config.DistributionType dist = Config.DistributionWithoutAttributes;
        switch (dist)
        {
            // The Pro variants share the plain iPhone set; every internal scheme here is the
            // iPhone one.
            case Config.DistributionType.iPhone:
            case Config.DistributionType.iPhonePro:
                s_external_urls[AdSystem.InternalAdType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_IPHONE;
                s_external_urls[AdSystem.InternalAdType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_IPHONE;
                s_external_urls[AdSystem.InternalAdType.Paplinko] = PAPLINKO_EXTERNAL_URL_IPHONE;
                s_external_urls[AdSystem.InternalAdType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_IPHONE;
                s_external_urls[AdSystem.InternalAdType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_IPHONE;
                s_external_urls[AdSystem.InternalAdType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPHONE;
                s_external_urls[AdSystem.InternalAdType.CoinDozerPro] = COIN_DOZER_PRO_EXTERNAL_URL_IPHONE;
                s_external_urls[AdSystem.InternalAdType.Songz] = SONGZ_EXTERNAL_URL_IOS; 
                s_external_urls[AdSystem.InternalAdType.Moviez] = MOVIEZ_EXTERNAL_URL_IOS;

                s_internal_urls[AdSystem.InternalAdType.HorseFrenzy] = HORSE_FRENZY_INTERNAL_URL_IPHONE;
                s_internal_urls[AdSystem.InternalAdType.PrizeClaw] = PRIZE_CLAW_INTERNAL_URL_IPHONE;
                s_internal_urls[AdSystem.InternalAdType.Paplinko] = PAPLINKO_INTERNAL_URL_IOS;
                s_internal_urls[AdSystem.InternalAdType.CookieDozer] = COOKIE_DOZER_INTERNAL_URL_IPHONE;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerSeasons] = COIN_DOZER_SEASONS_INTERNAL_URL_IPHONE;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_INTERNAL_URL_IPHONE;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerPro] = COIN_DOZER_PRO_INTERNAL_URL_IPHONE;
                s_internal_urls[AdSystem.InternalAdType.Songz] = SONGZ_INTERNAL_URL_IOS; 
                s_internal_urls[AdSystem.InternalAdType.Moviez] = MOVIEZ_INTERNAL_URL_IOS;
                break;
            // iPad builds take the iPad links and schemes where an app has a separate one, and the
            // shared iOS values where it has only one.
            case Config.DistributionType.iPad:
            case Config.DistributionType.iPadPro:
                s_external_urls[AdSystem.InternalAdType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_IPAD;
                s_external_urls[AdSystem.InternalAdType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_IPAD;
                // PAPLINKO_EXTERNAL_URL_IPHONE and PAPLINKO_EXTERNAL_URL_IPAD hold identical text,
                // so this gives the same link the iPad constant would.
                s_external_urls[AdSystem.InternalAdType.Paplinko] = PAPLINKO_EXTERNAL_URL_IPHONE;
                s_external_urls[AdSystem.InternalAdType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_IPAD;
                s_external_urls[AdSystem.InternalAdType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_IPAD;
                s_external_urls[AdSystem.InternalAdType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPAD;
                s_external_urls[AdSystem.InternalAdType.CoinDozerPro] = COIN_DOZER_PRO_EXTERNAL_URL_IPAD;
                s_external_urls[AdSystem.InternalAdType.Songz] = SONGZ_EXTERNAL_URL_IOS; 
                s_external_urls[AdSystem.InternalAdType.Moviez] = MOVIEZ_EXTERNAL_URL_IOS;

                s_internal_urls[AdSystem.InternalAdType.HorseFrenzy] = HORSE_FRENZY_INTERNAL_URL_IPAD;
                s_internal_urls[AdSystem.InternalAdType.PrizeClaw] = PRIZE_CLAW_INTERNAL_URL_IPAD;
                s_internal_urls[AdSystem.InternalAdType.Paplinko] = PAPLINKO_INTERNAL_URL_IOS;
                s_internal_urls[AdSystem.InternalAdType.CookieDozer] = COOKIE_DOZER_INTERNAL_URL_IPAD;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerSeasons] = COIN_DOZER_SEASONS_INTERNAL_URL_IPAD;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_INTERNAL_URL_IPAD;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerPro] = COIN_DOZER_PRO_INTERNAL_URL_IPAD;
                s_internal_urls[AdSystem.InternalAdType.Songz] = SONGZ_INTERNAL_URL_IOS; 
                s_internal_urls[AdSystem.InternalAdType.Moviez] = MOVIEZ_INTERNAL_URL_IOS;
                break;
            // External entries here are package names. Internal entries are set to empty because
            // no launch schemes are kept for Android, so get_app_internal_url returns "" without a
            // warning instead of null.
            case Config.DistributionType.Google:
                s_external_urls[AdSystem.InternalAdType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_GOOGLE;
                s_external_urls[AdSystem.InternalAdType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_GOOGLE;
                s_external_urls[AdSystem.InternalAdType.Paplinko] = PAPLINKO_EXTERNAL_URL_GOOGLE;
                s_external_urls[AdSystem.InternalAdType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_GOOGLE;
                s_external_urls[AdSystem.InternalAdType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_GOOGLE;
                s_external_urls[AdSystem.InternalAdType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_GOOGLE;
                s_external_urls[AdSystem.InternalAdType.CoinDozerPro] = COIN_DOZER_PRO_EXTERNAL_URL_GOOGLE;
                s_external_urls[AdSystem.InternalAdType.Songz] = SONGZ_EXTERNAL_URL_GOOGLE;
                s_external_urls[AdSystem.InternalAdType.Moviez] = MOVIEZ_EXTERNAL_URL_GOOGLE;

                s_internal_urls[AdSystem.InternalAdType.HorseFrenzy] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.PrizeClaw] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.Paplinko] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.CookieDozer] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerSeasons] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerWorldTour] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerPro] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.Songz] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.Moviez] = string.Empty;
                break;
            // As in the Google case, but several apps have no Amazon package, so their external
            // entry is empty, e.g. CoinDozerPro and CookieDozer both map to "".
            case Config.DistributionType.Amazon:
                s_external_urls[AdSystem.InternalAdType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_AMAZON;
                s_external_urls[AdSystem.InternalAdType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_AMAZON;
                s_external_urls[AdSystem.InternalAdType.Paplinko] = PAPLINKO_EXTERNAL_URL_AMAZON;
                s_external_urls[AdSystem.InternalAdType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_AMAZON;
                s_external_urls[AdSystem.InternalAdType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_AMAZON;
                s_external_urls[AdSystem.InternalAdType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_AMAZON;
                s_external_urls[AdSystem.InternalAdType.CoinDozerPro] = COIN_DOZER_PRO_EXTERNAL_URL_AMAZON;
                s_external_urls[AdSystem.InternalAdType.Songz] = SONGZ_EXTERNAL_URL_AMAZON;
                s_external_urls[AdSystem.InternalAdType.Moviez] = MOVIEZ_EXTERNAL_URL_AMAZON;

                s_internal_urls[AdSystem.InternalAdType.HorseFrenzy] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.PrizeClaw] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.Paplinko] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.CookieDozer] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerSeasons] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerWorldTour] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.CoinDozerPro] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.Songz] = string.Empty;
                s_internal_urls[AdSystem.InternalAdType.Moviez] = string.Empty;
                break;
            // Any other distribution logs an error and leaves both dictionaries as they were,
            // which is empty on a first call, so later lookups warn and return null.
            default:
                DebugManager.log(LogLevel.Error, "Could not find platform!", null);
                break;

        }
    }

    /// <summary>
    /// Returns the stored entry for the build. After init on a Google build, for example, Paplinko
    /// gives "com.dalratec.Paplinko" and CoinDozerPro gives "" with no warning, while any lookup
    /// before init gives null plus a warning.
    /// </summary>
    public static string get_app_external_url(AdSystem.InternalAdType ad_type)
    {
        string url = string.Empty;

        // The out argument overwrites the string.Empty set above; on a miss TryGetValue stores
        // default(string), so the method returns null, not an empty string.
        if(s_external_urls.TryGetValue(ad_type, out url)==false)
        {
            DebugManager.log(LogLevel.Warning, "No External URL data for '" + ad_type.ToString() + "'exists on this platform!", null);
        }

        return url;
    }

    /// <summary>
    /// Same lookup as get_app_external_url over the scheme table. On Google and Amazon builds every
    /// key is present with an empty value, so only a missing init or an unhandled distribution
    /// reaches the warning and returns null.
    /// </summary>
    public static string get_app_internal_url(AdSystem.InternalAdType ad_type)
    {
        string url = string.Empty;

        if (s_internal_urls.TryGetValue(ad_type, out url)== false)
        {
            DebugManager.log(LogLevel.Warning, "No Internal URL data for '" + ad_type.ToString() + "'exists on this platform!", null);
        }

        return url;
    }
}
