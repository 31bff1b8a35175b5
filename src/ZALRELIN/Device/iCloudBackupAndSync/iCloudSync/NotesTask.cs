using Newtonsoft.Json.Linq;
using ZALRELIN.Common;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Loads the account's notes from the old notes service ("/no/startup"): its folders, then
    /// each note into its folder; it replaces what the folder list held.
    /// </summary>
    internal class NotesTask : iCloudSyncRequestTask
    {
        private readonly NoteFolderList folders;

        public NotesTask(string baseUrl, NoteFolderList folders, params RequestParameter[] parameters)
            : base(baseUrl + "/no/startup", parameters)
        {
            this.folders = folders;
        }

        protected override bool OnWork(object workUserState)
        {
            Loger.Trace("sync NotesTask OnWork.");
            folders.ListClear();
            bool success = base.OnWork(workUserState);
            if (success)
            {
                foreach (JToken folder in jresponse["folders"] as JArray ?? new JArray())
                {
                    folders.Add(folder.Value<string>("name"), folder.Value<string>("folderId"));
                }
                foreach (JToken note in jresponse["notes"] as JArray ?? new JArray())
                {
                    NoteFolder folder = folders.FindBySyncId(note.Value<string>("folderId"));
                    if (folder == null)
                    {
                        Loger.Warn("sync NotesTask note without folder: " + note.Value<string>("noteId"));
                        continue;
                    }
                    NoteItem item = folder.Items.Add(note.Value<string>("subject"), note.Value<string>("noteId"),
                        UnixTimeStampToDateTime(note.Value<double>("dateModified")));
                    item.Content = note.Value<string>("content");
                }
                folders.AcceptChanges();
                foreach (NoteFolder folder in folders)
                {
                    folder.Items.AcceptChanges();
                }
            }
            Loger.Trace("sync NotesTask OnWork end." + success + ",errorCode:" + ErrorCode);
            return success;
        }

        public override RequestType RequestType
        {
            get { return RequestType.Notes; }
        }
    }
}
