/*
 * App document transfer limited to a fixed set of document and archive extensions. The constructor
 * passes these extensions, and the page-document and document media types, to the source's app
 * document manager when it exposes IAppDocumentCapacitability. It also fills a lookup set from the
 * same list. IsNeedTransferApp accepts every app. IsNeedTransferFile accepts a file only when
 * AppDocuments is among the content types and its lowercased extension is in the set.
 */
using ZALRELIN.Common;
using System.Collections;
using System.Collections.Generic;
namespace ZALRELIN.Device.Transfer
{
    public class AppDocumentHWTransferTask : AppDocumentTransferTask
    {
        /// <summary>
        /// Extensions are listed lowercase without a leading dot, matching how IsNeedTransferFile
        /// compares them.
        /// </summary>
        internal static string[] includeExtensions = new string[] {
            "txt", 
            "pdf",
            "doc",
            "docx",
            "xls",
            "xlsx",
            "ppt",
            "pptx",
            "vsd",
            "vsdx",
            "numbers",
            "pages",
            "key",
            "zip",
        };
        /// <summary>
        /// Lookup set filled from includeExtensions; the stored values are unused and only the keys
        /// are checked.
        /// </summary>
        Dictionary<string, int> includeExtensionDict = new Dictionary<string, int>();


        internal static string[] supportAppId = new string[] {
            "com.tencent.xin",
            "com.tencent.mqq",
            "com.microsoft.Office",
            "com.kingsoft.www.office",
            "com.kingsoft.www.office.wpsoffice",
            "com.microsoft.Office.Excel",
            "com.microsoft.Office.Powerpoint",
            "com.microsoft.Office.Word",

        };
        Dictionary<string, int> supportAppIdDict = new Dictionary<string, int>();

        public AppDocumentHWTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferApps, TransferContentType transferTypes, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferApps, transferTypes, options, completed, userState)
        {
            this.Name = WUL.Localization.ML.GetText("INF_TranferAppDocuments", "App Documents");

            // Managers without IAppDocumentCapacitability are left with their own settings; the
            // local filter still applies below.
            IAppDocumentCapacitability capacitability = sourceDevice.AppDocumentManager as IAppDocumentCapacitability;
            if (capacitability != null)
            {
                capacitability.SupportFileExtensions = includeExtensions;
                capacitability.SupportMediaTypes = MediaType.PageDocument | MediaType.Document;
            }

            foreach (string ext in includeExtensions)
            {
                this.includeExtensionDict[ext] = 1;
            }
        }

        public AppDocumentHWTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferApps, TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, transferApps, TransferContentType.AppDocuments, options, completed, userState) { }
        public AppDocumentHWTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, TransferContentType.AppDocuments, options, completed, userState) { }


        protected override bool IsNeedTransferApp(IAppDocumentItem appItem)
        {
            return true;
        }

        protected override bool IsNeedTransferFile(IAppDocumentFile docfile)
        {
            // If the task was built with content types lacking AppDocuments, every file is
            // rejected.
            if ((this.ContentType & TransferContentType.AppDocuments) == TransferContentType.AppDocuments)
            {
                // For example, "DOCX" becomes "docx" and matches. A null result becomes the empty
                // string, which is not in the set, so that file is rejected.
                string lowerExtension = docfile.Extension.SafeToLower() ?? string.Empty;
                return this.includeExtensionDict.ContainsKey(lowerExtension);
            }
            else
            {
                return false;
            }
        }
    }
}
