/*
 * Provides the enumerator that CoinBurst steps through to play one burst.
 */
using System.Collections;

public interface ICoinBurstEffect
{
	IEnumerator burst_spawn_coroutine();
}
