// Stand-in for the Foundation.Tasks namespace (not in the repo): the game only names it in `using Foundation.Tasks;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace Foundation.Tasks
{
    /// <summary>Empty: only makes the Foundation.Tasks namespace exist.</summary>
    public static class FoundationTasksStandIn
    {
    }
}
