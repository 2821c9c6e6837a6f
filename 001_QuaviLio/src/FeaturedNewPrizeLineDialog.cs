/*
 * Dialog that shows a prize line's name and bonus text and, once hidden, spawns that prize line's
 * featured prize. set_prize_line must be called before the dialog hides, because on_hidden reads
 * the stored collection; every other dialog callback is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class FeaturedNewPrizeLineDialog : MonoBehaviour, IDialogCallbacks
{
	[SerializeField] public UILabel m_prize_line_name_ui_label;
	[SerializeField] public UILabel m_prize_line_description_ui_label;

	private Collection m_target_prize_line;

	public void set_prize_line(Collection prize_line)
	{
		m_target_prize_line = prize_line;

		m_prize_line_name_ui_label.text = m_target_prize_line.CollectionDisplayInfo.collection_name;
		m_prize_line_description_ui_label.text = m_target_prize_line.CollectionDisplayInfo.base_bonus_text;
	}
	void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
	{
	}

	void IDialogCallbacks.on_create()
	{
	}

	void IDialogCallbacks.on_destroy()
	{
	}

	void IDialogCallbacks.on_enable()
	{
	}

	void IDialogCallbacks.on_disable()
	{
	}

	void IDialogCallbacks.on_showing()
	{
	}

	void IDialogCallbacks.on_shown()
	{
	}

	void IDialogCallbacks.on_covering()
	{
	}

	void IDialogCallbacks.on_covered()
	{
	}

	void IDialogCallbacks.on_uncovering()
	{
	}

	void IDialogCallbacks.on_uncovered()
	{
	}

	void IDialogCallbacks.on_hiding()
	{
	}

	void IDialogCallbacks.on_hidden()
	{
		// Spawns with 0 and the FeaturedNewPrizeLine spawn type, then turns off the collection's
		// flag for this dialog.
		MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_specific_prize(m_target_prize_line.PrizeLineIdentifier, 0, CollectionsManager.PrizeSpawnType.FeaturedNewPrizeLine);
		m_target_prize_line.FeaturedNewPrizeLineDialogEnabled = false;
    }
}
