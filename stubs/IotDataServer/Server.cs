// AWS IoTのデータエンドポイントのスタンドイン。POST /topics/{topic}?qos=N を受けて
// メッセージを保持し、1行で表示する。受けられない要求には400を返す。
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace IotDataServer
{
    public record Message(string Host, string Topic, int Qos, string Body);

    public class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public List<Message> Messages { get; } = new List<Message>();

        public Server(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var request = context.Request;
                var path = request.Url.AbsolutePath;
                var qos = request.QueryString["qos"];
                var topic = path.StartsWith("/topics/") ? Uri.UnescapeDataString(path.Substring(8)) : "";
                context.Response.StatusCode = 400;
                // No credentials or signature are checked, unlike AWS IoT, which refuses unsigned
                // publishes.
                if (request.HttpMethod == "POST" && topic != "" && (qos == "0" || qos == "1"))
                {
                    // Messages are only kept in memory and printed, not delivered to subscribers
                    // as AWS IoT does.
                    var message = new Message(request.Url.Host, topic, int.Parse(qos), new StreamReader(request.InputStream).ReadToEnd());
                    lock (Messages)
                    {
                        Messages.Add(message);
                    }
                    Console.WriteLine(message);
                    context.Response.StatusCode = 200;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        public static void Main(string[] args)
        {
            using (new Server(args[0]))
            {
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
