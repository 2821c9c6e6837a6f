// Stand-in for the Com.Scheduler namespace of a scheduler library (not in the repo): the game only names it in `using Com.Scheduler;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace Com.Scheduler
{
    /// <summary>Empty: only makes the Com.Scheduler namespace exist.</summary>
    public static class SchedulerStandIn
    {
    }
}
