using UnityEngine;

/**
Added to the GameCanvas manually.
Checks if the speed coins are enabled.
If it's enabled and we have more than the specified min amount
of coins, then the speed toaster will show up.
*/
public class BonusTestSpeedCoin : BonusTest
{
    [SerializeField]
    private int m_min_coins = 99;

    private static CoinManager s_coin_manager = null;

    /// <summary>
    /// This must be called before conditions_are_met, which reads the coin manager directly.
    /// </summary>
    public static void init(CoinManager coin_manager)
    {
        s_coin_manager = coin_manager;
    }

    public override bool conditions_are_met()
    {
        if (MultivariativeTestManager.SpeedCoinsEnabled == false)
        {
            return false;
        }
        // The comparison is strict, so with the default of 99 the player needs at least 100 coins.
        return (s_coin_manager.PlayerCoins > m_min_coins);
    }
}
