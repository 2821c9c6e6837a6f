using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This is the welcome screen. It runs a one-time loading countdown, then shows the Continue and
/// Why buttons.
/// </summary>
public class WelcomeScreen : MonoBehaviour {

	/////////////////////////////////////////////
	// Constants
	
	// Render Queue
	private const int WELCOME_SCREEN_BUTTON_RENDER_QUEUE = 10000;

    /////////////////////////////////////////////
    // Serialized Member Variables
    [SerializeField] private Renderer	RENDERER_T_CONTINUE;
    [SerializeField] private GameObject OBJ_B_CONTINUE;
    [SerializeField] private GameObject OBJ_B_WHY;
    [SerializeField] private Renderer	RENDERER_T_WHY;

    // Loading Text
    [SerializeField] private TextMesh TEXT_LOADING;


	///////////////////////////////////////////
	// Colors
	private readonly Color BUTTON_UP_COLOR = Utility.COLOR_BLACK;
	/// <summary>
	/// Pressed buttons turn white, and released or cancelled buttons return to black.
	/// </summary>
	private readonly Color BUTTON_DOWN_COLOR = Utility.COLOR_WHITE;

    /////////////////////////////////////////////
    // Event Variables

    // Event that is fired when the loading countdown finishes
    public static event System.Action on_loading_countdown_finished_event;
	
	///////////////////////////////////////////
	// Touch Variables
	private GameObject m_down_button;

	/////////////////////////////////////////////
	// Static Controller Variables
	
	// Dependencies
	private static RegenManager s_regen_manager = null;
	
	/////////////////////////////////////////////
	// Static Screen Variables

	// Loading Cool Down
	// Purposly static so that it happens only the
	// first time this screen is loaded.
	static bool s_loading_countdown_shown = false;
	
	
	////////////////////////////////
	//
	//	Monobehavior Methods
	//
	////////////////////////////////
	
	void Awake()
	{
		// Hook up events
		InputManager.OnTouchResultEvent += on_touched_event_listener;
	}

	void OnDestroy()
	{
		InputManager.OnTouchResultEvent -= on_touched_event_listener;
	}
	
	/// <summary>
	/// Calls to this are stripped outside the editor, so it cannot guard player builds.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
        if (RENDERER_T_CONTINUE == null)
        {
            Debug.LogError("Renderer for Continue not hooked up.", this);
        }

        if (OBJ_B_CONTINUE == null )
        {
            Debug.LogError("Object for Continue not hooked up.", this);
        }

        if ( OBJ_B_WHY == null )
        {
            Debug.LogError("Object for Why not hooked up.", this);
        }

        if ( RENDERER_T_WHY == null )
        {
            Debug.LogError("Renderer for Why not hooked up.", this);
        }

