using System.Collections;
using UnityEngine;

/// <summary>
/// Use this class to apply a drag effect to an object for a certain amount of time.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class TemporaryDragEffect : MonoBehaviour
{
    [System.Serializable]
    public class Options
    {
        [SerializeField]
        public float Drag;
        [SerializeField]
        public float DragDuration;
    }

    private Rigidbody m_rigidbody;

    //-------------------------------------------------------------------------
    // Public API
    //-------------------------------------------------------------------------
    public void play(Options config)
    {
        // Fetched here rather than in Awake, so play sets it before the coroutine reads it.
        m_rigidbody = GetComponent<Rigidbody>();
        StartCoroutine(drag_coroutine(config));
    }

    //-------------------------------------------------------------------------
    private IEnumerator drag_coroutine(Options config)
    {
        float original_drag = m_rigidbody.drag;

        m_rigidbody.drag = config.Drag;

        // Duration is in scaled time, so pausing through timeScale extends the effect.
        yield return new WaitForSeconds(config.DragDuration);

        // Restores the drag read at start; overlapping plays can restore a value another play set.
        m_rigidbody.drag = original_drag;

        // Removes only this component, so each play is meant to be a single use.
        Destroy(this);
    }
}
