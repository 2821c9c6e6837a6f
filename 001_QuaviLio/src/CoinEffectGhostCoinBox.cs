/*
 * A box effect whose items are ghost coins. It registers itself as the shared instance on Awake
 * and saves its state under its own key prefix. It also makes each spawned coin passive: the coin
 * ignores drag and scale input and starts at rest with a configured rotation.
 */
using UnityEngine;

public class CoinEffectGhostCoinBox : CoinEffectBox
{
    [SerializeField]
    private Vector3 m_spawn_angle = MathHelper.VECTOR3_ZERO;
    
    private static SingletonObject<CoinEffectGhostCoinBox> m_singleton_object = new SingletonObject<CoinEffectGhostCoinBox>();
    
    public static CoinEffectGhostCoinBox Instance
    {
        get
        {
            return m_singleton_object.Instance;
        }
        
        private set
        {
            m_singleton_object.Instance = value;
        }
    }
    
    /// <summary>
    /// Returning 0 makes the base class set m_items_remaining to 0 whenever it opens or reloads
    /// this box, since Mathf.Min(0, n) is 0.
    /// </summary>
    public override int NumItemsToSpawn
    {
        get
        {
            return 0;
        }
    }
    
    protected override void Awake()
    {
        // Registers this component as the value returned by Instance.
        Instance = this;
        base.Awake();
    }
    
    protected override string build_save_key(string suffix)
    {
        // A separate prefix keeps the ghost box's saved counters apart from the prize box's for
        // the same machine.
        return string.Format("GhostCoinBox.{0}.{1}",  MachineProxy.CurrentMachineIdentifier, suffix);
    }
    
    protected override GameObject spawn_item()
    {
        // When the Ghost Mode is active, the player cannot hit anything so we will just spawn directly.
        GameObject ghost_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Ghost");
        Transform spawn_transform = MachineProxy.CurrentMachine.get_named_transform(SPAWN_POINT_TRANSFORM_NAME);
        Coin ghost_coin = Coin.spawn(ghost_prefab, spawn_transform.position, spawn_transform.rotation, Coin.CoinSpawnType.EffectBox);

        GameObject coin = ghost_coin != null ? ghost_coin.gameObject : null;

        if (coin != null)
        {
            // It is NOT supposed to receive any signal e.g.  ActivatorScale::on_drag_begin therefore these components should be removed.
            ActivatorScale coin_scale_activator = coin.GetComponent<ActivatorScale>();
            Object.Destroy(coin_scale_activator);
            
            // Resets the coin to the prefab's own scale, replacing whatever scale the spawned coin
            // had.
            coin.transform.localScale = ghost_prefab.transform.localScale;
            
            ActivatorDrag coin_drag_activator = coin.GetComponent<ActivatorDrag>();
            
            if (coin_drag_activator != null)
            {
                coin_drag_activator.terminate();
            }
       
            coin.GetComponent<Rigidbody>().velocity = MathHelper.VECTOR3_ZERO;
            coin.transform.localRotation = Quaternion.Euler(m_spawn_angle);
        }
        
        // Returns null when Coin.spawn fails, which ends the base class's spawn loop.
        return coin;
    }
}
