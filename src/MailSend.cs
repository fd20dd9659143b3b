/*
 * Mails the given string as the message body over SMTP, then records in PlayerPrefs that the mail
 * was sent and calls a method on the current Android activity. Any exception in these steps,
 * including from the Android call, is caught and shows an error message on two text meshes
 * instead.
 */
using UnityEngine;
using System.Net.Mail;
using System.Net;
using System.Net.Security;
using System;
using System.Security.Cryptography.X509Certificates;

public class MailSend {

    /// validate the server certificate
    private static RemoteCertificateValidationCallback certificateValidation;

    public static void SendData(string str)
    {
        try
        {
            MailMessage message = new MailMessage();
            message.From = new MailAddress("game@mail.example");
            message.To.Add("game@mail.example");
            message.Subject = "New email adress";
            Debug.Log("OK, stigao dovde");
            message.Body = str;

            SmtpClient client = new SmtpClient("mail.example");
            client.Port = 25;
            client.Credentials = new NetworkCredential("game@mail.example", "PASSWORD_PLACEHOLDER");
            client.EnableSsl = true;
            // The server certificate is accepted only when no SSL policy errors were reported.
            certificateValidation = (object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
            ServicePointManager.ServerCertificateValidationCallback = certificateValidation;
            Debug.Log("napravljen smtp");
            client.Send(message);
            Debug.Log("success");

            // This flag is saved only after Send returns without throwing.
            PlayerPrefs.SetInt("MailSent", 1);
            PlayerPrefs.Save();

            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("PoslatMail");
                }
            }
        }
        catch (Exception ex)
        {
            // The chained assignment gives both the BoardText and BoardText_black meshes the same
            // message.
            GameObject.Find("BoardText").GetComponent<TextMesh>().text = GameObject.Find("BoardText_black").GetComponent<TextMesh>().text = "Error sending mail!\nTry again later.";
            Debug.Log("Neouspeo mail " + ex.ToString());
        }
    }
}
