using System.Collections.Generic;

namespace RenleRia
{
	/// <summary>
	/// The server settings this game starts with, before the server has sent its own: ServerSettings finds this class
	/// by name and takes get_settings as its defaults. The values are placeholders (text, as the settings' readers
	/// parse them): the leaderboards post pending scores every 5 seconds and fetch the boards every 10.
	/// </summary>
	public static class ServerDefaults
	{
		/// <summary>
		/// The default settings, by name.
		/// </summary>
		public static Dictionary<string, object> get_settings()
		{
			return new Dictionary<string, object>
			{
				{ "Leader.PostScoreInterval", "5" },
				{ "Leader.BoardUpdateInterval", "10" },
			};
		}
	}
}
