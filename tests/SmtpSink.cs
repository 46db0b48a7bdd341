using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Tests
{
    /// <summary>
    /// A one-message SMTP server on 127.0.0.1 for the tests: answers EHLO/HELO, MAIL, RCPT, DATA
    /// and QUIT, and keeps the recipients and the message text it was given.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener listener;
        public string Recipients = "";
        public string Data;

        public SmtpSink(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            // The port stays in TIME_WAIT after a message: a next sink on it may bind again.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            System.Threading.Tasks.Task.Run(() => receive());
        }

        private void receive()
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 sink");
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    string command = line.Length < 4 ? line : line.Substring(0, 4).ToUpperInvariant();
                    if (command == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        return;
                    }
                    if (command == "RCPT")
                        Recipients += line.Substring(line.IndexOf(':') + 1).Trim();
                    if (command != "DATA")
                    {
                        writer.WriteLine("250 ok");
                        continue;
                    }
                    writer.WriteLine("354 end with .");
                    var data = new StringBuilder();
                    for (line = reader.ReadLine(); line != null && line != "."; line = reader.ReadLine())
                        data.AppendLine(line);
                    Data = data.ToString();
                    writer.WriteLine("250 queued");
                    return;
                }
            }
        }

        /// <summary>
        /// The message's body, decoded where it came base64-encoded.
        /// </summary>
        public string Text
        {
            get
            {
                string[] parts = Data.Split(new[] { Environment.NewLine + Environment.NewLine }, 2, StringSplitOptions.None);
                return parts[0].Contains("Content-Transfer-Encoding: base64") ? Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])) : parts[1];
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
