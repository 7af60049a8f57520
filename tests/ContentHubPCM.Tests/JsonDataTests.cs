/*
 * Checks that JsonData.FromJson reads a full GraphQL answer into its typed model and that ToJson
 * writes back JSON that reads the same.
 */
using Solmerex.Json;
using Xunit;

namespace ContentHubPCM.Tests
{
    public class JsonDataTests
    {
        /// <summary>
        /// One family with one asset public link and one product whose asset list is empty, so both
        /// filled and empty results are read.
        /// </summary>
        private const string Answer = @"{""data"":{""allM_PCM_ProductFamily"":{""results"":[{
            ""id"":""F1"",""productFamilyName"":""Pumps"",
            ""productFamilyShortDescription"":{""en-US"":""Short""},
            ""productFamilyLongDescription"":{""en-US"":""Long""},
            ""pCMProductFamilyToMasterAsset"":{""total"":1,""results"":[{""id"":""A1"",
                ""assetToPublicLink"":{""total"":1,""results"":[{""id"":""L1"",""relativeUrl"":""pumps.jpg"",
                    ""versionHash"":""h1"",""resource"":""downloadOriginal""}]}}]},
            ""pCMProductFamilyToProduct"":{""total"":1,""results"":[{""id"":""P1"",""productName"":""Pump 1"",
                ""productNumber"":""N1"",""productPrice"":""9.50"",
                ""productShortDescription"":{""en-US"":""PS""},""productLongDescription"":{""en-US"":""PL""},
                ""pCMProductToMasterAsset"":{""total"":0,""results"":[]}}]}}]}}}";

        [Fact]
        public void FromJsonReadsTheAnswerAndToJsonWritesItBack()
        {
            // The same asserts run on the parsed answer and on that answer written with ToJson and
            // parsed again, so a round trip must keep every checked value.
            foreach (var data in new[] {JsonData.FromJson(Answer), JsonData.FromJson(JsonData.FromJson(Answer).ToJson())})
            {
                var family = Assert.Single(data.Data.AllMPcmProductFamily.Results);
                // A tuple compares several properties in one assert and shows all of them on
                // failure.
                Assert.Equal(("F1", "Pumps", "Short", "Long"), (family.Id, family.ProductFamilyName,
                    family.ProductFamilyShortDescription.EnUs, family.ProductFamilyLongDescription.EnUs));
                var link = Assert.Single(Assert.Single(family.PCmProductFamilyToMasterAsset.Results).AssetToPublicLink.Results);
                Assert.Equal(("L1", "pumps.jpg", "h1", "downloadOriginal"), (link.Id, link.RelativeUrl, link.VersionHash, link.Resource));
                var product = Assert.Single(family.PCmProductFamilyToProduct.Results);
                Assert.Equal(("P1", "Pump 1", "N1", "9.50", "PS", "PL"), (product.Id, product.ProductName, product.ProductNumber,
                    product.ProductPrice, product.ProductShortDescription.EnUs, product.ProductLongDescription.EnUs));
                // An empty results array must read as an empty list, not null, or Assert.Empty
                // would throw.
                Assert.Empty(product.PCmProductToMasterAsset.Results);
            }
        }
    }
}
