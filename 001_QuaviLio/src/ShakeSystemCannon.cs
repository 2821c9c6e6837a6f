using UnityEngine;
using System.Collections;

/// <summary>
/// Defines the case when ShakeSystem is cannon.
/// This triggered a cannonball to be fired from the ShakeCannon Location.
/// </summary>
public class ShakeSystemCannon : ShakeSystem
{
	#region Private Construct
	// Cannon transforms & object names
	private const string CANNON_OBJECT_POSITION_NAME = "CannonObject";
	private const string FIRE_POSITION_NAME = "CannonFirePosition";
	private const string FIRE_PARTICLES_NAME = "CannonFireParticles";

	// Prefabs which will be spawned
	[SerializeField] private ParticleSystem m_prize_particle_system_prefab;

	// Default components of the spawned cannon
	private Animation m_cannon_animator = null;
	private ParticleSystem m_cannon_particle_system = null;
	#endregion

	#region Private Serializable Fields
	// Spawn Params
	[SerializeField] private int m_num_coins_per_shake_level = 1; // 1 Coin per shake level launched, for a total of 3 coins maximum
	[SerializeField] private float m_spawn_force_multiplier = 1f; // Make sure to leave this to 1 to apply the same force across the board
	[SerializeField] private Vector3 m_spawn_force = new Vector3(-2.5f, 10f, -3f); // spawn force direction for cannonballs
	[SerializeField] private Vector3 m_additional_spawn_force_random = MathHelper.VECTOR3_ZERO; // To prevent balls from overlapping
	[SerializeField] private float m_spawn_interval = 0.08f; // Time between that each coin cannonball is fired

	// Scale params
	[SerializeField] private float m_initial_scale_factor = 0.4f;
	[SerializeField] private float m_scale_duration = 0.5f; // This parameter ensures a good visual flow for scale progress
	#endregion

	protected override void validity_checks()
	{
		if (m_num_coins_per_shake_level <= 0)
		{
		}

		if (m_scale_duration <= 0)
		{
		}

		if (m_prize_particle_system_prefab == null)
		{
		}
	}

	/// <summary>
	/// ShakeSystem.cs : Defines the case when ShakeSystem is cannon.
	/// </summary>
	protected override bool try_consume_shake_meter(ShakePointsTransactionType shake_type)
	{
		// The level is read before the base call because consuming the meter can lower it; the
		// cannon fires by the level the player had charged.
		int cached_shake_level = (int)this.CurrentShakeLevel;
		if (!base.try_consume_shake_meter(shake_type))
		{
			return false;
		}

		// Firing runs as a coroutine so the shots can be spaced by m_spawn_interval instead of all
		// appearing in one frame.
		StartCoroutine(fire_cannon_coroutine(cached_shake_level));
		return true;
	}

