/*
 * Polls a product-info JSON document on the CDN and tells KotrContext when the product enters or
 * leaves maintenance. Start builds the URL once and launches UpdateVersion. UpdateVersion fetches
 * the document and passes successful replies to CheckMaintenance. It then waits 20 seconds and
 * starts a fresh copy of itself, so polling continues for the life of the client singleton.
 * CheckMaintenance treats status 0 as maintenance and notifies only when the state changes.
 */
using System;
using System.Collections;
using Belvevik.Kotr.Context;
using Belvevik.Lumberjack;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    public class MaintenanceManager
    {
        private bool _inMaintenance;

        /// <summary>
        /// Relative path appended to the CDN URL; InfoUrl holds the full result, so "cdn" gives
        /// "cdn/v1/products/1".
        /// </summary>
        private String _infoUrl = "v1/products/1";
        public string InfoUrl { get; set; }

        public MaintenanceManager()
        {
            
        }


        /// <summary>
        /// Requires the class to be set as a instance of monobehavior so that we can call
        /// the coroutine method besides needing the class that called it to be a monobehavior.
        /// </summary>
        public void Start(string cdnUrl)
        {
            // A non-empty InfoUrl means polling has already started, so repeated calls do not
            // launch extra polling loops.
            if (!string.IsNullOrEmpty(InfoUrl))
            {
                Logger.LogUi(LogLevel.VERBOSE, "Maintenance Mananger already running, ignoring.");
                return;
            }

            InfoUrl = cdnUrl + "/" + _infoUrl;
            Logger.LogUi(LogLevel.VERBOSE, "using InfoUrl: " + InfoUrl);
            ClientSingleton.Instance.StartCoroutine(UpdateVersion());

        }


        /// <summary>
        /// Get latest version number from CDN
        /// </summary>
        private IEnumerator UpdateVersion()
        {
            // Waits in one-second steps while InfoUrl is empty.
            while (string.IsNullOrEmpty(InfoUrl))
            {
                yield return new WaitForSeconds(1.0f);
            }

            using (var www = new WWW(InfoUrl))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    CheckMaintenance(www.text);
                }
                else
                {
                    Logger.LogUi(LogLevel.ERROR, "MaintenanceManager::UpdateVersion Error:" + www.error);
                }
            }

            yield return new WaitForSeconds(20f);
            // Each cycle ends by starting a new coroutine instead of looping, so a failed download
            // only skips one check.
            ClientSingleton.Instance.StartCoroutine(UpdateVersion());
        }

        public void CheckMaintenance(string info)
        {
            JsonNode node = new JsonNode(info);
            ProductInfo productInfo = ProductInfo.FromJson(node["product"]);

            // _inMaintenance starts false, so a first non-zero status sends nothing and a first
            // zero status sends one notice carrying the product's message.
            if(productInfo.Status == 0)
            {
                if (!_inMaintenance)
                {
                    // notify maintenance
                    _inMaintenance = true;
                    Logger.LogUi(LogLevel.VERBOSE, "Server in Maintenance");
                    KotrContext.Instance.NotifyMaintenance(true, productInfo.Message);
                }
            }
            else
            {

                if (_inMaintenance)
                {
                    KotrContext.Instance.NotifyMaintenance(false, string.Empty);
                }

                _inMaintenance = false;
            }


        }
    }

    public class ProductInfo
    {
        public string Code { get; protected set; }
        public int DefaultInstanceId { get; protected set; }
        public string Name { get; protected set; }
        public int ProductId { get; protected set; }
        public int Status { get; protected set; }
        public string Message { get; protected set; }

        /// <summary>
        /// Reads six fields by key through the JsonNode indexer. Code, name and message come from
        /// .str, while the ids and status come from .i.
        /// </summary>
        public static ProductInfo FromJson(JsonNode json)
        {
            return new ProductInfo
            {
                Code = json["code"].str,
                DefaultInstanceId = json["default_instance_id"].i,
                Name = json["name"].str,
                ProductId = json["product_id"].i,
                Status = json["status"].i,
                Message = json["message"].str
            };
        }
    }
}
