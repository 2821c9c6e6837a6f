using System;
using System.Threading;
using System.Collections;
using System.Net.Sockets;
using UnityEngine;

///The network helper class which is used to acquire the consensus network time.
public static class NetworkHelper
{
    /// <summary>
    /// The public time servers that the game names; the date is asked of NtpServers.
    /// </summary>
    private static string[] s_ntp_servers = new string[]
	{
		"216.239.32.15",
		"216.239.34.15",
		"216.239.36.15",
		"216.239.38.15",
		"165.193.126.229",
		"216.171.112.36",
		"216.228.192.69",
		"206.246.122.250",
		"216.229.0.179",
		"129.6.15.30",
		"128.138.140.44",
		"128.138.141.172",
		"198.60.73.8",
		"98.175.203.200",
		"64.113.32.5",
		"66.219.116.140",
		"24.56.178.140",
		"64.250.229.100",
		"69.25.96.13"
	};
	/// <summary>
	/// The servers asked, tried in order with wrap-around; each query tries every entry at most once. Setting
	/// (environment variable) NTP_SERVER: addresses separated by commas, default 127.0.0.1. Only loopback addresses
	/// are taken (others are dropped with a warning), so the date is asked of a time server on this machine.
	/// </summary>
	private static string[] NtpServers
	{
		get
		{
			string setting = Environment.GetEnvironmentVariable("NTP_SERVER");
			System.Collections.Generic.List<string> servers = new System.Collections.Generic.List<string>();
			foreach (string entry in (setting ?? string.Empty).Split(','))
			{
				System.Net.IPAddress address;
				if (System.Net.IPAddress.TryParse(entry.Trim(), out address) && System.Net.IPAddress.IsLoopback(address))
					servers.Add(address.ToString());
				else if (entry.Trim().Length > 0)
					Debug.LogWarning("NetworkHelper: NTP_SERVER entry " + entry.Trim() + " is not a loopback address; left out");
			}
			if (servers.Count == 0)
				servers.Add("127.0.0.1");
			return servers.ToArray();
		}
	}
	/// <summary>
	/// The servers' UDP port. Setting (environment variable) NTP_PORT, default UDP_PORT_NUMBER (123).
	/// </summary>
	private static int NtpPort
	{
		get
		{
			int port;
			string setting = Environment.GetEnvironmentVariable("NTP_PORT");
			return setting != null && int.TryParse(setting.Trim(), out port) && port > 0 && port < 65536 ? port : UDP_PORT_NUMBER;
		}
	}
	///Network object for processing sntp request.
	public class NetworkObject
	{
		///Socket connection to ntp server.
		public Socket Socket { get; set; }
		///Ntp Data stream.
		public byte[] Data { get; set; }
		///Timeout callback indicator.
		public int Flag { get; set; }
	}

	// =========================================================================================
	// Constants...
	// =========================================================================================
	private const string DATE_SAVE_KEY = "NetworkHelper::Date";
	/// <summary>
	/// Queries within this many seconds of the last one get local time instead.
	/// </summary>
	private const float QUERY_DELAY = 5.0f;
	private const float POLL_RATE = 0.5f;
	/// <summary>
	/// The receive timeout, in milliseconds.
	/// </summary>
	private const Int32 TIMEOUT = 1000;
	private const Int32 NTP_MESSAGE_SIZE = 48;
	private const Int32 UDP_PORT_NUMBER = 123;
	/// <summary>
	/// Flag starts at 0. Whichever of receive or timeout sets it first under the lock wins, and the
	/// other returns.
	/// </summary>
	private const Int32 FLAG_RECIEVED = 1;
	private const Int32 FLAG_TIMEOUT = 2;
	/// <summary>
	/// The reply's seconds field is the four bytes here, followed by a four-byte fraction.
	/// </summary>
	private const Byte  SERVER_OFFSET = 40;

