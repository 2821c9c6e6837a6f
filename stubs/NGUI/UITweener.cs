// Stand-in for NGUI's UITweener (not in the repo): the base of the tweens. A tween runs in Update over frame
// time (unscaled when ignoreTimeScale): after its delay it moves its factor from 0 to 1 (or back) in duration
// seconds, applies the eased factor to its target through OnUpdate, loops or ping-pongs by style, and when a
// Once tween ends it disables itself and runs onFinished and eventReceiver.callWhenFinished.
using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    /// The tween whose finished callbacks are running.
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    /// Maps the eased factor (0..1) to the factor applied.
    public AnimationCurve animationCurve = LinearCurve();
    /// Whether the tween runs on unscaled time.
    public bool ignoreTimeScale = true;
    /// Seconds waited after the tween starts before it moves.
    public float delay;
    /// Seconds from one end to the other.
    public float duration = 1f;
    public bool steeperCurves;
    /// Group used by UIPlayTween to pick tweens.
    public int tweenGroup;
    /// Called when a Once tween reaches its end.
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    /// Receives callWhenFinished (by SendMessage, with the tween) when the tween ends.
    public GameObject eventReceiver;
    public string callWhenFinished;

    private bool m_started;
    private float m_start_time;
    private float m_factor;
    private float m_sign = 1f;

    private static AnimationCurve LinearCurve() { return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)); }

    /// How much the factor moves per second, signed by the direction.
    public float amountPerDelta { get { return m_sign * (duration > 0f ? 1f / duration : 1000f); } }
    /// Where the tween is, 0 (from) to 1 (to).
    public float tweenFactor { get { return m_factor; } set { m_factor = Mathf.Clamp01(value); } }
    /// The direction the tween plays in.
    public Direction direction { get { return m_sign < 0f ? Direction.Reverse : Direction.Forward; } }

    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
        if (!m_started)
        {
            m_started = true;
            m_start_time = time + delay;
        }
        if (time < m_start_time) return;

        m_factor += amountPerDelta * delta;
        if (style == Style.Loop)
        {
            if (m_factor > 1f) m_factor -= Mathf.Floor(m_factor);
            else if (m_factor < 0f) m_factor -= Mathf.Floor(m_factor);
        }
        else if (style == Style.PingPong)
        {
            if (m_factor > 1f) { m_factor = 1f - (m_factor - Mathf.Floor(m_factor)); m_sign = -m_sign; }
            else if (m_factor < 0f) { m_factor = -m_factor; m_factor -= Mathf.Floor(m_factor); m_sign = -m_sign; }
        }

        if (style == Style.Once && (duration <= 0f || m_factor > 1f || m_factor < 0f))
        {
            m_factor = Mathf.Clamp01(m_factor);
            Sample(m_factor, true);
            enabled = false;
            Finished();
        }
        else Sample(m_factor, false);
    }

    private void Finished()
    {
        UITweener previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onFinished);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
        finally { current = previous; }
    }

    /// Replaces the finished callbacks with the one delegate.
    public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
    public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }

    /// Applies the tween at the factor (0 from, 1 to) after easing.
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
                if (steeperCurves) val *= val;
                break;
            case Method.EaseOut:
                val = Mathf.Sin(0.5f * Mathf.PI * val);
                if (steeperCurves) { val = 1f - val; val = 1f - val * val; }
                break;
            case Method.EaseInOut:
                val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
                break;
            case Method.BounceIn:
                val = Bounce(val);
                break;
            case Method.BounceOut:
                val = 1f - Bounce(1f - val);
                break;
        }
        if (animationCurve != null && animationCurve.length > 0) val = animationCurve.Evaluate(val);
        OnUpdate(val, isFinished);
    }
    private static float Bounce(float val)
    {
        if (val < 0.363636f) return 7.5685f * val * val;
        if (val < 0.727272f) { val -= 0.545454f; return 7.5625f * val * val + 0.75f; }
        if (val < 0.909090f) { val -= 0.818181f; return 7.5625f * val * val + 0.9375f; }
        val -= 0.9545454f;
        return 7.5625f * val * val + 0.984375f;
    }

    /// Plays forward (true) or in reverse (false) from where the tween is; enables it.
    public void Play(bool forward)
    {
        m_sign = forward ? 1f : -1f;
        enabled = true;
    }
    public void Play() { Play(true); }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    /// Turns the direction round and plays.
    public void Toggle() { Play(m_sign < 0f); }
    /// Goes back to the start of the current direction (from, or to when reversed) and waits the delay again.
    public void ResetToBeginning()
    {
        m_started = false;
        m_factor = m_sign < 0f ? 1f : 0f;
        Sample(m_factor, false);
    }
    /// Ends the tween at once (at the end of its direction), as if it had run out.
    public void Finish()
    {
        if (!enabled) return;
        m_factor = m_sign < 0f ? 0f : 1f;
        Sample(m_factor, true);
        enabled = false;
        Finished();
    }

    /// Applies the factor to the target.
    protected abstract void OnUpdate(float factor, bool isFinished);
    public virtual void SetStartToCurrentValue() { }
    public virtual void SetEndToCurrentValue() { }

    /// The T on the object (added if missing), set to run once, forward, from the start, with no callbacks.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener { return Begin<T>(go, duration, 0f); }
    public static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
    {
        T comp = null;
        foreach (T t in go.GetComponents<T>()) if (t.tweenGroup == 0) { comp = t; break; }
        if (comp == null) comp = go.AddComponent<T>();
        comp.m_started = false;
        comp.m_factor = 0f;
        comp.m_sign = 1f;
        comp.duration = duration;
        comp.delay = delay;
        comp.style = Style.Once;
        comp.animationCurve = LinearCurve();
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.onFinished.Clear();
        comp.enabled = true;
        return comp;
    }
}
