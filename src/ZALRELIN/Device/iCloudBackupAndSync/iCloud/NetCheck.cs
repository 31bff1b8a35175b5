/*
 * Polls a URL on a background thread and raises NetCheckHandler once, after requests have failed
 * for longer than a set time. StartCheck launches the polling loop and StopCheck asks it to end.
 * On each round, GetResponse turns the request outcome into an HTTP status, using 0 when no status
 * could be read.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloud
{
    internal class NetCheck
    {
        internal class NetCheckArgs : EventArgs
        {
            private bool isError;
            public NetCheckArgs(bool isError)
            {
                this.isError = isError;
            }

            public bool IsError { get { return isError; } }
        }

        public delegate void NetCheckDelegate(object sender, NetCheckArgs e);        
        public event NetCheckDelegate NetCheckHandler;


        private string checkUrl;
        private int uInterval = 1000;
        private int uAnomalyMax;
        private int uErrorNetTm;
        private bool isCacnel;

        public NetCheck(string checkUrl ="https://www.icloud.com/")
        {
            this.checkUrl = checkUrl;
        }

        public void StartCheck(int uAnomalyMax = 30000)
        {
            this.uAnomalyMax = uAnomalyMax;
            isCacnel = false;
            // Each call starts a new thread, and the handler is raised on that thread rather than
            // on the caller's.
            Thread t = new Thread(new ThreadStart(CheckNet));
            t.Start();
        }

        public void StopCheck()
        {
            // Only sets the flag; the loop sees it at the top of its next round, after any request
            // or pause in progress finishes.
            isCacnel = true;
        }

        private void CheckNet()
        {
            uErrorNetTm = 0;
            while (!isCacnel)
            {
                // Each consecutive failure adds one interval and any OK resets the count. With the
                // default 30000 ms limit, the event fires on the 31st failure in a row (31000 >
                // 30000), and then the loop ends.
                if (GetResponse(checkUrl) != HttpStatusCode.OK)
                {
                    uErrorNetTm += uInterval;
                }
                else
                {
                    uErrorNetTm = 0;
                }

                if (uErrorNetTm > uAnomalyMax)
                {
                    if (NetCheckHandler != null)
                        NetCheckHandler(this,new NetCheckArgs(true));
                    break;
                }

                AsyncTask.ThreadSleep(uInterval);
            }
        }

        private HttpStatusCode GetResponse(String url)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                webRequest.Timeout = uInterval;
                // Redirects are not followed, so a 3xx answer counts as a failure rather than OK.
                webRequest.AllowAutoRedirect = false;
                HttpStatusCode statusCode = ((HttpWebResponse)webRequest.GetResponse()).StatusCode;
                webRequest.Abort();
                return statusCode;
            }
            catch (WebException ex)
            {
                try
                {
                    // A WebException with no response, such as a timeout, leaves ex.Response null;
                    // the exception this causes is caught below and mapped to 0.
                    return ((HttpWebResponse)ex.Response).StatusCode;
                }
                catch
                {
                    return 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }   
    }
}
