using System;
using System.Text;
using Newtonsoft.Json.Linq;
using ZALRELIN.Common;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Loads the account's notes from the notes database of the ckdatabasews service: a query of
    /// its Folder and Note records, whose titles and texts come base64-encoded (titleEnc,
    /// textEnc); each note's attachments are downloaded into the websync/Notes folder. It
    /// replaces what the folder list held, and fails when an attachment fails to download.
    /// </summary>
    internal class NotesTask2 : iCloudSyncRequestTask
    {
        private const string query = "{\"query\":{\"recordType\":\"Notes\"},\"zoneID\":{\"zoneName\":\"Notes\"}}";
        private readonly NoteFolderList folders;

        public NotesTask2(string baseUrl, NoteFolderList folders, params RequestParameter[] parameters)
            : base(baseUrl + "/database/1/com.apple.notes/production/private/records/query", parameters)
        {
            this.folders = folders;
            this.parameters.Add(new RequestParameter(string.Empty, query, true));
        }

        protected override bool OnWork(object workUserState)
        {
            Loger.Trace("sync NotesTask2 OnWork.");
            folders.ListClear();
            bool success = base.OnWork(workUserState);
            if (success)
            {
                JArray records = jresponse["records"] as JArray ?? new JArray();
                foreach (JToken record in records)
                {
                    if ("Folder".Equals(record.Value<string>("recordType")))
                    {
                        folders.Add(Decode(record["fields"]["titleEnc"]), record.Value<string>("recordName"));
                    }
                }
                foreach (JToken record in records)
                {
                    if (!"Note".Equals(record.Value<string>("recordType")) || IsCancelled)
                    {
                        continue;
                    }
                    JToken fields = record["fields"];
                    NoteFolder folder = fields["folder"] != null ? folders.FindBySyncId(fields["folder"]["value"].Value<string>("recordName")) : null;
                    if (folder == null)
                    {
                        Loger.Warn("sync NotesTask2 note without folder: " + record.Value<string>("recordName"));
                        continue;
                    }
                    NoteItem note = folder.Items.Add(Decode(fields["titleEnc"]), record.Value<string>("recordName"),
                        UnixTimeStampToDateTime(record["modified"].Value<double>("timestamp")));
                    note.Content = Decode(fields["textEnc"]);
                    if (fields["attachments"] != null)
                    {
                        foreach (JToken file in fields["attachments"]["value"] as JArray ?? new JArray())
                        {
                            note.Attachments.Add(file.Value<string>("fileName"), file.Value<string>("downloadURL"), file.Value<long>("size"));
                        }
                    }
                    MultiAsyncTask downloads = new NoteAttachmentDownloads(note).DownloadTask;
                    if (downloads != null && !ExecuteTask(downloads))
                    {
                        ErrorText = "Download error.";
                        success = false;
                    }
                }
                folders.AcceptChanges();
                foreach (NoteFolder folder in folders)
                {
                    folder.Items.AcceptChanges();
                }
            }
            Loger.Trace("sync NotesTask2 OnWork end." + success + ",errorCode:" + ErrorCode);
            return success;
        }

        private static string Decode(JToken field)
        {
            return field == null ? string.Empty : Encoding.UTF8.GetString(Convert.FromBase64String(field.Value<string>("value")));
        }

        public override RequestType RequestType
        {
            get { return RequestType.Notes; }
        }
    }
}
