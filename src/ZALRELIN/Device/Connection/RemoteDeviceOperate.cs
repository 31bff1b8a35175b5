/*
 * Talks to a remote device registry over form-encoded HTTP POST. GetDeviceFromRemote runs on the
 * caller's thread with a three-second timeout. It sends a node's VID, PID, manufacturer and
 * product, and turns a JSON reply into USBDeviceBaseInfo. ReportConnectSuccessDevice queues
 * ReportWorker on the thread pool, which posts one report per old hardware ID that yields both a
 * VID and a PID. Every request goes through PostData, which returns null on any failure or non-OK
 * status and logs the error under a message picked by the timeout flag.
 */
using System;
using System.Text;
using System.Threading;
using System.Net;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Interop;
using ZALRELIN.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZALRELIN.Device.Connection
{
    using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;

    /// <summary>
    /// Report and search connected devices from remote server.
    /// </summary>
    public static class RemoteDeviceOperate
    {
        /// <summary>
        /// Both URLs are rebuilt from the configured host on every access, so a host change in
        /// configuration takes effect on the next request.
        /// </summary>
        static string ReportUrl => "http://" + ZALRELIN.Configuration.BaseConfig.Instance.Servers.ConnectApiHost + "/api/report_device";
        static string FindDeviceUrl => "http://" + ZALRELIN.Configuration.BaseConfig.Instance.Servers.ConnectApiHost + "/api/find_device";

        /// <summary>
        /// Seconds, turned into milliseconds in PostData. Only lookups use it; reports run without
        /// an explicit timeout.
        /// </summary>
        const int timeout = 3; //3s

        /// <summary>
        /// Report connected device
        /// </summary>
        /// <param name="deviceInfo"></param>
        public static void ReportConnectSuccessDevice(IUSBDeviceBaseInfo deviceInfo)
        {
            IDeviceNodeInfo nodeInfo = deviceInfo != null ? deviceInfo.DeviceNode : null;
            // Devices whose node has a zero VID or PID are never reported.
            if (deviceInfo != null && nodeInfo != null && nodeInfo.VID > 0 && nodeInfo.PID > 0)
            {
                // Fire-and-forget: the caller does not wait, and PostData errors are only logged.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ReportWorker), deviceInfo);
            }
        }

        /// <summary>
        /// Find search device information from remote server
        /// </summary>
        /// <param name="nodeInfo">device node information</param>
        /// <returns>device information</returns>
        public static USBDeviceBaseInfo GetDeviceFromRemote(DeviceNodeInfo nodeInfo)
        {
            // The body begins with "&", and VID and PID are lowercase four-digit hex. Manufacturer
            // and product are URL-encoded, since they can contain spaces or "&".
            string param = string.Format("&vid={0}&pid={1}&manufacturer={2}&product={3}",
                nodeInfo.VID.ToString("x4"), nodeInfo.PID.ToString("x4"),
                HttpHelper.UrlEncode(nodeInfo.Manufacturer), HttpHelper.UrlEncode(nodeInfo.Product));
            // Synchronous, with the timeout. A null or empty result means the lookup failed or the
            // server did not answer 200.
            var result = PostData(FindDeviceUrl, param, true);
            if (!string.IsNullOrEmpty(result))
            {
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
                settings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
                // DateParseHandling.None keeps date-like values as plain strings rather than
                // turning them into DateTime.
                settings.DateParseHandling = DateParseHandling.None;
                JObject jObjAllResult = JsonConvert.DeserializeObject(result, settings) as JObject;
                if (jObjAllResult == null)
                {
                    return null;
                }

                // Only an "error" value that is a JSON object counts as a failure reply. An
                // "error" key holding null or a number does not stop parsing.
                if (jObjAllResult["error"] is JObject)
                {
                    return null;
                }

                JObject jData = jObjAllResult["data"] as JObject;

                if (jData != null)
                {
                    // The fourth constructor argument is always an empty string and the last is
                    // always false. The rest come straight from the "data" object.
                    return new USBDeviceBaseInfo(nodeInfo,
                        jData["common_name"].ToString(),
                        jData["manufacturer"].ToString(),
                        "",
                        jData["model"].ToString(),
                        ToMobilePlatformID(jData["os_type"].ToString()),
                        jData["smallicon"].ToString(),
                        jData["largeicon"].ToString(),
                        false);
                }
            }
            return null;
        }

        private static MobilePlatformID ToMobilePlatformID(string osType)
        {
            try
            {
                // Parsing ignores case, so "android" and "ANDROID" both match. It also accepts
                // numbers: "99" parses to 99, then fails the IsDefined check below and becomes
                // Unknown.
                var platform = (MobilePlatformID)Enum.Parse(typeof(MobilePlatformID), osType, true);
                if (Enum.IsDefined(typeof(MobilePlatformID), platform))
                {
                    return platform;
                }
                else
                {
                    return MobilePlatformID.Unknown;
                }

            }
            catch (Exception)
            {
                // Null, empty or unknown names make Enum.Parse throw, and all of them map to
                // Unknown.
                return MobilePlatformID.Unknown;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. VID and PID come from each of the node's old IDs,
        /// lowercased, not from its current VID and PID. An ID missing either one is skipped, so
        /// one device can send several reports.
        /// </summary>
        static void ReportWorker(object state)
        {
            IUSBDeviceBaseInfo deviceInfo = (IUSBDeviceBaseInfo)state;
            foreach(string id in deviceInfo.DeviceNode.OldIds)
            {
                string vid = DeviceHelper.GetVid(id).SafeToLower();
                string pid = DeviceHelper.GetPid(id).SafeToLower();
                if (!string.IsNullOrEmpty(vid) && !string.IsNullOrEmpty(pid))
                {
                    DoReport(vid, pid,
                        deviceInfo.OriginalManufacturer, deviceInfo.OriginalProduct,
                        deviceInfo.Model, deviceInfo.OSPlatform);
                }
            }
        }

        static string DoReport(string vid, string pid,
            string manufacturer, string product, string model, MobilePlatformID osplatform)
        {
            // Same layout as the lookup body, plus model and os_type. The platform is sent as its
            // enum name.
            string param = string.Format("&vid={0}&pid={1}&manufacturer={2}&product={3}&model={4}&os_type={5}",
                                          vid, pid,
                                          HttpHelper.UrlEncode(manufacturer), HttpHelper.UrlEncode(product),
                                          HttpHelper.UrlEncode(model), HttpHelper.UrlEncode(osplatform.ToString()));

            return PostData(ReportUrl, param, false);
        }

        /// <summary>
        /// Post data to special URL
        /// </summary>
        /// <param name="url">URL address</param>
        /// <param name="data">data</param>
        /// <returns>response data</returns>
        static string PostData(string url, string data, bool withTimeout)
        {
            // Every exception from building, writing or reading the request is caught, so callers
            // see only a null result.
            try
            {
                string responseData = null;

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";

                if (withTimeout)
                {
                    // Timeout covers GetRequestStream and GetResponse; without the flag, the
                    // default HttpWebRequest timeout applies.
                    req.Timeout = timeout * 1000; //1ms = 1s/1000
                }

                using (StreamWriter writer = new StreamWriter(req.GetRequestStream(), Encoding.UTF8))
                {
                    writer.Write(data);
                    writer.Flush();
                }
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    // A 200 response is read as UTF-8 text. Other statuses either reach here and
                    // leave null, or surface as a WebException caught below.
                    if (resp.StatusCode == HttpStatusCode.OK)
                    {
                        using (StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                        {
                            responseData = reader.ReadToEnd();
                        }
                    }
                }
                return responseData;
            }
            catch (Exception ex)
            {
                // The flag doubles as the operation type for the log: timed calls are lookups,
                // untimed calls are reports.
                if (withTimeout)
                {
                    Loger.Error("Find Device From Remote Error: ", ex.Message);
                }
                else
                {
                    Loger.Error("Report Device To Remote Error: ", ex.Message);
                }
                return null;
            }

        }
    }
}
