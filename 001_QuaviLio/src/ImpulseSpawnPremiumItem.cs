/*
 * A premium item that spawns the next queued puzzle, with its cost read from an AB variable.
 */
using UnityEngine;

/// <summary>
/// A bonus item which spawns the next puzzle on the queue.
/// </summary>
public class ImpulseSpawnPremiumItem : PremiumItem
{
    public const string IDENTIFIER = "ImpulseSpawnPuzzle";

    public override int PremiumCurrencyBaseCost
    {
        get { return ABVariables.PREMIUM_CURRENCY_COST_IMPULSE_SPAWN.Value; }
    }

    /// <summary>
    /// Asks the puzzle manager for the next puzzle prefab on every read; nothing is cached here.
    /// </summary>
    public static ItemCollectable ItemToSpawn
    {
        get
        {
            return MonoBehaviourSingleton<PuzzleManager>.Instance.get_next_puzzle_prefab();
        }
    }

    public override void apply_effects()
    {
        // The ImpulseSpawn spawn type is passed to the puzzle manager with the request.
        MonoBehaviourSingleton<PuzzleManager>.Instance.spawn_next_puzzle_item(PuzzleManager.PuzzleSpawnType.ImpulseSpawn);
        ActivationsLifetime++;
    }
}
