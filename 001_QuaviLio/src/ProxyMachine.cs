/*
 * Stands in for whichever concrete Machine is currently loaded, forwarding Machine calls to
 * m_machine. set_machine disables the coin manager and unloads other loaders' cached resources. It
 * then loads the loader matching the id, takes its Machine component, routes that machine's
 * collider and drop-button events through this proxy's listeners, raises on_post_machine_set_event
 * and re-enables the coin manager. Some members return defaults when no machine is set; the rest
 * dereference m_machine directly and need set_machine to have succeeded.
 */
using System;
using System.Collections.ObjectModel;
using UnityEngine;

public class ProxyMachine : Machine {
    public event Action<Machine> on_post_machine_set_event;
    public event Action on_machine_closing_event;
    public event Action on_machine_close_event;
    
    /// <summary>
    /// True only between a successful set_machine and close_machine or shutdown.
    /// </summary>
    public override bool IsValid {
        get { return m_machine != null; }
    }
    
    public override string Identifier {
        // With no machine set, the guarded members return an empty identifier, the default drop
        // mode, false for FirstTimeInit and true for InitialLayoutUsesBoxColliders.
        get { return (m_machine == null ? string.Empty : m_machine.Identifier); }
    }
    
    public override AutoCoinDropper.DropMode AutodropMode {
        get { return (m_machine == null ? default(AutoCoinDropper.DropMode) : m_machine.AutodropMode); }
        set { if (m_machine != null) m_machine.AutodropMode = value; }
    }
    
    public override ReadOnlyCollection<LevelBonus> OrderedLevelUpBonuses {
        get { return m_machine.OrderedLevelUpBonuses; }
    }
    
    public override bool FirstTimeInit {
        get { return (m_machine == null ? false : m_machine.FirstTimeInit); }
        set { if (m_machine != null) m_machine.FirstTimeInit = value; }
    }
    
    public override bool InitialLayoutUsesBoxColliders {
        get { return (m_machine == null ? true : m_machine.InitialLayoutUsesBoxColliders); }
    }
    
    public override Plow Plow {
        get { return m_machine.Plow; }
    }
    
    private Machine m_machine = null;
    
    /// <summary>
    /// Collected in Awake from all children of the parent object, which can include loaders outside
    /// this object. The component therefore needs a parent, and Awake must run before set_machine
    /// or close_machine.
    /// </summary>
    private ResourceLoader[] m_machine_loaders;
    
    protected void Awake() {
        m_machine_loaders = transform.parent.gameObject.GetComponentsInChildren<ResourceLoader>();
    }
    
    /// <summary>
    /// Runs in this order: the closing event, the coin manager disabled, machine teardown, then the
    /// close event. The coin manager stays disabled until the next set_machine.
    /// </summary>
    public void close_machine() {
        if (on_machine_closing_event != null) {
            on_machine_closing_event();
        }
        
        s_coin_manager.IsMachineEnabled = false;
        
        // An empty id unloads every loader with a non-empty LoaderID and a cached resource.
        find_machine_and_deactivate_others(string.Empty);
        
        if (on_machine_close_event != null) {
            on_machine_close_event();
        }
    }
    
    /// <summary>
    /// machine_id should match a loader whose load returns an object with a Machine component,
    /// because the subscriptions below use m_machine without checking.
    /// </summary>
    public void set_machine(string machine_id) {
        
        s_coin_manager.IsMachineEnabled = false;
        
        find_machine_and_deactivate_others(machine_id);
        
        m_machine.on_collect_collider_event += on_collect_collider_listener;
        m_machine.on_gutter_collider_event += on_gutter_collider_listener;
        m_machine.on_drop_coin_button_event += on_drop_coin_button_listener;
        
        if (on_post_machine_set_event != null) {
            on_post_machine_set_event(m_machine);
        }
        
        // The coin manager is re-enabled only after post-set handlers have run, so coins are not
        // processed during the swap.
        s_coin_manager.IsMachineEnabled = true;
        
        MonoBehaviourSingleton<TapHereIndicator>.Instance.set_tap_here_button_active(true);
    }
    
