/*
 * Pulls the files of several AFC transfer tasks in parallel over the device's pool of AFC file
 * services. CheckTransferSize must run first, because it loads every task's content and sets the
 * file count and size that OnWork uses. OnWork walks each task's AfcPath2TaskDict and hands each
 * media item to an idle service, with afcTask_Completed as the callback. It then waits until every
 * service is idle again. The completion callback frees its service, advances progress, lowers the
 * remaining size and passes the result to the owning task's OnAfcItemCompleted. The busy flags in
 * afcServicePoolDict are shared by the scheduling loop and these callbacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Timers;
using ZALRELIN.Common;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.Transfer
{
	internal class AfcPerformTransferTask : AsyncTask
	{
		private IAFCDevice device;

		/// <summary>
		/// Busy flag per service in use: true from the start of a pull until its completion
		/// callback.
		/// </summary>
		private Dictionary<AFCFileService, bool> afcServicePoolDict;

		private List<IAfcTransferTask> afcTransferTasks;

		private string nameprefix;

		private List<string> mediaScannerList = new List<string>();

		/// <summary>
		/// Maps each pulled source path back to its media item, so a completion can find the task
		/// that owns it.
		/// </summary>
		private Dictionary<string, IMedia> path2MediaDict = new Dictionary<string, IMedia>();

		/// <summary>
		/// Set by CheckTransferSize. It caps the number of connections and is the divisor for
		/// progress.
		/// </summary>
		private int allFileCount;

		private int pullCount;

		/// <summary>
		/// Starts as the total content size and drops by each landed file's local length; the
		/// getter reports negatives as 0.
		/// </summary>
		private long needAllSize;

		private Timer afctimer;

		public long NeedAllSize
		{
			get
			{
				if (needAllSize < 0)
				{
					needAllSize = 0L;
				}
				return needAllSize;
			}
		}

		public AfcPerformTransferTask(IAFCDevice device, List<IAfcTransferTask> afcTransferTasks, string nameprefix, SyncCompletedHandler completed, object userState)
			: base(completed, userState)
		{
			this.device = device;
			this.afcTransferTasks = afcTransferTasks;
			this.nameprefix = nameprefix;
		}

		/// <summary>
		/// The heartbeat fires every 330000 ms (330 s). No more services are used than there are
		/// files: with 4 pooled services and 2 files, only 2 get busy flags.
		/// </summary>
		protected override bool OnWork(object workUserState)
		{
			Loger.WriteLine("AfcTransferTask preform=====", LogLevel.All);
			if (afctimer == null)
			{
				afctimer = new Timer(330000.0);
				afctimer.AutoReset = true;
				afctimer.Enabled = true;
				afctimer.Elapsed += DoTimer;
			}
			List<AFCFileService> afcServicePool = device.AFCServicePool as List<AFCFileService>;
			int connectionCount = afcServicePool.Count;
			if (connectionCount > allFileCount)
			{
				connectionCount = allFileCount;
			}
			pullCount = 0;
			afcServicePoolDict = new Dictionary<AFCFileService, bool>();
			for (int i = 0; i < connectionCount; i++)
			{
				afcServicePoolDict.Add(afcServicePool[i], value: false);
			}
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			path2MediaDict.Clear();
			afctimer.Start();
			if (afcTransferTasks != null && afcTransferTasks.Count > 0)
			{
				Loger.Warn("<AfcTransferTask> ===== allFileCount:" + allFileCount + ",logicalMax:" + connectionCount);
				// The loops iterate this separate list rather than the dictionary, whose flags the
				// callbacks change.
				List<AFCFileService> fileServices = new List<AFCFileService>();
				fileServices.AddRange(afcServicePoolDict.Keys);
				foreach (IAfcTransferTask afcTransferTask in afcTransferTasks)
				{
					if (base.IsCancelled)
					{
						break;
					}
					foreach (KeyValuePair<IMedia, IAfcTransferTask> item in afcTransferTask.AfcPath2TaskDict)
					{
						if (base.IsCancelled)
						{
							break;
						}
						// Retries every 1 ms until some service is idle, starts one pull on it,
						// then moves to the next media item.
						while (!base.IsCancelled)
						{
							bool started = false;
							foreach (AFCFileService fileService in fileServices)
							{
								if (!afcServicePoolDict[fileService])
								{
									string sourcePath = item.Key.Path;
									string destPath = GetRemoteFilePath(afcTransferTask.TargetFileDir, item.Key);
									try
									{
										// For a photo with adjustments and a known adjustment
										// path, the adjusted file is pulled instead, with the
										// destination name prefixed. For example, dir/Beach.JPG
										// becomes dir/adjust_Beach.JPG.
										if (item.Key is IIOSPhoto)
										{
											IIOSPhoto iIOSPhoto = item.Key as IIOSPhoto;
											if ((iIOSPhoto.PhotoState & IOSPhotoStates.HasAdjustments) == IOSPhotoStates.HasAdjustments)
											{
												if (!string.IsNullOrEmpty(iIOSPhoto.AdjustmentPath))
												{
													sourcePath = iIOSPhoto.AdjustmentPath;
													string directoryName = UnixPath.GetDirectoryName(destPath);
													string adjustedFileName = "adjust_" + UnixPath.GetFileName(destPath);
													destPath = UnixPath.Combine(directoryName, adjustedFileName);
													Loger.WriteLine("Photo Adjustments:" + sourcePath, LogLevel.All);
												}
												else
												{
													Loger.WriteLine("Adjustments is not exist:" + sourcePath, LogLevel.All);
												}
											}
										}
									}
									catch
									{
									}
									// The flag is set before the pull starts, so the next item
									// cannot pick the same service; the callback clears it.
									afcServicePoolDict[fileService] = true;
									path2MediaDict.Add(sourcePath, item.Key);
									Loger.Info($"AfcPerformTransferTask src:{sourcePath} dest:{destPath} size:{item.Key.Size}");
									fileService.GetFileTask(sourcePath, destPath, afcTask_Completed, null).Start();
									started = true;
									break;
								}
							}
							if (started)
							{
								break;
							}
							Sleep(1);
						}
					}
				}
				// Waits until every flag is cleared, meaning every started pull has reported back,
				// or until the task is cancelled.
				while (!base.IsCancelled)
				{
					bool allIdle = true;
					foreach (AFCFileService fileService in fileServices)
					{
						if (afcServicePoolDict[fileService])
						{
							allIdle = false;
						}
					}
					if (allIdle)
					{
						break;
					}
					Sleep(1);
				}
				fileServices.Clear();
			}
			afcServicePoolDict.Clear();
			stopwatch.Stop();
			afctimer.Stop();
			Loger.Warn("<AfcTransferTask> ===== end cost:" + stopwatch.Elapsed.TotalMilliseconds + " ms");
			return true;
		}

		private void DoTimer(object sender, ElapsedEventArgs e)
		{
			OnStepChanged("TransferHeart", "TransferHeart", TaskCompletedStatus.Success);
			Loger.WriteLine("afc heart=====================================" + DateTime.Now, LogLevel.All);
		}

		/// <summary>
		/// Builds the destination path from the title, falling back to the file name without its
		/// extension. The name is cleaned and double quotes become spaces, then nameprefix and the
		/// original extension are appended. A cleaned title Beach with prefix _1 and file x.JPG
		/// gives Beach_1.JPG under targetFileDir. A missing local directory is created, and a
		/// failure to create it is only logged.
		/// </summary>
		private string GetRemoteFilePath(string targetFileDir, IMedia media)
		{
			string fileName = media.Title;
			if (string.IsNullOrEmpty(fileName))
			{
				fileName = Path.GetFileNameWithoutExtension(media.FileName);
			}
			fileName = System.IO.PathUtils.ReplaceFileNameInvalidChars(fileName);
			fileName = fileName.Replace("\"", " ");
			if (!Directory.Exists(targetFileDir))
			{
				try
				{
					Directory.CreateDirectory(targetFileDir);
				}
				catch (Exception)
				{
					Loger.Warn("<AfcTransferTask> CreateDirectory error: " + targetFileDir);
				}
			}
			return System.IO.PathUtils.Combine(targetFileDir, fileName + nameprefix + System.IO.Path.GetExtension(media.FileName));
		}

		private void afcTask_Completed(object sender, SyncCompletedEventArgs e)
		{
			pullCount++;
			// Progress is completed pulls over allFileCount; for example, 3 of 12 gives 25.
			OnProgress((double)pullCount / allFileCount * 100.0);
			AFCFileService.ReceiveItem receiveItem = sender as AFCFileService.ReceiveItem;
			if (receiveItem != null)
			{
				// Freeing the service first lets the scheduling loop reuse it while the rest of
				// the result is handled.
				afcServicePoolDict[receiveItem.FileService] = false;
				if (needAllSize > 0 && File.Exists(receiveItem.destPath))
				{
					needAllSize -= new FileInfo(receiveItem.destPath).Length;
				}
				if (path2MediaDict.ContainsKey(receiveItem.sourcePath))
				{
					bool found = false;
					// The loop does not stop at the first match, so every task whose map holds the
					// media item receives the result.
					foreach (IAfcTransferTask afcTransferTask in afcTransferTasks)
					{
						if (afcTransferTask.AfcPath2TaskDict.ContainsKey(path2MediaDict[receiveItem.sourcePath]))
						{
							found = true;
							if (!e.IsSuccessCompleted)
							{
								AssignChildTaskResult(e);
								// A failed pull on a service that is not Started disconnects AFC
								// and cancels this task, which ends both the scheduling and
								// waiting loops in OnWork.
								if (!receiveItem.FileService.Started)
								{
									Loger.Warn("<AfcTransferTask> afcTask_Completed afc connect fail. will disconnect device.");
									device.AFCDisConnect();
									base.IsCancelled = true;
								}
							}
							afcTransferTask.OnAfcItemCompleted(sender, new SyncItemCompletedEventArgs(e.Task, e.UserState, e.Result, e.ErrorCode, e.ErrorText));
						}
					}
					if (!found)
					{
						Loger.Error("<AfcTransferTask> AfcPath2TaskDict not ContainsKey " + receiveItem.sourcePath);
					}
				}
				else
				{
					Loger.Error("<AfcTransferTask> path2MediaDict not ContainsKey " + receiveItem.sourcePath);
				}
			}
			else
			{
				Loger.Error("<AfcTransferTask> afcTask_Completed ReceiveItem is null.");
			}
		}

		/// <summary>
		/// Must run before OnWork. It runs the check task, then reloads each task's content and
		/// sums its counts and sizes into allFileCount and needAllSize.
		/// </summary>
		public void CheckTransferSize()
		{
			ExecuteTask(new TransferCheckTask(afcTransferTasks.ToArray(), true), 0f);
			needAllSize = 0L;
			allFileCount = 0;
			foreach (IAfcTransferTask afcTransferTask in afcTransferTasks)
			{
				afcTransferTask.LoadContent();
				allFileCount += afcTransferTask.ContentCount;
				needAllSize += afcTransferTask.ContentSize;
			}
		}
	}
}
