/*
 * Builds nested dictionaries of string keys and boxed values that describe the player's current
 * state, returned by the general-status and resources menu overrides. Both overrides read
 * settings, currencies, statistics and manager singletons at call time. The resources report also
 * calls three helpers: boost counts for the current machine, prize collections tallied per
 * machine, and puzzle and ride boards. Every call builds fresh lists and dictionaries, so nothing
 * is cached between requests. get_puzzles_data loads and unloads puzzle board sets while it runs,
 * so building the resources report changes which assets are loaded.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutomationDataRequestMenuCD : AutomationDataRequestMenu
{
	/// <summary>
	/// Carries the two dictionaries get_puzzles_data builds, one for regular boards and one for
	/// ride boards, so on_resources_menu can file them under separate keys.
	/// </summary>
	private class PuzzlesData
	{
		public object Puzzles;

		public object Rides;
	}

	/// <summary>
	/// Running per-machine totals filled while walking the collections; Name holds a
	/// MachineInfoData MachineID and is matched against each collection's MachineName.
	/// </summary>
	private class MachinePrizeData
	{
		public string Name;

		public int NumCurrentlyCollected;

		public int NumEverCollected;

		public int NumCurrentlyCompleted;

		public int NumEverCompleted;
	}

	/// <summary>
	/// Linear scan that returns the first entry whose Name equals name, or null when none does; if
	/// two machines share an ID, only the first ever receives counts.
	/// </summary>
	private MachinePrizeData find_machine_prize_data_by_name(MachinePrizeData[] machines, string name)
	{
		for (int i = 0; i < machines.Length; i++)
		{
			MachinePrizeData machinePrizeData = machines[i];
			if (machinePrizeData.Name == name)
			{
				return machinePrizeData;
			}
		}
		return null;
	}

	/// <summary>
	/// Flat snapshot of settings, the remove-ads purchase and connectivity flags, each read when
	/// the menu is requested.
	/// </summary>
	protected override Dictionary<string, object> on_general_status_menu()
	{
		Dictionary<string, object> settings = new Dictionary<string, object>
		{
			{
				"NotificationsEnabled",
				NotificationsManager.Instance.NotificationsEnabled
			},
			{
				"VibrationEnabled",
				Utility.VibrationEnabled
			},
			{
				"SoundVolumeLevel",
				MonoBehaviourSingleton<Sound>.Instance.MasterVolume
			}
		};
		Dictionary<string, object> shop = new Dictionary<string, object>
		{
			{
				"RemovedAds",
				ShopManager.RemoveAdsPurchased
			}
		};
		return new Dictionary<string, object>
		{
			{
				"Settings",
				settings
			},
			{
				"Shop",
				shop
			},
			{
				"TapjoyConnectivity",
				TapjoyUnity.Tapjoy.IsConnected
			},
			{
				"GoogleConnected",
				GCGooglePlayGamesManager.Instance.IsLoggedIn
			},
			{
				"NetworkConnectivity",
				NetworkStateManager.isConnected
			},
			{
				"AppIDs",
				"CD needs to update AppIDs to see this."
			}
		};
	}

	/// <summary>
	/// Assembles the resources report: current and lifetime pairs for each currency and goblet
	/// grade, shake points, regen rates, coin-wall state, then the helper results. Slot-machine
	/// data is always appended; scratch-off data is appended only when that system is enabled.
	/// </summary>
	protected override Dictionary<string, object> on_resources_menu()
	{
		Dictionary<string, object> coins = new Dictionary<string, object>
		{
			{
				"CurrentCoins",
				MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency)
			},
			{
				"TotalCoins",
				Statistics.CoinsEarnedLifetime
			},
			{
				"LifetimeCoinsDropped",
				Statistics.CoinsDroppedLifetime
			}
		};
		Dictionary<string, object> dozerDollars = new Dictionary<string, object>
		{
			{
				"CurrentDozerDollars",
				MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency)
			},
			{
				"TotalDozerDollars",
				Statistics.DozerDollarsEarnedLifetime
			}
		};
		Dictionary<string, object> bronzeGoblets = new Dictionary<string, object>
		{
			{
				"CurrentGobletsBronze",
				MonoBehaviourSingleton<KompuGacha>.Instance.CommonCount
			},
			{
				"TotalGobletsBronze",
				Statistics.CommonTreasureCollectedLifetime
			}
		};
		Dictionary<string, object> silverGoblets = new Dictionary<string, object>
		{
			{
				"CurrentGobletsSilver",
				MonoBehaviourSingleton<KompuGacha>.Instance.UncommonCount
			},
			{
				"TotalGobletsSilver",
				Statistics.UncommonTreasureCollectedLifetime
			}
		};
		Dictionary<string, object> goldGoblets = new Dictionary<string, object>
		{
			{
				"CurrentGobletsGold",
				MonoBehaviourSingleton<KompuGacha>.Instance.RareCount
			},
			{
				"TotalGobletsGold",
				Statistics.RareTreasureCollectedLifetime
			}
		};
		int amount = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.SpinWheelSpins);
		Dictionary<string, object> spinWheelSpins = new Dictionary<string, object>
		{
			{
				"CurrentSpins",
				amount
			},
			{
				"TotalSpins",
				Statistics.SpinWheelSpinsEarnedLifetime
			}
		};
		// Shake points come from the named-value registry rather than the resource manager.
		int currentShakePoints = NamedValueRegistry.Root.get_int("CurrentShakePoints");
		// PercentShake divides by this fixed 960; for example 240 current points give 100 × 240 /
		// 960 = 25. Multiplying by a float first makes the division floating-point, so the result
		// is not truncated.
		float maxShakePoints = 960f;
		Dictionary<string, object> shakePoints = new Dictionary<string, object>
		{
			{
				"CurrentShake",
				currentShakePoints
			},
			{
				"PercentShake",
				100f * currentShakePoints / maxShakePoints
			}
		};
		bool hasPurchased = IAPOfferActionRemoveAds.HasPurchased;
		Dictionary<string, object> coinRegenRate = new Dictionary<string, object>
		{
			{
				"CoinRegenRateOnline",
				MonoBehaviourSingleton<RegenManager>.Instance.OnlineRegenRate
			},
			{
				"CoinRegenRateOffline",
				MonoBehaviourSingleton<RegenManager>.Instance.OfflineRegenRate
			}
		};
		// Values reported when no machine is current: a message string, zero remaining time and an
		// unpaused timer.
		string coinWallStatus = "No Current Active Machine!";
		float coin_wall_remaining_time = 0f;
		bool coin_wall_paused_timer = false;
		Machine currentMachine = MachineProxy.CurrentMachine;
		if (null != currentMachine)
		{
			coinWallStatus = currentMachine.get_coin_wall_status().ToString();
			coin_wall_remaining_time = currentMachine.get_coin_wall_remaining_time();
			coin_wall_paused_timer = currentMachine.get_coin_wall_paused_timer();
		}
		// Fetched before the dictionary is built because one result supplies both the Puzzles and
		// the Rides entries.
		PuzzlesData puzzles_data = get_puzzles_data();
		Dictionary<string, object> resources = new Dictionary<string, object>
		{
			{
				"Level",
				MonoBehaviourSingleton<Progression>.Instance.CurrentLevel
			},
			{
				"XP",
				Statistics.XpEarnedLifetime
			},
			{
				"Coins",
				coins
			},
			{
				"DozerDollars",
				dozerDollars
			},
			{
				"TreasureGoblet(Bronze)",
				bronzeGoblets
			},
			{
				"TreasureGoblet(Silver)",
				silverGoblets
			},
			{
				"TreasureGoblet(Gold)",
				goldGoblets
			},
			{
				"SpinWheelSpins",
				spinWheelSpins
			},
			{
				"ShakePoints",
				shakePoints
			},
			{
				"PremiumUser",
				hasPurchased
			},
			{
				"CoinWall ActiveStatus",
				coinWallStatus
			},
			{
				"CoinWall RemainingTime",
				coin_wall_remaining_time
			},
			{
				"CoinWall TimerPaused",
				coin_wall_paused_timer
			},
			{
				"CoinWall Count",
				Statistics.CoinWallActivationsLifetime
			},
			{
				"MaxCoinRegenLimit",
				MonoBehaviourSingleton<RegenManager>.Instance.RegenLimit
			},
			{
				"CoinRegen Rate",
				coinRegenRate
			},
			{
				"BoostsCount",
				get_boosts_data()
			},
			{
				"NextPuzzleSpawnCounter",
				MonoBehaviourSingleton<PuzzleManager>.Instance.SpawnCounter
			},
			{
				"Prizes",
				get_prizes_data()
			},
			{
				"Puzzles",
				puzzles_data.Puzzles
			},
			{
				"Rides",
				puzzles_data.Rides
			}
		};
		// Current slot spins are read from saved data with 0 passed as the fallback, while the
		// lifetime total comes from Statistics.
		int slotSpins = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsConsumable), 0);
		int slotMiniGameConsumablesLifetime = Statistics.SlotMiniGameConsumablesLifetime;
		Dictionary<string, object> slotMachine = new Dictionary<string, object>
		{
			{
				"CurrentSpins",
				slotSpins
			},
			{
				"TotalSpins",
				slotMiniGameConsumablesLifetime
			}
		};
		resources.Add("SlotMachine", slotMachine);
		// When the scratch-off system is disabled, the ScratchOff key is absent altogether rather
		// than present with empty values.
		if (ScratchOffManager.SystemEnabled)
		{
			ScratchOffManager instance = MonoBehaviourSingleton<ScratchOffManager>.Instance;
			// One requirement per tier index from 0 to TierCount - 1; a TierCount of 0 leaves the
			// list empty.
			List<int> tierRequirements = new List<int>();
			int tierCount = instance.TierCount;
			for (int j = 0; j < tierCount; j++)
			{
				tierRequirements.Add(instance.get_tier_requirement(j));
			}
			// RemainingPointsForNextTier below is the requirement minus progress: a requirement of
			// 100 with 35 points toward it reports 65.
			int currentPointsTowardsNextTier = instance.CurrentPointsTowardsNextTier;
			int currentRewardTierRequirement = instance.CurrentRewardTierRequirement;
			Dictionary<string, object> scratchOff = new Dictionary<string, object>
			{
				{
					"TotalScratchOffCoins",
					Statistics.ScratchOffCoinsCollectedLifetime
				},
				{
					"CanPlay",
					instance.CanPlay
				},
				{
					"DoublePointsActive",
					instance.DoublePointsActive
				},
				{
					"CurrentPoints",
					instance.CurrentPointsEarned
				},
				{
					"CurrentRewardTier",
					instance.CurrentRewardTier
				},
				{
					"NextTierRequirement",
					currentRewardTierRequirement
				},
				{
					"PointsTowardsNextTier",
					currentPointsTowardsNextTier
				},
				{
					"RemainingPointsForNextTier",
					currentRewardTierRequirement - currentPointsTowardsNextTier
				},
				{
					"TierRequirements",
					tierRequirements
				}
			};
			resources.Add("ScratchOff", scratchOff);
		}
		return resources;
	}

	/// <summary>
	/// Keys are built as TotalBoost + Identifier + Count, so an item with identifier X yields
	/// TotalBoostXCount. With no current machine the dictionary is returned empty.
	/// </summary>
	private Dictionary<string, object> get_boosts_data()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		if (null != MachineProxy.CurrentMachine)
		{
			PremiumItem[] items = MonoBehaviourSingleton<BonusItemsManager>.Instance.get_items(MachineProxy.CurrentMachineNameEnum);
			foreach (PremiumItem premiumItem in items)
			{
				// Indexer assignment means a repeated Identifier overwrites the earlier count
				// instead of throwing.
				dictionary["TotalBoost" + premiumItem.Identifier + "Count"] = premiumItem.ActivationsLifetime;
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Works in three passes. It seeds one zeroed entry per machine from MachineInfoData. It then
	/// walks every collection, adding its counts both to that machine and to the global totals
	/// while building a prize-line entry. Finally it turns the machine entries into dictionaries.
	/// The global totals therefore equal the sum of the per-machine figures.
	/// </summary>
	private Dictionary<string, object> get_prizes_data()
	{
		CollectionsManager instance = MonoBehaviourSingleton<CollectionsManager>.Instance;
		MachineInfoData[] machineInfoData = MonoBehaviourSingleton<MachineInfo>.Instance.MachineInfoData;
		int machineCount = machineInfoData.Length;
		MachinePrizeData[] machines = new MachinePrizeData[machineCount];
		int totalCurrentlyCollected = 0;
		int totalEverCollected = 0;
		int totalCurrentlyCompleted = 0;
		int totalEverCompleted = 0;
		for (int i = 0; i < machineCount; i++)
		{
			MachinePrizeData machinePrizeData = new MachinePrizeData();
			machinePrizeData.Name = machineInfoData[i].MachineID;
			machinePrizeData.NumCurrentlyCollected = 0;
			machinePrizeData.NumEverCollected = 0;
			machinePrizeData.NumCurrentlyCompleted = 0;
			machinePrizeData.NumEverCompleted = 0;
			machines[i] = machinePrizeData;
		}
		List<object> prizelines = new List<object>();
		for (int j = 0; j < instance.Collections.Length; j++)
		{
			Collection collection = instance.Collections[j];
			string machineName = collection.MachineName;
			MachinePrizeData machineData = find_machine_prize_data_by_name(machines, machineName);
			// A collection whose machine is not in MachineInfoData is skipped entirely: it adds
			// nothing to any total and gets no prize-line entry.
			if (machineData == null)
			{
				continue;
			}
			// Tier is summed as a count of completions: collections on one machine at tiers 2 and
			// 1 give that machine 3 PrizelinesCurrentlyCompleted.
			int tier = collection.Tier;
			machineData.NumCurrentlyCompleted += tier;
			totalCurrentlyCompleted += tier;
			int highest_tier_ever_completed = collection.get_highest_tier_ever_completed();
			machineData.NumEverCompleted += highest_tier_ever_completed;
			totalEverCompleted += highest_tier_ever_completed;
			List<object> prizes = new List<object>();
			// The same index k drives the prize-count calls and ItemPrefabs, so counts are
			// reported per prefab slot.
			for (int k = 0; k < collection.ItemPrefabs.Length; k++)
			{
				int prize_count = collection.get_prize_count(k);
				int total_prizes_ever_collected = collection.get_total_prizes_ever_collected(k);
				machineData.NumCurrentlyCollected += prize_count;
				machineData.NumEverCollected += total_prizes_ever_collected;
				totalCurrentlyCollected += prize_count;
				totalEverCollected += total_prizes_ever_collected;
				ItemTypePrize prize = collection.ItemPrefabs[k];
				string metricsId = prize.MetricsId;
				string rarity = prize.Rarity.ToString();
				Dictionary<string, object> prizeData = new Dictionary<string, object>
				{
					{
						"Name",
						metricsId
					},
					{
						"CurrentlyCollected",
						prize_count
					},
					{
						"EverCollected",
						total_prizes_ever_collected
					},
					{
						"Rarity",
						rarity
					}
				};
				prizes.Add(prizeData);
			}
			Dictionary<string, object> prizelineData = new Dictionary<string, object>
			{
				{
					"Name",
					collection.CollectionDisplayInfo.collection_name
				},
				{
					"Machine",
					machineName
				},
				{
					"Tier",
					tier
				},
				{
					"TierBonus",
					collection.BonusIdentifier
				},
				{
					"TierLimit",
					collection.TierLimit
				},
				{
					"Type",
					collection.PrizeLineType.ToString()
				},
				{
					"Prizes",
					prizes
				}
			};
			prizelines.Add(prizelineData);
		}
		// Entries follow MachineInfoData order and include machines with no collections, which
		// report zeros.
		List<object> machineList = new List<object>();
		for (int l = 0; l < machineCount; l++)
		{
			MachinePrizeData machineData = machines[l];
			string name = machineData.Name;
			Dictionary<string, object> machineEntry = new Dictionary<string, object>
			{
				{
					"Name",
					name
				},
				{
					"PrizesCurrentlyCollected",
					machineData.NumCurrentlyCollected
				},
				{
					"PrizesEverCollected",
					machineData.NumEverCollected
				},
				{
					"PrizelinesCurrentlyCompleted",
					machineData.NumCurrentlyCompleted
				},
				{
					"PrizelinesEverCompleted",
					machineData.NumEverCompleted
				}
			};
			machineList.Add(machineEntry);
		}
		return new Dictionary<string, object>
		{
			{
				"PrizesCurrentlyCollected",
				totalCurrentlyCollected
			},
			{
				"PrizesEverCollected",
				totalEverCollected
			},
			{
				"PrizelinesCurrentlyCompleted",
				totalCurrentlyCompleted
			},
			{
				"PrizelinesEverCompleted",
				totalEverCompleted
			},
			{
				"Machines",
				machineList
			},
			{
				"Prizelines",
				prizelines
			}
		};
	}

	/// <summary>
	/// Loads each board set by index and sorts its boards into regular or ride puzzles, tallying
	/// collected pieces per set and overall. Regular boards produce board entries with nested piece
	/// lists. Ride boards add their pieces to one flat list, each piece tagged with the set
	/// identifier and its board's unlocked state. Every set appears once in both machine lists,
	/// even when it has no boards of that kind.
	/// </summary>
	private PuzzlesData get_puzzles_data()
	{
		PuzzleManager instance = MonoBehaviourSingleton<PuzzleManager>.Instance;
		int board_set_count = instance.get_board_set_count();
		int totalPiecesCollected = 0;
		int totalBoardsCompleted = 0;
		List<object> puzzleMachines = new List<object>();
		List<object> boards = new List<object>();
		int totalRidePiecesCollected = 0;
		List<object> rideMachines = new List<object>();
		List<object> ridePieces = new List<object>();
		for (int i = 0; i < board_set_count; i++)
		{
			// loaded only controls whether this method unloads the set at the end of the
			// iteration.
			bool loaded = instance.load_board_set_by_index(i, out var board_set);
			string identifier = board_set.Identifier;
			int piecesCollected = 0;
			int boardsCompleted = 0;
			int ridePiecesCollected = 0;
			for (int j = 0; j < board_set.NumBoards; j++)
			{
				PuzzleBoard board = board_set.get_board_by_index(j);
				bool isRidePuzzle = board.IsRidePuzzle;
				List<object> pieces = new List<object>();
				for (int k = 0; k < board.NumPieces; k++)
				{
					PuzzlePiece piece = board.get_piece_by_index(k);
					int numCollected = piece.NumCollected;
					// Guttered totals come from Statistics, keyed by the board and piece
					// identifiers rather than read from the piece.
					int guttered = Statistics.get_puzzle_piece_guttered_total(board.Identifier, piece.Identifier);
					// Ride pieces go to the flat ridePieces list and skip the regular tallies
					// through continue, so they never count toward the Puzzles PiecesCollected
					// total.
					if (isRidePuzzle)
					{
						totalRidePiecesCollected += numCollected;
						ridePiecesCollected += numCollected;
						ridePieces.Add(new Dictionary<string, object>
						{
							{
								"Name",
								piece.Identifier
							},
							{
								"CurrentlyOnField",
								piece.IsOnField
							},
							{
								"Collected",
								numCollected
							},
							{
								"Guttered",
								guttered
							},
							{
								"Machine",
								identifier
							},
							{
								"Unlocked",
								!board.IsLocked
							}
						});
						continue;
					}
					totalPiecesCollected += numCollected;
					piecesCollected += numCollected;
					pieces.Add(new Dictionary<string, object>
					{
						{
							"Name",
							piece.Identifier
						},
						{
							"CurrentlyOnField",
							piece.IsOnField
						},
						{
							"Collected",
							numCollected
						},
						{
							"Guttered",
							guttered
						}
					});
				}
				// Ride boards produce no board entry and never count toward PuzzleBoardsCompleted.
				if (!isRidePuzzle)
				{
					bool isComplete = board.IsComplete;
					if (isComplete)
					{
						totalBoardsCompleted++;
						boardsCompleted++;
					}
					boards.Add(new Dictionary<string, object>
					{
						{
							"Name",
							board.DisplayName
						},
						{
							"Machine",
							identifier
						},
						{
							"Unlocked",
							!board.IsLocked
						},
						{
							"Complete",
							isComplete
						},
						{
							"PercentComplete",
							board.PercentComplete
						},
						{
							"Pieces",
							pieces
						}
					});
				}
			}
			puzzleMachines.Add(new Dictionary<string, object>
			{
				{
					"Name",
					identifier
				},
				{
					"PiecesCollected",
					piecesCollected
				},
				{
					"PuzzleBoardsCompleted",
					boardsCompleted
				}
			});
			rideMachines.Add(new Dictionary<string, object>
			{
				{
					"Name",
					identifier
				},
				{
					"PiecesCollected",
					ridePiecesCollected
				}
			});
			// Unloads only the sets this call reported as loaded, after all their boards and
			// pieces have been read.
			if (loaded)
			{
				instance.unload_board_set_by_index(i);
			}
		}
		// Asks for unused assets to be released on the next frame, after the loop has unloaded
		// board sets.
		MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();
		PuzzlesData result = new PuzzlesData();
		result.Puzzles = new Dictionary<string, object>
		{
			{
				"PiecesCollected",
				totalPiecesCollected
			},
			{
				"PuzzleBoardsCompleted",
				totalBoardsCompleted
			},
			{
				"Machines",
				puzzleMachines
			},
			{
				"Boards",
				boards
			}
		};
		// Ride data has no completion count, only the overall piece total, per-set totals and the
		// flat piece list.
		result.Rides = new Dictionary<string, object>
		{
			{
				"PiecesCollected",
				totalRidePiecesCollected
			},
			{
				"Machines",
				rideMachines
			},
			{
				"Pieces",
				ridePieces
			}
		};
		return result;
	}
}
