/*
 * Runs the jackpot celebration. activate marks the effect as active, moves the camera toward the
 * slot machine, plays lights, fireworks and a bonus item, drops a configured list of reward items
 * from the machine's chute, then moves the camera back, spawns giant coins and ends with a coin
 * wave that clears the flag. JackpotCameraAnimation reads that flag, so its move to the slot
 * machine only runs during the effect when it is a camera-only move. generate_reward_objects
 * separately turns premium and primary currency amounts into collectable IDs that fit a fixed
 * object budget, using stacked coins so large primary amounts fit. Spawn positions come from named
 * transforms on the current machine.
 */
using System.Collections.Generic;
using UnityEngine;

public class JackpotEffect : MonoBehaviourSingleton<JackpotEffect>
{
    #region constants
    /// <summary>
    /// Maximum number of objects the standard reward path spreads premium and primary currency
    /// over.
    /// </summary>
    private const int REWARD_ITEM_LIMIT = 40;
    /// <summary>
    /// Value of the largest primary coin stack; coin values range from 1 to this.
    /// </summary>
    private const int PRIMARY_CURRENCY_HIGHEST_STACK_VALUE = 4;
    /// <summary>
    /// Distance in slots within which a recent stack of 2 or more allows a single coin to be placed
    /// next.
    /// </summary>
    private const int INDEX_BETWEEN_STACKS = 3;
    private const int NUM_SPAWN_POSITIONS = 3;
    private const string NAMED_TRANSFORM_SLOT_MACHINE_ITEM_SPAWN_POSITION_CENTER = "SlotMachineItemSpawnTransformCenter";
    private const string NAMED_TRANSFORM_SLOT_MACHINE_ITEM_SPAWN_POSITION_LEFT = "SlotMachineItemSpawnTransformLeft";
    private const string NAMED_TRANSFORM_SLOT_MACHINE_ITEM_SPAWN_POSITIO_RIGHT = "SlotMachineItemSpawnTransformRight";

    #endregion

    #region properties
    public bool IsJackpotEffectActive { get; private set; }
    #endregion

