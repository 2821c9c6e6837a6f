using System;
using UnityEngine;

/// <summary>
/// When a puzzle is lost, this item can save the puzzle and give the player an opportunity to get a premium purchase.
/// </summary>
public class ImpulseSavePremiumItem : PremiumItem
{
    public static event Action<string, string> on_impulse_save_premium_event;
    public const string IDENTIFIER = "ImpulseSave";
    private const string IMPULSE_SAVE_TRANSFORM = "ImpulseSaveTransform";
    /// <summary>
    /// Static, so one saved item is shared by every instance.
    /// </summary>
    public static ItemCollectableID ItemToSave { get; private set; }
    public static bool AllowNewItemsToBeSaved { get; set; }
    private bool m_puzzle_saved = false;
    private bool m_dialog_open = false;

    public override int PremiumCurrencyBaseCost
    {
        get { return ABVariables.PREMIUM_CURRENCY_COST_IMPULSE_SAVE.Value; }
    }

    /// <summary>
    /// The toast's press is heard from the start, before each machine's BonusTestTimer, whose press listener
    /// hides the toast: the dialog is marked open before that dismissal comes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        BonusItemSlideInButtonsManager.on_button_pressed_event += on_bonus_dialog_open;
    }

    public override void init()
    {
        // When the feature is off no gutter listeners are attached, so nothing is ever saved.
        if (!ABVariables.IsImpulseSaveEnabled)
        {
            return;
        }

        AllowNewItemsToBeSaved = true;
        Singleton<ItemCollector>.Instance.on_item_guttered_event += on_item_guttered_listener;
        CollectionsManager.on_prize_guttered_event += on_prize_guttered_listener;
        BonusItemSlideInButtonsManager.on_bonus_button_dismissed += on_button_dismissed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<ItemCollector>.Instance.on_item_guttered_event -= on_item_guttered_listener;
        CollectionsManager.on_prize_guttered_event -= on_prize_guttered_listener;
        BonusItemSlideInButtonsManager.on_bonus_button_dismissed -= on_button_dismissed;
        BonusItemSlideInButtonsManager.on_button_pressed_event -= on_bonus_dialog_open;
    }

    public override void apply_effects()
    {
        if (!MachineProxy.HasCurrentMachine)
        {
            return;
        }

        if(ItemToSave == null)
        {
            return;
        }

        // The stored ID is cleared at the end, so each save is applied once.
        ItemCollectable item = Singleton<ItemCollector>.Instance.create_item(ItemToSave);
        if (item == null)
        {
            return;
        }

        MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(item);

        Transform impulse_save_transform = MachineProxy.CurrentMachine.get_named_transform(IMPULSE_SAVE_TRANSFORM);
        item.transform.position = impulse_save_transform.position;

        // Only prizes count toward ActivationsLifetime here; saved puzzles do not.
        if (ItemToSave.SystemID == "Prize")
        {
            // Bring back the trinket shine sparkles
            GameObject trinket = item.gameObject;
            GameObject sparkle = Utility.instantiate_child_to_parent(MonoBehaviourSingleton<CollectionsManager>.Instance.PREFAB_FX_NEW_PRIZE_SPARKLE, trinket);
            MonoBehaviourSingleton<CollectionsManager>.Instance.adjust_trinket_properties(item as ItemTypePrize, sparkle, trinket.GetComponent<Rigidbody>().mass, trinket.GetComponent<Rigidbody>().drag);
            ActivationsLifetime++;
        }

        // Trigger any on spawn activations
        Activator.activate_all_activators(item, Activator.TriggerType.OnSpawn);

        if (on_impulse_save_premium_event != null)
        {
            on_impulse_save_premium_event(item.SystemId, item.MetricsId);
        }

        reset_saved_item();
    }

    // Called by anything guttered.
    private void on_item_guttered_listener(ItemCollectable item)
    {
        // A held puzzle blocks all further saves until reset_saved_item.
        if (m_puzzle_saved || !AllowNewItemsToBeSaved)
        {
            return;
        }

        if (item.SystemId == "Puzzle")
        {
            // Once we have a puzzle, don't replace it, and don't let prizes replace it.
            if (ItemToSave == null || ItemToSave.IsEmpty || ItemToSave.SystemID == "Prize")
            {
                ItemToSave = item.ItemCollectableID;
                m_puzzle_saved = true;
            }
        }
    }

    private void on_prize_guttered_listener(ItemCollectable item)
    {
        if (m_puzzle_saved || !AllowNewItemsToBeSaved)
        {
            return;
        }

        // Prizes fill only an empty slot and do not set the puzzle flag.
        if (ItemToSave == null || ItemToSave.IsEmpty)
        {
            ItemToSave = item.ItemCollectableID;
        }
    }

    // Listens for disappearance of the bonus button and clears the 
    // item.
    private void on_button_dismissed(string button_name)
    {
        // Once the player opened the dialog, a button dismissal keeps the item for the dialog.
        if (!m_dialog_open)
        {
            if (button_name == Identifier)
            {
                reset_saved_item();
            }
        }
    }

    // Listens for the bonus button to show the dialog
    private void on_bonus_dialog_open(string button_name, bool comfirmation)
    {
        if (button_name == Identifier)
        {
            m_dialog_open = true;
        }
    }

    public void reset_saved_item()
    {
        // Clears every flag together so the next loss can be captured.
        ItemToSave = null;
        m_puzzle_saved = false;
        m_dialog_open = false;
    }

    // Overrides standard behaviour, since we don't pay Gutter Coins for this item. 
    // Plus, it causes an error since we're not in a machine level at the time, fixes a bug.
    protected override void update_cost()
    {
        //Do nothing.
    }
}
