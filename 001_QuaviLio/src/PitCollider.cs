/*
 * Moves the pit collider along x once at init, according to platform, device performance level
 * and, on iPad, player level and unlocked bonuses. Other platforms keep the placed position. init
 * must follow Awake, which caches the transform.
 */
using UnityEngine;

public class PitCollider : MonoBehaviour 
{
	const float REDUCED_PRIZE_LOSS_PIT_COLLIDER_POSITION_X = -0.101048f;
	const float NORMAL_PIT_COLLIDER_BASE_POSITION_X = 0.08f;
	const float NORMAL_PIT_COLLIDER_POSITION_X_MULTIPLIER = 0.012f;
	const float NORMAL_PIT_COLLIDER_MAX_POSITION_X = 0.1f;

	const int REDUCED_PRIZE_LOSS_PIT_COLLIDER_MAX_PLAYER_LEVEL = 6;

	Transform m_cached_transform;
	BonusSystem m_bonus_system;
	Progression m_progression;

	void Awake()
	{
		m_cached_transform = gameObject.transform;
	}

	public void init(BonusSystem bonus_system, Progression progression)
	{
		m_bonus_system = bonus_system;
		m_progression = progression;

		if (Platforms.platform == Platform.iphone)
		{
			setup_pit_collider_position_iphone();
		}
		else if (Platforms.platform == Platform.ipad)
		{
			setup_pit_collider_position_ipad();
		}
	}

	void setup_pit_collider_position_iphone()
	{
		const float PIT_COLLIDER_ADJUST_LOW_GENERAL_BONUSES = -0.075f;
		const float PIT_COLLIDER_ADJUST_MID_GENERAL_BONUSES = -0.045f;
		const float PIT_COLLIDER_ADJUST_HIGH_GENERAL_BONUSES = -0.025f;
		
		// Performance levels other than 1, 2 or 3 leave the position unchanged.
		if (Utility.get_performance_level() == 1)
		{
			TransformUtil.translate_x(m_cached_transform, PIT_COLLIDER_ADJUST_LOW_GENERAL_BONUSES);
		}
		else if (Utility.get_performance_level() == 2)
		{
			TransformUtil.translate_x(m_cached_transform, PIT_COLLIDER_ADJUST_MID_GENERAL_BONUSES);
		}
		else if (Utility.get_performance_level() == 3)
		{
			TransformUtil.translate_x(m_cached_transform, PIT_COLLIDER_ADJUST_HIGH_GENERAL_BONUSES);
		}
	}

	void setup_pit_collider_position_ipad()
	{		
		TransformUtil.translate_x(m_cached_transform, REDUCED_PRIZE_LOSS_PIT_COLLIDER_POSITION_X);

		// Above level 6, a second translate_x call follows the first, using 0.08 minus 0.012 per
		// unlocked bonus. At performance level 3 one extra bonus is counted, and the result is
		// clamped to 0 to 0.1. Example: 3 bonuses at level 3 count as 4 and give 0.032, while 7
		// bonuses give -0.004, clamped to 0.
		if (m_progression.CurrentLevel > REDUCED_PRIZE_LOSS_PIT_COLLIDER_MAX_PLAYER_LEVEL)
		{
			float new_x_position = NORMAL_PIT_COLLIDER_BASE_POSITION_X;
			float counted_bonuses = m_bonus_system.NumBonusesUnlocked;
			if (Utility.get_performance_level() == 3)
			{
				++counted_bonuses;
			}
			new_x_position -= NORMAL_PIT_COLLIDER_POSITION_X_MULTIPLIER * counted_bonuses;

			new_x_position = Mathf.Clamp(new_x_position, 0.0f, NORMAL_PIT_COLLIDER_MAX_POSITION_X);

			TransformUtil.translate_x(m_cached_transform, new_x_position);
		}
	}
}
