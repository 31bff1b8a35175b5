// Stand-in for the data services of an iCloud account (contacts, calendar, reminders, notes, the
// photo library and the ckdatabasews databases), answering from the account's folder (see
// ICloudService).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Servers
{
    public partial class ICloudService
    {
        private JsonNode DataService(string appleId, string path, NameValueCollection query, JsonObject body, string fileHost, ref int status)
        {
            switch (path)
            {
                case "refreshWebAuth":
                    return new JsonObject();
                case "co/startup":
                    JsonArray contacts = new JsonArray();
                    foreach (KeyValuePair<string, JsonObject> item in Items(appleId, "contacts"))
                    {
                        item.Value["contactId"] ??= Path.GetFileNameWithoutExtension(item.Key);
                        contacts.Add(item.Value);
                    }
                    return new JsonObject { ["contacts"] = contacts };
                case "ca/startup":
                    return Calendar(appleId, Date(query["startDate"]), Date(query["endDate"]));
                case "rd/startup":
                case "rd/completed":
                    return Reminders(appleId, path == "rd/completed");
                case "no/startup":
                    return Notes(appleId);
                case "database/1/com.apple.notes/production/private/records/query":
                    return NoteRecords(appleId, fileHost);
                case "database/1/com.apple.photos.cloud/production/private/records/query":
                    return PhotoRecords(appleId, body, fileHost);
                case "database/1/com.apple.photos.cloud/production/private/internal/records/query/batch":
                    JsonObject count = new JsonObject { ["fields"] = new JsonObject { ["itemCount"] = new JsonObject { ["value"] = Photos(appleId).Length } } };
                    return new JsonObject { ["batch"] = new JsonArray(new JsonObject { ["records"] = new JsonArray(count) }) };
                case "database/1/com.apple.reminders/production/private/zones/list":
                    return new JsonObject { ["zones"] = new JsonArray(new JsonObject { ["zoneID"] = ReminderZone(appleId) }) };
                case "database/1/com.apple.reminders/production/private/records/lookup":
                    return ReminderLists(appleId, body, ref status);
                case "database/1/com.apple.reminders/production/private/records/query":
                    return ReminderRecords(appleId, (string)body?["query"]?["filterBy"]?[0]?["fieldValue"]?["value"]?["recordName"]);
            }
            status = 404;
            return Error("not found");
        }

        /// <summary>
        /// The events that meet the window [from, to): those that start before it ends and end in
        /// it or later; a repeating one meets every window from its start until it stops.
        /// </summary>
        private JsonObject Calendar(string appleId, DateTime from, DateTime to)
        {
            JsonArray collections = new JsonArray(), events = new JsonArray(), alarms = new JsonArray(), invitees = new JsonArray(), recurrences = new JsonArray();
            HashSet<string> calendars = new HashSet<string>();
            foreach (KeyValuePair<string, JsonObject> item in Items(appleId, "calendar"))
            {
                JsonObject e = item.Value;
                string guid = (string)e["guid"];
                if (calendars.Add((string)e["pGuid"]))
                    collections.Add(new JsonObject { ["guid"] = (string)e["pGuid"], ["title"] = (string)e["calendarTitle"] });
                DateTime start = Date((string)e["startDate"]), end = Date((string)e["endDate"]);
                JsonObject rule = e["recurrence"] as JsonObject;
                DateTime? until = rule?["until"] != null ? Date((string)rule["until"]) : (DateTime?)null;
                if (start >= to || (end < from && (rule == null || until < from)))
                    continue;
                bool allDay = (bool?)e["allDay"] ?? false;
                JsonObject reply = new JsonObject
                {
                    ["guid"] = guid, ["etag"] = guid + ":" + File.GetLastWriteTimeUtc(item.Key).Ticks, ["pGuid"] = (string)e["pGuid"],
                    ["title"] = (string)e["title"], ["location"] = (string)e["location"], ["description"] = (string)e["description"],
                    ["url"] = (string)e["url"], ["allDay"] = allDay, ["recurrenceMaster"] = rule != null,
                    ["startDate"] = DateArray(start, false), ["endDate"] = DateArray(end, false),
                    ["duration"] = (int)(end - start).TotalMinutes,
                };
                JsonArray eventAlarms = new JsonArray();
                int index = 0;
                foreach (JsonNode alarm in e["alarms"] as JsonArray ?? new JsonArray())
                {
                    string alarmGuid = guid + ":" + index++;
                    eventAlarms.Add(alarmGuid);
                    alarms.Add(new JsonObject { ["guid"] = alarmGuid, ["pGuid"] = guid, ["measurement"] = alarm.DeepClone() });
                }
                reply["alarms"] = eventAlarms;
                if (rule != null)
                {
                    reply["recurrence"] = guid + "*rec";
                    recurrences.Add(new JsonObject
                    {
                        ["guid"] = guid + "*rec", ["pGuid"] = guid, ["freq"] = (string)rule["freq"], ["interval"] = rule["interval"]?.DeepClone(),
                        ["count"] = rule["count"]?.DeepClone(), ["until"] = until.HasValue ? DateArray(until.Value, false) : null,
                        ["recurrenceMasterStartDate"] = DateArray(start, false),
                    });
                }
                foreach (JsonNode invitee in e["invitees"] as JsonArray ?? new JsonArray())
                {
                    JsonObject copy = invitee.DeepClone().AsObject();
                    copy["pGuid"] = guid;
                    invitees.Add(copy);
                }
                events.Add(reply);
            }
            return new JsonObject { ["Collection"] = collections, ["Event"] = events, ["Alarm"] = alarms, ["Invitee"] = invitees, ["Recurrence"] = recurrences };
        }

        private JsonObject Reminders(string appleId, bool completed)
        {
            JsonArray lists = new JsonArray(), reminders = new JsonArray();
            foreach (string list in Items(appleId, "reminders").Select(i => (string)i.Value["list"]).Distinct())
                lists.Add(new JsonObject { ["guid"] = ListId(list), ["title"] = list });
            foreach (JsonObject r in Items(appleId, "reminders").Select(i => i.Value).Where(r => (r["completedDate"] != null) == completed))
            {
                JsonObject reply = new JsonObject
                {
                    ["guid"] = (string)r["guid"], ["pGuid"] = ListId((string)r["list"]), ["title"] = (string)r["title"],
                    ["description"] = (string)r["description"], ["priority"] = (int?)r["priority"] ?? 0,
                    ["createdDate"] = DateArray(Date((string)r["createdDate"]), false),
                    ["lastModifiedDate"] = DateArray(Date((string)r["lastModifiedDate"]), false),
                    ["recurrence"] = r["recurrence"]?.DeepClone(), ["alarms"] = r["alarms"]?.DeepClone() ?? new JsonArray(),
                };
                if (r["dueDate"] != null)
                    reply["dueDate"] = DateArray(Date((string)r["dueDate"]), ((string)r["dueDate"]).Length <= 10);
                if (completed)
                    reply["completedDate"] = DateArray(Date((string)r["completedDate"]), false);
                reminders.Add(reply);
            }
            JsonObject answer = new JsonObject { ["Reminders"] = reminders };
            if (!completed)
                answer["Collections"] = lists;
            return answer;
        }

        private JsonObject ReminderZone(string appleId)
        {
            return new JsonObject { ["zoneName"] = "Reminders", ["ownerRecordName"] = "_" + (string)Account(appleId)["dsid"], ["zoneType"] = "REGULAR_CUSTOM_ZONE" };
        }

        /// <summary>
        /// The account record, whose list ordering names the ids of its reminder lists, one a line.
        /// </summary>
        private JsonObject ReminderLists(string appleId, JsonObject body, ref int status)
        {
            string recordName = "Account/" + (string)ReminderZone(appleId)["ownerRecordName"];
            if ((string)body?["records"]?[0]?["recordName"] != recordName)
            {
                status = 404;
                return Error("no such record");
            }
            string ordering = string.Join("\n", Items(appleId, "reminders").Select(i => (string)i.Value["list"]).Distinct().Select((l, n) => n + "$" + ListId(l)));
            JsonObject fields = new JsonObject { ["ListIDsMergeableOrdering"] = new JsonObject { ["value"] = Convert.ToBase64String(Encoding.ASCII.GetBytes(ordering)) } };
            return new JsonObject { ["records"] = new JsonArray(new JsonObject { ["recordName"] = recordName, ["recordType"] = "Account", ["fields"] = fields }) };
        }

        private JsonObject ReminderRecords(string appleId, string listRecord)
        {
            JsonArray records = new JsonArray();
            foreach (JsonObject r in Items(appleId, "reminders").Select(i => i.Value).Where(r => "List/" + ListId((string)r["list"]) == listRecord))
            {
                JsonObject fields = new JsonObject
                {
                    ["TitleDocument"] = new JsonObject { ["value"] = TextDocument((string)r["title"]) },
                    ["CreationDate"] = Time((string)r["createdDate"]), ["LastModifiedDate"] = Time((string)r["lastModifiedDate"]),
                    ["Priority"] = new JsonObject { ["value"] = (int?)r["priority"] ?? 0 },
                    ["Flagged"] = new JsonObject { ["value"] = (bool?)r["flagged"] == true ? 1 : 0 },
                    ["Completed"] = new JsonObject { ["value"] = r["completedDate"] != null ? 1 : 0 },
                };
                if (r["description"] != null)
                    fields["NotesDocument"] = new JsonObject { ["value"] = TextDocument((string)r["description"]) };
                if (r["dueDate"] != null)
                    fields["StartDate"] = Time((string)r["dueDate"]);
                if (r["completedDate"] != null)
                    fields["CompletionDate"] = Time((string)r["completedDate"]);
                records.Add(new JsonObject { ["recordName"] = (string)r["guid"], ["recordType"] = "Reminder", ["fields"] = fields });
            }
            return new JsonObject { ["records"] = records };
        }

        private JsonObject Notes(string appleId)
        {
            JsonArray folders = new JsonArray(), notes = new JsonArray();
            foreach (string folder in Items(appleId, "notes").Select(i => (string)i.Value["folder"]).Distinct())
                folders.Add(new JsonObject { ["folderId"] = "Folder/" + folder, ["name"] = folder });
            foreach (JsonObject n in Items(appleId, "notes").Select(i => i.Value))
                notes.Add(new JsonObject
                {
                    ["noteId"] = (string)n["noteId"], ["folderId"] = "Folder/" + (string)n["folder"], ["subject"] = (string)n["subject"],
                    ["content"] = (string)n["content"], ["dateModified"] = (long)Time((string)n["dateModified"])["value"],
                });
            return new JsonObject { ["folders"] = folders, ["notes"] = notes };
        }

        private JsonObject NoteRecords(string appleId, string fileHost)
        {
            JsonArray records = new JsonArray();
            foreach (string folder in Items(appleId, "notes").Select(i => (string)i.Value["folder"]).Distinct())
                records.Add(new JsonObject { ["recordName"] = "Folder/" + folder, ["recordType"] = "Folder", ["fields"] = new JsonObject { ["titleEnc"] = Base64(folder) } });
            foreach (JsonObject n in Items(appleId, "notes").Select(i => i.Value))
            {
                JsonArray files = new JsonArray();
                foreach (JsonNode name in n["attachments"] as JsonArray ?? new JsonArray())
                {
                    FileInfo file = new FileInfo(AccountFile(appleId, Path.Combine("notes", "attachments"), (string)name));
                    files.Add(new JsonObject { ["fileName"] = file.Name, ["size"] = file.Exists ? file.Length : 0, ["downloadURL"] = fileHost + "/attachments/" + Uri.EscapeDataString(file.Name) });
                }
                JsonObject fields = new JsonObject
                {
                    ["titleEnc"] = Base64((string)n["subject"]), ["textEnc"] = Base64((string)n["content"] ?? string.Empty),
                    ["folder"] = new JsonObject { ["value"] = new JsonObject { ["recordName"] = "Folder/" + (string)n["folder"] } },
                    ["attachments"] = new JsonObject { ["value"] = files },
                };
                records.Add(new JsonObject
                {
                    ["recordName"] = (string)n["noteId"], ["recordType"] = "Note", ["fields"] = fields,
                    ["modified"] = new JsonObject { ["timestamp"] = (long)Time((string)n["dateModified"])["value"] },
                });
            }
            return new JsonObject { ["records"] = records };
        }

        /// <summary>
        /// The photo library: its indexing state, or a page of its masters from startRank, oldest
        /// first; a master's record name is its file name.
        /// </summary>
        private JsonObject PhotoRecords(string appleId, JsonObject body, string fileHost)
        {
            JsonArray records = new JsonArray();
            if ((string)body?["query"]?["recordType"] == "CheckIndexingState")
            {
                records.Add(new JsonObject { ["recordName"] = "_indexing", ["recordType"] = "CheckIndexingState", ["fields"] = new JsonObject { ["state"] = new JsonObject { ["value"] = "FINISHED" } } });
                return new JsonObject { ["records"] = records, ["syncToken"] = DateTime.UtcNow.Ticks.ToString() };
            }
            int start = 0;
            foreach (JsonNode filter in body?["query"]?["filterBy"] as JsonArray ?? new JsonArray())
                if ((string)filter["fieldName"] == "startRank")
                    start = (int)filter["fieldValue"]["value"];
            int limit = (int?)body?["resultsLimit"] ?? 200;
            foreach (FileInfo photo in Photos(appleId).Skip(start).Take(limit))
            {
                long time = new DateTimeOffset(photo.LastWriteTimeUtc).ToUnixTimeMilliseconds();
                JsonObject original = new JsonObject { ["size"] = photo.Length, ["downloadURL"] = fileHost + "/photos/" + Uri.EscapeDataString(photo.Name) };
                records.Add(new JsonObject
                {
                    ["recordName"] = photo.Name, ["recordType"] = "CPLMaster",
                    ["fields"] = new JsonObject { ["filenameEnc"] = Base64(photo.Name), ["resOriginalRes"] = new JsonObject { ["value"] = original } },
                    ["created"] = new JsonObject { ["timestamp"] = time }, ["modified"] = new JsonObject { ["timestamp"] = time },
                });
            }
            return new JsonObject { ["records"] = records };
        }

        private FileInfo[] Photos(string appleId)
        {
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(AccountFolder(appleId), "photos"));
            return folder.Exists ? folder.GetFiles().OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name, StringComparer.Ordinal).ToArray() : new FileInfo[0];
        }

        private static DateTime Date(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
        }

        /// <summary>
        /// A date as the services give it: [yyyymmdd, year, month, day, hour, minute, minutes of
        /// the day]; a day alone (all day) is given at noon with 0 minutes.
        /// </summary>
        private static JsonArray DateArray(DateTime time, bool allDay)
        {
            int hour = allDay ? 12 : time.Hour, minute = allDay ? 0 : time.Minute;
            return new JsonArray(time.Year * 10000 + time.Month * 100 + time.Day, time.Year, time.Month, time.Day, hour, minute, allDay ? 0 : hour * 60 + minute);
        }

        private static JsonObject Time(string text)
        {
            return new JsonObject { ["value"] = new DateTimeOffset(Date(text)).ToUnixTimeMilliseconds() };
        }

        private static JsonObject Base64(string text)
        {
            return new JsonObject { ["value"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) };
        }

        /// <summary>
        /// A text as the reminders database keeps it: gzip of a document whose string follows the
        /// bytes 0x1a, 0x00, 0x12.
        /// </summary>
        private static string TextDocument(string text)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(memory, CompressionMode.Compress, true))
                {
                    byte[] document = new byte[] { 0x1a, 0x00, 0x12 }.Concat(Encoding.UTF8.GetBytes(text)).ToArray();
                    zip.Write(document, 0, document.Length);
                }
                return Convert.ToBase64String(memory.ToArray());
            }
        }

        /// <summary>
        /// A reminder list's id, a UUID made from its title.
        /// </summary>
        private static string ListId(string list)
        {
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(list ?? string.Empty))).ToString().ToUpperInvariant();
        }
    }
}
