using System;
using UnityEngine;

/// <summary>
/// Class which acts as a static accessor for the current machine (the dozer).
/// </summary>
public class MachineProxy : MonoBehaviourSingleton<MachineProxy>
{
    /// <summary>
    /// Players below this level never get a machine swap; change_machine returns early for them.
    /// </summary>
    public const int LOWEST_DOZER_UNLOCK_LEVEL = 25;

    #region Events
    #region Internal Event Declarations
    /// <summary>
    /// Called when the machine is set.
    /// </summary>
    public static event Action<Machine, string> on_post_machine_set_event;
    public static event Action on_machine_closing_event;
    /// <summary>
    /// Post close event primarily for restoring dropbutton. 
    /// Only vanilla handled this event. 
    /// Machine type check is required for extensions.
    /// </summary>
    public static event Action on_machine_close_event;
    #endregion
    #endregion // Events

    #region State Properties
    // Multiple classes need to know if the dozer machine has been loaded.
    // E.g., the machine needs the dozer loaded so it can take a snapshot,
    // and the dozer needs to know when the machine has loaded before it
    // can chain shake offs.
    public static bool IsMachineLoaded { get; private set; }
    #endregion // State Properties

    #region Public
    #region Public Methods
    /// <summary>
    /// Swaps to the first machine in MachineInfoData whose ID differs from the current one, so with
    /// two machines it toggles between them. Vanilla platform only.
    /// </summary>
    public void change_machine()
    {
        if (!Platforms.IsVanilla)
        {
            return;
        }
        if (Progression.Instance.CurrentLevel < LOWEST_DOZER_UNLOCK_LEVEL)
        {
            // below this level, machine hasn't been unlocked yet
            return;
        }
        // Stays null if every entry matches the current machine or the list is empty; load_machine
        // then finds no loader and leaves no machine set.
        string next_machine_id = null;
        foreach (MachineInfoData machine in MachineInfo.Instance.MachineInfoData)
        {
            // With no machine loaded, the first entry is chosen.
            if (m_current_machine != null && m_current_machine.Identifier == machine.MachineID)
            {
                continue;
            }
            next_machine_id = machine.MachineID;
            break;
        }
        // Close must come first so the closing events fire and IsMachineLoaded drops before the
        // new load.
        close_machine();
        load_machine(next_machine_id, "NewHUDMenu");
    }
    
    /// <summary>
    /// Closes the current machine, if there is one. Only extensions should call this on platforms other than Vanilla.
    /// </summary>
    public void close_machine() {
        // Listeners see the old machine still set, because this fires before it is shut down.
        if (on_machine_closing_event != null) {
            on_machine_closing_event();
        }
        // Cleared before teardown so nothing reads the flag as true while the machine is being
        // destroyed.
        IsMachineLoaded = false;
        // No loader is expected to have this ID, so every cached machine is unloaded and none is
        // loaded.
        find_machine_and_deactivate_others("Unloaded");
        if (on_machine_close_event != null)
        {
            on_machine_close_event();
        }
    }

    /// <summary>
    /// Loads the machine with the supplied identifier.
    /// </summary>
    /// <param name="machine_id">Machine_id.</param>
    public void load_machine(string machine_id, string load_source) {
        // Kept false while listeners run; it is set only after on_post_machine_set_event returns.
        IsMachineLoaded = false;
        // Pooled coins belong to the old machine and are dropped before it is unloaded.
        Coin.clear_coin_pool();
        find_machine_and_deactivate_others(machine_id);
        // Broadcast message that the machine has been loaded.
        if (on_post_machine_set_event != null) {
            // Passes null for the machine when the ID matched no loader or its load returned null.
            on_post_machine_set_event(m_current_machine, load_source);
        }
        // False when the load failed, so a bad ID leaves IsMachineLoaded false.
        IsMachineLoaded = HasCurrentMachine;
        (m_current_machine_index as NamedValueInt).set_value(m_current_machine == null ? (int)MachineType.None : (int)m_current_machine.MachineType);
    }
    #endregion // Public Methods

