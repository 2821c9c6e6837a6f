using UnityEngine;

public class HauntedTutorialManager : MonoBehaviourSingleton<HauntedTutorialManager>
{
	private const string GHOST_HUNT_COIN_BOX_TUTORIAL_SAVE_KEY = "Tutorial::GhostHuntCoinBox";
	private const string FTUE_MOON_COIN_COLLECT_INDEX_SAVE_KEY = "Tutorial::MoonCoinCollectIndexKey";
	private const string FTUE_FULL_MOON_RARE_PRIZE_INDEX_SAVE_KEY = "Tutorial::FullMoonRarePrizeIndexKey";
	private const string FTUE_FULL_MOON_NEAR_MISS_TRIGGER_SAVE_KEY = "Tutorial::FullMoonNearMissTriggerKey";
	private const string FTUE_FULL_MOON_TIME_INDEX_SAVE_KEY = "Tutorial::FullMoonTimeIndexKey";

	private const string FULL_MOON_COLLECTED_METRIC_ID = "FullMoonCollectedShown";
	private const string FULL_MOON_TRANSFORM_SHOWN_METRIC_ID = "FullMoonTransformedShown";
	private const string FULL_MOON_ADD_TIME_SHOWN_METRIC_ID = "FullMoonAddTimeShown";
	private const string GHOST_HUNT_COIN_BOX_METRIC_ID = "GhostHuntGetCoinsShown";

	private const string GHOST_COIN_GROUP_ID = "Ghost";
	private const string MOON_COIN_GROUP_ID = "Moon";

	private const string GHOST_COIN_BUTTON_ID = "GhostCoinBox";

	[SerializeField] private ResourceID m_ghost_hunt_coin_box_tutorial_resource_id;
	[SerializeField] private ResourceID m_full_moon_coin_collect_tutorial_resource_id;
	[SerializeField] private ResourceID m_full_moon_rare_prize_tutorial_resource_id;
	[SerializeField] private ResourceID m_full_moon_more_time_tutorial_resource_id;
	[SerializeField] private float m_full_moon_more_time_tutorial_display_delay;

	[SerializeField] private float m_ghost_hunt_coin_box_tutorial_display_delay = 1.5f;
	[SerializeField] private float m_full_moon_coin_collect_tutorial_display_delay = 1.5f;
	[SerializeField] private float m_full_moon_rare_prize_tutorial_display_delay = 1.5f;
	[SerializeField] private float m_tutorial_dismiss_delay = 1f;

	private GameObject m_ghost_hunt_coin_box_tutorial;
	private GameObject m_moon_coin_collect_tutorial;
	private GameObject m_full_moon_rare_prize_tutorial;
	private GameObject m_full_moon_more_time_tutorial;

	/// <summary>
	/// Counted down in unscaled time while timeScale is 0. The moon-coin and rare-prize dismiss
	/// handlers ignore clicks while it is above zero.
	/// </summary>
	private float m_time_to_dismissable; //defined because the tutorial can and will be immediately dismissed if you have a really fast click finger
	private bool m_showing_ghost_coin_tutorial;
	private bool m_showing_moon_coin_tutorial;

	/// <summary>
	/// Raised with a metric id when a tutorial is marked seen without being shown because full moon
	/// time was already bought.
	/// </summary>
	public static event System.Action<string> on_haunted_ftue_item_skipped_event;

	/// <summary>
	/// Coin and near-miss listeners are added only while their tutorial is still unseen. The
	/// callback names registered below must match the ones the pop-ups use.
	/// </summary>
	public void init()
	{
		if( !( SaveSystemHelper.load_bool( GHOST_HUNT_COIN_BOX_TUTORIAL_SAVE_KEY ) ) )
		{
			CoinManager.on_coin_collected_event += on_ghost_coin_collected_listener;
		}

		if( !( SaveSystemHelper.load_bool( FTUE_MOON_COIN_COLLECT_INDEX_SAVE_KEY ) ) )
		{
			CoinManager.on_coin_collected_event += on_moon_coin_collected_listener;
		}
		
		if( !( SaveSystemHelper.load_bool( FTUE_FULL_MOON_RARE_PRIZE_INDEX_SAVE_KEY ) ) )
		{
			FullMoonMode.on_near_miss_rare_prize_event += on_near_miss_rare_prize_listener;
		}

		DefaultCallbackRegistry.Instance.register_callback( "HauntedTutorialManager.OnMoonCoinCollectTutorialClicked", on_moon_coin_collect_tutorial_clicked );
		DefaultCallbackRegistry.Instance.register_callback( "HauntedTutorialManager.OnFullMoonRarePrizeTutorialClicked", on_full_moon_rare_prize_tutorial_clicked );
		DefaultCallbackRegistry.Instance.register_callback( "HauntedTutorialManager.OnFullMoonTimeTutorialClicked", on_full_moon_time_tutorial_clicked );
	}

