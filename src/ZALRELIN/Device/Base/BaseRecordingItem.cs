/*
 * Presents one recording record as an audio media item. Title, path, duration, times, Id and
 * FolderId come from the wrapped record, while category, medium, media type, attributes and size
 * are fixed values. Members derived from the path split Record.Path by Unix rules. Get,
 * GetThumbnail, Put, SetThumbnail and Save all return null, so Open is the only member here that
 * reaches the file's contents.
 */
using System;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.Base
{
	public abstract class BaseRecordingItem<T> : DataItem<T>, IRecordingMedia, IPlayableMedia, IMedia, IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IBaseMetaInfo, IObjectIdKeyDataItem where T : BaseIOSRecordingRecord, new()
	{
		public int FolderId
		{
			get
			{
				return Record.FolderId;
			}
			set
			{
				Record.FolderId = value;
			}
		}

		public double Duration => Record.Duration;

		public MediaCategoryType Category => MediaCategoryType.Tape;

		/// <summary>
		/// The name is taken with Unix separators; for example "Recordings/a.m4a" gives "a.m4a".
		/// </summary>
		public string FileName => UnixPath.GetFileName(Record.Path);

		public string Path => Record.Path;

		public string Extension => PathUtils.GetExtensionWithoutDot(Record.Path);

		public string MimeType => string.Empty;

		public StoreMedium StoreMedium => StoreMedium.iPhone;

		public MediaAttributes Attributes => (MediaAttributes)391;

		public MediaType MediaType => MediaType.Audio;

		/// <summary>
		/// Every item reports 3145728 bytes (3 × 1024 × 1024), whatever the real file holds.
		/// </summary>
		public long Size => 3145728L;

		public string Title
		{
			get
			{
				return Record.Title;
			}
			set
			{
				Record.Title = value;
			}
		}

		public DateTime AddedTime => Record.AddedTime;

		/// <summary>
		/// No separate modification time is stored, so this returns the added time.
		/// </summary>
		public DateTime ModifiedTime => Record.AddedTime;

		/// <summary>
		/// Artist, Album, Genre and Year are held only on this object and are never written to
		/// Record.
		/// </summary>
		public string Artist
		{
			get;
			set;
		}

		public string Album
		{
			get;
			set;
		}

		public string Genre
		{
			get;
			set;
		}

		public int Year
		{
			get;
			set;
		}

		public object Id => Record.Id;

		public BaseRecordingItem()
		{
		}

		public BaseRecordingItem(T record)
			: base(record)
		{
		}

		public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		/// <summary>
		/// mode and options are ignored. An existing file is opened with FileMode.OpenOrCreate, and
		/// a missing file yields null instead of an exception. The caller owns the returned stream
		/// and must dispose it.
		/// </summary>
		public Stream Open(FileStreamAccess mode, FileOptions options)
		{
			if (File.Exists(Path))
			{
				return new FileStream(Path, FileMode.OpenOrCreate);
			}
			return null;
		}

		public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
		{
			return null;
		}
	}
}
