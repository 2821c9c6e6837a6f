using System;
using System.Globalization;

/// <summary>
/// Date constants and the countdown texts shown on timers ("05:03:09", or "2d 05:03:09" where days are wanted).
/// </summary>
public static class DateTimeUtilities
{
	/// <summary>
	/// 1 January 1970, 00:00 UTC: the start of Unix timestamps (seconds since then).
	/// </summary>
	public static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// The time from now until end as a countdown (see get_formatted_time_span); "00:00:00" once end has passed.
	/// With show_days, a countdown of a day or more starts with the whole days ("2d 05:03:09") instead of counting
	/// them in the hours ("53:03:09").
	/// </summary>
	public static string get_formatted_time_remaining(DateTime now, DateTime end, bool show_days = false)
	{
		TimeSpan remaining = end - now;
		if (show_days && remaining.TotalDays >= 1.0)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}d {1:00}:{2:00}:{3:00}",
				remaining.Days, remaining.Hours, remaining.Minutes, remaining.Seconds);
		}
		return get_formatted_time_span(remaining);
	}

	/// <summary>
	/// A span as hours:minutes:seconds, hours counting whole days too ("53:03:09"); a negative span shows as
	/// "00:00:00". Seconds are whole seconds, rounded down.
	/// </summary>
	public static string get_formatted_time_span(TimeSpan span)
	{
		if (span < TimeSpan.Zero)
		{
			span = TimeSpan.Zero;
		}
		return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}",
			Math.Floor(span.TotalHours), span.Minutes, span.Seconds);
	}

	/// <summary>
	/// A number of seconds as hours:minutes:seconds (see the TimeSpan form).
	/// </summary>
	public static string get_formatted_time_span(double seconds)
	{
		if (double.IsNaN(seconds) || seconds <= 0.0)
		{
			return get_formatted_time_span(TimeSpan.Zero);
		}
		return get_formatted_time_span(TimeSpan.FromSeconds(Math.Min(seconds, TimeSpan.MaxValue.TotalSeconds - 1.0)));
	}
}
