/*
 * Adds folders and notes to a Notes SQLite database and clears it, for the partial NotesDB9 class.
 * UpdateFolder dispatches on the folder's ItemState: to AddFolder, to ModifyNoteFolder (which
 * sends each inserted item through AddItem to AddNoteItem), or to DeleteFolder. New rows take
 * their keys from the shared counters maxCloud, maxObject and maxNoteData. InitMaxId reloads these
 * counters, each insert raises them, and UpdateCloudStateMax, UpdateNoteDataMax and
 * UpdateObjectMax write them back once the rows exist. The bRootFolder and bShowHidden flags keep
 * the local account setup and the unhide update to one run per instance. Most statements come in
 * several SQL variants picked by version.Major.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;

using ZALRELIN.Common;
using ZALRELIN.Utilities;

namespace ZALRELIN.Device.Base
{
    public partial class NotesDB9 : NotesDB
    {
        /// <summary>
        /// Creates the local account as three rows: a trash folder, a default folder, and the
        /// account root that both point to. Each takes the next object key and the next cloud-state
        /// key, in that order. For example, if InitMaxId loads maxObject 10 and maxCloud 20, the
        /// trash folder gets 11/21, the default folder 12/22 and the root 13/23. The return value
        /// is always 0.
        /// </summary>
        private int AddLocalRootFolder()
		{
			// Folder keys must be loaded first, because InsertUserFolder and InsertRootFolder
			// write userFolderKey and accountFolderKey as the entity type of each row.
			InitFolderKeys();
			InitMaxId();

			maxCloud++;

			maxObject++;
            double addTime = DateTime.Now.ToEpoch2001();
			string localAccountName = "3_On My iPhone";
			string recentlyDelName = "Recently Deleted";
			string rootFolderName = "Notes";
			string defaultFolderName = "On My iPhone";
			int trashFolderId = maxObject;
			int trashCloudid = maxCloud;
            maxCloud++;

            maxObject++;
            int defaultFolderId = maxObject;
            int defaultCloudid = maxCloud;
            maxCloud++;

            maxObject++;
            int rootFolderId = maxObject;
            int rootCloudId = maxCloud;

            // The trash and default folders are inserted before the root row, yet already carry
            // rootFolderId as both parent and account id. This works because the root key was
            // reserved above. Only the trash folder is inserted with hidden set to 1.
            InsertUserFolder(trashCloudid, trashFolderId, 3, 1, 1, addTime, rootFolderId, rootFolderId, "TrashFolder-LocalAccount", recentlyDelName, localAccountName, 1, 0);
            InsertUserFolder(defaultCloudid, defaultFolderId, 1, 0, 0, addTime, rootFolderId, rootFolderId, "DefaultFolder-LocalAccount", rootFolderName, localAccountName, 1, 0);
            // The root row's display name is the default folder name, and its uid marks it as the
            // local account.
            InsertRootFolder(rootCloudId, rootFolderId, 0, addTime, rootFolderId, "LocalAccount", localAccountName, 0, defaultFolderName, 3, 1, 0, 0);

            // Writing both maxima back stops a later InitMaxId from handing out the three keys
            // just used.
            this.helper.ExecuteNonQuery(NoteSql.UpdateCloudStateMax, new SQLiteParameter("@maxcloud", maxCloud));
   
            this.helper.ExecuteNonQuery(NoteSql.UpdateObjectMax, new SQLiteParameter("@maxnote", maxObject));
			return 0;
        }

        private void InsertRootFolder(int cloudid, int folderid, int sort, double dtTime, int parentid, string uid, string accountname, int localuser, string name, int accounttype, int choose, int finsh, int mac)
        {
            this.helper.ExecuteNonQuery(NoteSql.InsNoteFolderCloudState,
                new SQLiteParameter("@cloudstate", cloudid),
                new SQLiteParameter("@folderid", folderid),
                new SQLiteParameter("@foldertype", accountFolderKey),
                new SQLiteParameter("@doubleTime", dtTime),
                new SQLiteParameter("@localversion", localuser));

            this.helper.ExecuteNonQuery(NoteSql.InsertRootFolderObjectiOS,
               new SQLiteParameter("@folderid", folderid),
               new SQLiteParameter("@foldertype", accountFolderKey),
               new SQLiteParameter("@cloudstate", cloudid),
               new SQLiteParameter("@parentid", parentid),
               new SQLiteParameter("@accounttype", accounttype),
               new SQLiteParameter("@choose", choose),
               new SQLiteParameter("@finish",finsh),
               new SQLiteParameter("@mac", mac),
               new SQLiteParameter("@sort", sort),
               new SQLiteParameter("@doubletime", dtTime),
               new SQLiteParameter("@uid", uid),
               new SQLiteParameter("@accountname", accountname),
               new SQLiteParameter("@name", name)
               );
        }

        /// <summary>
        /// Writes a user folder as a cloud-state row followed by an object row, both typed with
        /// userFolderKey. Any exception is logged and rethrown, so AddFolder's catch turns it into
        /// a result of 0.
        /// </summary>
        private void InsertUserFolder(int cloudid, int folderid, int sort, int type, int hidden, double dtTime, int parentid, int accountid, string uid, 
            string foldername, string accountname, int localuser, int iscloud, string smartjson = "")
        {
            try
            {
                // An account id of 0 means the caller's lookup found nothing. It is replaced by
                // the same version-dependent default that GetZACCOUNTNames starts from: 5 for
                // major version 17 and up, otherwise 3.
                if (accountid == 0)
                {
                    if (version.Major >= 17)
                    {
                        accountid = 5;
                    }
                    else
                    {
                        accountid = 3;
                    }
                }
                this.helper.ExecuteNonQuery(NoteSql.InsNoteFolderCloudState,
                    new SQLiteParameter("@cloudstate", cloudid),
                    new SQLiteParameter("@folderid", folderid),
                    new SQLiteParameter("@foldertype", userFolderKey),
                    new SQLiteParameter("@incloud", iscloud),
                    new SQLiteParameter("@doubleTime", dtTime),
                    new SQLiteParameter("@localversion", localuser));
                // The object insert depends on the version. Major 16 and up uses the iOS16
                // statement when smartjson is non-empty and the iOS16Ex statement otherwise. Major
                // 15 uses the iOS15 statement, 13 and 14 use the iOS13 one, and anything lower
                // keeps the base statement. For example, major 14 runs
                // InsertNoteInLocalFolderObjectiOS13.
                string realSql = NoteSql.InsertNoteInLocalFolderObjectiOS;
                if (version.Major >= 16)
                {
                    if (!string.IsNullOrEmpty(smartjson))
                    {
                        realSql = NoteSql.InsertNoteInLocalFolderObjectiOS16;
                    }
                    else
                    {
                        realSql = NoteSql.InsertNoteInLocalFolderObjectiOS16Ex;
                    }
                }
                else if (version.Major >= 15)
                {
                    realSql = NoteSql.InsertNoteInLocalFolderObjectiOS15;
                }
                else if (version.Major >= 13)
                {
                    realSql = NoteSql.InsertNoteInLocalFolderObjectiOS13;
                }
                this.helper.ExecuteNonQuery(realSql,
                   new SQLiteParameter("@folderid", folderid),
                   new SQLiteParameter("@foldertype", userFolderKey),
                   new SQLiteParameter("@hidden", hidden),
                   new SQLiteParameter("@cloudstate", cloudid),
                   new SQLiteParameter("@parentid", parentid),
                   new SQLiteParameter("@type", type),
                   new SQLiteParameter("@accountid", accountid),
                   new SQLiteParameter("@sort", sort),
                   new SQLiteParameter("@doubletime", dtTime),
                   new SQLiteParameter("@uid", uid),
                   new SQLiteParameter("@accountname", accountname),
                   new SQLiteParameter("@foldername", foldername)
                   );
            }
            catch (Exception ex)
            {
                Loger.WriteLine("InsertUserFolder failed: ", ex);
                throw;
            }
        }

        private bool IsFolderIdExist(int folderid)
        {
            // A folder id exists when at least one object row has that primary key, whatever its
            // type or deletion state.
            int nCount = this.helper.ExecuteIntScalar("select count(*) from ZICCLOUDSYNCINGOBJECT where Z_PK = @folderid", new SQLiteParameter("@folderid", folderid));
            return (nCount > 0);
        }

        /// <summary>
        /// 获取iOS13需要的父节点id
        /// </summary>
        private int GetFolderParentId(int parentid, MediaFolderCategory foldercategory, out string accountname)
        {
            // Cloud-category folders prefer the cloud root and fall back to the local root. Every
            // other category prefers the local root and falls back to the cloud root. The out
            // account name follows whichever root is chosen, and the local root's name is read
            // from the database rather than taken from the constant. When neither root exists, the
            // result is 0.
            int realparent = parentid;
            if (foldercategory == MediaFolderCategory.MFC_iCloudNotes)
            {
                //进入icloud目录
                accountname = "1_iCloud";
                realparent = GetiCloudRootFolderId();
                if (realparent == 0)
                {
                    realparent = GetLocalRootFolderId();
                    if (realparent > 0)
                    {
                        accountname = GetLocalRootFolderAccountName();
                    }
                    else
                    {
                        accountname = "3_On My iPhone";
                    }
                }
            }
            else
            {
                //进入设备目录
                accountname = "3_On My iPhone";
                realparent = GetLocalRootFolderId();
                if (realparent == 0)
                {
                    accountname = "1_iCloud";
                    realparent = GetiCloudRootFolderId();
                }
                else
                {
                    accountname = GetLocalRootFolderAccountName();
                }
            }
            return realparent;
        }

        private int GetFolderRealId(INoteFolder folder)
        {
            // The default query looks for a folder under the local account, matching the title
            // against either the nested sorting title or ZTITLE2.
            int folderid = 0;
            string sqlcommand = "select Z_PK from ZICCLOUDSYNCINGOBJECT where  ZACCOUNTNAMEFORACCOUNTLISTSORTING like '%iPhone' and (ZNESTEDTITLEFORSORTING = @foldername or ZTITLE2 = @foldername)";
            // A cloud-category folder is searched under the cloud account only when a cloud root
            // exists. Otherwise it is matched against local folders like any other folder.
            if (folder.Category == MediaFolderCategory.MFC_iCloudNotes)
            {
                if (GetiCloudRootFolderId() > 0)
                {
                    sqlcommand = "select Z_PK from ZICCLOUDSYNCINGOBJECT where  ZACCOUNTNAMEFORACCOUNTLISTSORTING like '%iCloud' and (ZNESTEDTITLEFORSORTING = @foldername or ZTITLE2 = @foldername)";
                }
            }
            folderid = this.helper.ExecuteIntScalar(sqlcommand,
                    new SQLiteParameter("@foldername", folder.Title));
            // When no folder matches, the scalar is 0 or less and the caller's own folder.Id is
            // used instead.
            if (folderid <= 0)
            {
                folderid = folder.Id;
            }
            return folderid;
        }


        /// <summary>
        /// Runs once per instance. It clears ZISHIDDENNOTECONTAINER on every row that has an
        /// account sorting name and is not an account row. That includes the trash folder, which
        /// AddLocalRootFolder inserts with hidden set to 1.
        /// </summary>
        private void ShowHiddenFolder()
        {
            if (!this.bShowHidden)
            {
                this.bShowHidden = true;
                this.helper.ExecuteNonQuery("update ZICCLOUDSYNCINGOBJECT set ZISHIDDENNOTECONTAINER = 0 where ZACCOUNTNAMEFORACCOUNTLISTSORTING is not null and  Z_ENT != @rootfoldertype",
                    new SQLiteParameter("@rootfoldertype", accountFolderKey)
                    );
            }
        }

        /// <summary>
        /// Returns 1 when the folder was inserted, restored, or already present and not deleted.
        /// Returns 0 when any step throws, after logging the exception.
        /// </summary>
        private int AddFolder(INoteFolder folder)
		{
			try
			{
				InitFolderKeys();
				InitMaxId();
				// The local account is created only when this instance has not done so yet and
				// GetLocalFolderCount reports no local folders.
				if(!this.bRootFolder && GetLocalFolderCount() <= 0)
				{
					AddLocalRootFolder();
					this.bRootFolder = true;
				}

                string curMainAccountName = "3_On My iPhone";
                // The parent and account name come from whichever account root exists.
                // GetFolderParentId picks them based on the folder's category.
                int curMainParent = GetFolderParentId(folder.ParentId, folder.Category, out curMainAccountName);

				this.maxCloud++;
				// The object key is not taken from the counter. It is the key of an existing
				// folder with the same title, or else folder.Id. Writing it back to folder.Id lets
				// the caller see the key the folder ended up with.
				this.maxObject = GetFolderRealId(folder);
				folder.Id = this.maxObject;
				this.maxNoteData++;
	            double addTime = DateTime.Now.ToEpoch2001();

                string uid = GuidHelper.ToUUIDString(Guid.NewGuid());
                int folderid = this.maxObject;
                bool bDeleted = false;
                // A new row is inserted only when IsExistFolder reports no such folder. If it
                // reports one that is marked deleted, only the deletion mark is cleared. If the
                // folder exists and is not deleted, nothing is written.
                if(!IsExistFolder(folder, out bDeleted))
                {
                    int isicloud = 0;
                    // The cloud flag follows the chosen account name, compared case-insensitively,
                    // so a cloud folder that fell back to the local root is stored as not in the
                    // cloud.
                    if (curMainAccountName.ToLower().Contains("icloud"))
                    {
                        isicloud = 1;
                    }
                    this.maxCloud++;
                    //先查出所属账户id
                    string sql = NoteSql.InsertFolderSelectAccountId;
                    if (this.version.Major >= 16)
                    {
                        sql = NoteSql.InsertFolderSelectiOS16AccountId;
                    }
                    else if (this.version.Major >= 15)
                    {
                        sql = NoteSql.InsertFolderSelectiOS15AccountId;
                    }
                    else if (this.version.Major >= 13)
                    {
                        sql = NoteSql.InsertFolderSelectiOS13AccountId;
                    }
                    int accountid = this.helper.ExecuteIntScalar(sql,
                        new SQLiteParameter("@parentid", curMainParent));
                    folderid = this.maxObject;
                    // User folders are inserted with sort 2, type 0, not hidden, and local version
                    // 1. The folder's SmartJson only decides which iOS16 statement
                    // InsertUserFolder uses.
                    InsertUserFolder(this.maxCloud, folderid, 2, 0, 0, addTime, curMainParent, accountid, uid,
                        folder.Title, curMainAccountName, 1, isicloud, folder.SmartJson);

                    // The counters are stored only on the insert path, because the restore path
                    // allocates nothing new.
                    this.helper.ExecuteNonQuery(NoteSql.UpdateCloudStateMax,
                        new SQLiteParameter("@maxcloud", this.maxCloud));

                    this.helper.ExecuteNonQuery(NoteSql.UpdateNoteDataMax,
                        new SQLiteParameter("@notedataid", this.maxNoteData));

                    this.helper.ExecuteNonQuery(NoteSql.UpdateObjectMax,
                        new SQLiteParameter("@maxnote", this.maxObject));
                }
                else if(bDeleted)
                {
                    //如果之前数据存在 那么更新状态即可
                    this.helper.ExecuteNonQuery("update ZICCLOUDSYNCINGOBJECT set ZMARKEDFORDELETION = 0 where Z_PK = @folderid ",
                        new SQLiteParameter("@folderid", folderid));
                }
			}
			catch (Exception ex)
			{
				Loger.WriteLine("", ex);
				return 0;
			}
            return 1;
        }

        private int AddItem(INoteItem item, int folderid)
        {
            // The item's modified time, as seconds since the 2001 epoch, becomes both the creation
            // and the modification time. The result is always 1, and exceptions reach the caller.
            double addTime = item.ModifiedTime.ToEpoch2001();
            AddNoteItem(folderid, addTime, item);
            return 1;
        }

        /// <summary>
        /// Returns the column names found by SelectZACCOUNTCloumnNames on ZICCLOUDSYNCINGOBJECT,
        /// and sets accountid along the way. accountid starts at the version default: 5 for major
        /// 17 and up, otherwise 3. An exception is logged, and the names loaded so far are still
        /// returned.
        /// </summary>
        private string[] GetZACCOUNTNames(out int accountid)
        {
            List<string> zAccountColumnNameList = new List<string>();
            if (this.version.Major >= 17)
            {
                accountid = 5;
            }
            else
            {
                accountid = 3;
            }
            try
            {
                string zAccountColumnName = string.Empty;
                string selectZAccountSqlCommand = string.Empty;
                zAccountColumnNameList = this.helper.ExecuteStringList(NoteSql.SelectZACCOUNTCloumnNames,
                    new SQLiteParameter("@tablename", "ZICCLOUDSYNCINGOBJECT"));
                if (zAccountColumnNameList != null)
                {
                    foreach (string v in zAccountColumnNameList)
                    {
                        if (!string.IsNullOrEmpty(v))
                        {
                            // Each new name is put in front of the list, so the SELECT reads the
                            // columns in reverse. For example, names [A, B] become "B, A".
                            if (!string.IsNullOrEmpty(zAccountColumnName))
                            {
                                zAccountColumnName = v + ", " + zAccountColumnName;
                            }
                            else
                            {
                                zAccountColumnName = v;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(zAccountColumnName))
                    {
                        selectZAccountSqlCommand = string.Format("select {0} from ZICCLOUDSYNCINGOBJECT", zAccountColumnName);
                        using (SQLiteDataReader reader = this.helper.ExecuteReader(selectZAccountSqlCommand))
                        {
                            int nZAccountColumn = zAccountColumnNameList.Count;
                            // Every row is scanned. The break only leaves the column loop, so
                            // accountid ends up as the first positive column value of the last row
                            // that has one.
                            while (reader.Read())
                            {
                                for (int i = 0; i < nZAccountColumn; i++)
                                {
                                    int value = reader.GetInt32(i, 0);
                                    if (value > 0)
                                    {
                                        // 假定一个ID不能出现在不同种类的数据中
                                        accountid = value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Loger.WriteLine("GetZACCOUNTNames failed: ", ex);
            }
            return zAccountColumnNameList.ToArray();
        }

        void AddNoteItem(int folderid, double addTime, INoteItem item)
        {
            // The local account is ensured here as well, so notes can be added without an earlier
            // AddFolder call.
            if (!this.bRootFolder && GetLocalFolderCount() <= 0)
            {
                AddLocalRootFolder();
                this.bRootFolder = true;
            }
            // When the target folder key is missing, the note goes to the local notes folder, or
            // to the cloud notes folder when there is no local one.
            if (!IsFolderIdExist(folderid))
            {
                folderid = GetLocalNotesFolderId();
                if (folderid == 0)
                {
                    folderid = GetiCloudNotesFolderId();
                }
            }
            ShowHiddenFolder();
            // The maxima are reloaded after the possible AddLocalRootFolder, so the new note's
            // keys come after the rows it just wrote.
            InitMaxId();

            //插入数据库
            this.maxCloud++;
            this.maxObject++;
            this.maxNoteData++;
            item.Id = this.maxObject;
            string uid = GuidHelper.ToUUIDString(Guid.NewGuid());
            string thumbnailuid = null;

            int noteId = this.maxObject;
            // A negative value means a modified time before 2001. It is replaced with the current
            // time.
            if (addTime < 0)
            {
                addTime = DateTime.Now.ToEpoch2001();
            }

			//去掉无用格式
			item.Content = item.Content.Replace("￼", "").TrimEnd('\n');
			// The object replacement character and trailing newlines are removed from both the
			// body and the title.
			item.Title = item.Title.Replace("￼", "").TrimEnd('\n');
			//正文长度小于等于该长度 编辑会崩溃 原因也是不知道
			if (item.Content.Length >= 145)
			{
				// The padding check uses the length modulo 256, written as length minus
				// length/256*256. It also checks the first byte of NoteData's length encoding
				// against the same 145 to 152 range. For example, a 401-character body gives 401 -
				// 256 = 145, so spaces are appended. The padded text is what later gets encoded
				// and counted.
				byte[] data = NoteData.GetNodeContentLength(item.Content.Length, false, false).ToArray();
				int nRemainder = item.Content.Length - item.Content.Length / 256 * 256;
				if ((nRemainder >= 145) && (nRemainder <= 152) || (data[0] >= 145 && data[0] <= 152))
				{
					item.Content += "           ";
				}
			}

            byte[] unencrypt_blob = Encoding.UTF8.GetBytes(item.Content);
			// The account-id query is chosen for 16 and up, 15, or 13 to 14, with the base query
			// below 13. The object insert is first set to the iOS13 form for 13 and up, then the
			// chain that follows overrides it for 14, 15 and 16 and up.
			string accountidSql = NoteSql.InsertTextSelectAccountId;
			string noteObjectSql = NoteSql.InsertTextNoteObjectTable;
            if (this.version.Major >= 13)
            {
                noteObjectSql = NoteSql.InsertTextiOS13NoteObjectTable;
                if (this.version.Major >= 16)
                {
                    accountidSql = NoteSql.InsertTextSelectiOS16AccountId;
                }
                else if (this.version.Major >= 15)
                {
                    accountidSql = NoteSql.InsertTextSelectiOS15AccountId;
                }
                else
                {
                    accountidSql = NoteSql.InsertTextSelectiOS13AccountId;
                }
            }
			if (this.version.Major >= 16)
			{
				noteObjectSql = NoteSql.InsertTextiOS16NoteObjectTable;
			}
			else if (this.version.Major >= 15)
			{
				noteObjectSql = NoteSql.InsertTextiOS15NoteObjectTable;
			}
			else if (this.version.Major >= 14)
			{
				noteObjectSql = NoteSql.InsertTextiOS14NoteObjectTable;
			}


			// The account id is looked up from the resolved folder key. A result of 0 is replaced
			// by the fixed value 3.
			int noteFolderParent = this.helper.ExecuteIntScalar(accountidSql, new SQLiteParameter("@folderid", folderid));
			if (noteFolderParent == 0)
            {
                //都没找到 那么将上级节点指定为iCloud里的备忘录
                noteFolderParent = 3;
            }
            // Only the 14-and-up statements take a snippet parameter. Apart from that, both calls
            // bind the same values.
            if (this.version.Major >= 14)
			{
				this.helper.ExecuteNonQuery(noteObjectSql,
					new SQLiteParameter("@noteid", noteId),
					new SQLiteParameter("@notekey", this.noteKey),
					new SQLiteParameter("@cloudstateid", maxCloud),
                    new SQLiteParameter("@accountid", noteFolderParent),
					new SQLiteParameter("@notedataid", this.maxNoteData),
					new SQLiteParameter("@doublecreatetime", addTime),
					new SQLiteParameter("@lastviewtime", DateTime.MinValue),
					new SQLiteParameter("@doublemodifytime", addTime),
					new SQLiteParameter("@uid", uid),
					new SQLiteParameter("@snippet", item.Snippet),
					new SQLiteParameter("@thumbuid", thumbnailuid),
					new SQLiteParameter("@notetext", item.Title)
					);
            }
            else
            {
                this.helper.ExecuteNonQuery(noteObjectSql,
                    new SQLiteParameter("@noteid", noteId),
                    new SQLiteParameter("@notekey", this.noteKey),
                    new SQLiteParameter("@cloudstateid", maxCloud),
                    new SQLiteParameter("@accountid", noteFolderParent),
					new SQLiteParameter("@notedataid", this.maxNoteData),
                    new SQLiteParameter("@doublecreatetime", addTime),
                    new SQLiteParameter("@lastviewtime", DateTime.MinValue),
                    new SQLiteParameter("@doublemodifytime", addTime),
                    new SQLiteParameter("@uid", uid),
                    new SQLiteParameter("@thumbuid", thumbnailuid),
                    new SQLiteParameter("@notetext", item.Title)
                    );
            }


            // This cloud-state row shares maxCloud with the object row's @cloudstateid, which
            // links the two.
            this.helper.ExecuteNonQuery(NoteSql.InsertTextNoteCloudStateTable,
                new SQLiteParameter("@notecloudid", this.maxCloud),
                new SQLiteParameter("@noteopt", this.noteOpt),
                new SQLiteParameter("@noteid", noteId),
                new SQLiteParameter("@notekey", this.noteKey),
                new SQLiteParameter("@doubleTime", addTime));

            // The attachment list is always empty here. The body blob is built from the UTF-8
            // bytes and the character count of the padded content.
            List<BaseIOSNoteAttachmentRecord> attachments = new List<BaseIOSNoteAttachmentRecord>();
            bool iscontent = (!String.IsNullOrEmpty(item.Content));
            NoteData note_data = new NoteData();
			byte[] bytes = note_data.CreateEncryNoteData(iscontent, folderid,
													 unencrypt_blob, item.Content.Length, attachments);
            this.helper.ExecuteNonQuery(NoteSql.InsertNoteDataTable,
                new SQLiteParameter("@notedataid", this.maxNoteData),
                new SQLiteParameter("@notedatatype", this.noteDataKey),
                new SQLiteParameter("@noteid", noteId),
                new SQLiteParameter("@notedata", bytes));


			// Below major 11, the link statement is a format string with userFolderKey and noteKey
			// placed into its text. Version 11 and up uses a fixed statement.
			if (this.version.Major < 11)
			{
				string updateSql = string.Format(NoteSql.UpdateNoteInLocalFolderiOS9, this.userFolderKey, this.noteKey);
				this.helper.ExecuteNonQuery(updateSql,
					new SQLiteParameter("@folderid", folderid),
					new SQLiteParameter("@noteid", noteId));
			}
			else
			{
				this.helper.ExecuteNonQuery(NoteSql.UpdateNoteFolderiOS11,
					new SQLiteParameter("@folderid", folderid),
					new SQLiteParameter("@noteid", noteId));
			}

            // The counters are stored only after every insert has succeeded. If an earlier
            // statement throws, nothing is written back and the exception reaches the caller.
            this.helper.ExecuteNonQuery(NoteSql.UpdateCloudStateMax,
                new SQLiteParameter("@maxcloud", this.maxCloud));

            this.helper.ExecuteNonQuery(NoteSql.UpdateNoteDataMax,
                new SQLiteParameter("@notedataid", this.maxNoteData));

            this.helper.ExecuteNonQuery(NoteSql.UpdateObjectMax,
                new SQLiteParameter("@maxnote", this.maxObject));

        }

        private void AddAttachment(int maxCloud, int noteid, int folderid, double addTime,
            BaseIOSNoteAttachmentRecord attachment)
        {
        }

        /// <summary>
        /// The GZip stream must be disposed before ToArray so that its final block and footer reach
        /// the MemoryStream. ToArray still works after the underlying stream is closed.
        /// </summary>
        byte[] Compress(byte[] input)
        {
            using (MemoryStream result = new MemoryStream())
            {
                using (System.IO.Compression.GZipStream zipStream = new System.IO.Compression.GZipStream(result, System.IO.Compression.CompressionMode.Compress))
                {
                    zipStream.Write(input, 0, input.Length);
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Adds or deletes each item according to its state and ignores any other state. Inserted
        /// items go into folder.Id. The result is the value from the last item that was added or
        /// deleted, and 0 when there are no items.
        /// </summary>
        int ModifyNoteFolder(INoteFolder folder)
        {
            int nResult = 0;
            if (folder.Items != null && folder.Items.Count > 0)
            {
                foreach (INoteItem item in folder.Items)
                {
                    DataItemState state = item.ItemState;
                    switch (state)
                    {
                        case (DataItemState.Inserted):
                            {
                                nResult = AddItem(item, folder.Id);
                                break;
                            }
                        case (DataItemState.Deleted):
                            {
                                nResult = DeleteItem(item);
                                break;
                            }
                    }
                }
            }
            return nResult;
        }

        /// <summary>
        /// 更新备忘录夹
        /// </summary>
        /// <param name="folder">文件夹对象</param>
        public int UpdateFolder(INoteFolder folder)
        {
            // Any state other than Deleted, Modified or Inserted returns 0 without touching the
            // database.
            int nResult = 0;
            switch (folder.ItemState)
            {
                case DataItemState.Deleted:
                    nResult = DeleteFolder(folder);
                    break;
                case DataItemState.Modified:
                    nResult = ModifyNoteFolder(folder);
                    break;
                case DataItemState.Inserted:
                    nResult = AddFolder(folder);
                    break;
            }
            return nResult;
        }

        public int UpdateAttachment(BaseIOSNoteAttachment<BaseIOSNoteAttachmentRecord> attachment)
        {
            return -1;
        }


        /// <summary>
        /// The statements run in array order, starting with share, attachment and search data and
        /// ending with the folder, account and base tables.
        /// </summary>
        private static readonly string[] clearDBSqls = new string[] {
            NoteSql.DeleteNoteShareOwner,
            NoteSql.DeleteNoteAdditionalData,
            NoteSql.DeleteNoteShareMetaData,
            NoteSql.DeleteNoteSyncLogData,
            NoteSql.DeleteNoteShareEncryptData,
            NoteSql.DeleteNoteShareInfoData,
            NoteSql.DeleteNoteShareInfo,
            NoteSql.DeleteNoteOwner,
            NoteSql.DeleteNoteAttachmentAssetData,
            NoteSql.DeleteNoteAttachmentPreView,
            NoteSql.DeleteNoteAttachmentDataCount,
            NoteSql.DeleteNoteAttachmentData,
            NoteSql.DeleteNoteAttachmentMetaData,
            NoteSql.DeleteUnknownSequence,
            NoteSql.DeleteNoteAttachment,
            NoteSql.DeleteNoteMentionData,
            NoteSql.DeleteNoteModernDeleteMap,
            NoteSql.DeleteNoteModernSearch,
            NoteSql.DeleteNoteInstantBaseData,
            NoteSql.DeleteNoteState,
            NoteSql.DeleteNoteData,
            NoteSql.DeleteNoteCloudStateData,
            NoteSql.DeleteNoteInfo,
            NoteSql.DeleteNoteFolderLink,
            NoteSql.DeleteNoteFolderData,
            NoteSql.DeleteNoteFolderInfo,
            NoteSql.DeleteNoteNewer,
            NoteSql.DeleteNoteAccountPush,
            NoteSql.DeleteNoteBaseData,
            NoteSql.DeleteNoteBase
         };

        /// <summary>
        /// This is the list for major 13 and up. It also deletes folder hierarchy data, before the
        /// note data, and media rows, before the note info.
        /// </summary>
        private static readonly string[] clearDBiOS13Sqls = new string[] {
            NoteSql.DeleteNoteShareOwner,
            NoteSql.DeleteNoteAdditionalData,
            NoteSql.DeleteNoteShareMetaData,
            NoteSql.DeleteNoteSyncLogData,
            NoteSql.DeleteNoteShareEncryptData,
            NoteSql.DeleteNoteShareInfoData,
            NoteSql.DeleteNoteShareInfo,
            NoteSql.DeleteNoteOwner,
            NoteSql.DeleteNoteAttachmentAssetData,
            NoteSql.DeleteNoteAttachmentPreView,
            NoteSql.DeleteNoteAttachmentDataCount,
            NoteSql.DeleteNoteAttachmentData,
            NoteSql.DeleteNoteAttachmentMetaData,
            NoteSql.DeleteUnknownSequence,
            NoteSql.DeleteNoteAttachment,
            NoteSql.DeleteNoteMentionData,
            NoteSql.DeleteNoteModernDeleteMap,
            NoteSql.DeleteNoteModernSearch,
            NoteSql.DeleteNoteInstantBaseData,
            NoteSql.DeleteNoteState,
            NoteSql.DeleteNoteFolderHierarchyData,
            NoteSql.DeleteNoteData,
            NoteSql.DeleteNoteCloudStateData,
            NoteSql.DeleteNoteMedia,
            NoteSql.DeleteNoteInfo,
            NoteSql.DeleteNoteFolderLink,
            NoteSql.DeleteNoteFolderData,
            NoteSql.DeleteNoteFolderInfo,
            NoteSql.DeleteNoteNewer,
            NoteSql.DeleteNoteAccountPush,
            NoteSql.DeleteNoteBaseData,
            NoteSql.DeleteNoteBase
        };

        /// <summary>
        /// These extra deletes run only for major version 10 and below, after the general list.
        /// </summary>
        private static readonly string[] clear10DBSqls = new string[] {
             NoteSql.Delete10NoteData,
             NoteSql.Delete10NoteToFolder,
             NoteSql.Delete10Folder,
            NoteSql.Delete10BaseData
         };

        /// <summary>
        /// The result is the sum of the counts returned by the helper for each batch.
        /// </summary>
        public int ClearAll()
        {
            int nRows = 0;
            if (this.version.Major >= 13)
            {
                nRows += this.helper.ExecuteNonQuery(clearDBiOS13Sqls);
            }
            else
            {
                nRows += this.helper.ExecuteNonQuery(clearDBSqls);
            }

            if (this.version.Major <= 10)
            {
                nRows += this.helper.ExecuteNonQuery(clear10DBSqls);
            }
            return nRows;
        }

        public void Commit()
        {

        }
	}
}
