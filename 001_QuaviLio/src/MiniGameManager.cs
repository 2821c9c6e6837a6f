/*
 * Singleton that owns the current machine's mini games and forwards lookups, awards, forced
 * rewards and hide/resume requests to them by game name. set_mini_games shuts down the previous
 * set before initialising the new one and, for the "Casino" machine, caches its slot machine and
 * chance chip games. Update coordinates those two games once any game has been activated or
 * awarded consumables. shutdown_all_games clears the cache and that trigger flag.
 */
using UnityEngine;
using System.Diagnostics;

public class MiniGameManager : MonoBehaviourSingleton<MiniGameManager>
{
	public MiniGameManager() { }

	private MiniGame[] m_mini_games = null;

	private MiniGameSlots m_slots_game;
	private MiniGameGamblers m_chance_chip_game;

	/// <summary>
	/// Set by activate_mini_game and award_mini_game_consumable and cleared by shutdown_all_games;
	/// Update does nothing while it is false.
	/// </summary>
	private bool m_has_a_minigame_been_triggered = false;

	public bool IsMiniGameShowing
	{
		get
		{
			if (m_mini_games == null)
			{
				return false;
			}

			for (int i = 0; i < m_mini_games.Length; i++)
			{
				if (m_mini_games[i].IsGameShowing)
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool HasAnyPendingRewards
	{
		get
		{
			if (m_mini_games == null)
			{
				return false;
			}

			foreach (MiniGame mini_game in m_mini_games)
			{
				if (mini_game.HasPendingReward)
				{
					return true;
				}
			}
			return false;
		}
	}
	
	private void Awake()
	{
		Instance = this;
	}

	public void set_mini_games(Machine machine, MiniGame[] mini_games)
	{
		// The old games are shut down before the reference is replaced; null entries are skipped.
		if (m_mini_games != null)
		{
			foreach (MiniGame mini_game in m_mini_games)
			{
				if (mini_game != null)
				{
					mini_game.shutdown();
				}
			}
		}
		
		m_mini_games = mini_games;
		
		if(m_mini_games == null) 
		{
			return;
		}
		
		for (int i = 0; i < m_mini_games.Length; i++)
		{
			if (m_mini_games[i] != null)
			{
				m_mini_games[i].init();
			}
		}

		if (machine.Identifier == "Casino")
		{
			// Lookups go through the new array by Name, so they must follow the assignment above.
			m_slots_game = get_mini_game_by_name("SlotMachine") as MiniGameSlots;
			m_chance_chip_game = get_mini_game_by_name("ChanceChip") as MiniGameGamblers;
		}
	}

	public MiniGame get_mini_game_by_name(string game_name)
	{
		if (m_mini_games == null)
		{
			return null;
		}
		
		for (int i = 0; i < m_mini_games.Length; i++)
		{
			if (m_mini_games[i].Name == game_name)
			{
				return m_mini_games[i];
			}
		}
		
		return null;
	}

	public void shutdown_all_games()
	{
		if (m_mini_games != null)
		{
			foreach (MiniGame mini_game in m_mini_games)
			{
				mini_game.shutdown();
			}
		}

		m_slots_game = null;
		m_chance_chip_game = null;
		m_has_a_minigame_been_triggered = false;
	}
	
	public void hide_game()
	{
		if (m_mini_games != null)
		{
			for (int i = 0; i < m_mini_games.Length; i++)
			{
				if (m_mini_games[i].IsGameShowing)
				{
					m_mini_games[i].hide_game();
				}
			}
		}
	}

	public void activate_mini_game(string game_name)
	{
		MiniGame game = get_mini_game_by_name(game_name);
		
		if (game == null)
		{
			return;
		}
		
		game.enable_game();
		m_has_a_minigame_been_triggered = true;
	}
	
	public void award_mini_game_consumable(string game_name, int num_consumables)
	{
		MiniGame game = get_mini_game_by_name(game_name);
		if (game == null)
		{
			return;
		}
		
		game.award_consumable(num_consumables);
		m_has_a_minigame_been_triggered = true;
	}

	public void resume_mini_game()
	{
		if (m_mini_games == null)
		{
			return;
		}

		// Only the first game reporting a pending reward is resumed.
		foreach(MiniGame minigame in m_mini_games)
		{
			if (minigame.HasPendingReward)
			{
				minigame.resume_game();
				return;
			}
		}
	}

	public void enqueue_forced_reward(string game_name, int num_to_enqueue, string winning_reward)
	{
		MiniGame game = get_mini_game_by_name(game_name);
		if (game == null)
		{
			return;
		}

		game.enqueue_forced_reward(num_to_enqueue, winning_reward);
	}

	private void Update()
	{
		if (m_mini_games == null || !m_has_a_minigame_been_triggered)
		{
			return;
		}
		
		// Coordination needs both cached games, which are set only for the "Casino" machine.
		if (m_chance_chip_game == null || m_slots_game == null)
		{
			return;
		}

		// The chance chip game opens by itself only when it has consumables, is not already
		// showing, and the slot game is neither showing nor moving its camera out.
		if (m_chance_chip_game.IsGameShowing == false && m_chance_chip_game.ConsumableCount > 0 && m_slots_game.IsGameShowing == false && 
			m_slots_game.IsCameraTweeningOut == false)
		{
			m_chance_chip_game.enable_game();
		}

		// If both show at once, the chance chip game is hidden and the slot game stays.
		if (m_chance_chip_game.IsGameShowing && m_slots_game.IsGameShowing)
		{
			m_chance_chip_game.hide_game();
		}
	}

	[Conditional("DEBUG")]
	public void force_set_consumable_count(string game_name, int num_consumables)
	{
		MiniGame game = get_mini_game_by_name(game_name);
		if (game == null)
		{
			return;
		}

		game.force_set_consumable_count(num_consumables);
	}
}
