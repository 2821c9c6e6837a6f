/*
 * Burst spawning runs as an IEnumerator, suited to a Unity coroutine.
 */
using System.Collections;

    public interface IItemBurstEffect {
        IEnumerator burst_spawn_coroutine();
    }