	// =========================================================================================
	// Member Data...
	// =========================================================================================
	private static byte[] s_ntp_data = null;
	private static System.Threading.Timer s_timer = null;
	private static DateTime s_network_date = new DateTime();
	private static float s_time_queried = float.MinValue;
	/// <summary>The servers of the running query (NtpServers when it started).</summary>
	private static string[] s_servers = new string[0];
	private static int s_current_index = 0;
	private static int s_sucessful_index = -1;
	private static int s_failures = 0;
	private static bool s_in_progress = false;
	private static object s_coroutine_object = new object();
	private static bool s_online = false;

	// =========================================================================================
	// Events...
	// =========================================================================================
	public static event Action<DateTime, bool> on_date_set_event = null;

	// =========================================================================================
	// Public Functions...
	// =========================================================================================
	public static void stop_timer()
	{
		if (s_timer != null)
		{
			s_timer.Dispose();
			s_timer = null;
		}
		s_in_progress = false;
	}

	/// <summary>
	/// A skipped query raises the event immediately with local UTC and online false. Otherwise the
	/// event is raised later from the coroutine.
	/// </summary>
	public static void query_network_date()
	{
		// In the case the network is slow or not connected we want to clear the online flag to indicate that the time they receive is not verifiable.
        s_online = false;
		s_network_date = GCDateTime.UtcNow;
		if (!NetworkStateManager.isConnected || 
		    (Time.time - s_time_queried < QUERY_DELAY) ||
		    s_in_progress)
		{
			if (on_date_set_event != null)
			{
				on_date_set_event(s_network_date, s_online);
			}
			return;
		}

		s_ntp_data = null;
		s_in_progress = true;
		s_time_queried = Time.time;
		s_servers = NtpServers;
		s_current_index = s_sucessful_index != -1 && s_sucessful_index < s_servers.Length ? s_sucessful_index : 0;
		s_failures = 0;
		connect_async();
		// Socket callbacks run on pool threads. The coroutine polls s_ntp_data on the main thread,
		// so the event fires there.
		CoroutineManager.Instance.start_coroutine(s_coroutine_object, "NetworkPollDataCoroutine", poll_data_coroutine());
	}

	// =========================================================================================
	// Private Functions...
	// =========================================================================================
	private static void connect_async()
	{
		try
		{
			NetworkObject no = new NetworkObject();
			no.Data = new byte[NTP_MESSAGE_SIZE];
			no.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			// Connecting a UDP socket only sets the default remote endpoint; no packet is
			// exchanged.
			no.Socket.BeginConnect(s_servers[s_current_index], NtpPort, on_connect_complete, no);
		} 
		catch (Exception err) 
		{
			on_socket_exception(err);
		}
	}

	private static void on_connect_complete(IAsyncResult async_result)
	{
		try
		{
			NetworkObject no = async_result.AsyncState as NetworkObject;
			no.Socket.EndConnect(async_result);
			byte[] data = new byte[NTP_MESSAGE_SIZE];
			// Only the first byte is set, and the rest of the request stays zero.
			data[0] = 0x1B;
			no.Socket.BeginSend(data, 0, NTP_MESSAGE_SIZE, SocketFlags.None, on_send_complete, no);
		}
		catch(Exception err)
		{
			on_socket_exception(err);
		}
	}

	private static void on_send_complete(IAsyncResult async_result)
	{
		try
		{
			NetworkObject no = async_result.AsyncState as NetworkObject;
			async_result = no.Socket.BeginReceive(no.Data, 0, NTP_MESSAGE_SIZE, SocketFlags.None, on_recieve_complete, no);
			// The timeout is armed only if the receive did not complete synchronously.
			if (!async_result.IsCompleted)
			{
				s_timer = new System.Threading.Timer(on_timeout, no, TIMEOUT, Timeout.Infinite);
			}
		}
		catch (Exception err)
		{
			on_socket_exception(err);
		}
	}

