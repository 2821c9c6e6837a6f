/*
 * Shows a timed status line through the StatusText named value. The static show_message routes to
 * the most recently awakened instance, which activates its object and runs a coroutine. The
 * coroutine holds the text for the duration, can animate trailing periods, then clears the text
 * and hides the object. Timing and pause state are static, so a call made while a message is up
 * only replaces the text, start time, duration and animation flag, and the running loop carries on
 * with them.
 */
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( UIPanel ) )]
public class StatusMessage : MonoBehaviour, INamedValueProvider
{
	private const string CONNECTING_TEXT = "Connecting...";
	public const string NO_INTERNET_MESSAGE = "Internet Connection Required";
	public const string BILLING_NOT_SUPPORTED_TEXT = "Billing is not supported on this device.";
	public const string PURCHASED_CANCELLED_TEXT = "Purchase Cancelled";
	public const string IAP_VALIDATION_FAILED_TEXT = "The product receipt was invalid.";
	public const string GAME_CENTER_TOGGLE_TEXT = "Restart for this setting to take effect.";
	public const string STORE_IS_BUSY_TEXT = "The store is busy. Please try again.";
	public const string NO_GOOGLE_PLAY_GAMES_TEXT = "Unable to connect to Google Play Games.";
	public const string MESSAGE_SENT_TEXT = "Message Sent";

	private const string PERIOD_TEXT = ".";

	private const float DEFAULT_MESSAGE_DURATION = 3.0f;
	private const float IAP_CONNECTING_MESSAGE_DURATION = 5.0f;
	private const float TIME_BETWEEN_ELLIPSIS = 0.2f;

	public const float STORE_IS_BUSY_MESSAGE_DURATION = 5.0f;
	public const float BILLING_NOT_SUPPORTED_DURATION = 5.0f;

	private const int MAX_ELLIPSIS_MARKS = 5;
	
	private GameObject m_game_object = null;

	private static bool s_show_message_coroutine_active = false;
	private static float s_show_message_start_time = 0.0f;
	private static float s_message_duration = 0.0f;
	private static bool s_animate_ellipsis = false;
	private static bool s_paused = false;
	private static StatusMessage s_instance = null;

	protected NamedValueString m_text = null; 

	/// <summary>
	/// World position of the instance's object, or zero when no instance exists.
	/// </summary>
	public static Vector3 Position
	{
		get { return ( s_instance == null ) ? Vector3.zero : s_instance.m_game_object.transform.position; }
	}

	/// <summary>
	/// The object starts hidden and is activated only while a message shows.
	/// </summary>
	private void Awake()
	{
		s_instance = this;
		m_game_object = gameObject;
		m_game_object.SetActive( false );

		UIPanel panel = GetComponent<UIPanel>();
		if ( panel != null )
		{
			panel.enabled = true;
		}

		register_named_values();
	}

	public void register_named_values()
	{
		// Registers StatusText as empty; the coroutine writes its text into this value.
		m_text = NamedValueRegistry.Root.set_string( "StatusText", string.Empty );
	}

	[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
	private void validity_checks()
	{
		if ( m_game_object == null )
		{
		}
	}
	
	public static void show_connecting_message()
	{
		show_message( CONNECTING_TEXT, IAP_CONNECTING_MESSAGE_DURATION, true, false );
	}

	public static void show_message( string message, float message_duration = DEFAULT_MESSAGE_DURATION, bool ellipsis_animation = false, bool animate_ellipsis = false )
	{
		if ( s_instance == null )
		{
			return;
		}

		s_instance.show_message_internal( message, message_duration, animate_ellipsis );
	}

	private void show_message_internal( string message, float message_duration, bool animate_ellipsis )
	{
		// The object must be active before StartCoroutine, because Unity does not start coroutines
		// on an inactive GameObject.
		m_game_object.SetActive( true );
		StartCoroutine( show_message_coroutine( message, message_duration, animate_ellipsis ) );
	}

	private IEnumerator show_message_coroutine( string message, float message_duration, bool animate_ellipsis )
	{
		if ( string.IsNullOrEmpty( message ) || message_duration <= 0.0f )
		{
			yield break;
		}
		
		m_text.set_value( message );

		s_show_message_start_time = Time.time;
		s_message_duration = message_duration;
		s_animate_ellipsis = animate_ellipsis;
		
		// A loop is already running and picks up the values stored above, so the display time
		// restarts from now.
		if ( s_show_message_coroutine_active )
		{
			yield break;
		}
		
		float last_time = 0;
		int num_ellipsis = 0;
		s_show_message_coroutine_active = true;
		
		
		while ( s_paused )
		{
			yield return new WaitForEndOfFrame();
		}
		
		while ( Time.time - s_show_message_start_time < s_message_duration )
		{
			while ( s_paused )
			{
				yield return new WaitForEndOfFrame();
			}
			
			// Adds a period every 0.2 seconds, starting at once because last_time is 0; after six
			// periods the text returns to the plain message.
			if ( s_animate_ellipsis && last_time + TIME_BETWEEN_ELLIPSIS < Time.time )
			{
				if ( num_ellipsis > MAX_ELLIPSIS_MARKS )
				{
					m_text.set_value( message );
					num_ellipsis = 0;
				}
				else
				{
					m_text.set_value(  m_text.get_value() + PERIOD_TEXT );
					++num_ellipsis;
				}
				
				last_time = Time.time;
			}
			
			yield return new WaitForEndOfFrame();
		}


		m_text.set_value( string.Empty );
		s_show_message_coroutine_active = false;
		m_game_object.SetActive( false );
	}
	
	/// <summary>
	/// Unpausing resets the start time, so the message gets its full duration again after a pause.
	/// </summary>
	public static void pause( bool should_pause )
	{
		if ( !should_pause )
		{
			s_show_message_start_time = Time.time;
		}
		
		s_paused = should_pause;
	}
}
