/*
 * Serializable settings for one tutorial prompt, read by TutorialManager. They set which resource
 * to create, when it may appear, how its shown state is stored, and what is suspended while it is
 * visible. ShowIfReady, on_dismiss_callback and DisplayPositionOffset are hidden from the
 * inspector and set from code.
 */
using System;
using UnityEngine;

/**
This class defines a single tutorial prompt and all parameters associated with displaying and managing it.
*/

[Serializable]
public class TutorialPrompt
{
    /// <summary>
    /// An invalid ResourceId makes the manager drop the prompt and never record it as shown.
    /// </summary>
    public ResourceID ResourceId                = default;
    public bool       MainScreenNoDialogsOnly   = false; // Player must be on main screen with no dialogs open to display.
    public bool       AllowHardwareButtonsWhenShown = false; // Some tutorials might require allowance of hardware buttons (ie. android back button)
    /// <summary>
    /// Must be true before the manager displays the prompt; show_tutorial and set_has_been_shown
    /// set it.
    /// </summary>
    [HideInInspector] public bool ShowIfReady = false;
    public string SaveKey = string.Empty; // If set to anything other than an empty string, "hasBeenShown" will be saved to preferences with this key.
    public bool   Pause                  = true;  // If set to true, the Time.timeScale gets set to 0 while the tutorial is displayed.
    public bool   ClearAndDisablePopups  = true; // Clears any queued popups and disables new popups until dismissed.
    public bool   TurnOffAdsWhileShown   = true; // Turns off adds while tutorial is shown
    [HideInInspector] public Action on_dismiss_callback = null;
    [HideInInspector] public Vector3 DisplayPositionOffset = Vector3.zero; // Offset that tutorials can be displayed that will apply to its ChildRoot object only (not any scaling/background objects).
}
