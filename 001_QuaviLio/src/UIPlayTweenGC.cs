/// <summary>
/// The company's UIPlayTween: plays the tweens of its target forward or back (the HUD shows and hides itself with
/// it, swapping the target when the HUD changes). It adds nothing to NGUI's behaviour; the HUD prefab names this type.
/// </summary>
public class UIPlayTweenGC : UIPlayTween
{
}
