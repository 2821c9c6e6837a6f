/*
 * Animation frame callbacks; the ticket count-up frame tells the reward dialog machine to count
 * down its entries.
 */
using UnityEngine;
using CyleBex.Sweepstakes;

public class SweepstakesResultsMachineAnimation : MonoBehaviour
{
    [SerializeField] private DialogScreenRewardMachine m_dialog_machine_reward;

    private void on_count_up_tickets_animation_frame() {
        m_dialog_machine_reward.count_down_entries();
    }

    private void on_second_key_frame() {

    }

    private void on_slide_in_tier_winner_frame() {

    }
}
