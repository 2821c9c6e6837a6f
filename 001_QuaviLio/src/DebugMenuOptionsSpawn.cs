/*
 * Builds the "[Spawn]" debug page, registered with the value 4, and its nested pages for
 * converting and spawning coins and for spawning prizes, puzzle items, letters, dice and seasonal
 * prizes. Pages are filled from live data when they are built, including the current machine's
 * coin list, the collections and the seasonal content, so their entries and status labels show the
 * state at build time. Parameterised pages hand DebugMenuFunction a lambda that reruns them with
 * the same arguments, together with an explicit parentFunctionName. A static flag switched on the
 * prize page decides whether per-item prize entries spawn right away or queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsSpawn
{
	/// <summary>
	/// One fixed world position is shared by coin spawns, letter spawns and die placement.
	/// </summary>
	private static readonly Vector3 DEBUG_SPAWN_POSITION = new Vector3(0.08f, 1f, -1.17f);
	/// <summary>
	/// When false, prize-line item entries call spawn_specific_prize; when true, they call
	/// queue_specific_prize. Being static, it keeps its value across menu openings.
	/// </summary>
	private static bool s_random_prize_spawning_set_to_queue = false;

	[DebugMenuMainFunction("[Spawn]", 4, new string[] { })]
	private static void debug_menu_items()
	{
		DebugMenuFunction debugMenuFn = new DebugMenuFunction(debug_menu_items);

		// These entries have no action and only show text; the names are read once, when the page
		// is built.
		debugMenuFn.insert("Next FTUE Prize: " + FTUESpawnManager.Instance.NextPrizeName);
		debugMenuFn.insert("Next FTUE Coin: " + FTUESpawnManager.Instance.NextCoinName);
		debugMenuFn.insert("[Convert Coin]", convert_coin_menu);
		debugMenuFn.insert("[Prize]", prize_menu);
		debugMenuFn.insert("[Puzzle]", puzzle_menu);
        debugMenuFn.insert("[Coins]", coins_menu);
		debugMenuFn.insert("[Jackpot Letter]", jackpot_letter_spawn_menu, -1, new List<string> { "Machine,Jackpot" });
		debugMenuFn.insert("[Dice]", jackpot_dice_spawn, -1, new List<string> { "Machine,Jackpot" });
		debugMenuFn.insert("[Seasonal Content]", seasonal_content_spawn_menu);

		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
	}

	private static void convert_coin_menu()
	{
		DebugMenuFunction debugMenuFn = new DebugMenuFunction(convert_coin_menu);

		// Adds one entry per coin in the current machine's list, in list order. Because coin is
		// declared inside the loop body, each closure keeps its own coin.
		for (int i = 0; i < MachineProxy.CurrentMachine.CoinList.Count; i++)
		{
			Coin coin = MachineProxy.CurrentMachine.CoinList[i];

			debugMenuFn.insert(coin.transform.name, () =>
			{
				// Receives the listed coin's GameObject, not a spawned copy.
				CoinConverter.convert_random_coin_to_specific_special(coin.gameObject);
			});
		}

		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
	}

    private static void coins_menu()
    {
        DebugMenuFunction debugMenuFn = new DebugMenuFunction(coins_menu);

        for (int i = 0; i < MachineProxy.CurrentMachine.CoinList.Count; i++)
        {
            Coin coin = MachineProxy.CurrentMachine.CoinList[i];

            debugMenuFn.insert(coin.transform.name, () =>
            {
                // When the A/B flag is on, the selector weights are updated for this coin's group
                // before the spawn, not after.
                if (ABVariables.SPECIAL_COIN_RUBBERBANDING_ENABLED.Value)
                    MachineProxy.CurrentMachine.RandomCoinSelector.update_weights(coin.GroupId);

                // Spawns a new coin from the listed one at the fixed debug position with no
                // rotation, marked as a DEBUG spawn.
                Coin.spawn(coin.gameObject, DEBUG_SPAWN_POSITION, Quaternion.identity, Coin.CoinSpawnType.DEBUG);
            });
        }

        DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
    }

	private static void prize_menu()
	{
		DebugMenuFunction debugMenuFn = new DebugMenuFunction(prize_menu);

		// Random
		debugMenuFn.insert("Run random spawn test", () =>
		{
			
		});

		// Collect non-managed prize lines that are currently spinning
		debugMenuFn.insert("Collect Prizes", () =>
		{
		});

		// Gutter non-managed prize lines that are currently spinning
		debugMenuFn.insert("Gutter Prizes", () =>
		{

		});

		// Discard non-managed prize lines that are currently spinning
		debugMenuFn.insert("Discard Prizes", () =>
		{

		});

		// Spawn
		debugMenuFn.insert("Random Prize", () =>
		{
			// The two line types are combined as flags, so the random pick may come from either
			// kind.
			CollectionsManager.Instance.spawn_random_prize(MachineProxy.CurrentMachineIdentifier, 
				CollectionsManager.PrizeSpawnType.Debug, PrizeLineType.Prize | PrizeLineType.Treasure);

		});
		
		// Spawn
		debugMenuFn.insert("Prize Box", () =>
		{
            CoinEffectPrizeBox.Instance.apply_effects();
		});

		// Distinct keeps the first occurrence of each name in collection order. For example, names
		// A, Shared, A, B become A, Shared, B, and the loop below then adds only [A Prize] and [B
		// Prize].
		var machinePrizeLines = CollectionsManager.Instance.Collections.Select(x => x.MachineName).Distinct().ToList();
		foreach (var machine in machinePrizeLines)
		{
			if (machine != "Shared")
			{
				debugMenuFn.insert(string.Format("[{0} Prize]", machine), () =>
				{
					machine_prizes_menu(machine);
				});
			}
		}

		// toggle
		debugMenuFn.insert("Specific Prize Spawning Type: " +
			(s_random_prize_spawning_set_to_queue ? "Queued" : "Spawning"), () =>
			{
				// The label above was built from the old value, so it shows the new state only
				// once this page is built again.
				s_random_prize_spawning_set_to_queue = !s_random_prize_spawning_set_to_queue;
			});

		// Spawn
		debugMenuFn.insert("Queue all prizes", CollectionsManager.Instance.queue_all_available_prizes);

        // Limbo
        debugMenuFn.insert("Pending Force Spawns: " + CollectionsManager.Instance.NumPendingForcedSpawns);
        debugMenuFn.insert("Clear Pending", CollectionsManager.Instance.clear_forced_prize_queue);

        DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
	}

    private static void machine_prizes_menu(string machine)
    {
        // The rebuild callback is a lambda that calls this method again with the same machine
        // name.
        DebugMenuFunction debugMenuFn = new DebugMenuFunction(() =>
        {
            machine_prizes_menu(machine);
        }, parentFunctionName: "machine_prizes_menu");

        for (int i = 0; i < CollectionsManager.Instance.Collections.Length; i++)
        {
            Collection prize_line = CollectionsManager.Instance.Collections[i];

            // Only available collections get an entry. The index is copied because a closure that
            // captured the for-loop's i would see its final value in every entry.
            if (prize_line.IsAvailable)
            {
                int collection_index = i;
                debugMenuFn.insert(string.Format("[{0}]",
                    prize_line.CollectionDisplayInfo.collection_name),
                    () =>
                    {
                        // Passes the collection's position in the array together with its item
                        // prefab array.
                        prize_line_menu(collection_index, prize_line.ItemPrefabs);
                    });
            }
        }

        DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
    }

	private static void prize_line_menu(int collection_index, ItemTypePrize[] item_prefabs)
	{
		DebugMenuFunction debugMenuFn = new DebugMenuFunction(() =>
		{
			prize_line_menu(collection_index, item_prefabs);
		}, parentFunctionName: "prize_line_menu");

		// Collect
		debugMenuFn.insert("Collect Prizes", () =>
		{

		});

		// Gutter
		debugMenuFn.insert("Gutter Prizes", () =>
		{

		});

		// Discard
		debugMenuFn.insert("Discard Prizes", () =>
		{

		});

        // The collection is fetched again by index from the current Collections array when this
        // page is built.
        Collection collection = CollectionsManager.Instance.Collections[collection_index];
        if (collection != null)
        {
            if (CollectionsManager.Instance.PrizeLineRefactorEnabled && collection.Tier < 9)
            {
                debugMenuFn.insert("Increment Tier", () =>
                {
                });
            }

            // Only offered while the platinum limit is not maxed. The action indexes the array
            // again at click time instead of using the collection captured above.
            if (!collection.PlatinumTierLimitMaxed)
            {
                debugMenuFn.insert("Increment Platinum Tier", () =>
                {
                    CollectionsManager.Instance.Collections[collection_index].increment_platinum_tier();
                });
            }

            debugMenuFn.insert("Prizeline Spawn All", () =>
            {
                // The prize line is added to the spawn list before start_spawn is called. The "No
                // Rares" entry follows the same order and differs only in the boolean it passes.
                PrizelineSpawnEffect.Instance.add_prizeline_to_spawn_list(collection.PrizeLineIdentifier, false);
                PrizelineSpawnEffect.Instance.start_spawn();
            });

            debugMenuFn.insert("Prizeline Spawn No Rares", () =>
            {
                PrizelineSpawnEffect.Instance.add_prizeline_to_spawn_list(collection.PrizeLineIdentifier, true);
                PrizelineSpawnEffect.Instance.start_spawn();
            });
        }

		for (int i = 0; i < item_prefabs.Length; i++)
		{
			// The index is copied for the same reason as collection_index; it is the prefab's
			// position in item_prefabs, passed along with its GroupId.
			int index = i;
			ItemTypePrize prefab = item_prefabs[i];

			debugMenuFn.insert(string.Format("{0} {1}", prefab.ItemId, prefab.GroupId), () =>
			{
				// The static flag is read when the entry is clicked, so switching it also changes
				// what pages that are already open do.
				if (!s_random_prize_spawning_set_to_queue)
				{
					CollectionsManager.Instance.spawn_specific_prize(prefab.GroupId, 
						index, CollectionsManager.PrizeSpawnType.Debug);
				}
				else
				{
					CollectionsManager.Instance.queue_specific_prize(prefab.GroupId, index);
				}
			});
		}

		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
	}

	private static void puzzle_menu()
	{
		DebugMenuFunction debugMenuFn = new DebugMenuFunction(puzzle_menu);

		// The counter value is read once, when the page is built.
		debugMenuFn.insert("SpawnCounter: " + PuzzleManager.Instance.SpawnCounter.ToString() + " of " +
            20.ToString());

		debugMenuFn.insert("Force SpawnTimer to 1 minute", () =>
		{
			
		});

		debugMenuFn.insert("Collect Puzzle Items", () =>
		{
		
		});

		debugMenuFn.insert("Gutter Puzzle Items", () =>
		{
		
		});

		debugMenuFn.insert("Discard Puzzle Items", () =>
		{
		
		});
		
		debugMenuFn.insert("Spawn 10 items & collect", () =>
        {
        
        });

        // Spawn
        debugMenuFn.insert("Spawn Puzzle Item", () =>
        {
            // Spawns the next puzzle item, marked with the Cheat spawn type.
            PuzzleManager.Instance.spawn_next_puzzle_item(PuzzleManager.PuzzleSpawnType.Cheat);
        });

        debugMenuFn.insert("Spawn Ride Puzzle Item", () =>
        {
        
        });

        debugMenuFn.insert("Try To Increase Counters", () =>
        {
            increment_puzzle_spawn_counters_debug();
        });

		debugMenuFn.insert("Unlock Puzzle System", () =>
		{
		
		});

		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
	}

    private static void increment_puzzle_spawn_counters_debug()
    {
        // Forwards to PuzzleManager, which decides whether its counters allow a spawn.
        PuzzleManager.Instance.try_to_spawn_item_via_counter();
    }

	private static void jackpot_letter_spawn_menu()
	{
		// resetDelay rebuilds this menu every second; the same holds for the seasonal menu.
		DebugMenuFunction debugMenuFn = new DebugMenuFunction(
			jackpot_letter_spawn_menu, resetDelay: 1f);

		debugMenuFn.insert("Collect Letters", () =>
		{
		
		});

		debugMenuFn.insert("Gutter Letters", () =>
		{
		
		});

		debugMenuFn.insert("Discard Letters", () =>
		{
		
		});

		// Spawn
		debugMenuFn.insert("Spawn Letter", () =>
		{
			// The letter appears at the shared debug position, not at a spawn point the manager
			// picks.
			JackpotLetterManager.Instance.spawn_next_letter_debug(DEBUG_SPAWN_POSITION);
		});

		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
	}

    private static void jackpot_dice_spawn()
    {
        // spawn_die returns the die's Transform, and its position is then overwritten with the
        // debug position.
        Transform die = DiceManager.Instance.spawn_die();
        die.position = DEBUG_SPAWN_POSITION;
    }

	private static void seasonal_content_spawn_menu()
	{
		DebugMenuFunction debugMenuFn = new DebugMenuFunction(
			seasonal_content_spawn_menu, resetDelay: 1f);

		debugMenuFn.insert("Collect Seasonal Prizes", () =>
		{
			
		});

		debugMenuFn.insert("Gutter Seasonal Prizes", () =>
		{
			
		});

		debugMenuFn.insert("Discard Seasonal Prizes", () =>
		{
			
		});

		// Spawn
		for (int i = 0; i < SeasonalContentManager.Instance.SeasonalContent.Count; i++)
		{
			// Adds one entry per seasonal content item, labelled by its ThemeType. The content is
			// captured per iteration and its prize is resolved at click time.
			SeasonalContentBase content = SeasonalContentManager.Instance.SeasonalContent[i];

			debugMenuFn.insert(content.ThemeType.ToString(),  () =>
			{
				// Unity's GetComponent returns null when the prize has no ItemCollectable, and
				// that null would be passed on to spawn_seasonal_prize.
				var collectable = content.SeasonalPrize.GetComponent<ItemCollectable>();
				SeasonalPrizeManager.Instance.spawn_seasonal_prize(collectable);
			});
		}

		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFn);
	}
}
