/*
 * Queues files that AFC pulls have delivered and runs the destination device's media scanner over
 * them, so that success totals are counted only for files the scanner has handled.
 * AfcPerformTransferTask reports each finished pull to OnAfcItemCompleted. A successful pull's
 * destination path goes into the nested scanner task, which starts on the first path and polls for
 * unscanned paths. OnWork sets isEndLoop so the scanner stops once it has caught up. It waits for
 * the scanner, runs one more pass itself, then copies the scanner's accumulated count and size
 * into the task's results. Timers raise a "TransferHeart" step event while each loop runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using ZALRELIN.Common;
using ZALRELIN.Conversion;
using ZALRELIN.Device.IOS.Protocols;
using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
	public abstract class AfcBaseTransferTask : FileMediaContentTransferTask, IAfcTransferTask, IContentTransferTask, IMobileTransferTask, IAsyncTask, IAsyncResult, IAsyncTaskEvents, ISyncTaskEvents, IDisposable, IMultiAsyncTask
	{
		public class MediaScannerTask : AsyncTask
		{
			/// <summary>
			/// While false, the scanner loop treats work as always pending and keeps polling; the
			/// outer OnWork sets it to true so the loop can end once every queued path is marked.
			/// </summary>
			public bool isEndLoop;

			/// <summary>
			/// Maps a local path to whether a scan pass has handled it; adding a path again resets
			/// its flag to false.
			/// </summary>
			public Dictionary<string, bool> mediaScannerDict = new Dictionary<string, bool>();

			private object lockObj = new object();

			private AfcBaseTransferTask afcBaseTransferTask;

			private Timer timer;

			public MediaScannerTask(AfcBaseTransferTask afcBaseTransferTask, SyncCompletedHandler completed, object userState)
				: base(completed, userState)
			{
				this.afcBaseTransferTask = afcBaseTransferTask;
			}

			public void AddScannerFile(string path)
			{
				// The check and Start happen under the same lock, so two concurrent adds cannot
				// both start the task.
				lock (lockObj)
				{
					mediaScannerDict[path] = false;
					if (!base.IsStarted)
					{
						Start();
					}
				}
			}

			/// <summary>
			/// Works on a snapshot of the keys taken under the lock, so paths added during the pass
			/// wait for the next pass. Each unmarked path adds to the outer task's succeeded count,
			/// and also to its size when the file exists. The path is then scanned and marked, even
			/// if the scan throws. If the destination is not an IDeviceMediaScanner, the call
			/// throws inside the inner try, is logged, and the path is still marked.
			/// </summary>
			public void MediaScanner()
			{
				try
				{
					IDeviceMediaScanner deviceMediaScanner = afcBaseTransferTask.destDevice as IDeviceMediaScanner;
					List<string> paths = new List<string>();
					lock (lockObj)
					{
						paths.AddRange(mediaScannerDict.Keys);
					}
					foreach (string path in paths)
					{
						bool scanned;
						lock (lockObj)
						{
							scanned = mediaScannerDict[path];
						}
						if (scanned)
						{
							continue;
						}
						if (File.Exists(path))
						{
							afcBaseTransferTask.newSucceedSize += new FileInfo(path).Length;
						}
						else
						{
							Loger.Warn("<MediaScannerTask> File not Exists scannerPath:" + path);
						}
						afcBaseTransferTask.newSucceedCount++;
						// Cancellation is checked after counting but before scanning, so a path
						// that breaks out here stays unmarked.
						if (base.IsCancelled)
						{
							break;
						}
						try
						{
							deviceMediaScanner.PerformMediaScanner(path);
						}
						catch (Exception ex)
						{
							Loger.Warn("<MediaScannerTask> PerformMediaScanner Exception:" + ex);
						}
						lock (lockObj)
						{
							mediaScannerDict[path] = true;
						}
					}
				}
				catch (Exception ex)
				{
					Loger.Warn("<MediaScannerTask> MediaScanner Exception:" + ex);
				}
			}

			private void DoTimer(object sender, ElapsedEventArgs e)
			{
				OnStepChanged("TransferHeart", "TransferHeart", TaskCompletedStatus.Success);
				Loger.WriteLine("MediaScanner1 heart=====================================" + DateTime.Now, LogLevel.All);
			}

			/// <summary>
			/// Loops only when the destination supports media scanning; otherwise it returns true
			/// at once. The heartbeat timer fires every 198000 ms (198 s) until the loop ends.
			/// </summary>
			protected override bool OnWork(object workUserState)
			{
				IDeviceMediaScanner deviceMediaScanner = afcBaseTransferTask.destDevice as IDeviceMediaScanner;
				if (deviceMediaScanner != null)
				{
					if (timer == null)
					{
						timer = new Timer(198000.0);
						timer.AutoReset = true;
						timer.Enabled = true;
						timer.Elapsed += DoTimer;
					}
					timer.Start();
					while (!base.IsCancelled)
					{
						bool pending = false;
						if (isEndLoop)
						{
							foreach (KeyValuePair<string, bool> item in mediaScannerDict)
							{
								if (!item.Value)
								{
									pending = true;
									break;
								}
							}
						}
						else
						{
							pending = true;
						}
						// Once isEndLoop is set, the loop ends on the first check that finds no
						// false flag.
						if (!pending || base.IsCancelled)
						{
							break;
						}
						MediaScanner();
						Sleep(10);
					}
					timer.Stop();
				}
				return true;
			}
		}

		protected string targetFileDir;

		/// <summary>
		/// Filled by subclasses while loading content, mapping each media item to the task that
		/// owns it. AfcPerformTransferTask reads it to schedule pulls and to route each completion
		/// back here.
		/// </summary>
		protected Dictionary<IMedia, IAfcTransferTask> afcPath2TaskDict = new Dictionary<IMedia, IAfcTransferTask>();

		/// <summary>
		/// Cleared by any failed item and returned from OnWork as the task result.
		/// </summary>
		protected bool isAllSuccess = true;

		protected AfcBaseTransferTask.MediaScannerTask mediaScannerTask;

		/// <summary>
		/// Accumulated by the scanner's passes and copied into succeededSize and SucceededCount
		/// only at the end of OnWork.
		/// </summary>
		private long newSucceedSize;

		private int newSucceedCount;

		private Timer timer;

		public Dictionary<IMedia, IAfcTransferTask> AfcPath2TaskDict
		{
			get
			{
				return afcPath2TaskDict;
			}
		}

		/// <summary>
		/// Resolved lazily from the destination manager and cached once non-empty. It stays empty,
		/// and is retried on every get, when the manager is not an IFolderAbsolutePath.
		/// </summary>
		public string TargetFileDir
		{
			get
			{
				if (string.IsNullOrEmpty(targetFileDir))
				{
					IFolderAbsolutePath folderAbsolutePath = DestContentManager as IFolderAbsolutePath;
					if (folderAbsolutePath != null)
					{
						targetFileDir = folderAbsolutePath.AbsolutePath;
					}
				}
				return targetFileDir;
			}
		}

		public AfcBaseTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems, TransferContentType contentType, TransferOptions options, SyncCompletedHandler completed, object userState)
			: base(sourceDevice, destDevice, transferItems, contentType, options, completed, userState)
		{
			// Created without a completion handler; it starts only when the first path is added.
			mediaScannerTask = new AfcBaseTransferTask.MediaScannerTask(this, null, null);
		}

		/// <summary>
		/// Runs after the pulls. Its heartbeat fires every 420000 ms (420 s). If the scanner never
		/// started because no file was added, the wait is skipped.
		/// </summary>
		protected override bool OnWork(object workUserState)
		{
			if (timer == null)
			{
				timer = new Timer(420000.0);
				timer.AutoReset = true;
				timer.Enabled = true;
				timer.Elapsed += DoTimer;
			}
			timer.Start();
			transferCount = contentCount;
			mediaScannerTask.isEndLoop = true;
			while (!base.IsCancelled && mediaScannerTask.IsStarted)
			{
				if (mediaScannerTask.IsCompleted)
				{
					break;
				}
				Sleep(10);
			}
			long scannedCount = 0L;
			foreach (KeyValuePair<string, bool> item in mediaScannerTask.mediaScannerDict)
			{
				if (item.Value)
				{
					scannedCount++;
				}
			}
			Loger.Warn("<AfcBaseTransferTask> mediaScannerDict.Count:" + mediaScannerTask.mediaScannerDict.Count + ",lTemp = " + scannedCount);
			// This extra pass on this thread catches paths added after the scanner's own loop saw
			// nothing pending.
			mediaScannerTask.MediaScanner();
			SucceededCount = newSucceedCount;
			succeededSize = newSucceedSize;
			Loger.Warn("<AfcBaseTransferTask> mediaScannerDict.Count:" + mediaScannerTask.mediaScannerDict.Count + ",SucceededCount: " + newSucceedCount + ",newSucceedSize:" + newSucceedSize);
			timer.Stop();
			return isAllSuccess;
		}

		private void DoTimer(object sender, ElapsedEventArgs e)
		{
			OnStepChanged("TransferHeart", "TransferHeart", TaskCompletedStatus.Success);
			Loger.WriteLine("MediaScanner2 heart=====================================" + DateTime.Now, LogLevel.All);
		}

		/// <summary>
		/// Returns true with no work here, because the copying is done by AfcPerformTransferTask
		/// through the AFC services.
		/// </summary>
		protected override bool Transfer()
		{
			return true;
		}

		public override void Cancel()
		{
			base.Cancel();
			// The scanner is cancelled too, so that its polling loop exits.
			mediaScannerTask.Cancel();
		}

		/// <summary>
		/// Handles only senders that are AFCFileService.ReceiveItem. Every item is reported through
		/// OnItemCompleted. A success is queued for scanning, while a failure records its result
		/// and clears isAllSuccess.
		/// </summary>
		public virtual void OnAfcItemCompleted(object sender, SyncItemCompletedEventArgs e)
		{
			AFCFileService.ReceiveItem receiveItem = sender as AFCFileService.ReceiveItem;
			if (receiveItem != null)
			{
				OnItemCompleted(sender, new SyncCompletedEventArgs(null, e.Result, e.ErrorCode, e.ErrorText));
				if (e.IsSuccessCompleted)
				{
					mediaScannerTask.AddScannerFile(receiveItem.destPath);
				}
				else
				{
					this.AssignChildTaskResult(e);
					Loger.Error("<AfcBaseTransferTask> error: " + e.ErrorText + ",src:" + receiveItem.sourcePath + "," + receiveItem.destPath);
					isAllSuccess = false;
				}
			}
		}
	}
}
