/*
 * Builds and sends one leaderboard request. The owner sets Action, plus Users for a put or
 * UsersScore for a get. The base request machinery then calls prep_action, which checks those
 * inputs, appends the route to the server URL once, and writes a table into the request body. That
 * table holds the action name, a UTC epoch timestamp, the active user's id and type read from the
 * Leaderboards singleton, and a scores list built by one of the two helpers. On a reply,
 * sub_callback_success unwraps the score entry so success listeners receive only the inner table;
 * any other reply shape goes to the failure path.
 */
using System;
using System.Collections;
using RenleRia;
using RenleRia.ApiActions;
using RenleRia.ApiActions.Internal;
using RenleRia.Errors;
using RenleRia.Net;

namespace RenleRia.Leaderboards.Internal
{
	internal class LeaderAction : GCBaseApiRequestAction
	{
		/// <summary>
		/// Codes passed to the missing-argument listeners by prep_action; each one stops the
		/// request before a body is built.
		/// </summary>
		public const int MISSING_ACTION = 1;
		public const int MISSING_USER = 2;
		public const int MISSING_SCORES = 3;

		#region Action Type
		public enum ScoreAction
		{
			None,
			PutScore,
			GetScore
		}
		#endregion

		#region Keys
		protected const string USER_ID_KEY = "fb_id";
		protected const string USER_TYPE_KEY = "user_type";
		protected const string ACTION_KEY = "action";
		protected const string SCORES_KEY = "scores";
		#endregion
		
		#region Strings
		protected const string ROUTE_PATH = "/game";
		protected const string ACTION_PUT_SCORE = "putScore";
		protected const string ACTION_GET_SCORE = "getScore";
		protected const string ACTION_NONE = "none";

		protected const string SCORE_KEY = "score";
		protected const string SUCCESS_KEY = "success";
		protected const string BOARD_TYPE_KEY = "type";
		protected const string TIMESTAMP_KEY = "timestamp";
		#endregion

		#region Members
		protected User[] m_users;
		protected UserScore[] m_scores;
		/// <summary>
		/// With None, prep_action reports MISSING_ACTION and builds nothing, so Action must be set
		/// before the action runs.
		/// </summary>
		protected ScoreAction m_action = ScoreAction.None;
		protected int m_board_type = 0;
		private bool m_route_appended = false;
		#endregion

		public LeaderAction ( ) : base ( ) { }
		
		#region Properties

		public User[] Users
		{ get { return m_users; } set { m_users = value; } }
		public UserScore[] UsersScore
		{ get { return m_scores; } set { m_scores = value; } }
		public ScoreAction Action
		{ get { return m_action; } set { m_action = value; } }
		public int BoardType
		{ get { return m_board_type; } set { m_board_type = value; } }
		#endregion

		/// <summary>
		/// Maps the enum to the action name sent to the server; any other value, including None,
		/// yields the none string, which also appears in the start log.
		/// </summary>
		protected string get_action_string ( )
		{
			switch ( m_action )
			{
				case ScoreAction.GetScore:
					return ACTION_GET_SCORE;
				case ScoreAction.PutScore:
					return ACTION_PUT_SCORE;
				default:
					return ACTION_NONE;
			}
		}
		
		#region Overridden Methods