        if ( TEXT_LOADING == null)
        {
            Debug.LogError("Loading text not hooked up.", this);
        }
	}
	
	////////////////////////////////
	//
	//	Static Methods
	//
	////////////////////////////////
	
	public static void init(RegenManager regen_manager)
	{
		// This must run before any code uses s_regen_manager. A null argument throws on the next
		// line.
		s_regen_manager = regen_manager;
		
		// Start off regen handles offline item regen
		s_regen_manager.handle_offline_item_regen();
	}

	/// <summary>
	/// Runs every time the screen is enabled, so the colours and render queue are reapplied each
	/// time.
	/// </summary>
	public void OnEnable()
	{
		// Set Label Renderering
		set_rendering();

		// If we have not seen the Loading Countdown
        if (s_loading_countdown_shown == false)
        {
            // The flag is static, so the countdown plays once per app session, not once per screen
            // instance.
            StartCoroutine(loading_countdown_coroutine());
            s_loading_countdown_shown = true;
        }
        else
        {
            // Just show the button immediately
            show_continue_button();
        }
	}

    /// <summary>
    /// The countdown delays total 1.7 seconds. Devices at performance level 5 or above skip
    /// straight to the button.
    /// </summary>
    private IEnumerator loading_countdown_coroutine()
    {
        if (Utility.get_performance_level() < 5)
        {
            // Play out the countdown
            yield return new WaitForSeconds(0.4f);
            TEXT_LOADING.text = "Loading\n5";
            yield return new WaitForSeconds(0.4f);
            TEXT_LOADING.text = "Loading\n4";
            yield return new WaitForSeconds(0.35f);
            TEXT_LOADING.text = "Loading\n3";
            yield return new WaitForSeconds(0.25f);
            TEXT_LOADING.text = "Loading\n2";
            yield return new WaitForSeconds(0.15f);
            TEXT_LOADING.text = "Loading\n1";
            yield return new WaitForSeconds(0.15f);
        }

        // Show the continue button
        show_continue_button();

        // Fire event
        if (on_loading_countdown_finished_event != null)
        {
            // Subscribers are only notified from the countdown path. Later enables that show the
            // button directly never fire this.
            on_loading_countdown_finished_event();
        }
    }

    private void show_continue_button()
    {
        // Remove the text
        TEXT_LOADING.text = string.Empty;

        // Turn on continue button
        OBJ_B_CONTINUE.SetActive(true);
        // This resets the colour in case a touch left the button in its pressed state during the
        // countdown.
        RENDERER_T_CONTINUE.material.color = BUTTON_UP_COLOR;
    }

	private void set_rendering()
	{
		// Set default button color and the render queue 
		RENDERER_T_CONTINUE.material.color = BUTTON_UP_COLOR;
		// A render queue of 10000 draws the button labels after the default queues.
		RENDERER_T_CONTINUE.material.renderQueue = WELCOME_SCREEN_BUTTON_RENDER_QUEUE;

		RENDERER_T_WHY.material.color = BUTTON_UP_COLOR;
		RENDERER_T_WHY.material.renderQueue = WELCOME_SCREEN_BUTTON_RENDER_QUEUE;
	}


	////////////////////////////////
	//
	//	Touch Button Methods
	//
	////////////////////////////////
	
	private void on_touched_event_listener( List<TouchResult> touch_results )
	{
		// Out of this screen, just return
		if(Menus.CurrentScreen != ScreenType.Welcome )
			return;
		
		// Handle Set Phase
		if(touch_results[0].Phase == TouchPhase.Began)
		{
			// Set the m_down_button
			m_down_button = touch_results[0].TouchedObject;
			
			// The pressed object is recorded on touch start, so a release only counts as a click
			// if it lands on the same object.
			button_down(touch_results[0].TouchedObject);
		}
		// Handle End Phase
		else if(touch_results[0].Phase == TouchPhase.Ended)
		{
			// This highlights whatever is under the finger at release, then either clears the
			// highlight through button_up or cancels it.
			button_down(touch_results[0].TouchedObject);
			
			// If the touched object is the same as the down button, then register a button up
			if( touch_results[0].TouchedObject == m_down_button )
			{
				button_up(touch_results[0].TouchedObject);
			}
			// If the objects are different, call the button cancel on the down event
			else
			{
				// When the finger is released on a different object, all button colours are
				// cleared and no action runs.
				button_cancel(m_down_button);
			}
		}
		// Handle else cases
		else
		{
			// During moved or stationary phases, sliding off the pressed object clears the
			// highlight, but the press stays recorded.
			button_down(touch_results[0].TouchedObject);
			
			// If the touched object is different from the down button,
			// call the button cancel on the down event
			if( touch_results[0].TouchedObject != m_down_button )
			{
				button_cancel(m_down_button);
			}
		}
	}
	
	// This function decides which button was pressed, and changes the button color
	// accordingly.
	private void button_down( GameObject touched_object )
	{
		// A touch on nothing changes no colours.
		if( touched_object == null )
			return;
		
		if( touched_object == OBJ_B_CONTINUE )
		{
			// Change the color
			RENDERER_T_CONTINUE.material.color = BUTTON_DOWN_COLOR;
		}

        if( touched_object == OBJ_B_WHY )
        {
            RENDERER_T_WHY.material.color = BUTTON_DOWN_COLOR;
        }
	}
	
	// This function decides which button should be pressed, and takes the appropriate
	// action based on the which button was pressed.
	private void button_up( GameObject touched_object )
	{
		if( touched_object == null )
			return;

        // The prompt is fetched before the branch, so it is looked up even when Continue is
        // pressed.
        WhyCoinLimitPromptBinding why_prompt = TutorialPromptManager.get_instance().get_why_coin_limit_prompt();
		
		// Cancel the button to remove the color
		button_cancel(touched_object);
		
		if( touched_object == OBJ_B_CONTINUE )
		{
            // Switch to main
            Menus.set_screen(ScreenType.Main, false);
		}
        else if( touched_object == OBJ_B_WHY )
        {
            // A missing prompt makes the Why button do nothing.
            if (why_prompt != null)
            {
                why_prompt.gameObject.SetActive(true);
            }

        }
	}
	
	// This function de-color all the buttons
	private void button_cancel( GameObject touched_object )
	{
		// This clears both buttons regardless of which object was passed. The argument only gates
		// the call on null.
		if( touched_object == null ||
		    RENDERER_T_CONTINUE == null ||
            RENDERER_T_WHY == null)
			return;
		
		RENDERER_T_CONTINUE.material.color = BUTTON_UP_COLOR;
        RENDERER_T_WHY.material.color = BUTTON_UP_COLOR;
	}

}
