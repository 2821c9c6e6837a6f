using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Refer to GIANT COIN BONUS ROUND in TDD for more info.
/// </summary>
public class CoinEffectGiant
    : MonoBehaviourSingleton<CoinEffectGiant>
{
    /// <summary>
    /// Static counter, so coroutine names stay unique across instances; it is post-incremented, so
    /// the first name ends in 0.
    /// </summary>
    private static uint s_coroutine_counter = 0;
    
    private static uint AutoIncrementCoroutineCounter
    {
        get
        {
            return s_coroutine_counter++;
        }
    }
    
    [SerializeField]
    private GameObject m_fx_for_giant_coin_bonus_coins;
    
    // This is an instance variable because the coroutine may need to be stopped early e.g. spamming "Z" to destroy the machine prematurely.
    private Queue<string> m_coroutine_queue = new Queue<string>();
    
    private const float GIANT_COIN_SPAWN_OBJECT_INTERVAL_IN_SEC = 0.25f;
    /// <summary>
    /// Three slots, left, right and centre, offset from the giant item spawn point as x and z.
    /// </summary>
    private static readonly Vector2[] BONUS_COINS_FROM_GIANT_COIN_OFFSETS = new Vector2[]{ new Vector2(-0.45f, 0.1f), new Vector2(0.45f, 0.1f), new Vector2(0.0f, 0.1f) };
    
    private void Awake()
    {
        MonoBehaviourSingleton<CoinEffectGiant>.Instance = this;
    }
    
    public void init()
    {
        StopwatchHelper.Start(string.Empty);
        MachineProxy.on_machine_close_event += on_machine_close_listener;
        StopwatchHelper.Stop(string.Empty);
    }

    public void apply()
    {
        // Assumes that this is called 1 second after drop has ended in the Prototype.
        
        if (MonoBehaviourSingleton<BonusSystem>.Instance.GiantCoinRewardChanceToSpawnPrize.get_random_chance(1.0f))
        {
            GameObject fx_prize = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_random_prize(
                MachineProxy.CurrentMachineIdentifier, 
                CollectionsManager.PrizeSpawnType.GiantCoinPrizeLineBonus, 
                PrizeLineType.Prize | PrizeLineType.Treasure, 
                Rarity.Common,
                false);
            
            Utility.instantiate_child_to_parent(m_fx_for_giant_coin_bonus_coins, fx_prize, false, false, false);
        }
        
        List<GameObject> spawned_coins = new List<GameObject>();
        spawn_bonus_special_coins_from_giant_coin(spawned_coins);
        
        foreach (GameObject coin in spawned_coins)
        {
            Utility.instantiate_child_to_parent(m_fx_for_giant_coin_bonus_coins, coin, false, false, false);
        }
    }
    
    private void spawn_bonus_special_coins_from_giant_coin(List<GameObject> spawned_coins_out)
    { 
        if (spawned_coins_out == null)
        {   
            return;
        }
        
        if (MonoBehaviourSingleton<BonusSystem>.Instance.GiantCoinRewardBonusSpecialCoins.Value == 0)
        {
            return; // Avoid playing sound..
        }

        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CoinGift);
        
        // Integer Random.Range excludes its upper bound, so the count runs from 0 to Value minus
        // one and never exceeds 2; a Value of 4 or more would overrun the three offsets.
        int num_bonus_specials_from_giant_coin = UnityEngine.Random.Range(0, MonoBehaviourSingleton<BonusSystem>.Instance.GiantCoinRewardBonusSpecialCoins.Value);
        
        for (int i = 0; i < num_bonus_specials_from_giant_coin; ++i)
        {
            GameObject coin_prefab = MachineProxy.CurrentMachine.get_random_special_coin_prefab();
            int giant_coin_position_offset_index = i;
            
            // A single coin goes to index 2, the centre slot, instead of the left slot at index 0.
            if (num_bonus_specials_from_giant_coin == 1)
            {
                // Can't use the random offset in this case because it will spawn awkwardly. Just spawn it in the last position.
                // This is a magic index that means the last slot.
                giant_coin_position_offset_index = 2;
            }
            
            Vector3 spawn_position = MachineProxy.CurrentMachine.get_named_transform("GiantItemSpawnTransform").position;
            
            spawn_position.x += BONUS_COINS_FROM_GIANT_COIN_OFFSETS[giant_coin_position_offset_index].x;
            spawn_position.z += BONUS_COINS_FROM_GIANT_COIN_OFFSETS[giant_coin_position_offset_index].y;
            
            Coin coin = Coin.spawn(
                coin_prefab, 
                spawn_position,
                MachineProxy.CurrentMachine.get_named_transform("ItemSpawnTransform").rotation, 
                Coin.CoinSpawnType.GiantCoinBonus, 
                true);
            
            if (coin != null)
            {
                spawned_coins_out.Add(coin.gameObject);
            }
        }
    }
    
    public void spawn_coins_after_earthquake()
    {       
        // Assumes that this is called something after Earthquake starts.
        // It gives us some nice lead time for the player to charge the slam.
        if (!MachineProxy.HasCurrentMachine)
        {
            return;
        }
        
        int extra_coins_after_earthquake = MonoBehaviourSingleton<BonusSystem>.Instance.ExtraCoinsAfterGiantBonus.Value;
        
        // Fixed start location; only x is randomised per coin, within -1 to 1.
        Vector3 spawn_location = new Vector3(-1, 1.5f, 1.4f);
        
        string method_name = "spawn_extra_bonus_coins_coroutine" + (AutoIncrementCoroutineCounter).ToString();
        m_coroutine_queue.Enqueue(method_name);
        CoroutineManager.Instance.start_coroutine(this, method_name, spawn_extra_bonus_coins_coroutine(extra_coins_after_earthquake, spawn_location));
    }
    
    private IEnumerator spawn_extra_bonus_coins_coroutine(int bonus_coins, Vector3 spawn_location)
    {   
        // The wait comes before each spawn, so the first coin appears after one interval and zero
        // coins still waits nothing.
        for (int i = 0; i < bonus_coins; ++i)
        {
            yield return new WaitForSeconds(GIANT_COIN_SPAWN_OBJECT_INTERVAL_IN_SEC);
            
            // Change the X to add a new random number.
            // Just do this once each new spawn.
            spawn_location.x = UnityEngine.Random.Range(-1.0f, 1.0f);
            
            spawn_coin_at_location(spawn_location);
        }
        
        // Dequeue is at the end of a run; the front name is removed, which assumes runs finish in
        // start order.
        m_coroutine_queue.Dequeue();
    }
    
    private void spawn_coin_at_location(Vector3 spawn_location)
    {
        Coin coin = Coin.spawn(
            MachineProxy.CurrentMachine.get_default_coin_prefab(), 
            spawn_location, 
            MachineProxy.CurrentMachine.get_named_transform("ItemSpawnTransform").rotation, 
            Coin.CoinSpawnType.GiantCoinBonus);
        
        if (coin != null)
        {
            coin.arrive_from_shower();
        }
    }
    
    private void on_machine_close_listener()
    {
        while (m_coroutine_queue.Count > 0)
        {
            string coroutine = m_coroutine_queue.Dequeue();
            CoroutineManager.Instance.stop_coroutine(this, coroutine);
        }
    }
}
