/*
 * Base for premium items whose effect launches a burst of physics objects from a spawn point.
 * apply_effects starts spawn_items_coroutine, which asks the subclass for each object through
 * spawn_item, places and pushes it, and optionally starts a scale tween for it. It waits
 * m_spawn_interval between objects and calls finish_spawning at the end. Subclasses supply
 * spawn_item; the base version returns null, which ends the burst at once.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public abstract class BonusItemSpawner : PremiumItem
{
    [SerializeField] protected Transform m_spawn_point;

    [SerializeField] private Vector3 m_spawn_force = Utility.VECTOR3_ZERO;

    [SerializeField] private int m_num_items_to_spawn = 1;

    /// <summary>
    /// Applied cumulatively per object: with 0.5 and 3 objects, the forces are 1, 0.5 and 0.25
    /// times m_spawn_force.
    /// </summary>
    [SerializeField] private float m_spawn_force_multiplier = 1f;

    [SerializeField] private float m_spawn_interval = 0.15f;

    [SerializeField] private float m_initial_scale_factor = 1f;

    [SerializeField] private float m_final_scale_factor = 1f;

    [SerializeField] private float m_scale_duration = 1f;

    [Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        if (m_spawn_point == null)
        {
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public override void apply_effects()
    {
        StartCoroutine(spawn_items_coroutine());
    }

    protected IEnumerator spawn_items_coroutine()
    {
        if (m_num_items_to_spawn <= 0)
        {
            yield break;
        }
        var items = new GameObject[m_num_items_to_spawn];
        var force_multiplier = 1f;
        for (var i = 0; i < m_num_items_to_spawn; i++)
        {
            var item = spawn_item();
            // A missing object or rigidbody ends the coroutine here, so finish_spawning is not
            // called for that burst.
            if (item == null || item.rigidbody == null)
            {
                yield break;
            }
            item.transform.position = m_spawn_point.position;
            item.rigidbody.AddForce(m_spawn_force * force_multiplier);
            if (m_final_scale_factor != m_initial_scale_factor && m_scale_duration > 0f)
            {
                StartCoroutine(scale_item_coroutine(item));
            }
            force_multiplier *= m_spawn_force_multiplier;
            items[i] = item;
            yield return new WaitForSeconds(m_spawn_interval);
        }
        finish_spawning();
    }

    protected virtual GameObject spawn_item()
    {
        return null;
    }

    protected virtual void finish_spawning()
    {
    }

    /// <summary>
    /// Interpolates linearly over m_scale_duration seconds, from the object's starting localScale
    /// times m_initial_scale_factor to that scale times m_final_scale_factor. Example: scale 1,
    /// factors 0.5 and 1, and duration 1 give 0.75 at 0.5 s. Because the first step runs inside
    /// StartCoroutine, the object takes its initial scale before the spawner's next yield.
    /// </summary>
    private IEnumerator scale_item_coroutine(GameObject item)
    {
        if (item == null)
        {
            yield break;
        }
        if (m_scale_duration <= 0f)
        {
            yield break;
        }
        var timer = 0f;
        var item_transform = item.transform;
        var initial_scale = item_transform.localScale*m_initial_scale_factor;
        var final_scale = item_transform.localScale*m_final_scale_factor;
        var inverse_scale_duration = 1f/m_scale_duration;
        var delta_scale = final_scale - initial_scale;
        while (timer < m_scale_duration)
        {
            if ((item == null) || (item.transform == null))
            {
                yield break;
            }
            item_transform.localScale = initial_scale + delta_scale*(timer*inverse_scale_duration);
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Set exactly at the end, because the loop stops once timer passes the duration and may
        // never reach the full factor.
        item_transform.localScale = final_scale;
    }
}
