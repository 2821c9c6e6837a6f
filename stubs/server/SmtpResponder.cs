// Stand-in for the game's feedback mail server (the SMTP host that UserFeedback sends through, named by the A/B values
// Feedback.SenderHost / SenderPort): a small SMTP server on 127.0.0.1 only that speaks what System.Net.Mail.SmtpClient
// sends: EHLO, STARTTLS, AUTH LOGIN or PLAIN (the one account it is given; any other is refused), MAIL, RCPT, DATA, QUIT.
// Its certificate (for localhost, signed by a certificate authority of its own) is made at Start, the private keys in
// memory only; while it runs, its authority is in the process user's CurrentUser Root store, as a device trusts its mail
// server's certificate authority, and Stop takes it out again. Each message accepted is saved as a .eml file in the
// folder given. The start (host/Program.cs) runs it for its run; a test starts it itself. It never connects anywhere.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using LeanplumSDK;

public sealed class SmtpResponder : IDisposable
{
    private readonly string m_folder;
    private readonly string m_user_name;
    private readonly string m_password;
    private TcpListener m_listener;
    private Thread m_thread;
    private volatile bool m_running;
    private X509Certificate2 m_certificate;
    private X509Certificate2 m_authority;

    /// A server that takes mail from the one account given and saves it in the folder (made if missing).
    public SmtpResponder(string folder, string user_name, string password)
    {
        m_folder = folder;
        m_user_name = user_name;
        m_password = password;
        Directory.CreateDirectory(m_folder);
    }

    /// The port it listens on (known after Start).
    public int Port { get; private set; }

    /// The mail server that the dashboard's values (the Leanplum stand-in's Feedback.SenderPort, SenderUserName and
    /// SenderPassword) point the game at, started, its mail saved in the folder.
    public static SmtpResponder StartServed(string folder)
    {
        Leanplum.ForceContentUpdate(null);
        var server = new SmtpResponder(folder, Leanplum.ObjectForKeyPath("Feedback.SenderUserName") as string, Leanplum.ObjectForKeyPath("Feedback.SenderPassword") as string);
        server.Start(Convert.ToInt32(Leanplum.ObjectForKeyPath("Feedback.SenderPort")));
        return server;
    }

