/// <summary>
/// Sweepstakes UI variant: daily is 0 and weekly is 1.
/// </summary>
public enum SweepstakesUIType {
		daily,
		weekly
	}
