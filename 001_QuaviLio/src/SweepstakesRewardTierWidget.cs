/*
 * Displays one reward tier: its premium-currency amount and its winners, each stored as a
 * '#'-separated name and ID. If no valid grid child resource is set, this widget shows the first
 * winner itself. Otherwise it creates one child widget per winner under parent_transform and fills
 * in only the name and ID on each child. The label-backed properties read and write label text and
 * do nothing when a label is not assigned.
 */
using CyleBex.Sweepstakes;
using UnityEngine;

public class SweepstakesRewardTierWidget : MonoBehaviour
{
    /// <summary>
    /// Tier name set in the inspector and exposed through Identitifer.
    /// </summary>
    [SerializeField] private string m_reward_tier_identifier;

    [SerializeField] private UILabel m_winner_name_label;
    [SerializeField] private UILabel m_winner_id_label;
    [SerializeField] private UILabel m_reward_amount_label;

    [SerializeField] private ResourceID m_grid_child_resource_id;

    public string Identitifer
    {
        get
        {
            return m_reward_tier_identifier;
        }
    }

    public string WinnerName
    {
        get
        {
            // A missing label reads as an empty string.
            return m_winner_name_label != null ? m_winner_name_label.text : string.Empty;
        }
        set
        {
            if (m_winner_name_label != null)
            {
                m_winner_name_label.text = value;
            }
        }
    }

    public string WinnerID
    {
        get
        {
            return m_winner_id_label != null ? m_winner_id_label.text : string.Empty;
        }
        set
        {
            if (m_winner_id_label != null)
            {
                m_winner_id_label.text = value;
            }
        }
    }

    public string RewardAmount
    {
        get
        {
            return m_reward_amount_label != null ? m_reward_amount_label.text : string.Empty;
        }
        set
        {
            if (m_reward_amount_label != null)
            {
                m_reward_amount_label.text = value;
            }
        }
    }

    public void populate(RewardTierInfo reward_tier, Transform parent_transform)
    {
        // Only a premium-currency reward is shown; if the tier has none, nothing is populated.
        CyleBex.Sweepstakes.RewardInfo reward = reward_tier.Rewards.Find(x => (x.RewardType == PlayerResourceType.PremiumCurrency.ToString()));

        if (reward.IsValidObject)
        {
            // The amount gets a plus sign, so 500 shows as "+500".
            RewardAmount = "+" + reward.RewardAmount.ToString();

            if (!m_grid_child_resource_id.IsValid)
            {
                // A winner string "abc#123" gives name "abc" and ID "123"; only the first winner
                // is used in this mode.
                string[] winner_and_id = reward_tier.Winners[0].Split('#');
                WinnerName = winner_and_id[0];
                WinnerID = winner_and_id[1];
            }
            else
            {
                for (int winner_index = 0; winner_index < reward_tier.Winners.Count; winner_index++)
                {
                    string[] winner_and_id = reward_tier.Winners[winner_index].Split('#');
                    // Each winner gets its own widget created under parent_transform; the reward
                    // amount is set only on this widget, not on the children.
                    GameObject widget_go = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_grid_child_resource_id, parent_transform);
                    SweepstakesRewardTierWidget widget = widget_go.GetComponent<SweepstakesRewardTierWidget>();
                    widget.WinnerName = winner_and_id[0];
                    widget.WinnerID = winner_and_id[1];
                }
            }
        }
        else
        {
        }
    }
}
