/*
 * Achievement tracks progress toward a target amount, along with display and claim state, and
 * reports progress changes through one static callback shared by all instances.
 * update_current_amount raises the callback with the delta before storing the new amount, which is
 * capped at the target, and only while the achievement is still below target.
 * update_from_achievement copies every field from another achievement and raises the callback
 * afterward if the amount changed.
 */
using System;

namespace CyleBex {
	public class Achievement : AchievementBase
	{
		public Achievement(string id, float target_amount, float initial_amount, string display_name = "", string description = "", bool is_hidden = false, bool has_claimed = false, string additional_data = "" )
		{
			this.DisplayName = display_name;
			this.Description = description;
			this.IsHidden = is_hidden;
			this.Identifier = id;
			this.CurrentAmount = initial_amount;
			this.TargetAmount = target_amount;
			this.HasClaimed = has_claimed;
			this.AdditionalData = additional_data;
		}

        public Achievement(AchievementBase achievement)
        {
            this.Identifier = achievement.Identifier;
            this.DisplayName = achievement.DisplayName;
            this.Description = achievement.Description;
            this.IsHidden = achievement.IsHidden;
            this.CurrentAmount = achievement.CurrentAmount;
            this.TargetAmount = achievement.TargetAmount;
            this.HasClaimed = achievement.HasClaimed;
            this.AdditionalData = achievement.AdditionalData;
        }

        //Event that is triggered when an achievement's CurrentAmount is updated
        //The float is the delta passed in, not the new value
        public static Action<Achievement, float> on_achievement_updated_event; 

		public void reveal_achievement()
		{
		    IsHidden = false;
		}

        public void update_current_amount(float new_amount)
        {
            // Example: with current 3, target 5 and new 8, listeners get delta 5 while
            // CurrentAmount still reads 3, then 5 is stored; later calls skip the event because 5
            // is not below 5.
            float current_delta = new_amount - CurrentAmount;

            //Do the event before updating the amount.
            if(CurrentAmount < TargetAmount && on_achievement_updated_event != null)
            { 
                on_achievement_updated_event(this, current_delta);
            }

            // Only the upper bound is capped, so a smaller new_amount lowers progress after a
            // negative delta was reported.
            CurrentAmount = Math.Min(new_amount, TargetAmount);
        }

        public void update_from_achievement(AchievementBase achievement)
        {
            // The delta is taken before the copy overwrites CurrentAmount; this path neither caps
            // at target nor checks whether the target is already reached.
            float current_delta = achievement.CurrentAmount - CurrentAmount;
            this.Identifier = achievement.Identifier;
            this.DisplayName = achievement.DisplayName;
            this.Description = achievement.Description;
            this.IsHidden = achievement.IsHidden;
            this.CurrentAmount = achievement.CurrentAmount;
            this.TargetAmount = achievement.TargetAmount;
            this.HasClaimed = achievement.HasClaimed;
            this.AdditionalData = achievement.AdditionalData;

            //Fire off an event if we changed the number.
            if (current_delta != 0 && on_achievement_updated_event != null)
            {
                on_achievement_updated_event(this, current_delta);
            }
        }
    }
}
