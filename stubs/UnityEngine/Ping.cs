// Stand-in for UnityEngine.Ping (the engine is not here): the address the game gives is kept in `ip` only and never
// contacted; the ping really goes to this machine: an ICMP echo (System.Net.NetworkInformation.Ping, asynchronously)
// to 127.0.0.1, or to the loopback address that the setting (environment variable) UNITY_PING_ADDRESS names (one
// that is not a loopback address is not used). isDone stays false until it answers, then time is the round trip in
// ms; if it does not answer, isDone stays false, as a Unity ping to an unreachable host does.
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private volatile bool m_done;
        private int m_time = -1;
        private System.Net.NetworkInformation.Ping m_ping;

        public Ping(string address)
        {
            ip = address;
            IPAddress target;
            if (!IPAddress.TryParse(Environment.GetEnvironmentVariable("UNITY_PING_ADDRESS")?.Trim() ?? string.Empty, out target) || !IPAddress.IsLoopback(target))
            {
                target = IPAddress.Loopback;
            }
            System.Net.NetworkInformation.Ping ping = m_ping = new System.Net.NetworkInformation.Ping();
            Task.Run(async () =>
            {
                try
                {
                    System.Net.NetworkInformation.PingReply reply = await ping.SendPingAsync(target, 10000);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        Interlocked.Exchange(ref m_time, (int)reply.RoundtripTime);
                        m_done = true;
                    }
                }
                catch (Exception) { }
            });
        }

        /// The address the game gave; it is never contacted.
        public string ip { get; private set; }
        public bool isDone { get { return m_done; } }
        /// The round trip in ms, -1 until done.
        public int time { get { return m_done ? Volatile.Read(ref m_time) : -1; } }
        public void DestroyPing()
        {
            System.Net.NetworkInformation.Ping p = m_ping;
            m_ping = null;
            try { p?.SendAsyncCancel(); } catch (Exception) { }
        }
    }
}
