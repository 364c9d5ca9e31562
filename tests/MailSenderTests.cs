/*
 * Runs a minimal SMTP server on a loopback port in a background thread and tests MailSender
 * against it. The tests cover delivery with both values of SendMail's last argument, failure
 * reported through LastError, and SMS address formatting. The server stores the text of each
 * session and pulses waiters. WaitMail blocks until the session with the requested index has been
 * stored, so a test can wait for mail sent in the background.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GardeMex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A tiny SMTP server on 127.0.0.1 that takes every mail and keeps its text.
    /// </summary>
    public class SmtpListener
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port. The Port property reads back which
        /// one it chose.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Mails = new List<string>();

        public SmtpListener()
        {
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            while (true)
            {
                // Clients are served one at a time: a session ends with QUIT or a closed stream
                // before the next connection is accepted.
                using (TcpClient client = listener.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(client.GetStream()))
                using (StreamWriter writer = new StreamWriter(client.GetStream()))
                {
                    writer.AutoFlush = true;
                    writer.Write("220 localhost\r\n");
                    // mail collects every command line as well as the message body, so one
                    // Contains check can find envelope, header or body text.
                    string mail = "", line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        mail += line + "\n";
                        if (line.StartsWith("DATA"))
                        {
                            writer.Write("354 go on\r\n");
                            // The body is read up to the lone "." line, and the dot itself is not
                            // stored. Afterwards the line is ".", so the code falls through and
                            // answers 250, which acknowledges the end of the data.
                            while ((line = reader.ReadLine()) != ".")
                                mail += line + "\n";
                        }
                        if (line.StartsWith("QUIT"))
                        {
                            writer.Write("221 bye\r\n");
                            break;
                        }
                        // Every command other than QUIT gets a 250 reply, including ones this
                        // server does not understand.
                        writer.Write("250 ok\r\n");
                    }
                    lock (Mails)
                    {
                        Mails.Add(mail);
                        // PulseAll wakes any WaitMail caller so it can check the count again.
                        Monitor.PulseAll(Mails);
                    }
                }
            }
        }

        public string WaitMail(int index)
        {
            lock (Mails)
            {
                // The count is checked again after every wake-up, because a pulse may come from an
                // earlier mail. A 20-second wait with no pulse fails the test.
                while (Mails.Count <= index)
                    Assert.True(Monitor.Wait(Mails, 20000), "no mail arrived");
                return Mails[index];
            }
        }
    }

    public class MailSenderTests
    {
        private static MailSender Sender(int port)
        {
            MailSender sender = new MailSender(null);
            sender.ServerName = "127.0.0.1";
            sender.ServerPort = port;
            sender.From = "tc@localhost";
            return sender;
        }

        [Fact]
        public void MailArrivesWaitingAndInTheBackground()
        {
            SmtpListener server = new SmtpListener();
            MailSender sender = Sender(server.Port);
            Assert.True(sender.SendMail("user@localhost", "tc test", "This is a test e-mail", false));
            Assert.Null(sender.LastError);
            string mail = server.WaitMail(0);
            Assert.Contains("RCPT TO:<user@localhost>", mail);
            Assert.Contains("Subject: tc test", mail);
            Assert.Contains("This is a test e-mail", mail);

            // This send passes true as the last argument, so the test waits for the second stored
            // session (index 1) instead of assuming it has already arrived.
            Assert.True(sender.SendMail("user@localhost", "QUAROTO Notification", "Protocol P just finished", true));
            Assert.Contains("Protocol P just finished", server.WaitMail(1));
        }

        [Fact]
        public void ClosedPortFailsWithLastError()
        {
            // Starting and then stopping a listener gives a port that was free a moment ago and
            // now has nothing listening, so the connection is refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            MailSender sender = Sender(port);
            Assert.False(sender.SendMail("user@localhost", "tc test", "body", false));
            Assert.False(string.IsNullOrEmpty(sender.LastError));
        }

        [Fact]
        public void SmsAddressIsTheNumbersDigitsAtTheCarriersGateway()
        {
            // Only the digits of "(555) 123-4567" are kept, which gives 5551234567 before the
            // gateway domain.
            Assert.Equal("5551234567@vtext.com", Sender(25).FormatSMSAddress("(555) 123-4567", CellularProviders.Verizon));
        }
    }
}
