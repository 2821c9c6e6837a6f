/*
 * Drives a slot light by keeping a count of active enable requests: the renderer and the optional
 * child glow sprite are shown only while the count is above zero. Requests arrive from
 * LightTrigger colliders entering or leaving, which use source 0, and from callers of
 * set_light_enabled, which may pass a positive source id. Each positive source is tracked so that
 * it adds or removes at most one request.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniGameSlotsLight : MonoBehaviour
{
    /// <summary>
    /// The first UISprite found among the children. It may be null, so every use is guarded.
    /// </summary>
    private UISprite	        m_glow_sprite               = null;
    Renderer                    m_cached_renderer           = null;
    const string				LIGHT_TRIGGER_TAG           = "LightTrigger";
    int                         m_light_enabled_counter     = 0;
    /// <summary>
    /// Pairs of source id and that source's last requested state, kept only for positive sources.
    /// </summary>
    List<Utility.Pair<int, bool>> m_trigger_ids             = new List<Utility.Pair<int, bool>>(2);

    private Renderer CachedRenderer
    {
        get
        {
            if (m_cached_renderer == (Renderer)null) {
                m_cached_renderer = GetComponent<Renderer>();
            }
            return m_cached_renderer;
        }
    }

    /// <summary>
    /// Start with the light off, whatever the prefab's state, so that the count of zero and the
    /// visuals match.
    /// </summary>
    public void Awake()
    {
        CachedRenderer.enabled = false;
        m_glow_sprite = gameObject.GetComponentInChildren<UISprite>();
        if (m_glow_sprite != null) {
            m_glow_sprite.gameObject.SetActive(false);
        }
    }

    public void set_light_enabled(bool is_enabled, int unique_source = 0)
    {
        // A source of 0 skips this bookkeeping, so enter and exit events just move the count by
        // one each.
        if (unique_source > 0) {
            bool trigger_earlier_in_the_chain = false;
            for (int i = 0; i < m_trigger_ids.Count; i++) {
                if (m_trigger_ids[i].First == unique_source) {
                    if (m_trigger_ids[i].Second != is_enabled) {
                        m_trigger_ids[i].Second = is_enabled;
                    } else {
                        // Example: source 5 asks for on twice in a row. The first call raises the
                        // count from 0 to 1, and this line drops the second call, so the count
                        // stays at 1.
                        return;//Same trigger, same behaviour. This trigger is after this one so this should be ignored.
                    }
                    trigger_earlier_in_the_chain = true;
                    break;
                }
            }
            if (!trigger_earlier_in_the_chain) {
                if (!is_enabled) {
                    // An off request from a source that was never switched on is dropped, so it
                    // cannot pull down requests from other sources.
                    return;//We didn't find the reference earlier & this turns it off.
                }
                m_trigger_ids.Add(new Utility.Pair<int, bool>(unique_source, is_enabled));
            }
        }
        // Example: two trigger colliders enter, so the count is 2. One exits, the count is 1 and
        // the light stays on.
        m_light_enabled_counter += is_enabled ? 1 : -1;
        CachedRenderer.enabled = (m_light_enabled_counter > 0);
        if (m_glow_sprite != null) {
            m_glow_sprite.gameObject.SetActive(m_light_enabled_counter > 0);
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(LIGHT_TRIGGER_TAG)) {
            set_light_enabled(true);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(LIGHT_TRIGGER_TAG)) {
            set_light_enabled(false);
        }
    }
}
