using System.Collections;
using UnityEngine;

/// <summary>
/// The earthquake a giant coin makes when it lands: after a short lead the machine shakes hard,
/// and the giant-coin bonus coins follow.
/// </summary>
public class EarthquakeSystem : MonoBehaviourSingleton<EarthquakeSystem>
{
	[SerializeField] private float m_delay_before_quake = 0.25f;
	[SerializeField] private ShakeSystem.ShakeLevel m_quake_level = ShakeSystem.ShakeLevel.Large;

	private bool m_is_initialized = false;

	private void Awake()
	{
		MonoBehaviourSingleton<EarthquakeSystem>.Instance = this;
	}

	/// <summary>
	/// Enables the effect (it runs only after init).
	/// </summary>
	public void init()
	{
		m_is_initialized = true;
	}

	/// <summary>
	/// Starts one earthquake; several may overlap.
	/// </summary>
	public void do_earthquake_effect()
	{
		if (!m_is_initialized)
		{
			return;
		}

		StartCoroutine(earthquake_coroutine());
	}

	private IEnumerator earthquake_coroutine()
	{
		yield return new WaitForSeconds(m_delay_before_quake);

		ShakeSystem shake_system = MonoBehaviourSingleton<ShakeSystem>.Instance;
		if (shake_system != null)
		{
			shake_system.apply_shake(m_quake_level);
		}

		MonoBehaviourSingleton<CoinEffectGiant>.Instance.spawn_coins_after_earthquake();
	}
}
