#region Using Directives


#endregion

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// ダウンロードプロセス
    /// </summary>
    [System.Reflection.Obfuscation]
    public class DownloadProcessInfo
    {
        /// <summary>
        /// DateのContentType
        /// </summary>
        public iCloudBackupContentTypes DownloadDateType { get; set; }
        /// <summary>
        /// 画像ファイル数
        /// </summary>
        public int PhotosCount { get; set; }
        /// <summary>
        /// 備忘録ファイル数
        /// </summary>
        public int NotesCount { get; set; }
        /// <summary>
        /// 電話番号帳ファイル数
        /// </summary>
        public int ContactsCount { get; set; }
        /// <summary>
        /// カレンダーファイル数
        /// </summary>
        public int CalendarCount { get; set; }
        /// <summary>
        /// リマインダーファイル数
        /// </summary>
        public int RemindersCount { get; set; }
        /// <summary>
        /// ドキュメントファイル数
        /// </summary>
        public int DocumentsCount { get; set; }
        /// <summary>
        /// ファイル数
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 合計サイズ
        /// </summary>
        public double TotalSize { get; set; }
        /// <summary>
        /// ダウンロードサイズ
        /// </summary>
        public double DownloadSize { get; set; }
        /// <summary>
        /// ダウンロード済みファイル数
        /// </summary>
        public int DataCount { get; set; }
        /// <summary>
        /// フラグ
        /// </summary>
        public bool CompleteFlg { get; set; }
        /// <summary>
        /// エラー種別
        /// </summary>
        public int ErrorType { get; set; }
        /// <summary>
        /// ファイルダウンロード前のサイズ
        /// </summary>
        public double CurrentOneFileSize { get; set; }
        /// <summary>
        /// ファイルダウンロードしていないサイズ
        /// </summary>
        public double TotalOneFileSize { get; set; }
        /// <summary>
        /// ダウンロードファイルの名称
        /// </summary>
        public string FileName { get; set; }

    }
}
