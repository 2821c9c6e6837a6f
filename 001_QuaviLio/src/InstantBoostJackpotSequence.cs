using System.Collections;

/// <summary>
/// Instant boost: plays the jackpot sequence (plaque, lights, reward coins and coin wave) and ends
/// when it has finished. Further triggers queue behind it.
/// </summary>
public class InstantBoostJackpotSequence : InstantBoostBase
{
	protected override IEnumerator on_activate_coroutine(Machine machine)
	{
		JackpotEffect jackpot_effect = MonoBehaviourSingleton<JackpotEffect>.Instance;
		if (jackpot_effect == null)
		{
			yield break;
		}

		// A jackpot already running (won on the field) is waited out first.
		while (jackpot_effect.IsJackpotEffectActive)
		{
			yield return null;
		}

		jackpot_effect.activate();
		while (jackpot_effect.IsJackpotEffectActive)
		{
			yield return null;
		}
	}
}
