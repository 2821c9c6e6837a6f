using System;
using System.Collections;
using UnityEngine;

public class WidgetPlayerResource : MonoBehaviour
{
    [SerializeField] private PlayerResourceType m_resource_type;
    [SerializeField] private float m_frame_delta = 1;
    [SerializeField] private bool m_immediate_update_on_premium_decrease;
    [SerializeField] private float m_min_particle_time = 0.1f;
    [SerializeField] private float m_min_impact_time = 1;
    [SerializeField] private Transform m_flyoff_destination;
    [SerializeField] private Transform m_flyoff_text_origin;
    [SerializeField] private UITweener m_impact_tween;
    [SerializeField] private ParticleSystem[] m_impact_particles;
    [SerializeField] private TweenColor m_tween_text_color;
    [SerializeField] private UILabel m_label;

    private double m_display_value;
    private float m_remaining_particle_time;
    private float m_remaining_impact_time;
    private int m_pause_requests;
    private bool m_display_updating;
    private const double REQUIRED_DELTA = 0.2;

    public bool IsPaused { get { return m_pause_requests > 0; } }
    public PlayerResourceType PlayerResourceType { get { return m_resource_type; } }
    public Transform FlyoffDestination { get { return m_flyoff_destination; } }
    public Transform FlyoffTextOrigin { get { return m_flyoff_text_origin; } }
    public bool IsDisplayUpdating { get { return m_display_updating; } }

    // Pause display updating (display still updates while sources may be changing)
    public void pause(float pull_delay = -1)
    {
        // Cap to zero
        m_pause_requests = Mathf.Max(0, m_pause_requests + 1);
    }

    // Unpause the display (display continues to display updated values)
    public void unpause()
    {
        // Cap to zero
        m_pause_requests = Mathf.Max(0, m_pause_requests - 1);
    }

    // Update the display even if it's displaying
    public void refresh()
    {
        update_display(true);
    }

    // Tween the text color
    public void tween_text_color()
    {
        if (m_tween_text_color != null)
        {
            TweenHelper.Stop(m_tween_text_color);
            m_tween_text_color.enabled = true;
        }
    }

    // Tween the widget impact animation
    public void impact()
    {
        if (m_impact_tween != null)
        {
            TweenHelper.Stop(m_impact_tween);
            m_impact_tween.enabled = true;
        }
    }

    // Update all widgets after a change
    protected virtual void set_widgets()
    {
        if (m_label == null)
            return;

        int value_to_set = 0;

        // Update label is currently changing
        if (m_display_updating)
        {
            value_to_set = Convert.ToInt32(m_display_value);

            // Start particles
            if (m_impact_particles.Length > 0 && m_remaining_particle_time == m_min_particle_time && PlayerResourceManager.Instance.get_amount(m_resource_type) > m_display_value && !m_impact_particles[0].gameObject.activeSelf)
                NGUITools.SetActive(m_impact_particles, true);
            
            m_remaining_particle_time -= Time.deltaTime;
            m_remaining_impact_time -= Time.deltaTime;
        }
        // Update label to current resource amount
        else
        {
            value_to_set = PlayerResourceManager.Instance.get_amount(m_resource_type);
        }

        // Set the label
        m_label.text = value_to_set.ToString();
    }

    /// <summary>
    /// Immediate snaps to the current amount. Otherwise the value counts toward it over several
    /// frames.
    /// </summary>
    private void update_display(bool immediate)
    {
        if (immediate)
        {
            m_display_value = PlayerResourceManager.Instance.get_amount(m_resource_type);
            set_widgets();
        }
        else
        {
            StartCoroutine(change_display_coroutine());
        }
    }

    private IEnumerator change_display_coroutine()
    {
        // Failsafe (Should NEVER hit this)
        if (m_display_updating)
            yield break;

        m_display_updating = true;
        m_remaining_impact_time = m_min_impact_time;
        m_remaining_particle_time = m_min_particle_time;

        while (m_display_updating)
        {
            yield return null;

            // Stay paused until pause requests resolve
            if (IsPaused)
                continue;

            // Get difference between current display value and acutal value
            double display_value_target = PlayerResourceManager.Instance.get_amount(m_resource_type);
            double delta = display_value_target - m_display_value;

            // Make sure delta is always bigger than REQUIRED_DELTA, this is needed for rounding
            delta = Math.Max(REQUIRED_DELTA, Math.Abs(delta)) * Math.Sign(delta);

            // Increment display value
            m_display_value += delta * m_frame_delta * Time.deltaTime;

            // Display is close enough to target
            if (Math.Abs(delta) <= 0.01)
                m_display_updating = false;
            // Decrement display value + New value would be less than the display value target
            else if (delta < 0 && m_display_value < display_value_target)
                m_display_updating = false;
            // Increment display value + New value would be greater than the display value target
            else if (delta > 0 && m_display_value > display_value_target)
                m_display_updating = false;

            // Set display/widgets if updating stopped this loop
            if (m_display_updating == false)
                m_display_value = display_value_target;

            set_widgets();
        }

        // Extend particles and impact timers after the display finishes updating
        do
        {
            m_remaining_particle_time -= Time.deltaTime;

            if (m_remaining_particle_time <= 0)
                NGUITools.SetActive(m_impact_particles, false);
            
            m_remaining_impact_time -= Time.deltaTime;

            if (m_remaining_impact_time <= 0 && m_impact_tween != null && m_impact_tween.enabled)
                TweenHelper.Stop(m_impact_tween);

            yield return null;
        }
        while (m_remaining_particle_time > 0 || m_remaining_impact_time > 0);
    }

    // Update the view after a resource change
    private void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
    {
        if (!gameObject.activeInHierarchy)
            return;

        // Instant update premium currency change that subtracts
        if (m_resource_type == PlayerResourceType.PremiumCurrency && delta <= 0)
            update_display(m_immediate_update_on_premium_decrease);
        else
            update_display(false);
    }

    private void OnEnable()
    {
        NGUITools.SetActive(m_impact_particles, false);
        m_display_updating = false;

        if (m_impact_tween != null)
            TweenHelper.Stop(m_impact_tween);

        // State is reset on enable because a coroutine stopped by deactivation may have left
        // m_display_updating set.
        update_display(true);
    }

    private void OnDestroy()
    {
        PlayerResource.on_player_resource_changed_event -= on_player_resource_changed_listener;
    }

    private void Awake()
    {
        // The subscription lives from Awake to OnDestroy. The listener ignores events while the
        // object is inactive.
        PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
    }
}
