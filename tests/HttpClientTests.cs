/*
 * Checks the AWSIoTHttpClient HttpClient without a running server: subscribing is reported as
 * unsupported, registering and unregistering both throw NotSupportedException carrying the
 * NoSupportedError resource text, and getVersion equals the version of the assembly holding
 * AmazonIotDataClient.
 */
using System;
using AWSIoTHttpClient;
using AWSIoTHttpClient.Properties;
using Xunit;

public class HttpClientTests
{
    [Fact]
    public void SubscribeIsNotSupported()
    {
        // Nothing is started on port 1; only the subscribe members and getVersion are called.
        var uri = new Uri("http://127.0.0.1:1/");
        using var client = new HttpClient("key", "secret", uri, uri, TimeSpan.FromSeconds(5));
        Assert.False(client.isSubscribeSupported);
        var e = Assert.Throws<NotSupportedException>(() => client.registerSubscribe((q, t, m, d) => { }, new[] { "a" }, 1));
        Assert.Equal(Resources.NoSupportedError, e.Message);
        e = Assert.Throws<NotSupportedException>(() => client.UnregisterSubscribe(new[] { "a" }));
        Assert.Equal(Resources.NoSupportedError, e.Message);
    }

    [Fact]
    public void VersionIsTheIotDataClients()
    {
        Assert.Equal(typeof(Amazon.IotData.AmazonIotDataClient).Assembly.GetName().Version.ToString(), HttpClient.getVersion);
    }
}
