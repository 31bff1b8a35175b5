/*
 * Reads folders, notes and attachment thumbnails from an iOS notes SQLite database, choosing the
 * SQL text by the device version held in version. Each method is a lazy iterator, so its queries
 * run through helper.ExecuteDataReader only as the caller enumerates, and each row is filled into
 * a fresh record. EnumerateFolders also rebuilds DicFoldersNames as it goes, so that dictionary is
 * complete only after that enumeration has run to its end.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
	public partial class NotesDB9 : NotesDB, INotesDB, IDisposable
	{
		public enum NoteFolderType
		{
			Local,
			iCloud,
			UserLocal,
			UseriCloud,
			Smart
		}

		public IEnumerable<BaseIOSNoteAttachmentThumbnailRecord> EnumerateAttachmentThumbnails(BaseIOSNoteAttachmentRecord item)
		{
			if (!Exists)
			{
				yield break;
			}
			string thumbnailsSql = NoteSql.GetiOS9AttachmentThumbnails;
			if (version.Major >= 18)
			{
				thumbnailsSql = NoteSql.GetiOS18AttachmentThumbnails;
			}
			foreach (ThumbnailItem current in helper.ExecuteDataReader<ThumbnailItem>(thumbnailsSql, new SQLiteParameter("@attachmentid", item.id)))
			{
				BaseIOSNoteAttachmentThumbnailRecord record = new BaseIOSNoteAttachmentThumbnailRecord();
				current.Fill(record);
				yield return record;
			}
		}

		public IEnumerable<BaseNoteRecord> EnumerateFolderNotes(INoteFolder folder)
		{
			string fieldsSql = NoteSql.GetNotesiOS9Fields;
			string extraWhereSql = string.Empty;
			// isIOS93 is true for 9.3 and every later version, and it is passed on to Fill. For
			// example, 9.3 appends the 9.3 fields to the iOS 9 list, 12.0 uses the iOS 10 list,
			// and 16.0 uses the iOS 15 list.
			bool isIOS93 = version >= new Version(9, 3);
			if (version >= new Version(15, 0))
			{
				fieldsSql = NoteSql.GetNotesiOS15Fields;
			}
			else if (version >= new Version(10, 0))
			{
				fieldsSql = NoteSql.GetNotesiOS10Fields;
			}
			else if (isIOS93)
			{
				fieldsSql += NoteSql.GetNotesiOS93Fields;
			}
			string notesSql;
			if (version.Major >= 11)
			{
				// From major version 11 on, a Notes-category folder with ParentId 0 is treated as
				// the local root and gets the root-note filter. Every other folder is filtered by
				// @folderid.
				notesSql = ((folder.Category != MediaFolderCategory.Notes || folder.ParentId != 0) ? (fieldsSql + NoteSql.GetNotesiOS9From + NoteSql.GetNotesiOS9Where + NoteSql.SelectFolderNoteRecordsWhereiOS11 + extraWhereSql + NoteSql.GetNoteiOS9Order) : (fieldsSql + NoteSql.GetNotesiOS9From + NoteSql.GetNotesiOS9Where + NoteSql.SelectLoclRootNoteRecordsWhereiOS11 + extraWhereSql + NoteSql.GetNoteiOS9Order));
			}
			else
			{
				// Before version 11, the table keys are formatted into the SQL text, not bound as
				// parameters.
				string folderFromSql = string.Format(NoteSql.SelectFolderNoteRecordsFrom, userFolderKey);
				string folderWhereSql = string.Format(NoteSql.SelectFolderNoteRecordsWhereiOS9, noteKey, userFolderKey);
				notesSql = fieldsSql + NoteSql.GetNotesiOS9From + folderFromSql + NoteSql.GetNotesiOS9Where + folderWhereSql + extraWhereSql + NoteSql.GetNoteiOS9Order;
			}
			foreach (NoteDB9Item current in helper.ExecuteDataReader<NoteDB9Item>(notesSql, new SQLiteParameter("@folderid", folder.Id)))
			{
				BaseNoteRecord baseNoteRecord = new BaseNoteRecord();
				current.Fill(baseNoteRecord, isIOS93);
				SetNoteTip(baseNoteRecord);
				// SetNoteTip runs before this check, and notes marked as recovered are then
				// dropped from the results.
				if (baseNoteRecord.IsRecovered)
				{
					continue;
				}
				yield return baseNoteRecord;
			}
		}

		public IEnumerable<BaseIOSNoteFolderRecord> EnumerateFolders()
		{
			// The dictionary is cleared on each enumeration, so entries reflect only the folders
			// reached in the current pass.
			DicFoldersNames.Clear();
			string rootFoldersSql = NoteSql.GetRootFolders;
			string userFoldersSql = NoteSql.GetUserFolders;
			if (version.Major >= 16)
			{
				rootFoldersSql = NoteSql.GetRootFoldersIOS16;
				userFoldersSql = NoteSql.GetUserFoldersiOS16;
			}
			else if (version.Major >= 15)
			{
				rootFoldersSql = NoteSql.GetRootFoldersIOS15;
			}
			foreach (FolderItem current in helper.ExecuteDataReader<FolderItem>(rootFoldersSql, new SQLiteParameter("@accountType", accountFolderKey)))
			{
				BaseIOSNoteFolderRecord rootRecord = new BaseIOSNoteFolderRecord();
				current.Fill(rootRecord);
				// Child folders are queried per root by @parentid. A child with an empty title
				// takes the root's title, and every child takes the root's category.
				foreach (FolderItem child in helper.ExecuteDataReader<FolderItem>(userFoldersSql, new SQLiteParameter("@parentid", current.id)))
				{
					BaseIOSNoteFolderRecord folderRecord = new BaseIOSNoteFolderRecord();
					child.Fill(folderRecord);
					if (string.IsNullOrEmpty(folderRecord.title))
					{
						folderRecord.title = rootRecord.title;
					}
					folderRecord.category = rootRecord.category;
					// Deleted children are not yielded but are still recorded by SetFolderDic.
					if (!folderRecord.isdelete)
					{
						yield return folderRecord;
					}
					SetFolderDic(folderRecord);
				}
				// Root folders themselves are never yielded. Each root is added to the dictionary
				// only after all of its children.
				SetFolderDic(rootRecord);
			}
		}
	}
}
