/*
 * Records the positions and rotations of chosen coin objects, then on activation creates one
 * "Basic" coin at each recorded pose and registers it with ItemStorage. The new coins are locked
 * so they can only move vertically and turn about Y. After m_coin_wave_constraint_duration seconds
 * the constraints are lifted. set_coin_wave_selection must run before activate unless data was
 * serialized.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * Recreates basic coins at recorded positions and briefly constrains them, letting them move
 * only vertically, for a coin wave event.
 */
public sealed class CoinEffectWave : MonoBehaviourSingleton<CoinEffectWave>
{
	[SerializeField] List<CoinWaveObjectData> m_coin_wave_object_data;
	[SerializeField] float m_coin_wave_constraint_duration = 1.35f;

	/**
	 * Set data for CoinWaveObjectData.
	 */
	public void set_coin_wave_selection(GameObject[] coin_wave_objects)
	{
		// Null or empty input leaves the previous selection in place.
		if (coin_wave_objects == null || coin_wave_objects.Length == 0)
		{
			return;
		}

		// A new selection replaces the old list rather than extending it; objects that are null or
		// have no Coin component are skipped, so the list can be shorter than the input.
		m_coin_wave_object_data = new List<CoinWaveObjectData>();
		for (int i = 0; i < coin_wave_objects.Length; i++)
		{
			if (coin_wave_objects[i] == null)
			{
				continue;
			}

			Coin coin_script = coin_wave_objects[i].GetComponent<Coin>();
			if (coin_script == null)
			{
				continue;
			}

			m_coin_wave_object_data.Add(new CoinWaveObjectData(
				coin_script.transform.position,
				coin_script.transform.rotation
				)
			);
		}
	}


	/**
	 * Create basic coins at the stored positions, constrained for a while.
	 */
	public void activate()
	{
		StartCoroutine(activate_coroutine());
	}

	public IEnumerator activate_coroutine()
	{
		Machine machine = MachineProxy.CurrentMachine;
		if(machine == null)
		{
			yield break;
		}

		for (int i=0; i < m_coin_wave_object_data.Count; i++)
		{
			CoinWaveObjectData data = m_coin_wave_object_data[i];

			ItemCollectable item_script = machine.create_item("Basic", null);
			item_script.transform.position = data.Position;
			item_script.transform.rotation = data.Rotation;
			// Freezes X and Z position and X and Z rotation, leaving movement along Y and spin
			// about Y.
			const RigidbodyConstraints CONSTRAIN_ALL_BUT_Y = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			item_script.GetComponent<Rigidbody>().constraints = CONSTRAIN_ALL_BUT_Y;
			MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(item_script);
		}

		yield return new WaitForSeconds(m_coin_wave_constraint_duration);

		// Every collectable on the field has its constraints reset to None, not only the wave
		// coins, so any other constraints they carried are cleared too.
		List<ItemCollectable> collectables = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField;
		for(int i=0; i<collectables.Count; i++)
		{
			collectables[i].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
		}
	}

	/**
	 * Store data for recreating coins in new Coin Wave event type
	 */
	[System.Serializable]
	private class CoinWaveObjectData
	{
		/// <summary>
		/// Public fields on a Serializable class let Unity save the list set in the inspector.
		/// </summary>
		public Vector3 Position;
		public Quaternion Rotation;

		/**
		 * Store initial values.
		 */
		public CoinWaveObjectData(Vector3 position, Quaternion rotation)
		{
			this.Position = position;
			this.Rotation = rotation;
		}
	}
}
