/*
 * Animates a dialog's show, hide, cover and uncover transitions by scaling its transform, and
 * manages a darkened background placed behind it. The on_showing, on_hiding, on_covering and
 * on_uncovering callbacks start a coroutine that eases the scale between a uniform 0.01 and the
 * scale captured in Awake. When the coroutine ends, or an animation is cut short, the matching
 * on_shown, on_hidden, on_covered or on_uncovered is sent to every callback in
 * DialogBase.ListOfCallbacks. The pending transition lives in m_transition_mode and is reset to
 * Invalid after each broadcast. The background is created on enable, destroyed on disable and
 * toggled with the transitions.
 */
using System.Collections;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

using UnityEngine;

public class DialogTransition : MonoBehaviour, IDialogCallbacks
{
    /// <summary>
    /// Local z offset between the dialog and its darkened background, added to the dialog's z in
    /// on_enable.
    /// </summary>
    private const float DARKENED_BACKGROUND_Z_SEPARATION = 10.0f;
    /// <summary>
    /// Scale at the hidden end of an animation; an absolute uniform 0.01, not a fraction of the
    /// original scale.
    /// </summary>
    private const float MIN_SCALE = 0.01f;

    private enum TransitionType
    {
        Scale,
        None
    }

    private enum TransitionMode
    {
        Invalid,
        Showing,
        Hiding,
        Covering,
        Uncovering
    }

    [SerializeField] private TransitionType m_transition_type = TransitionType.Scale;
    [SerializeField] private GameObject m_darkened_background_prefab = null;
    [SerializeField] private float m_transtion_duration = 0.3f;
    /// <summary>
    /// When false, cover and uncover leave the scale untouched and Awake does not set HasCovering.
    /// </summary>
    [SerializeField] private bool m_animate_covering = true;

    private GameObject m_darkened_background_object = null;

    private DialogBase m_dialog_base = null;
    private bool m_is_animating = false;
    /// <summary>
    /// Starts true and changes only when an animation finishes or is stopped, taking the value of
    /// m_is_hide_transition.
    /// </summary>
    private bool m_is_hidden = true;
    /// <summary>
    /// Direction of the running animation, copied into m_is_hidden when it ends.
    /// </summary>
    private bool m_is_hide_transition = false;

    private TransitionMode m_transition_mode = TransitionMode.Invalid;
    private Transform m_cached_transform = null;

    /// <summary>
    /// The shown-state target scale, read in Awake before any animation changes it.
    /// </summary>
    Vector3 m_original_scale = MathHelper.VECTOR3_ONE;
    Vector3 m_start_scale = MathHelper.VECTOR3_ONE;
    Vector3 m_end_scale = MathHelper.VECTOR3_ONE;

    // ********** MonoBehaviour Functions ********** // 

    private void Awake()
    {
        // These flags are set alongside this component broadcasting the finished callbacks itself
        // once its animation ends.
        m_dialog_base = GetComponent<DialogBase>();

        if (m_dialog_base != null)
        {
            m_dialog_base.HasShowing = true;
            m_dialog_base.HasHiding = true;

            if (m_animate_covering == true)
            {
                m_dialog_base.HasCovering = true;
            }
        }

        m_cached_transform = transform;
        m_original_scale = m_cached_transform.localScale;
    }

    // ********** Private Functions ********** // 

    [Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        // Because of Conditional("UNITY_EDITOR"), calls to validity_checks are compiled out of
        // non-editor builds.
        if (m_cached_transform == null)
        {                        
            Debug.LogError(gameObject.name + ": m_cached_transform is null!", this);                        
        }
    }
    
    private void set_darkened_background_active(bool is_active)
    {
        if (m_darkened_background_object != null)
        {
            m_darkened_background_object.SetActive(is_active);
        }
    }

