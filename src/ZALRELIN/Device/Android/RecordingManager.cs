/*
 * Loads, saves and counts the recordings of an Android device. Loading scans a fixed set of
 * folders under the card root for non-empty audio files, keeps the saved list entries whose files
 * were found, and adds every other found file as a new entry. Saving writes the whole list back as
 * a plist at the transfer root. Statistics read the loaded list, so LoadStat runs a load first
 * unless one has already finished.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Android.Serialization;



namespace ZALRELIN.Device.Android
{
	class RecordingManager : ReadWriteSync, IRecordingManager, IMobilePrepareSaveSync, IMobileStatistics
	{
		const string RecordingsListFileName = "Recordings.list";

		AndroidDevice device;
		RecordingList recordings;
		/// <summary>
		/// Count and size figures, set from the list after each successful load.
		/// </summary>
		StatItem statItem = new StatItem();

		public RecordingManager(AndroidDevice device)
		{
			this.device = device;
			recordings = new RecordingList(this);
		}

		internal void MarkDirty()
		{
			this.SyncState = SyncState.Modified;
			statItem.MarkDirty();
		}


		static string[] supportFileExtensions = new string[] { "*", "mp3", "mp2", "aac", "ogg", "m4a", "flac", "wav", "m4r" };

		/// <summary>
		/// Folders scanned on load, relative to the card root, in this order.
		/// </summary>
		internal static string[] RecordingsFolderNameList = new string[] { "Sounds", "MIUI/sound_recorder", "Voice Recorder", "Recordings", "Record" };


		#region IMobileResManager Members

		public AndroidDevice Device
		{
			get { return device; }
		}

		public IRecordingList Recordings
		{
			get { return recordings; }
		}

		public string[] SupportFileExtensions
		{
			get { return supportFileExtensions; }
		}

		public IEncodeParams EncodeParams
		{
			get
			{
				return ZALRELIN.Conversion.EPEncodeParams.Build(Device.DeviceInfo.ScreenSize, MediaType.Audio, MobilePlatformID.Android2_1);
			}
		}

		#endregion


		#region IMobileStatisticsSync Members

		public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
		{
			// Already loaded: nothing is read again, and the stats handler and the caller's
			// handler run on a finished dummy task.
			if (this.SyncState == SyncState.Loaded)
			{
				return new DummyAsyncTask(true,
					OnStatLoaded + completed,
					userState);
			}

			statItem.SyncState = SyncState.Loading;

			// Combining the delegates runs OnStatLoaded before the caller's handler, so the caller
			// sees updated stats.
			return this.Load(OnStatLoaded + completed, userState);
		}

		void OnStatLoaded(object sender, SyncCompletedEventArgs e)
		{
			if (e.IsSuccessCompleted)
			{
				statItem.Count = recordings.Count;
				statItem.Size = recordings.TotalSize;
				statItem.SyncState = ZALRELIN.Device.SyncState.Loaded;
				statItem.IsDirtied = false;
			}
			else
			{
				statItem.SyncState = ZALRELIN.Device.SyncState.Failed;
			}
		}

		#endregion


		#region IMediaCachedSync Members

		protected override bool OnLoad(AsyncTask task, object userState)
		{
			// Load starts from an empty list, so a reload doesn't duplicate entries.
			recordings.ListClear();

			// Found files keyed by full path; a path removed from here has already been matched to
			// a list entry.
			Dictionary<string, IDeviceFileInfo> recordingFileDict = new Dictionary<string, IDeviceFileInfo>();

			// An error while scanning ends the scan but keeps the files already collected.
			try
			{
				foreach (var dirName in RecordingsFolderNameList)
				{
					string path = UnixPath.Combine(device.SDCardRoot, dirName);

					if (device.FileManager.Exists(path))
					{
						var files = device.FileManager.GetFiles(path);

						foreach (var file in files)
						{
							var mediaType = MediaTypeHelper.MediaTypeByFileName(file.Name);

							if (mediaType == MediaType.Audio)
							{
								// Empty audio files are logged and skipped, so they never reach
								// the list.
								if (file.Length > 0)
									recordingFileDict[file.Path] = file;
								else
									Loger.Error("android.RecordingManager  " + file.Name + ",size is 0.");
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Loger.Error(string.Format("GetFiles RecordingsFolderNameList error:"), ex);
			}


			// items in Recording.list
			try
			{
				var content = device.FileManager.LoadPList<RecordingContent>(RecordingsListFilePath);

				if (content != null)
				{

					foreach (var record in content.Recordings)
					{
						string filePath = record.Path;

						// Entries whose file wasn't found are dropped; removing the matched path
						// keeps that file from being added a second time below.
						if (recordingFileDict.ContainsKey(filePath))
						{
							recordingFileDict.Remove(filePath);

							var recording = new RecordingMedia(this, record);

							this.recordings.ListAdd(recording);
							// Accepting changes right away leaves a freshly loaded entry with no
							// pending changes.
							recording.AcceptChanges();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Loger.Error(string.Format("Parse file {0} error:", RecordingsListFilePath), ex);
			}

			// items not in Recordings.list. eg. copied from pc
			foreach (var file in recordingFileDict.Values)
			{
				// Runs after the list entries are added, so Add numbers these files above every id
				// read from the list file.
				var item = (RecordingMedia)this.recordings.Add(file.Path, MediaCategoryType.Recording);

				item.Size = file.Length;
				item.AddedTime = file.CreationTime;
				item.ModifiedTime = file.LastWriteTime;
				// When no creation time is available, the last write time stands in as the added
				// time.
				if (item.AddedTime == default(DateTime))
				{
					item.AddedTime = file.LastWriteTime;
				}

				item.AcceptChanges();
			}

			// Scan and parse errors are only logged; the load still reports success.
			return true;
		}

		string RecordingsListFilePath
		{
			get
			{
				return UnixPath.Combine(this.Device.SDCardRootTransfer, RecordingsListFileName);
			}
		}

		protected override bool OnSave(AsyncTask task, object userState)
		{
			RecordingContent content = new RecordingContent();
			recordings.AcceptChanges();
			content.Recordings = recordings.GetRecords<RecordingMediaRecord>();

			bool success = device.FileManager.SavePList(RecordingsListFilePath, content);

			// Changes are accepted again only when the plist was written.
			if (success)
				recordings.AcceptChanges();

			return success;
		}

		#endregion

		#region IMobilePrepareSaveSync members

		/// <summary>
		/// These explicit members forward to the base sync class's handling.
		/// </summary>
		IAsyncTask IMobilePrepareSaveSync.ClearAll(ZALRELIN.Device.SyncCompletedHandler callback, object userState)
		{
			return base.ClearAll(callback, userState);
		}

		IAsyncTask IMobilePrepareSaveSync.PrepareSave(PurposeOfPrepareSave purpose,
			ZALRELIN.Device.SyncCompletedHandler completed, object userState)
		{
			return base.PrepareSave(purpose, completed, userState);
		}

		IAsyncTask IMobilePrepareSaveSync.CheckSave(PurposeOfPrepareSave purpose,
			ZALRELIN.Device.SyncCompletedHandler completed, object userState)
		{
			return base.CheckSave(purpose, completed, userState);
		}

		#endregion


		public IStatItem StatItem
		{
			get { return statItem; }
		}

		public MediaCapacitability Capacitabilities
		{
			// Recordings can be exported and deleted; no other capability is offered.
			get { return MediaCapacitability.Export | MediaCapacitability.Delete; }
		}
	}
}
