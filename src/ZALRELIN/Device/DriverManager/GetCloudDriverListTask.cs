/*
 * Queries the cloud API for drivers that match one hardware id with its vid, pid, interface number
 * and OS info, and gathers the answers into CloudDriverList. The request goes through a
 * timestamped request task. In the JSON reply, the ResultInfo array holds entries with a dri_qid
 * and a dri_urlinfo array whose items carry devu_id. Each qid and devu_id pair becomes one list
 * entry keyed by both values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ZALRELIN.Configuration;
using ZALRELIN.Net;

namespace ZALRELIN.Device.DriverManager
{
    class GetCloudDriverListTask : AsyncTask
    {
        static string QueryDriverUrlHost => "http://" + BaseConfig.Instance.Servers.CloudApiHost + "/mgcloud/front/index.php?r=site/drivedownload";

        private string hardwareId;
        private string osInfo;
        private string vid;
        private string pid;
        private string mi;
        
        public Dictionary<string, KeyValuePair<string, string>> CloudDriverList
        {
            get { return cloudDriverList; }
        }

        Dictionary<string, KeyValuePair<string, string>> cloudDriverList = new Dictionary<string, KeyValuePair<string, string>>();

        public GetCloudDriverListTask(string hardwareId, string vid, string pid, string mi, string osInfo)
        {
            this.hardwareId = hardwareId;
            this.osInfo = osInfo;
            this.vid = vid;
            this.pid = pid;
            this.mi = mi;
        }


        protected override bool OnWork(object workUserState)
        {
            List<RequestParameter> ps = new List<RequestParameter>();
            // Every '&' becomes '#'; for example, USB\VID_18D1&PID_4EE7 becomes
            // USB\VID_18D1#PID_4EE7.
            string tmpHardId = hardwareId.Replace('&', '#');
            ps.Add(new RequestParameter("hardid", tmpHardId));
            ps.Add(new RequestParameter("vid", vid));
            ps.Add(new RequestParameter("pid", pid));
            ps.Add(new RequestParameter("mi", mi));
            ps.Add(new RequestParameter("osinfo", osInfo));

            var request = new WasTimestampRequestTask(QueryDriverUrlHost, true, true, ps.ToArray());
            bool ret = this.ExecuteTask(request);
            JObject jsonData = request.ResultObject;
            // Fails when the request fails, returns no JSON, or has no ResultInfo array. Entries
            // missing dri_qid, dri_urlinfo or devu_id are skipped one by one.
            if (!ret || jsonData == null)
                return false;
            JArray dataObjs = jsonData.SelectToken("ResultInfo") as JArray;
            if (dataObjs == null)
                return false;

            foreach (JToken dataObj in dataObjs)
            {
                JToken driqid = dataObj.SelectToken("dri_qid");
                if (driqid == null)
                    continue;
                JArray dri_urlinfos = dataObj.SelectToken("dri_urlinfo") as JArray;
                if (dri_urlinfos == null)
                    continue;
                foreach (JToken dri_urlinfo in dri_urlinfos)
                {
                    JToken devuid = dri_urlinfo.SelectToken("devu_id");
                    if (devuid == null)
                        continue;
                    // The key joins both ids with '_'; for example, qid 12 and devu_id 7 give
                    // "12_7". A repeated pair keeps its first entry.
                    string key = driqid.ToString() + "_" + devuid.ToString();
                    if (cloudDriverList.ContainsKey(key))
                        continue;
                    cloudDriverList.Add(key, new KeyValuePair<string, string>(driqid.ToString(), devuid.ToString()));
                }
            }

            // Returns true even when nothing matched, which leaves the list empty.
            return true;
        }
    }
}
