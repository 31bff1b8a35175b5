/*
 * This music transfer treats more tracks as copy-protected than its base does and logs each such
 * track. Content loading, queuing and the target folder all come from AfcMusicTransferTask.
 */
using System;
using System.Collections;
using ZALRELIN.Common;
using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
	public class AfcMusicHWTransferTask : AfcMusicTransferTask
	{
		public AfcMusicHWTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems, TransferOptions options, SyncCompletedHandler completed, object userState)
			: base(sourceDevice, destDevice, transferItems, options, completed, userState)
		{
			base.Name = ML.GetText("INF_BACKUP_MUSIC", "Music");
		}

		public AfcMusicHWTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferOptions options, SyncCompletedHandler completed, object userState)
			: this(sourceDevice, destDevice, null, options, completed, userState)
		{
		}

		protected override bool CheckIsDrmFile(IFileMedia sourceMedia, ContentFilterKind kind)
		{
			// Besides the base check, .m4p and .movpkg files and anything under "Purchases" count
			// as copy-protected; the match on extension ignores case.
			bool isDrm = base.CheckIsDrmFile(sourceMedia, kind) || string.Equals(sourceMedia.Extension, "m4p", StringComparison.OrdinalIgnoreCase) || string.Equals(sourceMedia.Extension, "movpkg", StringComparison.OrdinalIgnoreCase) || sourceMedia.Path.StartsWith("Purchases");
			// The prefix test for "Purchases" is case-sensitive. In
			// AfcMusicTransferTask.OnLoadContent, a true result only raises the protected count,
			// and the track is still queued.
			if (isDrm)
			{
				Loger.Trace($"music '{sourceMedia.Path}' is drm protected.");
			}
			return isDrm;
		}
	}
}
