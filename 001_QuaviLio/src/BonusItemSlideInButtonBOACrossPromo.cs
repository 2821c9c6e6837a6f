using UnityEngine;

/**
Added to the boa cross promo slide in button. Handles opening the
button to go to the app store.
*/
public class BonusItemSlideInButtonBOACrossPromo : BonusItemSlideInButton
{
	/// <summary>
	/// The press is recorded even when offline, before the connection check.
	/// </summary>
	public override void button_clicked(int index, GameObject button)
	{
		on_button_pressed(Identifier, m_show_confirmation);

		if (NetworkStateManager.isConnected == false)
		{
			StatusMessage.show_message("Internet Connection Required", 3f);
			return;
		}
		Application.OpenURL(ABVariables.get_cross_promo_url("BoA"));
	}
}
