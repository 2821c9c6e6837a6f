using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A singleton that manages the creation of particle systems, we want to spread the instantiation cost among
/// many frames, so we queue of the call to "create" the particles and do it at a certain rate
/// </summary>
public class UIParticleManager : Singleton<UIParticleManager>
{
    /// <summary>
    /// At 1, one handler is created each frame. Raising it to 3 creates one every third frame.
    /// </summary>
    private const int NUM_FRAMES_BETWEEN_CREATE_CALLS = 1;

    // make a member for optimization (garbage collection doesnt each time there is a yield)
    private readonly YieldInstruction YIELD_INSTRUCTION = new WaitForEndOfFrame();

    Queue<UIParticleHandler> m_creator_queue = new Queue<UIParticleHandler>();
    bool m_coroutine_active;
    int m_frame_counter;

    public int NumSystemsActive { get; private set; } // information only, doesnt mean its still playing

    public void queue_particle_system(UIParticleHandler creator)
    {
        m_creator_queue.Enqueue(creator);

        // The flag stops a second coroutine from starting while the queue is being drained.
        if (!m_coroutine_active)
        {
            CoroutineManager.Instance.start_coroutine(new object(), "particle_creation_queue_coroutine", particle_creation_queue_coroutine());
        }
    }

    // coroutine that handles creating the particle systems at spread out times hence this bool is true if were creating a queue
    private System.Collections.IEnumerator particle_creation_queue_coroutine()
    {
        m_coroutine_active = true;

        while (m_creator_queue.Count > 0)
        {
            yield return YIELD_INSTRUCTION;

            m_frame_counter++;

            if (m_frame_counter >= NUM_FRAMES_BETWEEN_CREATE_CALLS)
            {
                m_frame_counter = 0;

                // need to verify that this UIParticleHandler hasnt been destroyed before we get to it
                UIParticleHandler handler = null;
                // Handlers destroyed while waiting compare equal to null in Unity and are skipped,
                // so a destroyed handler costs no extra frame.
                while (handler == null && m_creator_queue.Count > 0)
                {
                    handler = m_creator_queue.Dequeue();
                }

                if (handler != null)
                {
                    NumSystemsActive++;
                    // Subscribed before create_system, because creation can raise the destroyed
                    // event at once when the prefab has no ParticleSystem.
                    handler.on_particle_system_destroyed_event += on_particle_system_destroyed_listener;
                    handler.create_system();
                }
            }
        }

        m_coroutine_active = false;
    }

    private void on_particle_system_destroyed_listener()
    {
        // Never drops below zero.
        if (NumSystemsActive <= 0)
        {
            return;
        }
        NumSystemsActive--;
    }
}
