using UnityEngine;

/// <summary>
/// Pool of the dice that the Jackpot machine's shake throws; spawn_die hands out an active die.
/// </summary>
public class DiceManager : MonoBehaviourSingleton<DiceManager>
{
	[SerializeField] private GameObject m_die_prefab;
	[SerializeField] private int m_initial_pool_size = 2;

	private GameObjectPool m_dice_pool;

	private void Awake()
	{
		MonoBehaviourSingleton<DiceManager>.Instance = this;
	}

	/// <summary>
	/// Builds the pool; a second call keeps the pool already built.
	/// </summary>
	public void init()
	{
		if (m_dice_pool != null)
		{
			return;
		}

		m_dice_pool = new GameObjectPool();
		m_dice_pool.initialize(m_initial_pool_size, m_die_prefab);
	}

	/// <summary>
	/// An active die from the pool (a new one when all are in use); the caller places and throws it.
	/// </summary>
	public Transform spawn_die()
	{
		init();
		return m_dice_pool.request_active_object().transform;
	}
}
