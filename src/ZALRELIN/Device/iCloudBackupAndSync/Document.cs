/*
 * Presents one stored document row as an IIOSDocument: the constructor keeps a DocumentRecord, and
 * nearly every property reads or writes one of its fields directly. Downloads go through a
 * FileMediaHelper built from the current FileName, Path and MimeType. Uploading, opening streams,
 * thumbnails and saving are not supported. Setting LocalPath to an existing file marks the record
 * as stored locally and raises LocalCached. AcceptChanges clears the NewAdded attribute, so a
 * committed item no longer counts as new.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;


using ZALRELIN.Common;


namespace ZALRELIN.Device.iCloudBackupAndSync
{
	class Document : DataItem<Document.DocumentRecord>, IIOSDocument
	{
		private DocumentManager owner;
		/// <summary>
		/// Starts as a fixed set of flags; only ResetNewAdded changes it afterwards, and it clears
		/// just the NewAdded bit.
		/// </summary>
		private MediaAttributes attrs = (MediaAttributes)391;

		internal Document(DocumentManager owner, DocumentRecord node)
		{
			this.owner = owner;
			this.Record = node;
		}

		#region IFileMedia Members

		public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			// Returns null rather than a task, as does the explicit IFileMedia.Put below.
			return null;
		}

		public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
		{
			// A new helper is built on each call, so it sees any filename, path or MIME type set
			// earlier by the Extension setter.
			return new FileMediaHelper(FileName, Path, MimeType).Get(storage, completed, userState);
		}

		public Stream Open(FileStreamAccess mode, FileOptions options)
		{
			// Returns null here, whereas the explicit IFileMedia.Open below throws
			// NotSupportedException, so the outcome depends on whether the caller holds a Document
			// or an IFileMedia.
			return null;
		}

		#endregion
		#region ICustomTransfer Members

		public IFileConsumer GetFileConsumer(bool buffered)
		{
			return new FileConsumer(Path);
		}

		#endregion

		#region DataItem Overrides

		/// <summary>
		/// Base bookkeeping runs first, then the NewAdded flag is dropped from attrs.
		/// </summary>
		public override void AcceptChanges()
		{
			base.AcceptChanges();
			this.ResetNewAdded();
		}    

		internal void ResetNewAdded()
		{
			// ANDing with the complement clears NewAdded and leaves every other flag as it was; a
			// second call changes nothing.
			attrs &= ~MediaAttributes.NewAdded;
		}
        
		#endregion

		#region IDataItem Members

		object IObjectIdKeyDataItem.Id { get { return this.Record.id; } }
		#endregion
		#region IDocument Members

		public int Id
		{
			get { return Record.id; }
		}

		public string Title
		{
			get { return Record.name; }
			set
			{
				Record.name = value;
			}
		}

		public string FileName
		{
			get { return Record.filename; }
		}

		public string Extension
		{
			get { return Record.extension; }
			set
			{
				// Null, empty or unchanged values are ignored. Otherwise the extension field, the
				// extension part of filename and path, and mimeType are updated together, e.g.
				// setting "pdf" rewrites both names through UnixPath.ChangeExtension and looks the
				// MIME type up by "pdf".
				if (!string.IsNullOrEmpty(value) && value != Record.extension)
				{
					this.Record.extension = value;
					this.Record.filename = UnixPath.ChangeExtension(Record.filename, value);
					this.Record.path = UnixPath.ChangeExtension(this.Record.path, value);
					this.Record.mimeType = ZALRELIN.Common.MimeTypes.MimeTypeByExtension(value);
				}
			}
		}

		public string Path
		{
			get { return Record.path; }
		}

		public long Size
		{
			get { return Record.fileSize; }
			set { Record.fileSize = value; }
		}

		public string MimeType
        {
            get { return Record.mimeType; }
        }

		public StoreMedium StoreMedium
		{
			get { return Record.storeMedium; }
		}

		public DateTime AddedTime
		{
			get { return Record.addedTime; }
		}

		public DateTime ModifiedTime
		{
			get { return Record.modifiedTime; }
		}

		public MediaType MediaType
		{
			get { return Record.type; }
		}

		public MediaAttributes Attributes
		{
			get { return attrs; }
		}

		public event System.EventHandler LocalCached;
		public string DocType
		{
			get { return Record.docType; }
		}

		void OnLocalCached(EventArgs e)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot leave a null to invoke.
			EventHandler he = this.LocalCached;
			if(he != null)
				he(this, e);
		}
		#endregion

		#region IFileMedia Members

		System.IO.Stream IFileMedia.Open(FileStreamAccess mode, System.IO.FileOptions options)
		{
			throw new NotSupportedException();
		}

		IAsyncTask IFileMedia.Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
		{
			return new FileMediaHelper(FileName, Path, MimeType).Get(storage, completed, userState);
		}

		IAsyncTask IFileMedia.Put(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		#endregion

		#region IThumbnailMedia Members

		IAsyncTask IThumbnailMedia.GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		IAsyncTask IThumbnailMedia.SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IMobileItemSync Members

		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		#endregion
		#region IIOSDocument Members

		public string FileId
		{
			get { return Record.fileid; }
			set
			{
				Record.fileid = value;
			}
		}

		public string LocalPath
		{
			get
			{
				return Record.path;
			}
			set
			{
				// Only a changed value is handled. The path is stored first so LocalFileExists
				// checks the new location, and only when a file exists there does the medium
				// become Local and LocalCached fire. Otherwise the path changes but storeMedium
				// keeps its previous value.
				if (value != Record.path)
				{
					Record.path = value;
					if (this.LocalFileExists)
					{
						Record.path = value;
						Record.storeMedium = StoreMedium.Local;
						this.OnLocalCached(EventArgs.Empty);
					}
				}
			}
		}

		public bool LocalFileExists
		{
			get
			{
				string path = LocalPath;
				// A null or empty path yields false without touching the file system.
				return !string.IsNullOrEmpty(path) && File.Exists(path);
			}
		}

		#endregion
		#region Nested type: DocumentRecord

		/// <summary>
		/// Plain field holder filled from a documentIcloud row; storeMedium defaults to Local.
		/// </summary>
		public class DocumentRecord : DataRecord
		{
			public int id;
			public string fileid;

			public string name;
			public string filename;
			public string extension;
			public string docType;
			public string path;
			public long fileSize;
			public string mimeType;
			public MediaType type;
			public DateTime addedTime;
			public DateTime modifiedTime;
			public StoreMedium storeMedium = StoreMedium.Local;
			public DocumentRecord()
			{

			}

			/// <summary>
			/// Scalar fields are copied before the try block so they survive a failure in the path
			/// helpers. If one of those throws, the error is logged and any path-derived field not
			/// yet set keeps its default.
			/// </summary>
			public DocumentRecord(documentIcloud node)
			{
				this.id = node.RowID;
				this.name = node.name;
				this.fileSize = node.filesize;
				this.addedTime = node.dateCreated;
				this.modifiedTime = node.dateModified;
				try
				{
					this.path = node.savepath;
					this.filename = UnixPath.GetFileName(node.savepath);
					// When the row has no name, the savepath's file name without its extension is
					// used instead.
					if (string.IsNullOrEmpty(node.name))
					{
						this.name = UnixPath.GetFileNameWithoutExtension(node.savepath);
					}
					// TrimStart strips leading dots, e.g. ".pdf" becomes "pdf". docType, by
					// contrast, is taken from the row's own extension field.
					this.extension = UnixPath.GetExtension(node.savepath).TrimStart(new char[] { '.' });

					this.docType = node.extension;
																				
				}
				catch (Exception ex)
				{
					Loger.WriteLine("Document From Node error:", ex);
				}
			}

		}
		#endregion

	}
}
