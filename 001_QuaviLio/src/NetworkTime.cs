using System;
using System.Diagnostics;

/// <summary>
/// The date by the time servers, so timed content cannot be cheated by setting the device clock. The date is asked
/// for at start (initialize) and on every resume (NetworkHelper asks the servers); between answers it is projected
/// forward with the monotonic clock of the process, which does not follow the device clock.
/// </summary>
public static class NetworkTime
{
	private static bool s_initialized = false;
	private static DateTime s_login_date = new DateTime();
	private static long s_login_timestamp = 0;

	/// <summary>
	/// True once a time server has answered since the start.
	/// </summary>
	public static bool IsLoginDateSet { get; private set; }

	/// <summary>
	/// The date (UTC) of the last answer of a time server; the default date if none answered yet.
	/// </summary>
	public static DateTime LastConfirmedDate { get; private set; }

	/// <summary>
	/// Now, by the time servers (UTC): the last answer plus the time passed since; the device clock (GCDateTime) until
	/// a server has answered.
	/// </summary>
	public static DateTime ProjectedDate
	{
		get
		{
			if (!IsLoginDateSet)
			{
				return GCDateTime.UtcNow;
			}
			long elapsed = Stopwatch.GetTimestamp() - s_login_timestamp;
			return s_login_date.AddSeconds((double)elapsed / Stopwatch.Frequency);
		}
	}

	/// <summary>
	/// Raised with the date (UTC) each time a time server answers.
	/// </summary>
	public static event Action<DateTime> on_date_query_success_event;

	/// <summary>
	/// Starts listening to NetworkHelper's answers, asks for the date now, and again on each resume. Once only.
	/// </summary>
	public static void initialize()
	{
		if (s_initialized)
		{
			return;
		}
		s_initialized = true;
		NetworkHelper.on_date_set_event += on_date_set_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		NetworkHelper.query_network_date();
	}

	private static void on_application_resume_listener(bool new_session)
	{
		NetworkHelper.query_network_date();
	}

	/// <summary>
	/// An answer that is not from a server (offline, asked too soon) keeps the last confirmed date.
	/// </summary>
	private static void on_date_set_listener(DateTime date, bool online)
	{
		if (!online)
		{
			return;
		}
		s_login_date = date;
		s_login_timestamp = Stopwatch.GetTimestamp();
		LastConfirmedDate = date;
		IsLoginDateSet = true;
		if (on_date_query_success_event != null)
		{
			on_date_query_success_event(date);
		}
	}
}