    #region unity methods
    void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Registers the chute flag as false at start; slot_machine_reward_coroutine later sets it
        // to true through this handle.
        m_slot_machine_chute_active = NamedValueRegistry.Root.set_bool("SlotMachineChuteActive", false);
    }
    #endregion

    #region helpers
    private Vector3[] SpawnPositions
    {
        get
        {
            // Filled once on first read, so later reads return the positions of whichever machine
            // was current at that time.
            if (m_spawn_positions == null)
            {
                m_spawn_positions = new Vector3[NUM_SPAWN_POSITIONS];
                m_spawn_positions[0] = MachineProxy.CurrentMachine.get_named_transform(NAMED_TRANSFORM_SLOT_MACHINE_ITEM_SPAWN_POSITION_CENTER).position;
                m_spawn_positions[1] = MachineProxy.CurrentMachine.get_named_transform(NAMED_TRANSFORM_SLOT_MACHINE_ITEM_SPAWN_POSITION_LEFT).position;
                m_spawn_positions[2] = MachineProxy.CurrentMachine.get_named_transform(NAMED_TRANSFORM_SLOT_MACHINE_ITEM_SPAWN_POSITIO_RIGHT).position;
            }

            return m_spawn_positions;
        }
    }
    #endregion

    #region public methods
    /// <summary>
    /// Large amounts short-circuit into 10K coins only; otherwise the 40-object budget is split,
    /// with premium taking one object per unit and primary taking the rest as stacked coins.
    /// </summary>
    public List<ItemCollectableID> generate_reward_objects(int premium_currency, int primary_currency)
    {
        List<ItemCollectableID> rewards = new List<ItemCollectableID>();

        // Spawn 10K giant coins if we got a lot of coins or cash.
        if (premium_currency >= 10000)
        {
            // Integer division drops the remainder, so 25000 gives two 10K coins and the other
            // 5000 is not represented.
            int num_coins = premium_currency / 10000;
            for (int i = 0; i < num_coins; ++i)
                rewards.Add(m_premium_currency_10k_coin_id);
        }

        if (primary_currency >= 10000)
        {
            int num_coins = primary_currency / 10000;
            for (int i = 0; i < num_coins; ++i)
                rewards.Add(m_primary_currency_10k_coin_id);
        }

        // When any 10K coin was added, the remainders of both currencies are not turned into
        // smaller items.
        if (rewards.Count > 0)
            return rewards;

        // BEGIN STANDARD REWARDS

        int min_currency_objs = get_min_primary_currency_objects(primary_currency, PRIMARY_CURRENCY_HIGHEST_STACK_VALUE);

        // if the number of rewards is more than we can handle, its better to reduce rewards than the coinwave
        if (premium_currency + min_currency_objs > REWARD_ITEM_LIMIT)
        {
            // current system should never go in here as we're not allowing more than 40 coins
        }

        int obj_remaining_premium = premium_currency;
        // Primary currency gets whatever is left of the 40 objects after one object per premium
        // unit.
        int obj_remaining_primary = REWARD_ITEM_LIMIT - premium_currency;

        int stack_factor = 1;
        // Picks the smallest stack size from 1 to 3 whose object count fits the budget, or ends at
        // 4 if none fits. For premium 10 and primary 50 the budget is 30: size 1 needs 50, size 2
        // needs 25, so size 2 is chosen.
        for (; stack_factor < PRIMARY_CURRENCY_HIGHEST_STACK_VALUE; ++stack_factor)
        {
            if (get_min_primary_currency_objects(primary_currency, stack_factor) <= obj_remaining_primary)
                break;
        }

        // The primary object count becomes the count at the chosen size, which may be below the
        // budget; in the example above, 25.
        obj_remaining_primary = get_min_primary_currency_objects(primary_currency, stack_factor);

        // Create stubs
        for (int i = 0; i < obj_remaining_premium + obj_remaining_primary; ++i)
            rewards.Add(null);

        // place premium first
        for (int i = 0; obj_remaining_premium > 0 && rewards.is_index_valid(i); i += 2, obj_remaining_premium--)
            rewards[i] = new ItemCollectableID(m_premium_currency_coin_id);

        // this code tries its best not to have two or less coins
        int last_index_of_primary_currency_of_size_2_or_greater = -INDEX_BETWEEN_STACKS;

        // Fills each still-empty slot in order; premium left over after the even-index pass takes
        // the first empty slots before any primary coin.
        int remaining_currency = primary_currency;
        for (int i = 0; i < rewards.Count; ++i)
        {
            if (rewards[i] != null)
                continue;

            if (obj_remaining_premium > 0)
            {
                rewards[i] = new ItemCollectableID(m_premium_currency_coin_id);
                obj_remaining_premium--;
            }
            else
            {
                // Once the primary amount is used up, the remaining empty slots are left null and
                // removed after the loop.
                if (remaining_currency <= 0)
                    break;

                ItemCollectableID coin_id_to_create = null;
                int currency_value_to_create = 0;

                // A single coin is used only when more objects follow, a stack of 2 or more was
                // placed within the last 3 slots, and the rest still fits at 4 or less per object.
                // For example, 9 left over 3 objects gives 8 <= 2 * 4, so it qualifies.
                if (obj_remaining_primary > 1 && i - last_index_of_primary_currency_of_size_2_or_greater < INDEX_BETWEEN_STACKS && (remaining_currency - 1) <= PRIMARY_CURRENCY_HIGHEST_STACK_VALUE * (obj_remaining_primary - 1))
                {
                    rewards[i] = new ItemCollectableID(m_primary_currency_coin_id);
                    remaining_currency--;
                    obj_remaining_primary--;
                }
                else
                {
                    // Lets the helper pick a stack from the amount left and the objects left; a
                    // stack of 2 or more resets the distance used by the single-coin rule.
                    get_primary_currency_coin(ref coin_id_to_create, ref currency_value_to_create, remaining_currency, obj_remaining_primary);
                    rewards[i] = new ItemCollectableID(coin_id_to_create);
                    remaining_currency -= currency_value_to_create;
                    obj_remaining_primary--;

                    if (currency_value_to_create > 1)
                        last_index_of_primary_currency_of_size_2_or_greater = i;
                }
            }
        }

        // Drop the stubs that were not filled
        rewards.RemoveAll(x => x == null);

        return rewards;
    }

    /// <summary>
    /// Returns a coin ID and its value through the ref parameters. A 4-stack is used when at least
    /// 4 is left and the average per object is 4 or more; otherwise a random value is chosen and
    /// resolved with a budget of one.
    /// </summary>
    private void get_primary_currency_coin(ref ItemCollectableID id, ref int currency_value, int currency_remaining, int object_budget = 1)
    {
        if (currency_remaining >= PRIMARY_CURRENCY_HIGHEST_STACK_VALUE)
        {
            if (currency_remaining / object_budget < PRIMARY_CURRENCY_HIGHEST_STACK_VALUE)
            {
                // Random.Range with integers excludes the upper bound, so the value is between the
                // remainder modulo 4 (at least 1) and 4. For 10 left over 5 objects the average is
                // 2, 10 % 4 is 2, so 2, 3 or 4 is chosen.
                int new_currency_remaining = UnityEngine.Random.Range(Mathf.Max(1, currency_remaining % PRIMARY_CURRENCY_HIGHEST_STACK_VALUE), PRIMARY_CURRENCY_HIGHEST_STACK_VALUE + 1);
                get_primary_currency_coin(ref id, ref currency_value, new_currency_remaining);
            }
            else
            {
                id = new ItemCollectableID(m_primary_currency_stack_4_id);
                currency_value = PRIMARY_CURRENCY_HIGHEST_STACK_VALUE;
            }
        }
        else
        {
            switch (currency_remaining)
            {
                case 3:
                    id = new ItemCollectableID(m_primary_currency_stack_3_id);
                    currency_value = 3;
                    break;

                case 2:
                    id = new ItemCollectableID(m_primary_currency_stack_2_id);
                    currency_value = 2;
                    break;

                case 1:
                    id = new ItemCollectableID(m_primary_currency_coin_id);
                    currency_value = 1;
                    break;

                // Zero or negative amounts match no case and leave both ref values unchanged.
                default:
                    break;
            }
        }
    }

    // min objects needed to represent a currency amount given the best stack size available
    // a budget of so many objects were given so this function was necessary to maintain a fair item
    // distribution even though the stacks are not linear
    private int get_min_primary_currency_objects(int currency, int stack_factor)
    {
        // Ceiling division: 10 at size 4 gives 2 plus 1 for the remainder, so 3 objects.
        return currency / stack_factor + ((currency % stack_factor) > 0 ? 1 : 0);
    }

    public void activate(bool debug = false)
    {
        // Set before the coroutine starts so JackpotCameraAnimation already sees the effect as
        // active; only coin_wave_effect_coroutine clears it.
        IsJackpotEffectActive = true;
        StartCoroutine(activate_coroutine(debug));
    }

    private System.Collections.IEnumerator activate_coroutine(bool debug)
    {
        if (debug)
            MonoBehaviourSingleton<JackpotPlaque>.Instance.show(6);

        yield return new WaitForSeconds(m_plaque_animation_delay);

        //Already on SlotMachine UI or animating for it, we just skip it.
        if ((MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.IsViewingSlotMachine && !MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.IsAnimating)
            || (!MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.IsViewingSlotMachine && MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.IsAnimating))
        {
            // Show HUD
            MonoBehaviourSingleton<HUDManager>.Instance.show_hud();

            // Disable popups
            MonoBehaviourSingleton<PopupManager>.Instance.enable_popups(false);

            // Disable flush surface
            MachineProxy.CurrentMachine.activate_flush_surface(false);

            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_fireworks();
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_reel_effects();

            // Disable ad Banner
            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(false);

            MonoBehaviourSingleton<JackpotSlotMachineUI>.Instance.close_ui();
        }
        else
        {
            // Camera-only move, which is allowed while the effect is active; it waits for shaking
            // to stop and skips itself if the machine is paused or the camera is already
            // animating.
            MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_main_screen_to_slot_machine(true);
        }

        MachineProxy.CurrentMachine.Plow.disable();

        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_lights();
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.CelebrationLargeLooping, SlotMachineLightsType.Invalid);
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_fireworks(m_firework_duration);

        MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item("CoinWalls").apply_effects();

        yield return new WaitForSeconds(m_jackpot_reward_delay);

        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.JackpotBigWin, 1.5f, 1f, false, false, 1f);

        // Uses the serialized reward list, not the output of generate_reward_objects.
        yield return StartCoroutine(slot_machine_reward_coroutine(m_jackpot_reward_object_data));

        // Camera-only return; it only runs when the camera is viewing the slot machine and idle,
        // and the animation's finish callback re-enables shake, the banner and the screen.
        MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_slot_machine_to_main_screen(true);

        MachineProxy.CurrentMachine.Plow.enable();

        PremiumItem giant_coin_effect = MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item("GiantCoin");
        // With a count of zero or less no giant coins spawn and no wait happens.
        for (int i = 0; i < m_num_giant_coins; ++i)
        {
            giant_coin_effect.apply_effects();
            yield return new WaitForSeconds(m_time_between_giant_coin_spawn);
        }

        yield return new WaitForSeconds(m_coin_wave_delay);
        // Starts the wave as a separate coroutine, so the lights stop and the letters reset right
        // away, before the wave finishes.
        coin_wave_effect();

        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_lights();
        MonoBehaviourSingleton<JackpotLetterManager>.Instance.reset_letter_collected();
    }

    public System.Collections.IEnumerator slot_machine_reward_coroutine(List<ItemCollectableID> rewards)
    {
        // The start time lets the wait after spawning cover only the part of the lift animation
        // still running.
        float lift_start = Time.time;
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.move_slot_machine_up();
        m_slot_machine_chute_active.set_value(true);
        ItemCollectable item = null;
        for (int i = 0; i < rewards.Count; ++i)
        {
            item = Singleton<ItemCollector>.Instance.create_item(rewards[i], false);
            // Each item starts at a random one of the three cached chute positions and is pushed
            // by the configured force.
            item.transform.position = SpawnPositions.get_random_entry();
            item.GetComponent<Rigidbody>().AddForce(m_item_spawn_force);
            MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(item);
            yield return new WaitForSeconds(m_time_between_item_spawn);
        }

        float lift_time = Time.time - lift_start;
        // Spawning and lifting overlap; with a 2 second lift and 5 items at 0.15 seconds, 0.75
        // seconds have passed and 1.25 more are waited. An empty list waits the full lift length.
        if (lift_time < MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.MachineUpAnimationLength)
        {
            yield return new WaitForSeconds(MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.MachineUpAnimationLength - lift_time);
        }

        yield return new WaitForSeconds(m_reward_finished_wait);

        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.move_slot_machine_down();
    }

    public void coin_wave_effect()
    {
        StartCoroutine(coin_wave_effect_coroutine());
    }

    private System.Collections.IEnumerator coin_wave_effect_coroutine()
    {
        // Yielding the wave's own enumerator makes this coroutine resume only after the wave ends,
        // so the active flag stays set throughout.
        yield return MonoBehaviourSingleton<CoinEffectWave>.Instance.activate_coroutine();
        IsJackpotEffectActive = false;
    }

    #endregion

    #region members
    [SerializeField]
    private float m_plaque_animation_delay = 1.0f;
    [SerializeField]
    private float m_jackpot_reward_delay = 2.5f;
    [SerializeField]
    private float m_reward_finished_wait = 0.5f;
    [SerializeField]
    private float m_time_between_item_spawn = 0.15f;
    /// <summary>
    /// Downward and backward push given to each spawned reward item's rigidbody.
    /// </summary>
    [SerializeField]
    private Vector3 m_item_spawn_force = new Vector3(0f, -100f, -25f);
    [SerializeField]
    private ItemCollectableID m_premium_currency_coin_id;
    [SerializeField]
    private ItemCollectableID m_primary_currency_stack_4_id;
    [SerializeField]
    private ItemCollectableID m_primary_currency_stack_3_id;
    [SerializeField]
    private ItemCollectableID m_primary_currency_stack_2_id;
    [SerializeField]
    private ItemCollectableID m_primary_currency_coin_id;
    [SerializeField]
    private ItemCollectableID m_premium_currency_10k_coin_id;
    [SerializeField]
    private ItemCollectableID m_primary_currency_10k_coin_id;
    /// <summary>
    /// Items dropped from the chute by activate, in order.
    /// </summary>
    [SerializeField]
    private List<ItemCollectableID> m_jackpot_reward_object_data;
    [SerializeField]
    private int m_num_giant_coins = 3;
    [SerializeField]
    private float m_time_between_giant_coin_spawn = 0.75f;
    [SerializeField]
    private float m_coin_wave_delay = 3f;
    [SerializeField]
    private float m_firework_duration = 3f;

    private NamedValueBool m_slot_machine_chute_active;
    private Vector3[] m_spawn_positions;
    #endregion
}
