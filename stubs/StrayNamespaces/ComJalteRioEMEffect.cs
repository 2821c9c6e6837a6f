// Stand-in for the Com.JalteRio.EMEffect namespace of JalteRio's EMEffect library (not in the repo): the game only names it in `using Com.JalteRio.EMEffect;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace Com.JalteRio.EMEffect
{
    /// <summary>Empty: only makes the Com.JalteRio.EMEffect namespace exist.</summary>
    public static class EMEffectStandIn
    {
    }
}