	void Update()
	{
		if( m_time_to_dismissable > 0f )
		{
			// Unscaled time, so the countdown keeps running while play is frozen.
			m_time_to_dismissable -= Time.unscaledDeltaTime;
		}
	}

	private void on_ghost_coin_collected_listener( Coin coin, int coins_earned, bool rescued_from_gutter )
	{
		// The flag stays set until the box button is pressed, which stops repeated coin
		// collections from stacking pop-ups during the delay.
		if ( m_showing_ghost_coin_tutorial )
		{
			return;
		}

		if ( TutorialManager.IgnorePlayerRedirects )
		{
			return;
		}

		// only ghost coins can cause this popup
		if ( coin.GroupId != GHOST_COIN_GROUP_ID  )
		{
			return;
		}

		// The pop-up needs at least one completed scratch-off.
		if ( MonoBehaviourSingleton<ScratchOffManager>.Instance.TotalTimesCompleted < 1 )
		{
			return;
		}

		// Checked again here because the listener stays registered until the button press removes
		// it.
		if( SaveSystemHelper.load_bool( GHOST_HUNT_COIN_BOX_TUTORIAL_SAVE_KEY ) )
		{
			//blocked from throwing popup twice
			return;
		}

		m_showing_ghost_coin_tutorial = true;

		// After the delay, play freezes and the pop-up stays up until the ghost coin box button is
		// pressed.
		GameHelper.wait_to_call( this, delegate()
		{
			Time.timeScale = 0f;
			m_ghost_hunt_coin_box_tutorial = MonoBehaviourSingleton<ResourceManager>.Instance.create( m_ghost_hunt_coin_box_tutorial_resource_id, transform );

			// Subscribed only while the pop-up is up. Presses of other buttons are ignored.
			BonusItemButton.s_on_button_pressed_event += on_ghost_coin_button_pressed;
		}, m_ghost_hunt_coin_box_tutorial_display_delay);
	}

	private void on_ghost_coin_button_pressed( string identifier, string source )
	{
		if( identifier != GHOST_COIN_BUTTON_ID )
		{
			return;
		}

		// Unsubscribes first so that later presses do not run this again.
		BonusItemButton.s_on_button_pressed_event -= on_ghost_coin_button_pressed;

		m_showing_ghost_coin_tutorial = false;
		// Saving the flag stops the pop-up for good; the coin listener is then removed as well.
		SaveSystemHelper.save_bool( GHOST_HUNT_COIN_BOX_TUTORIAL_SAVE_KEY, true );//serialize/format that this tutorial has been seen

		Destroy( m_ghost_hunt_coin_box_tutorial );
		GameSpeed.resume_default_game_speed();
		CoinManager.on_coin_collected_event -= on_ghost_coin_collected_listener;
	}

	private void on_moon_coin_collected_listener( Coin coin, int coins_earned, bool rescued_from_gutter )
	{
		if ( m_showing_moon_coin_tutorial )
		{
			return;
		}
		
		if ( TutorialManager.IgnorePlayerRedirects )
		{
			return;
		}

		// only moon coins can cause this popup
		if ( coin.GroupId != MOON_COIN_GROUP_ID )
		{
			return;
		}

		//player has seen this ftue, we CAN block them from seeing it again.
		if ( SaveSystemHelper.load_bool( FTUE_MOON_COIN_COLLECT_INDEX_SAVE_KEY ) ) 
		{
			//blocked from throwing popup twice
			return;
		}

		//player already purchased full moon time, skip this ftue.
		if ( MonoBehaviourSingleton<FullMoonMode>.Instance.HasPurchasedFullMoonTime )
		{
			// Marked seen without showing, and the skip is reported under the matching metric.
			SaveSystemHelper.save_bool( FTUE_MOON_COIN_COLLECT_INDEX_SAVE_KEY, true );
			HauntedTutorialManager.on_haunted_ftue_item_skipped_event( FULL_MOON_COLLECTED_METRIC_ID );
			//blocked from throwing popup twice
			return;
		}

		//block bonus game coin fly-bys, or game-end double fires
		m_showing_moon_coin_tutorial = true;

		GameHelper.wait_to_call( this, delegate()
		{
			//throw modal blocker
			m_time_to_dismissable = m_tutorial_dismiss_delay;

			Time.timeScale = 0f;//freeze time
			m_moon_coin_collect_tutorial = MonoBehaviourSingleton<ResourceManager>.Instance.create( m_full_moon_coin_collect_tutorial_resource_id, transform );
		}, m_full_moon_coin_collect_tutorial_display_delay);
	}

