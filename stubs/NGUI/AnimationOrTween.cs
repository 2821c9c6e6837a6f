// Stand-in for NGUI's AnimationOrTween enums (not in the repo): the play direction and the triggers that
// UIPlayTween, UITweener and ActiveAnimation read.
namespace AnimationOrTween
{
    /// Which way a tween or clip plays; Toggle flips the last direction. Negating Forward gives Reverse.
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
    /// The UI event that starts a UIPlayTween.
    public enum Trigger { OnClick, OnHover, OnPress, OnHoverTrue, OnHoverFalse, OnPressTrue, OnPressFalse, OnActivate, OnActivateTrue, OnActivateFalse, OnDoubleClick, OnSelect, OnSelectTrue, OnSelectFalse }
    /// What to do with a disabled target when it is asked to play.
    public enum EnableCondition { DoNothing = 0, EnableThenPlay, IgnoreDisabledState }
    /// What to do with the target when it has finished playing.
    public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}
