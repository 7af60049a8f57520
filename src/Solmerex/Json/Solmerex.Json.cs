/*
 * Newtonsoft.Json classes that model the GraphQL reply. JsonData wraps data, which wraps
 * allM_PCM_ProductFamily, whose results are families. Each family carries localized descriptions,
 * a product connection and a master-asset connection, and each asset in turn carries public links.
 * JsonProperty attributes bind every property to its exact JSON member name, so the attribute
 * strings, not the C# names, must match the query's fields. FromJson and ToJson share the settings
 * held in Converter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Solmerex.Json
{
    public class AllMPcmProductFamily
    {
        [JsonProperty("results")]
        public List<AllMPcmProductFamilyResult> Results { get; set; }
    }

    public class AllMPcmProductFamilyResult
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("productFamilyName")]
        public string ProductFamilyName { get; set; }

        [JsonProperty("productFamilyShortDescription")]
        public ProductDescription ProductFamilyShortDescription { get; set; }

        [JsonProperty("productFamilyLongDescription")]
        public ProductDescription ProductFamilyLongDescription { get; set; }

        [JsonProperty("pCMProductFamilyToProduct")]
        public PCmProductFamilyToProduct PCmProductFamilyToProduct { get; set; }

        /// <summary>
        /// The family's master-asset connection reuses the product's asset type, because both have
        /// the same total/results shape.
        /// </summary>
        [JsonProperty("pCMProductFamilyToMasterAsset")]
        public PCmProductToMasterAsset PCmProductFamilyToMasterAsset { get; set; }
    }

    public class AssetToPublicLink
    {
        [JsonProperty("total")]
        public long Total { get; set; }

        [JsonProperty("results")]
        public List<AssetToPublicLinkResult> Results { get; set; }
    }

    public class AssetToPublicLinkResult
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("relativeUrl")]
        public string RelativeUrl { get; set; }

        [JsonProperty("versionHash")]
        public string VersionHash { get; set; }

        [JsonProperty("resource")]
        public string Resource { get; set; }
    }

    internal static class Converter
    {
        /// <summary>
        /// Ignore treats $id, $ref and $type as ordinary members, which bind to nothing here.
        /// DateParseHandling.None keeps date-like text as strings. The converter would read ISO
        /// dates without an offset as UTC into any DateTime property.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters = {
            new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
        },
        };
    }

    public class Data
    {
        [JsonProperty("allM_PCM_ProductFamily")]
        public AllMPcmProductFamily AllMPcmProductFamily { get; set; }
    }

    public class JsonData
    {
        [JsonProperty("data")]
        public Data Data { get; set; }

        /// <summary>
        /// JSON members with no matching property are skipped, and absent ones leave their property
        /// null. The JSON literal null yields a null JsonData.
        /// </summary>
        public static JsonData FromJson(string json) => JsonConvert.DeserializeObject<JsonData>(json, Solmerex.Json.Converter.Settings);
    }

    public class PCmProductFamilyToMasterAssetResult
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("assetToPublicLink")]
        public AssetToPublicLink AssetToPublicLink { get; set; }
    }

    public class PCmProductFamilyToProduct
    {
        [JsonProperty("total")]
        public long Total { get; set; }

        [JsonProperty("results")]
        public List<PCmProductFamilyToProductResult> Results { get; set; }
    }

    public class PCmProductFamilyToProductResult
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("productName")]
        public string ProductName { get; set; }

        [JsonProperty("productNumber")]
        public string ProductNumber { get; set; }

        /// <summary>
        /// The price is kept as text, and the importer writes it into the Price field as it is.
        /// </summary>
        [JsonProperty("productPrice")]
        public string ProductPrice { get; set; }

        [JsonProperty("productShortDescription")]
        public ProductDescription ProductShortDescription { get; set; }

        [JsonProperty("productLongDescription")]
        public ProductDescription ProductLongDescription { get; set; }

        [JsonProperty("pCMProductToMasterAsset")]
        public PCmProductToMasterAsset PCmProductToMasterAsset { get; set; }
    }

    public class PCmProductToMasterAsset
    {
        [JsonProperty("total")]
        public long Total { get; set; }

        [JsonProperty("results")]
        public List<PCmProductFamilyToMasterAssetResult> Results { get; set; }
    }

    public class ProductDescription
    {
        /// <summary>
        /// The attribute is needed because the JSON member name "en-US" contains a hyphen. Only
        /// this locale is mapped.
        /// </summary>
        [JsonProperty("en-US")]
        public string EnUs { get; set; }
    }

    public static class Serialize
    {
        /// <summary>
        /// Extension method that serializes back to JSON with the same shared settings FromJson
        /// uses.
        /// </summary>
        public static string ToJson(this JsonData self) => JsonConvert.SerializeObject(self, Solmerex.Json.Converter.Settings);
    }
}