    #region Properties
    public static bool HasCurrentMachine
    {
        get { return CurrentMachine != null; }
    }
    /// <summary>
    /// Returns the Machine script attached to the current machine.
    /// </summary>
    public static Machine CurrentMachine
    {
        get
        {
            return MonoBehaviourSingleton<MachineProxy>.Instance.m_current_machine;
        }
    }

    /// <summary>
    /// Returns the name of the active machine as a string.
    /// </summary>
    public static string CurrentMachineIdentifier {
        get {
            // Falls back to the same "Unloaded" string that close_machine uses as a load ID.
            return HasCurrentMachine ? CurrentMachine.Identifier : "Unloaded";
        }
    }

    /// <summary>
    /// Returns the name enum of the active machine.
    /// </summary>
    public static MachineNames CurrentMachineNameEnum {
        get {
            if (HasCurrentMachine) {
                return CurrentMachine.MachineNameEnum;
            }
            // Returns Invalid rather than throwing when no machine is loaded.
            return MachineNames.Invalid;
        }
    }

    /// <summary>
    /// Indicates whether the machine should drop coins automatically.
    /// </summary>
    public static bool IsAutodropOn {
        get {
            // With no machine loaded, autodrop reads as off.
            return HasCurrentMachine ? CurrentMachine.IsAutodropOn : false;
        }
    }
    #endregion // Properties

    #endregion // Public

    #region Private
    #region Unity Messages
    private void Awake()
    {
        // Sets the singleton instance before any other script's Start can read CurrentMachine.
        MonoBehaviourSingleton<MachineProxy>.Instance = this;
        // Retrieve all the resource loaders associated with each machine variant.
        // They're all children of the loader object, so we just go up a level and
        // dig through for all components of the appropriate type.
        m_machine_loaders = transform.parent.gameObject.GetComponentsInChildren<ResourceLoader>();

        // Stores the loaded MachineType as an int, with 0 as the initial value until a load sets
        // it.
        m_current_machine_index = NamedValueRegistry.Root.set_int("Machine.MachineIndex", 0);
    }
    #endregion // Unity Messages

    #region Private Methods
    /// <summary>
    /// Finds the machine with the specified identifier and deactivates the others.
    /// </summary>
    /// <param name="machine_id">Machine_id.</param>
    private void find_machine_and_deactivate_others(string machine_id) {
        // Get rid of the current machine first, if there is one.
        if (m_current_machine != null) {
            // Shutdown runs before unloading so the machine can tear down while its resource is
            // still alive.
            m_current_machine.shutdown();
            m_current_machine = null;
        }
        // Get rid of all the other machines so there aren't any multiple machine bugs hiding.
        int machine_count = m_machine_loaders.Length;
        for (int i = 0; i < machine_count; i++) {
            // Unloads every other loader with a cached resource, so at most the requested machine
            // stays resident.
            if (m_machine_loaders[i].LoaderID != machine_id) {
                GameObject machine_obj = m_machine_loaders[i].CachedResource;
                if (machine_obj != null) {
                    m_machine_loaders[i].unload();
                }
            }
        }
        // Load and set the new machine
        for (int i = 0; i < machine_count; i++) {
            if (m_machine_loaders[i].LoaderID == machine_id) {
                // If the load returns null, m_current_machine stays null and no machine is set.
                GameObject machine_obj = m_machine_loaders[i].load();
                if (machine_obj == null) {
                    return;
                }
                m_current_machine = machine_obj.GetComponent<Machine>();
                if (DebugMenuDisplay.Instance != null)
                {
                    // The debug menu may not exist yet; it is initialized late in Main's deferred
                    // initializations.
                    DebugMenuDisplay.Instance.add_current_state("Machine", CurrentMachineIdentifier);
                }
                break;
            }
        }
    }
    #endregion // Private Methods

    #region Internal Variable Declarations
    private Machine m_current_machine = null;
    private ResourceLoader[] m_machine_loaders;
    private NamedValueInt m_current_machine_index;
    #endregion // Internal Variable Declarations
    #endregion // Private
}
