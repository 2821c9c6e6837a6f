/*
 * Sets global feature switches for impulse saving and remove-ads promos, each stored as a shared
 * named value that the static properties read. init creates the named values first, since every
 * property goes through them. It then resolves each feature either from a stored A/B test case or
 * from a fallback. Players with a matching stored case keep it, and a case drawn anew always lands
 * on the case weighted 100, because every other case has weight 0.
 */
using UnityEngine;

public class MultivariativeTestManager : Singleton<MultivariativeTestManager>
{
	static NamedValueBool s_speed_coins_enabled = null;
	public static bool SpeedCoinsEnabled { get { return s_speed_coins_enabled.Value; } private set { s_speed_coins_enabled.Value = value; } }

	static NamedValueBool s_remove_ads_promo_interval;
	public static bool RemoveAdsPromoInterval { get { return s_remove_ads_promo_interval.Value; } private set { s_remove_ads_promo_interval.Value = value; } }

	static NamedValueBool s_remove_ads_promo_conditional;
	public static bool RemoveAdsPromoConditional { get { return s_remove_ads_promo_conditional.Value; } private set { s_remove_ads_promo_conditional.Value = value; } }
	/// <summary>
	/// Gives "testA" for the interval promo, "testB" for the conditional one and an empty string
	/// when neither is on. The interval promo takes precedence if both are true.
	/// </summary>
	public static string RemoveAdsPrefix { get { return RemoveAdsPromoInterval ? "testA" : RemoveAdsPromoConditional ? "testB" : string.Empty; } }

	static NamedValueBool s_impulse_save_enabled;
	public static bool ImpulseSaveDozerDollar { get { return s_impulse_save_enabled.Value; } private set { s_impulse_save_enabled.Value = value; } }
	
	static NamedValueBool s_impulse_save_ads;
	public static bool ImpulseSaveAds { get { return s_impulse_save_ads.Value; } private set { s_impulse_save_ads.Value = value; } }

	static NamedValueBool s_daily_mystery_box_enabled;
	public static bool DailyMysteryBoxEnabled { get { return s_daily_mystery_box_enabled.Value; } private set { s_daily_mystery_box_enabled.Value = value; } }

	void init_named_values()
	{
		s_speed_coins_enabled					= NamedValueRegistry.Root.set_bool("MultivariativeTestManager.SpeedCoinsEnabled", false);
		s_remove_ads_promo_interval 			= NamedValueRegistry.Root.set_bool("MultivariativeTestManager.RemoveAdsPromoInterval", false);
		s_remove_ads_promo_conditional 			= NamedValueRegistry.Root.set_bool("MultivariativeTestManager.RemoveAdsPromoConditional", false);
		s_impulse_save_enabled					= NamedValueRegistry.Root.set_bool("MultivariativeTestManager.ImpulseSaveDozerDollar", false);
		s_impulse_save_ads						= NamedValueRegistry.Root.set_bool("MultivariativeTestManager.ImpulseSaveAds", false);
		s_daily_mystery_box_enabled				= NamedValueRegistry.Root.set_bool("MultivariativeTestManager.DailyMysteryBoxEnabled", false);
	}

	public void init()
	{
		init_named_values();
		init_impulse_saving();
		init_remove_ads_promo();
	}

	void init_impulse_saving()
	{
		// The test only runs for players who already have a case stored under this key.
		bool is_impulse_save_ab_enabled = MultivariativeTest<string>.has_test(GameSaveKeys.get_save_key(GameSaveKeys.Ids.ImpulseSavePremiumItem));

		if (is_impulse_save_ab_enabled)
		{
			// Weights are 0, 0 and 100. A fresh draw in 0 to 99 passes the first two cases
			// unchanged and goes negative only at the third, so new draws give "Disabled".
			MultivariativeTest<string> impulse_save_tests = new MultivariativeTest<string>(
				"Ads",
				"ImpulseSavePurchase",
				GameSaveKeys.get_save_key(GameSaveKeys.Ids.ImpulseSavePremiumItem),
				new VariativeCase<string>[]
				{
					new VariativeCase<string>("Ads", 0, "Ads", 0),
					new VariativeCase<string>("DozerDollars", 1, "DozerDollars", 0),
					new VariativeCase<string>("Disabled", 2, "Disabled", 100)
				});

			// A "Disabled" value leaves both switches false.
			ImpulseSaveAds = (impulse_save_tests.Value == "Ads");
			ImpulseSaveDozerDollar = (impulse_save_tests.Value == "DozerDollars");
		}
		else
		{
			string impulse_save_type = ABVariables.IMPULSE_SAVE_SYSTEM_TYPE.Value;
			// Lower-casing and removing spaces lets "Dozer Dollar" and "dozerdollar" match the
			// same branch.
			impulse_save_type = impulse_save_type.ToLower().Replace(" ", null);

			if (impulse_save_type == "ads")
			{
				ImpulseSaveAds = true;
			}
			else if (impulse_save_type == "dozerdollar")
			{
				ImpulseSaveDozerDollar = true;
			}
			else
			{
				ImpulseSaveAds = false;
				ImpulseSaveDozerDollar = false;
			}
		}
	}

	void init_remove_ads_promo()
	{
		bool is_new_player = StateScript.IsNewPlayer;
		bool is_remove_ads_ab_enabled = MultivariativeTest<string>.has_test(GameSaveKeys.get_save_key(GameSaveKeys.Ids.RemoveAdsPromo));
		// New players always enter the test and so get a stored case; returning players only use
		// it if one was stored earlier.
		if (is_new_player || is_remove_ads_ab_enabled)
		{
			MultivariativeTest<string> remove_ads_tests = new MultivariativeTest<string>(
				"Disabled",
				"RemoveAdsPromo",
				GameSaveKeys.get_save_key(GameSaveKeys.Ids.RemoveAdsPromo),
				new VariativeCase<string>[]
				{
					new VariativeCase<string>("Disabled", 0, "Disabled", 100),
					new VariativeCase<string>("IntervalAds", 1, "IntervalAds", 0),
					new VariativeCase<string>("ConditionalAds", 2, "ConditionalAds", 0)
				});

			// With "Disabled", neither branch runs, and both switches keep the false given in
			// init_named_values.
			if (remove_ads_tests.Value == "IntervalAds")
			{
				RemoveAdsPromoInterval = true;
				RemoveAdsPromoConditional = false;
			}
			else if (remove_ads_tests.Value == "ConditionalAds")
			{
				RemoveAdsPromoInterval = false;
				RemoveAdsPromoConditional = true;
			}
		}
		else
		{
			RemoveAdsPromoInterval = false;
			RemoveAdsPromoConditional = false;
		}
	}
}
