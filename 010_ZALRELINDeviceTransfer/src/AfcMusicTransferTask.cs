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
		/// Counts the matching tracks and their size, counts copy-protected ones, and makes titles
		/// unique, since the title becomes the target file name.
		/// </summary>
		protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
		{
			int num = 0;
			int num2 = 0;
			long num3 = 0L;
			Dictionary<string, IMedia> dictionary = new Dictionary<string, IMedia>();
			foreach (IPlayableMedia music in sourceDevice.MusicManager.Musics)
			{
				if (OnItemFilter(music, ContentFilterKind.Count))
				{
					num2++;
					num3 += music.Size;
					if (CheckIsDrmFile(music, ContentFilterKind.Count))
					{
						num++;
					}
					// A repeated title gets the first free suffix: "Song", "Song" and "Song"
					// become "Song", "Song(0)" and "Song(1)". The media object's own Title is
					// changed.
					if (dictionary.ContainsKey(music.Title))
					{
						int num4 = 0;
						string text = music.Title + "(" + num4 + ")";
						while (dictionary.ContainsKey(text))
						{
							num4++;
							text = music.Title + "(" + num4 + ")";
						}
						music.Title = text;
					}
					dictionary[music.Title] = music;
					// Every counted track is queued, copy-protected ones included.
					afcPath2TaskDict[music] = this;
				}
			}
			contentCount = num2;
			contentSize = num3;
			drmContentCount = num;
			base.OnLoadContent(sender, e);
		}
	}
}
