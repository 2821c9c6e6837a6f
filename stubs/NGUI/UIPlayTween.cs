// Stand-in for NGUI's UIPlayTween (not in the repo): plays the UITweeners of a target object (of one tween
// group, optionally with its children) on a UI event or on Play(forward), and runs onFinished when all of
// them have ended.
using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;

public class UIPlayTween : MonoBehaviour
{
    /// The UIPlayTween whose finished callbacks are running.
    public static UIPlayTween current;

    /// The object whose tweens play (this object when not set).
    public GameObject tweenTarget;
    public int tweenGroup;
    public Trigger trigger = Trigger.OnClick;
    public Direction playDirection = Direction.Forward;
    /// Rewind the tweens before they play.
    public bool resetOnPlay;
    /// Rewind only the tweens that are disabled.
    public bool resetIfDisabled;
    public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
    public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
    /// Also play the tweens of the target's children.
    public bool includeChildren;
    /// Called when all tweens have ended.
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public GameObject eventReceiver;
    public string callWhenFinished;

    private int m_active;
    private bool m_forward = true;

    private void OnClick() { if (enabled && trigger == Trigger.OnClick) Play(true); }
    private void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Play(true); }
    private void OnPress(bool isPressed)
    {
        if (!enabled) return;
        if (trigger == Trigger.OnPress) Play(isPressed);
        else if (trigger == Trigger.OnPressTrue && isPressed) Play(true);
        else if (trigger == Trigger.OnPressFalse && !isPressed) Play(true);
    }
    private void OnSelect(bool isSelected)
    {
        if (!enabled) return;
        if (trigger == Trigger.OnSelect) Play(isSelected);
        else if (trigger == Trigger.OnSelectTrue && isSelected) Play(true);
        else if (trigger == Trigger.OnSelectFalse && !isSelected) Play(true);
    }

    /// Plays the tweens forward (true) or back (false); playDirection Reverse turns this round and Toggle
    /// turns each tween's own direction round.
    public void Play(bool forward)
    {
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        if (!NGUITools.GetActive(go))
        {
            if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
            NGUITools.SetActive(go, true);
        }
        UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
        bool fwd = playDirection == Direction.Reverse ? !forward : forward;
        m_forward = fwd;
        m_active = 0;
        foreach (UITweener tw in tweens)
        {
            if (tw.tweenGroup != tweenGroup) continue;
            m_active++;
            EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
            if (playDirection == Direction.Toggle) { tw.Toggle(); continue; }
            if (resetOnPlay || (resetIfDisabled && !tw.enabled)) { tw.Play(fwd); tw.ResetToBeginning(); }
            tw.Play(fwd);
        }
    }

    private void OnTweenFinished()
    {
        if (--m_active > 0) return;
        UIPlayTween previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onFinished);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
        }
        finally { current = previous; }
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        if ((disableWhenFinished == DisableCondition.DisableAfterForward && m_forward) || (disableWhenFinished == DisableCondition.DisableAfterReverse && !m_forward))
            NGUITools.SetActive(go, false);
    }
}
