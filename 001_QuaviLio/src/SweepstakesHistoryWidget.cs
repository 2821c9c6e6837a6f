/*
 * Shows one past sweepstake win. populate fills the drawing date and shows either a gift card node
 * or a virtual currency node for its single award. It also stores the expiry date that
 * update_timer counts down to, so populate must run before update_timer.
 */
using CyleBex.Sweepstakes;
using UnityEngine;

public class SweepstakesHistoryWidget : MonoBehaviour
{
    public DrawnSweepstakeInfo PriorWin { get; private set; }

    [SerializeField] private UILabel m_drawing_date_label;
    [SerializeField] private UILabel m_claim_timer_label;
    [SerializeField] private UILabel m_virtual_currency_reward_amount_label;
    [SerializeField] private UILabel m_virtual_curremcy_reward_amount_shadow_label;
    [SerializeField] private UILabel m_reward_title_label;

    [SerializeField] private GameObject m_gift_card_node;
    [SerializeField] private GameObject m_virtual_currency_node;
    [SerializeField] private UISprite m_gift_card_sprite;

    /// <summary>
    /// Expiry of the prior win, set by populate; the claim countdown runs to it.
    /// </summary>
    private System.DateTime m_end_date = new System.DateTime();

    public void populate(DrawnSweepstakeInfo prior_win)
    {
        PriorWin = prior_win;
        m_end_date = prior_win.ExpireDate;

        m_drawing_date_label.text = prior_win.DrawingDate.ToShortDateString();

        // With zero awards or more than one, only the date label is updated, and both reward nodes
        // keep their previous state.
        if (prior_win.Awards.Count != 1) {
            return;
        }

        // Because there will only be 1 award per drawing at this time
        CyleBex.Sweepstakes.RewardInfo award = prior_win.Awards[0];

        if (award.RewardType == "AmazonGiftCard") {
            m_gift_card_node.SetActive(true);
            m_virtual_currency_node.SetActive(false);

            // The amount is divided by 100: 2500 becomes 25, giving "$25 Gift Card"; the sprite is
            // looked up by the undivided amount.
            float gift_card_value = (((float)award.RewardAmount) / 100);

            m_reward_title_label.text = "$" + gift_card_value.ToString() + " Gift Card";
            m_gift_card_sprite.spriteName = SweepstakesClientManager.Instance.get_gift_card_sprite_name(award.RewardAmount);
        }
        else {
            m_gift_card_node.SetActive(false);
            m_virtual_currency_node.SetActive(true);

            m_reward_title_label.text = (award.RewardAmount).ToString() + " Dozer Dollars";

            m_virtual_currency_reward_amount_label.text = award.RewardAmount.ToString();
            m_virtual_curremcy_reward_amount_shadow_label.text = award.RewardAmount.ToString();
        }
    }

    public void update_timer()
    {
        // A widget without a claim timer label skips the countdown.
        if (m_claim_timer_label != null) {
            m_claim_timer_label.text = DateTimeUtilities.get_formatted_time_remaining(GCDateTime.Now, m_end_date);
        }
    }
}
