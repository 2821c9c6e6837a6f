using System;

namespace RenleRia.Utility{
	
	public class DateTimeUtils
	{
		public DateTimeUtils ()
		{
		}
		
		public static string get_epoch_utc_timestamp()
		{
			// The int cast truncates toward zero, so this is whole seconds since 1970-01-01.
			TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1); 
			return Convert.ToString((int)span.TotalSeconds);
		}
		
		/// <summary>
		/// Gets the epoch utc timestamp as a double.
		/// </summary>
		/// <returns>
		/// <c>double</c>
		/// </returns>
		public static double get_epoch_utc_timestamp_double()
		{
			TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1); 
			return span.TotalSeconds;
		}
		
		/// <summary>
		/// Gets the timestamp from epoch seconds as a double, assuming
		/// given date is in local time
		/// </summary>
		/// <returns>
		/// <c>double</c>
		/// </returns>
		/// <param name='date'>
		/// date to convert
		/// </param>
		public static double get_timestamp_from_epoch_double(DateTime date)
		{
			// For each platform we really don't get the same epoch timestamp, need to adjust
			// timestamps to the SAME epoch in UTC so that we can compare them.

			TimeSpan span = date.ToUniversalTime() - new DateTime(1970, 1, 1, 0,0,0,DateTimeKind.Utc); 

			return span.TotalSeconds;
			
		}
	}
	
}
