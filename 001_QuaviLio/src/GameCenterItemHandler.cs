/*
 * Counts the objects the player collects through Game Center, keeps the total in PlayerPrefs, and
 * rewards milestone totals. init loads the saved count and stores the coin manager, so it must run
 * before any object arrives. Each game_center_object_recieved call starts a coroutine that raises
 * and saves the count, shows a status message and reports the new total for achievements. When the
 * new total equals a milestone, the coroutine then plays a sound and grants 10 coins after a
 * pause.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameCenterItemHandler:MonoBehaviourSingleton<GameCenterItemHandler> {

    private const string GAME_CENTER_REWARD_COLLECTED_MESSAGE = " GC Coins Collected";
    private const string GAME_CENTER_OBJ_COLLECTED_SAVE_KEY = "gc_obj_collected";
    private const float REWARD_MESSAGE_DURATION = 1.2f;
    private const float ACHIEVEMENT_UNLOCKED_DURATION_A = 2f;
    private const float ACHIEVEMENT_UNLOCKED_DURATION_B = 1f;
    /// <summary>
    /// Milestones match only by exact equality. A total that is already past a value never fires it
    /// again, so each milestone fires at most once while the count only grows.
    /// </summary>
    private static readonly int[] GAME_CENTER_ACHIEVEMENT_LEVELS = new int[] {5,10,50,100,200,300,400,500};
    private int m_game_center_objects_collected;

    public int GameCenterObjectsCollected {
        get { return m_game_center_objects_collected; }
    }

    private CoinManager m_coin_manager;
    
    void Awake()
    {
        Instance = this;
    }

    public void init(CoinManager coin_manager)
    {
        // The saved count is loaded on every platform and written on every collection.
        m_game_center_objects_collected  = PlayerPrefs.GetInt(GAME_CENTER_OBJ_COLLECTED_SAVE_KEY, 0);
    
        m_coin_manager = coin_manager;
    }

    public void game_center_object_recieved()
    {
        StartCoroutine(game_center_object_received_coroutine());
    }

    /// <summary>
    /// Count is bumped and saved before the delay; the milestone check is taken before the delay
    /// too, so a second object during the wait does not hide it.
    /// </summary>
    private IEnumerator game_center_object_received_coroutine()
    {
        m_game_center_objects_collected++;
        PlayerPrefs.SetInt(GAME_CENTER_OBJ_COLLECTED_SAVE_KEY, m_game_center_objects_collected);

        // For the 5th object this reads "5 GC Coins Collected".
        StatusMessage.show_message(m_game_center_objects_collected.ToString()+GAME_CENTER_REWARD_COLLECTED_MESSAGE, REWARD_MESSAGE_DURATION);
        MonoBehaviourSingleton<GameCenterScript>.Instance.updateCoinAchievements(m_game_center_objects_collected);
        bool achievement_reached = game_center_coin_achievement_reached();
        yield return new WaitForSeconds(REWARD_MESSAGE_DURATION);

        if(achievement_reached == true){
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.PrizeReceived);
            StatusMessage.show_message("Achievement Unlocked!", 3f);
            yield return new WaitForSeconds(ACHIEVEMENT_UNLOCKED_DURATION_A);
            // The coins arrive 2 seconds after the unlocked message appears. That message is shown
            // for 3 seconds, so it is still visible during the final 1-second wait.
            apply_coin_award(10);
            yield return new WaitForSeconds(ACHIEVEMENT_UNLOCKED_DURATION_B);
        }
    }

    private void apply_coin_award(int amount)
    {
        // This needs init to have set m_coin_manager. The GameCenter source is one that
        // ItemHandlerUI's coins-added listener formats as "+N Free Coins!".
        m_coin_manager.add_coin_to_player(amount,PlayerResourceChangeSource.GameCenter); 
    }

    private bool game_center_coin_achievement_reached()
    {
        for(int i=0; i<GAME_CENTER_ACHIEVEMENT_LEVELS.Length; i++){
            if(m_game_center_objects_collected == GAME_CENTER_ACHIEVEMENT_LEVELS[i]){
                return true;
            }
        }   
        return false;
    }
}
