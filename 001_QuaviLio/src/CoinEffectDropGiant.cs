/*
 * Drops giant coins onto the current machine. apply waits a short delay and then calls
 * apply_immediately. apply_immediately plays the falling sound, waits a platform-specific time,
 * spawns the giant coin at the machine's giant spawn point, then gives it a forward push followed
 * by a speed boost and a random spin. Each coroutine runs through CoroutineManager under a unique
 * name that is also pushed onto one of two queues, so machine closing can stop every pending one
 * by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Refer to GIANT COIN BONUS ROUND in TDD for more info.
/// </summary>
public class CoinEffectDropGiant
    : Singleton<CoinEffectDropGiant>
{
    private const float GIANT_COIN_SPAWN_INITIAL_TZ_VELOCITY = 1.1f;
    private const float GIANT_COIN_SPAWN_INITIAL_VELOCITY_DURATION = 0.1f;
    private const float GIANT_COIN_SPAWN_SPEED_BOOST = 0.2f;    
    private const float GIANT_COIN_SPAWN_ANGULAR_VELOCITY = 30.0f;
    private const float GIANT_COIN_SPAWN_SFX_DELAY = 1.0f;
    private const float GIANT_COIN_SPAWN_SFX_DELAY_IPHONE = 1.6f;
    private const float GIANT_COIN_SPAWN_DELAY = 0.25f;
    
    /// <summary>
    /// Shared by apply and apply_immediately, so names are unique across both queues. With no other
    /// calls in between, the first apply yields "drop_giant_coin_coroutine1" and its spawn
    /// "spawn_giant_coin_coroutine2".
    /// </summary>
    private uint m_coroutine_counter = 0;
    
    private System.Collections.Generic.Queue<string> m_apply_coroutine_queue = new System.Collections.Generic.Queue<string>();
    private System.Collections.Generic.Queue<string> m_apply_immediately_coroutine_queue = new System.Collections.Generic.Queue<string>();
    
    public void init()
    {
        StopwatchHelper.Start(string.Empty);
        MachineProxy.on_machine_close_event += on_machine_close_listener;
        StopwatchHelper.Stop(string.Empty);
    }
    
    public void apply()
    {
        m_coroutine_counter++;
        
        string method_name = "drop_giant_coin_coroutine" + m_coroutine_counter.ToString();
        m_apply_coroutine_queue.Enqueue(method_name);
        // The queue is passed in so the coroutine can remove one entry when it ends.
        CoroutineManager.Instance.start_coroutine(this, method_name, drop_giant_coin_coroutine(m_apply_coroutine_queue));
    }
    
    private IEnumerator drop_giant_coin_coroutine(Queue<string> coroutine_queue)
    {
        yield return new WaitForSeconds(GIANT_COIN_SPAWN_DELAY);
        
        apply_immediately();
        
        // Removes the front entry once apply_immediately has run.
        coroutine_queue.Dequeue();
    }
    
    public void apply_immediately()
    {
        // Without a machine, nothing is queued or started.
        if (!MachineProxy.HasCurrentMachine)
        {
            return;
        }
        
        m_coroutine_counter++;
        
        string method_name = "spawn_giant_coin_coroutine" + m_coroutine_counter.ToString();
        m_apply_immediately_coroutine_queue.Enqueue(method_name);
        CoroutineManager.Instance.start_coroutine(this, method_name, spawn_giant_coin_coroutine(m_apply_immediately_coroutine_queue));
    }
    
    private IEnumerator spawn_giant_coin_coroutine(Queue<string> coroutine_queue)
    {
        GameObject prefab_giant = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Giant");
        // Every exit path removes one entry, so each started spawn coroutine takes exactly one
        // entry off its queue.
        if (prefab_giant == null)
        {
            coroutine_queue.Dequeue();
            yield break;
        }
        
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.GiantCoinFalling);
        
        // Lets the falling sound play before the coin appears: 1.6 s on iPhone, 1.0 s elsewhere.
        if (Platforms.platform == Platform.iPhone) 
        {
            yield return new WaitForSeconds(GIANT_COIN_SPAWN_SFX_DELAY_IPHONE);
        }
        else
        {
            yield return new WaitForSeconds(GIANT_COIN_SPAWN_SFX_DELAY);
        }
        
        Transform giant_item_spawn_transform = MachineProxy.CurrentMachine.get_named_transform("GiantItemSpawnTransform");
        Coin coin = Coin.spawn(
            prefab_giant, 
            giant_item_spawn_transform.position, 
            giant_item_spawn_transform.rotation, 
            Coin.CoinSpawnType.Normal);
        
        if (coin == null)
        {
            coroutine_queue.Dequeue();
            yield break;
        }
        
        Rigidbody giant_coin_rigid_body = coin.GetComponent<Rigidbody>();
        Vector3 new_velocity = giant_coin_rigid_body.velocity;
        // Only the z component is overwritten; x and y keep the values the spawned coin already
        // has.
        new_velocity.z = GIANT_COIN_SPAWN_INITIAL_TZ_VELOCITY;
        giant_coin_rigid_body.velocity = new_velocity;
        
        yield return new WaitForSeconds(GIANT_COIN_SPAWN_INITIAL_VELOCITY_DURATION);
        
        // The coin may be destroyed during the wait, so the boost and spin are applied only if its
        // body still exists.
        if (giant_coin_rigid_body != null)
        {
            new_velocity = giant_coin_rigid_body.velocity;
            new_velocity.z += GIANT_COIN_SPAWN_SPEED_BOOST;
            giant_coin_rigid_body.velocity = new_velocity;
            Vector3 new_angular_velocity = giant_coin_rigid_body.angularVelocity;
            // Random.Range with ints excludes the upper bound and returns 0 or 1, so the spin is
            // +30 or -30 with equal odds.
            new_angular_velocity.z = UnityEngine.Random.Range(0,2) == 0 ? GIANT_COIN_SPAWN_ANGULAR_VELOCITY : -GIANT_COIN_SPAWN_ANGULAR_VELOCITY;
            giant_coin_rigid_body.angularVelocity = new_angular_velocity;
        }
        
        coroutine_queue.Dequeue();
        
        yield break;
    }
    
    private void on_machine_close_listener()
    {
        // Drains both queues and stops each named coroutine, so no delayed coin appears after the
        // machine closes.
        while (m_apply_coroutine_queue.Count > 0)
        {
            string coroutine = m_apply_coroutine_queue.Dequeue();
            CoroutineManager.Instance.stop_coroutine(this, coroutine);
        }
        
        while (m_apply_immediately_coroutine_queue.Count > 0)
        {
            string coroutine = m_apply_immediately_coroutine_queue.Dequeue();
            CoroutineManager.Instance.stop_coroutine(this, coroutine);
        }
    }
}
