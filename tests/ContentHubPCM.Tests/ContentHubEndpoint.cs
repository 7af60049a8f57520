using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ContentHubStandIn;

namespace ContentHubPCM.Tests
{
    // The Content Hub stand-in on a free loopback port, serving a content file that the test writes.
    internal sealed class ContentHubEndpoint : IDisposable
    {
        public const string Token = "test-token";
        private readonly GraphQlServer server;

        public ContentHubEndpoint(params string[] families)
        {
            Write(families);
            // Port 0 lets the system pick a free port; the probe is stopped so that the server can
            // listen on that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/api/graphql/v1/";
            probe.Stop();
            server = new GraphQlServer(Url, Token, ContentPath);
        }

        /// <summary>
        /// The initializer runs before the constructor body, so Write already has a file path to
        /// fill.
        /// </summary>
        public string ContentPath { get; } = Path.GetTempFileName();

        public string Url { get; }

        public void Write(params string[] families) => File.WriteAllText(ContentPath, "[" + string.Join(",", families) + "]");

        public void Dispose()
        {
            server.Dispose();
            File.Delete(ContentPath);
        }

        /// <summary>
        /// A null assetUrl gives an empty asset list; the descriptions are the name followed by "
        /// short" or " long".
        /// </summary>
        public static string Family(string id, string name, string assetUrl, params string[] products) => $$"""
            {"id":"{{id}}","productFamilyName":"{{name}}","productFamilyShortDescription":{"en-US":"{{name}} short"},
             "productFamilyLongDescription":{"en-US":"{{name}} long"},"pCMProductFamilyToMasterAsset":{{Assets(assetUrl)}},
             "pCMProductFamilyToProduct":{"total":{{products.Length}},"results":[{{string.Join(",", products)}}]} }
            """;

        /// <summary>
        /// A null price leaves productPrice out of the JSON; productNumber is always the id
        /// followed by "-no".
        /// </summary>
        public static string Product(string id, string name, string price, string assetUrl) => $$"""
            {"id":"{{id}}","productName":"{{name}}","productNumber":"{{id}}-no",{{(price == null ? "" : $"\"productPrice\":\"{price}\",")}}
             "productShortDescription":{"en-US":"{{name}} short"},"productLongDescription":{"en-US":"{{name}} long"},
             "pCMProductToMasterAsset":{{Assets(assetUrl)}}}
            """;

        private static string Assets(string url) => url == null ? """{"total":0,"results":[]}""" : $$"""
            {"total":1,"results":[{"id":"asset","assetToPublicLink":{"total":1,"results":[
             {"id":"link","relativeUrl":"{{url}}","versionHash":"v1","resource":"downloadOriginal"}]} }]}
            """;
    }
}
