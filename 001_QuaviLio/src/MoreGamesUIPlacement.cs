/*
 * On Amazon builds, Awake moves the notification toggle to a serialized local position and then
 * destroys this component's GameObject; on other platforms nothing changes.
 */
using System.Diagnostics;
using UnityEngine;

public class MoreGamesUIPlacement : MonoBehaviour {
    
    [SerializeField] private Transform m_notification_toggle;
    
    [SerializeField] private Vector3 m_no_more_games_button_notification_toggle_position = Utility.VECTOR3_ZERO;
    
    protected void Awake() {
        if (Platforms.IsAmazon) {
            m_notification_toggle.localPosition = m_no_more_games_button_notification_toggle_position;
            Destroy(this.gameObject);
        }
    }
    
    /// <summary>
    /// ConditionalAttribute strips calls to this method unless UNITY_EDITOR is defined, so the
    /// check exists only in editor builds.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    void validity_checks() {
        if (m_notification_toggle == null) {
            UnityEngine.Debug.LogError("m_notification_toggle not hooked up.", this);
        }
    }
}
