using System;
using UnityEngine;

/// <summary>
/// For storing data about the icon results of the jackpot slot machine.
/// </summary>
[Serializable]
public class JackpotSlotMachineResult
{
	/// <summary>
	/// Each queued result uses a key per field, for example queue index 2 and icon 0 gives
	/// SlotMachine::PayoutQueue[2]::Icon0.
	/// </summary>
	private const string PAYOUT_QUEUE_SAVE_KEY_BASE = "SlotMachine::PayoutQueue[{0}]::{1}";

	// Short enough that it won't cause save data issues.
	private const string TYPE_SAVE_KEY = "Type";
	private const string ICON_0_SAVE_KEY = "Icon0";
	private const string ICON_1_SAVE_KEY = "Icon1";
	private const string ICON_2_SAVE_KEY = "Icon2";

	#region Properties

	public JackpotSlotMachineResultType ResultType
	{
		get
		{
			return m_result_type;
		}

		private set
		{
			m_result_type = value;
		}
	}

	public JackpotSlotMachineIconType[] Icons
	{
		get
		{
			return m_icons;
		}

		private set
		{
			m_icons = value;
		}
	}

	#endregion
	
	#region Constructors

	public JackpotSlotMachineResult(JackpotSlotMachineResultType result_type, JackpotSlotMachineIconType[] icons)
	{
		ResultType = result_type;
		Icons = icons;
	}

	public JackpotSlotMachineResult(string save_id)
	{
		load(save_id);
	}

	#endregion

	#region Public methods

	public void load(string save_id)
	{
		ResultType = SaveSystemHelper.get_enum(string.Format(PAYOUT_QUEUE_SAVE_KEY_BASE, save_id, TYPE_SAVE_KEY), JackpotSlotMachineResultType.Invalid);

		JackpotSlotMachineIconType icon_0 = load_icon(save_id, ICON_0_SAVE_KEY);
		JackpotSlotMachineIconType icon_1 = load_icon(save_id, ICON_1_SAVE_KEY);
		JackpotSlotMachineIconType icon_2 = load_icon(save_id, ICON_2_SAVE_KEY);

		// A missing second or third icon means a single-icon result was saved, so only the first
		// icon is kept.
		if(icon_1 == JackpotSlotMachineIconType.Invalid || icon_2 == JackpotSlotMachineIconType.Invalid)
		{
			Icons = new JackpotSlotMachineIconType[] { icon_0 };
		}
		else
		{
			Icons = new JackpotSlotMachineIconType[] { icon_0, icon_1, icon_2 };
		}
	}

	public JackpotSlotMachineIconType load_icon(string save_id, string icon_id)
	{
		return SaveSystemHelper.get_enum(string.Format(PAYOUT_QUEUE_SAVE_KEY_BASE, save_id, icon_id), JackpotSlotMachineIconType.Invalid);
	}

	public void save(string save_id)
	{
		SaveSystemHelper.set_enum(string.Format(PAYOUT_QUEUE_SAVE_KEY_BASE, save_id, TYPE_SAVE_KEY), ResultType);
		// Assumes Icons holds either one or at least three entries; exactly two would throw when
		// index 2 is written.
		SaveSystemHelper.set_enum(string.Format(PAYOUT_QUEUE_SAVE_KEY_BASE, save_id, ICON_0_SAVE_KEY), Icons[0]);

		// Single-icon results write no Icon1 or Icon2 keys (keys left by an earlier result in this
		// slot are deleted), which is what load uses to tell them apart.
		if(Icons.Length > 1)
		{
			SaveSystemHelper.set_enum(string.Format(PAYOUT_QUEUE_SAVE_KEY_BASE, save_id, ICON_1_SAVE_KEY), Icons[1]);
			SaveSystemHelper.set_enum(string.Format(PAYOUT_QUEUE_SAVE_KEY_BASE, save_id, ICON_2_SAVE_KEY), Icons[2]);
		}
		else
		{
			SaveSystemHelper.delete_key(string.Format(PAYOUT_QUEUE_SAVE_KEY_BASE, save_id, ICON_1_SAVE_KEY));
			SaveSystemHelper.delete_key(string.Format(PAYOUT_QUEUE_SAVE_KEY_BASE, save_id, ICON_2_SAVE_KEY));
		}
	}

	#region Operator overrides

	public static bool operator ==(JackpotSlotMachineResult result1, JackpotSlotMachineResult result2)
	{
		if(ReferenceEquals(result1, result2))
		{
			return true;
		}
		else if(((object)result1 == null) || ((object)result2 == null))
		{
			return false;
		}
		else
		{
			// Result type and icon order are the defining features of a result.
			if(result1.ResultType != result2.ResultType)
			{
				return false;
			}
			
			// Icon order matters, so the same icons in a different order are different results.
			if(result1.Icons.Length != result2.Icons.Length)
			{
				return false;
			}
			
			for(int i = 0; i < result1.Icons.Length; i++)
			{
				if(result1.Icons[i] != result2.Icons[i])
				{
					return false;
				}
			}
			
			return true;
		}
	}
	
	public static bool operator !=(JackpotSlotMachineResult result1, JackpotSlotMachineResult result2)
	{
		return !(result1 == result2);
	}
	
	public override bool Equals(System.Object obj)
	{
		JackpotSlotMachineResult result = obj as JackpotSlotMachineResult;
		if(result == null)
		{
			return false;
		}
		else
		{
			return this == result;
		}
	}
	
	public override int GetHashCode()
	{
		int return_val = (int)ResultType;

		// Multiply all the icons together to fill it out. We don't care about uniqueness,
		// just need to override it in order for the == operator to do what we want.
		for(int i = 0; i < Icons.Length; i ++)
		{
			// Multiplying keeps equal results equal in hash, but any icon whose enum value is zero
			// makes the hash zero.
			return_val *= (int)Icons[i];
		}

		return return_val;
	}
	
	#endregion

	#endregion

	#region Serialized private member variables

	[SerializeField] private JackpotSlotMachineResultType m_result_type = JackpotSlotMachineResultType.Invalid;
	[SerializeField] private JackpotSlotMachineIconType[] m_icons = null;

	#endregion
}
