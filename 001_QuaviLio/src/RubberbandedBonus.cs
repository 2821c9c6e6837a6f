/*
 * A float chance bonus that, while the prizeline rubberbanding flag is on, takes its results from
 * a RubberbandedRandomProcess and guarantees one success each time a new highest level is reached.
 * The highest level and any pending forced success are saved under the bonus name plus a suffix,
 * so both survive restarts.
 */
using UnityEngine;

public class RubberbandedBonus : Bonus<float>
{
	private const string HIGHEST_LEVEL_SAVE_KEY = ".highest_level";
	private const string FORCE_SUCCESS_SAVE_KEY = ".force_success";

	private RubberbandedRandomProcess m_random;
	private int m_highest_level;
	private bool m_force_success;

	// Creates the rubberbanded bonus.
	public RubberbandedBonus(string name, float max_deviation = 0.05f) : base(name)
	{
		if (ABVariables.PRIZELINE_RUBBERBANDING_ENABLED.Value)
		{
			// Value is still default(float), which is 0, at this point because the base
			// constructor passes default(T); the Level setter updates DesiredPercentage later.
			m_random = new RubberbandedRandomProcess(name, Value, max_deviation);
			
			m_highest_level = SaveSystemHelper.get_int(Name + HIGHEST_LEVEL_SAVE_KEY, 0);
			m_force_success = SaveSystemHelper.load_bool(Name + FORCE_SUCCESS_SAVE_KEY, false);
		}
	}

	// Overrides.
	public override int Level
	{
		set
		{
			base.Level = value;
			
			if (ABVariables.PRIZELINE_RUBBERBANDING_ENABLED.Value)
			{
				// Update expected probability.
				m_random.DesiredPercentage = Value;
				
				// A level at or below the saved highest, including a return to an earlier level,
				// changes only the desired percentage.
				if (base.Level <= m_highest_level)
				{
					return;
				}

				// Record the new highest level reached.
				m_highest_level = base.Level;
				SaveSystemHelper.set_int(Name + HIGHEST_LEVEL_SAVE_KEY, m_highest_level);
				
				// Force success this iteration.
				m_force_success = true;
				SaveSystemHelper.save_bool(Name + FORCE_SUCCESS_SAVE_KEY, m_force_success);
			}
		}
	}

	/////////////////
	// PUBLIC API //
	////////////////
	public bool get_random_chance(float multiplier = 1f)
	{
		// Checked to see if next iteration of this process should pass
		if (m_force_success)
		{
			// The forced pass is cleared and saved before returning, and it wins even when Value
			// is 0.
			m_force_success = false;
			SaveSystemHelper.save_bool(Name + FORCE_SUCCESS_SAVE_KEY, m_force_success);
			return true;
		}
		
		// No chance of success event.
		if (Value <= 0)
		{
			// A zero or negative Value fails without any draw. Otherwise the multiplier scales the
			// chance, and on the plain path a Value of 0.4 times 3 is clamped to 1.
			return false;
		}

		// If we have the random process enabled, get chance that way.
		if (ABVariables.PRIZELINE_RUBBERBANDING_ENABLED.Value)
		{
			return m_random.get_random_chance(multiplier);
		}
		
		// Run the normal random process.
		return UnityHelper.get_random_chance_from_0_to_1(Mathf.Clamp01(Value * multiplier));
	}
}
