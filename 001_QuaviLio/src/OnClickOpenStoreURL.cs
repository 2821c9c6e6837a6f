/*
 * Opens or launches an app whose type comes from the dialog's parameters. When the device is
 * offline and the app is not installed, it shows a status message instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnClickOpenStoreURL : OnClickBase, IDialogCallbacks
{
	#region Private Variables
	/// <summary>
	/// Keeps default(AppType) if the parameter is missing or has the wrong type.
	/// </summary>
	private AppType m_internal_ad_type;
	#endregion
	
	#region Public Methods
	public void OnClick()
	{
		// The message appears only if the device is offline and the app is not installed. An
		// installed app is launched even when offline.
		if (!NetworkStateManager.isConnected && !MarketUtilities.is_application_installed(URLData.Instance.get_package_by_app_type(m_internal_ad_type)))
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f);
		}
		else
		{
			// Both the package and the store URL come from the same app type and are passed to
			// launch_application.
			MarketUtilities.launch_application(URLData.Instance.get_package_by_app_type(m_internal_ad_type), URLData.Instance.get_url_by_app_type(m_internal_ad_type));
		}
	}
	#endregion
	
	#region IDialogCallbacks implementation
	void IDialogCallbacks.on_parameters (System.Collections.Generic.Dictionary<DialogParamType, object> param_list)
	{
		object param_object = null;
		// The dialog's parameter list is the only place this component gets its app type, under
		// the PuzzleBoardInternalAdType key.
		if (param_list.TryGetValue(DialogParamType.PuzzleBoardInternalAdType, out param_object)) {
			if (param_object is AppType) {
				m_internal_ad_type = (AppType)param_object;
			} else {
			}
		} else {
		}
	}

	void IDialogCallbacks.on_create ()
	{
	}

	void IDialogCallbacks.on_destroy ()
	{
	}

	void IDialogCallbacks.on_enable ()
	{
	}

	void IDialogCallbacks.on_disable ()
	{
	}

	void IDialogCallbacks.on_showing ()
	{
	}

	void IDialogCallbacks.on_shown ()
	{
	}

	void IDialogCallbacks.on_covering ()
	{
	}

	void IDialogCallbacks.on_covered ()
	{
	}

	void IDialogCallbacks.on_uncovering ()
	{
	}

	void IDialogCallbacks.on_uncovered ()
	{
	}

	void IDialogCallbacks.on_hiding ()
	{
	}

	void IDialogCallbacks.on_hidden ()
	{
	}
	#endregion
}
