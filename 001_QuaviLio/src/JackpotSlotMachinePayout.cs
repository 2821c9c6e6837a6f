using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// For storing data about the various result payouts in the jackpot slot machine.
/// </summary>
public class JackpotSlotMachinePayout : MonoBehaviour, IWeightedObject
{
	#region Constants

	// Lowest level base constants for generating leanplum variables and save keys.
	private const string PRIMARY_CURRENCY_NAMED_VALUE = "Payout.{0}.PrimaryCurrency";
	private const string PREMIUM_CURRENCY_NAMED_VALUE = "Payout.{0}.PremiumCurrency";

	// Mid level base constants for generating leanplum variables.
	private const string SLOT_MACHINE_PAYOUT_LEANPLUM_VARIABLE = "Jackpot.SlotMachine.Payouts.{0}{1}";

	// Leanplum suffixes for use when generating complete leaplum variable strings.
	private const string DEFAULT_WEIGHT_LEANPLUM_ID_SUFFIX = ".DefaultWeight";
	private const string PRIMARY_CURRENCY_LEANPLUM_ID_SUFFIX = ".PrimaryCurrency";
	private const string PREMIUM_CURRENCY_LEANPLUM_ID_SUFFIX = ".PremiumCurrency";

	// Base keys for saving and loading data via the save system.
	private const string WEIGHT_SAVE_KEY = "SlotMachine::Payout::{0}::Weight";
	private const string DEFAULT_WEIGHT_SAVE_KEY = "SlotMachine::Payout::{0}::DefaultWeight";

	#endregion

	#region Properties

	/// <summary>
	/// Controls the behavior of the Weight property.
	/// </summary>
	public static JackpotSlotMachineWeightType WeightType
	{
		get;
		set;
	}

	/// <summary>
	/// Indicates whether the leanplum default value for the weight changed.
	/// </summary>
	/// <value><c>true</c> if has default weight changed; otherwise, <c>false</c>.</value>
	public bool HasDefaultWeightChanged
	{
		get;
		private set;
	}

	/// <summary>
	/// The unique identifier for this payout in the leanplum console.
	/// </summary>
	public string LeanplumID
	{
		get
		{
			return m_leanplum_id;
		}
	}

	/// <summary>
	/// Tells whether or not the weight of this payout is dynamically set
	/// via leanplum, meaning that the "Leanplum ID" property has been provided.
	/// 
	/// The value stored in this payout will be updated by the manager, but should
	/// generally not be accessed from other systems as code.
	/// </summary>
	/// <value><c>true</c> if is weight dynamic; otherwise, <c>false</c>.</value>
	public bool IsWeightDynamic
	{
		get
		{
			return !string.IsNullOrEmpty(m_leanplum_id);
		}
	}

	/// <summary>
	/// The quantity of regular currency to be awarded when this payout is achieved.
	/// </summary>
	public int PrimaryCurrency
	{
		get
		{
			return m_primary_currency.get_value();
		}
	}

	/// <summary>
	/// Gets the premium amount.
	/// </summary>
	/// <value>The premium.</value>
	public int PremiumCurrency
	{
		get
		{
			return m_premium_currency.get_value();
		}
	}

	/// <summary>
	/// Gets the total payout value.
	/// </summary>
	/// <value>The value.</value>
	public int WinValue
	{
		get
		{
			return m_win_value;
		}
	}

	/// <summary>
	/// The weight to use when selecting this payout via weighted random function.
	/// </summary>
	public float Weight
	{
		get
		{
			// An excluded payout reports zero only in free spins mode; the stored m_weight is left
			// untouched, so switching modes back restores it.
			if(WeightType == JackpotSlotMachineWeightType.FreeSpinsSequence && m_excluded_from_free_spins_sequence)
			{
				return 0f;
			}
			
			return m_weight;
		}

		set
		{
			m_weight = value;
		}
	}
	
	public float DefaultWeight
	{
		get
		{
			return m_default_weight;
		}
		
		private set
		{
			m_default_weight = value;
		}
	}

	/// <summary>
	/// The type of icons this payout contains.
	/// </summary>
	public JackpotSlotMachineIconType[] WinningIcons
	{
		get
		{
			return m_winning_icons;
		}
	}

	#endregion

	#region Public methods

	public void load()
	{
		if(string.IsNullOrEmpty(m_save_key))
		{
			return;
		}
		
		// The saved weight falls back to DefaultWeight, which at this point is still the
		// serialized or previously loaded value, not the fresh Leanplum one.
		Weight = SaveSystemHelper.get_float(string.Format(WEIGHT_SAVE_KEY, m_save_key), DefaultWeight);

		// No timestamp here, but if it's not connected to leanplum there's no point in checking.
		if(string.IsNullOrEmpty(m_leanplum_id))
		{
			// Payouts without a Leanplum ID keep a zero default weight and never report
			// HasDefaultWeightChanged.
			DefaultWeight = 0f;
		}
		else
		{
			// The stored default must be read before DefaultWeight is overwritten, otherwise the
			// comparison below would always match.
			float stored_default_weight = SaveSystemHelper.get_float(string.Format(DEFAULT_WEIGHT_SAVE_KEY, m_save_key), DefaultWeight);
			string leanplum_variable = string.Format(SLOT_MACHINE_PAYOUT_LEANPLUM_VARIABLE, LeanplumID, DEFAULT_WEIGHT_LEANPLUM_ID_SUFFIX);
			DefaultWeight = ABVariables.get_float(leanplum_variable);
			// Approximately avoids flagging a change from float rounding alone, for example 0.3
			// stored against 0.3 read back.
			HasDefaultWeightChanged = !Mathf.Approximately(DefaultWeight, stored_default_weight);
		}
		
	}
	