	private static void on_recieve_complete(IAsyncResult async_result)
	{
		try
		{
			NetworkObject no = async_result.AsyncState as NetworkObject;
			// Check if we have timed out and have stopped the operation...
			lock (no)
			{
				if (no.Flag == FLAG_TIMEOUT)
					return;
				no.Flag = FLAG_RECIEVED;
			}

			int read_length = no.Socket.EndReceive(async_result);
			// Check if total number of bytes read.
			if (read_length < NTP_MESSAGE_SIZE)
			{   // We havent read everything yet, read in more data.
				// A short read continues into the rest of the same buffer.
				no.Socket.BeginReceive(no.Data, read_length, NTP_MESSAGE_SIZE - read_length, SocketFlags.None, on_recieve_complete, no);
			}
			else
			{   // All data read succesfully
				// Publishing the buffer is what ends the coroutine's polling loop.
				s_ntp_data = no.Data;
				no.Socket.Shutdown(SocketShutdown.Both);
				no.Socket.Close();
				stop_timer();
			}
		}
		catch (Exception err)
		{
			on_socket_exception(err);
		}
	}

	private static void on_socket_exception(Exception e)
	{
		Console.WriteLine("NetworkHelper::on_socket_exception " + e.ToString());
		on_failure();
	}

	private static void on_timeout(object obj)
	{
		NetworkObject no = obj as NetworkObject;
		//still waiting for data...
		lock (no)
		{
			if (no.Flag != 0)
			{
				return; // We received data with the time to spare
			}
			no.Flag = FLAG_TIMEOUT;
		}
		// This timer is disposed before on_failure, which may start the next server's attempt and
		// arm a new timer.
		s_timer.Dispose();
		s_timer = null;
		on_failure(no);
	}

	private static void on_failure(NetworkObject network_object = null)
	{
		s_failures++;
		if (network_object != null)
		{
			try
			{
	    		if (network_object.Socket.Connected)
	    		{
	        		network_object.Socket.Shutdown(SocketShutdown.Both);
				}
				network_object.Socket.Close();
			}
			catch (Exception err)
			{
				Console.WriteLine("NetworkHelper::on_socket_exception " + err.ToString());
	  		}
		}
		// Moves to the next server until every server has failed once. Then s_in_progress is
		// cleared so a later query may start.
		if (s_failures < s_servers.Length)
		{
			s_current_index = (int)MathHelper.wrap(s_current_index + 1, 0, s_servers.Length);
			connect_async();
		}
		else
		{
			s_in_progress = false;
		}
	}

	// Entry point for retreiving data...
	private static IEnumerator poll_data_coroutine()
	{
		// Polling occurs over a fixed time interval...
		while (s_ntp_data == null && s_in_progress)
		{
			yield return new WaitForSeconds(POLL_RATE);
		}
		if (s_ntp_data != null)
		{
			parse_ntp_data();
		}
        if (on_date_set_event != null)
        {
            on_date_set_event(s_network_date, s_online);
        }
    }

	private static void parse_ntp_data()
	{
		bool no_data = true;
		for (int i = 0; i < NTP_MESSAGE_SIZE; i++)
		{
			if (s_ntp_data[i] != 0x0)
			{
				no_data = false;
				break;
			}
		}

		// An all-zero reply leaves the local time and the offline flag in place.
		if (no_data)
			return;
		
		ulong intpart = (ulong)s_ntp_data[SERVER_OFFSET + 0] << 24 |
			(ulong)s_ntp_data[SERVER_OFFSET + 1] << 16 | 
			(ulong)s_ntp_data[SERVER_OFFSET + 2] <<  8 | 
			(ulong)s_ntp_data[SERVER_OFFSET + 3] <<  0;
		ulong fractpart = (ulong)s_ntp_data[SERVER_OFFSET + 4] << 24 | 
			(ulong)s_ntp_data[SERVER_OFFSET + 5] << 16 | 
			(ulong)s_ntp_data[SERVER_OFFSET + 6] <<  8 | 
			(ulong)s_ntp_data[SERVER_OFFSET + 7] <<  0;

		// The fraction is scaled by 1000/2^32. For example, intpart 3,900,000,000 and fractpart
		// 0x40000000 give 3,900,000,000,250 ms. Both products fit in ulong.
		ulong milliseconds = intpart * 1000 + (fractpart * 1000) / 0x100000000L;

		s_network_date = new DateTime(1900, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		s_network_date = s_network_date.AddMilliseconds((ulong)milliseconds);
		// Cleared so the next query's poll waits for fresh data.
		s_ntp_data = null;
		s_online = true;
	}
}
