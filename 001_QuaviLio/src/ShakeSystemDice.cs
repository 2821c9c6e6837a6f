using UnityEngine;
using System.Collections;


/// <summary>
///  Defines the case when ShakeSystem is dice.
///  This triggered a dice prefab to be fired from empty spot in the machine.
/// </summary>
public class ShakeSystemDice : ShakeSystem
{
	// Prefabs which will be spawned
	[SerializeField] private ParticleSystem m_prize_particle_system_prefab;

	// Spawn locations
	private Transform m_left_die_spawn_location; // cache the game object transform
	private Transform m_right_die_spawn_location; // cache the game object transform

	// Spawn parameters
	[SerializeField] private Vector3 m_spawn_force_die = new Vector3(20f, 30f, -20f);
	[SerializeField] private Vector3 m_additional_spawn_force_random = MathHelper.VECTOR3_ZERO;
	[SerializeField] private float m_force_multiplier_shake_level_1 = 7.0f;
	[SerializeField] private float m_force_multiplier_shake_level_2 = 12.0f;
	[SerializeField] private float m_force_multiplier_shake_level_3 = 18.0f;

	// Rotation parameters
	[SerializeField] private Vector3 m_rotation_force_random = new Vector3(5f, 5f, 5f); // random amoumt of rotation added during spawn

	// Named transform locations
	[SerializeField] private string m_left_die_named_transform_name = "MachineJackpotDice01";
	[SerializeField] private string m_right_die_named_transform_name = "MachineJackpotDice02";

	/// <summary>
	/// Starts at 1 so launching before any shake uses the level-1 force.
	/// </summary>
	private int m_previous_shake_level = 1;

	// Internal functions
	public override void init()
	{
		base.init();
		// The UI launch button reaches this class through the registered callback name, so that
		// name must stay matched to the button.
		DefaultCallbackRegistry.Instance.register_callback("ShakeSystem.OnLaunchDice", on_launch_dice_receiver);
	}

	/// <summary>
	/// Callback from ground coin spawn button UI.
	/// </summary>
	/// <param name="button">The object that was clicked.</param> // left for future use
	private void on_launch_dice_receiver(int index, GameObject button)
	{
		launch_dice();
	}

	/// <summary>
	/// ShakeSystem.cs : Defines the case when ShakeSystem is dice.
	/// </summary>
	protected override bool try_consume_shake_meter(ShakePointsTransactionType shake_type)
	{
		// Captured before the base call because consuming the meter can change the level; the
		// launch force follows the charged level.
		int cached_shake_level = (int)this.CurrentShakeLevel;
		if (!base.try_consume_shake_meter(shake_type))
		{
			return false;
		}

		StartCoroutine(launch_dice_coroutine(cached_shake_level));

		return true;
	}

	/// <summary>
	/// Coroutine that triggers a launch of the dice.
	/// </summary>
	private IEnumerator launch_dice_coroutine(int shake_level)
	{
		// A zero level neither records a level nor plays the launch animation.
		if (shake_level <= 0)
		{
			yield break;
		}

		if (m_left_die_spawn_location == null)
		{
			// Spawn points are looked up by name once on the current machine and then reused.
			m_left_die_spawn_location = MachineProxy.CurrentMachine.get_named_transform(m_left_die_named_transform_name);
		}

		if (m_right_die_spawn_location == null)
		{
			m_right_die_spawn_location = MachineProxy.CurrentMachine.get_named_transform(m_right_die_named_transform_name);
		}

		// Stored here because the dice are thrown later from launch_dice, which is reached through
		// the launch callback after the animation starts.
		m_previous_shake_level = shake_level;
		JackpotMachineAnimation.Instance.play_dice_launch_animation();

		// Let the particles play
		ParticleSystem particle_effect = MachineProxy.CurrentMachine.GetComponent<ParticleSystem>(); // machine particle system, to create the effect of Dust emitting from Claw launch
		if (particle_effect != null)
		{
			particle_effect.Play(); // Play the particle system
		}
	}

