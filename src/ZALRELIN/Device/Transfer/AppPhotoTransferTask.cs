/*
 * Transfers app photos between two devices by reusing the app document transfer with the AppPhotos
 * content type and a localized display name. The shorter constructor passes null for the app
 * collection.
 */
using System.Collections;

using WUL.Localization;

using ZALRELIN.Common;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// AppPhotoTransferTask
    /// </summary>
    public class AppPhotoTransferTask : AppDocumentTransferTask
    {
        #region Constructors

        public AppPhotoTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferApps, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferApps, TransferContentType.AppPhotos,
            options, completed, userState)
        {
            // The display name comes from the localization table, with "App Photos" as the
            // fallback text.
            base.Name = ML.GetText("INF_TranferAppPhotos", "App Photos");
        }

        public AppPhotoTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        #endregion
    }
}
