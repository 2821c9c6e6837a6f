/*
 * Drops four coins in a fixed fan around the machine's giant spawn point. On the first machine,
 * slots take items from a configured tutorial list in order. The position in that list is loaded
 * at init and written whenever the game saves. Other slots pick distinct indices for silver coins
 * and fill the rest with special coins, avoiding repeats where possible.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinEffectGift : MonoBehaviourSingleton<CoinEffectGift>
{
    private const int NUM_OF_COINS_PER_GIFT_COIN_EFFECT = 4;
    /// <summary>
    /// Passed to the random helper as a count of distinct indices, not used as an index itself.
    /// </summary>
    private const int MIN_NUM_SILVER_COINS_PER_GIFT_COIN_EFFECT = 2; // Hard-coded per game spec, 0-3 index should have at least 2 silver coins. 
    
    private const string FTUE_ITEM_INDEX_SAVE_KEY = "CoinEffectGift::FTUEItemIndex";
    
    /// <summary>
    /// One x/z offset per coin, matched by loop index; validity_checks compares this length to the
    /// coin count.
    /// </summary>
    private static readonly Vector2[] GIFT_COIN_EFFECT_COIN_OFFSETS = new Vector2[]{ 
        new Vector2(-1.0f, 0.55f), 
        new Vector2(-0.35f, 0.1f), 
        new Vector2(0.35f, 0.1f), 
        new Vector2(1.0f, 0.55f) 
    };
    
    [SerializeField]
    private ItemCollectableID[] m_ftue_items;
    
    /// <summary>
    /// Next entry of m_ftue_items to use. It keeps advancing across calls and is persisted.
    /// </summary>
    private int m_ftue_item_index;
    
    public void init()
    {
        StopwatchHelper.Start(string.Empty);
        load();
        Main.on_before_save_event += on_before_save_listener;
        StopwatchHelper.Stop(string.Empty);
    }
    
    public void apply()
    {
        if (!MachineProxy.HasCurrentMachine)
        {
            return;
        }
        
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CoinGift);

        List<int> random_silver_coin_indices = null;
        
        Transform item_spawn_transform = MachineProxy.CurrentMachine.get_named_transform("ItemSpawnTransform");
        
        List<GameObject> already_spawned_coins = new List<GameObject>();
        
        for (int i = 0; i < NUM_OF_COINS_PER_GIFT_COIN_EFFECT; ++i)
        {
            Vector3 spawn_position = MachineProxy.CurrentMachine.get_named_transform("GiantItemSpawnTransform").position;
            spawn_position.x += GIFT_COIN_EFFECT_COIN_OFFSETS[i].x;
            spawn_position.z += GIFT_COIN_EFFECT_COIN_OFFSETS[i].y;

            // FTUE-specific coin spawn.
            if (m_ftue_items.is_index_valid(m_ftue_item_index)
                && MachineProxy.CurrentMachine.MachineType == MachineType.First)
            {
                // The tutorial index is checked per slot, so one call can mix tutorial and
                // standard coins. With six tutorial items, the first call uses entries 0-3 and the
                // second uses 4 and 5, then two standard coins.
                GameObject coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab(m_ftue_items[m_ftue_item_index++]);
                Coin.spawn(coin_prefab, spawn_position, item_spawn_transform.rotation, Coin.CoinSpawnType.GiftEffect);
            }
            
            // Standard spawn.
            else
            {
                if (random_silver_coin_indices == null)
                {
                    // Drawn at most once per call, and only when a standard slot is reached.
                    random_silver_coin_indices = Utility.get_random_unique_numbers_from_range(MIN_NUM_SILVER_COINS_PER_GIFT_COIN_EFFECT, 0, 3);
                }
                
                bool is_silver_coin = false;
                
                foreach (int silver_index in random_silver_coin_indices)
                {
                    if (silver_index == i)
                    {
                        is_silver_coin = true;
                        break;
                    }
                }
                
                GameObject silver_coin_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Silver");
                
                // Without a silver prefab on this machine, every standard slot gets a special
                // coin.
                if (silver_coin_prefab == null) // Fail-safe.
                {
                    is_silver_coin = false;
                }
                
                GameObject coin_prefab = silver_coin_prefab;
                
                if (!is_silver_coin) // If it's not silver, spawn a special coin.
                {
                    // Try up to 10 times to get a different special coin than the ones we had already spawned earlier.
                    for (int kk = 0; kk < 10; ++kk)
                    {
                        // The list tracks prefabs, not spawned coins. If all ten draws repeat, the
                        // last drawn prefab is used anyway.
                        coin_prefab = MachineProxy.CurrentMachine.get_random_special_coin_prefab();
                        
                        if (!already_spawned_coins.Contains(coin_prefab))
                        {
                            already_spawned_coins.Add(coin_prefab);
                            break;
                        }
                    }
                }

                Coin.spawn(coin_prefab, spawn_position, item_spawn_transform.rotation, Coin.CoinSpawnType.GiftEffect);
            }    
        }                
    }
    
    private void save()
    {
        // Only the tutorial index is persisted, and it is written from on_before_save_event, not
        // each time it changes.
        SaveSystemHelper.set_int(FTUE_ITEM_INDEX_SAVE_KEY, m_ftue_item_index);
    }
    
    private void load()
    {
        m_ftue_item_index = SaveSystemHelper.get_int(FTUE_ITEM_INDEX_SAVE_KEY, 0);
    }
    
    private void on_before_save_listener()
    {
        save();
    }
    
    /// <summary>
    /// Because of the Conditional attribute, calls to this are compiled only in editor builds.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {        
        if (GIFT_COIN_EFFECT_COIN_OFFSETS.Length != NUM_OF_COINS_PER_GIFT_COIN_EFFECT)
        {
            Debug.LogError("CoinEffectGift: GIFT_COIN_EFFECT_COIN_OFFSETS.Length != NUM_OF_COINS_PER_GIFT_COIN_EFFECT!");
        }
    }
}
