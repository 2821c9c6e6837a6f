using System;
using System.Collections;
using System.Collections.Generic;
using RenleRia.Leaderboards.Internal;

namespace RenleRia.Leaderboards
{
	/// <summary>
	/// A user of the leaderboards with one Board for each board type the user has scores on. Users are
	/// kept under the key "id:type" (UserHashKey), in memory and in the leaderboards file.
	/// </summary>
	public class User
	{
		private const string USER_ID_KEY = "fb_id";
		private const string USER_TYPE_KEY = "user_type";
		private const string BOARDS_KEY = "boards";
		private const char KEY_SEPARATOR = ':';

		/// <summary>The user's boards by board type, made on first use.</summary>
		private Dictionary<int, Board> m_boards = new Dictionary<int, Board>();

		/// <summary>
		/// The user's id on the service named by UserType.
		/// </summary>
		public string UserId { get; set; }

		/// <summary>
		/// The kind of id, e.g. "fb".
		/// </summary>
		public string UserType { get; set; }

		/// <summary>
		/// "id:type", the key the leaderboards keep this user under; for id "42" and type "fb" it is "42:fb".
		/// </summary>
		public string UserHashKey
		{
			get { return UserId + KEY_SEPARATOR + UserType; }
		}

		/// <summary>
		/// True while any of the user's boards holds a score the server has not acknowledged.
		/// </summary>
		public bool HasScoreToPost
		{
			get
			{
				foreach (KeyValuePair<int, Board> kvp in m_boards)
				{
					if (kvp.Value.HasScoreToPost)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// The user's board of the given type; an empty one is made the first time a type is asked for.
		/// </summary>
		public Board get_board(int board_type)
		{
			Board board;
			if (!m_boards.TryGetValue(board_type, out board))
			{
				board = new Board(board_type);
				m_boards[board_type] = board;
			}
			return board;
		}

		/// <summary>
		/// Adds the pending scores of every board to the list sent with a put request.
		/// </summary>
		public void build_server_scores(ArrayList scores)
		{
			foreach (KeyValuePair<int, Board> kvp in m_boards)
			{
				kvp.Value.send_score_list(UserId, UserType, scores);
			}
		}

		/// <summary>
		/// Writes this user into the table of users that the leaderboards file keeps, under UserHashKey.
		/// </summary>
		public void save_user(Hashtable users)
		{
			Hashtable boards = new Hashtable();
			foreach (KeyValuePair<int, Board> kvp in m_boards)
			{
				boards[kvp.Key.ToString()] = kvp.Value.save_board();
			}

			Hashtable user = new Hashtable();
			user[USER_ID_KEY] = UserId;
			user[USER_TYPE_KEY] = UserType;
			user[BOARDS_KEY] = boards;
			users[UserHashKey] = user;
		}

		/// <summary>
		/// Restores a user that save_user wrote under the key "id:type". The id and type stored in the
		/// data win over the key; a board that does not load is left out.
		/// </summary>
		public void load_user(string key, Hashtable data)
		{
			int separator = key == null ? -1 : key.LastIndexOf(KEY_SEPARATOR);
			UserId = separator < 0 ? key : key.Substring(0, separator);
			UserType = separator < 0 ? string.Empty : key.Substring(separator + 1);
			m_boards.Clear();
			if (data == null)
			{
				return;
			}

			if (data[USER_ID_KEY] is string)
			{
				UserId = (string)data[USER_ID_KEY];
			}
			if (data[USER_TYPE_KEY] is string)
			{
				UserType = (string)data[USER_TYPE_KEY];
			}

			Hashtable boards = data[BOARDS_KEY] as Hashtable;
			if (boards == null)
			{
				return;
			}
			foreach (DictionaryEntry entry in boards)
			{
				Board board = new Board(0);
				if (!board.load_board(entry.Value as Hashtable))
				{
					DebugManager.log(LogLevel.LogDebug, "Skipping a board that did not load for user:" + UserHashKey);
					continue;
				}
				m_boards[board.BoardType] = board;
			}
		}
	}
}
