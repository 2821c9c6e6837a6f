/*
 * Hands out particle-system instances per prefab from static pools that every caller shares.
 * get_fx reuses a finished non-singular instance whose name equals the prefab name, or
 * instantiates a new one. With is_singular it keeps one reference-counted instance per prefab
 * name, and pool_singular_fx drops one reference, returning the instance only when the last one
 * goes. Lookups go by name, so prefabs with equal names share entries.
 */
using System.Collections.Generic;
using UnityEngine;

///A pool manager for effects.

public class FXPoolManager : MonoBehaviourSingleton<FXPoolManager>
{
	// =========================================================================================
	// Member Classes...
	// =========================================================================================
	private class SingularParticleSystem
	{
		public ParticleSystem ParticleSystem { get; set; }
		public int RefCount { get; set; }
	}

	/// <summary>
	/// Non-singular instances stay here for good; one becomes reusable once it is no longer alive,
	/// and is removed only after it has been destroyed.
	/// </summary>
	static private List<ParticleSystem> s_fx_pool = new List<ParticleSystem>();
	static private Dictionary<string, SingularParticleSystem> s_singular_fx_pool = new Dictionary<string, SingularParticleSystem>();

	// =========================================================================================
	// Private Functions...
	// =========================================================================================
	private static ParticleSystem instantiate_fx(GameObject fx_prefab)
	{
		GameObject obj = GameObject.Instantiate(fx_prefab) as GameObject;
		ParticleSystem ps = obj.GetComponentInChildren<ParticleSystem>();
		// Names the instance after the prefab so the name comparisons in get_fx match it.
		ps.name = fx_prefab.name;
		obj.SetActive(true);
		return ps;
	}

	// =========================================================================================
	// Public Functions...
	// =========================================================================================
	public static ParticleSystem get_fx(GameObject fx_prefab, bool is_singular = false)
	{
		if (is_singular)
		{
			SingularParticleSystem singular_ps = null;
			if (s_singular_fx_pool.TryGetValue(fx_prefab.name, out singular_ps) && singular_ps.ParticleSystem != null)
			{
				singular_ps.RefCount++;
			}
			else
			{
				singular_ps = new SingularParticleSystem()
				{
					ParticleSystem = instantiate_fx(fx_prefab),
					RefCount = 1
				};
				s_singular_fx_pool[fx_prefab.name] = singular_ps;
			}
			return singular_ps.ParticleSystem;
		}
		else
		{
			// Walks backwards so RemoveAt does not skip the following entry.
			for (int i = s_fx_pool.Count - 1; i >= 0; i--)
			{
				ParticleSystem ps = s_fx_pool[i];
				if (ps == null)
				{
					s_fx_pool.RemoveAt(i);
				}
				else if (ps.name == fx_prefab.name && !ps.IsAlive(true))
				{
					return ps;
				}
			}
			ParticleSystem fx = instantiate_fx(fx_prefab);
			s_fx_pool.Add(fx);
			return fx;
		}
	}

	public static ParticleSystem pool_singular_fx(GameObject fx_prefab)
	{
		SingularParticleSystem ps;
		if (!s_singular_fx_pool.TryGetValue(fx_prefab.name, out ps))
		{
			return null;
		}
		if (ps.RefCount < 1)
		{
			ps.RefCount = 0;
			return null;
		}
		ps.RefCount--;
		if (ps.RefCount > 0)
		{
			return null;
		}
		// For example, two get_fx calls give a count of 2; the first release returns null and the
		// second returns the instance. The entry stays at count 0, so a later get_fx reuses it.
		return ps.ParticleSystem;
	}
}
