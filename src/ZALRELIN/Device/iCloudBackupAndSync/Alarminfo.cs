#region Using Directives


#endregion

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// Alarminfoクラス
    /// </summary>
    public class Alarminfo
    {
        /// <summary>
        /// id
        /// </summary>
        [System.Reflection.Obfuscation]
        public int _id{ get; set; }

        /// <summary>
        /// messageType
        /// </summary>
        [System.Reflection.Obfuscation]
        public string messageType{ get; set; }

        /// <summary>
        /// pGuid
        /// </summary>
        [System.Reflection.Obfuscation]
        public string pGuid{ get; set; }

        /// <summary>
        /// guid
        /// </summary>
        [System.Reflection.Obfuscation]
        public string guid{ get; set; }

        /// <summary>
        /// isLocationBased
        /// </summary>
        [System.Reflection.Obfuscation]
        public int isLocationBased{ get; set; }

        /// <summary>
        /// hours
        /// </summary>
        [System.Reflection.Obfuscation]
        public int hours{ get; set; }

        /// <summary>
        /// 秒
        /// </summary>
        [System.Reflection.Obfuscation]
        public int seconds{ get; set; }

        /// <summary>
        /// 週
        /// </summary>
        [System.Reflection.Obfuscation]
        public int weeks{ get; set; }

        /// <summary>
        /// 日
        /// </summary>
        [System.Reflection.Obfuscation]
        public int days{ get; set; }

        /// <summary>
        /// Alabefore
        /// </summary>
        [System.Reflection.Obfuscation]
        public int Alabefore{ get; set; }

        /// <summary>
        /// 分
        /// </summary>
        [System.Reflection.Obfuscation]
        public int minutes{ get; set; }
    }
}