    /// Starts answering on 127.0.0.1:port (0 picks a free port); returns the port.
    public int Start(int port)
    {
        if (m_running) throw new InvalidOperationException("SmtpResponder is already running");
        m_listener = new TcpListener(IPAddress.Loopback, port);
        m_listener.Start();
        Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
        make_certificates();
        using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Add(m_authority);
        }
        m_running = true;
        m_thread = new Thread(serve) { IsBackground = true, Name = "SmtpResponder" };
        m_thread.Start();
        return Port;
    }

    /// Stops answering, frees the port and takes its authority out of the trusted store.
    public void Stop()
    {
        if (!m_running) return;
        m_running = false;
        try { m_listener.Stop(); } catch (Exception) { }
        if (m_thread != Thread.CurrentThread) m_thread.Join(2000);
        using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Remove(m_authority);
        }
    }

    public void Dispose() { Stop(); }

    /// A certificate authority of its own, and a certificate for localhost (and 127.0.0.1) that it signs.
    private void make_certificates()
    {
        DateTimeOffset now = DateTimeOffset.UtcNow;
        using RSA authority_key = RSA.Create(2048);
        var authority_request = new CertificateRequest("CN=Feedback mail stand-in authority", authority_key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        authority_request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        authority_request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
        using X509Certificate2 authority = authority_request.CreateSelfSigned(now.AddDays(-1), now.AddDays(30));
        using RSA key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        using X509Certificate2 certificate = request.Create(authority, now.AddDays(-1), now.AddDays(29), RandomNumberGenerator.GetBytes(8));
        m_certificate = X509CertificateLoader.LoadPkcs12(certificate.CopyWithPrivateKey(key).Export(X509ContentType.Pfx), null);
        m_authority = X509CertificateLoader.LoadCertificate(authority.RawData);
    }

    private void serve()
    {
        while (m_running)
        {
            TcpClient client;
            try { client = m_listener.AcceptTcpClient(); }
            catch (SocketException) { if (!m_running) return; continue; }
            catch (ObjectDisposedException) { return; }
            // One session at a time; a session that breaks off ends alone.
            try { using (client) talk(client.GetStream()); }
            catch (Exception) { }
        }
    }

    /// One SMTP session, from the greeting to QUIT.
    private void talk(Stream stream)
    {
        stream.ReadTimeout = 10000;
        StreamReader reader = new StreamReader(stream, Encoding.Latin1);
        StreamWriter writer = new StreamWriter(stream, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true };
        bool secure = false, signed_in = false;
        string from = null;
        List<string> to = new List<string>();
        writer.WriteLine("220 localhost ESMTP feedback mail stand-in");
        for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
        {
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
            string argument = space < 0 ? string.Empty : line.Substring(space + 1);
            if (verb == "EHLO" || verb == "HELO") writer.Write("250-localhost\r\n" + (secure ? "" : "250-STARTTLS\r\n") + "250 AUTH LOGIN PLAIN\r\n");
            else if (verb == "STARTTLS" && !secure)
            {
                writer.WriteLine("220 2.0.0 Ready to start TLS");
                var tls = new SslStream(stream);
                tls.AuthenticateAsServer(m_certificate);
                stream = tls;
                reader = new StreamReader(stream, Encoding.Latin1);
                writer = new StreamWriter(stream, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true };
                secure = true;
            }
            else if (verb == "QUIT") { writer.WriteLine("221 2.0.0 Bye"); return; }
            else if (verb == "NOOP") writer.WriteLine("250 2.0.0 OK");
            else if (verb == "RSET") { from = null; to.Clear(); writer.WriteLine("250 2.0.0 OK"); }
            else if (!secure) writer.WriteLine("530 5.7.0 Must issue a STARTTLS command first");
            else if (verb == "AUTH") signed_in = sign_in(argument, reader, writer);
            else if (!signed_in) writer.WriteLine("530 5.7.0 Authentication required");
            else if (verb == "MAIL") { from = argument; to.Clear(); writer.WriteLine("250 2.1.0 OK"); }
            else if (verb == "RCPT" && from != null) { to.Add(argument); writer.WriteLine("250 2.1.5 OK"); }
            else if (verb == "DATA" && to.Count > 0)
            {
                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                StringBuilder message = new StringBuilder();
                for (string data = reader.ReadLine(); data != "."; data = reader.ReadLine())
                {
                    if (data == null) return;
                    message.Append(data.StartsWith(".") ? data.Substring(1) : data).Append("\r\n");
                }
                File.WriteAllText(Path.Combine(m_folder, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fffffff") + ".eml"), message.ToString(), Encoding.Latin1);
                from = null;
                to.Clear();
                writer.WriteLine("250 2.0.0 OK: queued");
            }
            else writer.WriteLine("503 5.5.1 Bad sequence of commands");
        }
    }

    /// AUTH LOGIN or PLAIN, with the first answer on the AUTH line or asked for: true when the account is its own.
    private bool sign_in(string argument, TextReader reader, TextWriter writer)
    {
        string[] parts = argument.Split(' ');
        string mechanism = parts[0].ToUpperInvariant();
        string user_name = null, password = null;
        if (mechanism == "LOGIN")
        {
            user_name = decode(parts.Length > 1 ? parts[1] : ask("Username:", reader, writer));
            password = decode(ask("Password:", reader, writer));
        }
        else if (mechanism == "PLAIN")
        {
            // authorization id, user name and password, each ended by a zero byte but the last
            string[] fields = decode(parts.Length > 1 ? parts[1] : ask(string.Empty, reader, writer)).Split('\0');
            if (fields.Length == 3) { user_name = fields[1]; password = fields[2]; }
        }
        else
        {
            writer.WriteLine("504 5.5.4 Unrecognized authentication type");
            return false;
        }
        bool accepted = user_name != null && user_name == m_user_name && password == m_password;
        writer.WriteLine(accepted ? "235 2.7.0 Authentication successful" : "535 5.7.8 Authentication credentials invalid");
        return accepted;
    }

    private static string ask(string prompt, TextReader reader, TextWriter writer)
    {
        writer.WriteLine("334 " + Convert.ToBase64String(Encoding.UTF8.GetBytes(prompt)));
        return reader.ReadLine() ?? string.Empty;
    }

    private static string decode(string base64)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
    }
}
