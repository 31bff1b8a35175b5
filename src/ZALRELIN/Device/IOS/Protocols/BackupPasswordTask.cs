/*
 * Changes an iOS device's backup password through a backup service session, using a per-device
 * folder under the default restore directory as its source. Before the session starts, a manifest
 * plist is written there if none exists. The subclass reuses this work as a check, recording
 * success in the device info so later runs skip it.
 */
using System.IO;

namespace ZALRELIN.Device.IOS.Protocols {
	public class BackupPasswordTask :BaseBackupTask {
		string oldPassword;
		string newPassword;
		public BackupPasswordTask(AMDevice device, string oldPassword, string newPassword, SyncCompletedHandler completed, object userState)
			:base(device, GetWorkDir(device), completed, userState) {
			this.Name = "ChangeBackupPassword";
			this.oldPassword = oldPassword;
			this.newPassword = newPassword;
		}
		static MutableDirectoryInfo GetWorkDir(AMDevice device) {
			return new MutableDirectoryInfo(PathUtils.Combine(
				ZALRELIN.Configuration.BaseConfig.Instance.WorkingDirectory.DefaultIOSRestoreFolder,
				device.UDID
				));
		}

		protected override bool OnWork(object workUserState) {
			bool bSuccess = false;
			using (BackupService mgr = new BackupService(device)) {
				string manifestFile = "Manifest.plist";
				IMutableFileInfo file = source.GetFile(manifestFile);
				// The manifest is written only when missing, so an existing one is left untouched.
				if (!file.Exists) {
					using (Stream stm = file.Create(FileOptions.RandomAccess)) {
						PListHelper.SavePlistFile(BackupService.GetManifestPlist(device, false), stm);
					}
				}
				if (mgr.Start()) {
					// Step events wrap the password change only on major version 13 or later; the
					// completion event fires even if the change never started.
					if (device.Info.ProductVersion.Major >= 13) {
						base.OnStepChanged("DoPassword", BackupErrorCode.DeviceIsLocked, TaskCompletedStatus.Success);
					}
					if (mgr.StartChangePassword(oldPassword, newPassword)) {
						// Success comes only from the message loop, so a failed start leaves it
						// false.
						bSuccess = MessageLoop(mgr);
					}
					if (device.Info.ProductVersion.Major >= 13) {
						base.OnStepChanged("DoPasswordComplete", BackupErrorCode.Unknown, TaskCompletedStatus.Success);
					}
				}
		    }
			return bSuccess;
		}
	}
	public class BackupCheckPasswordTask :BackupPasswordTask {
		public BackupCheckPasswordTask(AMDevice device, string oldPassword, string newPassword, SyncCompletedHandler completed, object userState)
			:base(device, oldPassword, newPassword, completed, userState) {
			this.Name = "CheckBackupPassword";
		}

		protected override bool OnWork(object workUserState) {
			bool bSuccess = true;
			// An already-set flag skips the work and reports success.
			if (!device.Info.BackupWillEncryptChecked) {
				try {
					bSuccess = base.OnWork(workUserState);
				} finally {
					if (bSuccess) {
						device.Info.BackupWillEncryptChecked = true;
					}
				}
			}
			return bSuccess;
		}
	}
}
