using UnityEngine;

/// <summary>
/// Custom Impl for the bonus item slide in toast that uses info from the cross promo manager
/// to display the image and we override the button clicked method to trigger the URL schema that was
/// set on the cross promo manager
/// </summary>
public class BonusItemSlideInButtonCrossPromo : BonusItemSlideInButton
{
	// reference to a UITexture we use for the toast image
	// a UnityEngine.Texture cannot be used so we use the UITexture to get around this and
	// then grab the mainTexture on the UITexture
	[SerializeField] private UITexture m_toast_image;

	/// <summary>
	/// Gets the metrics identifier.
	/// </summary>
	/// <value>The metrics identifier.</value>
	public override string MetricsIdentifier
	{
		// The metric id joins the button id and the current package, e.g. "promo" and "com.x" give
		// "promo_com.x".
		get { return string.Format("{0}_{1}", this.m_identifier, CrossPromoManager.Instance.get_current_toaster_package_name()); }
	}

	/// <summary>
	/// Checks to see if there is a Cross Promo network to cross promote and if there is one
	/// get the image from the manager to show then continue on.
	/// </summary>
	/// <param name="item">Item.</param>
	public override void display(PremiumItem item)
	{
		Texture toast_image = CrossPromoManager.Instance.get_current_toaster_texture();

		// With no texture from the manager, the previous image is kept and resized as it is.
		if (toast_image != null)
		{
			this.m_toast_image.mainTexture = toast_image;
		}

		this.m_toast_image.MakePixelPerfect();
		base.display(item);
	}

	/// <summary>
	/// Clicking the button opens up the cross promo URL scheme to take the player to the
	/// App Store or the Play Store depending on the network
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="button">Button.</param>
	public override void button_clicked(int index, GameObject button)
	{
		if (NetworkStateManager.isConnected)
		{
			CrossPromoManager.Instance.open_current_toaster_url();
		}
		else
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f);
		}

		// The pressed event fires whether or not the link opened.
		this.on_button_pressed(this.Identifier, this.m_show_confirmation);
	}
}
