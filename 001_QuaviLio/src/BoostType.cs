/// <summary>
/// Boost kinds grouped by number range: timed boosts 0 to 4, instant boosts from 100, the frost
/// effect at 200 and Invalid at -1.
/// </summary>
public enum BoostType {

		// Timed Boosts
		TimedBoostMultiplierShakePoints = 0,
		TimedBoostMultiplierCraftingItemSpawnRate = 1,
		TimedBoostMultiplierCraftingItemRareSpawnWeight = 2,
		TimedBoostBonusMode = 3,
		TimedBoostOfflineRegen = 4,

		// Instant Boosts
		InstantBoostSpeedDozer = 100,
		InstantBoostGiantCoinShower = 101,
		InstantBoostMegaPushWithCoinWave = 102,
		InstantBoostJackpotSequence = 103,

		InstantBoostFrostEffect = 200,

		Invalid = -1
	}
