#region Using Directives


#endregion

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// 予定クラス
    /// </summary>
    public class CalendariCloud
    {
        /// <summary>
        /// id
        /// </summary>
        [System.Reflection.Obfuscation]
        public int _id{ get; set; }

        /// <summary>
        /// guid
        /// </summary>
        [System.Reflection.Obfuscation]
        public string guid{ get; set; }

        /// <summary>
        /// pguid
        /// </summary>
        [System.Reflection.Obfuscation]
        public string pguid{ get; set; }

        /// <summary>
        /// createddate
        /// </summary>
        [System.Reflection.Obfuscation]
        public string createddate{ get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        [System.Reflection.Obfuscation]
        public string title{ get; set; }

        /// <summary>
        /// タイムゾーン名
        /// </summary>
        [System.Reflection.Obfuscation]
        public string tzname{ get; set; }

        /// <summary>
        /// 終日
        /// </summary>
        [System.Reflection.Obfuscation]
        public int allday{ get; set; }

        /// <summary>
        /// startdatetzOffset
        /// </summary>
        [System.Reflection.Obfuscation]
        public string startdatetzOffset{ get; set; }

        /// <summary>
        /// hasattachments
        /// </summary>
        [System.Reflection.Obfuscation]
        public int hasattachments{ get; set; }

        /// <summary>
        /// birthdayIsYearlessBday
        /// </summary>
        [System.Reflection.Obfuscation]
        public int birthdayIsYearlessBday{ get; set; }

        /// <summary>
        /// アラームリスト
        /// </summary>
        [System.Reflection.Obfuscation]
        public string alarms{ get; set; }

        /// <summary>
        /// 更新日時
        /// </summary>
        [System.Reflection.Obfuscation]
        public string lastmodifieddate{ get; set; }

        /// <summary>
        /// localenddate
        /// </summary>
        [System.Reflection.Obfuscation]
        public string localenddate{ get; set; }

        /// <summary>
        /// 繰り返し
        /// </summary>
        [System.Reflection.Obfuscation]
        public string recurrence{ get; set; }

        /// <summary>
        /// localstartdate
        /// </summary>
        [System.Reflection.Obfuscation]
        public string localstartdate{ get; set; }

        /// <summary>
        /// startdate
        /// </summary>
        [System.Reflection.Obfuscation]
        public string startdate{ get; set; }

        /// <summary>
        /// enddate
        /// </summary>
        [System.Reflection.Obfuscation]
        public string enddate{ get; set; }

        /// <summary>
        /// 説明
        /// </summary>
        [System.Reflection.Obfuscation]
        public string description{ get; set; }

        /// <summary>
        /// 場所
        /// </summary>
        [System.Reflection.Obfuscation]
        public string location{ get; set; }

        /// <summary>
        /// icon
        /// </summary>
        [System.Reflection.Obfuscation]
        public int icon{ get; set; }

        /// <summary>
        /// duration
        /// </summary>
        [System.Reflection.Obfuscation]
        public int duration{ get; set; }

        /// <summary>
        /// readOnly
        /// </summary>
        [System.Reflection.Obfuscation]
        public int readOnly{ get; set; }

        /// <summary>
        /// attachments
        /// </summary>
        [System.Reflection.Obfuscation]
        public string attachments{ get; set; }

        /// <summary>
        /// 繰り返し
        /// </summary>
        [System.Reflection.Obfuscation]
        public string freq{ get; set; }

        /// <summary>
        /// 繰り返し
        /// </summary>
        [System.Reflection.Obfuscation]
        public string recurrenceMasterStartDate{ get; set; }

        /// <summary>
        /// 繰り返し
        /// </summary>
        [System.Reflection.Obfuscation]
        public string until{ get; set; }

        /// <summary>
        /// interval
        /// </summary>
        [System.Reflection.Obfuscation]
        public string interval{ get; set; }
    }
}
