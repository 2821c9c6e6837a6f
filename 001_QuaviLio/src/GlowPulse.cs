/*
 * Pulses the alpha of a glow material on this object's renderer between a minimum and a maximum
 * over a fixed interval. Awake assigns the serialized material and keeps the renderer's own
 * material instance. set_glow_alpha writes to that instance through its "_Color" property, and
 * OnDestroy destroys it. The renderer's enabled state gates the effect: Update animates only while
 * the renderer is on, and Start turns it off on devices without vertex-lit shader support.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class GlowPulse : MonoBehaviour
{
    private const float DEFAULT_PULSE_INTERVAL = 1.75f;
    [SerializeField] private float m_pulse_interval = DEFAULT_PULSE_INTERVAL;
    [SerializeField] private float m_alpha_max = 0.5f;
    [SerializeField] private float m_alpha_min;
    [SerializeField] private Material m_glow_material;

    private Renderer m_renderer;
    private Material m_renderer_material;
    private Color m_glow_lighting = Utility.COLOR_CLEAR_WHITE;

    /// <summary>
    /// Compiled only into editor builds because of the Conditional attribute. A zero interval is
    /// reset to the default.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        if (m_glow_material == null)
            Debug.LogWarning("No material for glow pulse on " + gameObject.name);

        if (m_renderer == null)
            Debug.LogWarning("This gameobject doesn't have renderer: " + gameObject.name
                           + "\nGlow Pulse won't be functional");

        if (MathHelper.is_zero(m_pulse_interval))
        {
            Debug.Log("Pulse interval for glow value too small. Setting to default.");
            m_pulse_interval = DEFAULT_PULSE_INTERVAL;
        }
    }

    private void Awake()
    {
        m_renderer = GetComponent<Renderer>();
        m_renderer.material = m_glow_material;
        // Reading material gives the renderer's own copy of the assigned material, which is why
        // free_material destroys it.
        m_renderer_material = GetComponent<Renderer>().material;
    }

    private void Start()
    {
        if (!DeviceCapabilities.CanSupportVertexLitShaders)
            m_renderer.enabled = false;

        set_glow_alpha(0);
    }

    private void OnDestroy()
    {
        free_material();
    }

    private void OnDisable()
    {
        set_glow_alpha(0);
    }

    private void free_material()
    {
        m_renderer = null;

        if (m_renderer_material != null)
        {
            Object.Destroy(m_renderer_material);
            m_renderer_material = null;
        }
    }
	
    private void Update()
    {
        if (m_renderer.enabled)
        {
            // Produces a triangle wave. With the 1.75 s interval, Time.time 0 gives 1, 0.875 gives
            // 0 and 1.3125 gives 0.5, so alpha peaks at the start of each interval and is lowest
            // at its midpoint.
            float percentage = Mathf.Abs(((Time.time % m_pulse_interval) / m_pulse_interval - 0.5f) * 2);
            set_glow_alpha(Mathf.Lerp(m_alpha_min, m_alpha_max, percentage));
        }
    }

    public void enable_glow(bool is_enabled)
    {
        // Alpha is zeroed before disabling, because set_glow_alpha writes nothing once the
        // renderer is off.
        if (!is_enabled)
            set_glow_alpha(0);

		m_renderer.enabled = is_enabled;
    }

    private void set_glow_alpha(float alpha)
    {
        if (m_renderer != null && m_renderer.enabled)
        {
            // m_glow_lighting keeps its clear-white RGB, and only the alpha changes.
            m_glow_lighting.a = alpha;
            m_renderer_material.SetColor("_Color", m_glow_lighting);
        }
    }
}
