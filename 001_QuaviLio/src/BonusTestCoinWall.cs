/*
 * The base Awake builds this test's single condition, which blocks the toast unless a collider
 * near the side gutters holds a Puzzle, a Prize or a Coin whose GroupId is not Basic. When that
 * check returns null, conditions_are_met falls through to true.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusTestCoinWall : BonusTest
{
	[SerializeField]
	protected ItemCollisionTracker[] m_item_colliders;

	public override List<ShowConditionalInfo> generate_show_conditionals()
	{
		return new List<ShowConditionalInfo>()
		{
			new ShowConditionalInfo
			(
				"Special Item Near Gutter",
				"Any Prize/Puzzle/NonBasicCoin within colliders near the side gutters",
				() =>
				{
					bool special_item_in_colliders = false;

					int count = m_item_colliders.Length;
					for (int i = 0; i < count; ++i)
					{
						int items_count = m_item_colliders[i].Items.Count;
						for( int j = 0; j < items_count; ++j )
						{
							var item = m_item_colliders[i].Items[j];
							if (item.SystemId == "Puzzle"
								|| item.SystemId == "Prize"
								|| ((item.SystemId == "Coin") && (item.GroupId != "Basic")))
							{
								special_item_in_colliders = true;
								// This break exits only the inner loop; the outer loop goes on to
								// scan the remaining trackers.
								break;
							}

							if( special_item_in_colliders )
							{
								break;
							}
						}
					}

					return !special_item_in_colliders ? (bool?)false : null;
				}
			)
		};
	}
}
