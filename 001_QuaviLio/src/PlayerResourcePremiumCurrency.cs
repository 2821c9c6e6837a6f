/// <summary>
/// Exposes the player's premium currency as a PlayerResource that keeps no value of its own: Amount
/// is read live from the DozerDollarManager singleton, and the setter, change_amount, load and save
/// have empty bodies.
/// </summary>
public class PlayerResourcePremiumCurrency : PlayerResource
{
    public override PlayerResourceType PlayerResourceType
    {
        get
        {
            return PlayerResourceType.PremiumCurrency;
        }
    }

    public override int Amount
    {
        get
        {
            return MonoBehaviourSingleton<DozerDollarManager>.Instance.PlayerDozerDollars;
        }

        protected set
        {
        }
    }

    public override void change_amount(int delta)
    {
    }

    protected override void load()
    {
    }

    protected override void save()
    {
    }
}
