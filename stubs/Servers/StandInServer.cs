// Stand-in for the maker's web services (driver look-up and downloads, the cloud driver service,
// connect reports and the device catalogue). It answers on 127.0.0.1 from a folder:
//   drivers/VID_PID.zip (or .msi, .exe)  driver packages, by vendor and product id in lower-case hex
//   uploads/                             uploaded drivers; uploads.txt lists them, one a line:
//                                        hardware id, OS code, INF signature, file name
//   devices.json                         the device catalogue, added to by device reports
//   reports.txt                          every report received, one a line: path, then its form
// Any other GET serves the file at that path in the folder. The iCloud services are ICloudService's.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace Servers
{
    public class StandInServer : IDisposable
    {
        private static readonly object fileLock = new object();
        private readonly HttpListener listener = new HttpListener();
        private readonly string root;
        private readonly ICloudService icloud;

        public StandInServer(string root, int port)
        {
            this.root = root;
            icloud = new ICloudService(root);
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate
                {
                    try
                    {
                        Answer(context);
                    }
                    catch (Exception)
                    {
                        // The client went away, or the server was closed, while it was answered.
                    }
                });
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            if (icloud.Answer(context))
                return;
            try
            {
                byte[] upload;
                string uploadName;
                NameValueCollection form = ReadForm(context.Request, out upload, out uploadName);
                string path = context.Request.Url.AbsolutePath;
                string host = context.Request.Url.Authority;
                string text;
                if (path == "/api/find_driver")
                {
                    string file = FindDrivers(form["vid"], form["pid"]).FirstOrDefault();
                    text = file != null ? string.Format("http://{0}/drivers/{1}", host, Path.GetFileName(file)) : "error: no driver";
                }
                else if (path == "/api/find_device")
                    text = FindDevice(form["vid"], form["pid"]);
                else if (path.StartsWith("/api/report_"))
                {
                    Report(path, form);
                    if (path == "/api/report_device")
                        AddDevice(form);
                    text = "ok";
                }
                else if (path.StartsWith("/mgcloud/"))
                    text = CloudService(context.Request.QueryString["r"], form, upload, uploadName, response);
                else
                {
                    Send(response, 200, File.ReadAllBytes(LocalPath(path)));
                    return;
                }
                if (text != null)
                    Send(response, 200, Encoding.UTF8.GetBytes(text));
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
            {
                Send(response, 404, Encoding.UTF8.GetBytes("not found"));
            }
            catch (Exception ex)
            {
                Send(response, 500, Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        private string CloudService(string r, NameValueCollection form, byte[] upload, string uploadName, HttpListenerResponse response)
        {
            switch (r)
            {
                case "site/drivedownload":
                    JsonArray list = new JsonArray();
                    foreach (string file in FindDrivers(form["vid"], form["pid"]).Where(f => f.EndsWith(".zip")))
                        list.Add(new JsonObject { ["dri_qid"] = Path.GetFileNameWithoutExtension(file), ["dri_urlinfo"] = new JsonArray(new JsonObject { ["devu_id"] = "1" }) });
                    return new JsonObject { ["ResultInfo"] = list }.ToJsonString();
                case "site/drivefile":
                    Send(response, 200, File.ReadAllBytes(Path.Combine(root, "drivers", Path.GetFileName(form["qid"]) + ".zip")));
                    return null;
                case "site/frequpload":
                    JsonArray data = new JsonArray();
                    foreach (string[] upl in Uploads().Where(u => u[0] == form["hardid"]))
                        data.Add(new JsonObject { ["sid"] = upl[1], ["qid"] = upl[3], ["dri_driversign"] = upl[2] });
                    return new JsonObject { ["allowupload"] = "1", ["data"] = data }.ToJsonString();
                case "site/fpostupload":
                    if (upload == null)
                        return new JsonObject { ["result"] = "1", ["error"] = "no file" }.ToJsonString();
                    string name = Path.GetFileName(uploadName);
                    lock (fileLock)
                    {
                        Directory.CreateDirectory(Path.Combine(root, "uploads"));
                        File.WriteAllBytes(Path.Combine(root, "uploads", name), upload);
                        File.AppendAllText(Path.Combine(root, "uploads", "uploads.txt"),
                            string.Join("\t", form["hardid"], form["osinfo"], form["driversign"], name) + "\n");
                    }
                    return new JsonObject { ["result"] = "0" }.ToJsonString();
                default:
                    Report("/mgcloud/" + r, form);
                    return "ok";
            }
        }

        private IEnumerable<string> FindDrivers(string vid, string pid)
        {
            string folder = Path.Combine(root, "drivers");
            string prefix = (vid + "_" + pid + ".").ToLowerInvariant();
            if (!Directory.Exists(folder))
                return new string[0];
            return Directory.GetFiles(folder).Where(f => Path.GetFileName(f).ToLowerInvariant().StartsWith(prefix)).OrderBy(f => f);
        }

        private IEnumerable<string[]> Uploads()
        {
            string file = Path.Combine(root, "uploads", "uploads.txt");
            lock (fileLock)
                return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToArray() : new string[0][];
        }

        private string FindDevice(string vid, string pid)
        {
            JsonNode device = Devices().FirstOrDefault(d => SameIds(d, vid, pid));
            return device != null ? new JsonObject { ["data"] = device.DeepClone() }.ToJsonString()
                : new JsonObject { ["error"] = new JsonObject { ["message"] = "unknown device" } }.ToJsonString();
        }

        private void AddDevice(NameValueCollection form)
        {
            lock (fileLock)
            {
                JsonArray devices = Devices();
                JsonNode old = devices.FirstOrDefault(d => SameIds(d, form["vid"], form["pid"]));
                if (old != null)
                    devices.Remove(old);
                devices.Add(new JsonObject
                {
                    ["vid"] = form["vid"], ["pid"] = form["pid"], ["common_name"] = form["model"],
                    ["manufacturer"] = form["manufacturer"], ["model"] = form["model"], ["os_type"] = form["os_type"],
                    ["smallicon"] = string.Empty, ["largeicon"] = string.Empty,
                });
                File.WriteAllText(Path.Combine(root, "devices.json"), devices.ToJsonString());
            }
        }

        private JsonArray Devices()
        {
            string file = Path.Combine(root, "devices.json");
            lock (fileLock)
                return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsArray() : new JsonArray();
        }

        private static bool SameIds(JsonNode device, string vid, string pid)
        {
            return string.Equals((string)device["vid"], vid, StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)device["pid"], pid, StringComparison.OrdinalIgnoreCase);
        }

        private void Report(string path, NameValueCollection form)
        {
            string line = path + "\t" + string.Join("&", form.AllKeys.Where(k => k != null).Select(k => k + "=" + HttpUtility.UrlEncode(form[k])));
            lock (fileLock)
                File.AppendAllText(Path.Combine(root, "reports.txt"), line + "\n");
        }

        private string LocalPath(string urlPath)
        {
            string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(urlPath).TrimStart('/')));
            if (!path.StartsWith(root + Path.DirectorySeparatorChar))
                throw new FileNotFoundException(urlPath);
            return path;
        }

        /// <summary>
        /// The query and the posted form (URL-encoded or multipart) in one; a posted file comes out
        /// apart.
        /// </summary>
        private static NameValueCollection ReadForm(HttpListenerRequest request, out byte[] upload, out string uploadName)
        {
            NameValueCollection form = new NameValueCollection(request.QueryString);
            upload = null;
            uploadName = null;
            if (!request.HasEntityBody)
                return form;
            byte[] body;
            using (MemoryStream memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            string type = request.ContentType ?? string.Empty;
            if (!type.StartsWith("multipart/form-data"))
            {
                form.Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
                return form;
            }
            string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
            foreach (string part in Encoding.Latin1.GetString(body).Split(boundary))
            {
                int split = part.IndexOf("\r\n\r\n");
                if (split < 0)
                    continue;
                string head = part.Substring(0, split);
                byte[] data = Encoding.Latin1.GetBytes(part.Substring(split + 4, part.Length - split - 4 - (part.EndsWith("\r\n") ? 2 : 0)));
                Match name = Regex.Match(head, "; name=\"?([^\";\r\n]*)");
                Match file = Regex.Match(head, "; filename=\"?([^\";\r\n]*)");
                if (file.Success)
                {
                    upload = data;
                    uploadName = file.Groups[1].Value;
                }
                else if (name.Success)
                    form[name.Groups[1].Value] = Encoding.UTF8.GetString(data);
            }
            return form;
        }

        private static void Send(HttpListenerResponse response, int status, byte[] body)
        {
            response.StatusCode = status;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
