/*
 * Picks a physic material from the coin count. set_total_coins maps the count to a level and
 * passes that level's material to set_physic_material, which subclasses override to apply it.
 */
using System.Diagnostics;

using UnityEngine;

public class Friction : MonoBehaviour
{
	/// <summary>
	/// These are exclusive upper coin limits per level: 78 coins gives level 2, and 1000 or more
	/// changes nothing.
	/// </summary>
	protected static readonly int[] FRICTION_LEVEL_PER_TOTAL_COINS = { 60, 75, 80, 85, 1000 };
 
	[SerializeField]
    protected PhysicMaterial[] m_gameplay_balance_physic_materials;

	/// <summary>
	/// Starts at -1 so the first call always applies a material; a repeat of the same level returns
	/// early.
	/// </summary>
	protected int m_friction_level = -1;

	[Conditional("UNITY_EDITOR")]
	protected virtual void validity_checks()
	{
		if (m_gameplay_balance_physic_materials.Length != FRICTION_LEVEL_PER_TOTAL_COINS.Length)
		{
			UnityEngine.Debug.LogError("Friction: m_gameplay_balance_physic_materials.Length != FRICTION_LEVEL_PER_TOTAL_COINS.Length!", this);
		}
		
		for (int i = 0; i < m_gameplay_balance_physic_materials.Length; ++i)
		{
			if (m_gameplay_balance_physic_materials[i] == null)
			{
				UnityEngine.Debug.LogError(string.Format("m_gameplay_balance_physic_materials[{0}] is null!", i), this);
			}
		}
	}

	public void set_total_coins(int total_coins)
	{
		PhysicMaterial new_physic_material = null;

		for (int i = 0; i < FRICTION_LEVEL_PER_TOTAL_COINS.Length; ++i)
		{
			if (total_coins < FRICTION_LEVEL_PER_TOTAL_COINS[i])
			{
				if (m_friction_level == i) { return; }
				m_friction_level = i;

				new_physic_material = m_gameplay_balance_physic_materials[i];

				break;
			}
		}
		
		if (new_physic_material != null)
		{
			set_physic_material(new_physic_material);
		}
	}

	protected virtual void set_physic_material(PhysicMaterial physic_material) {}
}
