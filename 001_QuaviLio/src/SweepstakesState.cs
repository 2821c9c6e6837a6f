/// <summary>
/// Sweepstakes states numbered 0 to 10 in declared order, so a default value reads as InActive.
/// </summary>
public enum SweepstakesState : int
    {
        InActive,
        Disabled,
        NoConnection,
        Locked,
        WaitingForEntries,
        EntriesAvailable,
        EntriesUnavailable,
        HasMaxEntries,
        RewardsPending,
        CalculatingResults,
        EntriesPending
    }
