/*
 * Tracks how many items of one puzzle piece have been collected and how many are on the playing
 * field, and saves the collected count per board. load reads the count under a board-name key,
 * falls back to a legacy numeric key, and marks the piece loaded; save writes only after that.
 * create_item and try_to_get_item spawn items while HasPiecesToSpawn allows and raise the on-field
 * count. collect_item, gutter_item and discard_item destroy an item and lower that count, but only
 * collect_item raises the collected count and gives rewards.
 */
using System;
using System.Linq;

using UnityEngine;
using System.Diagnostics;

public class PuzzlePiece : MonoBehaviour
{
    public const int DEFAULT_LEGACY_ID = -1;

    [SerializeField] private string m_identifier = null;
    [SerializeField] private string m_metrics_id = null;
    [SerializeField] private ResourceID m_resource_id;
    [SerializeField] private int m_legacy_piece_id = DEFAULT_LEGACY_ID;
    [SerializeField] private int m_max_collected = 1;
    [SerializeField] private Texture m_piece_collected_icon_texture = null;
    [SerializeField] private Texture m_piece_uncollected_icon_texture = null;

    [SerializeField] private string m_scrolling_marker_target_name;
    NamedValueInt m_num_collected = new NamedValueInt("NumCollected", 0);
    /// <summary>
    /// set_is_collected_value replaces this object with the one returned by NamedValueRegistry, so
    /// later writes go to that object.
    /// </summary>
    NamedValueBool m_is_collected = new NamedValueBool("IsCollected", false);
    /// <summary>
    /// Set only by load; until then save writes nothing, so the default count of 0 cannot overwrite
    /// a stored value.
    /// </summary>
    bool m_loaded = false;
    /// <summary>
    /// Counts items that create_item spawned and that are not yet collected, guttered or discarded;
    /// create_item raises it, the others lower it, and it never goes below 0.
    /// </summary>
    int m_num_items_on_playing_field;

    public int NumCollected { get { return m_num_collected.get_value(); } private set { m_num_collected.set_value(value); } }
    public NamedValueInt NumCollectedValue { get { return m_num_collected; } }
    public NamedValueBool IsCollectedValue { get { return m_is_collected; } }
    public int NumCollectedMax { get { return m_max_collected; } }
    public bool IsRidePiece
    {
        get
        {
            // Loads the piece prefab on every read and is true only if the prefab has an
            // ItemTypePuzzle marked as a ride piece.
            ItemTypePuzzle item_type = MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(this.ResourceID).GetComponent<ItemTypePuzzle>();
            return item_type != null && item_type.IsRidePiece;
        }
    }
    public int LegacyId { get { return m_legacy_piece_id; } }
    public string Identifier { get { return m_identifier; } }
    public bool IsOnField { get { return m_num_items_on_playing_field > 0; } }
    public Texture PieceCollectedIconTexture { get { return m_piece_collected_icon_texture; } }
    public Texture PieceUncollectedIconTexture { get { return m_piece_uncollected_icon_texture; } }
    public string ScrollingPanelTarget { get { return m_scrolling_marker_target_name; } }
    public ResourceID ResourceID { get { return m_resource_id; } }
    /// <summary>
    /// Collected plus on-field items must stay below the maximum: with a maximum of 3, one
    /// collected and two on the field gives 3 &lt; 3, which is false, so no more items spawn.
    /// </summary>
    public bool HasPiecesToSpawn { get { return NumCollected + m_num_items_on_playing_field < NumCollectedMax; } }
    

    public void reset_collection()
    {
        // Ride pieces keep their count through a reset.
        if (IsRidePiece)
            return;

        NumCollected = 0;
        m_is_collected.set_value(false);
    }

    void Start()
    {
    }

    /// <summary>
    /// Call this BEFORE calling set_is_locked_value on the board this piece is a child of!
    /// </summary>
    public void set_is_collected_value(string named_value)
    {
        // The bool is registered under the given name as true when at least one item is collected,
        // and the field then points at the returned value.
        m_is_collected = NamedValueRegistry.Root.set_bool(named_value, NumCollected > 0);
    }

    [Conditional("UNITY_EDITOR")]
    void validity_checks()
    {
        if (string.IsNullOrEmpty(Identifier))
            UnityEngine.Debug.LogError(gameObject.name + ": Identifier is empty", this);

        if (string.IsNullOrEmpty(m_metrics_id))
            UnityEngine.Debug.LogError(gameObject.name + ": m_metrics_id is invalid", this);

        if (NumCollectedMax < 1)
            UnityEngine.Debug.LogError(gameObject.name + ": NumCollectedMax is invalid", this);

        if (!ResourceID.IsValid)
            UnityEngine.Debug.LogError(gameObject.name + ": Invalid ResourceID!", this);
    }

