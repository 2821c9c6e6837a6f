using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A coin on the pusher: an item of the "Coin" system whose group tells its kind ("Basic", "XP",
/// special coins). Coins are taken from and returned to a pool per prefab; what a coin pays when it
/// reaches the collection pit comes from the activators on its prefab (CoinManager fires them).
/// </summary>
public class Coin : ItemCollectable
{
	/// <summary>
	/// Why a coin was spawned; listeners such as the FTUE script tell scripted coins apart by it.
	/// </summary>
	public enum CoinSpawnType
	{
		Normal,
		FTUE,
		SilverBonus,
		DEBUG,
		BurstEffect,
		ShowerEffect,
		Reward,
		GiftEffect,
		GiantCoinBonus,
		FullMoonTransform,
		DailyQuestReward,
		ShakeCannon,
		Seasonal,
		RewardedChest,
		EffectBox
	}

	/// <summary>
	/// A special coin's colour, as the progression manager names coin kinds ("Teal" are the wall
	/// coins); ItemHandler.play_special_message shows the message of that kind.
	/// </summary>
	public enum Type
	{
		Teal
	}

	/// <summary>
	/// The coin type a gift coin reports, whatever its prefab type is.
	/// </summary>
	const string GIFT_COIN_TYPE = "Gift";
	/// <summary>
	/// Dynamic and static friction used while temporarily_decrease_friction is in force.
	/// </summary>
	const float DECREASED_FRICTION = 0.05f;

	/// <summary>
	/// Raised by spawn for coins spawned as special coins, after the coin is on the field.
	/// </summary>
	public static event System.Action<Coin> on_special_coin_spawned_event;

	/// <summary>
	/// Pooled (inactive) coins per source prefab.
	/// </summary>
	static Dictionary<GameObject, Stack<Coin>> s_coin_pool = new Dictionary<GameObject, Stack<Coin>>();

	static int s_basic_coin_value = 1;

	[SerializeField] string m_coin_type = "Gold";
	[SerializeField] int m_cost_to_drop = 1;

	GameObject m_source_prefab;
	bool m_is_gift;
	PhysicMaterial m_original_physic_material;
	Coroutine m_friction_coroutine;

	/// <summary>
	/// What a basic coin is worth when collected (rewards set to use the basic coin value read it).
	/// </summary>
	public static int BasicCoinValue
	{
		get { return s_basic_coin_value; }
		set { s_basic_coin_value = value; }
	}

	/// <summary>
	/// The kind of coin ("Gold", "Giant", "DozerDollar", ...); "Gift" for a coin spawned as a gift.
	/// </summary>
	public string CoinType { get { return m_is_gift ? GIFT_COIN_TYPE : m_coin_type; } }

	/// <summary>
	/// Number of the player's coins that one drop of this coin costs.
	/// </summary>
	public int CostToDrop { get { return m_cost_to_drop; } }

	/// <summary>
	/// Set once the coin has touched the landing trigger (or was created already in place).
	/// </summary>
	public bool HasLanded { get; set; }

	public CoinSpawnType SpawnType { get; private set; }

	public bool IsCategoryBasicCoin { get { return GroupId == "Basic"; } }

	public bool IsCategoryXpCoin { get { return GroupId == "XP"; } }

	/// <summary>
	/// Takes an inactive coin of the prefab from the pool, or instantiates one, at the position and
	/// rotation; the coin is not yet on the field. Null for a prefab without a Coin.
	/// </summary>
	public static Coin instantiate_coin(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab == null || prefab.GetComponent<Coin>() == null) { return null; }

		Coin coin = null;
		Stack<Coin> pool;
		if (s_coin_pool.TryGetValue(prefab, out pool))
		{
			// Pooled coins destroyed meanwhile (scene change) are skipped.
			while (pool.Count > 0 && coin == null) { coin = pool.Pop(); }
		}

		if (coin != null)
		{
			coin.transform.position = position;
			coin.transform.rotation = rotation;
			coin.gameObject.SetActive(true);
		}
		else
		{
			GameObject coin_object = (GameObject)Object.Instantiate(prefab, position, rotation);
			coin = coin_object.GetComponent<Coin>();
			coin.m_source_prefab = prefab;
		}

		coin.HasLanded = false;
		coin.m_is_gift = false;
		coin.SpawnType = CoinSpawnType.Normal;
		coin.FTUEIndex = -1;
		return coin;
	}

	/// <summary>
	/// Puts a coin on the field: takes it from the pool, registers it with ItemStorage and fires its
	/// spawn activators. With is_special_coin on_special_coin_spawned_event is raised. Returns null
	/// when the prefab holds no coin.
	/// </summary>
	public static Coin spawn(GameObject prefab, Vector3 position, Quaternion rotation, CoinSpawnType spawn_type, bool is_special_coin = false, bool spawn_as_gift = false, int ftue_index = -1)
	{
		Coin coin = instantiate_coin(prefab, position, rotation);
		if (coin == null) { return null; }

		coin.SpawnType = spawn_type;
		coin.m_is_gift = spawn_as_gift;
		coin.FTUEIndex = ftue_index;

		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(coin);
		Activator.activate_all_activators(coin, Activator.TriggerType.OnSpawn);

		if (is_special_coin && on_special_coin_spawned_event != null)
		{
			on_special_coin_spawned_event(coin);
		}
		return coin;
	}

	/// <summary>
	/// Deactivates the coin and keeps it for reuse by instantiate_coin; a coin not made from a
	/// prefab by instantiate_coin is destroyed instead.
	/// </summary>
	public static void send_coin_to_pool(GameObject coin_object)
	{
		if (coin_object == null) { return; }
		Coin coin = coin_object.GetComponent<Coin>();
		if (coin == null || coin.m_source_prefab == null)
		{
			Object.Destroy(coin_object);
			return;
		}

		coin.restore_friction();
		coin_object.SetActive(false);

		Stack<Coin> pool;
		if (!s_coin_pool.TryGetValue(coin.m_source_prefab, out pool))
		{
			pool = new Stack<Coin>();
			s_coin_pool.Add(coin.m_source_prefab, pool);
		}
		if (!pool.Contains(coin)) { pool.Push(coin); }
	}

	/// <summary>
	/// Destroys every pooled coin (used when the machine is unloaded).
	/// </summary>
	public static void clear_coin_pool()
	{
		foreach (Stack<Coin> pool in s_coin_pool.Values)
		{
			foreach (Coin coin in pool)
			{
				if (coin != null) { Object.Destroy(coin.gameObject); }
			}
		}
		s_coin_pool.Clear();
	}

	/// <summary>
	/// A touched coin (debug collect) goes to the collection queue as if it had reached the pit.
	/// </summary>
	public override void respond_to_touch()
	{
		Singleton<ItemHandler>.Instance.on_collection_listener(this);
	}

	/// <summary>
	/// Called for coins rained onto the field: wakes the body so it falls at once; play_sfx plays the
	/// coin's own drop sound (off when many fall together).
	/// </summary>
	public void arrive_from_shower(bool play_sfx = true)
	{
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null) { body.WakeUp(); }
		AudioSource drop_sound = GetComponent<AudioSource>();
		if (play_sfx && drop_sound != null) { drop_sound.Play(); }
	}

	/// <summary>
	/// A giant coin starts its landing animation when it lands (its other effects start at spawn).
	/// </summary>
	public void do_giant_coin_landing_effects()
	{
		Animator landing_animator = GetComponent<Animator>();
		if (landing_animator != null) { landing_animator.enabled = true; }
	}

	/// <summary>
	/// The "Box" form of a coin has a box collider; other forms keep it off.
	/// </summary>
	public void enable_box_collider(bool enable)
	{
		BoxCollider box_collider = GetComponent<BoxCollider>();
		if (box_collider != null) { box_collider.enabled = enable; }
	}

	public void set_collider_physic_material(PhysicMaterial physic_material)
	{
		Collider coin_collider = GetComponent<Collider>();
		if (coin_collider != null) { coin_collider.sharedMaterial = physic_material; }
	}

	/// <summary>
	/// Makes the coin slide more easily for the given seconds (while it bounces after landing),
	/// then restores its material.
	/// </summary>
	public void temporarily_decrease_friction(float seconds)
	{
		Collider coin_collider = GetComponent<Collider>();
		if (coin_collider == null) { return; }

		if (m_friction_coroutine == null)
		{
			m_original_physic_material = coin_collider.sharedMaterial;
		}
		else
		{
			StopCoroutine(m_friction_coroutine);
		}

		PhysicMaterial slippery = new PhysicMaterial("CoinDecreasedFriction");
		slippery.dynamicFriction = DECREASED_FRICTION;
		slippery.staticFriction = DECREASED_FRICTION;
		coin_collider.sharedMaterial = slippery;
		m_friction_coroutine = StartCoroutine(restore_friction_after(seconds));
	}

	IEnumerator restore_friction_after(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		m_friction_coroutine = null;
		set_collider_physic_material(m_original_physic_material);
	}

	/// <summary>
	/// Ends a friction decrease at once (a coin going back to the pool).
	/// </summary>
	void restore_friction()
	{
		if (m_friction_coroutine == null) { return; }
		StopCoroutine(m_friction_coroutine);
		m_friction_coroutine = null;
		set_collider_physic_material(m_original_physic_material);
	}
}
