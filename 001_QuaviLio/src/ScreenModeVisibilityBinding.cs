/*
 * Shows this object and all its descendants only while the current screen matches m_screen_mode.
 * After each screen change it turns the UIPanel, Renderer and Collider components on or off. It
 * never deactivates the GameObjects themselves, so their scripts keep running.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenModeVisibilityBinding : MonoBehaviour
{
    #region Serialized
    [SerializeField]
    private ScreenType m_screen_mode = ScreenType.HUB;
    #endregion

    private void Awake()
    {
        // The subscription lasts until this object is destroyed, so the visibility only changes from
        // the next screen change onward.
        Menus.on_after_screen_change_event += on_screen_change_listener;
    }

    private void OnDestroy()
    {
        Menus.on_after_screen_change_event -= on_screen_change_listener;
    }

    /// <summary>
    /// Only the new screen matters here. The old screen and the forced flag are ignored.
    /// </summary>
    private void on_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
    {
        set_visible(new_screen == m_screen_mode);
    }

    private void set_visible(bool is_visible)
    {
        set_visible(gameObject, is_visible);
    }

    /// <summary>
    /// Depth-first recursion over the whole child hierarchy. Each object is handled before its
    /// children.
    /// </summary>
    private void set_visible(GameObject game_object, bool is_visible)
    {
        set_renderer_visible(game_object, is_visible);

        for (int i = 0; i < game_object.transform.childCount; i++)
        {
            set_visible(game_object.transform.GetChild(i).gameObject, is_visible);
        }
    }

    /// <summary>
    /// Only the enabled flags change. Hidden objects keep all their components, and their colliders
    /// stop taking input.
    /// </summary>
    private static void set_renderer_visible(GameObject game_object, bool is_visible)
    {
        IList<UIPanel> ui_panels = game_object.GetComponents<UIPanel>();
        foreach (UIPanel ui_panel in ui_panels)
        {
            ui_panel.enabled = is_visible;
        }

        IList<Renderer> renderers = game_object.GetComponents<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = is_visible;
        }

        IList<Collider> colliders = game_object.GetComponents<Collider>();
        foreach (Collider collider in colliders)
        {
            collider.enabled = is_visible;
        }
    }
}