    private IEnumerator animate_dialog_coroutine()
    {
        // With a 0.3 s duration, 0.15 s elapsed gives t = 0.5, and SmoothStep gives 0.5, so the
        // scale is halfway; at 0.075 s, t = 0.25 gives 0.15625, so motion starts slowly and eases
        // in.
        Vector3 delta_scale = m_end_scale - m_start_scale;
        
        float start_time = Time.time;
        float normalized_duration = 0.0f;

        while (normalized_duration < 1.0f)
        {
            // dialog is destroyed while animating so need to break out of while loop immediately
            if (m_cached_transform == null)
            {
                m_is_animating = false;

                m_is_hidden = m_is_hide_transition;

                call_base_dialog_on_finished();

                yield break;
            }

            // Clamp01 makes the last step land on exactly 1, so the final scale equals m_end_scale
            // before the loop exits.
            normalized_duration = Mathf.Clamp01((Time.time - start_time) / m_transtion_duration);
            float smoothed_lerp = Mathf.SmoothStep(0.0f, 1.0f, normalized_duration);

            m_cached_transform.localScale = m_start_scale + (delta_scale * smoothed_lerp);

            // Advances one step per frame; elapsed time comes from Time.time, so it follows the
            // current time scale.
            yield return new WaitForEndOfFrame();
        }

        m_is_animating = false;

        m_is_hidden = m_is_hide_transition;

        call_base_dialog_on_finished();
    }

    private void start_scale_animation(TransitionMode transition_mode)
    {
        // A running animation is completed first, which broadcasts its finish under the old
        // m_transition_mode before the new mode is assigned below.
        if (m_is_animating == true)
        {
            stop_scale_animation();
        }

        m_transition_mode = transition_mode;

        bool is_hide_transition = false;

        if (m_transition_mode == TransitionMode.Hiding ||
            m_transition_mode == TransitionMode.Covering)
        {
            is_hide_transition = true;
        }

        switch (m_transition_type)
        {
        case TransitionType.Scale:
            {
                // Showing and uncovering go from 0.01 to the original scale; hiding and covering
                // swap the ends and go from the original scale to 0.01.
                m_start_scale = MathHelper.VECTOR3_ONE * MIN_SCALE;
                m_end_scale = m_original_scale;

                if (is_hide_transition == true)
                {
                    Utility.swap(ref m_start_scale, ref m_end_scale);
                }

                // A zero or negative duration snaps to the end scale and broadcasts the finish at
                // once, without starting the coroutine.
                if (m_transtion_duration <= 0.0f)
                {
                    m_cached_transform.localScale = m_end_scale;
                    call_base_dialog_on_finished();

                    return;
                }

                m_is_animating = true;
                m_is_hide_transition = is_hide_transition;

                // The GameObject must be active before StartCoroutine, since Unity cannot start a
                // coroutine on an inactive object.
                gameObject.SetActive(true);

                StartCoroutine(animate_dialog_coroutine());

                break;
            }
        }
    }

    private void stop_scale_animation()
    {
        // Does nothing when no animation is running, so the on_shown and on_hidden handlers below
        // have no effect after a normal finish.
        if (m_is_animating == true)
        {
            // Flags are cleared before the broadcast, so if it reaches this component's own
            // on_shown or on_hidden, the nested stop_scale_animation returns at once.
            m_is_animating = false;

            m_is_hidden = m_is_hide_transition;

            StopAllCoroutines();

            if (m_cached_transform != null)
            {
                m_cached_transform.localScale = m_end_scale;
            }

            call_base_dialog_on_finished();
        }
    }

    private void call_base_dialog_on_finished()
    {
        switch (m_transition_mode)
        {
        case TransitionMode.Invalid:
            // no implementation
            break;
        case TransitionMode.Showing:
            call_on_shown();
            break;        
        case TransitionMode.Hiding:
            call_on_hidden();
            break;
        case TransitionMode.Covering:
            call_on_covered();
            break;
        case TransitionMode.Uncovering:
            call_on_uncovered();
            break;
        }

        // After this reset, further calls broadcast nothing until a new transition sets a mode.
        m_transition_mode = TransitionMode.Invalid;
    }


    private void call_on_hidden()
    {
        // Each broadcast helper returns silently when Awake found no DialogBase on the object.
        if (m_dialog_base == null)
        {
            return;
        }

        foreach (IDialogCallbacks callbacks in m_dialog_base.ListOfCallbacks)
        {
            callbacks.on_hidden();
        }
    }

    private void call_on_shown()
    {
        if (m_dialog_base == null)
        {
            return;
        }

        foreach (IDialogCallbacks callbacks in m_dialog_base.ListOfCallbacks)
        {
            callbacks.on_shown();
        }
    }
    
    private void call_on_covered()
    {
        if (m_dialog_base == null)
        {
            return;
        }
        
        foreach (IDialogCallbacks callbacks in m_dialog_base.ListOfCallbacks)
        {
            callbacks.on_covered();
        }
    }

