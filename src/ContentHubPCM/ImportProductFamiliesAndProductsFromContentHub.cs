/*
 * Runs as a scheduled command that mirrors product families and their products from the GraphQL
 * source into the content tree under the first item passed in. The endpoint URI, token and asset
 * URL prefix are read from fields on that root item, and the data is fetched once through
 * ContentHub.GetAllProductFamilies. Each family and product is matched to an existing child by its
 * "Content Hub ID" field, or created when no match exists, and its fields are then overwritten. A
 * second pass deletes family items whose ID no longer appears in the fetched data, and product
 * items missing from their family's list. Any exception stops the run and is logged, not rethrown.
 */
using System;
using System.Linq;
using Solmerex.Json;
using Sitecore.Data;
using Sitecore.Data.Items;
using Sitecore.Diagnostics;
using Sitecore.Tasks;

namespace ContentHubPCM
{
    public class ImportProductFamiliesAndProductsFromContentHub
    {
        /// <summary>
        /// Only the first element of items is used. If the array is empty, nothing is synced, but
        /// the schedule name is still logged.
        /// </summary>
        public void Execute(Item[] items, CommandItem commandItem, ScheduleItem scheduleItem)
        {
            
            Log.Info("Started - Inside - Execute Scheduled Task", this);
            try
            {
                var rootItem = items.FirstOrDefault();
                if (rootItem != null)
                {
                    Log.Info("Inside - Execute Scheduled Task - Root Item " + rootItem.Name, this);

                    var uriString = rootItem.Fields["Uri String"].Value;
                    Log.Info("Inside - Execute Scheduled Task - using Uri String:" + uriString, this);

                    var graphQlToken = rootItem.Fields["Graph QL Token"].Value;
                    // Only the fact that a token is in use is logged, never its value.
                    Log.Info("Inside - Execute Scheduled Task - using Graph QL Token", this);

                    // This prefix is prepended to each relative asset URL when building the src of
                    // an image field.
                    var assetUrlPrefix = rootItem.Fields["Asset Url Prefix"].Value;
                    Log.Info("Inside - Execute Scheduled Task - using Asset Url Prefix:" + assetUrlPrefix, this);


                    var jsonData = ContentHub.GetAllProductFamilies(uriString, graphQlToken);
                    // If the reply has no data, this chain throws, and the catch below ends the
                    // run before any item is changed.
                    var chProductFamilies = jsonData.Data.AllMPcmProductFamily.Results;
                    Log.Info("Inside - Execute Scheduled Task - # Product Families From CH " + chProductFamilies.Count, this);

                    foreach (var productFamily in chProductFamilies)
                    {
                        // Looks among the root's direct children only; if two children share an
                        // ID, the first one wins. With no match, a new child is added under a
                        // valid name derived from the family name, using the template with this
                        // ID. The null check below covers Add returning null.
                        var productFamilyItem = rootItem.GetChildren().FirstOrDefault(e =>
                                                    e.Fields["Content Hub ID"].Value == productFamily.Id) ??
                                                rootItem.Add(
                                                    ItemUtil.ProposeValidItemName(productFamily.ProductFamilyName),
                                                    new TemplateID(
                                                        new ID("{0B906B85-E05F-46E0-B1FA-E6B270F7A4E4}")));

                        if (productFamilyItem != null)
                        {
                            // The writes sit between BeginEdit and EndEdit. Writing Content Hub ID
                            // on a new item is what lets the next run find it instead of creating
                            // a duplicate.
                            productFamilyItem.Editing.BeginEdit();
                            productFamilyItem.Fields["Content Hub ID"].Value = productFamily.Id;
                            productFamilyItem.Fields["Product Family Name"].Value = productFamily.ProductFamilyName;
                            // Both description objects must be present. A null one throws here,
                            // and the outer catch ends the run with later families unprocessed.
                            productFamilyItem.Fields["Long Description"].Value =
                                productFamily.ProductFamilyLongDescription.EnUs;
                            productFamilyItem.Fields["Short Description"].Value =
                                productFamily.ProductFamilyShortDescription.EnUs;

                            // Takes the first master asset and that asset's first public link. An
                            // empty list yields null through ?. and the image is skipped. Example:
                            // a family with two assets uses the first asset's first link only.
                            var masterAssetUrl = productFamily.PCmProductFamilyToMasterAsset.Results.FirstOrDefault()
                                ?.AssetToPublicLink.Results.FirstOrDefault()?.RelativeUrl;

                            // When there is no URL, the Image field is left as it was, not
                            // cleared.
                            if (!string.IsNullOrEmpty(masterAssetUrl))
                            {
                                // Builds the image field XML with src set to the prefix joined to
                                // the relative URL. For example, prefix "P" and relativeUrl "r"
                                // give src "Pr".
                                productFamilyItem.Fields["Image"].Value =
                                    "<image stylelabs-content-type=\"Image\" mediaid=\"\" src=\"" + assetUrlPrefix +
                                    masterAssetUrl +
                                    "\" alt=\" \" thumbnailsrc=\"https://contenthub.example/api/public/content/" +
                                    masterAssetUrl + "\" />";
                            }

                            // The family is saved before its products are processed, so a later
                            // failure in a product does not undo the family's changes.
                            productFamilyItem.Editing.EndEdit();

                            var products = productFamily.PCmProductFamilyToProduct.Results;
                            Log.Info("Inside - Execute Scheduled Task - # Products in Product Family (" +
                                     productFamily.ProductFamilyName + ") from CH " + products.Count, this);
                            foreach (var product in products)
                            {
                                // Matching and creation work as for families, but are scoped to
                                // this family's children and use the product template ID.
                                var productItem = productFamilyItem.GetChildren().FirstOrDefault(e =>
                                                      e.Fields["Content Hub ID"].Value == product.Id) ??
                                                  productFamilyItem.Add(
                                                      ItemUtil.ProposeValidItemName(product.ProductName),
                                                      new TemplateID(
                                                          new ID("{6A999295-3954-4F1D-AA3D-60B09D443F9D}")));

                                if (productItem != null)
                                {
                                    productItem.Editing.BeginEdit();
                                    productItem.Fields["Content Hub ID"].Value = product.Id;
                                    productItem.Fields["Product Name"].Value = product.ProductName;
                                    productItem.Fields["Product Number"].Value = product.ProductNumber;
                                    productItem.Fields["Long Description"].Value =
                                        product.ProductLongDescription.EnUs;
                                    productItem.Fields["Short Description"].Value =
                                        product.ProductShortDescription.EnUs;
                                    // A null price is stored as "0". An empty string is stored as
                                    // it is.
                                    productItem.Fields["Price"].Value =
                                        product.ProductPrice != null ? product.ProductPrice : "0";

                                    // Reassigned for every product, so a product without an asset
                                    // gets null here rather than the family's URL or the previous
                                    // product's URL.
                                    masterAssetUrl = product.PCmProductToMasterAsset.Results.FirstOrDefault()?.AssetToPublicLink.Results
                                        .FirstOrDefault()?.RelativeUrl;
                                    if (!string.IsNullOrEmpty(masterAssetUrl))
                                    {
                                        productItem.Fields["Image"].Value =
                                            "<image stylelabs-content-type=\"Image\" mediaid=\"\" src=\"" + assetUrlPrefix +
                                            masterAssetUrl +
                                            "\" alt=\" \" thumbnailsrc=\"https://contenthub.example/api/public/content/" +
                                            masterAssetUrl + "\" />";
                                    }

                                    productItem.Editing.EndEdit();
                                }
                                else
                                {
                                    Log.Info("Inside - Executed Scheduled Task - Product item is NULL for Product ID:" + product.Id, this);
                                }
                            }
                        }
                        else
                        {
                            Log.Info("Inside - Execute Scheduled Task - Product Family item is NULL for Product Family ID: " + productFamily.Id, this);
                        }
                    }

                    // ToList takes a fixed copy of the children, so the deletions inside the loop
                    // do not change the sequence being iterated.
                    foreach (var productFamilyItem in rootItem.GetChildren().ToList())
                    {
                        // Any child whose Content Hub ID matches no fetched family Id is deleted,
                        // whatever its template.
                        if (!chProductFamilies.Exists(e => e.Id == productFamilyItem.Fields["Content Hub ID"].Value))
                        {
                            Log.Info("Inside - Execute Scheduled Task - deleting product Family item with id: " + productFamilyItem.ID, this);
                            productFamilyItem.Delete();
                            Log.Info("Inside - Execute Scheduled Task - Deleted product Family item with id: " + productFamilyItem.ID, this);
                        }
                        else
                        {
                            foreach (var productItem in productFamilyItem.GetChildren().ToList())
                            {
                                Log.Info("Inside - Execute Scheduled Task - deleting product item with id: " + productItem.ID, this);
                                // This branch runs only when Exists found the family, so Single
                                // finds at least one match. It throws if two fetched families
                                // share that Id. The lookup is repeated for each product item: a
                                // family with three product items runs it three times.
                                if (!chProductFamilies
                                    .Single(e => e.Id == productFamilyItem.Fields["Content Hub ID"].Value)
                                    .PCmProductFamilyToProduct.Results
                                    .Exists(e => e.Id == productItem.Fields["Content Hub ID"].Value))
                                {
                                    productItem.Delete();
                                }
                                Log.Info("Inside - Execute Scheduled Task - Deleted product item with id: " + productItem.ID, this);
                            }
                        }
                    }
                }

                // Reached after a successful sync and also when there was no root item.
                Log.Info("Inside - Execute Scheduled Task: " + scheduleItem.Name, this);
            }
            catch (Exception ex)
            {
                // The inner exception is logged where there is one (a failed request comes as an
                // AggregateException), else the exception itself.
                Log.Error("Scheduler Exception: " + (ex.InnerException ?? ex).Message, this);
            }

            // Logged after both success and a caught failure.
            Log.Info("Ended - Inside - Execute Scheduled Task", this);
        }
    }
}
