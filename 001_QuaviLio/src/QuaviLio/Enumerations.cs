namespace QuaviLio
{
    /// <summary>
    /// Play animation in a specific direction.
    /// </summary>

    public enum Direction
    {
        /// <summary>
        /// The sign gives the direction, and Toggle is 0 for switching from the current direction.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    /// <summary>
    /// Built-in animation triggers.
    /// </summary>

    public enum Trigger
    {
        /// <summary>
        /// OnClick is 0 and is the default trigger.
        /// </summary>
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnEnable,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }

    /// <summary>
    /// Conditions under which components should be disabled, assuming that it's a component that can be disabled in the first place.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// The value's sign matches Direction: -1 disables after Reverse and 1 after Forward.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }

    /// <summary>
    /// Conditions under which components should be enabled before animations start playing.
    /// </summary>

    public enum EnableCondition
    {
        /// <summary>
        /// DoNothing is 0, so by default a component is not enabled before it plays.
        /// </summary>
        DoNothing = 0,
        EnableThenPlay = 1,
    }
}
