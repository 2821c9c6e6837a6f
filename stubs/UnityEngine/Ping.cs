// Stand-in for UnityEngine.Ping (the engine is not here): it never sends anything to the address it is given (kept
// in `ip` only). Rule: without the setting (environment variable) UNITY_PING_ADDRESS, the ping is done at once with
// time 0; with it, the address of the setting is pinged (System.Net.NetworkInformation.Ping, asynchronously):
// isDone stays false until it answers, then time is the round trip in ms; if it does not answer, isDone stays
// false, as a Unity ping to an unreachable host does.
using System;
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
            string target = Environment.GetEnvironmentVariable("UNITY_PING_ADDRESS");
            if (string.IsNullOrWhiteSpace(target))
            {
                m_time = 0;
                m_done = true;
                return;
            }
            m_ping = new System.Net.NetworkInformation.Ping();
            Task.Run(async () =>
            {
                try
                {
                    System.Net.NetworkInformation.PingReply reply = await m_ping.SendPingAsync(target.Trim(), 10000);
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
