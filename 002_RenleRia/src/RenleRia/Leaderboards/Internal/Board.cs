/*
 * Holds one board type's pending scores until they are posted, plus running aggregate and lifetime
 * totals. add_score gives each score an increasing id and a timestamp and adds it to the
 * aggregate. send_score_list copies pending scores into an outgoing list without removing them;
 * remove_score then drops each one by id, resetting the id counter once none remain. save_board
 * and load_board convert the board to and from a Hashtable with matching keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenleRia.Leaderboards.Internal
{
	/**
	 * Class that contains all the scores for a single type of board.
	 **/
	public class Board
	{
		#region Constants

		private const string SCORE_KEY = "score";
		private const string SCORE_ID_KEY = "score_id";
		private const string USER_ID_KEY = "fb_id";
		private const string USER_TYPE_KEY = "user_type";
		private const string BOARD_TYPE_KEY = "type";
		/// <summary>
		/// Returned by add_score for a negative input, which is never stored.
		/// </summary>
		private const int INVALID_SCORE = -1;
		private const string LIFETIME_SCORE_KEY = "lifetime";
		private const string AGGREGATE_SCORE_KEY = "aggregate";
		private const string NEXT_SCORE_ID_KEY = "next_score_id";
		private const string SCORES_KEY = "scores";
		private const string SCORE_TIMESTAMP_KEY = "score_ts";

		#endregion

		#region Structs

		private struct score_object
		{
			public int score;
			public int score_id;
			public double score_ts;
		}

		#endregion

		#region Internal members

		private long m_lifetime_score;
		private int m_aggregate_score;
		/// <summary>
		/// Next id to hand out; ids are unique among pending scores and restart at 0 once the last
		/// pending score is removed.
		/// </summary>
		private int m_next_score_id = 0;
		//list of scores. scores come from outside, or are created here.
		private Dictionary<int, score_object> m_scores = new Dictionary<int, score_object>();
		private object m_scores_lock = new object();// keep accessing safe. with locks

		private int m_board_type = 1;

		private List<int> m_daily_scores = new List<int>();

		private double m_last_score_update = 0f;

		#endregion

		#region Constructor

		public Board (int board_type)
		{
			m_board_type = board_type;
		}

		#endregion

		#region Internal properties

		public long LifetimeScore
		{
			get{return m_lifetime_score;}
		}

		public int ScoreAggregate
		{
			get{return m_aggregate_score;}
		}

		public int BoardType
		{
			get{return m_board_type;}
		}

		public double LastUpdate
		{
			get{return m_last_score_update;}
			set{m_last_score_update = value;}
		}

		public List<int> DailyScores
		{
			get{return m_daily_scores;}
		}

		/// <summary>
		/// True while any score is still waiting to be posted and removed.
		/// </summary>
		public bool HasScoreToPost{
			get{return m_scores.Count != 0;}
		}

		#endregion

		#region Internal methods

		/**
		 * Add a score to the board with a timestamp and score ID
		 * returns the score ID for the added score
		 **/
		public int add_score (int in_score)
		{
			if(in_score < 0)
			{
				return INVALID_SCORE;
			}
			
			double score_time = RenleRia.Utility.DateTimeUtils.get_epoch_utc_timestamp_double();

			score_object score_obj = new score_object();
			score_obj.score = in_score;
			// Post-increment: the first score after a reset gets id 0, the next gets 1, and so on.
			score_obj.score_id = m_next_score_id++;
			score_obj.score_ts = score_time;
			
			lock(m_scores_lock)
			{
				m_scores.Add(score_obj.score_id, score_obj);
			}


			// The aggregate grows with every stored score: adding 100 then 50 to an aggregate of 0
			// gives 150. The lifetime total is untouched here.
			m_aggregate_score += in_score;
			return score_obj.score_id;
		}

		/**
		 * Removes the score from the list
		 **/
		public void remove_score(int score_id)
		{
			lock(m_scores_lock)
			{
				m_scores.Remove(score_id);

				if(m_scores.Count == 0)
				{
					// Resetting only when empty keeps new ids from colliding with ids still
					// pending.
					m_next_score_id = 0;
				}
			}
		}

		/**
		 * Saves all the board values in the board into a single object
		 **/
		public Hashtable save_board()
		{
			Hashtable board = new Hashtable();
			Hashtable scores = new Hashtable();

			int x = 0;

			lock(m_scores_lock)
			{
				foreach(KeyValuePair<int, score_object> kvp_score in m_scores)
				{
					
					Hashtable s = new Hashtable();
					
					s.Add(SCORE_KEY, kvp_score.Value.score);
					s.Add(SCORE_ID_KEY, kvp_score.Value.score_id);
					s.Add(SCORE_TIMESTAMP_KEY, kvp_score.Value.score_ts);
					
					// Scores are stored under sequential keys 0, 1, 2 rather than by score id. The
					// id travels inside each entry, so load_board can rebuild the dictionary by
					// id.
					scores.Add(x++, s);
				}
			}
			
			board.Add(BOARD_TYPE_KEY, m_board_type);
			board.Add(AGGREGATE_SCORE_KEY, m_aggregate_score);
			board.Add(LIFETIME_SCORE_KEY, m_lifetime_score);
			board.Add(NEXT_SCORE_ID_KEY, m_next_score_id);
			board.Add(SCORES_KEY, scores);

			return board;
		}

		public bool load_board(Hashtable board)
		{
			// All four header values must be present or nothing loads. Values are parsed from
			// their string form, so numbers stored as any numeric type or as strings are accepted.
			if(board == null || !board.ContainsKey(BOARD_TYPE_KEY) || !board.ContainsKey(AGGREGATE_SCORE_KEY)|| !board.ContainsKey(LIFETIME_SCORE_KEY) || !board.ContainsKey(NEXT_SCORE_ID_KEY))
			{
				return false;
			}
			
			try
			{
				// If a later parse throws, fields assigned before it keep their new values and
				// false is returned.
				m_lifetime_score = long.Parse(board[LIFETIME_SCORE_KEY].ToString());
				m_board_type = int.Parse(board[BOARD_TYPE_KEY].ToString());
				m_aggregate_score = int.Parse(board[AGGREGATE_SCORE_KEY].ToString());
				m_next_score_id = int.Parse(board[NEXT_SCORE_ID_KEY].ToString());
			}
			catch(Exception)
			{
				DebugManager.log(LogLevel.LogDebug, "Number parsing failed");
				return false;
			}
			
			if(board.ContainsKey(SCORES_KEY))
			{
				Hashtable scores = board[SCORES_KEY] as Hashtable;
				
				// Entries that are not tables, lack a field or fail to parse are skipped one at a
				// time instead of failing the whole load.
				foreach(DictionaryEntry de in scores)
				{
					Hashtable sh = de.Value as Hashtable;
					if(sh == null)
					{
						continue;
					}
					
					if(!sh.ContainsKey(SCORE_KEY) || !sh.ContainsKey(SCORE_ID_KEY) || !sh.ContainsKey(SCORE_TIMESTAMP_KEY))
					{
						continue;
					}
					
					score_object so = new score_object();
					
					try
					{
						so.score = int.Parse(sh[SCORE_KEY].ToString());
						so.score_id = int.Parse(sh[SCORE_ID_KEY].ToString());
						so.score_ts = double.Parse(sh[SCORE_TIMESTAMP_KEY].ToString());
					}
					catch(Exception)
					{
						DebugManager.log(LogLevel.LogDebug, "score Parsing failed.");
						continue;
					}
					
					m_scores.Add(so.score_id, so);
				}
			}
			
			return true;
		}

		/**
		 * Form the current scores into score objects to send out.
		 * pass in the array list for the leaderboard, and the user_id so the leaderboard can fill in the requisites.
		 * NOTE: this keeps the scores present. So that if they are sent and there is no response, or if it fails, we can resend it on the next submission.
		 **/
		public void send_score_list(string user_id, string user_type, ArrayList scores)
		{
			lock(m_scores_lock)
			{
				foreach(KeyValuePair<int, score_object> kvp in m_scores)
				{
					
					// Each entry carries the user id, user type and board type as well as the
					// score fields, so entries from several boards can share one list.
					Hashtable s = new Hashtable();

					s.Add(USER_ID_KEY, user_id);
					s.Add(USER_TYPE_KEY, user_type);
					s.Add (BOARD_TYPE_KEY, m_board_type);
					s.Add(SCORE_KEY, kvp.Value.score);
					s.Add(SCORE_ID_KEY, kvp.Value.score_id);
					s.Add(SCORE_TIMESTAMP_KEY, kvp.Value.score_ts);

					scores.Add(s);
				}
			}	//locked
		}

		/**
		 * Set the score to the current value
		 * Warning! This will change your aggregate score.
		 **/
		public bool set_aggregate_score(int in_score, bool add_scores = true)
		{
			if(in_score < 0)
			{
				return false;
			}
			
			// With add_scores, pending scores are added on top: in_score 500 with pending scores
			// 20 and 30 gives 550.
			m_aggregate_score = in_score;
			
			if(add_scores)
			{
				lock(m_scores_lock)
				{
					foreach(KeyValuePair<int, score_object> score in m_scores)
					{
						m_aggregate_score += score.Value.score;
					}
				}
			}
			return true;
		}

		/**
		 * Set the score to the current value
		 * Warning! This will change your lifetime score.
		 **/
		public bool set_lifetime_score(long in_score, bool add_scores = true)
		{
			if(in_score < 0)
			{
				return false;
			}
			
			// Same rule as the aggregate setter, applied to the long lifetime total. add_score
			// never changes this value, so it moves only here and in load_board.
			m_lifetime_score = in_score;
			
			if(add_scores)
			{
				lock(m_scores_lock)
				{
					foreach(KeyValuePair<int, score_object> score in m_scores)
					{
						m_lifetime_score += score.Value.score;
					}	//foreach score
				}	//locked
			}
			return true;
		}

		#endregion
	}
}
