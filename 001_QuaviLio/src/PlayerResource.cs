/*
 * Holds one player resource amount in a named value. The amount is loaded from a key built from
 * the identifier and written back on each before-save event. Changes go through change_amount,
 * which broadcasts them.
 */
using UnityEngine;

public class PlayerResource : MonoBehaviour
{
    public static event System.Action<PlayerResourceType, int, int, PlayerResourceChangeType, string, string> on_player_resource_changed_event;
    
    private const string AMOUNT_SAVE_KEY = "PlayerResource.{0}.Amount";

    [SerializeField]
    private string m_identifier;
    
    [SerializeField]
    private PlayerResourceType m_player_resource_type;
    
    [SerializeField]
    private string m_name_singular;
    
    [SerializeField]
    private string m_name_plural;
    
    [SerializeField]
    private int m_default_amount;

    private NamedValueInt m_amount;
    
    public virtual PlayerResourceType PlayerResourceType { get { return m_player_resource_type; } }
    public virtual int Amount { get { return m_amount.get_value(); } protected set { m_amount.set_value(value); } }
    public virtual string NameSingular { get { return m_name_singular; } }
    public virtual string NamePlural { get { return m_name_plural; } }

    /// <summary>
    /// For an identifier of Gems, the key is PlayerResource.Gems.Amount.
    /// </summary>
    public string SaveKey { get { return string.Format(AMOUNT_SAVE_KEY, m_identifier); } }

    public virtual void init() {
        // init must run before Amount is read or set; the named value starts at 0 and load then
        // overwrites it with the saved or default amount.
        m_amount = NamedValueRegistry.Root.set_int(SaveKey, 0);
        
        Main.on_before_save_event += on_before_save_listener;
        load();
    }

    public bool has_amount(int quantity) {
        return this.Amount >= quantity;
    }

    public virtual void change_amount(int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id) {
        if (delta == 0) {
            return;
        }
        
        // Debug changes apply only in debug builds; other changes are not clamped, so checking the
        // balance is left to callers.
        if (!UnityEngine.Debug.isDebugBuild) {
            if (change_type == PlayerResourceChangeType.Debug) {
                return;
            }
        }
        
        Amount += delta;
        
        if (on_player_resource_changed_event != null) {
            on_player_resource_changed_event(this.PlayerResourceType, Amount, delta, change_type, metrics_source, metrics_id);
        }
    }

    protected virtual void save() {
        SaveSystemHelper.set_int(SaveKey, Amount);
    }

    protected virtual void load() {
        Amount = SaveSystemHelper.get_int(SaveKey, m_default_amount);
    }

    private void on_before_save_listener() {
        save();
    }
}
