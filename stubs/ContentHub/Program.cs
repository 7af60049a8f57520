// Stand-in for the Content Hub GraphQL endpoint.
// Usage: ContentHubStandIn <content file> <token> [url, default http://127.0.0.1:5080/api/graphql/v1/]
using ContentHubStandIn;

if (args.Length < 2)
{
    Console.Error.WriteLine("Usage: ContentHubStandIn <content file> <token> [url]");
    return 2;
}

var url = args.Length > 2 ? args[2] : "http://127.0.0.1:5080/api/graphql/v1/";
if (!new Uri(url).IsLoopback)
{
    Console.Error.WriteLine("The stand-in serves loopback addresses only: " + url);
    return 2;
}

using var server = new GraphQlServer(url, args[1], Path.GetFullPath(args[0]));
Console.WriteLine("Content Hub stand-in serving " + args[0] + " at " + url);
Thread.Sleep(Timeout.Infinite);
return 0;
