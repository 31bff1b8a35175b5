// Stand-in for Apple's iCloud web services: the sign-in service (with two-step verification), the
// account service and the account's data services, as the program's iCloud client calls them. It
// answers from FOLDER/icloud/APPLEID/, a folder that stands for one account:
//   account.json   {"password", "fullName", "dsid", "code" (the two-step code; none: no two-step),
//                   "phoneNumber" (for codes by SMS), "trustedDevices": [{"deviceId", "deviceName",
//                   "modelName", "deviceType"}], "tantorMigrated" (reminders in ckdatabasews),
//                   "appsOrder" (with "notes": the old notes service)}
//   contacts/      one JSON file per contact, as the contacts service gives it
//   calendar/      one JSON file per event: "guid", "pGuid" and "calendarTitle" (its calendar),
//                  "title", "location", "description", "url", "allDay", "startDate", "endDate"
//                  (ISO dates), "alarms" [{"before", "weeks", "days", "hours", "minutes"}],
//                  "recurrence" {"freq", "interval", "count", "until"}, "invitees" [{"isMe",
//                  "isOrganizer", "inviteeStatus"}]
//   reminders/     one JSON file per reminder: "guid", "title", "description", "list", "priority",
//                  "flagged", "dueDate" (a date alone: all day), "createdDate", "lastModifiedDate",
//                  "completedDate", "recurrence" (as the reminders service gives it)
//   notes/         one JSON file per note: "noteId", "folder", "subject", "content",
//                  "dateModified", "attachments" (file names in notes/attachments/)
//   photos/        the photo library's files; a photo's record name is its file name
// The files (photos, note attachments) are downloaded from /icloud-files/APPLEID/KIND/NAME.
// Sessions live in memory, behind the icloud-session cookie; a session is verified once the right
// code is validated, or when it signs in with a trust token that a validation gave.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace Servers
{
    public partial class ICloudService
    {
        private class Session
        {
            public string AppleId;
            public bool Verified;
            public string CodeSentTo;
        }

        private readonly string root;
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, string> trustTokens = new Dictionary<string, string>();

        public ICloudService(string root)
        {
            this.root = root;
        }

        /// <summary>
        /// Answers the request when it is one of the iCloud services'; false leaves it to the caller.
        /// </summary>
        public bool Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || !new[] { "idmsa", "setup", "ws", "icloud", "icloud-files" }.Contains(parts[0]))
                return false;
            int status = 200;
            JsonNode reply;
            try
            {
                JsonObject body = null;
                if (context.Request.HasEntityBody)
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        string text = reader.ReadToEnd();
                        body = text.TrimStart().StartsWith("{") ? JsonNode.Parse(text).AsObject() : null;
                    }
                }
                lock (sessions)
                    reply = Route(context, parts, body, ref status);
            }
            catch (Exception ex)
            {
                status = ex is FileNotFoundException || ex is DirectoryNotFoundException ? 404 : 500;
                reply = Error(ex.Message);
            }
            if (reply != null)
                Send(context.Response, status, Encoding.UTF8.GetBytes(reply.ToJsonString()));
            return true;
        }

        private JsonNode Route(HttpListenerContext context, string[] parts, JsonObject body, ref int status)
        {
            string service = parts[0] + "/" + string.Join("/", parts.Skip(1));
            Session session = null;
            string id = context.Request.Cookies["icloud-session"]?.Value;
            if (id != null)
                sessions.TryGetValue(id, out session);
            switch (service)
            {
                case "idmsa/signin":
                    return SignIn(context.Response, body, ref status);
                case "idmsa/verify/phone":
                case "idmsa/verify/resend":
                case "setup/sendVerificationCode":
                    return SendCode(session, service, body, ref status);
                case "setup/validateVerificationCode":
                    return Validate(session, body, ref status);
            }
            if (parts[0] == "icloud-files" && parts.Length == 4 && (parts[2] == "photos" || parts[2] == "attachments"))
            {
                string kind = parts[2] == "photos" ? "photos" : Path.Combine("notes", "attachments");
                Send(context.Response, 200, File.ReadAllBytes(AccountFile(parts[1], kind, parts[3])));
                return null;
            }
            if (session == null)
            {
                status = 401;
                return Error("Your session has expired. Sign in again.");
            }
            switch (service)
            {
                case "setup/accountLogin":
                    return AccountLogin(session, "http://" + context.Request.Url.Authority);
                case "setup/logout":
                    sessions.Remove(id);
                    return new JsonObject();
                case "setup/listDevices":
                    return new JsonObject { ["devices"] = Account(session.AppleId)["trustedDevices"]?.DeepClone() ?? new JsonArray() };
            }
            if (!session.Verified)
            {
                status = 403;
                return Error("Two-step verification is required.");
            }
            if (parts[0] != "ws")
            {
                status = 404;
                return Error("not found");
            }
            string fileHost = "http://" + context.Request.Url.Authority + "/icloud-files/" + Uri.EscapeDataString(session.AppleId);
            return DataService(session.AppleId, string.Join("/", parts.Skip(1)), context.Request.QueryString, body, fileHost, ref status);
        }

        private JsonNode SignIn(HttpListenerResponse response, JsonObject body, ref int status)
        {
            string appleId = (string)body?["accountName"];
            JsonObject account = appleId != null && Directory.Exists(AccountFolder(appleId)) ? Account(appleId) : null;
            if (account == null || (string)account["password"] != (string)body["password"])
            {
                status = 401;
                return Error("Your Apple ID or password was incorrect.");
            }
            bool trusted = (body["trustTokens"] as JsonArray ?? new JsonArray()).Any(t => trustTokens.TryGetValue((string)t, out string owner) && owner == appleId);
            Session session = new Session { AppleId = appleId, Verified = string.IsNullOrEmpty((string)account["code"]) || trusted };
            string id = Guid.NewGuid().ToString("N");
            sessions[id] = session;
            response.Headers.Add("Set-Cookie", "icloud-session=" + id + "; Path=/");
            return new JsonObject { ["authType"] = session.Verified ? "non-sa" : "hsa2" };
        }

        private JsonNode AccountLogin(Session session, string host)
        {
            JsonObject account = Account(session.AppleId);
            JsonObject services = new JsonObject();
            foreach (string name in new[] { "contacts", "calendar", "reminders", "notes", "ckdatabasews", "push" })
                services[name] = new JsonObject { ["url"] = host + "/ws", ["status"] = "active" };
            return new JsonObject
            {
                ["dsInfo"] = new JsonObject
                {
                    ["dsid"] = (string)account["dsid"], ["fullName"] = (string)account["fullName"],
                    ["appleId"] = session.AppleId, ["tantorMigrated"] = (bool?)account["tantorMigrated"] ?? false,
                },
                ["webservices"] = services,
                ["appsOrder"] = account["appsOrder"]?.DeepClone() ?? new JsonArray("contacts", "calendar", "reminders", "photos"),
                ["hsaChallengeRequired"] = !session.Verified,
            };
        }

        /// <summary>
        /// Sends the account's code to a trusted device, or by SMS to its phone number, or again
        /// the way it was last sent.
        /// </summary>
        private JsonNode SendCode(Session session, string service, JsonObject body, ref int status)
        {
            if (session == null)
            {
                status = 401;
                return Error("Your session has expired. Sign in again.");
            }
            JsonObject account = Account(session.AppleId);
            if (string.IsNullOrEmpty((string)account["code"]))
            {
                status = 400;
                return Error("This account has no two-step verification.");
            }
            if (service == "idmsa/verify/resend")
            {
                if (session.CodeSentTo == null)
                {
                    status = 400;
                    return Error("No code was sent.");
                }
                return new JsonObject { ["sentTo"] = session.CodeSentTo };
            }
            if (service == "idmsa/verify/phone")
            {
                string phone = (string)account["phoneNumber"];
                if (string.IsNullOrEmpty(phone))
                {
                    status = 400;
                    return Error("The account has no trusted phone number.");
                }
                session.CodeSentTo = "sms";
                return new JsonObject { ["sentTo"] = "sms", ["obfuscatedNumber"] = "•••• " + phone.Substring(Math.Max(0, phone.Length - 2)) };
            }
            string deviceId = (string)body?["deviceId"];
            if (!(account["trustedDevices"] as JsonArray ?? new JsonArray()).Any(d => (string)d["deviceId"] == deviceId))
            {
                status = 404;
                return Error("Unknown device.");
            }
            session.CodeSentTo = "device:" + deviceId;
            return new JsonObject { ["sentTo"] = session.CodeSentTo };
        }

        private JsonNode Validate(Session session, JsonObject body, ref int status)
        {
            if (session == null)
            {
                status = 401;
                return Error("Your session has expired. Sign in again.");
            }
            string deviceId = (string)body?["deviceId"];
            if (session.CodeSentTo == null || (deviceId != null && session.CodeSentTo != "device:" + deviceId))
            {
                status = 400;
                return Error("No code was sent there.");
            }
            if ((string)body["verificationCode"] != (string)Account(session.AppleId)["code"])
            {
                status = 400;
                return Error("Incorrect verification code.");
            }
            session.Verified = true;
            string token = Guid.NewGuid().ToString("N");
            if ((bool?)body["trustBrowser"] == true)
                trustTokens[token] = session.AppleId;
            return new JsonObject { ["trustToken"] = token };
        }

        private string AccountFolder(string appleId)
        {
            string folder = Path.GetFullPath(Path.Combine(root, "icloud", appleId));
            if (!folder.StartsWith(Path.Combine(root, "icloud") + Path.DirectorySeparatorChar))
                throw new DirectoryNotFoundException(appleId);
            return folder;
        }

        private string AccountFile(string appleId, string kind, string name)
        {
            return Path.Combine(AccountFolder(Uri.UnescapeDataString(appleId)), kind, Path.GetFileName(Uri.UnescapeDataString(name)));
        }

        private JsonObject Account(string appleId)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(AccountFolder(appleId), "account.json"))).AsObject();
        }

        /// <summary>
        /// The JSON files of a kind of the account's data, in name order, each with its file.
        /// </summary>
        private IEnumerable<KeyValuePair<string, JsonObject>> Items(string appleId, string kind)
        {
            string folder = Path.Combine(AccountFolder(appleId), kind);
            if (!Directory.Exists(folder))
                return new KeyValuePair<string, JsonObject>[0];
            return Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new KeyValuePair<string, JsonObject>(f, JsonNode.Parse(File.ReadAllText(f)).AsObject())).ToArray();
        }

        private static JsonObject Error(string text)
        {
            return new JsonObject { ["error"] = text };
        }

        private static void Send(HttpListenerResponse response, int status, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
