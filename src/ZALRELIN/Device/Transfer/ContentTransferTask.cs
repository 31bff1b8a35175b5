/*
 * Runs the transfer of one content type from a source device to a destination device, as a
 * sequence of steps on top of MultiTransferTask. OnWork sets the order: check the source, check
 * the destination, load the source content and statistics, prepare the destination, confirm the
 * tasks and check space, then hook OnItemCompleted onto each child task and call the subclass's
 * Transfer. Load and statistics callbacks fill contentCount and contentSize. OnDetermineTasks
 * derives transferCount and transferSize from them, and these drive time estimating and per-item
 * progress weights. Count and size fields hold -1 until known, and the nested Transaction class
 * wraps batched saves through BeginTransaction and Commit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

using ZALRELIN.Common;
using ZALRELIN.Device.Android;

namespace ZALRELIN.Device.Transfer
{
	/// <summary>
	/// Subclasses supply Transfer and the source and destination resource managers. Owners use the
	/// public events to choose items (DetermineTasks), to react once tasks are fixed (ConfirmTasks)
	/// and to follow load and per-item progress.
	/// </summary>
	public abstract class ContentTransferTask : MultiTransferTask, IContentTransferTask, IInnerContentTransferTask
	{
		/// <summary>
		/// Used until the constructor replaces it with a rate taken from the device connections.
		/// </summary>
		private const double DefaultFileSampleSpeed = 1024 * 1024;

		/// <summary>
		/// Optional reader; when it is null, loading, counting and CanLoad fall back to
		/// SourceContentManager cast to the needed interface.
		/// </summary>
		protected IMobileReadSync sourceReadSync;
		protected IMobileStatistics sourceStatSync;
		protected ContentTransferStep step;
		/// <summary>
		/// Set when a load or statistics pass finishes; a ForceRefresh load clears both flags
		/// before reloading.
		/// </summary>
		private bool hasLoaded;
		private bool hasStatLoaded;
		protected bool inTransaction;
		protected long processedSize;
		protected int processedCount;
		protected long succeededSize;
		protected int failuredCount;
		protected int duplicatedCount;
		protected int destExitCount;
		/// <summary>
		/// itemWeight is transferWeight divided by transferCount, computed in OnWork just before
		/// Transfer runs.
		/// </summary>
		protected double itemWeight;
		protected double transferWeight;
		protected System.Collections.ICollection transferItems;
		protected TransferContentType contentType;
		protected MobileResLoadWay loadWay;
		/// <summary>
		/// Snapshot of the remaining weight and width of the load phase; OnProgress uses them to
		/// turn consumed weight into a load percentage.
		/// </summary>
		private double loadRemainWeight;
		private double loadWeight;
		protected ContentEstimatingMode estimatingMode;
		protected TimeEstimatingItem attachTimeEstimating;
		protected DeviceCapacitabilities itemCapacitab;
		/// <summary>
		/// Cache for SupportTransfer; once loadedSupportTransfer is true, the result is not
		/// recomputed.
		/// </summary>
		private bool isSupportTransfer;
		private bool loadedSupportTransfer;
		/// <summary>
		/// Load ways in this mask are stripped from every load, count and HaveLoadWays request.
		/// </summary>
		private MobileResLoadWays disableLoadWays;
		private IAsyncTask loadTask;
		protected bool isAndoridToIOS;

		/// <summary>
		/// -1 means not known yet; OnDetermineTasks raises unknown content figures to 0 and copies
		/// them into unknown transfer figures.
		/// </summary>
		protected int contentCount = -1;
		protected long contentSize = -1;
		protected int transferCount = -1;
		protected long transferSize = -1;
		/// <summary>
		/// Starting at -1 makes the first reported percentage, including 0.0, always raise
		/// LoadProgressChanged.
		/// </summary>
		private double lastLoadPercent = -1;
		private double fileSampleSpeed = DefaultFileSampleSpeed;

		protected abstract bool Transfer();

		public abstract IMobileResManager SourceContentManager
		{
			get;
		}

		public abstract IMobileResManager DestContentManager
		{
			get;
		}

		public ContentTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice
			, System.Collections.ICollection transferItems, TransferContentType contentType
			, TransferOptions options, SyncCompletedHandler completed, object userState)
			: base(sourceDevice, destDevice, options, completed, userState)
		{
			this.contentType = contentType;
			this.options = options;
			this.transferItems = transferItems;

			base.CompleteProgress = true;
			// The sample speed is the slower side of the link: for example, a 30 MB/s read rate
			// and a 20 MB/s write rate give 20 MB/s. An Android source with an Apple destination
			// instead uses a fixed 5 MiB value.
			if (sourceDevice != null && destDevice != null)
			{
				if (destDevice != null && sourceDevice != null &&
					destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Apple && sourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android )
				{
					isAndoridToIOS = true;
				}

				fileSampleSpeed = Math.Min(sourceDevice.Connection.ReadTransferRate, destDevice.Connection.WriteTransferRate);
				if (isAndoridToIOS)
				{
					fileSampleSpeed = 5.00f * 1024 * 1024;
				}
			}
			// The capability flag is checked against both devices by SupportTransfer, CanLoad and
			// CanSave.
			itemCapacitab = GetItemCapacitabilities(contentType);
		}

		/// <summary>
		/// Hook that builds child tasks; OnDetermineTasks calls it when there is no DetermineTasks
		/// handler, or when the handler changed TransferItems or left it null and no tasks exist
		/// yet.
		/// </summary>
		protected virtual void InitTasks()
		{

		}

		/// <summary>
		/// Several content types share one capability (camera and plain photos; all app file
		/// kinds). Any type not listed maps to 0.
		/// </summary>
		private static DeviceCapacitabilities GetItemCapacitabilities(TransferContentType contentType)
		{
			DeviceCapacitabilities capacitabilities;
			switch (contentType)
			{
				case TransferContentType.Contacts:
					capacitabilities = DeviceCapacitabilities.Contacts;
					break;
				case TransferContentType.Messages:
					capacitabilities = DeviceCapacitabilities.Messages;
					break;
				case TransferContentType.CallLogs:
					capacitabilities = DeviceCapacitabilities.CallLogs;
					break;
				case TransferContentType.Calendar:
					capacitabilities = DeviceCapacitabilities.Calendar;
					break;
				case TransferContentType.Reminders:
					capacitabilities = DeviceCapacitabilities.Reminders;
					break;

				case TransferContentType.CameraPhotos:
				case TransferContentType.CameraVideos:
				case TransferContentType.Photos:
					capacitabilities = DeviceCapacitabilities.Photos;
					break;

				case TransferContentType.Music:
					capacitabilities = DeviceCapacitabilities.Music;
					break;

				case TransferContentType.Videos:
					capacitabilities = DeviceCapacitabilities.Videos;
					break;

				case TransferContentType.Apps:
					capacitabilities = DeviceCapacitabilities.Apps;
					break;

				case TransferContentType.AppData:
					capacitabilities = DeviceCapacitabilities.AppDatas;
					break;

				case TransferContentType.Ringtones:
					capacitabilities = DeviceCapacitabilities.Ringtones;
					break;

				case TransferContentType.Recordings:
					capacitabilities = DeviceCapacitabilities.Recordings;
					break;

				case TransferContentType.Voicemail:
					capacitabilities = DeviceCapacitabilities.Voicemail;
					break;

				case TransferContentType.BrowserMark:
					capacitabilities = DeviceCapacitabilities.BrowserMarks;
					break;

				case TransferContentType.BrowserHistory:
					capacitabilities = DeviceCapacitabilities.BrowserHistorys;
					break;

				case TransferContentType.Notes:
					capacitabilities = DeviceCapacitabilities.Notes;
					break;

				case TransferContentType.AppPhotos:
				case TransferContentType.AppVideos:
				case TransferContentType.AppDocuments:
				case TransferContentType.AllAppFiles:
					capacitabilities = DeviceCapacitabilities.AppFiles;
					break;
				case TransferContentType.BlockedList:
					capacitabilities = DeviceCapacitabilities.BlockedList;
					break;
				case TransferContentType.AlarmClock:
					capacitabilities = DeviceCapacitabilities.AlarmClock;
					break;
				case TransferContentType.AppList:
					capacitabilities = DeviceCapacitabilities.AppList;
					break;
				case TransferContentType.Wallpaper:
					capacitabilities = DeviceCapacitabilities.Wallpaper;
					break;
				default:
					capacitabilities = 0;
					break;
			}
			return capacitabilities;
		}

		/// <summary>
		/// Runs the count load inside this task with the given progress weight. When no loader
		/// yields a task, there is nothing to wait for and the result is true.
		/// </summary>
		public bool LoadCount(SyncLoadKind loadKind, MobileResLoadWay loadWay, double weight)
		{
			bool f = true;
			IAsyncTask task = LoadCount(loadKind, loadWay, null, null);
			if (task != null)
			{
				f = ExecuteTask(task, weight);
			}
			return f;
		}

		/// <summary>
		/// loadKind and loadWays are not used. The destination is prepared for item comparison, and
		/// OnPrepareSave is combined first so its log line comes before the caller's handler.
		/// </summary>
		public virtual IAsyncTask LoadDestContent(SyncLoadKind loadKind, MobileResLoadWay loadWays, SyncCompletedHandler completed, object userState)
		{
			return PrepareSave(PurposeOfPrepareSave.ComparingContentItem, new SyncCompletedHandler(OnPrepareSave) + completed, userState);
		}

		/// <summary>
		/// Picks a statistics source in this order: sourceStatSync, the source manager, then
		/// sourceReadSync. When none yields a task and content is not loaded yet, a full content
		/// load is started instead; that path adds its own OnLoad handler, so the caller's handler
		/// is passed unchanged.
		/// </summary>
		public virtual IAsyncTask LoadCount(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
		{
			IAsyncTask task = null;
			IMobileStatistics statSync = sourceStatSync;
			if (statSync == null)
			{
				statSync = SourceContentManager as IMobileStatistics;
			}
			if (statSync == null)
			{
				statSync = sourceReadSync as IMobileStatistics;
			}
			// OnLoadCount is combined ahead of the caller's handler, so contentCount and
			// contentSize are already set when the caller is notified.
			task = LoadCount(statSync, loadKind, loadWay, new SyncCompletedHandler(OnLoadCount) + completed, userState);
			if (task == null && !HasLoaded)
			{
				task = LoadContent(loadKind, loadWay, completed, userState);
			}
			return task;
		}

		/// <summary>
		/// A way-aware statistics object receives the filtered load way; a plain one is called
		/// without it. loadTask is overwritten even with null, so LoadTask shows only the latest
		/// request.
		/// </summary>
		protected virtual IAsyncTask LoadCount(IMobileStatistics statSync, SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
		{
			IAsyncTask task = null;
			if (statSync != null)
			{
				// Any way present in disableLoadWays is cleared from the request before it reaches
				// the statistics object.
				loadWay &= ~(MobileResLoadWay)disableLoadWays;

				if (loadKind == SyncLoadKind.ForceRefresh)
				{
					hasStatLoaded = false;
				}
				IMobileWayStatistics wayStat = statSync as IMobileWayStatistics;
				if (wayStat != null)
				{
					task = wayStat.LoadStat(loadKind, loadWay, completed, userState);
				}
				else
				{
					task = statSync.LoadStat(loadKind, completed, userState);
				}
			}
			loadTask = task;
			return task;
		}

		/// <summary>
		/// A failed or cancelled statistics pass leaves the counts and hasStatLoaded untouched. The
		/// sender is tried after the source manager, so a dedicated stat object or manager takes
		/// priority over whoever raised the event.
		/// </summary>
		protected void LoadCountFromStat(object sender, SyncCompletedEventArgs e)
		{
			if (!e.IsSuccessCompleted)
			{
				return;
			}

			hasStatLoaded = true;

			IMobileStatistics statSync = sourceStatSync;
			if (statSync == null)
			{
				statSync = SourceContentManager as IMobileStatistics;
			}
			if (statSync == null)
			{
				statSync = sender as IMobileStatistics;
			}
			if (statSync == null)
			{
				statSync = sourceReadSync as IMobileStatistics;
			}

			if (statSync != null)
			{
				contentCount = statSync.StatItem.Count;
				contentSize = statSync.StatItem.Size;
			}
		}

		/// <summary>
		/// Clears loadTask, copies the statistics into the counts, and refreshes the time estimate
		/// before forwarding the result to LoadStatCompleted listeners.
		/// </summary>
		protected virtual void OnLoadCount(object sender, SyncCompletedEventArgs e)
		{
			loadTask = null;
			LoadCountFromStat(sender, e);
			if (EstimateRemaining)
			{
				EstimatingInit();
			}

			SyncCompletedHandler loadStatCompleted = LoadStatCompleted;
			if (loadStatCompleted != null)
			{
				loadStatCompleted(this, e);
			}
		}

		/// <summary>
		/// Statistics are read only while contentCount is not positive, so counts built up from
		/// committed items are not overwritten. Only a successful load determines tasks and
		/// refreshes estimating.
		/// </summary>
		protected virtual void OnLoadContent(object sender, SyncCompletedEventArgs e)
		{
			loadTask = null;
			if (contentCount <= 0)
			{
				LoadCountFromStat(sender, e);
			}
			if (e.IsSuccessCompleted)
			{
				hasLoaded = true;

				OnDetermineTasks(EventArgs.Empty);
				if (EstimateRemaining)
				{
					EstimatingInit();
				}
			}

			IMobileProgressiveReadSync progreseivRead = sourceReadSync as IMobileProgressiveReadSync;
			if (progreseivRead == null)
			{
				progreseivRead = SourceContentManager as IMobileProgressiveReadSync;
			}
			// The handler is removed before it is added so that repeated loads never leave it
			// attached twice, which would double-count items.
			if (progreseivRead != null)
			{
				progreseivRead.ContentItemCommited -= OnConentItemCommited;
				progreseivRead.ContentItemCommited += OnConentItemCommited;
			}

			// A load that failed without being cancelled also sets hasLoaded and moves the step to
			// Loaded, so OnWork does not load again.
			if (!e.Cancelled)
			{
				hasLoaded = true;
				Loger.Trace(string.Format("Transfer load SourceDevice {0} {1}, count:{2}, size:{3} errorText:{4}", ContentType, e.Status, ContentCount, ContentSize.ToBinaryBytesString(), e.ErrorText));
				Step = ContentTransferStep.Loaded;
			}

			SyncCompletedHandler loadCompleted = LoadCompleted;
			if (loadCompleted != null)
			{
				loadCompleted(this, e);
			}
		}

		protected virtual bool OnFilterItem(IDataItem item)
		{
			return true;
		}

		/// <summary>
		/// Keeps contentCount in step with items committed during a progressive load. An Added item
		/// first lifts an unknown count of -1 to 0, then counts if OnFilterItem accepts it, so -1
		/// becomes 1. A Removed item decrements and is clamped at 0. Other states only raise
		/// ContentChanged.
		/// </summary>
		private void OnConentItemCommited(object sender, DataItemCommitEventArgs e)
		{
			switch (e.ItemState)
			{
				case DataItemState.Added:
					if (contentCount < 0)
					{
						contentCount = 0;
					}
					if (OnFilterItem(e.DataItem))
					{
						contentCount++;
					}
					break;
				case DataItemState.Removed:
					if (OnFilterItem(e.DataItem))
					{
						contentCount--;
					}
					if (contentCount < 0)
					{
						contentCount = 0;
					}
					break;
			}
			OnContentChanged(e);
		}

		/// <summary>
		/// Prefers the source manager as reader and uses sourceReadSync only when the manager does
		/// not implement IMobileReadSync.
		/// </summary>
		public IAsyncTask LoadContent(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
		{
			IMobileReadSync readSync = SourceContentManager as IMobileReadSync;

			if (readSync == null)
				readSync = sourceReadSync;
			return LoadContent(readSync, loadKind, loadWay, completed, userState);
		}

		/// <summary>
		/// The step changes to LoadingSource even when there is no reader, in which case null is
		/// returned and loadTask is cleared.
		/// </summary>
		protected virtual IAsyncTask LoadContent(IMobileReadSync readSync, SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
		{
			Step = ContentTransferStep.LoadingSource;

			IAsyncTask task = null;
			if (readSync != null)
			{
				loadWay &= ~(MobileResLoadWay)disableLoadWays;

				if (loadKind == SyncLoadKind.ForceRefresh)
				{
					hasLoaded = false;
					hasStatLoaded = false;
				}
				// The requested way is recorded only for a forced refresh or a reader not yet
				// loaded, so a cached load keeps the way it was loaded with.
				if( loadKind == SyncLoadKind.ForceRefresh || readSync.SyncState != SyncState.Loaded)
				{
					this.loadWay = loadWay;
				}

				// If the chosen reader is not way-aware, the other candidate object is tried as
				// the way-aware loader. The load is then issued on that object, with OnLoad first
				// in the handler chain.
				IMobileWayReadSync wayRead = readSync as IMobileWayReadSync;
				if (wayRead == null)
				{
					if (readSync == SourceContentManager)
					{
						wayRead = sourceReadSync as IMobileWayReadSync;
					}
					else
					{
						wayRead = SourceContentManager as IMobileWayReadSync;
					}
				}
				if (wayRead != null)
				{
					task = wayRead.Load(loadKind, loadWay, new SyncCompletedHandler(OnLoad) + completed, userState);
				}
				else
				{
					task = readSync.Load(loadKind, new SyncCompletedHandler(OnLoad) + completed, userState);
				}
				if (task != null)
				{
					// Load progress from the reader is relayed to LoadProgressChanged listeners.
					task.ProgressChanged += OnLoadProgressChanged;
				}
			}
			loadTask = task;
			return task;
		}

		private void OnLoad(object sender, SyncCompletedEventArgs e)
		{
			OnLoadContent(sender, e);
		}

		/// <summary>
		/// Blocking variant: returns false when no reader yields a task, otherwise the outcome of
		/// running the task with the given weight.
		/// </summary>
		public bool LoadContent(SyncLoadKind loadKind, MobileResLoadWay loadWay, double weight)
		{
			bool f = false;
			IAsyncTask task = LoadContent(loadKind, loadWay, null, null);
			if (task != null)
			{
				f = ExecuteTask(task, weight);
			}
			return f;
		}

		/// <summary>
		/// For a remote destination, reloads storage info through curTask and returns the free
		/// bytes of the given medium, or -1 when that medium is missing. For a local Android
		/// connection, it reads free space of the emulated storage drive; a non-positive value or
		/// an exception gives long.MaxValue, so the space check passes.
		/// </summary>
		protected long GetDestStorageAvailable(SyncLoadKind loadKind, StoreMedium medium, double weight)
		{
			long available = -1;
			bool isLocalConnection = false;
			if (destDevice.Connection is IAndroidDeviceConnection)
			{
				isLocalConnection = ((IAndroidDeviceConnection)destDevice.Connection).IsLocalConnection;
			}
			if (!isLocalConnection)
			{
				curTask = ((IMobileReadSync)destDevice.StorageInfos).Load(loadKind);
				ExecuteTask(curTask, weight);
				curTask = null;
				IStorageSpaceInfo storageSpace = destDevice.StorageInfos.GetStorage(medium);
				if (storageSpace != null)
				{
					available = storageSpace.Available;
				}
			}
			else
			{
				try
				{
					DriveInfo driveInfo = new DriveInfo("/storage/emulated");
					if(driveInfo.AvailableFreeSpace > 0)
					{
						available = driveInfo.AvailableFreeSpace;
						return available;
					}
				}
				catch(Exception ex)
				{
					Loger.Error("Transfer load FreeSpace Exception: " + ex.ToString());
				}

				return long.MaxValue;
			}
			return available;
		}

		/// <summary>
		/// Checks only when the transfer size is known and positive. For example, needing 2 GiB
		/// with 1.5 GiB free returns false, and an unknown available size of -1 also returns false.
		/// </summary>
		public virtual bool CheckSpace(double weight)
		{
			if (transferSize > 0)
			{
				long available = GetDestStorageAvailable(SyncLoadKind.ForceRefresh, StoreMedium.Internal, weight);
				Loger.Warn(string.Format("CheckSpace, need:{0}, available:{1}", transferSize.ToBinaryBytesString(), available.ToBinaryBytesString()));
				return available >= transferSize;
			}
			return true;
		}

		/// <summary>
		/// Wraps the protected check in a new async task with weight 1, started in the expected
		/// state.
		/// </summary>
		public IAsyncTask CheckLoad(ExpectTaskState expectState, bool beforeAll, SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask<double, bool>(string.Empty, CheckLoad, 1, beforeAll, completed, userState).Start(expectState);
		}

		/// <summary>
		/// Lets the source manager verify it can be read for transferring. A manager without
		/// prepare-load support, or one that returns no task, counts as success.
		/// </summary>
		protected virtual bool CheckLoad(AsyncTask parentTask, double weight, bool beforeAll)
		{
			Step = ContentTransferStep.CheckingSource;
			bool ok = true;
			IMobilePrepareLoadSync checkLoadSync = SourceContentManager as IMobilePrepareLoadSync;
			if (checkLoadSync != null)
			{
				IAsyncTask task = checkLoadSync.CheckLoad(PurposeOfPrepareLoad.Transferring, null, null);
				if (task != null)
				{
					ok = parentTask.ExecuteTask(task, weight);
				}
			}

			return ok;
		}

		public IAsyncTask CheckSave(ExpectTaskState expectState, bool beforeAll, SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask<double, bool>(string.Empty, CheckSave, 1, beforeAll, completed, userState).Start(expectState);
		}

		/// <summary>
		/// Prefers DestWriteSync over the destination manager. The purpose is ClearingDestAll when
		/// the destination is cleared, SavingContent when neither merging nor skipping duplicates,
		/// and ComparingContentItem otherwise, matching PrepareSave below.
		/// </summary>
		protected virtual bool CheckSave(AsyncTask parentTask, double weight, bool beforeAll)
		{
			bool ok = true;
			IMobilePrepareSaveSync checkSaveSync = DestWriteSync as IMobilePrepareSaveSync;
			if (checkSaveSync == null)
			{
				checkSaveSync = DestContentManager as IMobilePrepareSaveSync;
			}
			if (checkSaveSync != null)
			{
				PurposeOfPrepareSave purpose;
				if (ClearDest)
				{
					purpose = PurposeOfPrepareSave.ClearingDestAll;
				}
				else
				{
					if (!Merge && !SkipDuplicate)
					{
						purpose = PurposeOfPrepareSave.SavingContent;
					}
					else
					{
						purpose = PurposeOfPrepareSave.ComparingContentItem;
					}
				}
				IAsyncTask task = checkSaveSync.CheckSave(purpose, null, null);
				if (task != null)
				{
					ok = parentTask.ExecuteTask(task, weight);
				}
			}		

			return ok;
		}

		public IAsyncTask PrepareSave(ExpectTaskState expectState, bool beforeAll, SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask<double, bool>(string.Empty, PrepareSave, 1, beforeAll, completed, userState).Start(expectState);
		}

		/// <summary>
		/// Chooses the same purpose as CheckSave and runs the destination preparation with the
		/// given weight, logging through OnPrepareSave when it completes.
		/// </summary>
		protected virtual bool PrepareSave(AsyncTask parentTask, double weight, bool beforeAll)
		{
			bool ok = true;
			PurposeOfPrepareSave purpose;
			if (ClearDest)
			{
				purpose = PurposeOfPrepareSave.ClearingDestAll;
			}
			else
			{
				if (!Merge && !SkipDuplicate)
				{
					purpose = PurposeOfPrepareSave.SavingContent;
				}
				else
				{
					purpose = PurposeOfPrepareSave.ComparingContentItem;
				}
			}
			IAsyncTask task = PrepareSave(purpose, OnPrepareSave, null);
			if (task != null)
			{
				ok = ExecuteTask(task, weight);
			}

			return ok;
		}

		protected virtual void OnPrepareSave(object sender, SyncCompletedEventArgs e)
		{
			Loger.Trace(string.Format("Transfer prepare save {0} {1},DestDevice exist count:{2}, with time:{3} errorText:{4}", contentType, e.Status, destExitCount, e.ElapsedTime, e.ErrorText));
		}

		/// <summary>
		/// Returns null when the destination manager cannot prepare saves; callers treat null as
		/// nothing to run.
		/// </summary>
		protected virtual IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			IMobilePrepareSaveSync prepareSaveSync = DestContentManager as IMobilePrepareSaveSync;
			if (prepareSaveSync != null)
			{
				return prepareSaveSync.PrepareSave(purpose, completed, userState);
			}
			return null;
		}

		public IAsyncTask Cleanup(ExpectTaskState expectState, SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask(string.Empty, Cleanup, completed, userState).Start(expectState);
		}

		/// <summary>
		/// Runs source and destination cleanup with zero weight. Results are ANDed, so a failed
		/// source cleanup still lets the destination cleanup run.
		/// </summary>
		protected virtual bool Cleanup(AsyncTask parentTask)
		{
			Step = ContentTransferStep.Cleanup;
			bool ok = true;
			IMobilePrepareLoadSync checkLoadSync = SourceContentManager as IMobilePrepareLoadSync;
			if (checkLoadSync != null)
			{
				IAsyncTask task = checkLoadSync.CheckLoad(PurposeOfPrepareLoad.Cleanup, null, null);
				if (task != null)
				{
					ok &= parentTask.ExecuteTask(task, 0);
				}
			}
			
			IMobilePrepareSaveSync checkSaveSync = DestContentManager as IMobilePrepareSaveSync;
			if (checkSaveSync != null)
			{
				IAsyncTask task = checkSaveSync.CheckSave(PurposeOfPrepareSave.Cleanup, null, null);
				if (task != null)
				{
					ok &= parentTask.ExecuteTask(task, 0);
				}
			}
			return ok;
		}

		public void ReportStepChanged(IAsyncTaskStepEventArgs e)
		{
			OnStepChanged(e);
		}

		/// <summary>
		/// Uses the transfer figures, falling back to the content figures when they are not
		/// positive. Count mode estimates per record at RecordSampleSpeed. With attachments, it
		/// adds a size-based item that is rebuilt whenever the total size changes, or otherwise
		/// just gets the current file speed. Size mode estimates bytes at FileSampleSpeed with a 5
		/// second window.
		/// </summary>
		public virtual void EstimatingInit()
		{
			long transferSize = this.transferSize;
			if (transferSize <= 0)
			{
				transferSize = ContentSize;
			}
			long transferCount = this.transferCount;
			if (transferCount <= 0)
			{
				transferCount = ContentCount;
			}
			switch (estimatingMode)
			{
				case ContentEstimatingMode.Count:
					base.EstimatingInit(transferCount, RecordSampleSpeed);
					if (HasAttachment)
					{
						if (attachTimeEstimating == null || attachTimeEstimating.Total != transferSize)
						{
							if (attachTimeEstimating != null)
							{
								RemoveEstimatingItem(attachTimeEstimating);
							}
							attachTimeEstimating = new TimeEstimatingItem(transferSize, FileSampleSpeed, TimeSpan.FromSeconds(5));
							AddEstimatingItem(attachTimeEstimating);
						}
						else if (attachTimeEstimating != null)
						{
							attachTimeEstimating.SampleSpeed = FileSampleSpeed;
						}
					}
					break;
				case ContentEstimatingMode.Size:
					base.EstimatingInit(transferSize, FileSampleSpeed, TimeSpan.FromSeconds(5));
					break;
			}
		}

		public override TimeSpan EstimatingRemainingTime()
		{
			return base.EstimatingRemainingTime();
		}

		/// <summary>
		/// Computed once and cached. It needs both devices to have the content capability, both
		/// managers to exist, and both CanLoad and CanSave to pass.
		/// </summary>
		public bool SupportTransfer
		{
			get
			{
				if (!loadedSupportTransfer)
				{
					isSupportTransfer = false;
					if (sourceDevice != null && DeviceConnectionHelper.IsCompatible(sourceDevice, itemCapacitab)
						&& destDevice != null && DeviceConnectionHelper.IsCompatible(destDevice, itemCapacitab))
					{
						if (SourceContentManager != null && DestContentManager != null)
						{
							isSupportTransfer = CanLoad();
							isSupportTransfer &= CanSave();
						}
					}
					
					loadedSupportTransfer = true;
				}
				return isSupportTransfer;
			}
		}

		/// <summary>
		/// True only for a compatible source whose reader, sourceReadSync first and then the
		/// manager, advertises the Load support flag.
		/// </summary>
		public virtual bool CanLoad()
		{
			bool f = false;
			if (sourceDevice != null && DeviceConnectionHelper.IsCompatible(sourceDevice, itemCapacitab))
			{
				IMobileReadSync readSync = sourceReadSync;
				if (readSync == null)
				{
					readSync = SourceContentManager as IMobileReadSync;
				}
				f = readSync != null && (readSync.SyncSupports & MobileSyncSupports.Load) == MobileSyncSupports.Load;
			}
			return f;
		}

		/// <summary>
		/// A compatible destination with no sync object found is treated as savable; otherwise the
		/// Save support flag decides.
		/// </summary>
		public virtual bool CanSave()
		{
			bool canPaste = false;
			if (destDevice != null && DeviceConnectionHelper.IsCompatible(destDevice, itemCapacitab))
			{
				canPaste = true;
				IMobileSync writeSync = DestWriteSync;
				if (writeSync == null)
				{
					writeSync = DestContentManager as IMobileReadSync;
				}
				if (writeSync != null)
				{
					canPaste = ((writeSync.SyncSupports & MobileSyncSupports.Save) == MobileSyncSupports.Save);
				}
			}
			return canPaste;
		}

		/// <summary>
		/// During the load phase, OnWork sets loadWeight to 0.1. For example, with 1.0 remaining at
		/// its start and 0.95 remaining now, the load is (1.0 - 0.95) * 100 / 0.1 = 50 percent.
		/// </summary>
		protected override void OnProgress(ProgressChangedEventArgs e)
		{
			base.OnProgress(e);

			if (loadWeight > 0)
			{
				double remainWeight = base.RemainWeight;
				if (remainWeight > 0)
				{
					double loadPercent = (loadRemainWeight - remainWeight) * 100 / loadWeight;
					OnLoadProgressChanged(loadPercent);
				}
			}
		}

		/// <summary>
		/// When sizes were not accumulated per item, the whole transfer size stands in for
		/// processed size, and for succeeded size on success, so totals are not reported as zero.
		/// </summary>
		protected override void OnCompleted(SyncCompletedEventArgs e)
		{
			if (transferSize > 0)
			{
				if (processedSize <= 0)
				{
					processedSize = transferSize;
				}
				if (e.IsSuccessCompleted && succeededSize <= 0)
				{
					succeededSize = transferSize;
				}
			}

			if (!IsCancelledAndStateNone)
			{
				Loger.Trace(string.Format("Transfer {0} {1}, total:{2}, succeeded:{3}, size:{4}, failure:{5}, duplicate:{6}, with time {7} errorText:{8}", ContentType, e.Status, TransferCount, SucceededCount, SucceededSize.ToBinaryBytesString(), FailuredCount, duplicatedCount,  WorkingTime, e.ErrorText));
			}
			base.OnCompleted(e);
		}

		protected void OnSaveItemCompleted(object sender, SyncItemCompletedEventArgs e)
		{
			OnItemCompleted(sender, e);
		}

		/// <summary>
		/// Cancelled items leave the counters alone but are still forwarded to ItemCompleted.
		/// Failures are logged only when there are no child tasks. Size is known only when the
		/// sender is an item transfer task. Exceptions are logged and swallowed, so ItemCompleted
		/// listeners are still notified.
		/// </summary>
		protected virtual void OnItemCompleted(object sender, SyncCompletedEventArgs e)
		{
			if (!e.Cancelled)
			{
				try
				{
					if (e.IsSuccessCompleted)
					{
						IncSucceededCount();
					}
					else
					{
						IncFailuredCount();
						if (Tasks.Count == 0)
						{
							Loger.Error(string.Format("Transfer {0} {1} failuredCount:{2}, errorCode:{3}, errorText:{4}", contentType, e.Status, failuredCount, e.ErrorCode, e.ErrorText));
						}
					}

					long size = 0;
					IContentItemTransferTask sendTask = sender as IContentItemTransferTask;
					if (sendTask != null)
					{
						size = sendTask.ContentSize;
						if (e.IsSuccessCompleted && size > 0)
						{
							succeededSize += size;
						}
					}

					IncProcessed(sendTask, 1, size);
					// The progress step comes from GetItemWeight, proportional to item size in
					// Size mode and otherwise the base per-task share.
					double weight = GetItemWeight(sender as IAsyncTask, transferCount, transferWeight);
					OnProgressIncrementWeight(weight);
                }
				catch (Exception ex)
				{
					Loger.WriteLine("OnItemCompleted failed: ", ex);
				}
			}
			SyncCompletedHandler itemCompleted = ItemCompleted;
			if (itemCompleted != null)
			{
				itemCompleted(sender, e);
			}
		}

		/// <summary>
		/// In Size mode with attachments, bytes go to the attachment estimate and the item count to
		/// the base one. In Size mode without them, bytes go to the base estimate and the measured
		/// average speed replaces FileSampleSpeed, whose setter re-runs EstimatingInit when the
		/// value changes. Count mode adds only the count.
		/// </summary>
		protected virtual void IncProcessed(IContentItemTransferTask itemTask, int count, long size)
		{
			IncProcessedCount(count);
			AddProcessedSize(size);
			if (estimatingMode == ContentEstimatingMode.Size)
			{
				if (HasAttachment)
				{
					if (size > 0 && attachTimeEstimating != null)
					{
						attachTimeEstimating.UpdateAdd(size);
					}
					base.EstimatingUpdateAdd(count);
				}
				else
				{
					if (size > 0)
					{
						base.EstimatingUpdateAdd(size);
						double averageSpeed = EstimatingAverageSpeed;
						if (averageSpeed > 0)
						{
							FileSampleSpeed = averageSpeed;
						}
					}
				}
			}
			else
			{
				base.EstimatingUpdateAdd(count);
			}
		}

		/// <summary>
		/// 增加失败的项目数目（线程安全）
		/// </summary>
		private void IncFailuredCount()
		{
			Interlocked.Increment(ref failuredCount);
		}

		/// <summary>
		/// Atomic add so concurrent item completions do not lose updates.
		/// </summary>
		private void IncFailuredCount(int value)
		{
			Interlocked.Add(ref failuredCount, value);
		}

		/// <summary>
		/// Processed counters use Interlocked for the same reason, since item callbacks may arrive
		/// on different threads.
		/// </summary>
		private void IncProcessedCount(int value)
		{
			Interlocked.Add(ref processedCount, value);
		}
		private void AddProcessedSize(long value)
		{
			Interlocked.Add(ref processedSize, value);
		}

		protected void OnLoadProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			OnLoadProgressChanged(e);
		}

		/// <summary>
		/// Raises the event only when the percentage differs from the last one sent.
		/// </summary>
		protected void OnLoadProgressChanged(double loadPercent)
		{
			if (loadPercent != lastLoadPercent)
			{
				OnLoadProgressChanged(new CancelableProgressChangedEventArgs(loadPercent, userState));
				lastLoadPercent = loadPercent;
			}
		}

		/// <summary>
		/// Nothing is raised once the task has completed.
		/// </summary>
		protected void OnLoadProgressChanged(ProgressChangedEventArgs e)
		{
			if (!IsCompleted)
			{
				ProgressChangedEventHandler loadProgressChanged = LoadProgressChanged;
				if (loadProgressChanged != null)
				{
					loadProgressChanged(this, e);
				}
			}
		}

		/// <summary>
		/// Raised after each statistics pass, once the counts and estimate are updated.
		/// </summary>
		public event SyncCompletedHandler LoadStatCompleted;

		/// <summary>
		/// DetermineTasks lets a listener choose items and set TransferCount, TransferSize or
		/// TransferItems; ConfirmTasks fires after the estimate is rebuilt, just before the space
		/// check.
		/// </summary>
		public event EventHandler DetermineTasks;
		public event EventHandler ConfirmTasks;

		public event ProgressChangedEventHandler LoadProgressChanged;
		public event SyncCompletedHandler LoadCompleted;
		public event SyncCompletedHandler ItemCompleted;

		/// <summary>
		/// A BatchSaving handler that sets Handled makes CanBatchSave return false. The transaction
		/// events bracket BeginTransaction and Commit.
		/// </summary>
		internal event HandledEventHandler BatchSaving;
		internal event EventHandler BeginingTransaction;
		internal event EventHandler CommitedTransaction;

		/// <summary>
		/// Transfer figures are reset to -1 so a DetermineTasks handler can set them. Any left
		/// unset take the content figures: with 120 items loaded and a handler setting
		/// TransferCount to 30, the count stays 30 and the change is logged.
		/// </summary>
		protected void OnDetermineTasks(EventArgs e)
		{
			Step = ContentTransferStep.DetermineTasks;

			transferCount = -1;
			transferSize = -1;
			EventHandler determineTask = DetermineTasks;
			if (determineTask != null)
			{
				transferItemsChanged = false;
				determineTask(this, e);
				if ((transferItemsChanged || transferItems == null) && Tasks.Count == 0)
				{
					InitTasks();
				}
			}
			else
			{
				InitTasks();
			}
			if (contentCount < 0)
			{
				contentCount = 0;
			}
			if (contentSize < 0)
			{
				contentSize = 0;
			}
			if (transferCount < 0)
			{
				transferCount = contentCount;
			}
			if (transferSize < 0)
			{
				transferSize = contentSize;
			}
			if (transferCount != contentCount)
			{
				Loger.Trace(string.Format("Transfer {0} determine tasks, count:{1}, size:{2}", ContentType, transferCount, transferSize.ToBinaryBytesString()));
			}
		}

		public event EventHandler ContentChanged;

		/// <summary>
		/// Each stage runs only while all earlier steps succeeded and CanContinue holds. The load
		/// window is 0.1 of the weight, with 0.05 each for content loading and destination
		/// preparation, and 0 for the check, count and space steps.
		/// </summary>
		protected override bool OnWork(object workUserState)
		{
			Loger.Trace(string.Format("Transfer {0} begin", contentType));

			Step = ContentTransferStep.CheckingSource;
			bool ok = CheckLoad(this, 0, false);

			if (ok && CanContinue)
			{
				Step = ContentTransferStep.CheckingDest;
				ok &= CheckSave(this, 0, false);

				if (ok && CanContinue)
				{
					Step = ContentTransferStep.LoadingSource;
					// Snapshot taken before loading, so OnProgress can measure how much of the
					// load window has been used.
					loadRemainWeight = RemainWeight;
					loadWeight = 0.1;
					OnLoadProgressChanged(0.0);
					if (!HasLoaded)
					{
						ok &= LoadContent(SyncLoadKind.Normal, MobileResLoadWay.None, 0.05);
					}

					if (ok && CanContinue)
					{
						ok &= LoadCount(SyncLoadKind.Normal, MobileResLoadWay.None, 0.0);
						Step = ContentTransferStep.Loaded;

						Step = ContentTransferStep.PrepareSave;
						bool isLocalConnection = false;
                        if(destDevice.Connection is IAndroidDeviceConnection)
						{
							isLocalConnection = ((IAndroidDeviceConnection)destDevice.Connection).IsLocalConnection;
						}
						// With a local Android destination, camera photo and video transfers skip
						// destination preparation; all other cases prepare it.
						if(isLocalConnection)
						{
							if((ContentType & TransferContentType.CameraPhotos) == TransferContentType.CameraPhotos ||
								(ContentType & TransferContentType.CameraVideos) == TransferContentType.CameraVideos)
							{
                                ok = ok;
							}
							else
							{
								ok &= PrepareSave(this, 0.05, false);
							}
						}
						else
						{
							ok &= PrepareSave(this, 0.05, false);
						}
					} 
				}
			}

			if (ok && CanContinue)
			{
				OnLoadProgressChanged(100.0);
				loadWeight = 0;

				if (ok && CanContinue)
				{
					// The success count is reset so it reflects only this transfer, before
					// estimating is rebuilt in OnConfirmTasks.
					SucceededCount = 0;
					OnConfirmTasks(EventArgs.Empty);

					Step = ContentTransferStep.CheckSpacing;
					// A failed space check only reports an InsufficientSpace step; ok is
					// unchanged, so the transfer continues.
					if (!CheckSpace(0))
					{
						OnStepChanging("InsufficientSpace", TaskStep.Null);
					}

					if (ok && CanContinue)
					{
						// The rest of the weight is shared by the items: for example, 0.8
						// remaining over 40 items gives an itemWeight of 0.02.
						transferWeight = base.RemainWeight;
						if (transferCount > 0)
						{
							itemWeight = transferWeight / transferCount;
						}
						foreach (IAsyncTask task in Tasks)
						{
							ISyncTaskEvents syncTaskEvents = task as ISyncTaskEvents;
							// Removing before adding keeps one subscription per child task, so no
							// item is counted twice.
							syncTaskEvents.Completed -= OnItemCompleted;
							syncTaskEvents.Completed += OnItemCompleted;
						}

						Step = ContentTransferStep.Start;
						Loger.Trace(string.Format("Transfer {0} start", ContentType));
						ok &= Transfer();
						if (ok && CanContinue)
						{
							Step = ContentTransferStep.Finish;
						}
					}					
				}
			}

			return ok;
		}

		/// <summary>
		/// Listeners are told before the transaction starts. inTransaction mirrors whether the
		/// manager actually began one, which is false for managers without transaction support.
		/// </summary>
		protected ContentTransferTask.Transaction BeginTransaction(object manager)
		{
			EventHandler beginingTransaction = BeginingTransaction;
			if (beginingTransaction != null)
			{
				beginingTransaction(this, EventArgs.Empty);
			}
			Transaction transaction = new Transaction(this, manager);
			transaction.Begin();
			inTransaction = transaction.inTransaction;
			return transaction;
		}

		/// <summary>
		/// Clears inTransaction and raises CommitedTransaction whatever the commit result was.
		/// </summary>
		protected bool Commit(ContentTransferTask.Transaction transaction, double stepWeight)
		{
			bool ok = transaction.Commit(stepWeight);
			inTransaction = false;
			EventHandler commitedTransaction = CommitedTransaction;
			if (commitedTransaction != null)
			{
				commitedTransaction(this, EventArgs.Empty);
			}
			return ok;
		}

		/// <summary>
		/// Holds one transaction on a manager. A manager that is not an IMobileTransaction gets no
		/// transaction and a default batch size of 50.
		/// </summary>
		protected internal class Transaction
		{
			private ContentTransferTask task;
			private object manager;

			public bool inTransaction;
			public int batchCount;
			public IMobileTransaction transaction;

			public Transaction(ContentTransferTask task, object manager)
			{
				this.task = task;
				this.manager = manager;
			}

			public bool Begin()
			{
				inTransaction = false;
				batchCount = 50;
				transaction = manager as IMobileTransaction;
				if (transaction != null)
				{
					batchCount = transaction.BatchCount;
					inTransaction = transaction.BeginTransaction();
					if (inTransaction)
					{
						Loger.Trace(string.Format("Transfer {0} begin transaction, batchCount:{1}", task.contentType, batchCount));
					}
				}
				return inTransaction;
			}

			public void Rollback()
			{
				if (inTransaction)
				{
					Loger.Trace(string.Format("Transfer {0} rollback transaction", task.contentType));
					transaction.Rollback();
				}
			}

			/// <summary>
			/// Returns true when no transaction is open. A cancelled task rolls back instead of
			/// committing. Otherwise the commit task is exposed through curTask while it runs with
			/// the given weight. Either way, the transaction is marked closed.
			/// </summary>
			public bool Commit(double stepWeight)
			{
				bool ok = true;
				if (inTransaction)
				{
					if (task.IsCancelled)
					{
						Rollback();
					}
					else
					{
						Loger.Trace(string.Format("Transfer {0} commit transaction", task.contentType));
						task.curTask = transaction.Commit(batchCount);
						if (task.curTask != null)
						{
							ok &= task.ExecuteTask(task.curTask, stepWeight); //数据库保存比较快，时间短，这个Task主要是为了避免进度跳跃
							task.curTask = null;
						}
					}
					
					inTransaction = false;
				}
				return ok;
			}
		}

		/// <summary>
		/// 返回true可以批量保存，返回false程序分别单项保存
		/// </summary>
		protected bool CanBatchSave(IMobileSync sync)
		{
			// Handled starts as false, so with no BatchSaving handler, batch saving is allowed.
			HandledEventHandler batchSaving = BatchSaving;
			HandledEventArgs ex = new HandledEventArgs(false);
			if (batchSaving != null)
			{
				batchSaving(this, ex);
			}
			return !ex.Handled;
		}

		/// <summary>
		/// In Size mode with a known transfer size, weight follows item size: an item of 50 MB out
		/// of 200 MB with totalWeight 0.8 gets 0.2. Otherwise the base per-task share is used.
		/// </summary>
		public override double GetItemWeight(IAsyncTask task, int taskCount, double totalWeight)
		{
			if (estimatingMode == ContentEstimatingMode.Size && transferSize > 0)
			{
				IContentItemTransferTask itemTask = task as IContentItemTransferTask;
				if (itemTask != null)
				{
					return totalWeight * itemTask.ContentSize / transferSize;
				}
			}
			return base.GetItemWeight(task, taskCount, totalWeight);
		}

		/// <summary>
		/// Default write target is the destination manager as an IMobileSync; CheckSave and CanSave
		/// consult this first.
		/// </summary>
		public virtual IMobileSync DestWriteSync
		{
			get
			{
				return DestContentManager as IMobileSync;
			}
		}


		/// <summary>
		/// Both checks remove disabled ways first, so a disabled way is reported as unavailable.
		/// </summary>
		public bool SourceHaveLoadWays(MobileResLoadWays loadWays)
		{
			loadWays &= ~disableLoadWays;
			return SourceContentManager.HaveLoadWays(loadWays);
		}

		public bool DestHaveLoadWays(MobileResLoadWays loadWays)
		{
			loadWays &= ~disableLoadWays;
			return DestContentManager.HaveLoadWays(loadWays);
		}

		public MobileResLoadWays DisableLoadWays
		{
			get
			{
				return disableLoadWays;
			}
			set
			{
				disableLoadWays = value;
			}
		}

		/// <summary>
		/// The estimate is rebuilt before ConfirmTasks listeners run, so they see times based on
		/// the final transfer figures.
		/// </summary>
		protected virtual void OnConfirmTasks(EventArgs e)
		{
			EstimatingInit();
			EventHandler h = ConfirmTasks;
			if (h != null)
			{
				h(this, e);
			}
		}

		protected virtual void OnContentChanged(EventArgs e)
		{
			EventHandler contentChanged = ContentChanged;
			if (contentChanged != null)
			{
				contentChanged(this, e);
			}
		}

		public TransferContentType ContentType
		{
			get
			{
				return contentType;
			}
		}

		public int ContentCount
		{
			get
			{
				return contentCount;
			}
			protected set
			{
				contentCount = value;
			}
		}

		public int TransferCount
		{
			get
			{
				return transferCount;
			}
			set
			{
				transferCount = value;
			}
		}

		public long ContentSize
		{
			get
			{
				return contentSize;
			}
		}

		public int ProcessedCount
		{
			get
			{
				return processedCount;
			}
		}

		public long ProcessedSize
		{
			get
			{
				return processedSize;
			}
		}

		public long SucceededSize
		{
			get
			{
				return succeededSize;
			}
		}

		public long TransferSize
		{
			get
			{
				return transferSize;
			}
			set
			{
				transferSize = value;
			}
		}

		/// <summary>
		/// Clamped at 0, so an unknown transferCount of -1 yields 0 rather than a negative value.
		/// </summary>
		public override int UnSucceededCount
		{
			get
			{
				return Math.Max(0, transferCount - SucceededCount);
			}
		}

		/// <summary>
		/// With child tasks, failures come from the base task's count; without them, from the
		/// counter kept by OnItemCompleted.
		/// </summary>
		public override int FailuredCount
		{
			get
			{
				if (Tasks.Count > 0)
				{
					return base.FailuredCount;
				}
				return failuredCount;
			}
		}

		public int DuplicatedCount
		{
			get
			{
				return duplicatedCount;
			}
		}

		public double ItemWeight
		{
			get
			{
				return itemWeight;
			}
		}

		private bool transferItemsChanged;

		public System.Collections.ICollection TransferItems
		{
			get
			{
				return transferItems;
			}
			// Only a new reference marks the items as changed; OnDetermineTasks reads and resets
			// that flag.
			set
			{
				if(value != transferItems)
				{
					transferItems = value;
					transferItemsChanged = true;
				}
			}
		}

		public bool HasLoaded
		{
			get
			{
				return hasLoaded;
			}
		}

		public bool HasStatLoaded
		{
			get
			{
				return hasStatLoaded;
			}
		}

		public ContentTransferStep Step
		{
			get
			{
				return step;
			}
			// StepChanged is raised only on an actual change, with the step name as text.
			set
			{
				if (step != value)
				{
					step = value;
					OnStepChanged(value.ToString(), value);
				}
			}
		}

		public MobileResLoadWay LoadWay
		{
			get
			{
				return loadWay;
			}
		}

		public virtual bool HasAttachment
		{
			get
			{
				return false;
			}
		}

		public virtual double FileSampleSpeed
		{
			get
			{
				return fileSampleSpeed;
			}
			// A changed speed immediately rebuilds the time estimate.
			set
			{
				if (value != fileSampleSpeed)
				{
					fileSampleSpeed = value;
					EstimatingInit();
				}
			}
		}
		
		/// <summary>
		/// Record speed used by Count-mode estimating: 2 for an Android source with an Apple
		/// destination, 5 otherwise.
		/// </summary>
		public virtual double RecordSampleSpeed
		{
			get
			{
				if(isAndoridToIOS)
				{
					return 2;
				}
				return 5;
			}
		}

		public ContentEstimatingMode EstimatingMode
		{
			get
			{
				return estimatingMode;
			}
		}

		public IAsyncTask LoadTask
		{
			get
			{
				return loadTask;
			}
		}

		/// <summary>
		/// estimatingMode starts as Count (0) unless a subclass sets it. Size switches estimating
		/// and item weights to byte-based values.
		/// </summary>
		public enum ContentEstimatingMode
		{
			Count = 0,
			Size = 1,
		}
	}
}