	/// <summary>
	/// Coroutine for spawning number of items based on current level of shake meter.
	/// </summary>
	private IEnumerator fire_cannon_coroutine(int shake_level)
	{
		// A level of zero or a non-positive coins-per-level setting fires nothing, not even the
		// cannon animation.
		if (m_num_coins_per_shake_level <= 0 || shake_level <= 0)
		{
			yield break;
		}

		// The cannon components are looked up once on the current machine and kept for later
		// shots.
		if (m_cannon_animator == null)
		{
			m_cannon_animator = MachineProxy.CurrentMachine.get_named_transform(CANNON_OBJECT_POSITION_NAME).GetComponent<Animation>();
		}

		if (m_cannon_particle_system == null)
		{
			m_cannon_particle_system = MachineProxy.CurrentMachine.get_named_transform(FIRE_PARTICLES_NAME).GetComponent<ParticleSystem>();
		}

		m_cannon_animator.Play();
		m_cannon_particle_system.Play();

		// Spawn Parameters
		float force_multiplier = 1f;
		// Every ball starts at the same point, so only the random force spread keeps them from
		// landing on each other.
		Vector3 spawn_point_position = MachineProxy.CurrentMachine.get_named_transform(FIRE_POSITION_NAME).position;

		// Fire the cannon (or slightly more powerfully)
		// Simulate realistic spawn of each cannon blast
		for (int i = 0; i < shake_level * m_num_coins_per_shake_level; i++)
		{
			// spawn the coin prefabs
			Transform spawned_item = spawn_item();
			// One failed spawn ends the whole volley; the balls already fired stay in play.
			if (spawned_item == null || spawned_item.GetComponent<Rigidbody>() == null)
			{
				yield break;
			}

			Vector3 spawn_force = m_spawn_force;
			// Each axis gets an independent offset in [-r, r]; with the default zero vector every
			// ball gets exactly m_spawn_force.
			spawn_force.x += Random.Range(-m_additional_spawn_force_random.x, m_additional_spawn_force_random.x);
			spawn_force.y += Random.Range(-m_additional_spawn_force_random.y, m_additional_spawn_force_random.y);
			spawn_force.z += Random.Range(-m_additional_spawn_force_random.z, m_additional_spawn_force_random.z);

			spawned_item.position = spawn_point_position;
			spawned_item.GetComponent<Rigidbody>().AddForce(spawn_force * force_multiplier);
			StartCoroutine(scale_item_coroutine(spawned_item));

			// The multiplier compounds per ball: with 1.5, shots get 1, 1.5, 2.25 times the force.
			// At 1 every shot matches.
			force_multiplier *= m_spawn_force_multiplier;
			yield return new WaitForSeconds(m_spawn_interval);
		}
	}

	/// <summary>
	/// Spawns a single coin and slightly larger and enhanced prize particle system from provided locations.
	/// </summary>
	private Transform spawn_item()
	{
		// Get the coin prefab from the machine manager
		GameObject coin_prefab = MachineProxy.CurrentMachine.get_default_coin_prefab();

		// Coins are not initialized here because we are going to have DozerRigidBody to appropriately assign prizes while physics simulation happens.
		Coin coin = Coin.spawn(coin_prefab, MathHelper.VECTOR3_ZERO, MathHelper.QUATERNION_IDENTITY, Coin.CoinSpawnType.ShakeCannon, false, false, -1);

		// Returning null here makes the caller stop the volley.
		if (coin == null)
		{
			return null;
		}

		Transform spawned_coin_transform = coin.transform;

		// create and place the particles at the same position as the coins
		ParticleSystem particle_effect = Instantiate(m_prize_particle_system_prefab, spawned_coin_transform.position, spawned_coin_transform.rotation) as ParticleSystem;
		if (particle_effect != null)
		{
			// Parenting the effect to the coin makes it travel with the cannonball.
			particle_effect.transform.parent = spawned_coin_transform;
		}

		return coin.transform;
	}

	/// <summary>
	/// Coroutine that performs a scale animation on provided item.
	/// </summary>
	private IEnumerator scale_item_coroutine(Transform item)
	{
		if (item == null)
		{
			yield break;
		}

		if (m_scale_duration <= 0f)
		{
			yield break;
		}

		float t = 0f;
		// Example: a unit-scale coin with factor 0.4 starts at 0.4 and grows to 1 over
		// m_scale_duration seconds.
		Vector3 initial_scale = item.localScale * m_initial_scale_factor;
		Vector3 final_scale = item.localScale;
		float inverse_scale_duration = 1f / m_scale_duration;
		Vector3 delta_scale = final_scale - initial_scale;

		// The last frame's fraction can be below 1, so the scale is set to final_scale after the
		// loop.
		while (t < m_scale_duration)
		{
			// The coin can be destroyed mid-animation, so it is checked every frame before its
			// scale is touched.
			if (item == null)
			{
				yield break;
			}

			item.localScale = initial_scale + (delta_scale * (t * inverse_scale_duration));
			t += Time.deltaTime;

			yield return new WaitForEndOfFrame();
		}

		// Snaps to full size so frame-time rounding never leaves the coin slightly small.
		item.localScale = final_scale;
	}
}
