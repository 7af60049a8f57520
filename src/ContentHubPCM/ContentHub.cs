/*
 * Sends one GraphQL POST to the endpoint at the given URI, asking for product families with their
 * products and the public links of their master assets, and deserializes the reply into the
 * JsonData model. The request is sent and read by blocking on Result, so the method returns only
 * once the whole body has arrived. A failed send therefore surfaces wrapped in an
 * AggregateException rather than as the original exception.
 */
using Solmerex.Json;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace ContentHubPCM
{
    public class ContentHub
    {
        /// <summary>
        /// uriString becomes the client's BaseAddress, and the request below sets no RequestUri, so
        /// the POST goes to that address itself. xGqlToken is sent unchanged as the X-GQL-Token
        /// header.
        /// </summary>
        public static JsonData GetAllProductFamilies(string uriString, string xGqlToken)
        {
            var httpClient = new HttpClient {BaseAddress = new Uri(uriString)};

            // Default headers go on every request this client sends, and this client sends exactly
            // one.
            httpClient.DefaultRequestHeaders.Add("User-Agent", "Sitecore XP Platform");
            httpClient.DefaultRequestHeaders.Add("X-GQL-Token", xGqlToken);
            // Anonymous object that serializes to the usual GraphQL request shape. operationName
            // must match the name declared in the query text, and variables is an empty object
            // because the query takes no parameters. Products are requested with orderBy ID_ASC,
            // so each family's product list arrives in ascending id order.
            var requestBody = new
            {
                operationName = "getallprodfamilies",
                query = @"query getallprodfamilies {
                              allM_PCM_ProductFamily {
                                results {
                                  id
                                  productFamilyName
                                  productFamilyShortDescription
                                  productFamilyLongDescription
                                  pCMProductFamilyToMasterAsset {
                                    total
                                    results {
                                      id
                                      assetToPublicLink {
                                        total
                                        results {
                                          id
                                          relativeUrl
                                          versionHash
                                          resource
                                        }
                                      }
                                    }
                                  }

                                  pCMProductFamilyToProduct(orderBy: ID_ASC) {
                                    total
                                    results {
                                      id
                                      productName
                                      productNumber
                                      productPrice
                                      productShortDescription
                                      productLongDescription
                                      pCMProductToMasterAsset {
                                        total
                                        results {
                                          id
                                          assetToPublicLink {
                                            total
                                            results {
                                              id
                                              relativeUrl
                                              versionHash
                                              resource
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                            ",
                variables = new {}
            };

            // The body is UTF-8 JSON with content type application/json.
            var myReqMsg = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                Content = new StringContent(JsonConvert.SerializeObject(requestBody), Encoding.UTF8, "application/json")
            };

            // The stacked using blocks dispose the response, task, request and client in reverse
            // order once the body has been read.
            using (httpClient)
            using (myReqMsg)
            using (Task<HttpResponseMessage> response = httpClient.SendAsync(myReqMsg))
            using (response.Result)
            {
                // The body is read whatever the HTTP status. A reply without a data member still
                // deserializes, but with Data left null.
                var responseBody = response.Result.Content.ReadAsStringAsync().Result;
                return JsonData.FromJson(responseBody);
            }
        }
    }
}
