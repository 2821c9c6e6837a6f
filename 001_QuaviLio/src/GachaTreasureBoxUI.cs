/*
 * Drives a dialog that reveals gacha rewards one after another. When the dialog enables, the
 * machine is paused and the appear animation plays. The "open_box" callback then starts a
 * coroutine that handles each reward KompuGacha reports: it publishes the reward's type through
 * named values, plays the open, idle and fly-off animations, then collects the reward. A second
 * "open_box" during the sequence sets a fast-forward flag instead of starting another run. When no
 * reward is left, the dialog closes up to the next back stop and the machine is unpaused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaTreasureBoxUI : MonoBehaviour, IDialogCallbacks, ICallbackRegistry
{
    [SerializeField] private Animation m_box_animation;
    [SerializeField] private float m_idle_time = 5;
    [SerializeField] private float m_fast_forward_speed = 4;

    private CallbackRegistry m_callback_registry = new CallbackRegistry();
    private bool m_fast_forward_animation;

    private NamedValueBool m_box_is_opening_value;
    private NamedValueInt m_treasure_type_value;
    private NamedValueInt m_treasure_text_type_value;

    private const string APPEAR_ANIMATION = "Gacha_rewardAppear";
    private const string OPEN_ANIMATION = "Gacha_rewardOpen";
    private const string IDLE_ANIMATION = "Gacha_rewardIdle";
    private const string FLY_OFF_ANIMATION = "Gacha_rewardFlyOff";

    /// <summary>
    /// Registered on the local registry, so open_box can be invoked by name through
    /// ICallbackRegistry.call.
    /// </summary>
    private void Awake()
    {
        ((ICallbackRegistry)this).register_callback("open_box", open_box);
    }

    // Setup the named values for the treasure box
    private void setup_named_values()
    {
        // Each value is looked up only while its field is null, so later dialog enables reuse the
        // handles from the first one.
        if (m_box_is_opening_value == null)
        {
            m_box_is_opening_value = NamedValueRegistry.Root.set_bool("BoxIsOpening", false);
        }
        if (m_treasure_type_value == null)
        {
            m_treasure_type_value = NamedValueRegistry.Root.set_int("TreasureType", (int)PlayerResourceType.None);
        }
        if (m_treasure_text_type_value == null)
        {
            m_treasure_text_type_value = NamedValueRegistry.Root.set_int("TreasureTextType", (int)PlayerResourceType.None);
        }
    }

    /// <summary>
    /// Relies on setup_named_values having run from on_enable. The index and game object passed in
    /// are ignored.
    /// </summary>
    private void open_box(int index, GameObject game_object)
    {
        if (!m_box_is_opening_value.get_value())
        {
            StartCoroutine(open_box_coroutine());
        }
        else
        {
            m_fast_forward_animation = true;
        }
    }

    private void OnEnable()
    {
        // If the object was disabled mid-opening, the flag is still true, so enabling it again
        // resumes the sequence in a new coroutine.
        if (m_box_is_opening_value != null && m_box_is_opening_value.get_value())
        {
            StartCoroutine(open_box_coroutine());
        }
    }

    private IEnumerator open_box_coroutine()
    {
        // Without a current machine nothing runs, and the opening flag is never set.
        if (MachineProxy.HasCurrentMachine)
        {
            // Set before the wait, so a second click during the appear animation fast-forwards
            // instead of starting a second opening.
            m_box_is_opening_value.set_value(true);

            // An appear animation that is still running is sped up rather than waited out at
            // normal speed.
            if (m_box_animation.IsPlaying(APPEAR_ANIMATION))
                m_box_animation[APPEAR_ANIMATION].speed = m_fast_forward_speed;

            while (m_box_animation.isPlaying)
                yield return new WaitForEndOfFrame();

            // Each pass shows the current reward and then collects it. The loop ends when
            // CurrentReward reads None.
            while (MonoBehaviourSingleton<KompuGacha>.Instance.CurrentReward != KompuGacha.Treasure.None)
            {
                m_treasure_type_value.set_value((int)MonoBehaviourSingleton<KompuGacha>.Instance.CurrentReward);
                MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.PrizeBox);
                m_box_animation.Play(OPEN_ANIMATION);

                while (m_box_animation.isPlaying)
                {
                    // The flag is not cleared between rewards, so once it is set it speeds up
                    // every later reward in this run.
                    if (m_fast_forward_animation)
                    {
                        m_box_animation[OPEN_ANIMATION].speed = m_fast_forward_speed;
                    }
                    yield return new WaitForEndOfFrame();
                }

                // The text type follows the treasure type only after the open animation has
                // finished.
                m_treasure_text_type_value.set_value(m_treasure_type_value.get_value());

                MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.PrizeReceived);
                m_box_animation.Play(IDLE_ANIMATION);

                // With m_idle_time 5 and frames of 0.02 s, the idle pose holds for about 250
                // frames. It ends earlier on the first frame the fast-forward flag is set.
                float t_wait = m_idle_time;
                while (t_wait > 0)
                {
                    if (m_fast_forward_animation)
                    {
                        break;
                    }

                    yield return new WaitForEndOfFrame();
                    t_wait -= Time.deltaTime;
                }

                m_box_animation.Play(FLY_OFF_ANIMATION);

                while (m_box_animation.isPlaying)
                    yield return new WaitForEndOfFrame();

                MonoBehaviourSingleton<KompuGacha>.Instance.collect_treasure();
                // Both values go back to None after collection, leaving the next pass to publish
                // the next reward.
                m_treasure_type_value.set_value((int)PlayerResourceType.None);
                m_treasure_text_type_value.set_value((int)PlayerResourceType.None);
            }

            // Runs after the last reward and undoes the pause from on_enable, using the same
            // "GachaBox" tag.
            m_box_is_opening_value.set_value(false);
            MonoBehaviourSingleton<DialogManager>.Instance.close_up_to_next_back_stop();
            MachineProxy.CurrentMachine.pause(false, false, "GachaBox");
        }
    }

    /// <summary>
    /// This member and the next two forward straight to m_callback_registry.
    /// </summary>
    bool ICallbackRegistry.call(string name, int index, GameObject game_object)
    {
        return m_callback_registry.call(name, index, game_object);
    }

    IEnumerable<string> ICallbackRegistry.get_callbacks()
    {
        return m_callback_registry.get_callbacks();
    }

    void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
    {
        m_callback_registry.register_callback(name, callback);
    }

    void IDialogCallbacks.on_enable()
    {
        if (!MachineProxy.HasCurrentMachine)
            return;

        // Clears any fast-forward left over from an earlier opening before the new appear
        // animation plays.
        m_fast_forward_animation = false;
        setup_named_values();
        MachineProxy.CurrentMachine.pause(true, false, "GachaBox");
        m_box_animation.Play(APPEAR_ANIMATION);
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.NewPrizeAppears);
    }

    void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
    {
    }

    void IDialogCallbacks.on_create()
    {
    }

    void IDialogCallbacks.on_destroy()
    {
    }

    void IDialogCallbacks.on_disable()
    {
    }

    void IDialogCallbacks.on_showing()
    {
    }

    void IDialogCallbacks.on_shown()
    {
    }

    void IDialogCallbacks.on_covering()
    {
    }

    void IDialogCallbacks.on_covered()
    {
    }

    void IDialogCallbacks.on_uncovering()
    {
    }

    void IDialogCallbacks.on_uncovered()
    {
    }

    void IDialogCallbacks.on_hiding()
    {
    }

    void IDialogCallbacks.on_hidden()
    {
    }
}
