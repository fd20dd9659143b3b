/*
 * Checks that the mail script delivers a new-address message over TLS to a local SMTP server and
 * records the send. It also checks that, with no server, both board texts show the error and
 * nothing is recorded.
 */
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using Xunit;

public class MailTests : Play
{
    [Fact]
    public void MailGoesToTheServerOverTls()
    {
        using (SmtpServer server = new SmtpServer("mail.example", 25))
        using (X509Store trusted = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            // The server's certificate goes into the current user's root store so the TLS
            // handshake validates, and the finally block takes it out again even if sending
            // throws.
            trusted.Open(OpenFlags.ReadWrite);
            trusted.Add(server.Certificate);
            try
            {
                MailSend.SendData("player@example.com");
            }
            finally
            {
                trusted.Remove(server.Certificate);
            }

            // Assert.Single also fails if the script delivered the message twice.
            SmtpServer.Message mail = Assert.Single(server.Received);
            Assert.Equal("game@mail.example", mail.From);
            Assert.Equal(new[] { "game@mail.example" }, mail.To);
            Assert.Contains("Subject: New email adress", mail.Data);
            Assert.Contains("player@example.com", mail.Data);
            Assert.Equal(1, PlayerPrefs.GetInt("MailSent"));
            Assert.Contains(AndroidJavaObject.Calls, c => c.method == "PoslatMail");
        }
    }

    [Fact]
    public void WithNoServerTheBoardsShowTheError()
    {
        MailSend.SendData("player@example.com");

        Assert.Equal("Error sending mail!\nTry again later.", Text("BoardText"));
        Assert.Equal("Error sending mail!\nTry again later.", Text("BoardText_black"));
        Assert.False(PlayerPrefs.HasKey("MailSent"));
    }
}
