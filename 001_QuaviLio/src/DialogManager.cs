using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps open dialogs as a stack in m_dialog_list, with the last entry on top, and drives their
/// lifecycle callbacks.
/// </summary>
public class DialogManager : MonoBehaviourSingleton<DialogManager>,
							 ICallbackRegistry
{
	// PUBLIC/INTERNAL INTERFACE

	public int		NumDialogs
	{
		get { return m_dialog_list.Count; }
	}

	/// <summary>
	/// Returns the name of the topmost visible dialog, or null 
    /// if no visible dialogs exist.
	/// </summary>
	public string	VisibleDialog
	{
        get
        {
            // Scans from the top of the list, so an active upper dialog is returned before any
            // below it.
            for (int i = m_dialog_list.Count - 1; i >= 0; --i)
            {
                DialogBase dialog_base = m_dialog_list[i];
                if (dialog_base.gameObject.activeInHierarchy)
                { return dialog_base.Name; }
            }
            return null;
        }
	}

	/// <summary>
	/// Open a dialog from a resource id.
	/// </summary>
	/// <param name='resource_id'>
	/// Resource id (eg GameSubResourceID.DIALOG_SUMMARY_SCORE).
	/// </param>
	/// <param name='param_list'>
	/// Parameters.
	/// </param>
	/// <returns>
	/// Returns the GameObject for the dialog, or null if a dialog couldn't be found or loaded.
	/// </returns>
	public GameObject	open_from_id(ResourceID resource_id, Dictionary<DialogParamType, object> param_list=null)
	{
		if (resource_id == null) { return null; }
		if (!resource_id.IsValid) { return null; }

		// Get the cached resource for this id, if we have one
		ResourceLoader dialog_loader = ResourceLoader.get_loader_from_id(resource_id);
		if (dialog_loader == null)
		{
			// We don't have a cached resource so we'll create a loader to do the loading for us
			dialog_loader = ResourceLoader.create_new_loader(resource_id.BackupRecoveryPath, gameObject);
			// The new loader is given the requested id so later lookups by id find it.
			dialog_loader.ResourceIDNew.copy(resource_id);
		}

		return open_from_loader(dialog_loader, param_list);
	}

	/// <summary>
	/// Opens a dialog from an older named resource id (its prefab is loaded from Resources by name).
	/// Returns the GameObject for the dialog, or null if the prefab couldn't be found or loaded.
	/// </summary>
	public GameObject	open_from_id(ResourceManager.ResourceId resource_id, Dictionary<DialogParamType, object> param_list=null)
	{
		return open_from_prefab(ResourceManager.load_from_resources<GameObject>(resource_id), param_list);
	}

	/// <summary>
	/// Opens the dialog from the provided prefab.  This allows us to avoid resource manager/string building
	/// when we already have the prefab we need.
	/// Returns the GameObject for the dialog, or null if a dialog couldn't be found or loaded.
	/// </summary>
	public GameObject	open_from_prefab(GameObject dialog_prefab, Dictionary<DialogParamType, object> param_list=null)
	{
		if (dialog_prefab == null) { return null; }

		// Get the cached resource for this id, if we have one
		ResourceLoader dialog_loader = ResourceLoader.get_loader_from_name(dialog_prefab.name);
		if (dialog_loader == null)
		{
			// We don't have a cached resource so we'll create a loader to do the loading for us
			dialog_loader = ResourceLoader.create_new_loader(dialog_prefab.name, gameObject);
		}

		dialog_loader.Prefab = dialog_prefab;
		return open_from_loader(dialog_loader, param_list);
	}
	
	public GameObject	open_from_loader(ResourceLoader loader, Dictionary<DialogParamType, object> param_list=null)
	{
		if (loader == null) { return null; }

		// Load the dialog (by instantiating it)
		bool new_object_created = loader.CachedResource == null;
		GameObject dialog_object = loader.load();
		if (dialog_object != null)
		{
			open_from_object(dialog_object, new_object_created);

			// Apply the params
			if (param_list != null)
			{
				apply_parameters(dialog_object, param_list);
			}	
		}

		return dialog_object;
	}

	public void		open_from_object(GameObject dialog_object, bool new_object_created = true) // a dialog opening itself (once, at Start) counts as new
	{
		if (dialog_object == null) { return; }

		// Prepare the cached callback list and all dialog callbacks
		DialogBase dialog_base = dialog_object.GetComponent<DialogBase>();
		// Cached before on_create so the callbacks can be called, and again afterwards because
		// on_create may add child objects that bring more callbacks.
		dialog_base.cache_callback_list();

		if (new_object_created)
		{
			foreach (IDialogCallbacks callback in dialog_base.ListOfCallbacks)
			{
				callback.on_create();
			}
		}

		dialog_base.cache_callback_list();

		// Enable
		enable_dialog(dialog_object);

		if (on_dialog_opened_event != null)
		{
			on_dialog_opened_event(dialog_base.Name);
		}
		Menus.Instance.DisableHUDSparkles = true;
	}

	public void		apply_parameters(GameObject dialog_object, Dictionary<DialogParamType, object> param_list)
	{
		if (dialog_object == null) { return; }

		DialogBase dialog_base = dialog_object.GetComponent<DialogBase>();
		if (dialog_base != null &&
		    param_list != null)
		{
			foreach (IDialogCallbacks callback in dialog_base.ListOfCallbacks)
			{
				callback.on_parameters(param_list);
			}
		}
	}

	/// <summary>
	/// Returns the topmost dialog that is not closing, or null if there is none.
	/// </summary>
	public DialogBase find_tail_dialog()
	{
		// Find what will be the tail dialog, which is either the currently visible dialog
		// or the currently 'opening' dialog.
		for (int i = m_dialog_list.Count - 1; i >= 0; --i)
		{
			if (m_dialog_list[i] != null && !m_dialog_list[i].IsClosing)
			{
				return m_dialog_list[i];
			}
		}

		return null;
	}

	public void		enable_dialog(GameObject dialog_game_object)
	{
		if (dialog_game_object == null) { return; }

		// Don't add objects to the dialog manager if they already exist
		if (m_dialog_list.Contains(dialog_game_object.GetComponent<DialogBase>())) { return; }

		// Position the dialog
		var dialog_base = dialog_game_object.GetComponent<DialogBase>();
		// Each new dialog sits one separation step past the tail. Example: tail at z -50,
		// DepthAdjustment 0, so the new one goes to -100, nearer the camera.
		float z_position = DIALOG_Z_SEPARATION;
		var tail_dialog = find_tail_dialog();
		if (tail_dialog != null)
		{
			z_position = tail_dialog.transform.localPosition.z + DIALOG_Z_SEPARATION + dialog_base.DepthAdjustment;
		}
		else
		{
			z_position = DIALOG_Z_SEPARATION + dialog_base.DepthAdjustment;
		}

		Vector3 position = dialog_game_object.transform.localPosition;
		position.z = z_position;
		dialog_game_object.transform.localPosition = position;

		// Tell the old (tail) dialog that it's now covered
		if (tail_dialog != null)
		{
			// The old tail is told it is being covered before the new dialog is enabled and added.
			foreach (IDialogCallbacks old_tail_callback in tail_dialog.ListOfCallbacks)
			{
				old_tail_callback.on_covering();
			}
		}

		// Call any callback scripts on the dialog root
		foreach (IDialogCallbacks new_tail_callback in dialog_base.ListOfCallbacks)
		{
			new_tail_callback.on_enable();
		}

		// Add the dialog to the bottom of the list
		m_dialog_list.Add(dialog_base);
		// Removal from the stack happens in on_dialog_hidden_listener, once the dialog reports it
		// is hidden.
		dialog_base.on_hidden_event += on_dialog_hidden_listener;

		// Notify the dialog it's now on top
		foreach (IDialogCallbacks new_tail_callback in dialog_base.ListOfCallbacks)
		{
			new_tail_callback.on_showing();
		}
	}

	public void		close(GameObject dialog_object)
	{
		if (dialog_object == null) { return; }

		// Call on_uncovering() on the second from last dialog
		DialogBase dialog_base = dialog_object.GetComponent<DialogBase>();
		// Marked closing at once so find_tail_dialog skips it while it plays its hide.
		dialog_base.IsClosing = true;

		// Only the top dialog uncovers the one below it; closing a dialog lower in the stack tells
		// no one.
		if (m_dialog_list.Count > 1 &&
			dialog_base == m_dialog_list[m_dialog_list.Count - 1])
		{
			DialogBase second_last = m_dialog_list[m_dialog_list.Count - 2];

			if (second_last != null)
			{
				foreach (IDialogCallbacks second_last_callback in second_last.ListOfCallbacks)
				{
					second_last_callback.on_uncovering();
				}
			}
		}

		// Notify the dialog to close
		foreach (IDialogCallbacks callback in dialog_base.ListOfCallbacks)
		{
			callback.on_hiding();
		}
	}

	public enum ClosedDialog
	{
		None,
		LastRemaining,
		Tutorial,
		Other
	}
		
	public void		close_all_dialogs()
	{	
		List<DialogBase> tutorial_list =  new List<DialogBase>();
		
		// Walks from the top down. Tutorial dialogs are taken out and kept; all others are asked
		// to close.
		for (int i = m_dialog_list.Count - 1; i >= 0; --i)
		{
			if (m_dialog_list[i] == null) { continue; }
			
			if (m_dialog_list[i].IsTutorial)
			{
				//cache tutorial dialog to be added back in later because setting
				//IsClosing is not instantaneous and can cause looping
				tutorial_list.Add(m_dialog_list[i]);
				
				m_dialog_list.RemoveAt(i);
			}
			else
			{
				close(m_dialog_list[i].gameObject);
				
				if( on_dialog_closed_event != null )
				{
					on_dialog_closed_event();
				}
			}
		}

		// Enable popups if we are on the main screen
		if (Menus.CurrentScreen == ScreenType.Main)
		{
			PopupManager.Instance.enable_popups(true);
		}
		
		// Cleared here, so the hidden listeners later call Remove on entries that are already
		// gone.
		m_dialog_list.Clear();
		
		// Walking the cached list backwards puts the tutorials back in their original
		// bottom-to-top order.
		for (int i = tutorial_list.Count - 1; i >= 0; --i)
		{
			m_dialog_list.Add(tutorial_list[i]);
		}
	}

	public void		close_parent_dialog(GameObject dialog_object)
	{
		if (dialog_object == null) { return; }

		// Close the first parent
		Transform parent_transform = dialog_object.transform;
		// Climbs from the given object to the first DialogBase above it and closes that one.
		while (parent_transform != null)
		{
			// Reach the end point when in prefab dialog mode
			ResourceLoader loader = parent_transform.GetComponent<ResourceLoader>();
			if (loader != null &&
			    loader.CachedResource != null)
			{
				// If it can find the reference to the dialog, stop there
				parent_transform = loader.CachedResource.transform;
			}

			if (parent_transform.GetComponent<DialogBase>() != null)
			{
				close(parent_transform.gameObject);
				break;
			}
			parent_transform = parent_transform.parent;
		}
	}

	/// <summary>
	/// Runs when a dialog has finished hiding: takes it off the stack, disables its callbacks and
	/// unloads it.
	/// </summary>
	void		on_dialog_hidden_listener(DialogBase dialog_base)
	{
		// Cleanup
		dialog_base.on_hidden_event -= on_dialog_hidden_listener;
		m_dialog_list.Remove(dialog_base);

		// Call OnDisable() on the dialogs' callback scripts
		// Before the root itself is disabled, so it may maintain some state
		foreach (IDialogCallbacks callback in dialog_base.ListOfCallbacks)
		{
			callback.on_disable();
		}

		// Unload the dialog if it was loaded dynamically using the resource manager
		//
		// Because we may not have instantiated the prefab ourselves
		// there's a race condition where the dialog may not have instantiated it's
		// ResourceLoader yet.
		// FIX: We attach the ResourceLoader to dialog's parent
		// so it'll always be destroyed last frame
		if (dialog_base.transform.parent != null)
		{
			var dialog_loader = dialog_base.transform.parent.GetComponent<ResourceLoader>();
			if (dialog_loader != null)
			{
				// The ResourceLoader sits on the dialog's parent, so it is found there and not on
				// the dialog.
				dialog_loader.unload();
			}
		}

		// Re-enable popups once the last dialog has closed on the main screen
		if (NumDialogs == 0 && Menus.CurrentScreen == ScreenType.Main)
		{
			PopupManager.Instance.enable_popups(true);
		}

		if (on_dialog_closed_event != null)
		{
			on_dialog_closed_event();
		}
		Menus.Instance.DisableHUDSparkles = false;
	}

	public void		init()
	{
		StopwatchHelper.Start(string.Empty);

		// Register callbacks
		m_callbacks.register_callback("OpenDialog", open_dialog_listener);
		m_callbacks.register_callback("CloseDialog", close_dialog_listener);
		m_callbacks.register_callback("CloseAllDialogs", close_all_dialogs_listener);

		StopwatchHelper.Stop(string.Empty);
	}

	void		open_dialog_listener(int index, GameObject prefab_object)
	{
		if (prefab_object == null) { return; }

		// Check if the prefab being called was created from the resource manager first
		var dialog_loader = prefab_object.GetComponent<ResourceLoader>();
		if (dialog_loader != null)
		{
			open_from_loader(dialog_loader);
		}
		else
		{
			open_from_prefab(prefab_object);
		}
	}

	void		close_dialog_listener(int index, GameObject dialog_object)
	{
		if (dialog_object == null) { return; }

		close_parent_dialog(dialog_object);
	}

	void		close_all_dialogs_listener(int index, GameObject dialog_object)
	{
		close_all_dialogs();
	}

	public DialogBase get_dialog(int index)
	{
		return m_dialog_list[index];
	}

	public DialogBase get_dialog(string dialog_name)
	{
		for (int i = 0; i < m_dialog_list.Count; ++i)
		{
			if (m_dialog_list[i].Name == dialog_name)
			{
				return m_dialog_list[i];
			}
		}
		return null;
	}

	public bool		is_dialog_open(string dialog_name)
	{
		for (int i = 0; i < m_dialog_list.Count; ++i)
		{
			if (m_dialog_list[i].Name == dialog_name)
			{
				return true;
			}
		}
		return false;
	}

	public bool		is_top_dialog(string dialog_name)
	{
		if (NumDialogs == 0) { return false; }

		return (m_dialog_list[NumDialogs-1].Name == dialog_name);
	}
	
	public void		close_up_to_dialog(string dialog_name)
	{
		// Closes dialogs from the top down until the named one is reached; the named dialog stays
		// open. If the name is missing, all are closed.
		for (int i = NumDialogs - 1; NumDialogs > 0 && i >= 0; --i)
		{
			DialogBase dialog = get_dialog(i);
			if (dialog == null) { continue; }
			
			if (dialog.Name == dialog_name)
			{
				break;
			}
			
			close(dialog.gameObject);
		}
	}

	public ClosedDialog		close_up_to_next_back_stop()
	{
        ClosedDialog lastDialogClosed = ClosedDialog.None;

        // Captured before closing, because close only marks dialogs and the stack shrinks later,
        // in the hidden listener.
        int originalTopDialogIndex = NumDialogs - 1;
		for (int i = originalTopDialogIndex; NumDialogs > 0 && i >= 0; --i)
		{
			DialogBase dialog = get_dialog(i);
			if (dialog == null) { continue; }

            if (dialog.IsTutorial)
            { return ClosedDialog.Tutorial; }
            
            // A back stop ends the walk unless it is the dialog we started from, so the top one
            // can always be closed.
            if (dialog.IsBackStop && i != originalTopDialogIndex)
            { return ClosedDialog.Other; }
			
			close(dialog.gameObject);
            lastDialogClosed = ClosedDialog.LastRemaining;
		}

        return lastDialogClosed;
	}

	// INTERNAL

	const float DIALOG_Z_SEPARATION = -50.0f;

   	// Internally cached
	List<DialogBase>	m_dialog_list = new List<DialogBase>();

	// Callbacks
	CallbackRegistry    m_callbacks = new CallbackRegistry();

	// LIFECYCLE

	void		Awake()
	{
		Instance = this;
	}

	// LISTENERS

	public static event Action<string>		on_dialog_opened_event;
	public static event Action              on_dialog_closed_event;

	// ICallbackRegistry

	bool	ICallbackRegistry.call(string name, int index, GameObject game_object)
	{
		return m_callbacks.call(name, index, game_object);
	}

	IEnumerable<string>		ICallbackRegistry.get_callbacks()
	{
		return m_callbacks.get_callbacks();
	}

	void					ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
	{
		m_callbacks.register_callback(name, callback);
	}
}
