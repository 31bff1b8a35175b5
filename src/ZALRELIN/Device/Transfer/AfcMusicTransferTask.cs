/*
 * Music variant of the AFC transfer task. It points the source and destination managers at each
 * device's music manager. While loading content, it counts filtered tracks, their total size and
 * their DRM tracks, makes duplicate titles unique, and registers each track in afcPath2TaskDict
 * for the pull scheduler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
	public class AfcMusicTransferTask : AfcBaseTransferTask
	{
		public override IMobileResManager SourceContentManager
		{
			get
			{
				return sourceDevice.MusicManager;
			}
		}

		public override IMobileResManager DestContentManager
		{
			get
			{
				return destDevice.MusicManager;
			}
		}

		public AfcMusicTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems, TransferOptions options, SyncCompletedHandler completed, object userState)
			: base(sourceDevice, destDevice, transferItems, TransferContentType.Music, options, completed, userState)
		{
			base.Name = ML.GetText("INF_BACKUP_MUSIC", "Music");
		}

		public AfcMusicTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferOptions options, SyncCompletedHandler completed, object userState)
			: this(sourceDevice, destDevice, null, options, completed, userState)
		{
		}

		/// <summary>
		/// Totals must be set before the base call, which runs after them.
		/// </summary>
		protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
		{
			int drmCount = 0;
			int count = 0;
			long size = 0L;
			Dictionary<string, IMedia> musicsByTitle = new Dictionary<string, IMedia>();
			foreach (IPlayableMedia music in sourceDevice.MusicManager.Musics)
			{
				if (OnItemFilter(music, ContentFilterKind.Count))
				{
					count++;
					size += music.Size;
					if (CheckIsDrmFile(music, ContentFilterKind.Count))
					{
						drmCount++;
					}
					// A repeated title is renamed on the media object itself. For three tracks
					// titled Song, the second finds Song taken and becomes Song(0). The third
					// finds Song and Song(0) taken and becomes Song(1). The destination file name
					// is built from the title, so the renames keep those names distinct.
					if (musicsByTitle.ContainsKey(music.Title))
					{
						int suffix = 0;
						string uniqueTitle = music.Title + "(" + suffix + ")";
						while (musicsByTitle.ContainsKey(uniqueTitle))
						{
							suffix++;
							uniqueTitle = music.Title + "(" + suffix + ")";
						}
						music.Title = uniqueTitle;
					}
					musicsByTitle[music.Title] = music;
					// Registering the track here is what makes AfcPerformTransferTask pull it and
					// route its result back to this task.
					afcPath2TaskDict[music] = this;
				}
			}
			contentCount = count;
			contentSize = size;
			drmContentCount = drmCount;
			base.OnLoadContent(sender, e);
		}
	}
}
