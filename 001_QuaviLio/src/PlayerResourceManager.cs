/*
 * Finds every PlayerResource component below this object, including inactive ones, indexes them by
 * resource type and initializes each. All reads and changes of a resource by type go through here.
 * A lookup of Invalid or an unregistered type gets a neutral result: null, 0, false or an empty
 * string. Additions take only positive deltas, and removals take only positive deltas the balance
 * can cover. Selling a prize adds its value to the primary currency.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PlayerResourceManager : MonoBehaviourSingleton<PlayerResourceManager>
{
    private Dictionary<PlayerResourceType, PlayerResource> m_player_resources = new Dictionary<PlayerResourceType, PlayerResource>();

    private void Awake() {
        MonoBehaviourSingleton<PlayerResourceManager>.Instance = this;
    }

    public void init() {
        StopwatchHelper.Start();
        
        Collection.on_prize_sold_event += collection_on_prize_sold_listener;
        
        var components = GetComponentsInChildren<PlayerResource>(true);

        for (int i = 0; i < components.Length; i++) {
            PlayerResource player_resource = components[i];
            // A later component with the same type replaces the earlier one, so one resource is
            // kept per type.
            m_player_resources[player_resource.PlayerResourceType] = player_resource;
        }
        
        // Resources are initialized only after the whole map is built.
        foreach (var resource in m_player_resources) {
            resource.Value.init();
        }
        StopwatchHelper.Stop();
    }

    private void collection_on_prize_sold_listener(int sell_value) {
        // Prize sales always credit PrimaryCurrency with the change type SellPrize.
        add_amount(PlayerResourceType.PrimaryCurrency, sell_value, PlayerResourceChangeType.SellPrize);
    }

    public string get_save_key(PlayerResourceType resource_type) {
        PlayerResource resource = get_resource(resource_type);

        if (resource == null) {
            return null;
        }

        return resource.SaveKey;
    }

    private PlayerResource get_resource(PlayerResourceType resource_type) {
        PlayerResource resource = null;

        if (resource_type == PlayerResourceType.Invalid) {
            return resource;
        }

        m_player_resources.TryGetValue(resource_type, out resource);

        return resource;
    }

    public int get_amount(PlayerResourceType resource_type) {
        PlayerResource resource = get_resource(resource_type);
        if (resource == null) {
            return 0;
        }

        return resource.Amount;
    }

    /// <summary>
    /// Keys are the enum values cast to int; Invalid and any type with a zero or negative amount
    /// are left out.
    /// </summary>
    public Dictionary<int, int> get_positive_resources() {
        Dictionary<int, int> resources = new Dictionary<int, int>();
        foreach (var type in Enum.GetValues(typeof(PlayerResourceType)).Cast<PlayerResourceType>()) {
            if (type == PlayerResourceType.Invalid) {
                continue;
            }

            int amount = get_amount(type);

            if (amount <= 0)
                continue;

            resources.Add((int)type, amount);
        }

        return resources;
    }

    public bool has_amount(PlayerResourceType resource_type, int quantity = 1) {
        PlayerResource resource = get_resource(resource_type);
        if (resource == null) {
            return false;
        }
        
        return resource.has_amount(quantity);
    }

    public void add_amount(PlayerResourceType resource_type, int delta, PlayerResourceChangeType change_type, string metrics_source = null, string metrics_id = null) {
        if (delta == 0) {
            return;
        }

        // Negative deltas are dropped, not treated as removals; removals go through remove_amount.
        if (delta < 0) {
            return;
        }
        
        PlayerResource resource = get_resource(resource_type);
        if (resource == null) {
            return;
        }
        
        resource.change_amount(delta, change_type, metrics_source, metrics_id);
    }

    public bool remove_amount(PlayerResourceType resource_type, int delta, PlayerResourceChangeType change_type, string metrics_source = null, string metrics_id = null) {
        // A zero delta counts as a failed removal.
        if (delta == 0) {
            return false;
        }

        if (delta < 0) {
            return false;
        }
        
        PlayerResource resource = get_resource(resource_type);
        if (resource == null) {
            return false;
        }
        
        // Example: with 10 held, removing 12 returns false and leaves 10; removing 10 applies -10
        // and returns true.
        if (resource.has_amount(delta)) {
            resource.change_amount(-delta, change_type, metrics_source, metrics_id);
            return true;
        }

        return false;
    }

    public string get_name_singular(PlayerResourceType resource_type) {
        PlayerResource resource = get_resource(resource_type);
        if (resource == null) {
            return string.Empty;
        }

        return resource.NameSingular;
    }
    
    public string get_name_plural(PlayerResourceType resource_type) {
        PlayerResource resource = get_resource(resource_type);
        if (resource == null) {
            return string.Empty;
        }

        return resource.NamePlural;
    }

    public string get_name(PlayerResourceType resource_type, int delta) {
        PlayerResource resource = get_resource(resource_type);
        if (resource == null) {
            return string.Empty;
        }

        // Singular is used only when the absolute delta is 1: delta -1 picks NameSingular and
        // delta 5 picks NamePlural. The delta is printed with its sign.
        return "{0} {1}".FormatString(delta, Mathf.Abs(delta) == 1 ? resource.NameSingular : resource.NamePlural);
    }
}
