/*
 * Runs the IotDataServer on a free loopback port, points the AWSIoTHttpClient HttpClient at it
 * directly or as its proxy, publishes, and compares the Message records the server stored; a
 * refused publish must surface as a WebException with the formatted HttpStatusError text.
 */
using System;
using System.Net;
using System.Net.Sockets;
using AWSIoTHttpClient;
using AWSIoTHttpClient.Properties;
using IotDataServer;
using Xunit;

public class PublishTests
{
    /// <summary>
    /// Port 0 lets the OS choose a free port, and the listener is stopped so the Server can bind
    /// that port.
    /// </summary>
    private static int FreePort()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return port;
    }

    private static HttpClient Client(string endpoint, string proxy)
    {
        return new HttpClient("key", "secret", new Uri(endpoint), new Uri(proxy), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void PublishSendsEachMessageToItsTopic()
    {
        var uri = $"http://127.0.0.1:{FreePort()}/";
        using var server = new Server(uri);
        using var client = Client(uri, uri);
        client.Publish("21.5", "sensors/temp", 1);
        client.Publish("on", "lamp", 0);
        Assert.Equal(new[] { new Message("127.0.0.1", "sensors/temp", 1, "21.5"), new Message("127.0.0.1", "lamp", 0, "on") }, server.Messages);
    }

    [Fact]
    public void PublishGoesThroughTheProxy()
    {
        var port = FreePort();
        using var server = new Server($"http://+:{port}/");
        // The .invalid domain never resolves, so the publish can only arrive through the proxy,
        // and the server records iot.invalid as the host taken from the request URL.
        using var client = Client("http://iot.invalid/", $"http://127.0.0.1:{port}/");
        client.Publish("hello", "a", 1);
        Assert.Equal(new Message("iot.invalid", "a", 1, "hello"), Assert.Single(server.Messages));
    }

    [Fact]
    public void RefusedPublishThrowsWithTheStatus()
    {
        var uri = $"http://127.0.0.1:{FreePort()}/";
        using var server = new Server(uri);
        using var client = Client(uri, uri);
        // Qos 2 is neither 0 nor 1, so the server answers 400 BadRequest.
        var e = Assert.Throws<WebException>(() => client.Publish("x", "a", 2));
        Assert.Equal(string.Format(Resources.HttpStatusError, HttpStatusCode.BadRequest), e.Message);
    }
}
