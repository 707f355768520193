/*
 * Publishes a command-line message to a command-line topic through the HTTP client, then prints a
 * confirmation.
 */
#:project ../src/AWSIoTHttpClient.csproj
// 使い方: dotnet run examples/publish.cs -- ENDPOINT TOPIC MESSAGE [PROXY]
using IoTClient = AWSIoTHttpClient.HttpClient;

var endpoint = new Uri(args[0]);
// With no fourth argument, the endpoint itself is passed as the proxy.
var proxy = args.Length > 3 ? new Uri(args[3]) : endpoint;
using var client = new IoTClient("accessKey", "secretKey", endpoint, proxy, TimeSpan.FromSeconds(10));
client.Publish(args[2], args[1], 1);
Console.WriteLine($"Published '{args[2]}' to {args[1]}");
