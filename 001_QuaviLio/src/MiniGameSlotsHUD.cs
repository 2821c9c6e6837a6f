using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// HUD for the slots mini-game: shows which reward was won, with its amount, and routes the back
/// button to hide the game.
/// </summary>
public class MiniGameSlotsHUD : MonoBehaviour, ICallbackRegistry
{
    /// <summary>
    /// Use the animation component to play the reward animation - because we need it to be
    /// cached eg. backgorund color, instead of re-loading itself which would reset because we can't
    /// pop it in the asset bundle in the same way we would have if we had a resource ID for a prefab.
    /// </summary>
    [SerializeField] private Animation m_reward_animation;
    [SerializeField] private UILabel m_reward_label;

    [SerializeField] private RewardIconDefinition[] m_reward_icons; //The Icon for each reward we can receive.

    /// <summary>
    /// Registered in Awake under "MiniGameSlotsHUD.RewardAmount"; the label reads it through the
    /// named value registry instead of being set directly.
    /// </summary>
    protected NamedValueString m_reward_amount; //This will update the label with the amount rewarded, see prefab for more details.

    MiniGameSlots m_mini_game_slots;
    private CallbackRegistry m_callbacks = new CallbackRegistry();

    #region engine functions
    void Awake()
    {
        (this as ICallbackRegistry).register_callback("OnBackButtonClicked", on_back_button_clicked_listener);
        // Starts empty so the label shows no amount before a reward has played.
        m_reward_amount = NamedValueRegistry.Root.set_string("MiniGameSlotsHUD.RewardAmount", string.Empty);
    }
    #endregion

    #region private function
    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void validity_checks()
    {
        if (m_reward_animation == (Animation)null) {
        }

        if (m_reward_icons.Length == 0) {
        } else {
            for (int i = 0; i < m_reward_icons.Length; i++) {
                if (m_reward_icons[i].m_reward_icon_gameobject == null) {
                }
            }
        }

        if (m_reward_label == (UILabel)null) {
        }
    }
    #endregion

    #region public functions
    /// <summary>
    /// Hides every reward icon so only the icon picked by play_reward_animation is ever shown.
    /// </summary>
    public void init(MiniGameSlots mini_game_slots)
    {
        m_mini_game_slots = mini_game_slots;
        for (int i = 0; i < m_reward_icons.Length; i++) {
            m_reward_icons[i].m_reward_icon_gameobject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns on the icon whose identifier matches and turns off all others. If no icon matches,
    /// every icon is hidden and the label keeps its previous text.
    /// </summary>
    public void play_reward_animation(string reward_identifier, int reward_amount)
    {
        // An amount of 1 or less shows no number, so a single prize reads as just its name; for
        // example 5 shows "5" and 1 shows nothing.
        m_reward_amount.set_value(reward_amount > 1 ? reward_amount.ToString():string.Empty);
        for (int i = 0; i < m_reward_icons.Length; i++) {
            bool selected_prize = m_reward_icons[i].m_reward_identifier == reward_identifier;
            m_reward_icons[i].m_reward_icon_gameobject.SetActive(selected_prize);
            if (selected_prize) {
                m_reward_label.text = m_reward_icons[i].m_reward_name;
            }
        }
        m_reward_animation.Play();
    }

    /// <summary>
    /// Callers can wait this many seconds for the reward animation to finish. It reads the default
    /// clip, so the Animation must have one assigned.
    /// </summary>
    public float get_reward_animation_time()
    {
        return m_reward_animation.clip.length;
    }
    #endregion
    #region callback listeners
    /// <summary>
    /// Needs init to have run first, or m_mini_game_slots is null.
    /// </summary>
    private void on_back_button_clicked_listener(int index, GameObject button)
    {
        m_mini_game_slots.hide_game();
    }
    #endregion
    #region ICallbackRegistry implementation
    bool ICallbackRegistry.call(string name, int index, GameObject game_object)
    {
        return m_callbacks.call(name, index, game_object);
    }

    IEnumerable<string> ICallbackRegistry.get_callbacks()
    {
        return m_callbacks.get_callbacks();
    }

    void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
    {
        m_callbacks.register_callback(name, callback);
    }
    #endregion

    [System.Serializable]
    private class RewardIconDefinition
    {
        public UnityEngine.GameObject m_reward_icon_gameobject; //The GameObject the icons are on.
        public string m_reward_identifier = string.Empty; //Same as the one in the reward ID. This is used to identify the rewards in the spinner.
        public string m_reward_name = string.Empty; //The small label that will be part of the main Label - see Prefab for more details.
    }
}
