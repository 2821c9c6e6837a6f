using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

/// <summary>
/// The game's clock: every date the game compares (offers, events, timers, quests) is read here. It is the device
/// clock, unless a debug build finds a QA override file (GCDateTime.txt in the persistent data folder) at its first
/// read: the file's first line is the UTC date the device clock starts from, an optional second line the network
/// date; from then on both run on from those dates in real time.
/// </summary>
public static class GCDateTime
{
	private const string OVERRIDE_FILE_NAME = "GCDateTime.txt";

	private static readonly object s_lock = new object();
	private static bool s_loaded = false;
	private static bool s_is_enabled = false;
	private static DateTime s_override_date;
	private static DateTime s_override_network_date;
	private static readonly Stopwatch s_override_stopwatch = new Stopwatch();

	/// <summary>
	/// True when the dates come from the QA override file instead of the device clock.
	/// </summary>
	public static bool IsEnabled
	{
		get
		{
			load_override();
			return s_is_enabled;
		}
	}

	/// <summary>
	/// The current date in UTC.
	/// </summary>
	public static DateTime UtcNow
	{
		get
		{
			load_override();
			if (!s_is_enabled)
			{
				return DateTime.UtcNow;
			}
			return s_override_date + s_override_stopwatch.Elapsed;
		}
	}

	/// <summary>
	/// The current date in the device's time zone.
	/// </summary>
	public static DateTime Now
	{
		get { return UtcNow.ToLocalTime(); }
	}

	/// <summary>
	/// Midnight at the start of the current local day.
	/// </summary>
	public static DateTime Today
	{
		get { return Now.Date; }
	}

	/// <summary>
	/// The network date (UTC) the override file sets, running on in real time; without an override (or without its
	/// second line) the same as UtcNow.
	/// </summary>
	public static DateTime NetworkProjectedDate
	{
		get
		{
			load_override();
			if (!s_is_enabled)
			{
				return DateTime.UtcNow;
			}
			return s_override_network_date + s_override_stopwatch.Elapsed;
		}
	}

	/// <summary>
	/// Reads the override file once, on the first read of the clock (debug builds only). A file that does not parse
	/// is reported and ignored.
	/// </summary>
	private static void load_override()
	{
		if (s_loaded)
		{
			return;
		}

		lock (s_lock)
		{
			if (s_loaded)
			{
				return;
			}

			try
			{
				string path = Path.Combine(UnityEngine.Application.persistentDataPath, OVERRIDE_FILE_NAME);
				if (UnityEngine.Debug.isDebugBuild && File.Exists(path))
				{
					string[] lines = File.ReadAllLines(path);
					DateTime device_date;
					if (lines.Length > 0 && parse_utc(lines[0], out device_date))
					{
						DateTime network_date;
						s_override_date = device_date;
						s_override_network_date = lines.Length > 1 && parse_utc(lines[1], out network_date) ? network_date : device_date;
						s_override_stopwatch.Restart();
						s_is_enabled = true;
					}
					else
					{
						UnityEngine.Debug.LogWarning("GCDateTime: override file has no valid date, the device clock is used.");
					}
				}
			}
			catch (IOException e)
			{
				UnityEngine.Debug.LogWarning("GCDateTime: override file could not be read: " + e.Message);
			}

			s_loaded = true;
		}
	}

	/// <summary>
	/// Parses a date of the override file, taken as UTC unless it names its zone.
	/// </summary>
	private static bool parse_utc(string text, out DateTime date)
	{
		return DateTime.TryParse(text.Trim(), CultureInfo.InvariantCulture,
			DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date);
	}
}
