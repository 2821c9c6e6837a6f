/*
 * Keeps a saved queue of prizelines and spawns their items one at a time from a coroutine. Each
 * prizeline is paired with a flag that skips its rare and super-rare items. init must run before
 * start_spawn or add_prizeline_to_spawn_list, because it builds the wait object, hooks the
 * welcome-back and prizeline-screen events that start spawning, and loads the queue. The queue is
 * written back before each game save and again after every dequeue. m_coroutine_is_running keeps
 * more than one spawn coroutine from running at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class PrizelineSpawnEffect : MonoBehaviourSingleton<PrizelineSpawnEffect>
{
    private const string PRIZELINES_TO_SPAWN_QUEUE_SAVE_KEY = "PrizelineSpawnEffectQueue";

    protected Queue<KeyValuePair<string, bool>> m_prizelines_to_spawn;
    protected bool m_coroutine_is_running;
    protected WaitForSeconds m_wait_between_item_spawns;

    [SerializeField]
    private float m_delay_between_item_spawns = 0.5f;

    private void Awake()
    {
        MonoBehaviourSingleton<PrizelineSpawnEffect>.Instance = this;
    }

    public void init()
    {
        StopwatchHelper.Start(string.Empty);

        this.m_wait_between_item_spawns = new WaitForSeconds(m_delay_between_item_spawns);

        // Add listener for when the popup is closed so we can possibly pop another prizeline out.
        DialogWelcomeBack.on_welcome_back_dismissed_event += this.on_welcome_back_dimissed_listener;
        CollectionsManagerDialog.on_prizeline_screen_closed += this.on_prizeline_screen_closed_listener;

        Main.on_before_save_event += this.on_before_save_listener;

        load();

        StopwatchHelper.Stop(string.Empty);
    }

    private void load()
    {
        string item_string = SaveSystem.get_string(PRIZELINES_TO_SPAWN_QUEUE_SAVE_KEY, string.Empty);

        string[] array_of_elements = item_string.Split(',');
        List<KeyValuePair<string, bool>> prizelines_to_spawn_list = new List<KeyValuePair<string, bool>>();

        for (int queue_item_index = 0; queue_item_index < array_of_elements.Length; queue_item_index++)
        {
            // Each entry is "id:flag"; bool.Parse throws a FormatException if the flag text is not
            // True or False, ignoring case.
            string[] prize_line_to_spawn = array_of_elements[queue_item_index].Split(':');

            // If a collection of 2 available, the second element should be a bool specifying if we should exclude rare prizes
            if (prize_line_to_spawn.Length > 1)
            {
                prizelines_to_spawn_list.Add(new KeyValuePair<string, bool>(prize_line_to_spawn[0], bool.Parse(prize_line_to_spawn[1])));
            }
            else if (prize_line_to_spawn.Length == 1)
            {
                prizelines_to_spawn_list.Add(new KeyValuePair<string, bool>(prize_line_to_spawn[0], false));
            }
        }

        this.m_prizelines_to_spawn = new Queue<KeyValuePair<string, bool>>(prizelines_to_spawn_list);
    }

    private void save()
    {
        KeyValuePair<string, bool>[] queue_values = this.m_prizelines_to_spawn.ToArray();
        string string_to_save = string.Empty;
        for (int queue_element_index = 0; queue_element_index < queue_values.Length; queue_element_index++)
        {
            KeyValuePair<string, bool> value = queue_values[queue_element_index];
            // For example, ("a", true) and ("b", false) build "a:True,b:False," and the trailing
            // comma is then trimmed; bool formats as True or False, which load reads back with
            // bool.Parse.
            string_to_save += string.Format("{0}:{1},", value.Key, value.Value);
        }
        string_to_save = string_to_save.TrimEnd(',');

        SaveSystem.set_string(PRIZELINES_TO_SPAWN_QUEUE_SAVE_KEY, string_to_save);
    }

    public void start_spawn()
    {
        // Don't want to start another coroutine if there is one in progress or if we aren't ready.
        if (!this.m_coroutine_is_running && this.m_prizelines_to_spawn.Count > 0)
        {
            // The flag is set before StartCoroutine, so a listener firing during the first wait
            // sees it and returns.
            this.m_coroutine_is_running = true;
            this.StartCoroutine(spawn_prizeline_coroutine());
        }
    }

    private void on_before_save_listener()
    {
        save();
    }

    protected IEnumerator spawn_prizeline_coroutine()
    {
        while (this.m_prizelines_to_spawn.Count > 0)
        {
            var prizeline_id = this.m_prizelines_to_spawn.Dequeue();

            // Saving right after the dequeue drops the entry from storage before any of its items
            // spawn.
            save();

            var collection = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier(prizeline_id.Key);
            // An identifier with no matching collection is dropped without spawning anything or
            // waiting.
            if (collection != null)
            {
                // Only the first four prefabs are used, by index; a skipped rare item adds no
                // wait.
                for (int prefab_index = 0; prefab_index < 4; prefab_index++)
                {
                    var prefab_item = collection.ItemPrefabs[prefab_index];

                    // If we should exclude rare prizes, we should skip them when we spawn
                    if ((prefab_item.Rarity == Rarity.Rare || prefab_item.Rarity == Rarity.SuperRare) && prizeline_id.Value)
                    {
                        continue;
                    }

                    MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_specific_prize(prizeline_id.Key, prefab_index, CollectionsManager.PrizeSpawnType.PrizelineSpawn, true);
                    yield return m_wait_between_item_spawns;
                }

                // Give the plow time to get to the top
                yield return m_wait_between_item_spawns;
            }
        }

        // Cleared only once the queue is empty, so entries added while the loop runs are spawned
        // by the same coroutine.
        this.m_coroutine_is_running = false;
    }

    protected void on_welcome_back_dimissed_listener()
    {
        start_spawn();
    }

    protected void on_prizeline_screen_closed_listener()
    {
        start_spawn();
    }

    public void add_prizeline_to_spawn_list(string prizeline_id, bool exclude_rares)
    {
        // Enqueuing neither starts spawning nor saves; the entry is stored at the next save event
        // or dequeue, and spawns on the next start_spawn.
        this.m_prizelines_to_spawn.Enqueue(new KeyValuePair<string, bool>(prizeline_id, exclude_rares));
    }
}
