/*
 * Routes dialog objects to a shared DialogManager: each enable calls enable_dialog, and the first
 * Start calls open_from_object. set_handlers must run before any such object is enabled.
 */
using UnityEngine;

public class DialogInitOnEnable : MonoBehaviour {

    private static DialogManager s_dialog_manager = null;

    public static void set_handlers(DialogManager dialog_manager)
    {
        s_dialog_manager = dialog_manager;
    }

    void Start()
    {
        s_dialog_manager.open_from_object(gameObject);
    }

    void OnEnable()
    {
        s_dialog_manager.enable_dialog(gameObject);
    }
}
