/*
 * A Popup that exposes a reward amount label and its shadow label for other code to fill in.
 */
using UnityEngine;

public class PopupChanceChip : Popup
{
    [SerializeField]
    private UILabel m_reward_amount_label;
    [SerializeField]
    private UILabel m_reward_amount_label_shadow;

    public UILabel RewardAmountLabel { get { return m_reward_amount_label; } }
    public UILabel RewardAmountLabelShadow { get { return m_reward_amount_label_shadow; } }
}
