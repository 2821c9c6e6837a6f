/// <summary>
/// A timed boost multiplier whose only override returns this class's constant save key prefix.
/// </summary>
public sealed class TimedBoostMultiplierCraftingItemRareSpawnWeight : TimedBoostMultiplier {
    public const string SAVE_KEY_PREFIX = "TimedBoostMultiplierCraftingItemRareSpawnWeight";

    public override string SaveKeyPrefix {
        get {
            return SAVE_KEY_PREFIX;
        }
    }
}
