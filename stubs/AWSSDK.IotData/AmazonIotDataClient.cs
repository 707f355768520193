// AWS SDKのIoT Dataクライアント(AWSSDK.IotData)のスタンドイン。ここのレジストリにないため、
// ライブラリが呼ぶメンバーだけを持つ。署名はせず、PublishはHTTPでそのまま送る。
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Amazon.Runtime;
using Amazon.IotData.Model;

namespace Amazon.IotData
{
    public class AmazonIotDataConfig : ClientConfig
    {
        public override string RegionEndpointServiceName => "iotdata";
        public override string ServiceVersion => "2015-05-28";
        public override string UserAgent => "AWSSDK.IotData";
    }

    public class AmazonIotDataClient : IDisposable
    {
        private readonly AmazonIotDataConfig config;
        private readonly HttpClient http;

        /// <summary>
        /// accessKey and secretKey go unused, so requests are sent unsigned, unlike the AWS SDK
        /// client, which signs each request with them.
        /// </summary>
        public AmazonIotDataClient(string accessKey, string secretKey, AmazonIotDataConfig config)
        {
            this.config = config;
            var handler = new HttpClientHandler();
            if (!string.IsNullOrEmpty(config.ProxyHost))
            {
                handler.Proxy = new WebProxy(config.ProxyHost, config.ProxyPort);
            }
            http = new HttpClient(handler);
            if (config.Timeout.HasValue)
            {
                http.Timeout = config.Timeout.Value;
            }
        }

        public PublishResponse Publish(PublishRequest request)
        {
            var uri = config.ServiceURL.TrimEnd('/') + "/topics/" + Uri.EscapeDataString(request.Topic) + "?qos=" + request.Qos;
            using (var response = http.PostAsync(uri, new StreamContent(request.Payload)).Result)
            {
                // A failing status is returned here rather than thrown, as the AWS SDK would do.
                return new PublishResponse { HttpStatusCode = response.StatusCode };
            }
        }

        public void Dispose()
        {
            http.Dispose();
        }
    }
}

namespace Amazon.IotData.Model
{
    public class PublishRequest : AmazonWebServiceRequest
    {
        public MemoryStream Payload { get; set; }
        public int Qos { get; set; }
        public string Topic { get; set; }
    }

    public class PublishResponse : AmazonWebServiceResponse
    {
    }
}