	/// <summary>
	/// Has no in-flight guard, so each call while the tutorial is unseen schedules another pop-up.
	/// It also does not start the dismiss countdown.
	/// </summary>
	public void try_show_full_moon_more_time_tutorial()
	{
		if ( TutorialManager.IgnorePlayerRedirects )
		{
			return;
		}

		//player has seen this ftue, we CAN block them from seeing it again.
		if ( SaveSystemHelper.load_bool( FTUE_FULL_MOON_TIME_INDEX_SAVE_KEY ) )
		{
			//blocked from throwing popup twice
			return;
		}

		//player already purchased full moon time, skip this ftue.
		if ( MonoBehaviourSingleton<FullMoonMode>.Instance.HasPurchasedFullMoonTime )
		{
			SaveSystemHelper.save_bool( FTUE_FULL_MOON_TIME_INDEX_SAVE_KEY, true );
			HauntedTutorialManager.on_haunted_ftue_item_skipped_event( FULL_MOON_ADD_TIME_SHOWN_METRIC_ID );
			//blocked from throwing popup twice
			return;
		}

		GameHelper.wait_to_call( this, delegate()
		{
			Time.timeScale = 0f;//freeze time
			m_full_moon_more_time_tutorial = MonoBehaviourSingleton<ResourceManager>.Instance.create( m_full_moon_more_time_tutorial_resource_id, transform );
		}, m_full_moon_more_time_tutorial_display_delay);
	}

	//This will determine if we will FORCE trigger the near miss tutorial popup.
	public bool check_force_near_miss_tutorial()
	{
		//near miss popup is disabled
		bool trigger_tut = false;
		// Always false.
		return trigger_tut;
	}

	//This will override the prompt if we try to force it.
	public void on_near_miss_rare_prize_listener( ItemTypePrize the_new_prize )
	{
		if ( TutorialManager.IgnorePlayerRedirects )
		{
			return;
		}

		//player has seen this ftue, we CAN block them from seeing it again.
		if ( SaveSystemHelper.load_bool( FTUE_FULL_MOON_RARE_PRIZE_INDEX_SAVE_KEY ) )
		{
			return;
		}

		//player already purchased full moon time, skip this ftue.
		if ( MonoBehaviourSingleton<FullMoonMode>.Instance.HasPurchasedFullMoonTime )
		{
			SaveSystemHelper.save_bool( FTUE_FULL_MOON_RARE_PRIZE_INDEX_SAVE_KEY, true );
			HauntedTutorialManager.on_haunted_ftue_item_skipped_event( FULL_MOON_TRANSFORM_SHOWN_METRIC_ID );

			return;
		}

		// Like the moon coin pop-up, this freezes play and arms the dismiss guard.
		GameHelper.wait_to_call( this, delegate()
		{
			Time.timeScale = 0f;//freeze time
			m_time_to_dismissable = m_tutorial_dismiss_delay;

			//GENERATES TUTORIAL ON THIS SCREEN
			m_full_moon_rare_prize_tutorial = MonoBehaviourSingleton<ResourceManager>.Instance.create( m_full_moon_rare_prize_tutorial_resource_id, transform );
		}, m_full_moon_rare_prize_tutorial_display_delay);
	}

	private void on_moon_coin_collect_tutorial_clicked( int index, GameObject button )
	{
		// Ignores clicks until the dismiss delay has run out.
		if( m_time_to_dismissable > 0f )
		{
			return;
		}

		SaveSystemHelper.save_bool( FTUE_MOON_COIN_COLLECT_INDEX_SAVE_KEY, true );//serialize/format that this tutorial has been seen

		Destroy( m_moon_coin_collect_tutorial );
		GameSpeed.resume_default_game_speed();
		// Removing the listener stops further moon coin checks this session.
		CoinManager.on_coin_collected_event -= on_moon_coin_collected_listener;
	}

	private void on_full_moon_rare_prize_tutorial_clicked( int index, GameObject button )
	{
		if( m_time_to_dismissable > 0f )
		{
			return;
		}
		
		SaveSystemHelper.save_bool( FTUE_FULL_MOON_RARE_PRIZE_INDEX_SAVE_KEY, true );//serialize/format that this tutorial has been seen

		Destroy( m_full_moon_rare_prize_tutorial );
		GameSpeed.resume_default_game_speed();
		// Removing the listener stops further near-miss pop-ups this session.
		FullMoonMode.on_near_miss_rare_prize_event -= on_near_miss_rare_prize_listener;
	}

	/// <summary>
	/// Has no dismiss-delay check, unlike the other two click handlers.
	/// </summary>
	private void on_full_moon_time_tutorial_clicked( int index, GameObject button )
	{
		SaveSystemHelper.save_bool( FTUE_FULL_MOON_TIME_INDEX_SAVE_KEY, true );//serialize/format that this tutorial has been seen
		
		Destroy( m_full_moon_more_time_tutorial );
		GameSpeed.resume_default_game_speed();
	}

	void Awake()
	{
		Instance = this;
	}
}
