/*
 * A box effect whose items are random prizes. It registers itself as the shared instance and
 * raises an event for every item the base class requests. Each prize is detached from drag input,
 * stopped, and given a particle effect that travels with it.
 */
using UnityEngine;

public class CoinEffectPrizeBox : CoinEffectBox
{
    private static SingletonObject<CoinEffectPrizeBox> m_singleton_object = new SingletonObject<CoinEffectPrizeBox>();
     
    [SerializeField]
    private ParticleSystem m_particle_system_prefab;
       
    public static CoinEffectPrizeBox Instance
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
    /// Raised once per requested item, before the prize is chosen, even if spawning then returns
    /// null.
    /// </summary>
    public static event System.Action on_prize_box_activated_event = null;
    
    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    protected override void validity_checks()
    {
        if (m_particle_system_prefab == null)
        {
        }
    }
    
    protected override string build_save_key(string suffix)
    {
        // Uses the same format as the base class, so prize box state is stored under
        // "PrizeBox.<machine id>.<suffix>".
        return string.Format("PrizeBox.{0}.{1}",  MachineProxy.CurrentMachineIdentifier, suffix);
    }
  
    protected override GameObject spawn_item()
    {
        // Called whenever an item needs to be spawned by the base class for this effect.
        if (on_prize_box_activated_event != null)
        {
            on_prize_box_activated_event();
        }

        GameObject prize = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_random_prize(
            MachineProxy.CurrentMachineIdentifier, 
            CollectionsManager.PrizeSpawnType.BonusItemPrizeBox, 
            PrizeLineType.Prize | PrizeLineType.Treasure, 
            Rarity.Common,
            false);
        
        if (prize != null)
        {
            ActivatorDrag prize_drag_activator = prize.GetComponent<ActivatorDrag>();

            if (prize_drag_activator != null)
            {
                prize_drag_activator.terminate();
            }

            // Zeroing the velocity means the base class's spawn force acts on a body starting at
            // rest.
            prize.GetComponent<Rigidbody>().velocity = MathHelper.VECTOR3_ZERO;

            Transform prize_transform = prize.transform;
            ParticleSystem prize_particles = Object.Instantiate(m_particle_system_prefab, prize_transform.position, prize_transform.rotation) as ParticleSystem;
            
            if (prize_particles != null)
            {
                // Parenting makes the particles follow the prize as it moves.
                prize_particles.transform.parent = prize_transform;
            }
        }
        
        return prize;
    }
}
