using System;
using System.Collections.Generic;
using System.Net.Http;
using ZALRELIN.Common;

namespace ZALRELIN.Net
{
    public static class WAFHelpers
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Posts the pairs as a form to url and returns the answer; null when the request failed,
        /// which is logged and not thrown.
        /// </summary>
        public static string SendWAFHttpRequest(string url, params KeyValuePair<string, string>[] parameters)
        {
            try
            {
                using (HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(parameters)).Result)
                {
                    response.EnsureSuccessStatusCode();
                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                Loger.Error("SendWAFHttpRequest " + url, ex);
                return null;
            }
        }
    }
}