	/// <summary>
	/// Throws two dice from the left and right spawn points, using the force chosen by the last
	/// recorded shake level.
	/// </summary>
	public void launch_dice()
	{
		// Choose correction factor based on power(shake_level) of launch
		float correction_factor = m_force_multiplier_shake_level_1;

		// Any level other than 2 or 3 uses the level-1 multiplier; with defaults, level 2
		// multiplies the base force by 12 and level 3 by 18.
		if (m_previous_shake_level == 2)
		{
			correction_factor = m_force_multiplier_shake_level_2;
		}
		else if (m_previous_shake_level == 3)
		{
			correction_factor = m_force_multiplier_shake_level_3;
		}

		// Get an unnassigned dice ,based on index from dice manager
		Transform spawned_die = DiceManager.Instance.spawn_die();

		// create and place the particles at the same position as the coins
		ParticleSystem left_die_particles = Instantiate(m_prize_particle_system_prefab, spawned_die.position, spawned_die.rotation) as ParticleSystem;
		if (left_die_particles != null)
		{
			// Parenting the effect to the die makes it follow the die's flight.
			left_die_particles.transform.parent = spawned_die;
		}

		// Ensure subsequent dice have some randomness
		Vector3 spawn_force = m_spawn_force_die;
		// Each axis gets an independent offset in [-r, r], so the two dice do not follow the same
		// path.
		spawn_force.x += Random.Range(-m_additional_spawn_force_random.x, m_additional_spawn_force_random.x);
		spawn_force.y += Random.Range(-m_additional_spawn_force_random.y, m_additional_spawn_force_random.y);
		spawn_force.z += Random.Range(-m_additional_spawn_force_random.z, m_additional_spawn_force_random.z);

		// Apply Forces And Impulse to simulate a die toss
		spawned_die.position = m_left_die_spawn_location.position;
		spawned_die.rotation = m_left_die_spawn_location.rotation;
		spawned_die.GetComponent<Rigidbody>().AddForce(spawn_force * correction_factor);

		Vector3 rotation_force = MathHelper.VECTOR3_ZERO;
		rotation_force.x += Random.Range(-m_rotation_force_random.x, m_rotation_force_random.x);
		rotation_force.y += Random.Range(-m_rotation_force_random.y, m_rotation_force_random.y);
		rotation_force.z += Random.Range(-m_rotation_force_random.z, m_rotation_force_random.z);

		spawned_die.GetComponent<Rigidbody>().AddTorque(rotation_force);

		Transform spawned_die_right = DiceManager.Instance.spawn_die();

		// create and place the particles at the same position as the coins
		ParticleSystem right_die_particles = Instantiate(m_prize_particle_system_prefab, spawned_die_right.position, spawned_die_right.rotation) as ParticleSystem;
		if (right_die_particles != null)
		{
			right_die_particles.transform.parent = spawned_die_right;
		}

		// Apply opposting forces for die on right side by converting x coordinate sign to opposite
		// this ensures subsequent dice have some randomness
		spawn_force = m_spawn_force_die;
		// The x sign is flipped so the right die flies mirrored to the left one: default x goes
		// from 20 to -20.
		spawn_force.x *= -1;
		spawn_force.x += Random.Range(-m_additional_spawn_force_random.x, m_additional_spawn_force_random.x);
		spawn_force.y += Random.Range(-m_additional_spawn_force_random.y, m_additional_spawn_force_random.y);
		spawn_force.z += Random.Range(-m_additional_spawn_force_random.z, m_additional_spawn_force_random.z);

		// Apply Forces And Impulse to simulate a die toss on right
		spawned_die_right.position = m_right_die_spawn_location.position;
		spawned_die_right.rotation = m_right_die_spawn_location.rotation;
		spawned_die_right.GetComponent<Rigidbody>().AddForce(spawn_force * correction_factor);

		// Rotate same balls differently
		rotation_force = MathHelper.VECTOR2_ZERO;
		rotation_force.x += Random.Range(-m_rotation_force_random.x, m_rotation_force_random.x);
		rotation_force.y += Random.Range(-m_rotation_force_random.y, m_rotation_force_random.y);
		rotation_force.z += Random.Range(-m_rotation_force_random.z, m_rotation_force_random.z);

		spawned_die_right.GetComponent<Rigidbody>().AddTorque(rotation_force);
	}
}
