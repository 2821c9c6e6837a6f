using System;
using UnityEngine;

/// <summary>
/// Gets Instantiated to create a particle effect as a child of this object
/// </summary>
public class UIParticleHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject m_particle_system_object;

    private bool m_created;
    /// <summary>
    /// Null means nothing was requested before creation; the created system's own playing state is
    /// then adopted.
    /// </summary>
    private bool? m_active;

    public ParticleSystem ParticleSystem { get; private set; }

    public event Action on_particle_system_destroyed_event;
    public event Action<ParticleSystem> on_particle_system_created_event;

    private void Awake()
    {
        // Creation is deferred to the manager's queue, so ParticleSystem stays null for at least
        // one frame after Awake.
        UIParticleManager.Instance.queue_particle_system(this);
    }

    public void set_enabled(bool enable)
    {
        // Repeated requests for the same state are ignored; before creation the request is only
        // stored and applied in create_system.
        if (m_active.HasValue && m_active.Value == enable)
        {
            return;
        }

        m_active = enable;

        if (m_created)
        {
            if (ParticleSystem != null)
            {
                if (enable)
                {
                    ParticleSystem.Play(true);
                }
                else
                {
                    ParticleSystem.Pause(true);
                }
            }
            else
            {
            }
        }
        else
        {
        }
    }

    // called by the UIParticleManager when its free to do so, using multiple frames to queue the creation
    // to prevent hitching
    public void create_system()
    {
        if (ParticleSystem != null)
        {
        }

        // Set before instantiation so set_enabled calls made from created-event listeners go
        // straight to the system.
        m_created = true;

        GameObject system_obj = GameObject.Instantiate(m_particle_system_object, transform, false) as GameObject;
        ParticleSystem = system_obj.GetComponent<ParticleSystem>();

        if (ParticleSystem == null)
        {
            // A prefab without a ParticleSystem reports destroyed, so the manager's active count
            // goes back down.
            if (on_particle_system_destroyed_event != null)
            {
                on_particle_system_destroyed_event();
            }
            return;
        }
        else
        {
            // if user sets it active/inactive before we create
            if (!m_active.HasValue)
            {
                m_active = ParticleSystem.isPlaying;
            }
            else if (m_active.Value)
            {
                ParticleSystem.Play(true);
            }
            else
            {
                ParticleSystem.Pause(true);
            }
        }

        if (on_particle_system_created_event != null)
        {
            on_particle_system_created_event(ParticleSystem);
        }
    }

    // need to make sure we didnt leak an instance if this object is being destroyed within a in between this becoming
    // active and the next frame where the particle system gets created
    private void OnDestroy()
    {
        // Only a handler that actually made a system reports, matching the manager's increment.
        if (ParticleSystem != null && on_particle_system_destroyed_event != null)
        {
            on_particle_system_destroyed_event();
        }
    }
}
