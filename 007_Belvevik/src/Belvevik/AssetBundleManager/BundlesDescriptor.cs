/*
 * Parses a JSON manifest that maps bundle names to download specs for a default variant and an
 * optional high-quality variant, and keeps the result with a cache size limit. FromJson builds one
 * Bundle per top-level key through QualitySpec.FromJson. Only a fully parsed manifest yields a
 * descriptor, and since the constructor is not public, FromJson is the way to create one.
 */
using Belvevik.Kotr.Events;
using System.Collections.Generic;

namespace Belvevik.AssetBundleManager
{
    public class BundlesDescriptor
    {
        public long MaxCacheSize { get; protected set; }
        public Dictionary<string, Bundle> Bundles { get; set; }

        BundlesDescriptor(Dictionary<string, Bundle> bundles, long maxCacheSize)
        {
            this.Bundles = bundles;
            this.MaxCacheSize = maxCacheSize;
        }

        public class QualitySpec
        {
            public string fileName;
            public int version;
            public uint crc;
            public int attemptCount;
            public bool deferred;

            /// <summary>
            /// Reads the five fields of one quality object: version and attemptCount from the
            /// node's integer value, crc from its unsigned value and deferred from its boolean
            /// value.
            /// </summary>
            public static QualitySpec FromJson(JsonNode json)
            {
                return new QualitySpec
                {
                    fileName = json.GetField("fileName").str,
                    version = json.GetField("version").i,
                    crc = json.GetField("crc").u,
                    attemptCount = json.GetField("attemptCount").i,
                    deferred = json.GetField("deferred").b
                };
            }
        }

        public class Bundle
        {
            public QualitySpec defaultQuality;
            public QualitySpec highQuality;
        }

        public static BundlesDescriptor FromJson(JsonNode json)
        {
            Dictionary<string, Bundle> bundleDictionary = new Dictionary<string, Bundle>();
            foreach (string key in json.keys)
            {
                try
                {
                    Bundle bundle = new Bundle();
                    bundle.defaultQuality = QualitySpec.FromJson(json.GetField(key).GetField("defaultQuality"));

                    // The high-quality spec is parsed only when the field both exists and has a
                    // value; otherwise highQuality stays null, which DownloadHighQuality treats as
                    // nothing to fetch.
                    if (json.GetField(key).HasField("highQuality") && json.GetField(key).HasFieldValue("highQuality"))
                    {
                        bundle.highQuality = QualitySpec.FromJson(json.GetField(key).GetField("highQuality"));
                    }

                    bundleDictionary.Add(key, bundle);
                }
                catch
                {
                    // A failure in any one entry discards the whole manifest: the full JSON is
                    // logged, a download error is reported, and null is returned rather than a
                    // partial descriptor.
                    var message = $"BundlesDescriptor FromJson exception for key: {key}";
                    Lumberjack.Logger.LogUi(Lumberjack.LogLevel.ERROR, $"{message}\nJSON:\n{json.ToString()}");
                    Startup.TriggerDownloadErrorInfo(Startup.DownloadIssueType.bundle_version_json_failed, message);
                    return null;
                }
            }

            // A fixed value that is not read from the JSON.
            long maxCacheSize = 1000000;

            return new BundlesDescriptor(bundleDictionary, maxCacheSize);
        }
    }
}
