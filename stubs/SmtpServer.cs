// Stand-in for the game's mail server: a small SMTP server on this machine (EHLO, STARTTLS, MAIL,
// RCPT, DATA, QUIT) that keeps each message it receives. It serves TLS with a certificate
// for mail.example that it makes when it starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

public sealed class SmtpServer : IDisposable
{
    public sealed class Message
    {
        public string From, Data;
        public List<string> To = new List<string>();
    }

    readonly TcpListener listener;
    public readonly X509Certificate2 Certificate;
    public readonly List<Message> Received = new List<Message>();

    public SmtpServer(string host, int port)
    {
        using (RSA key = RSA.Create(2048))
        {
            CertificateRequest request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(host);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using (X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30)))
                Certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
        }
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(Accept);
    }

    async Task Accept()
    {
        try
        {
            while (true) _ = Task.Run(Serve(await listener.AcceptTcpClientAsync()).Wait);
        }
        catch (Exception) { }
    }

    async Task Serve(TcpClient client)
    {
        using (client)
        {
            Stream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            Message message = new Message();
            bool secure = false;
            await Write(stream, "220 mail.example ESMTP");
            for (string line; (line = await reader.ReadLineAsync()) != null;)
            {
                string verb = line.Split(' ')[0].ToUpperInvariant();
                if (verb == "EHLO")
                    await Write(stream, secure ? "250 mail.example" : "250-mail.example\r\n250 STARTTLS");
                else if (verb == "STARTTLS" && !secure)
                {
                    await Write(stream, "220 Ready to start TLS");
                    SslStream tls = new SslStream(stream);
                    await tls.AuthenticateAsServerAsync(Certificate);
                    stream = tls;
                    reader = new StreamReader(stream, Encoding.ASCII);
                    secure = true;
                }
                else if (verb == "MAIL")
                {
                    message = new Message { From = Address(line) };
                    await Write(stream, "250 OK");
                }
                else if (verb == "RCPT")
                {
                    message.To.Add(Address(line));
                    await Write(stream, "250 OK");
                }
                else if (verb == "DATA")
                {
                    await Write(stream, "354 End data with <CR><LF>.<CR><LF>");
                    StringBuilder data = new StringBuilder();
                    for (string d; (d = await reader.ReadLineAsync()) != null && d != ".";)
                        data.Append(d.StartsWith("..") ? d.Substring(1) : d).Append("\r\n");
                    message.Data = data.ToString();
                    lock (Received) Received.Add(message);
                    await Write(stream, "250 OK: queued");
                }
                else if (verb == "QUIT")
                {
                    await Write(stream, "221 Bye");
                    return;
                }
                else
                    await Write(stream, "502 Command not implemented");
            }
        }
    }

    static string Address(string line) => line.Substring(line.IndexOf('<') + 1).TrimEnd('>', ' ');

    static Task Write(Stream stream, string reply)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(reply + "\r\n");
        return stream.WriteAsync(bytes, 0, bytes.Length);
    }

    public void Dispose() => listener.Stop();
}
