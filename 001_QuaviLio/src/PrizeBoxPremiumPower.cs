/*
 * Premium power that, once bought, opens a prize box, spawns random prizes with a particle effect
 * attached to each, and then closes the box. The box runs as two coroutines: the open animation
 * hands off to spawn_items_coroutine, and the finish_spawning override starts the close animation.
 * m_in_progress spans the whole sequence and blocks another activation until the box has closed.
 * Static init must supply the collections manager before any item spawns.
 */
using System.Collections;
using UnityEngine;

public class PrizeBoxPremiumPower : BonusItemSpawner
{
	[SerializeField] private ParticleSystem m_prize_particle_system_prefab = null;
	[SerializeField] private Animation m_prize_box_animation = null;
	[SerializeField] private string m_open_animation_name = "Intro";
	[SerializeField] private string m_close_animation_name = "Exit";

	/// <summary>
	/// True from the moment the open coroutine starts until the close animation finishes.
	/// </summary>
	private bool m_in_progress = false;

	private static CollectionsManager s_collections_manager = null;


	#region Unity Methods
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_prize_box_animation == null)
		{
			Debug.LogError("m_prize_box_animation not hooked up!", this);
		}
		if (m_prize_particle_system_prefab == null)
		{
			Debug.LogError("m_prize_particle_system_prefab not hooked up!", this);
		}
		if (string.IsNullOrEmpty(m_open_animation_name))
		{
			Debug.LogError("m_open_animation_name is null or empty!", this);
		}
		if (string.IsNullOrEmpty(m_close_animation_name))
		{
			Debug.LogError("m_close_animation_name is null or empty!", this);
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}
	#endregion //Unity Methods

	#region Public/Private Functions
	public static void init(CollectionsManager collections_manager)
	{
		s_collections_manager = collections_manager;
	}

	/// <summary>
	/// Subscribes to the video reward events. OnDestroy removes the same handlers, and removing a
	/// handler that was never added has no effect.
	/// </summary>
	public override void init()
	{
		base.init();
		IncentiveRewardPrizeBox.on_video_complete_event += on_video_complete_listener;
		IncentiveRewardPrizeBox.on_video_failed_event += on_video_failed_listener;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		IncentiveRewardPrizeBox.on_video_complete_event -= on_video_complete_listener;
		IncentiveRewardPrizeBox.on_video_failed_event -= on_video_failed_listener;
	}

	public override bool can_activate()
	{
		// Affordability alone is not enough, because a box still opening, spawning or closing
		// refuses activation.
		return base.can_activate() && !m_in_progress;
	}

	public override void apply_effects()
	{
		State.s_sound_script.play_sfx(Sound.SoundFX.PrizeBox);

		// The coroutine's first step runs right away, so m_in_progress is already true when this
		// method returns.
		StartCoroutine(open_box_coroutine());
	}

	private IEnumerator open_box_coroutine()
	{
		m_in_progress = true;

		m_prize_box_animation.Play(m_open_animation_name);
		// Polls once per frame until the animation stops, then starts spawning.
		while (m_prize_box_animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		StartCoroutine(spawn_items_coroutine());
	}

	private IEnumerator close_box_coroutine()
	{
		m_prize_box_animation.Play(m_close_animation_name);
		while(m_prize_box_animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		// Only here can the box be activated again.
		m_in_progress = false;
	}

	protected override GameObject spawn_item()
	{
		// Returns the manager's result, which may be null, in which case no particle effect is
		// created.
		GameObject spawned_item = s_collections_manager.spawn_random_prize_from_box();
		if (spawned_item != null)
		{
			Transform item_transform = spawned_item.transform;
			// The effect is created at the item's position and rotation, then parented to the item
			// so it follows it.
			ParticleSystem prize_particle_system = ((ParticleSystem)Object.Instantiate(m_prize_particle_system_prefab, item_transform.position, item_transform.rotation));
			if (prize_particle_system != null)
			{
				prize_particle_system.transform.parent = item_transform;
			}
		}
		return spawned_item;
	}

	protected override void finish_spawning()
	{
		StartCoroutine(close_box_coroutine());
	}
	#endregion //Public/Private Functions
}
