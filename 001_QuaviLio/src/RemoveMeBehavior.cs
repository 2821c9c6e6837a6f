/*
 * In Awake, destroys its GameObject when an inspector flag matches the running variant, the
 * premium currency, the current machine type or the platform store. Otherwise the object stays.
 * The checks run in a fixed order and stop at the first one that destroys the object.
 */
using UnityEngine;

public class RemoveMeBehavior : MonoBehaviour
{
	private const string DOZER_DOLLAR_NAME = "Dozer Dollars";

	private const string GEM_NAME = "Gems";

	[SerializeField]
	private bool m_ignore_in_editor;

	[SerializeField]
	private bool m_iphone_free;

	[SerializeField]
	private bool m_ipad_free;

	[SerializeField]
	private bool m_google;

	[SerializeField]
	private bool m_amazon;

	[SerializeField]
	private bool m_coin_dozer_vanilla;

	[SerializeField]
	private bool m_coin_dozer_pirates;

	[SerializeField]
	private bool m_coin_dozer_jackpot;

	[SerializeField]
	private bool m_coin_dozer_haunted;

	[SerializeField]
	private bool m_premium_currency_dozer_dollars;

	[SerializeField]
	private bool m_premium_currency_gems;

	[SerializeField]
	private bool m_machine_type_first;

	[SerializeField]
	private bool m_machine_type_second;

	/// <summary>
	/// Static caches, filled on first read from the PremiumCurrencyUI singleton's plural currency
	/// name and then reused by every instance. The singleton must exist by the first Awake that
	/// reads them.
	/// </summary>
	private static bool? s_is_using_dozer_dollars = null;

	private static bool? s_is_using_gems = null;

	private static bool IsUsingDozerDollars
	{
		get
		{
			if (!s_is_using_dozer_dollars.HasValue)
			{
				s_is_using_dozer_dollars = MonoBehaviourSingleton<PremiumCurrencyUI>.Instance.PremiumCurrencyNamePlural == DOZER_DOLLAR_NAME;
			}
			return s_is_using_dozer_dollars.Value;
		}
	}

	private static bool IsUsingGems
	{
		get
		{
			if (!s_is_using_gems.HasValue)
			{
				s_is_using_gems = MonoBehaviourSingleton<PremiumCurrencyUI>.Instance.PremiumCurrencyNamePlural == GEM_NAME;
			}
			return s_is_using_gems.Value;
		}
	}

	private void Awake()
	{
		if (Platforms.IsPirates && m_coin_dozer_pirates)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		if (Platforms.IsVanilla && m_coin_dozer_vanilla)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		if (Platforms.IsJackpot && m_coin_dozer_jackpot)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		if (Platforms.IsHaunted && m_coin_dozer_haunted)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		// Because of short-circuiting, the currency properties, and so the singleton, are only
		// read when the matching flag is set.
		if ((m_premium_currency_dozer_dollars && IsUsingDozerDollars) || (m_premium_currency_gems && IsUsingGems))
		{
			Object.Destroy(base.gameObject);
		}
		else if ((m_machine_type_first || m_machine_type_second) && !MachineProxy.HasCurrentMachine)
		{
			Object.Destroy(base.gameObject);
		}
		else if ((m_machine_type_first && MachineProxy.CurrentMachine.MachineType == MachineType.First) || (m_machine_type_second && MachineProxy.CurrentMachine.MachineType == MachineType.Second))
		{
			Object.Destroy(base.gameObject);
		}
		else if ((Platforms.platform == Platform.ios && m_iphone_free) || (Platforms.platform == Platform.ipad && m_ipad_free) || (Platforms.platform == Platform.android && !Platforms.IsAmazon && m_google) || (Platforms.platform == Platform.android && Platforms.IsAmazon && m_amazon))
		{
			Object.Destroy(base.gameObject);
		}
	}
}
