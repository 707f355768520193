/*
 * Wraps an AWS IoT Data client so callers can send messages over HTTP. The constructor builds and
 * validates the configuration and creates the client once. Publish encodes a string and sends it,
 * while the subscribe operations always throw NotSupportedException. Close, Dispose and the
 * finalizer all lead into one Dispose(bool) that releases the client at most once.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using AWSIoTHttpClient.Properties;
using Amazon;
using Amazon.IotData;
using Amazon.IotData.Model;
using Amazon.Runtime;

namespace AWSIoTHttpClient
{
    public class HttpClient : IAWSIoTCommunicable
    {
        /// <summary>
        /// Owned by this instance; created in the constructor and set to null when disposed.
        /// </summary>
        private AmazonIotDataClient awsIoTData;

        #region Disposable

        private bool disposed = false;

        #endregion

        #region IAWSIoTCommunicable

        /// <summary>
        /// Never assigned in this class, so it stays false, matching the subscribe methods that
        /// throw.
        /// </summary>
        public bool isSubscribeSupported { get; private set; }

        #endregion

        #region public

        public static string getVersion
        {
            // Reports the version of the assembly holding AmazonIotDataClient, that is, the AWS
            // SDK rather than this library.
            get { return typeof(AmazonIotDataClient).Assembly.GetName().Version.ToString(); }
        }

        public HttpClient(string accessKey, string secretAccessKey, Uri endpointUri, Uri proxy, TimeSpan timeout)
        {
            // AWS IoT用HTTPクライアントインスタンスの生成.
            var config = new AmazonIotDataConfig
            {
                ServiceURL = endpointUri.AbsoluteUri,
                UseHttp = true,
                ReadWriteTimeout = timeout,
                Timeout = timeout
            };

            // プロキシ経由でアクセス
            if (endpointUri.Host != proxy.Host)
            {
                // Set only when the proxy host differs from the endpoint host, so passing the
                // endpoint URI as the proxy means a direct connection; ports are not compared.
                config.ProxyHost = proxy.Host;
                config.ProxyPort = proxy.Port;
            }
            config.Validate();

            awsIoTData = new AmazonIotDataClient(accessKey, secretAccessKey, config);
        }

        public void Publish(string msg, string topic, int qos)
        {
            // AWS IoTへメッセージを送信する
            var request = new PublishRequest();
            // The payload is the UTF-8 bytes of msg, so "é" becomes two bytes.
            request.Payload = new MemoryStream(Encoding.UTF8.GetBytes(msg));
            request.Qos = qos;
            request.Topic = topic;

            var response = awsIoTData.Publish(request);

            // Any status other than 200 OK becomes a WebException whose message includes the
            // status code name.
            if (response.HttpStatusCode != HttpStatusCode.OK)
            {
                throw new WebException(String.Format(Resources.HttpStatusError, response.HttpStatusCode.ToString()));
            }
        }

        public void registerSubscribe(Action<int, string, string, DateTime> OnSubscribe, string[] topicList, int qos)
        {
            // サブスクライブしない
            throw new NotSupportedException(Resources.NoSupportedError);
        }

        /// <summary>
        /// サブスクライバ解除
        /// </summary>
        /// <param name="topicList"></param>
        public void UnregisterSubscribe(string[] topicList)
        {
            // サブスクライブしない
            throw new NotSupportedException(Resources.NoSupportedError);
        }

        public void Close()
        {
            Dispose();
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            // Once explicitly disposed, the finalizer no longer needs to run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is true from Dispose or Close and false from the finalizer, and only the true
        /// path disposes the client. The disposed flag makes repeated calls return early.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // すでにdisposedされているかどうか調べる
            if (disposed)
            {
                return;
            }

            //利用しているインスタンスがあれば解放する
            if (disposing && awsIoTData != null)
            {
                awsIoTData.Dispose();
                awsIoTData = null;
            }

            //disposedに他のメソッドから破棄されているかを調べられるようにフラグを立てる
            disposed = true;
        }

        ~HttpClient()
        {
            Dispose(false);
        }

        #endregion

        #endregion
    }
}
