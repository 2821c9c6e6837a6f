using UnityEngine;
using System;

[RequireComponent(typeof(UnityEngine.Collider))]
[RequireComponent(typeof(UIPanel))]//Need to have an NGUI panel so that NGUI treats this as a thing it can intercept with it's Raycast.
public class NGUIInputBlocker : MonoBehaviour
{
    /// <summary>
    /// Raw layer index compared with the hovered NGUI object; it must match the layer the UI lives
    /// on.
    /// </summary>
    private const int NGUI_LAYER = 9;

    /// <summary>
    /// Only the first instance is kept. Later ones return early in Awake, leaving m_collider null,
    /// so their Update does nothing.
    /// </summary>
    private static NGUIInputBlocker s_instance = null;//This is quite a dirty solution but it will save us from begining using the blocker as a singleton where we can't actually guantee only one.
    private Collider m_collider;
    #region engine functions
    void Awake()
    {
        if (s_instance == null) {
            s_instance = this;
        } else {
            return;
        }
        m_collider = GetComponent<Collider>();
        Menus.on_before_screen_change_event += on_before_screen_change_listener;
    }

    void OnDestroy()
    {
        Menus.on_before_screen_change_event -= on_before_screen_change_listener;
    }

    void Update()
    {
        if (m_collider != null) {
            // The blocker collider is on only while NGUI hovers an object on the UI layer. While
            // it is on, accelerometer shake is off so touches on menus don't shake the board.
            bool is_enabled = UICamera.hoveredObject && UICamera.hoveredObject.layer == NGUI_LAYER;
            if (is_enabled != m_collider.enabled){
                m_collider.enabled = is_enabled;
                if(is_enabled){
                    MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeViaAccelerometerEnabled = false;
                }else{
                    MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeViaAccelerometerEnabled = true;
                }

            }
        }
    }
    #endregion
    #region callback methods
    private void on_before_screen_change_listener(ScreenType screen_before_change, ScreenType screen_after_change, bool is_forced_transition)
    {
        // These screens are played on directly, so blocking is dropped, the hover is cleared and
        // shake input is restored. Every other screen blocks touches behind it.
        if (screen_after_change == ScreenType.Main || screen_after_change == ScreenType.Welcome || screen_after_change == ScreenType.Prize || screen_after_change == ScreenType.NewPrizeScreen || screen_after_change == ScreenType.Puzzle) {
            m_collider.enabled = false;
            UICamera.hoveredObject = null;
            MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeViaAccelerometerEnabled = true;
        } else {
            m_collider.enabled = true;
        }
    }
    #endregion

    /// <summary>
    /// Does nothing when there is no instance or the status is unchanged.
    /// </summary>
    public static void set_ngui_blocker_status(bool is_enabled) {
        if (s_instance != null && is_enabled != s_instance.m_collider.enabled) {
            s_instance.m_collider.enabled = is_enabled;
            if (!is_enabled) {//Release the hoverObject so things behind this wall don't think they are hovered.
                UICamera.hoveredObject = null;
                MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeViaAccelerometerEnabled = true;
            }
        }
    }
}
