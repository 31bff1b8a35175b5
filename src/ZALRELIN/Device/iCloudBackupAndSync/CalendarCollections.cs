#region Using Directives


#endregion

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// CalendarCollectionクラス
    /// </summary>
    public class calendarcollections
    {
        /// <summary>
        /// id
        /// </summary>
        [System.Reflection.Obfuscation]
        public int _id{ get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        [System.Reflection.Obfuscation]
        public string title{ get; set; }

        /// <summary>
        /// guid
        /// </summary>
        [System.Reflection.Obfuscation]
        public string guid{ get; set; }

        /// <summary>
        /// カラー
        /// </summary>
        [System.Reflection.Obfuscation]
        public string color{ get; set; }

        /// <summary>
        /// symboliccolor
        /// </summary>
        [System.Reflection.Obfuscation]
        public string symboliccolor{ get; set; }

        /// <summary>
        /// enabled
        /// </summary>
        [System.Reflection.Obfuscation]
        public int enabled{ get; set; }

        /// <summary>
        /// 作成日時
        /// </summary>
        [System.Reflection.Obfuscation]
        public string createddate{ get; set; }

        /// <summary>
        /// 更新日時
        /// </summary>
        [System.Reflection.Obfuscation]
        public string lastmodifieddate{ get; set; }

        /// <summary>
        /// isfamily
        /// </summary>
        [System.Reflection.Obfuscation]
        public int isfamily{ get; set; }
    }
}
