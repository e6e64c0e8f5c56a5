/*
 * Tests Sendmail against a small SMTP server that runs on a background task and listens on a
 * loopback port chosen by the OS. The first test sends a message with an attachment and checks
 * that the server's transcript holds the envelope addresses, subject, body and attachment name.
 * The second test stops the listener before sending and expects Send to return false and fill
 * LastSendError.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace CyvaRia.Tests
{
    public class SendmailTests : TestBase
    {
        /// <summary>Answers one SMTP session on 127.0.0.1 and returns everything the client sent.</summary>
        static Task<string> SmtpOnce(TcpListener l) => Task.Run(() =>
        {
            var got = new StringBuilder();
            using (var c = l.AcceptTcpClient())
            using (var s = c.GetStream())
            {
                // Sets a read timeout so a client that never sends QUIT makes the server task fail
                // after 10 s instead of blocking it forever.
                c.ReceiveTimeout = 10000;
                var r = new StreamReader(s);
                // SMTP replies must end in CRLF, and each reply is flushed at once so the client
                // can read it before it sends its next command.
                var w = new StreamWriter(s) { AutoFlush = true, NewLine = "\r\n" };
                w.WriteLine("220 test");
                bool data = false;
                for (string line; (line = r.ReadLine()) != null;)
                {
                    got.AppendLine(line);
                    var cmd = line.Split(' ')[0].ToUpperInvariant();
                    // After DATA, every line is message content until a line holding only ".",
                    // which ends the message and is answered with 250.
                    if (data) { if (line == ".") { data = false; w.WriteLine("250 queued"); } }
                    else if (cmd == "DATA") { data = true; w.WriteLine("354 go on"); }
                    else if (cmd == "QUIT") { w.WriteLine("221 bye"); break; }
                    else w.WriteLine("250 ok");
                }
            }
            return got.ToString();
        });

        [Fact]
        public async Task SendDeliversMessageWithAttachment()
        {
            // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint for the
            // client.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            try
            {
                var server = SmtpOnce(l);
                var att = Write("note.txt", "attached");
                using (var m = new Sendmail("from@test.local", "127.0.0.1", ((IPEndPoint)l.LocalEndpoint).Port))
                    Assert.True(m.Send("to@test.local", "Hello subject", "Body text", att), m.LastSendError);
                // Bounds the wait: if the server has not seen QUIT within 10 s, the test fails
                // instead of hanging on await.
                Assert.Same(server, await Task.WhenAny(server, Task.Delay(10000)));
                var got = await server;
                foreach (var part in new[] { "MAIL FROM:<from@test.local>", "RCPT TO:<to@test.local>", "Subject: Hello subject", "Body text", "note.txt" })
                    Assert.Contains(part, got);
            }
            finally { l.Stop(); }
        }

        [Fact]
        public void FailingSendSetsLastSendError()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // The port is read while the listener is bound; after Stop, connections to it are
            // refused, so Send must fail.
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop(); // nothing listens there any more
            using (var m = new Sendmail("from@test.local", "127.0.0.1", port))
            {
                Assert.False(m.Send("to@test.local", "s", "b"));
                Assert.False(string.IsNullOrEmpty(m.LastSendError));
            }
        }
    }
}
