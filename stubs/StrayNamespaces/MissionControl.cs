// Stand-in for the MissionControl namespace of another product (MissionControl) (not in the repo): the game only names it in `using MissionControl;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace MissionControl
{
    /// <summary>Empty: only makes the MissionControl namespace exist.</summary>
    public static class MissionControlStandIn
    {
    }
}
