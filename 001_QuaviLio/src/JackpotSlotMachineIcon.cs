using UnityEngine;

/// <summary>
/// For storing sprite and identifier data for each type of icon that
/// can appear in the jackpot slot machine.
/// </summary>
public class JackpotSlotMachineIcon : MonoBehaviour, IWeightedObject
{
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
	/// Gets the icon type.
	/// </summary>
	/// <value>The type.</value>
	public JackpotSlotMachineIconType IconType
	{
		get 
		{ 
			return m_icon_type; 
		}
	}

	/// <summary>
	/// Static WeightType is shared by every icon, so switching it changes the Weight of all icons
	/// at once.
	/// </summary>
	public Sprite Sprite
	{
		get
		{
			return m_sprite;
		}
	}

	/// <summary>
	/// The weight to use when doing weighted random selections in the free spins sequence.
	/// </summary>
	/// <value>The weight.</value>
	public float Weight
	{
		get
		{
			// Excluded icons weigh zero only while the static WeightType is FreeSpinsSequence, so
			// they cannot be picked there but keep their normal weight in every other mode.
			if(WeightType == JackpotSlotMachineWeightType.FreeSpinsSequence && m_excluded_from_free_spins_sequence)
			{
				return 0f;
			}

			return m_weight;
		}
	}

	#endregion

	#region Serialized private member variables

	[SerializeField] private JackpotSlotMachineIconType m_icon_type;
	[SerializeField] private Sprite m_sprite;
	[SerializeField] private bool m_excluded_from_free_spins_sequence = false;
	[SerializeField] private float m_weight = 1.0f;

	#endregion
}
