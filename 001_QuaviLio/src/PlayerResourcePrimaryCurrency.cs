/// <summary>
/// Exposes the player's primary currency as a PlayerResource backed by the CoinManager singleton.
/// Amount reads its coin count each time, and change_amount forwards the delta to
/// add_coin_to_player tagged AddCoinsIncentive. The setter, load and save have empty bodies.
/// </summary>
public class PlayerResourcePrimaryCurrency : PlayerResource
{
    public override PlayerResourceType PlayerResourceType
    {
        get
        {
            return PlayerResourceType.PrimaryCurrency;
        }
    }

    public override int Amount
    {
        get
        {
            return MonoBehaviourSingleton<CoinManager>.Instance.PlayerCoins;
        }

        protected set
        {
        }
    }

    public override void change_amount(int delta)
    {
        MonoBehaviourSingleton<CoinManager>.Instance.add_coin_to_player(delta, PlayerResourceChangeSource.AddCoinsIncentive);
    }

    protected override void load()
    {
    }

    protected override void save()
    {
    }
}
