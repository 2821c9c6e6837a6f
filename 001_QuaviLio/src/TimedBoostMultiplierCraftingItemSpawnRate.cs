/// <summary>
/// A timed boost multiplier that differs from its base only by returning its own constant save key
/// prefix.
/// </summary>
public sealed class TimedBoostMultiplierCraftingItemSpawnRate : TimedBoostMultiplier {
    public const string SAVE_KEY_PREFIX = "TimedBoostMultiplierCraftingItemSpawnRate";

    public override string SaveKeyPrefix {
        get {
            return SAVE_KEY_PREFIX;
        }
    }
}
