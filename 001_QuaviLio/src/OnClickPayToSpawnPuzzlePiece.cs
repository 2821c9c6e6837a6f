using UnityEngine;
using System.Collections.Generic;

public class OnClickPayToSpawnPuzzlePiece : OnClickBase, IDialogCallbacks {
    private System.Action<int> m_purchase_complete_callback;
    private int m_dozer_dollar_cost;
    private const string TOP_LEVEL_PUZZLE_BOARD_DIALOG_NAME = "PuzzleCarnivalScrollBase";

	#region Public Methods
	public void OnClick()
	{
        if (m_dozer_dollar_cost <= 0) {
            return;
        }

        if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, m_dozer_dollar_cost)) {
            m_purchase_complete_callback(m_dozer_dollar_cost);
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.TierUpgrade);
            MonoBehaviourSingleton<DialogManager>.Instance.close_up_to_dialog(TOP_LEVEL_PUZZLE_BOARD_DIALOG_NAME);
        } else {
            MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "SpawnPuzzle", m_dozer_dollar_cost);
            DialogBase parent_base = DialogBase.find_dialog_base(gameObject);
            if (parent_base != null) {
                MonoBehaviourSingleton<DialogManager>.Instance.close(parent_base.gameObject);
            }
        }
	}
	#endregion

    #region IDialogCallbacks implementation
    void IDialogCallbacks.on_parameters(System.Collections.Generic.Dictionary<DialogParamType, object> param_list)
    {
        object param_object = null;
        if (param_list.TryGetValue(DialogParamType.PieceSpawnedWithDozerDollarCallback, out param_object)) {
            if (param_object is System.Action<int>) {
                m_purchase_complete_callback = param_object as System.Action<int>;
            } else {
#if UNITY_EDITOR
#endif
            }
        } else {
#if UNITY_EDITOR
#endif
        }

        param_object = null;
        if (param_list.TryGetValue(DialogParamType.DozerDollarCost, out param_object)) {
            if (param_object is int) {
                m_dozer_dollar_cost = (int)param_object;
            } else {
#if UNITY_EDITOR
#endif
            }
        } else {
#if UNITY_EDITOR
#endif
        }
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
    }
    #endregion
}
