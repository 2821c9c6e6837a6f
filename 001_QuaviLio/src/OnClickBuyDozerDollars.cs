/*
 * Opens the shop, tagged with a source, and then closes the dialog holding this button unless that
 * dialog is a back stop.
 */
using UnityEngine;

public class OnClickBuyDozerDollars : OnClickBase {
    [SerializeField] private ShopDisplaySource m_source = ShopDisplaySource.Invalid;
	#region Public Methods
	public void OnClick()
	{
		DialogShop.open_shop(m_source);

		DialogBase parent_base = DialogBase.find_dialog_base(gameObject);
		if (parent_base != null && !parent_base.IsBackStop) {
			MonoBehaviourSingleton<DialogManager>.Instance.close(parent_base.gameObject);
		}
	}
	#endregion
}
