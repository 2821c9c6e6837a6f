/*
 * Keeps a registry of leaderboard users keyed by id and type, records scores locally, stores them
 * in a JSON file under the persistent data path, and syncs with the server through LeaderAction.
 * load_server_settings reads the post and fetch intervals and subscribes to later changes;
 * load_leaderboards restores users and the active user; set_active_user picks or creates the user
 * that post_score writes to. run_update, called repeatedly, sends pending scores once the post
 * interval has passed and refreshes all known users once the fetch interval has passed. Server
 * replies remove acknowledged scores or overwrite board totals and set the dirty flag that
 * save_leaderboards checks before writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenleRia;
using RenleRia.ApiActions.Internal;
using RenleRia.File;
using RenleRia.Leaderboards.Internal;
using RenleRia.Errors;
using RenleRia.Utility;

namespace RenleRia.Leaderboards
{
	/// <summary>
	/// This provides access to the leaderboards features.
	/// </summary>
	public sealed class Leaderboards
	{
		#region Strings
		private const string LEADERBOARD_KEY = "leaderboard_key";
		private const string USERS_KEY = "users";
		private const string ACTIVE_USER_KEY = "active_user";

		private const string ACTION_GET = "getScore";
		private const string ACTION_POST = "putScore";

		private const string ACTION_KEY = "action";
		private const string TIMESTAMP_KEY = "timestamp";
		private const string USER_ID_KEY = "fb_id";
		private const string USER_TYPE_KEY = "user_type";

		private const string GAME_PATH = "/game";

		private const string SCORES_KEY = "scores";
		private const string SCORE_KEY = "score";
		private const string SCORE_DATA_KEY = "score_data";
		private const string SCORE_ROLLING_KEY = "rolling";
		private const string SCORE_LIFETIME_KEY = "lifetime";
		private const string SCORE_DAILY_KEY = "daily";
		private const string SUCCESS_KEY = "success";
		private const string BOARD_TYPE_KEY = "type";


		private const string DEFAULT_USER_TYPE = "fb";
		private const string SCORE_ID_KEY = "score_id";
		private const string SCORE_TYPE_KEY = "score_type";
		private const string POST_SCORE_INTERVAL = "Leader.PostScoreInterval";
		private const string UPDATE_BOARD_INTERVAL = "Leader.BoardUpdateInterval";

		/// <summary>
		/// Success flags the server may send as strings; only SUCCESS_FALSE is compared, when
		/// handling fetched scores and put acknowledgements.
		/// </summary>
		private const string SUCCESS_TRUE = "1";
		private const string SUCCESS_FALSE = "0";
		private const string SUCCESS_TRUE_BUT_REMOVE = "-1";
		/// <summary>
		/// Message name broadcast with the request's UserScore array after a fetch that was started
		/// without a callback.
		/// </summary>
		public const string SCORES_UPDATED = "Leader.ScoresUpdate";
		#endregion

		#region Enum
		private enum ScoreTypes : int
		{
			All = 0,
			Rolling = 1,
			Lifetime = 2,
			Daily = 3
		}
		#endregion

		#region Members
		private string _leaderboard_file = "renleria_leaderboards.json";
		private User _active_user = null;

		/// <summary>
		/// Users created here are keyed by id and type joined with a colon, e.g. id 42 and type fb
		/// give 42:fb; the active user is one of these entries.
		/// </summary>
		private Dictionary<string, User> _users_list = new Dictionary<string, User> ( );

		/// <summary>
		/// True while a put request is in flight, so run_update does not start a second one; both
		/// put listeners clear it.
		/// </summary>
		private bool _running_post = false;
		private int _posting_interval_sec = 60;
		/// <summary>
		/// Times are epoch seconds as doubles; the constructor starts both at the current time, so
		/// the first post and the first fetch each wait a full interval.
		/// </summary>
		private double _last_posted = 0;
		private int _getting_interval_sec = 90;
		private double _last_fetched = 0;
		/// <summary>
		/// Set when in-memory data changes or the file fails to load; save_leaderboards writes only
		/// while it is true and clears it after a successful save.
		/// </summary>
		private bool _dirty = false;
		#endregion

		public Leaderboards ( )
		{
			_last_posted = DateTimeUtils.get_epoch_utc_timestamp_double ( );
			_last_fetched = DateTimeUtils.get_epoch_utc_timestamp_double ( );
		}

		#region Singleton
		private static Leaderboards s_instance = null;
		private static object s_instance_lock = new object ( );
		/// <summary>
		/// Double-checked lock: the outer test skips locking once the instance exists, and the
		/// inner test stops two threads that both saw null from each creating an instance.
		/// </summary>
		public static RenleRia.Leaderboards.Leaderboards Instance
		{
			get
			{
				if ( s_instance == null )
				{
					lock ( s_instance_lock )
					{
						if ( s_instance == null )
						{
							s_instance = new Leaderboards ( );
						}
					}
				}
				return s_instance;
			}
		}

		#endregion

		#region Properties
		/// <summary>
		/// Gets the id of the active user.
		/// </summary>
		public string ActiveUserId
		{
			get
			{
				if ( _active_user != null )
				{
					return _active_user.UserId;
				}
				// Empty when no user is active; LeaderAction still sends this value as the user
				// id.
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the user type of the active user.
		/// </summary>
		public string ActiveUserType
		{
			get
			{
				if ( _active_user != null )
				{
					return _active_user.UserType;
				}
				return DEFAULT_USER_TYPE;
			}
		}

		/// <summary>
		/// Gets or sets the name of the file where leaderboards information will be stored. Only a name, no path information must be passed.
		/// </summary>
		public string LeaderboardFile
		{
			get
			{
				return _leaderboard_file;
			}
			set
			{
				// A null or empty name is ignored and the previous file name stays.
				if ( string.IsNullOrEmpty ( value ) )
				{
					return;
				}
				_leaderboard_file = value;
			}
		}
		#endregion

		/// <summary>
		/// Load the server settings.
		/// </summary>
		public void load_server_settings ( )
		{
			ServerSettings settings = Manager.Instance.ServerSettings;
			object obj_value = settings.get_setting ( POST_SCORE_INTERVAL );
			int timer = 0;
			// A setting that is missing or not an integer keeps the current interval, 60 seconds
			// for posting and 90 for fetching by default.
			if ( obj_value != null && int.TryParse ( obj_value.ToString ( ), out timer ) )
			{
				_posting_interval_sec = timer;
			}
			obj_value = settings.get_setting ( UPDATE_BOARD_INTERVAL );
			if ( obj_value != null && int.TryParse ( obj_value.ToString ( ), out timer ) )
			{
				_getting_interval_sec = timer;
			}
			// Later changes to either setting reach settings_changed, so the intervals follow the
			// server settings without reloading.
			KVOCentral.add_observer ( settings, POST_SCORE_INTERVAL, KVOCentral.NotificationTypes.DidChange, ( Action<string, object> )settings_changed );
			KVOCentral.add_observer ( settings, UPDATE_BOARD_INTERVAL, KVOCentral.NotificationTypes.DidChange, ( Action<string, object> )settings_changed );
		}

		#region Private Functions
		private void settings_changed ( string key, object value )
		{
			DebugManager.log ( LogLevel.LogVerbose, "Entered settings_changed with key:" + key + " and object:" + value );
			int num_value = 0;
			// A value that is not an integer is ignored; a null value skips the parse and assigns
			// 0 to the matching interval.
			if ( value != null && !int.TryParse ( value.ToString ( ), out num_value ) )
			{
				return;
			}
			if ( key == POST_SCORE_INTERVAL )
			{
				_posting_interval_sec = num_value;
			}
			if ( key == UPDATE_BOARD_INTERVAL )
			{
				_getting_interval_sec = num_value;
			}
		}

		private User find_user ( string user_id, string user_type )
		{
			// Linear scan comparing keys built in the same id:type form used when users are added;
			// returns null when no key matches.
			string key = user_id + ":" + user_type;
			User retval = null;
			foreach ( KeyValuePair<string, User> item in _users_list )
			{
				if ( item.Key.ToString ( ) == key )
				{
					retval = item.Value;
					break;
				}
			}
			return retval;
		}
		#endregion

		/// <summary>
		/// Creates a new user and sets the user as the active user.
		/// </summary>
		/// <param name='user_id'>
		/// User_id.
		/// </param>
		/// <param name='user_type'>
		/// User_type.
		/// </param>
		public void set_active_user ( string user_id, string user_type = DEFAULT_USER_TYPE )
		{
			// Reuses an existing user with the same id and type, so repeated calls keep one entry
			// and its boards; otherwise a new user is created and registered.
			_active_user = find_user ( user_id, user_type );
			// Not found create a new one.
			if ( _active_user == null )
			{
				string key = user_id + ":" + user_type;
				_active_user = new User ( );
				_active_user.UserId = user_id;
				_active_user.UserType = user_type;
				_users_list.Add ( key, _active_user );
			}
		}

		/// <summary>
		/// Clears the active user.
		/// </summary>
		public void clear_active_user ( )
		{
			_active_user = null;
		}

		#region Private functions
		/// <summary>
		/// Counted first so send_post_scores can size its array exactly; it uses the same
		/// HasScoreToPost test as the loop that fills that array.
		/// </summary>
		private int num_users_to_put ( )
		{
			int retval = 0;
			foreach ( KeyValuePair<string, User> kvp in _users_list )
			{
				if ( kvp.Value.HasScoreToPost )
				{
					retval++;
				}
			}
			return retval;
		}

		private int fill_user_list_for_post ( User[] users )
		{
			int retval = 0;
			int max = users.Length;
			foreach ( KeyValuePair<string, User> kvp in _users_list )
			{
				if ( kvp.Value.HasScoreToPost )
				{
					users [ retval ] = kvp.Value;
					retval++;
				}
				if ( max == retval )
				{
					return retval;
				}
			}
			return retval;
		}
		#endregion
		/// <summary>
		/// Runs the update for the leaderboards system.
		/// </summary>
		public void run_update ( )
		{
			double current_time = DateTimeUtils.get_epoch_utc_timestamp_double ( );
			// Do we have some scores to post?
			if ( _posting_interval_sec + _last_posted < current_time && !_running_post )
			{
				_last_posted = DateTimeUtils.get_epoch_utc_timestamp_double ( );
				send_post_scores ( );
			}

			// Do we need to update to get scores?
			if ( _getting_interval_sec + _last_fetched < current_time &&
				_users_list.Count != 0 )
			{
				_last_fetched = DateTimeUtils.get_epoch_utc_timestamp_double ( );
				UserScore [ ] users = new UserScore [ _users_list.Count ];
				int i = 0;
				foreach ( KeyValuePair<string, User> kvp in _users_list )
				{
					users [ i ].user_id = kvp.Value.UserId;
					users [ i ].user_type = kvp.Value.UserType;
					i++;
				}
				send_get_scores ( users, 0, null );
			}
		}

		/// <summary>
		/// Store a score for the active user's leaderboards. This used to increment of leaderboards.
		/// </summary>
		/// <returns><c>true</c>, if score was posted, <c>false</c> otherwise.</returns>
		/// <param name='score'>
		/// </param>
		/// <param name='board_type'>
		/// </param>
		public bool post_score ( int score, int board_type )
		{
			// Returns false and records nothing when no user is active or board_type is 0.
			if ( _active_user == null )
			{
				DebugManager.log ( LogLevel.LogError, "post_score called with no active user" );
				return false;
			}

			if ( board_type == 0 )
			{
				DebugManager.log ( LogLevel.LogError, "post_score called with 0 for board_type" );
				return false;
			}
			Board board = _active_user.get_board ( board_type );
			board.add_score ( score );
			// Scores only accumulate locally here; run_update sends them later, and the dirty flag
			// makes the next save write them.
			_dirty = true;

			return true;
		}

		/// <summary>
		/// Retrieves the score(s) for the specific user(s).
		/// </summary>
		/// <param name='callback'>
		/// Callback.
		/// </param>
		/// <param name='board_type'>
		/// Board_type.
		/// </param>
		/// <param name='users'>
		/// Users.
		/// </param>
		public void get_score ( Action<UserScore [ ], GCErrorCodes> callback, int board_type, UserScore [ ] users, bool skip_cache = false )
		{
			// A null or empty request is answered at once with NullOrEmptyParameter, passing back
			// the same array.
			if ( users == null || users.Length == 0 )
			{
				callback ( users, GCErrorCodes.NullOrEmptyParameter );
				return;
			}

			// With the cache on, each requested user already known gets its local aggregate, and
			// an unknown user gets -1 and forces a server call for the whole array; e.g. three
			// users with one unknown sends all three. skip_cache goes straight to the server.
			bool call_server = false;
			if ( !skip_cache )
			{
				// First try to see if we have anything
				// locally that we can use without hitting
				// the server.
				for ( int i = 0; i < users.Length; i++ )
				{
					User user = find_user ( users [ i ].user_id, users [ i ].user_type );
					if ( user != null )
					{
						Board board = user.get_board ( board_type );
						users [ i ].score = board.ScoreAggregate;
					}
					else
					{
						users [ i ].score = -1;
						call_server = true;
					}
				}
				if ( call_server == false )
				{
					callback ( users, GCErrorCodes.NoErr );
					return;
				}
			}
			// Failed locally collect remotely
			send_get_scores ( users, board_type, callback );
			return;
		}

		#region Load and Save
		/// <summary>
		/// Loads the leaderboards file to memory.
		/// </summary>
		public void load_leaderboards ( )
		{
			DebugManager.log ( LogLevel.LogVerbose, "Entered load_leaderboards" );
			GCJsonFile local = new GCJsonFile ( );
			// A failed load marks the data dirty, so the next save writes the file even if nothing
			// else changes.
			if ( !local.load_file ( UnityEngine.Application.persistentDataPath + Manager.system_dir_seperator ( ) + _leaderboard_file, true, Manager.Instance.EKey ) )
			{
				_dirty = true;
				return;
			}

			DebugManager.log ( LogLevel.LogVerbose, "Loaded file restoring data" );
			Hashtable m_leader_data = local.get_setting ( LEADERBOARD_KEY, null ) as Hashtable;
			if ( m_leader_data == null )
			{
				return;
			}


			// Restore the User Objects.
			if ( m_leader_data.ContainsKey ( USERS_KEY ) )
			{
				Hashtable users = m_leader_data [ USERS_KEY ] as Hashtable;
				if ( users != null )
				{
					// Each entry's key and table are handed to load_user, and the rebuilt user is
					// registered under its UserHashKey; Dictionary.Add throws on a key already
					// present, so this expects an empty registry.
					foreach ( DictionaryEntry de in users )
					{
						User user = new User ( );
						user.load_user ( de.Key.ToString ( ), de.Value as Hashtable );
						_users_list.Add ( user.UserHashKey, user );
					}
				}
			}
			// Set the active user.
			if ( m_leader_data.ContainsKey ( ACTIVE_USER_KEY ) )
			{
				// The active user is stored as id:type and restored only when that key is in the
				// user list.
				string active_user_key = m_leader_data [ ACTIVE_USER_KEY ] as string;
				if ( active_user_key == null )
				{
					return;
				}
				if ( _users_list.ContainsKey ( active_user_key ) )
				{
					_active_user = _users_list [ active_user_key ];
				}
			}
		}

		/// <summary>
		/// Saves the leaderboards file to local.
		/// </summary>
		public bool save_leaderboards ( )
		{
			DebugManager.log ( LogLevel.LogVerbose, "Entered save_leaderboards" );
			// Nothing changed since the last save, so the write is skipped and success is
			// reported.
			if ( !_dirty )
			{
				return true;
			}
			Hashtable lb_data = new Hashtable ( );
			if ( _active_user != null )
			{
				// Saved in the id:type form so load_leaderboards can find it among the restored
				// users.
				lb_data.Add ( ACTIVE_USER_KEY, _active_user.UserId + ":" + _active_user.UserType );
			}
			Hashtable users_dict = new Hashtable ( );
			foreach ( KeyValuePair<string, User> kvp in _users_list )
			{
				kvp.Value.save_user ( users_dict );
			}
			// The users entry is left out when no user wrote anything, and a later load then
			// restores no users.
			if ( users_dict.Count != 0 )
			{
				lb_data.Add ( USERS_KEY, users_dict );
			}

			GCJsonFile local = new GCJsonFile ( );
			local.set_setting ( LEADERBOARD_KEY, lb_data );
			if ( !local.save_file_as ( UnityEngine.Application.persistentDataPath + Manager.system_dir_seperator ( ) + _leaderboard_file, true, Manager.Instance.EKey, true ) )
			{
				DebugManager.log ( LogLevel.LogError, "Unable to save the leaderboards." );
				return false;
			}
			// Cleared only after a successful write, so a failed save is tried again on the next
			// call.
			_dirty = false;

			return true;
		}
		#endregion

		#region Private functions
		/// <summary>
		/// Sends a get for the given users and board. On success it merges well-formed server
		/// entries into the local boards, creating users it does not yet know, then either
		/// broadcasts SCORES_UPDATED when there is no callback or copies board totals back into the
		/// caller's array and invokes the callback.
		/// </summary>
		private void send_get_scores ( UserScore [ ] users, int in_board_type, Action<UserScore [ ], GCErrorCodes> callback )
		{
			DebugManager.log ( LogLevel.LogVerbose, "Entered send_get_scores" );
			LeaderAction action = new LeaderAction ( );
			action.Action = LeaderAction.ScoreAction.GetScore;
			action.UsersScore = users;
			action.BoardType = in_board_type;
			action.add_success_listener ( delegate ( GCBaseAction obj, object data ) {
				DebugManager.log ( LogLevel.LogVerbose, "Entered send_get_scores_callback" );
				// Reset on the reply as well, so the next periodic fetch waits a full interval
				// from the response.
				_last_fetched = DateTimeUtils.get_epoch_utc_timestamp_double ( );
				Hashtable response_dict = data as Hashtable;
				if ( response_dict == null )
				{
					DebugManager.log ( LogLevel.LogError, "score not a hashtable for getScore" );
					if ( callback != null )
					{
						callback ( users, GCErrorCodes.ObjectNotHashtable );
					}
					return;
				}
				if ( !response_dict.ContainsKey ( SCORES_KEY ) )
				{
					DebugManager.log ( LogLevel.LogError, "scores key missing for getScore" );
					if ( callback != null )
					{
						callback ( users, GCErrorCodes.MalformedJSON );
					}
					return;
				}
				if ( !response_dict.ContainsKey ( BOARD_TYPE_KEY ) )
				{
					DebugManager.log ( LogLevel.LogError, "board_type key missing for getScore" );
					if ( callback != null )
					{
						callback ( users, GCErrorCodes.MalformedJSON );
					}
					return;
				}
				int board_type = 0;
				try
				{
					// The board type returned by the server, not the one requested, decides which
					// board is copied back to the caller.
					board_type = int.Parse ( response_dict [ BOARD_TYPE_KEY ].ToString ( ) );
				}
				catch ( Exception )
				{
					DebugManager.log ( LogLevel.LogDebug, "Parsing board_type failed" );
					return;
				}
				ArrayList scores_data = response_dict [ SCORES_KEY ] as ArrayList;
				if ( scores_data == null )
				{
					DebugManager.log ( LogLevel.LogError, "scores was not a ArrayList" );
					if ( callback != null )
					{
						callback ( users, GCErrorCodes.MalformedJSON );
					}
					return;
				}
				// Scores data is an array of hashtables, each one
				// contains the users id, type and a score_data array.
				for ( int i = 0; i < scores_data.Count; i++ )
				{
					Hashtable user_score = scores_data [ i ] as Hashtable;
					if ( user_score == null )
					{
						DebugManager.log ( LogLevel.LogDebug, "user score was not a hashtable" );
						continue;
					}
					if ( !user_score.ContainsKey ( USER_ID_KEY ) ||
						!user_score.ContainsKey ( USER_TYPE_KEY ) ||
						!user_score.ContainsKey ( SCORE_DATA_KEY ) )
					{
						DebugManager.log ( LogLevel.LogDebug, "Missing a key from the score data." );
						continue;
					}
					ArrayList score_data = user_score [ SCORE_DATA_KEY ] as ArrayList;
					if ( score_data == null )
					{
						DebugManager.log ( LogLevel.LogDebug, "score_data was not a hashtable" );
						continue;
					}
					string user_id = user_score [ USER_ID_KEY ] as string;
					string user_type = user_score [ USER_TYPE_KEY ] as string;
					if ( !user_score.ContainsKey ( SUCCESS_KEY ) )
					{
						DebugManager.log ( LogLevel.LogDebug, "Missing success key for user:" + user_id + " type:" + user_type );
						continue;
					}
					DebugManager.log ( LogLevel.LogVerbose, "User id:" + user_id + " has success of:" + user_score [ SUCCESS_KEY ].ToString ( ) );
					string success = user_score [ SUCCESS_KEY ].ToString ( ).ToLower ( );
					// The flag is compared as lowercase text, so false in any case or 0 skips the
					// user; any other value, including 1 and -1, is merged.
					if ( success == "false" || success == SUCCESS_FALSE )
					{
						DebugManager.log ( LogLevel.LogDebug, "Success is false for user:" + user_id + " type:" + user_type );
						continue;
					}
					User user = find_user ( user_id, user_type );
					if ( user == null )
					{
						user = new User ( );
						user.UserId = user_id;
						user.UserType = user_type;
						_users_list.Add ( user_id + ":" + user_type, user );
					}

					for ( int j = 0; j < score_data.Count; j++ )
					{
						Hashtable individual_score = score_data [ j ] as Hashtable;
						if ( !individual_score.ContainsKey ( SCORE_TYPE_KEY ) )
						{
							DebugManager.log ( LogLevel.LogDebug, "Missing score_type key for user:" + user_id + " type:" + user_type );
							continue;
						}

						int score_type = 0;
						// Only string values of score_type can parse; any other value becomes null
						// here and the entry is skipped.
						if ( !int.TryParse ( individual_score [ SCORE_TYPE_KEY ] as string, out score_type ) )
						{
							DebugManager.log ( LogLevel.LogDebug, "Unable to parse score_type:" + individual_score [ SCORE_TYPE_KEY ] + " to int for user:" + user_id + " type:" + user_type );
							continue;
						}
						try
						{
							Board board = user.get_board ( score_type );
							// Rolling, lifetime and daily are each optional and each overwrites
							// only its own part of the board; a number that fails to parse lands
							// in the catch below and ends work on this entry.
							if ( individual_score.ContainsKey ( SCORE_ROLLING_KEY ) )
							{
								DebugManager.log ( LogLevel.LogDebug, "Parsing rolling" );
								board.set_aggregate_score ( int.Parse ( individual_score [ SCORE_ROLLING_KEY ].ToString ( ) ), true );
							}

							if ( individual_score.ContainsKey ( SCORE_LIFETIME_KEY ) )
							{
								DebugManager.log ( LogLevel.LogDebug, "Parsing lifetime" );
								board.set_lifetime_score ( long.Parse ( individual_score [ SCORE_LIFETIME_KEY ].ToString ( ) ), true );
							}
							if ( individual_score.ContainsKey ( SCORE_DAILY_KEY ) )
							{
								DebugManager.log ( LogLevel.LogDebug, "Parsing daily" );
								// Daily scores replace the board's existing list; an empty
								// entry is counted as 0.
								List<int> daily_list = board.DailyScores;
								ArrayList daily_scores = individual_score [ SCORE_DAILY_KEY ] as ArrayList;
								if ( daily_scores == null )
								{
									DebugManager.log ( LogLevel.LogDebug, "daily_scores was null" );
									continue;
								}
								daily_list.Clear ( );
								for ( int k = 0; k < daily_scores.Count; k++ )
								{
									string s_score = daily_scores [ k ] as string;
									if ( string.IsNullOrEmpty ( s_score ) )
									{
										daily_list.Add ( 0 );
										continue;
									}
									DebugManager.log ( LogLevel.LogDebug, "score:" + s_score.ToString ( ) );
									int int_value = int.Parse ( s_score );
									daily_list.Add ( int_value );
								}
							}
						}
						catch ( Exception ex )
						{
							DebugManager.log ( LogLevel.LogDebug, ex.ToString ( ) );
							DebugManager.log ( LogLevel.LogDebug, "Number parsing failed for send_get_scores " );
							continue;
						}
					}
				}
				// Fetches without a callback, as started by run_update, end here and broadcast the
				// request array, which this path leaves unchanged.
				if ( callback == null )
				{
					_dirty = true;
					// Broadcast that the scores have updated.
					KVOCentral.broadcast_message ( this, SCORES_UPDATED, users );
					return;
				}
				// update the users array for the next
				// callback to fetch.
				for ( int i = 0; i < users.Length; i++ )
				{
					User user = find_user ( users [ i ].user_id, users [ i ].user_type );
					if ( user == null )
					{
						DebugManager.log ( LogLevel.LogDebug, "user is null setting UserScore to -1" );
						users [ i ].score = -1;
						users [ i ].lifetime_score = -1;
						users [ i ].daily_scores = null;
						continue;
					}
					Board board = user.get_board ( board_type );
					users [ i ].score = board.ScoreAggregate;
					users [ i ].lifetime_score = board.LifetimeScore;
					List<int> daily_scores_list = board.DailyScores;
					users [ i ].daily_scores = new int [ daily_scores_list.Count ];
					for ( int j = 0; j < daily_scores_list.Count; j++ )
					{
						users [ i ].daily_scores [ j ] = daily_scores_list [ j ];
					}
				}
				_dirty = true;
				callback ( users, GCErrorCodes.NoErr );
			} );
			action.add_failure_listener ( delegate ( GCBaseAction obj, object data ) {
				// The failure data is passed to the callback when it is an error code, otherwise
				// ObjectNotErrorCode is passed; with no callback a failure only logs.
				if ( !( data is GCErrorCodes ) )
				{
					DebugManager.log ( LogLevel.LogDebug, "data object not a GCErrorCode" );
					if ( callback != null )
					{
						callback ( users, GCErrorCodes.ObjectNotErrorCode );
					}
					return;
				}
				if ( callback != null )
				{
					callback ( users, ( GCErrorCodes )data );
				}
			} );
			action.run_action ( );
		}

		private void send_post_scores ( )
		{
			// Collects every user with pending scores and sends them in one put; each score the
			// server acknowledges by id is removed from its board so it is not sent again.
			LeaderAction action = new LeaderAction ( );
			action.Action = LeaderAction.ScoreAction.PutScore;
			int num_users = num_users_to_put ( );
			if ( num_users == 0 )
			{
				return;
			}
			DebugManager.log ( LogLevel.LogVerbose, "send_post_scores, we have scores to post" );
			User [ ] users = new User [ num_users ];
			int index = 0;
			// Get all users with scores that need to be posted.
			foreach ( KeyValuePair<string, User> kvp in _users_list )
			{
				if ( !kvp.Value.HasScoreToPost )
				{
					continue;
				}
				users [ index ] = kvp.Value;
				index++;
			}
			action.Users = users;

			_last_posted = DateTimeUtils.get_epoch_utc_timestamp_double ( );
			// Set before the request runs so run_update cannot start another post until a listener
			// clears the flag.
			_running_post = true;
			action.add_success_listener ( delegate ( GCBaseAction obj, object data ) {
				_last_posted = DateTimeUtils.get_epoch_utc_timestamp_double ( );
				Hashtable response_dict = data as Hashtable;
				if ( response_dict == null )
				{
					DebugManager.log ( LogLevel.LogError, "score not a hashtable for putScore" );
					_running_post = false;
					return;
				}
				if ( !response_dict.ContainsKey ( SCORES_KEY ) )
				{
					DebugManager.log ( LogLevel.LogError, "scores key missing for putScore" );
					_running_post = false;
					return;
				}
				ArrayList score_data = response_dict [ SCORES_KEY ] as ArrayList;
				if ( score_data == null )
				{
					DebugManager.log ( LogLevel.LogError, "scores was not a hashtable for putScore" );
					_running_post = false;
					return;
				}

				for ( int i = 0; i < score_data.Count; i++ )
				{
					Hashtable user = score_data [ i ] as Hashtable;
					if ( user == null )
					{
						DebugManager.log ( LogLevel.LogDebug, "user score not a hashtable for putScore" );
						continue;
					}
					if ( !user.ContainsKey ( USER_ID_KEY ) ||
						!user.ContainsKey ( USER_TYPE_KEY ) ||
						!user.ContainsKey ( SCORE_ID_KEY ) ||
						!user.ContainsKey ( BOARD_TYPE_KEY ) ||
						!user.ContainsKey ( SUCCESS_KEY ) )
					{
						DebugManager.log ( LogLevel.LogDebug, "missing a key in scores array for putScore" );
						continue;
					}
					// Only a string equal to the false flag skips the entry; any other value goes
					// on to removal.
					if ( ( user [ SUCCESS_KEY ] as string ) == SUCCESS_FALSE )
					{
						continue;
					}
					// We're assuming a score was successfully posted.
					string user_id = user [ USER_ID_KEY ] as string;
					string user_type = user [ USER_TYPE_KEY ] as string;
					int score_id = 0;
					int board_type = 0;
					try
					{
						// Get the score id from the ack
						score_id = int.Parse ( user [ SCORE_ID_KEY ].ToString ( ) );
						// Get the board type from the ack.
						board_type = int.Parse ( user [ BOARD_TYPE_KEY ].ToString ( ) );
					}
					catch ( Exception )
					{
						DebugManager.log ( LogLevel.LogDebug, "number parseing failed for send_post_scores" );
						continue;
					}
					User ack_user = find_user ( user_id, user_type );
					if ( ack_user == null )
					{
						DebugManager.log ( LogLevel.LogDebug, "No user with id of:" + user_id + " and type:" + user_type );
						continue;
					}
					// Only acknowledged ids are removed, so scores the server did not acknowledge
					// stay pending and go out with a later post.
					Board board = ack_user.get_board ( board_type );
					board.remove_score ( score_id );
				}
				_running_post = false;
				_dirty = true;
				return;
			} );
			// Nothing is removed on failure, so all pending scores are sent again once the next
			// interval passes.
			action.add_failure_listener ( delegate ( GCBaseAction obj, object data ) {
				// Failed for some reason.  We'll leave the user info in place
				// so that we can try to send it again. No callback for this it's
				// a timed event.
				_running_post = false;
				return;
			} );
			action.run_action ( );
		}
		#endregion
	}
}
