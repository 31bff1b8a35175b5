using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using ZALRELIN.Common;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// One request to an iCloud web service. The parameters go in the query, but for the one
    /// marked Post (its name empty), which is the JSON body of a POST; without one the request is
    /// a GET. The session lives in TrustCookies, shared by every request. The answer is read as a
    /// JSON object into jresponse (also Result and ResultObject); a failing HTTP status becomes
    /// ErrorCode, with the service's "error" text as ErrorText.
    /// </summary>
    internal class iCloudSyncRequestTask : AsyncTask
    {
        /// <summary>
        /// Given by the service once a verification code is validated; a sign-in that sends it
        /// is not asked for a code again.
        /// </summary>
        public static string TrustToken = string.Empty;

        /// <summary>
        /// The cookies of the web session; null starts a new session.
        /// </summary>
        public static CookieContainer TrustCookies;

        private static readonly object cookiesLock = new object();
        protected string baseUrl;
        protected List<RequestParameter> parameters;
        protected JObject jresponse;

        public iCloudSyncRequestTask(string baseUrl, params RequestParameter[] parameters)
            : base(null, null)
        {
            this.baseUrl = baseUrl;
            this.parameters = new List<RequestParameter>(parameters);
        }

        /// <summary>
        /// The length of the last answer, in bytes.
        /// </summary>
        public long ResponseContentLength { get; private set; }

        public JObject ResultObject
        {
            get { return jresponse; }
        }

        public virtual RequestType RequestType
        {
            get { return RequestType.Unknown; }
        }

        /// <summary>
        /// Does the task's work once more, on the caller's thread (RetryTask runs it so).
        /// </summary>
        internal bool Run()
        {
            return OnWork(workUserState);
        }

        protected override bool OnWork(object workUserState)
        {
            ErrorCode = 0;
            ErrorText = string.Empty;
            jresponse = null;
            ResponseContentLength = 0;
            StringBuilder query = new StringBuilder();
            string body = null;
            foreach (RequestParameter p in parameters)
            {
                string value = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Newtonsoft.Json.Formatting.None);
                if (p.Post)
                {
                    body = value;
                }
                else
                {
                    query.Append(query.Length == 0 ? string.Empty : "&").Append(Uri.EscapeDataString(p.Name)).Append('=').Append(Uri.EscapeDataString(value));
                }
            }
            string url = baseUrl;
            if (query.Length > 0)
            {
                url += (!url.Contains("?") ? "?" : url.EndsWith("?") || url.EndsWith("&") ? string.Empty : "&") + query;
            }
            Dictionary<string, string> headers = new Dictionary<string, string>();
            SetRequestHeader(headers);
            try
            {
                using (HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies }) { Timeout = TimeSpan.FromSeconds(60) })
                using (HttpRequestMessage request = new HttpRequestMessage(body != null ? HttpMethod.Post : HttpMethod.Get, url))
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    if (body != null)
                    {
                        request.Content = new StringContent(body, Encoding.UTF8, "text/plain");
                    }
                    using (HttpResponseMessage response = client.SendAsync(request).Result)
                    {
                        byte[] content = response.Content.ReadAsByteArrayAsync().Result;
                        ResponseContentLength = content.LongLength;
                        string answer = Encoding.UTF8.GetString(content).Trim();
                        jresponse = answer.StartsWith("{") ? JObject.Parse(answer) : null;
                        if (!response.IsSuccessStatusCode)
                        {
                            ErrorCode = (int)response.StatusCode;
                            ErrorText = jresponse != null && jresponse["error"] != null ? jresponse.Value<string>("error") : response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Exception inner = ex.GetBaseException();
                Loger.Error("iCloudSyncRequestTask " + RequestType + " " + baseUrl, inner);
                ErrorText = inner.Message;
                return false;
            }
            Result = jresponse;
            return CheckResponse(jresponse);
        }

        private static CookieContainer Cookies
        {
            get
            {
                lock (cookiesLock)
                {
                    return TrustCookies ?? (TrustCookies = new CookieContainer());
                }
            }
        }

        protected virtual void SetRequestHeader(Dictionary<string, string> headerKeyValues)
        {
            headerKeyValues["Origin"] = "https://www.icloud.com";
        }

        /// <summary>
        /// Whether the answer is a success: a JSON object with a success status.
        /// </summary>
        protected virtual bool CheckResponse(JObject jresponse)
        {
            if (ErrorCode != 0)
            {
                Loger.Error("iCloudSyncRequestTask " + RequestType + " " + baseUrl + ": " + ErrorCode + " " + ErrorText);
                return false;
            }
            if (jresponse == null)
            {
                ErrorText = "The service gave no answer.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// A date the services give as an array: [yyyymmdd, year, month, day, hour, minute, ...];
        /// DateTime.MinValue for a missing or shorter one.
        /// </summary>
        public static DateTime JArrayToDateTime(JToken token, DateTimeKind kind)
        {
            JArray date = token as JArray;
            if (date == null || date.Count < 6)
            {
                return DateTime.MinValue;
            }
            return new DateTime(date[1].Value<int>(), date[2].Value<int>(), date[3].Value<int>(), date[4].Value<int>(), date[5].Value<int>(), 0, kind);
        }

        /// <summary>
        /// A time the services give in milliseconds since 1970, as local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(double milliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds((long)milliseconds).LocalDateTime;
        }
    }
}