	public void save()
	{
		// Don't save things with no match, because generated uuids aren't guaranteed.
		if(string.IsNullOrEmpty(m_save_key))
		{
			return;
		}
		
		// The stored weight is saved directly, so free spins mode exclusions do not affect it.
		SaveSystemHelper.set_float(string.Format(WEIGHT_SAVE_KEY, m_save_key), m_weight);
		SaveSystemHelper.set_float(string.Format(DEFAULT_WEIGHT_SAVE_KEY, m_save_key), DefaultWeight);
	}

	/// <summary>
	/// Checks if the sorted icon order provided is equal to this payout.
	/// </summary>
	/// <returns><c>true</c>, if equal was ised, <c>false</c> otherwise.</returns>
	/// <param name="icons">Icons.</param>
	public bool is_equal(JackpotSlotMachineIconType[] icons)
	{
		// Icons are removed one at a time, so duplicates count: winning icons A,A need two A
		// entries in the input. Extra input icons are ignored, so a match means containment, not
		// exact equality.
		List<JackpotSlotMachineIconType> this_icons = new List<JackpotSlotMachineIconType>(m_winning_icons);

		for(int i = 0; i < icons.Length; i++)
		{
			if(this_icons.Contains(icons[i]))
			{
				this_icons.Remove(icons[i]);
			}
		}

		return this_icons.Count == 0;
	}

	public JackpotSlotMachineIconType[] generate_payout_icons(bool force_anticipation_placements)
	{
		// Slots start as Invalid, the enum default, which the filler pass below relies on to find
		// empty slots.
		JackpotSlotMachineIconType[] icons = new JackpotSlotMachineIconType[3];

		if(m_winning_icons.Length == 1)
		{
			// Anticipation places the single winning icon in the middle slot.
			int winning_icon_index = (force_anticipation_placements) ? 1 : icons.get_random_index();
			icons[winning_icon_index] = m_winning_icons[0];
		}
		else if(m_winning_icons.Length == 2)
		{
			// The second matching icon can be left or right
			int first_winning_icon_index = (force_anticipation_placements) ? (GameHelper.chance_check(0.5f) ? 0 : 2) : icons.get_random_index();
			int winning_array_index = 0;

			for(int i = 0; i < icons.Length; i++)
			{
				if(i == first_winning_icon_index)
				{
					continue;
				}
				else
				{
					// Winning icons are placed in their stored order, skipping the slot left for
					// filler.
					icons[i] = m_winning_icons[winning_array_index ++];
				}
			}
		}
		else if(m_winning_icons.Length >= 3)
		{
			// Three of a kind fills every slot directly.
			Array.Copy(m_winning_icons, icons, 3);
		}

		// Fill in unpopulated slots.
		for(int i = 0; i < icons.Length; i++)
		{
			// Only populate empty indices.
			if(icons[i] == JackpotSlotMachineIconType.Invalid)
			{
				// Filler is random, so it can repeat a winning icon and produce a different
				// visible combination.
				icons[i] = m_filler_icons.get_random_entry();
			}
		}

		return icons;
	}

	#endregion

	private void Awake()
	{
		// Have to construct this here because we're going to interact with
		// NamedValueInt components on the prefab.
		string leanplum_variable = string.Format(SLOT_MACHINE_PAYOUT_LEANPLUM_VARIABLE, m_leanplum_id, PRIMARY_CURRENCY_LEANPLUM_ID_SUFFIX);

		// Currency amounts are registered under the save key but read from Leanplum by ID,
		// defaulting to zero when the variable is absent.
		m_primary_currency = NamedValueRegistry.Root.set_int(string.Format(PRIMARY_CURRENCY_NAMED_VALUE, m_save_key), ABVariables.get_int(leanplum_variable, 0));

		leanplum_variable = string.Format(SLOT_MACHINE_PAYOUT_LEANPLUM_VARIABLE, m_leanplum_id, PREMIUM_CURRENCY_LEANPLUM_ID_SUFFIX);

		m_premium_currency = NamedValueRegistry.Root.set_int(string.Format(PREMIUM_CURRENCY_NAMED_VALUE, m_save_key), ABVariables.get_int(leanplum_variable, 0));
	}

	#region Serialized private member variables

	[SerializeField] private JackpotSlotMachineIconType[] m_winning_icons = null;
	[SerializeField] private JackpotSlotMachineIconType[] m_filler_icons = null;
	[SerializeField] private string m_leanplum_id = null;
	[SerializeField] private string m_save_key = null;
	[SerializeField] private int m_win_value = 0;
	[SerializeField] private bool m_excluded_from_free_spins_sequence = false;
	[SerializeField] private float m_weight = 0f;

	[SerializeField] private float m_default_weight = 0f;

	#endregion

	#region Private member variables

	// These aren't saved globally because they're just loaded into a game's state on creation
	// and written to a regular variable. Since we're doing this all the time, pull the mono component.
	NamedValueInt m_primary_currency;
	NamedValueInt m_premium_currency;

	#endregion
}