		protected override void prep_action ( )
		{
			DebugManager.log ( LogLevel.LogVerbose, "Started " + get_action_string ( ) + " for LeaderAction" );
			if ( m_action == ScoreAction.None )
			{
				notify_missing_argument_listeners ( MISSING_ACTION );
				return;
			}
			// Put needs Users and get needs UsersScore; each check applies only to its own action,
			// so a put with no UsersScore still passes.
			if ( m_users == null && m_action == ScoreAction.PutScore )
			{
				notify_missing_argument_listeners ( MISSING_USER );
				return;
			}
			if ( m_action == ScoreAction.GetScore && m_scores == null )
			{
				notify_missing_argument_listeners ( MISSING_SCORES );
				return;
			}

			// The route is appended only once per action, even when it reruns.
			if ( !m_route_appended )
			{
				m_server_url += ROUTE_PATH;
				m_route_appended = true;
			}

			Hashtable score_data = new Hashtable ( );
			score_data.Add ( ACTION_KEY, get_action_string ( ) );
			score_data.Add ( TIMESTAMP_KEY, RenleRia.Utility.DateTimeUtils.get_epoch_utc_timestamp () );

			score_data.Add ( USER_ID_KEY, Leaderboards.Instance.ActiveUserId );
			score_data.Add ( USER_TYPE_KEY, Leaderboards.Instance.ActiveUserType );

			// Only a get also carries the board type at the top level, besides the per-user copies
			// made by build_user_get_scores.
			switch ( m_action )
			{
				case ScoreAction.PutScore:
					score_data.Add ( SCORES_KEY, build_user_put_scores ( ) );
					break;
				case ScoreAction.GetScore:
					score_data.Add ( SCORES_KEY, build_user_get_scores ( ) );
					score_data.Add ( BOARD_TYPE_KEY, m_board_type );
					break;
			}

			// The request table goes under the score key, the same key sub_callback_success
			// unwraps from the reply; assigning by index replaces any table left by an earlier
			// run.
			m_body [ SCORE_KEY ] = score_data;
		}



		protected override void sub_callback_failure ( object error, GCHttpCall response )
		{
			base.sub_callback_failure ( error, response );
		}


		protected override void sub_callback_success ( object data, GCHttpCall response )
		{
			DebugManager.log ( LogLevel.LogVerbose, "Entered LeaderAction sub_call_back_success" );
			// Each shape check below logs an error and calls the base failure path with a null
			// error instead of passing the data on.
			Hashtable response_dict = data as Hashtable;
			if ( response_dict == null )
			{
				DebugManager.log ( LogLevel.LogError, "Data object is not a hashtable" );
				base.sub_callback_failure ( null, response );
				return;
			}
			if ( !response_dict.ContainsKey ( SCORE_KEY ) )
			{
				DebugManager.log ( LogLevel.LogError, "Score key missing." );
				base.sub_callback_failure ( null, response );
				return;
			}
			response_dict = response_dict [ SCORE_KEY ] as Hashtable;
			if ( response_dict == null )
			{
				DebugManager.log ( LogLevel.LogError, "Score was not a hashtable." );
				base.sub_callback_failure ( null, response );
				return;
			}

			base.sub_callback_success ( response_dict, response );
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Returns an empty list when there are no users; otherwise null entries are skipped and
		/// each user appends its own score entries to the shared list, so the list length can
		/// differ from the user count.
		/// </summary>
		protected ArrayList build_user_put_scores ( )
		{
			ArrayList retval = new ArrayList ( );
			if ( m_users == null ||
				m_users.Length == 0 )
			{
				return retval;
			}

			// go through the users and collect
			// their scores.
			for ( int i = 0; i < m_users.Length; i++ )
			{
				if ( m_users [ i ] == null )
				{
					continue;
				}
				m_users [ i ].build_server_scores ( retval );
			}
			return retval;
		}

		/// <summary>
		/// Builds one table per requested user with id, type and this action's board type; m_scores
		/// is read without a null check, which prep_action's MISSING_SCORES test covers.
		/// </summary>
		protected ArrayList build_user_get_scores ( )
		{
			ArrayList retval = new ArrayList ( );
			for ( int i = 0; i < m_scores.Length; i++ )
			{
				Hashtable t = new Hashtable ( );
				t.Add ( USER_ID_KEY, m_scores [ i ].user_id );
				t.Add ( USER_TYPE_KEY, m_scores [ i ].user_type );
				t.Add ( BOARD_TYPE_KEY, m_board_type );
				retval.Add ( t );
			}
			return retval;
		}
		#endregion

	}
}
