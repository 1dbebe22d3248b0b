// Stand-in for the pharmacist review server, which this machine does not have. It listens on
// 127.0.0.1 over TCP, reads gb2312 messages that end with '$', prints each one, and answers it with
// the reply that the tester set, as it is, for the longest prefix that the message starts with (the
// pharmacist's decisions are the tester's input). It sends nothing for 102|22 and 105, nor for a
// message that no prefix fits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PrideNex.Stubs
{
    public class ReviewServer
    {
        static readonly Encoding Gb2312 = Encoding.GetEncoding("gb2312");
        readonly TcpListener listener;
        readonly IDictionary<string, string> replies;
        readonly TextWriter log;

        public ReviewServer(int port, IDictionary<string, string> replies, TextWriter log)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.replies = replies;
            this.log = TextWriter.Synchronized(log);
        }

        /// <summary>ReviewServer PORT PREFIX=REPLY...; for example 104=104|1 101=101|zy|0101|30|</summary>
        public static void Main(string[] args)
        {
            Dictionary<string, string> replies = args.Skip(1).Select(a => a.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0], p => p[1]);
            ReviewServer server = new ReviewServer(int.Parse(args[0]), replies, Console.Out);
            server.Start();
            Console.WriteLine("review stand-in on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                List<byte> pending = new List<byte>();
                byte[] buffer = new byte[1024];
                int read;
                try
                {
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        pending.AddRange(buffer.Take(read));
                        int end;
                        while ((end = pending.IndexOf((byte)'$')) >= 0)
                        {
                            string message = Gb2312.GetString(pending.ToArray(), 0, end + 1);
                            pending.RemoveRange(0, end + 1);
                            log.WriteLine("<- " + message);
                            string prefix = replies.Keys.Where(message.StartsWith).OrderByDescending(k => k.Length).FirstOrDefault();
                            if (message.StartsWith("102|22") || message.StartsWith("105|") || prefix == null)
                                continue;
                            string reply = replies[prefix];
                            log.WriteLine("-> " + reply);
                            byte[] bytes = Gb2312.GetBytes(reply);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
