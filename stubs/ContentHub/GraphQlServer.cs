// Stand-in for the Content Hub GraphQL endpoint: a loopback HTTP server that answers the
// allM_PCM_ProductFamily query from a content file, read again for every request.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ContentHubStandIn;

/// <summary>
/// Unlike a real GraphQL endpoint, this stub does not run the query: any POST whose query text
/// contains allM_PCM_ProductFamily gets the whole content file back, read again for each request,
/// with only each family's products sorted by id, whatever fields or arguments the query selects.
/// </summary>
public sealed class GraphQlServer : IDisposable
{
    private readonly HttpListener listener = new();
    private readonly string token;
    private readonly string contentPath;

    public GraphQlServer(string url, string token, string contentPath)
    {
        this.token = token;
        this.contentPath = contentPath;
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(Serve);
    }

    public void Dispose() => listener.Close();

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }

            var (status, body) = Answer(context.Request);
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    private (int Status, string Body) Answer(HttpListenerRequest request)
    {
        if (request.HttpMethod != "POST")
            return (405, Errors("Only POST is served"));
        if (request.Headers["X-GQL-Token"] != token)
            return (401, Errors("The X-GQL-Token header does not hold a valid token"));

        string? query;
        try
        {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            query = JsonNode.Parse(reader.ReadToEnd())?["query"]?.GetValue<string>();
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException)
        {
            return (400, Errors("The body is not a GraphQL request: " + e.Message));
        }
        if (query == null || !query.Contains("allM_PCM_ProductFamily"))
            return (400, Errors("The query does not ask for allM_PCM_ProductFamily"));

        JsonArray families;
        try
        {
            families = JsonNode.Parse(File.ReadAllText(contentPath))!.AsArray();
        }
        catch (Exception e) when (e is IOException or JsonException or InvalidOperationException)
        {
            return (500, Errors("The content file can't be read as a list of families: " + e.Message));
        }
        foreach (var family in families)
        {
            // The query asks for each family's products with orderBy: ID_ASC.
            if (family?["pCMProductFamilyToProduct"]?["results"] is not JsonArray products)
                continue;
            var ordered = products.OrderBy(p => (string?)p?["id"], StringComparer.Ordinal).ToList();
            products.Clear();
            ordered.ForEach(products.Add);
        }
        var data = new JsonObject {["allM_PCM_ProductFamily"] = new JsonObject {["results"] = families}};
        return (200, new JsonObject {["data"] = data}.ToJsonString());
    }

    private static string Errors(string message) =>
        new JsonObject {["errors"] = new JsonArray(new JsonObject {["message"] = message})}.ToJsonString();
}
