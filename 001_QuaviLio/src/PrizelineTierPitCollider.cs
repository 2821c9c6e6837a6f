using UnityEngine;

public class PrizelineTierPitCollider : MonoBehaviour
{
	// Cached component references
	private Transform m_cached_transform;
	private CollectionsManager m_collections_manager;
	private Sigmoid m_position_sigmoid;

	/// <summary>
	/// Must be called before any prize bonus event fires; until then the collider and sigmoid
	/// fields are null.
	/// </summary>
	public void init(CollectionsManager collections_manager, Sigmoid sigmoid)
	{
		m_cached_transform = this.gameObject.transform;
		m_collections_manager = collections_manager;
		m_position_sigmoid = sigmoid;

		// Register to receive events
		Collection.on_prize_bonus_level_changed_event += on_prize_bonus_level_changed_listener;

		// Set initial position on spawner
		update_position();
	}

	// Whenever the Prize Bonus level changes, we want to update the collider to be positioned at the appropriate spot
	private void on_prize_bonus_level_changed_listener(string prize_line_identifier, int bonus_level_before, int bonus_level_now)
	{
		update_position();
	}

	private void update_position()
	{
		// X position is given by the sigmoid
		float x_pos = m_position_sigmoid.value(m_collections_manager.TotalTiersCompleted);
		TransformUtil.set_x_pos(m_cached_transform, x_pos);
	}
}
