/*
 * Runs a saved queue of box effects. Each award raises a counter. While the counter is positive,
 * the box plays its open animation, spawns a batch of items one at a time with a force per slot,
 * plays its close animation, then lowers the counter and reopens if more awards are waiting.
 * Subclasses supply each item through spawn_item and may change NumItemsToSpawn and the save-key
 * prefix. The counter and the items left in the current batch are saved under per-machine keys on
 * every change, so load can resume an interrupted box once a machine is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class CoinEffectBox : MonoBehaviour
{
    // This information is saved with every incremment/decrement.
    private const string BOX_EFFECTS_COUNT_SAVE_KEY = "BoxEffectsCount";
    private const string ITEMS_REMAINING_SAVE_KEY = "ItemsRemaining";

    [SerializeField]
    private float m_spawn_interval = 0.15f;
    [SerializeField]
    private Vector3[] m_item_count_spawn_force;
    [SerializeField]
    private float m_initial_scale_factor = 1.0f;
    [SerializeField]
    private float m_final_scale_factor = 1.0f;
    [SerializeField]
    private float m_scale_duration = 1.0f;
    [SerializeField]
    private Animation m_box_animation;
    
    /// <summary>
    /// Number of awarded boxes not yet closed, counting the one that is open now; any positive
    /// value makes IsInProgress true.
    /// </summary>
    private int m_box_effect_counts = 0;
    /// <summary>
    /// Items still to spawn in the current box. After each decrement it also serves as the index
    /// into m_item_count_spawn_force.
    /// </summary>
    private int m_items_remaining = 0;
    /// <summary>
    /// Items whose scale tween is still running, mapped to their target scale, so machine closing
    /// can snap them to it.
    /// </summary>
    private Dictionary<Transform, Vector3> m_scaling_items = new Dictionary<Transform, Vector3>();
    
    private const string OPEN_ANIMATION_NAME = "Intro";
    private const string CLOSE_ANIMATION_NAME = "Exit";
    
    protected abstract GameObject spawn_item();
    protected const string SPAWN_POINT_TRANSFORM_NAME = "BoxSpawnTransform";
    
    /// <summary>
    /// Callers clamp this with Mathf.Min to the number of spawn forces, since each item needs its
    /// own force entry.
    /// </summary>
    public virtual int NumItemsToSpawn
    {
        get
        {
            return m_item_count_spawn_force.Length;
        }
    }
   
    public bool IsInProgress
    {
        get 
        {                    
            return m_box_effect_counts > 0;    
        }
    }
    
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    protected virtual void validity_checks()
    {
        if (m_box_animation == null)
        {
        }        
    }  
    
    protected virtual void Awake()
    {
    }
    
    /// <summary>
    /// Must run before any machine is set, because load is only reached through
    /// on_post_machine_set_event.
    /// </summary>
    public virtual void init()
    { 
        StopwatchHelper.Start(string.Empty);
        MachineProxy.on_post_machine_set_event += on_post_machine_set_listener;
        MachineProxy.on_machine_closing_event += on_machine_closing_listener;
        StopwatchHelper.Stop(string.Empty);
    }
    
    private void on_post_machine_set_listener(Machine obj, string load_type)
    {
        this.load();
    }  
    
    /// <summary>
    /// Counters are cleared in memory only. save is not called here, so the stored values remain
    /// for the next load.
    /// </summary>
    private void on_machine_closing_listener()
    {
        this.StopAllCoroutines();  
        
        if (this.IsInProgress)
        {
            m_box_animation.Play(CLOSE_ANIMATION_NAME);
        }
        
        foreach (KeyValuePair<Transform, Vector3> item in m_scaling_items)
        {
            Transform item_transform = item.Key;
            Vector3 final_scale = item.Value;
            
            if (item_transform != null)
            {
                item_transform.localScale = final_scale;
            }
        }
        
        m_scaling_items.Clear();
        m_box_effect_counts = 0;
        m_items_remaining = 0;
    }
    
    protected virtual string build_save_key(string suffix)
    {
        // Keys include the machine identifier, so each machine keeps its own box state, e.g.
        // "PrizeBox.<machine id>.ItemsRemaining".
        return string.Format("PrizeBox.{0}.{1}",  MachineProxy.CurrentMachineIdentifier, suffix);
    }
    
    public void load()
    {
        // Always wait for a machine to be set.
        if (!MachineProxy.HasCurrentMachine)
        {
            return;
        }
        
        m_box_effect_counts = SaveSystemHelper.get_int(build_save_key(BOX_EFFECTS_COUNT_SAVE_KEY), 0);
        m_items_remaining = SaveSystemHelper.get_int(build_save_key(ITEMS_REMAINING_SAVE_KEY), 0);
        
        // A waiting count with no items left is treated as a box whose batch was used up. It is
        // counted as done, and the item count is refilled for the next waiting box, if there is
        // one.
        if (m_box_effect_counts > 0 && m_items_remaining == 0)
        {   
            // The effect was awarded last time but the game terminated before getting saved at the first item spawned.
            m_box_effect_counts--;
            m_items_remaining = Mathf.Min(NumItemsToSpawn, m_item_count_spawn_force.Length);
            save();                     
        }
        
        // Resumes with the saved m_items_remaining, so an interrupted batch continues instead of
        // restarting.
        if (IsInProgress)
        {   
            // We tallied check and it appears we were in the middle of something before.
            StartCoroutine(open_box_coroutine());
        }
    }
    
    public void save()
    {
        // Always wait for a machine to be set.
        if (!MachineProxy.HasCurrentMachine)
        {
            return;
        }
        
        SaveSystemHelper.set_int(build_save_key(BOX_EFFECTS_COUNT_SAVE_KEY), m_box_effect_counts);
        SaveSystemHelper.set_int(build_save_key(ITEMS_REMAINING_SAVE_KEY), m_items_remaining);        
    }
    
    public void apply_effects()
    { 
        // Only the first award starts the open animation. Later awards during an open box just
        // raise the counter, and close_box_coroutine reopens for them. E.g. two quick calls give a
        // count of 2: open, close to 1, reopen, close to 0.
        if (!this.IsInProgress)
        {
            m_items_remaining = Mathf.Min(NumItemsToSpawn, m_item_count_spawn_force.Length);
            StartCoroutine(open_box_coroutine());
        }
        
        m_box_effect_counts++;
        save();
    }
    
    private IEnumerator open_box_coroutine()
    {
        if (!MachineProxy.HasCurrentMachine)
        {
            yield break;
        }
        
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.PrizeBox); // This could also be another sound if needed.
        m_box_animation.Play(OPEN_ANIMATION_NAME);

        // Polls once per frame until the animation stops, so spawning never overlaps the opening.
        while (m_box_animation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // After the box-opening animation has finished.
        StartCoroutine(spawn_items_coroutine());
    }
    
    private IEnumerator close_box_coroutine()
    {
        m_box_animation.Play(CLOSE_ANIMATION_NAME);

        while (m_box_animation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // After the box-exit animation has finished.
        m_box_effect_counts--;
        
        // The decrement above happens only after the exit animation, so a box counts as in
        // progress until it is fully closed. A remaining award reopens the box with a fresh batch.
        if (this.IsInProgress)
        {
            m_items_remaining = Mathf.Min(NumItemsToSpawn, m_item_count_spawn_force.Length);
            StartCoroutine(open_box_coroutine());
        } 
        
        save();
    }
    
    private void finish_spawning()
    {
        StartCoroutine(close_box_coroutine());
    }
    
    private IEnumerator spawn_items_coroutine()
    {
        if (m_item_count_spawn_force.Length <= 0)
        {
            yield break;
        }
                
        Transform spawn_point_transform = MachineProxy.CurrentMachine.get_named_transform(SPAWN_POINT_TRANSFORM_NAME);
        Vector3 spawn_point_position = spawn_point_transform.position;
        
        while (m_items_remaining > 0)
        {
            // The decrement is saved before the item is spawned, so resuming after a restart does
            // not spawn the same slot again.
            m_items_remaining--;
            save();
            
            GameObject item = spawn_item();
            
            if (item == null || item.GetComponent<Rigidbody>() == null)
            {
                // This is a sanity check to prevent infinite looping.
                // If the item does not exist or does not have a rigidbody, do not spawn the item.
                yield break;
            }
            
            item.transform.position = spawn_point_position;            
            // Forces are read from the end of the array toward index 0: with three items the
            // forces used are [2], [1], then [0].
            item.GetComponent<Rigidbody>().AddForce(m_item_count_spawn_force[m_items_remaining]);
            
            // The tween runs only when the two factors differ and the duration is positive.
            if (m_final_scale_factor != m_initial_scale_factor && m_scale_duration > 0.0f)
            {
                StartCoroutine(scale_item_coroutine(item));
            }
            
            yield return new WaitForSeconds(m_spawn_interval);
        }
          
        finish_spawning();
    }
    
    private IEnumerator scale_item_coroutine(GameObject item)
    {
        if (item == null)
        {
            yield break;
        }
        
        if (m_scale_duration <= 0.0f)
        {
            yield break;
        }
        
        float timer = 0.0f;
        Transform item_transform = item.transform;
        
        // Both scales are relative to the item's scale at spawn time, e.g. localScale 1 with
        // factors 0.5 and 1.5 gives a tween from 0.5 to 1.5.
        Vector3 initial_scale = item_transform.localScale * m_initial_scale_factor;
        Vector3 final_scale = item_transform.localScale * m_final_scale_factor;
        
        float inverse_scale_duration = 1.0f / m_scale_duration;
        Vector3 delta_scale = final_scale - initial_scale;
        
        m_scaling_items[item_transform] = final_scale;
        
        while (timer < m_scale_duration)
        {
            if (item == null || item.transform == null)
            {
                yield break;
            }
            
            // Linear interpolation by timer/duration. With the example above and a 1 s duration,
            // timer 0.5 gives scale 1.0. The last frame may stop short of 1, which is why
            // final_scale is set after the loop.
            item_transform.localScale = initial_scale + delta_scale * (timer * inverse_scale_duration);
            
            timer += Time.deltaTime;
            
            yield return new WaitForEndOfFrame();
        }
        
        if (item_transform != null)
        {
            item_transform.localScale = final_scale;
            // Removing the entry keeps machine closing from resizing an item whose tween already
            // ended.
            m_scaling_items.Remove(item_transform);
        }   
    }
}
