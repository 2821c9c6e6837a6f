using UnityEngine;

public class FeaturePrerequisiteMaxOnBoard : FeaturePrerequisite
{
	//-------------------------Serialized Attributes-------------------------
	[SerializeField] private int m_max_num_on_board = int.MaxValue;     // Option 1: Hardcode the maximum cap value.
	[SerializeField] private string m_max_num_variable_name = string.Empty;    // Option 2: Read the maximum cap value from the AB Variable.
	[SerializeField] private string m_system_id = string.Empty;
	[SerializeField] private string m_group_id = string.Empty; // Useful for AB testing what items are on the board that determine whether to unlock this piece of content.
	[SerializeField] private string m_item_id = string.Empty;

	//----------------------------Public Interface----------------------------
	public int MaxNumOnBoard
	{
		// The inspector value is also the fallback when the AB variable cannot be read.
		get
		{
			// Option 1: Hardcoded cap.
			if (string.IsNullOrEmpty(m_max_num_variable_name))
			{
				return m_max_num_on_board;
			}

			// Option 2: AB-Test-driven cap.
			return ABVariables.get_int(m_max_num_variable_name, m_max_num_on_board);
		}
	}

	public override bool IsMet
	{
		get
		{
			// With neither group nor item set, the count stays 0, so it is met whenever the cap is
			// above 0.
			int num_items_on_board = 0;
			if (!string.IsNullOrEmpty(m_group_id))
			{
				if (!string.IsNullOrEmpty(m_item_id))
				{
					num_items_on_board = MonoBehaviourSingleton<ItemStorage>.Instance.count_items(m_system_id, m_group_id, m_item_id);
				}
				else
				{
					num_items_on_board = MonoBehaviourSingleton<ItemStorage>.Instance.count_items(m_system_id, m_group_id, null);
				}
			}
			else if (!string.IsNullOrEmpty(m_item_id))
			{
				num_items_on_board = MonoBehaviourSingleton<ItemStorage>.Instance.count_items(m_system_id, null, m_item_id);
			}

			// Strictly below the cap: with a cap of 3 and 3 items on the board, it is not met.
			return num_items_on_board < MaxNumOnBoard;
		}
	}

	//----------------------------MonoBehaviour Implementation----------------------------
	private void Awake()
	{
		// Same one-shot post-init hookup as the bonus level prerequisite.
		CoinDozerSessionManager.on_post_init_event += on_post_init_listener;
	}

	//----------------------------Event Listeners----------------------------
	private void on_post_init_listener()
	{
		init();
		CoinDozerSessionManager.on_post_init_event -= on_post_init_listener;
	}
}
