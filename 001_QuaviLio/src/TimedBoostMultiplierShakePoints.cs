/// <summary>
/// A timed boost multiplier whose single override supplies this class's constant save key prefix.
/// </summary>
public sealed class TimedBoostMultiplierShakePoints : TimedBoostMultiplier {
    public const string SAVE_KEY_PREFIX = "TimedBoostMultiplierShakePoints";

    public override string SaveKeyPrefix {
        get {
            return SAVE_KEY_PREFIX;
        }
    }
}
