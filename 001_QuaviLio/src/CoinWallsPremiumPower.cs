/*
 * Premium power that, when applied, raises the walls of a statically registered machine and plays
 * the teal coin special message. Purchase and affordability come from PremiumPower.
 */
using UnityEngine;
using EZData;

public class CoinWallsPremiumPower : PremiumPower
{
	[SerializeField] private ItemHandler m_item_handler = null;

	private static Machine s_machine = null;


	#region Unity Methods
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_item_handler == null)
		{
			Debug.LogError("m_item_handler not hooked up!", this);
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}
	#endregion //Unity Methods

	#region Public/Private Functions
	/// <summary>
	/// Shared by every instance. It must be set before a purchase, or apply_effects skips raising
	/// the walls.
	/// </summary>
	public static void init(Machine machine)
	{
		s_machine = machine;
	}

	/// <summary>
	/// The special message plays even when no machine is registered.
	/// </summary>
	public override void apply_effects()
	{
		if (s_machine != null)
		{
			s_machine.raise_walls();
		}
		m_item_handler.play_special_message(Coin.Type.Teal);
	}
	#endregion //Public/Private Functions
}
