// Stand-in for NGUI's ActiveAnimation (not in the repo): plays a clip of a legacy Animation (the engine
// stand-in's, which runs in game time) forward or in reverse, and when the clip has ended calls onFinished and
// eventReceiver.callWhenFinished, and may deactivate the object.
using UnityEngine;
using AnimationOrTween;

public class ActiveAnimation : MonoBehaviour
{
    /// Called with the ActiveAnimation when its clip has finished.
    public delegate void OnFinished(ActiveAnimation anim);

    /// The ActiveAnimation whose finished callbacks are running.
    public static ActiveAnimation current;

    public OnFinished onFinished;
    /// Receives callWhenFinished (by SendMessage, with this ActiveAnimation) when the clip has finished.
    public GameObject eventReceiver;
    public string callWhenFinished;

    private Animation m_animation;
    private string m_clip;
    private Direction m_last_direction = Direction.Toggle;
    private DisableCondition m_disable_direction = DisableCondition.DoNotDisable;
    private bool m_notify;

    /// True while the clip (or, without a clip name, any clip of the animation) plays.
    public bool isPlaying
    {
        get
        {
            if (m_animation == null) return false;
            return string.IsNullOrEmpty(m_clip) ? m_animation.isPlaying : m_animation.IsPlaying(m_clip);
        }
    }

    private void Update()
    {
        if (!m_notify || isPlaying) return;
        m_notify = false;
        ActiveAnimation previous = current;
        current = this;
        try
        {
            onFinished?.Invoke(this);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
        finally { current = previous; }
        if (m_disable_direction != DisableCondition.DoNotDisable && (int)m_disable_direction == (int)m_last_direction)
            NGUITools.SetActive(gameObject, false);
        enabled = false;
    }

    private bool Matches(AnimationState state) { return string.IsNullOrEmpty(m_clip) || state.name == m_clip; }

    private void PlayInternal(Direction dir)
    {
        if (dir == Direction.Toggle) dir = m_last_direction == Direction.Forward ? Direction.Reverse : Direction.Forward;
        m_last_direction = dir;
        foreach (AnimationState state in m_animation)
        {
            if (!Matches(state)) continue;
            float speed = Mathf.Abs(state.speed);
            if (speed == 0f) speed = 1f;
            state.speed = speed * (int)dir;
        }
        if (string.IsNullOrEmpty(m_clip)) m_animation.Play(); else m_animation.Play(m_clip);
        foreach (AnimationState state in m_animation)
        {
            if (!Matches(state)) continue;
            if (dir == Direction.Reverse && state.time <= 0f) state.time = state.length;
            else if (dir == Direction.Forward && state.time >= state.length) state.time = 0f;
        }
        m_notify = true;
        enabled = true;
    }

    /// Rewinds the clip to the start of the direction it plays in (the end when reversed).
    public void Reset()
    {
        if (m_animation == null) return;
        foreach (AnimationState state in m_animation)
            if (Matches(state)) state.time = m_last_direction == Direction.Reverse ? state.length : 0f;
        m_animation.Sample();
    }

    /// Plays the clip of the animation in the direction (Toggle turns the last one round); an inactive object
    /// is activated first only with EnableThenPlay. Returns the ActiveAnimation that watches it, or null.
    public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection, EnableCondition enableBeforePlay, DisableCondition disableCondition)
    {
        if (anim == null) return null;
        if (!NGUITools.GetActive(anim.gameObject))
        {
            if (enableBeforePlay != EnableCondition.EnableThenPlay) return null;
            NGUITools.SetActive(anim.gameObject, true);
        }
        ActiveAnimation aa = anim.GetComponent<ActiveAnimation>() ?? anim.gameObject.AddComponent<ActiveAnimation>();
        aa.m_animation = anim;
        aa.m_clip = clipName;
        aa.m_disable_direction = disableCondition;
        aa.PlayInternal(playDirection);
        return aa;
    }
    public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection)
    {
        return Play(anim, clipName, playDirection, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
    }
    public static ActiveAnimation Play(Animation anim, Direction playDirection)
    {
        return Play(anim, null, playDirection, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
    }
}
