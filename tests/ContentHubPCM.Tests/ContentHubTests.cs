using System.Linq;
using Xunit;
using static ContentHubPCM.Tests.ContentHubEndpoint;

namespace ContentHubPCM.Tests
{
    public class ContentHubTests
    {
        [Fact]
        public void GetAllProductFamiliesReturnsTheHubsFamiliesWithProductsInIdOrder()
        {
            using var endpoint = new ContentHubEndpoint(
                Family("F1", "Pumps", "pumps.jpg", Product("P2", "Pump 2", "20", null), Product("P1", "Pump 1", null, "p1.jpg")),
                Family("F2", "Valves", null));

            var families = ContentHub.GetAllProductFamilies(endpoint.Url, Token).Data.AllMPcmProductFamily.Results;

            Assert.Equal(new[] {"F1", "F2"}, families.Select(f => f.Id));
            Assert.Equal(new[] {"P1", "P2"}, families[0].PCmProductFamilyToProduct.Results.Select(p => p.Id));
            Assert.Equal(new[] {"Pump 1", "Pump 2"}, families[0].PCmProductFamilyToProduct.Results.Select(p => p.ProductName));
            // F2 is built with no products.
            Assert.Empty(families[1].PCmProductFamilyToProduct.Results);
        }
    }
}
