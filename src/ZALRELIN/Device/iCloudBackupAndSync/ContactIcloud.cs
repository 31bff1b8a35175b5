#region Using Directives


#endregion

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// 連絡先クラス
    /// </summary>
    public class contactIcloud
    {
        /// <summary>
        /// id
        /// </summary>
        [System.Reflection.Obfuscation]
        public int _id{ get; set; }

        /// <summary>
        /// contactId
        /// </summary>
        [System.Reflection.Obfuscation]
        public string contactId{ get; set; }

        /// <summary>
        /// 名
        /// </summary>
        [System.Reflection.Obfuscation]
        public string firstName{ get; set; }

        /// <summary>
        /// ミドルネーム
        /// </summary>
        [System.Reflection.Obfuscation]
        public string middleName{ get; set; }

        /// <summary>
        /// 姓
        /// </summary>
        [System.Reflection.Obfuscation]
        public string lastName{ get; set; }

        /// <summary>
        /// メールアドレス
        /// </summary>
        [System.Reflection.Obfuscation]
        public string emailAddresses{ get; set; }

        /// <summary>
        /// メモ
        /// </summary>
        [System.Reflection.Obfuscation]
        public string notes{ get; set; }

        /// <summary>
        /// 電話番号
        /// </summary>
        [System.Reflection.Obfuscation]
        public string phones{ get; set; }

        /// <summary>
        /// 住所
        /// </summary>
        [System.Reflection.Obfuscation]
        public string streetAddresses{ get; set; }

        /// <summary>
        /// iscompany
        /// </summary>
        [System.Reflection.Obfuscation]
        public int isCompany{ get; set; }

        /// <summary>
        /// whitelisted
        /// </summary>
        [System.Reflection.Obfuscation]
        public int whitelisted{ get; set; }

        /// <summary>
        /// etag
        /// </summary>
        [System.Reflection.Obfuscation]
        public string etag{ get; set; }

        /// <summary>
        /// 写真
        /// </summary>
        [System.Reflection.Obfuscation]
        public string photo{ get; set; }

        /// <summary>
        /// 接頭辞
        /// </summary>
        [System.Reflection.Obfuscation]
        public string prefix{ get; set; }

        /// <summary>
        /// 接尾辞
        /// </summary>
        [System.Reflection.Obfuscation]
        public string suffix{ get; set; }

        /// <summary>
        /// IM情報クラス
        /// </summary>
        [System.Reflection.Obfuscation]
        public string ims{ get; set; }

        /// <summary>
        /// 日付情報クラス
        /// </summary>
        [System.Reflection.Obfuscation]
        public string dates{ get; set; }

        /// <summary>
        /// URL情報クラス
        /// </summary>
        [System.Reflection.Obfuscation]
        public string url{ get; set; }

        /// <summary>
        /// 誕生日
        /// </summary>
        [System.Reflection.Obfuscation]
        public string birthday{ get; set; }

        /// <summary>
        /// 会社名
        /// </summary>
        [System.Reflection.Obfuscation]
        public string companyName{ get; set; }

        /// <summary>
        /// 役職
        /// </summary>
        [System.Reflection.Obfuscation]
        public string jobTitle{ get; set; }

        /// <summary>
        /// ニックネーム
        /// </summary>
        [System.Reflection.Obfuscation]
        public string nickName{ get; set; }

        /// <summary>
        /// phoneticCompanyName
        /// </summary>
        [System.Reflection.Obfuscation]
        public string phoneticCompanyName{ get; set; }

        /// <summary>
        /// 部署
        /// </summary>
        [System.Reflection.Obfuscation]
        public string department{ get; set; }

        /// <summary>
        /// phoneticFirstName
        /// </summary>
        [System.Reflection.Obfuscation]
        public string phoneticFirstName{ get; set; }

        /// <summary>
        /// normalized
        /// </summary>
        [System.Reflection.Obfuscation]
        public string normalized{ get; set; }

        /// <summary>
        /// 関連人物
        /// </summary>
        [System.Reflection.Obfuscation]
        public string relatedNames{ get; set; }
    }

    /// <summary>
    /// ProductClass
    /// </summary>
    [System.Reflection.Obfuscation]
    public class ProductData
    {
        /// <summary>
        /// メール
        /// </summary>
        public string field{ get; set; }

        /// <summary>
        /// ラベル
        /// </summary>
        public string label{ get; set; }
    }
    /// <summary>
    /// IMFieldValueClass
    /// </summary>
    [System.Reflection.Obfuscation]
    public class IMFieldValue
    {
        /// <summary>
        /// IMService
        /// </summary>
        public string IMService{ get; set; }

        /// <summary>
        /// ユーザ名
        /// </summary>
        public string userName{ get; set; }
    }
    /// <summary>
    /// IMValueDBClass
    /// </summary>
    [System.Reflection.Obfuscation]
    public class IMValueDB
    {
        /// <summary>
        /// パラメータ
        /// </summary>
        public IMFieldValue field{ get; set; }

        /// <summary>
        /// ラベル
        /// </summary>
        public string label{ get; set; }
    }
    /// <summary>
    /// streetAddressesValueClass
    /// </summary>
    [System.Reflection.Obfuscation]
    public class streetAddressesValue
    {
        /// <summary>
        /// 国
        /// </summary>
        public string country{ get; set; }

        /// <summary>
        /// 市
        /// </summary>
        public string city{ get; set; }

        /// <summary>
        /// 国コード
        /// </summary>
        public string countryCode{ get; set; }

        /// <summary>
        /// 番地
        /// </summary>
        public string street{ get; set; }

        /// <summary>
        /// 郵便番号
        /// </summary>
        public string postalCode{ get; set; }

        /// <summary>
        /// 都道府県
        /// </summary>
        public string state{ get; set; }

        /// <summary>
        /// 都道府県
        /// </summary>
        public string province{ get; set; }

        /// <summary>
        /// 市町村
        /// </summary>
        public string subLocality{ get; set; }

        /// <summary>
        /// 住所
        /// </summary>
        public string address{ get; set; }

        /// <summary>
        /// POボックス
        /// </summary>
        public string pOBox{ get; set; }

        /// <summary>
        /// extendedData
        /// </summary>
        public string extendedData{ get; set; }
    }

    /// <summary>
    /// streetAddressesValueDBClass
    /// </summary>
    [System.Reflection.Obfuscation]
    public class streetAddressesValueDB
    {
        /// <summary>
        /// パラメータ
        /// </summary>
        public streetAddressesValue field{ get; set; }

        /// <summary>
        /// ラベル
        /// </summary>
        public string label{ get; set; }
    }
}
