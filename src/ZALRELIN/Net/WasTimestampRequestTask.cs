using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using ZALRELIN.Device;

namespace ZALRELIN.Net
{
    /// <summary>
    /// A request to the web service, its parameters joined by a "timestamp" one (Unix seconds).
    /// Posted as a form (multipart when a parameter is a file) or sent as a query; Result is the
    /// answer's text and, for a JSON answer, ResultObject its object. The task fails when the
    /// service answers with an error status.
    /// </summary>
    public class WasTimestampRequestTask : AsyncTask
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly string url;
        private readonly bool post;
        private readonly bool json;
        private readonly List<RequestParameter> parameters;

        public WasTimestampRequestTask(string url, bool post, bool json, params RequestParameter[] parameters)
            : base(null, null)
        {
            this.url = url;
            this.post = post;
            this.json = json;
            this.parameters = new List<RequestParameter>(parameters);
            this.parameters.Add(new RequestParameter("timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()));
        }

        public JObject ResultObject { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            MultipartFormDataContent multipart = null;
            foreach (RequestParameter p in parameters)
            {
                string value = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Newtonsoft.Json.Formatting.None);
                if (p is RequestFileParameter)
                {
                    multipart = multipart ?? new MultipartFormDataContent();
                    multipart.Add(new ByteArrayContent(File.ReadAllBytes(value)), p.Name, Path.GetFileName(value));
                }
                else
                    fields.Add(new KeyValuePair<string, string>(p.Name, value));
            }

            HttpResponseMessage response;
            if (!post)
                response = client.GetAsync(url + (url.Contains("?") ? "&" : "?") + new FormUrlEncodedContent(fields).ReadAsStringAsync().Result).Result;
            else if (multipart != null)
            {
                foreach (KeyValuePair<string, string> field in fields)
                    multipart.Add(new StringContent(field.Value), field.Key);
                response = client.PostAsync(url, multipart).Result;
            }
            else
                response = client.PostAsync(url, new FormUrlEncodedContent(fields)).Result;

            using (response)
            {
                string body = response.Content.ReadAsStringAsync().Result;
                Result = body;
                if (json)
                    ResultObject = JObject.Parse(body);
                if (!response.IsSuccessStatusCode)
                {
                    ErrorCode = (int)response.StatusCode;
                    ErrorText = response.ReasonPhrase;
                    return false;
                }
            }
            return true;
        }
    }
}
