using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sitecore.Data.Items;
using Sitecore.Tasks;
using Xunit;
using static ContentHubPCM.Tests.ContentHubEndpoint;

namespace ContentHubPCM.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// The braced upper-case form that the ID stub's ToString gives, so these compare with
        /// TemplateID.ToString().
        /// </summary>
        private const string FamilyTemplate = "{0B906B85-E05F-46E0-B1FA-E6B270F7A4E4}";
        private const string ProductTemplate = "{6A999295-3954-4F1D-AA3D-60B09D443F9D}";

        [Fact]
        public void ImportMakesAnItemPerFamilyAndProductWithTheirFields()
        {
            using var endpoint = new ContentHubEndpoint(
                Family("F1", "Pumps", "pumps.jpg", Product("P1", "Pump 1", "10.50", "p1.jpg"), Product("P2", "Pump 2", null, null)),
                Family("F2", "Valves", null));
            var root = Root(endpoint.Url, Token);

            Execute(root);

            var families = root.GetChildren();
            Assert.Equal(new[] {"Pumps", "Valves"}, families.Select(f => f.Name));
            Assert.All(families, f => Assert.Equal(FamilyTemplate, f.TemplateID.ToString()));
            Assert.Equal(new Dictionary<string, string>
            {
                ["Content Hub ID"] = "F1", ["Product Family Name"] = "Pumps", ["Long Description"] = "Pumps long",
                ["Short Description"] = "Pumps short", ["Image"] = Image("pumps.jpg")
            }, Fields(families[0]));
            // Fields lists only the fields that were set, so a family with no asset gets no Image
            // field at all.
            Assert.False(Fields(families[1]).ContainsKey("Image"));
            Assert.Empty(families[1].GetChildren());

            var products = families[0].GetChildren();
            Assert.Equal(new[] {"Pump 1", "Pump 2"}, products.Select(p => p.Name));
            Assert.All(products, p => Assert.Equal(ProductTemplate, p.TemplateID.ToString()));
            Assert.Equal(new Dictionary<string, string>
            {
                ["Content Hub ID"] = "P1", ["Product Name"] = "Pump 1", ["Product Number"] = "P1-no",
                ["Long Description"] = "Pump 1 long", ["Short Description"] = "Pump 1 short", ["Price"] = "10.50",
                ["Image"] = Image("p1.jpg")
            }, Fields(products[0]));
            // P2 has no productPrice in its JSON, and the task stores "0" for it.
            Assert.Equal("0", products[1].Fields["Price"].Value);
            Assert.False(Fields(products[1]).ContainsKey("Image"));
        }

        [Fact]
        public void ASecondRunUpdatesRenamedItemsAndDeletesWhatTheHubNoLongerHas()
        {
            using var endpoint = new ContentHubEndpoint(
                Family("F1", "Pumps", null, Product("P1", "Pump 1", "1", null), Product("P2", "Pump 2", "2", null)),
                Family("F2", "Valves", null, Product("V1", "Valve 1", "3", null)));
            var root = Root(endpoint.Url, Token);
            Execute(root);
            var pumps = root.GetChildren()[0];
            var pump1 = pumps.GetChildren()[0];
            // An item under the root that the hub does not hold; the single child left after the
            // second run shows that it is deleted as well.
            root.Add("Made by hand", new Sitecore.Data.TemplateID(new Sitecore.Data.ID(FamilyTemplate)));

            // The new content renames F1, drops P2 and drops F2.
            endpoint.Write(Family("F1", "Water pumps", null, Product("P1", "Pump 1", "1", null)));
            Execute(root);

            var family = Assert.Single(root.GetChildren());
            // Assert.Same shows that the family and product items are kept and updated in place,
            // not made again.
            Assert.Same(pumps, family);
            Assert.Equal("Water pumps", family.Fields["Product Family Name"].Value);
            Assert.Same(pump1, Assert.Single(family.GetChildren()));
        }

        [Fact]
        public void ErrorPathsEndTheRunAndLogWhatTheCodeLogs()
        {
            // With no items the task still logs its start and end lines, naming the schedule.
            var noItems = Execute();
            Assert.Contains("INFO Inside - Execute Scheduled Task: Import schedule", noItems);
            Assert.Contains("INFO Ended - Inside - Execute Scheduled Task", noItems);

            string url;
            using (var endpoint = new ContentHubEndpoint(Family("F1", "Pumps", null)))
            {
                var wrongToken = Root(endpoint.Url, "wrong-token");
                var log = Execute(wrongToken);
                Assert.Empty(wrongToken.GetChildren());
                Assert.Contains("ERROR Scheduler Exception: Object reference not set", log);
                Assert.Contains("INFO Ended - Inside - Execute Scheduled Task", log);
                url = endpoint.Url;
            }

            // The endpoint has been disposed, so nothing listens at this URL and the request
            // fails.
            var unreachable = Root(url, Token);
            Assert.Contains("ERROR Scheduler Exception: ", Execute(unreachable));
            Assert.Empty(unreachable.GetChildren());
        }

        private static Item Root(string url, string token)
        {
            var root = new Item("Products");
            root.Fields["Uri String"].Value = url;
            root.Fields["Graph QL Token"].Value = token;
            // Image builds its expected src from this prefix.
            root.Fields["Asset Url Prefix"].Value = "https://cdn.example/";
            return root;
        }

        // Runs the task as Sitecore's scheduler does and returns what it logged.
        private static string Execute(params Item[] items)
        {
            // The Log stub writes to standard output, so the output is swapped for a StringWriter
            // and restored in finally even if Execute throws.
            var output = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                new ImportProductFamiliesAndProductsFromContentHub().Execute(items,
                    new CommandItem(new Item("Import command")), new ScheduleItem(new Item("Import schedule")));
            }
            finally
            {
                Console.SetOut(output);
            }
            return log.ToString();
        }

        private static Dictionary<string, string> Fields(Item item) => item.Fields.ToDictionary(f => f.Name, f => f.Value);

        /// <summary>
        /// The expected Image field markup: src joins the root's Asset Url Prefix with the url,
        /// thumbnailsrc uses a fixed host, and mediaid stays empty.
        /// </summary>
        private static string Image(string url) => "<image stylelabs-content-type=\"Image\" mediaid=\"\" src=\"https://cdn.example/" +
            url + "\" alt=\" \" thumbnailsrc=\"https://contenthub.example/api/public/content/" + url + "\" />";
    }
}