    private void find_machine_and_deactivate_others(string machine_id) {
        
        // Handlers are detached before shutdown so that the departing machine's events stop
        // reaching this proxy.
        if (m_machine != null) {
            m_machine.on_collect_collider_event -= on_collect_collider_listener;
            m_machine.on_gutter_collider_event -= on_gutter_collider_listener;
            m_machine.on_drop_coin_button_event -= on_drop_coin_button_listener;
            
            m_machine.shutdown();
            m_machine = null;
        }
        
        int num_loaders = m_machine_loaders.Length;
        for (int i = 0; i < num_loaders; i++) {
            if (m_machine_loaders[i].LoaderID != machine_id) {
                GameObject gameObject = m_machine_loaders[i].CachedResource;
                if (gameObject != null) {
                    m_machine_loaders[i].unload();
                }
            }
        }
        
        // If several loaders share the id, the last successful one sets m_machine. A null load
        // returns at once and leaves m_machine null.
        for (int i = 0; i < num_loaders; i++) {
            if (m_machine_loaders[i].LoaderID == machine_id) {
                GameObject gameObject = m_machine_loaders[i].load();
                if (gameObject == null) {
                    return;
                }
                m_machine = gameObject.GetComponent<Machine>();
            }
        }
    }
    
    public override void init(SmartValue<float> barrier_duration, SmartValue<float> plow_speed_up_duration) {
        // Does nothing when no machine is set.
        if (m_machine == null) {
            return;
        }
        
        m_machine.init(barrier_duration, plow_speed_up_duration);
    }
    
    public override void setup_game_board() {
        m_machine.setup_game_board();
    }
    
    public override void startup() {
        m_machine.startup();
    }
    
    public override void shutdown() {
        // After this, members that do not check m_machine need set_machine again.
        m_machine.shutdown();
        m_machine = null;
    }
    
    public override void pause(bool on_off) {
        if (m_machine != null) {
            m_machine.pause(on_off);
        }
    }
    
    public override void raise_walls() {
        m_machine.raise_walls();
    }
    
    public override void speed_up_plow() {
        m_machine.speed_up_plow();
    }
    
    public override Transform get_named_transform(string transform_name) {
        return m_machine.get_named_transform(transform_name);
    }
    
    public override GameObject get_default_coin_prefab() {
        return m_machine.get_default_coin_prefab();
    }
    
    public override GameObject get_sparkling_default_coin_prefab() {
        return m_machine.get_sparkling_default_coin_prefab();
    }
    
    public override GameObject get_random_special_coin_prefab() {
        return m_machine.get_random_special_coin_prefab();
    }
    
    public override GameObject get_coin_prefab_from_type(string group_id, string item_id = null) {
        return m_machine.get_coin_prefab_from_type(group_id, item_id);
    }
    
    public override GameObject get_out_of_coins_dialog_prefab() {
        if (m_machine == null) {
            return null;
        }
        
        return m_machine.get_out_of_coins_dialog_prefab();
    }
    
    public override void show_hud_display() {
        m_machine.show_hud_display();
    }
    public override void hide_hud_display() {
        m_machine.hide_hud_display();
    }
    
    public override void on_num_coins_set_listener(int total_coins) {
        m_machine.on_num_coins_set_listener(total_coins);
    }
    
    public override void on_item_loaded_listener(ItemCollectable item) {
        m_machine.on_item_loaded_listener(item);
    }
    
    public override void on_silver_bonus_listener() {
        m_machine.on_silver_bonus_listener();
    }
    
    public override void on_spawn_special_listener() {
        m_machine.on_spawn_special_listener();
    }
    
    public override void on_coin_bonus_listener(int coin_count) {
        m_machine.on_coin_bonus_listener(coin_count);
    }
    
    public override void spawn_special() {
        m_machine.spawn_special();
    }
    
    public override ItemCollectable create_item(string group_id, string item_id) {
        return m_machine.create_item(group_id, item_id);
    }
    
    public override void load_items_on_field() {
        m_machine.load_items_on_field();
    }
    
    public override PremiumItem get_premium_item(string name) {
        if (m_machine != null) {
            return m_machine.get_premium_item(name);
        }
        return null;
    }
}
