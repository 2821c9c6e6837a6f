/*
 * Shows two one-time tutorial pop-ups: one after the jackpot plaque plays, and one when the camera
 * returns from the slot machine to the main screen. Each freezes game time by setting
 * Time.timeScale to 0. Each is dismissed by a callback registered by name, which saves a flag so
 * the tutorial is not shown again and then restores the default game speed. init must run before
 * either pop-up can appear. shutdown removes the two event listeners but leaves the named
 * callbacks registered.
 */
using UnityEngine;

public class JackpotTutorialManager : MonoBehaviourSingleton<JackpotTutorialManager>
{
	private const string SLOT_MACHINE_BUTTON_TUTORIAL_SAVE_KEY = "Tutorial::SlotMachineButton";
	private const string JACKPOT_PLAQUE_TUTORIAL_SAVE_KEY = "Tutorial::JackpotPlaque";

	[SerializeField] private LeanplumResourceSelector m_slot_machine_spin_button_tutorial;
	[SerializeField] private ResourceID m_jackpot_letter_tutorial_resource_id;

	private GameObject m_jackpot_letter_tutorial;

	/// <summary>
	/// Seconds to wait after the plaque event before the pop-up is created.
	/// </summary>
	[SerializeField] private float m_jackpot_letter_tutorial_delay = 1.5f;

	public void init()
	{
		JackpotPlaque.on_play_event                                       += on_jackpot_plaque_play_listener;
		JackpotCameraAnimation.on_slot_machine_to_main_screen_finished_event += on_slot_machine_to_main_screen_finished_listener;

		DefaultCallbackRegistry.Instance.register_callback( "JackpotTutorialManager.OnSpinButtonTutorialClicked", on_spin_button_tutorial_clicked );
		DefaultCallbackRegistry.Instance.register_callback( "JackpotTutorialManager.OnJackpotTutorialClicked", on_jackpot_letter_tutorial_clicked );
	}

	public void shutdown()
	{
		JackpotPlaque.on_play_event                                       -= on_jackpot_plaque_play_listener;
		JackpotCameraAnimation.on_slot_machine_to_main_screen_finished_event -= on_slot_machine_to_main_screen_finished_listener;
	}

	private void on_jackpot_plaque_play_listener()
	{
		if ( TutorialManager.IgnorePlayerRedirects )
		{
			return;
		}

		// The flag is only set on click; a delayed call that finds a pop-up already up, or the flag
		// set by then, shows no second one.
		if ( SaveSystemHelper.load_bool( JACKPOT_PLAQUE_TUTORIAL_SAVE_KEY ) == false )
		{
			GameHelper.wait_to_call( this, delegate()
			{
				if ( m_jackpot_letter_tutorial != null || SaveSystemHelper.load_bool( JACKPOT_PLAQUE_TUTORIAL_SAVE_KEY ) )
				{
					return;
				}
				Time.timeScale = 0f;
				m_jackpot_letter_tutorial = MonoBehaviourSingleton<ResourceManager>.Instance.create( m_jackpot_letter_tutorial_resource_id, transform );
			}, m_jackpot_letter_tutorial_delay );
		}		
	}

	private void on_jackpot_letter_tutorial_clicked( int index, GameObject button )
	{
		SaveSystemHelper.save_bool( JACKPOT_PLAQUE_TUTORIAL_SAVE_KEY, true );
		Destroy( m_jackpot_letter_tutorial );
		GameSpeed.resume_default_game_speed();
	}

	private void on_slot_machine_to_main_screen_finished_listener()
	{
		if ( TutorialManager.IgnorePlayerRedirects )
		{
			return;
		}

		if ( SaveSystemHelper.load_bool( SLOT_MACHINE_BUTTON_TUTORIAL_SAVE_KEY ) == false )
		{
			// Unlike the plaque pop-up, this one has no delay: the tutorial loads and time freezes
			// as soon as the camera returns.
			m_slot_machine_spin_button_tutorial.Loader.load();
			Time.timeScale = 0f;
		}
	}

	private void on_spin_button_tutorial_clicked( int index, GameObject button )
	{
		// The flag is saved before unloading, so a later return from the slot machine skips the
		// tutorial.
		SaveSystemHelper.save_bool( SLOT_MACHINE_BUTTON_TUTORIAL_SAVE_KEY, true );
		m_slot_machine_spin_button_tutorial.Loader.unload();
		GameSpeed.resume_default_game_speed();
	}

	private void Awake()
	{
		// Makes this component the singleton's Instance as soon as it wakes.
		Instance = this;
	}
}