    public void save(string board_id)
    {
        if (!m_loaded)
            return;

        // Always uses the board-name key, so a count loaded from a legacy key is written under the
        // new key on the next save.
        string key = build_save_key_helper(board_id);

        if (NumCollected < 0)
            NumCollected = 0;

        SaveSystemHelper.set_int(key, NumCollected);
    }

    public void load(int legacy_board_id, string board_id)
    {
        string key = build_save_key_helper(board_id);
        
        // If save key with new board name identifier does not exist yet, check for it in the legacy behavior
        if (!SaveSystemHelper.has_key(key))
        {
            // For board "Beach" and piece "Shell" the first key is "Puzzle.Beach_Shell"; if that
            // key is absent, legacy board 2 and piece 5 give "Puzzle_2_5".
            key = build_legacy_save_key(legacy_board_id);
        }

        NumCollected = SaveSystemHelper.get_int(key);

        if (NumCollected < 0)
            NumCollected = 0;

        m_is_collected.set_value(NumCollected > 0);

        m_loaded = true;
    }

    private string build_legacy_save_key(int legacy_board_id)
    {
        return "Puzzle_" + legacy_board_id + "_" + LegacyId;
    }

    private string build_save_key_helper(string board_id)
    {
        return "Puzzle." + board_id + "_" + Identifier;
    }

    public void collect_item(ItemCollectable item)
    {
        if (item == null)
            return;

        // The on-field count drops first; a count already at 0 is logged as an error and left at
        // 0.
        if (m_num_items_on_playing_field > 0)
        {
            m_num_items_on_playing_field--;
        }
        else
        {
            //should we even log in this case? Probably, as a "how did we get here?" issue!
            UnityEngine.Debug.LogError("Hold up, we're collecting an item but we didn't have any active. What did we somehow do to break the counting?!");
        }

        if (NumCollected >= NumCollectedMax)
        {
            UnityEngine.Debug.LogWarning("We're collecting an item in a piece that already has all its required items collected!");
        }
        else
        {
            // With a maximum of 2 and one item already collected, the count becomes 2 and the
            // rewards get index 1; the first collection passes 0.
            NumCollected = NumCollected + 1;
            m_is_collected.set_time_tracked_value(NumCollected > 0);
            UnityEngine.Debug.LogWarning("We're collecting an item in a piece that currently has " + NumCollected + " collected out of " + NumCollectedMax);

            // Note that NumCollected was incremented above, however we still need to pass in zero for the first press, which
            // is represtend by 0 here (NumCollected will have a value of 1).
            RewardBase.give_all_rewards(gameObject, NumCollected - 1);
        }

        item.prepare_for_deletion();
        Destroy(item.gameObject);

        MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();
    }

    /// <summary>
    /// Removes an item without rewards or any change to the collected count, and lowers the
    /// on-field count only while it is above 0.
    /// </summary>
    public void gutter_item(ItemCollectable item)
    {
        if (item == null)
            return;

        if (m_num_items_on_playing_field > 0)
        {
            m_num_items_on_playing_field--;
        }

        item.prepare_for_deletion();
        Destroy(item.gameObject);

        MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();
    }

    //this allows you to just delete the item from where you are, no matter who you are!
    public void discard_item(ItemCollectable item)
    {
        if (item == null)
            return;

        gutter_item(item);
    }

    public ItemCollectable try_to_get_item(string board_id, string board_metrics_id, bool display_only)
    {
        // OnSpawn activators run only for a spawned instance, never for the display-only prefab
        // component.
        ItemCollectable returned_item = create_item(board_id, board_metrics_id, display_only);

        // If a physical instance of this object has been spawned, run its spawn() method.
        // Effectively the same as spawning it with spawn_item but with the added logic of hooking the list and spawn_point.
        if (!display_only && returned_item != null)
            Activator.activate_all_activators(returned_item, Activator.TriggerType.OnSpawn);

        return returned_item;
    }

    public ItemCollectable create_item(
    string board_id,
    string board_metrics_id, 
    bool display_only)
    {
        if (!HasPiecesToSpawn)
            return null;

        // Returns the prefab's own component without spawning anything, so the on-field count is
        // left unchanged.
        if (display_only)
            return MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(this.ResourceID).GetComponent<ItemCollectable>();

        GameObject new_puzzle = MonoBehaviourSingleton<ResourceManager>.Instance.create(ResourceID);
        if (new_puzzle == null)
            return null;

        ItemCollectable new_puzzle_item = new_puzzle.GetComponent<ItemCollectable>();

        if (new_puzzle_item == null)
        {
            Destroy(new_puzzle);
            MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();
            return null;
        }
        
        // Counted only after a valid item exists, so each successful spawn needs a later collect,
        // gutter or discard to free its slot.
        m_num_items_on_playing_field = m_num_items_on_playing_field + 1;

        return new_puzzle_item;
    }
}
