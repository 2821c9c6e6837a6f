using UnityEngine;

/**
Added to the GameCanvas manually.
Checks if the number of special coins have exceed the max specified.
*/
public class BonusTestGiftCoin : BonusTest
{
    [SerializeField]
    private int m_max_specials_on_board = 3;

    /// <summary>
    /// Passes when the count of special coins on the board is at or below the limit. With the
    /// default of 3, for example, three coins pass and four fail.
    /// </summary>
    public override bool conditions_are_met()
    {
        return (MonoBehaviourSingleton<ItemStorage>.Instance.count_special_coins() <= m_max_specials_on_board);
    }
}
