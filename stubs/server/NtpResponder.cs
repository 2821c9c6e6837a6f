// Stand-in for the public time (NTP) servers that the game's NetworkHelper asks for the date: a tiny SNTP server on
// 127.0.0.1 only, answering each 48-byte request with this machine's clock (plus ClockOffset, so a test can tell its
// answer from the local clock). Start(port) binds to 127.0.0.1:port (0 = a free port, see Port); Stop() closes it.
// Point the game at it with the settings NTP_SERVER=127.0.0.1 and NTP_PORT=<Port>. It never sends anywhere but to the
// loopback address that asked.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public sealed class NtpResponder : IDisposable
{
    private const int NTP_MESSAGE_SIZE = 48;
    private static readonly DateTime s_ntp_epoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private UdpClient m_socket;
    private Thread m_thread;
    private volatile bool m_running;
    private long m_offset_ticks;
    private int m_answered;

    /// The port it listens on (known after Start; the free port picked when started with 0).
    public int Port { get; private set; }

    /// Added to the machine's clock in every answer.
    public TimeSpan ClockOffset
    {
        get { return TimeSpan.FromTicks(Interlocked.Read(ref m_offset_ticks)); }
        set { Interlocked.Exchange(ref m_offset_ticks, value.Ticks); }
    }

    /// How many requests it has answered.
    public int AnsweredCount { get { return Volatile.Read(ref m_answered); } }

    /// Starts answering on 127.0.0.1:port (0 picks a free port); returns the port.
    public int Start(int port)
    {
        if (m_running) throw new InvalidOperationException("NtpResponder is already running");
        m_socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        Port = ((IPEndPoint)m_socket.Client.LocalEndPoint).Port;
        m_running = true;
        m_thread = new Thread(serve) { IsBackground = true, Name = "NtpResponder" };
        m_thread.Start();
        return Port;
    }

    /// Stops answering and frees the port.
    public void Stop()
    {
        m_running = false;
        try { m_socket?.Close(); } catch (Exception) { }
        m_socket = null;
        if (m_thread != null && m_thread != Thread.CurrentThread) m_thread.Join(2000);
        m_thread = null;
    }

    public void Dispose() { Stop(); }

    private void serve()
    {
        UdpClient socket = m_socket;
        while (m_running)
        {
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            byte[] request;
            try { request = socket.Receive(ref from); }
            catch (SocketException) { if (!m_running) return; continue; }
            catch (ObjectDisposedException) { return; }
            // Only loopback peers are answered, and only well-formed client requests (mode 3).
            if (!IPAddress.IsLoopback(from.Address) || request.Length < NTP_MESSAGE_SIZE || (request[0] & 0x7) != 3) continue;
            byte[] reply = make_reply(request, DateTime.UtcNow + ClockOffset);
            try { socket.Send(reply, reply.Length, from); Interlocked.Increment(ref m_answered); }
            catch (Exception) { if (!m_running) return; }
        }
    }

    /// The server's answer: the client's version, mode 4 (server), stratum 1; reference, receive and transmit
    /// timestamps the given time, originate timestamp the request's transmit timestamp.
    private static byte[] make_reply(byte[] request, DateTime now)
    {
        byte[] reply = new byte[NTP_MESSAGE_SIZE];
        int version = (request[0] >> 3) & 0x7;
        reply[0] = (byte)((version << 3) | 4);
        reply[1] = 1;
        reply[2] = request[2];
        reply[3] = 0xEC; // precision 2^-20 s
        reply[12] = (byte)'L'; reply[13] = (byte)'O'; reply[14] = (byte)'C'; reply[15] = (byte)'L';
        write_timestamp(reply, 16, now);
        Array.Copy(request, 40, reply, 24, 8);
        write_timestamp(reply, 32, now);
        write_timestamp(reply, 40, now);
        return reply;
    }

    private static void write_timestamp(byte[] buffer, int offset, DateTime time)
    {
        long ticks = (time - s_ntp_epoch).Ticks;
        ulong seconds = (ulong)(ticks / TimeSpan.TicksPerSecond);
        ulong fraction = (ulong)((ticks % TimeSpan.TicksPerSecond) * 0x100000000L / TimeSpan.TicksPerSecond);
        for (int i = 0; i < 4; i++)
        {
            buffer[offset + i] = (byte)(seconds >> (24 - 8 * i));
            buffer[offset + 4 + i] = (byte)(fraction >> (24 - 8 * i));
        }
    }
}