    private void call_on_uncovered()
    {
        if (m_dialog_base == null)
        {
            return;
        }

        foreach (IDialogCallbacks callbacks in m_dialog_base.ListOfCallbacks)
        {
            callbacks.on_uncovered();
        }
    }


    // ********** IDialogCallbacks Functions ********** // 

    void IDialogCallbacks.on_create()
    {
        // no implementation
    }

    void IDialogCallbacks.on_enable()
    {
        Transform game_object_transform = gameObject.transform;

        // The background is only created when a prefab is assigned and the dialog has a parent,
        // because it ends up as a sibling of the dialog under that parent.
        if (m_darkened_background_prefab != null &&
            game_object_transform.parent != null)
        {
            // need to instantiate and parent first so we can determine position of darkened background correctly
            m_darkened_background_object = Instantiate(m_darkened_background_prefab) as GameObject;

            m_darkened_background_object.transform.parent = game_object_transform;

            m_darkened_background_object.transform.parent = game_object_transform.parent;

            // The scale is copied after reparenting, so the background keeps the prefab's own
            // local scale under the new parent.
            m_darkened_background_object.transform.localScale = m_darkened_background_prefab.transform.localScale;

            // Uses the dialog's local x and y with z offset by DARKENED_BACKGROUND_Z_SEPARATION; a
            // dialog at (0, 0, -5) puts the background at (0, 0, 5).
            m_darkened_background_object.transform.localPosition = new Vector3(
                m_cached_transform.localPosition.x, m_cached_transform.localPosition.y, m_cached_transform.localPosition.z + DARKENED_BACKGROUND_Z_SEPARATION);
        }
    }

    void IDialogCallbacks.on_destroy()
    {
        // no implementation
    }

    void IDialogCallbacks.on_parameters(System.Collections.Generic.Dictionary<DialogParamType, object> param_list)
    {
        // no implementation
    }

    void IDialogCallbacks.on_disable()
    {
        // need to destroy this on disable due to the fact that it may have a delay before destroying
        Destroy(m_darkened_background_object);
        m_darkened_background_object = null;
    }

    void IDialogCallbacks.on_showing()
    {
        start_scale_animation(TransitionMode.Showing);

        set_darkened_background_active(true);
    }

    void IDialogCallbacks.on_shown()
    {
        stop_scale_animation();
    }

    void IDialogCallbacks.on_covering()
    {
        // Without animated covering, this handler leaves both the scale and the background as they
        // are.
        if (m_animate_covering == false)
        {
            return;
        }

        set_darkened_background_active(false);

        // if the dialog is already hidden, we just need to call base.on_covered() 
        //      (this shouldn't happen in normal dialog flow, but it's here to be safe)
        if (m_is_hidden == true)
        {
            // Any running animation is completed first, so its own finish is broadcast before the
            // covered one.
            stop_scale_animation();

            m_transition_mode = TransitionMode.Covering;
            call_base_dialog_on_finished();

            return;
        }

        start_scale_animation(TransitionMode.Covering);
    }

    void IDialogCallbacks.on_covered()
    {
        if (m_animate_covering == true)
        {
            stop_scale_animation();
        }
    }

    void IDialogCallbacks.on_uncovering()
    {
        // The background is re-shown on uncover whether or not covering is animated, while
        // on_covering only hides it when covering is animated.
        set_darkened_background_active(true);

        if (m_animate_covering == true)
        {
            start_scale_animation(TransitionMode.Uncovering);
        }
    }

    void IDialogCallbacks.on_uncovered()
    {
        if (m_animate_covering == true)
        {
            stop_scale_animation();
        }
    }
    
    void IDialogCallbacks.on_hiding()
    {
        set_darkened_background_active(false);

        // if the dialog is already hidden, we just need to call base.on_hidden() 
        //      (this shouldn't happen in normal dialog flow, but it's here to be safe)
        if (m_is_hidden == true)
        {
            m_transition_mode = TransitionMode.Hiding;
            call_base_dialog_on_finished();

            return;
        }

        start_scale_animation(TransitionMode.Hiding);
    }

    void IDialogCallbacks.on_hidden()
    {
        // Completes a hide animation still running when the hidden callback arrives, snapping the
        // scale to its end.
        stop_scale_animation();
    }
}
