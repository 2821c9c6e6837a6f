/*
 * Opens the privacy policy, the terms of service or a custom URL in the external browser, but only
 * while connected.
 */
using UnityEngine;

public class OnClickOpenURL : OnClickBase
{
	#region Private Variables
	private enum URLType
	{
		Other,
		PrivacyPolicy,
		TermsOfService
	}
	
	[SerializeField] private string m_other_url;
	[SerializeField] private URLType m_url_type = URLType.PrivacyPolicy;
	#endregion
    #region Public Methods

    public void OnClick()
    {
		// When offline, a status message is shown for 3 seconds and nothing is opened.
		if (!NetworkStateManager.isConnected)
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f);
			return;
		}

        // The flag is set before any URL opens. For an Other type with an empty URL, it is still
        // set even though nothing opens.
        SessionManager.start_new_session_on_resume = true;
        if (m_url_type == URLType.PrivacyPolicy)
        {
            Application.OpenURL(URLData.PrivacyPolicyURL);
        }
        else if (m_url_type == URLType.TermsOfService)
        {
            Application.OpenURL(URLData.TermsOfServiceURL);
        }
        if (m_url_type == URLType.Other && !string.IsNullOrEmpty(m_other_url))
        {
            Application.OpenURL(m_other_url);
        }
    }
    #endregion
}
