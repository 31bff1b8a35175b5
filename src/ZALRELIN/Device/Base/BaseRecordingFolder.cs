/*
 * Wraps a BaseRecordingFolderRecord so that a recording folder can be read and renamed through the
 * folder interfaces. Title, Id, UUID, rank and type read and write the wrapped record's fields
 * directly, so every change lands on Record itself. Subclasses supply Category, Attributes, Kind
 * and Save, and Save decides how those edits reach the device.
 */
namespace ZALRELIN.Device.Base
{
	public abstract class BaseRecordingFolder<T> : DataItem<T>, IRecordingFolder, IBaseFolder, IRenamableTitledObject, ITitledObject, IRWIntIdKeyDataItem, IDataItem, IMobileItemSync, IMobileAssignable where T : BaseRecordingFolderRecord, new()
	{
		protected IRecordingList items;

		protected MediaAttributes attrs;

		public IRecordingList Items => items;

		public abstract MediaFolderCategory Category { get; }

		public abstract MediaAttributes Attributes { get; }

		public abstract MediaFolderKind Kind { get; }

		public string Title
		{
			get
			{
				return Record.folderName;
			}
			set
			{
				Record.folderName = value;
			}
		}

		public int Id
		{
			get
			{
				return Record.folderId;
			}
			set
			{
				Record.folderId = value;
			}
		}

		public string UUID
		{
			get
			{
				return Record.uid;
			}
			set
			{
				Record.uid = value;
			}
		}

		public int rank
		{
			get
			{
				return Record.rank;
			}
			set
			{
				Record.rank = value;
			}
		}

		public int type
		{
			get
			{
				return Record.type;
			}
			set
			{
				Record.type = value;
			}
		}

		public BaseRecordingFolder()
		{
		}

		public BaseRecordingFolder(T record) : base(record)
		{
		}

		/// <summary>
		/// Copies only Title, UUID, rank and Id from another folder; type and itemsCount are left
		/// as they were. A source that is null or not an IRecordingFolder is ignored without error.
		/// </summary>
		public void Assign(object source)
		{
			IRecordingFolder recordingFolder = source as IRecordingFolder;
			if (recordingFolder != null)
			{
				Title = recordingFolder.Title;
				UUID = recordingFolder.UUID;
				rank = recordingFolder.rank;
				Id = recordingFolder.Id;
			}
		}

		public abstract IAsyncTask Save(SyncItemCompletedHandler completed, object userState);
	}
}
