/*
 * Reads contacts, groups and accounts out of the SQLite contact databases in a device backup
 * directory and loads them into a ContactManager. OnWork opens a ContactOperation over the
 * address, image and account databases. It asks that operation for accounts, then groups, then
 * contacts, each filtered by a SelectDataKind, and merges each result into the owner's
 * collections. ContactOperation fills an account cache on first need, so that groups and contacts
 * can copy the name and type of their store. It turns each ABPerson row into a Contact by running
 * further queries for dates, phones, emails, addresses, groups and pictures. The nested ContactSql
 * strings and SqliteMethods helpers supply the queries and row access used throughout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS.Contacts;
using WUL.Localization;
namespace ZALRELIN.Device.iCloudBackupAndSync.Contacts
{
    /// <summary>
    /// Background task whose OnWork fills owner's Accounts, Groups and Contacts from the backup
    /// databases. It calls IncStep between stages and FireCompleted at the end.
    /// </summary>
    class LoadContactDBTask : AsyncTask
    {
        #region SQL
        private static class ContactSql
        {
            #region ABPerson
            /// <summary>
            /// The LEFT JOIN keeps persons whose StoreID has no ABStore row, but their storeType is
            /// then NULL. Both b.Type comparisons in the suffixes are false for NULL, so such
            /// persons appear only in the unfiltered All selection.
            /// </summary>
            public static String GetBaseInfo_ABPerson =
            "SELECT a.ROWID as id, First, Last, Middle, FirstPhonetic as FirstPro, MiddlePhonetic as MiddlePro, " +
                   "LastPhonetic as LastPro, Organization as org, Department as depart, Note as note, Kind, Birthday, " +
                   "JobTitle, Nickname, Prefix, Suffix, FirstSort, LastSort, CreationDate as createTime, " +
                   "ModificationDate as modifyTime, a.ExternalIdentifier as exIdentify, StoreID as accountId, DisplayName as displayName, " +
                   "a.ExternalModificationTag as exModifyTag, a.ExternalUUID as uuid, " +
                   "FirstSortSection as firstSec, LastSortSection as lastSec, FirstSortLanguageIndex as firstIndex, LastSortLanguageIndex as lastIndex, " +
                   "PersonLink, ImageURI as uri, IsPreferredName, b.Name as storeName, b.Type as storeType " +
            "FROM ABPerson a LEFT JOIN ABStore b ON a.StoreID = b.ROWID " ;

            /// <summary>
            /// Appended straight after the FROM clause, which ends with a space, so the WHERE
            /// keyword stays separated.
            /// </summary>
            public static String GetInfoExpLocal_ABPerson = GetBaseInfo_ABPerson + 
            " WHERE b.Type != 0";
            #endregion
            #region Account
            public static String GetLocalInfo_ABPerson = GetBaseInfo_ABPerson + 
            " WHERE b.Type = 0";
            #endregion
            #region Account
            /// <summary>
            /// Selects only stores that own at least one person or group. The suffixes below add an
            /// AND filter on Type, which applies to this whole parenthesized condition.
            /// </summary>
            private static String GetAccounts =
            "SELECT ABStore.ROWID as id, Name, ExternalIdentifier as exIdentify, Type, ConstraintsPath as path, ExternalModificationTag as tag, ExternalSyncTag as syncTag " +
            "FROM ABStore WHERE (ABStore.ROWID in (SELECT StoreID FROM ABPerson) OR ABStore.ROWID in (SELECT StoreID FROM ABGroup))";

            public static String SelectLocalAccount = GetAccounts +
            " AND Type = 0";

            public static String SelectOtherAccount = GetAccounts +
            " AND Type != 0";

            /// <summary>
            /// The OR Type = 0 clause widens the list, so the local store is returned even when it
            /// owns no person or group. ORDER BY Type sorts stores by ascending Type value.
            /// </summary>
            public static String SelectAllAccount = GetAccounts +
            " OR Type = 0 ORDER BY Type";

            /// <summary>
            /// Same selection as GetAccounts plus the AccountIdentifier of the linked ABAccount
            /// row. Stores with no matching AccountID get a NULL AccountIdentifier, and
            /// ConvertToAccount then leaves uuid empty.
            /// </summary>
            private static string GetAccountsEx =
            "SELECT ABStore.ROWID as id, Name, ExternalIdentifier as exIdentify, Type, ConstraintsPath as path, ExternalModificationTag as tag, ExternalSyncTag as syncTag, ABAccount.AccountIdentifier as AccountIdentifier " +
            "FROM ABStore left join ABAccount on ABStore.AccountID=ABAccount.ROWID WHERE (ABStore.ROWID in (SELECT StoreID FROM ABPerson) OR ABStore.ROWID in (SELECT StoreID FROM ABGroup))";

            public static String SelectLocalAccountEx = GetAccountsEx +
            " AND Type = 0";

            public static String SelectOtherAccountEx = GetAccountsEx +
            " AND Type != 0";

            public static String SelectAllAccountEx = GetAccountsEx +
            " OR Type = 0 ORDER BY Type";
            #endregion
            #region ABGroup
            public static String GetGroups_ABGroup =
            "SELECT a.ROWID as id, a.Name, a.ExternalIdentifier as exIdentify, StoreID, ExternalUUID as uuid, a.ExternalModificationTag as tag, b.Name as storeName, b.Type as storeType " +
            "FROM ABGroup a LEFT JOIN ABStore b ON a.StoreID = b.ROWID ";

            public static String SelectLocalGroups = GetGroups_ABGroup + 
            " WHERE b.Type = 0";

            /// <summary>
            /// This string starts with WHERE and no leading space; the base string already ends
            /// with one.
            /// </summary>
            public static String SelectExpLocGroups = GetGroups_ABGroup + 
            "WHERE b.Type != 0";
            #endregion
            #region ABGroupMembers
            /// <summary>
            /// Filled by String.Format with a group id; GetObjList then reads the id column from
            /// each row.
            /// </summary>
            public static String GetMembersByGroupId_ABGroupMembers =
            "SELECT member_id as id FROM ABGroupMembers WHERE group_id = {0}";

            /// <summary>
            /// Filled with a person id; GetGroupsBymemId reads only the id column, which is the
            /// group_id.
            /// </summary>
            public static String GetGroupsByMemberId_ABGroupMembers =
            "SELECT UID, group_id as id FROM ABGroupMembers WHERE member_id = {0}";
            #endregion
            #region ABMultiValue
            public static String GetDates_ABMultiValue =
            "SELECT UID, a.value as value, a.identifier as identifier, b.value as label FROM ABMultiValue a LEFT JOIN ABMultiValueLabel b ON a.label = b.rowid WHERE a.record_id = @recordId AND a.property = @property ";
            #endregion
            #region ABMultiValueEntry
            /// <summary>
            /// Key/value sub-entries of a multi-value row, with the key names resolved through
            /// ABMultiValueEntryKey. SetAddresses matches these key names against SubPropertyKind
            /// names.
            /// </summary>
            public static String GetALLSubProperties_ABMultiValueEntry =
            "SELECT b.value as label, a.value as value FROM ABMultiValueEntry a LEFT JOIN ABMultiValueEntryKey b ON a.key = b.rowid ";

            /// <summary>
            /// Restricts the sub-entries to those of one parent multi-value row, given by its UID.
            /// </summary>
            public static String GetSubPropertiesByUID_ABMultiValueEntry =
            GetALLSubProperties_ABMultiValueEntry + " WHERE a.parent_id = {0}";
            #endregion
            #region Image
            /// <summary>
            /// Picture blobs live in the separate image database, so GetImageData runs these
            /// queries on imageHelper and not on addressHelper.
            /// </summary>
            public static String GetThumbImg =
            "SELECT data FROM ABThumbnailImage WHERE record_id = {0}";

            public static String GetSrcImg =
            "SELECT data FROM ABFullSizeImage WHERE record_id = {0}";
            #endregion
        }

        private class SqliteMethods
        {
            /// <summary>
            /// Overload without query parameters; it forwards null so the plain ExecuteDataTable
            /// call is used.
            /// </summary>
            public static List<Object> GetObjList(SqliteHelper sqlHelper, String sql, String param)
            {
                return GetObjList(sqlHelper, sql, null, param);
            }

            /// <summary>
            /// Runs the query and returns the value of column param from every row, in table order.
            /// An empty result gives an empty list. When ExecuteDataTable returns no table, it
            /// throws ArgumentException carrying the query text, so callers such as ConvertToGroup
            /// and GetImageData rely on an enclosing catch.
            /// </summary>
            public static List<Object> GetObjList(SqliteHelper sqlHelper, String sql,
            SQLiteParameter[] sqlParams, String param)
            {
                List<Object> list = new List<Object>();
                DataTable dt;

                if (sqlParams != null)
                {
                    dt = sqlHelper.ExecuteDataTable(sql, sqlParams);
                }
                else
                {
                    dt = sqlHelper.ExecuteDataTable(sql);
                }

                if (dt != null)
                {
                    //不为空
                    if (dt.Rows != null
                    && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // A column name missing from the result throws from the DataRow
                            // indexer. DBNull values are added unchanged, and GetImageData skips
                            // them.
                            list.Add(row[param]);
                        }
                    }
                    return list;
                }

                throw new ArgumentException("获取列表失败！: " + sql);
            }

            /// <summary>
            /// Overload without query parameters, used for the String.Format-built queries.
            /// </summary>
            public static DataRowCollection GetDatarows(SqliteHelper sqlHelper, String sql)
            {
                return GetDatarows(sqlHelper, sql, null);
            }

            /// <summary>
            /// Returns the rows of the result table, or null when ExecuteDataTable gave no table.
            /// Every caller checks for null before iterating, and an empty result yields an empty
            /// collection.
            /// </summary>
            public static DataRowCollection GetDatarows(SqliteHelper sqlHelper, String sql,
            SQLiteParameter[] sqlParams)
            {
                DataTable dt;

                if (sqlParams != null)
                {
                    dt = sqlHelper.ExecuteDataTable(sql, sqlParams);
                }
                else
                {
                    dt = sqlHelper.ExecuteDataTable(sql);
                }

                if (dt != null
                && dt.Rows != null)
                {
                    return dt.Rows;
                }

                return null;
            }
        }
        #endregion

        #region 枚举
        //属性项的类型
        private enum PropertyKind
        {
            PhoneNumber = 3,
            EmailAddress = 4,
            StreetAddress = 5,
            Date = 12,
            IM = 13,
            RingTone = 16,//联系人铃声
            Url = 22,
            RelatedName = 23,
            Social = 46,
            Unknown = -1,
        }

        //地址项的子项
        public enum SubPropertyKind
        { 
            /// <summary>
            /// Member names are compared case-sensitively, through ToString, with
            /// ABMultiValueEntryKey labels. Their exact spelling therefore matters: username,
            /// service and url are lowercase, while the address parts are capitalized.
            /// </summary>
            username,
            service,
            url,
            //地址项
            Country,
            Street,
            ZIP,
            State,
            City,
            CountryCode
        }

        /// <summary>
        /// Internal classification of a store. GetAccountType turns each member into the string
        /// stored in ContactAccount.Type.
        /// </summary>
        private enum AccountType
        {
            Phone,
            iCloud,
            Facebook,
            Exchange,
            Google,
            Yahoo,
            Aol,
            Other,
        }
        #endregion

        #region 字段
        //服务时传过来的参数
        private ContactManager owner;
        /// <summary>
        /// Chooses which stores OnWork loads accounts, groups and contacts for. The All value also
        /// makes OnWork clear owner.Accounts first.
        /// </summary>
        private SelectDataKind dataKind;
        #endregion
        #region 构造和属性
        /// <summary>
        /// Filter shared by every select. All takes every store, ExcludeLocal takes stores whose
        /// Type is not 0, and OnlyLocal takes Type 0 stores.
        /// </summary>
        public enum SelectDataKind
        {
            All,
            ExcludeLocal,
            OnlyLocal
        }
        /// <summary>
        /// Only keeps the manager. The database paths are read through it by the properties below
        /// each time they are accessed.
        /// </summary>
        public LoadContactDBTask(ContactManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Path of the address database. ContactOperation requires this file, and the image
        /// database file, to exist.
        /// </summary>
        internal string AddressDBPath
        {
            get { return owner.Device.BackupDirectoryInfo.ContactDBFullPath; }
        }

        private string AddressImageDBPath
        {
            get { return owner.Device.BackupDirectoryInfo.ContactImageDBFullPath; }
        }

        /// <summary>
        /// Account database path. Its file is not checked by the ContactOperation constructor. When
        /// accountHelper reports the database as missing, SelectAccounts falls back to the plain
        /// account queries.
        /// </summary>
        private string AccountDBPath 
        {
            get { return owner.Device.BackupDirectoryInfo.ContactAccountDBFullPath; }
        }
        #endregion

        #region 主操作
        /// <summary>
        /// 开始获取
        /// </summary>
        class ContactOperation : IDisposable
        {
            #region 字段
            /// <summary>
            /// Helpers opened on the three backup databases in the constructor; Dispose closes
            /// addressHelper and imageHelper.
            /// </summary>
            private SqliteHelper addressHelper;
            private SqliteHelper imageHelper;
            private SqliteHelper accountHelper;
            private ContactManager manager;
            /// <summary>
            /// Every store, loaded once with SelectDataKind.All by the first GetContacts or
            /// SelectGroups call. It is searched by ID to give groups and contacts their
            /// AccountName and AccountType.
            /// </summary>
            private List<ContactAccount> allAccounts;
            private LoadContactDBTask task;
            /// <summary>
            /// Names handed out during one SelectAccounts run. GetAccountName uses it to keep names
            /// unique, and it is cleared at the start of each run.
            /// </summary>
            private List<string> accountNameList;
            /// <summary>
            /// Device OS version; its Major value picks the identifier parser in CutIdentifierStr.
            /// </summary>
            private System.Version version;
            /// <summary>
            /// Number of accounts typed Other Account at the tail of the list being built in
            /// SelectAccounts. The insert position for every other account is computed from it.
            /// </summary>
            private int otherAccountCount = 0;
            #endregion

            #region 构造和析构
            /// <summary>
            /// Throws ArgumentException before opening anything if the address or image database
            /// file is missing.
            /// </summary>
            public ContactOperation(LoadContactDBTask task, ContactManager manager)
            {
                if (!File.Exists(task.AddressDBPath)
                || !File.Exists(task.AddressImageDBPath))
                {
                    throw new ArgumentException("The path of ContactDB does't exit!");
                }

                addressHelper = new SqliteHelper(task.AddressDBPath);
                accountHelper = new SqliteHelper(task.AccountDBPath);
                imageHelper = new SqliteHelper(task.AddressImageDBPath);
                this.manager = manager;
                this.task = task;
                this.accountNameList = new List<string>();
                this.version = manager.Device.Version;
            }

            /// <summary>
            /// Runs only if Dispose was never called, since Dispose suppresses finalization. It
            /// closes the same helpers.
            /// </summary>
            ~ContactOperation()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The disposing flag does not change what is released. Both paths close addressHelper
            /// and imageHelper and then null them, so a repeated call finds null fields and does
            /// nothing.
            /// </summary>
            public void Dispose(bool disposing)
            {
                if (addressHelper != null)
                {
                    addressHelper.Close();
                    addressHelper = null;
                }
                if (imageHelper != null)
                {
                    imageHelper.Close();
                    imageHelper = null;
                }
            }
            #endregion

            #region 方法
            /// <summary>
            /// Builds one Contact per ABPerson row that matches kind. The account cache is filled
            /// first, because ConvertToContact looks up each contact's store in allAccounts. An
            /// exception that reaches this level ends the loop without logging and returns the
            /// contacts converted so far. That includes one from GetGroupsBymemId or GetImageData's
            /// GetObjList when it is not caught lower down.
            /// </summary>
            public List<Contact> GetContacts(SelectDataKind kind)
            {
                String sqlGetContacts = ContactSql.GetBaseInfo_ABPerson;
                switch (kind)
                {
                    case SelectDataKind.All:
                        sqlGetContacts = ContactSql.GetBaseInfo_ABPerson;
                        break;
                    case SelectDataKind.ExcludeLocal:
                        sqlGetContacts = ContactSql.GetInfoExpLocal_ABPerson;
                        break;
                    case SelectDataKind.OnlyLocal:
                        sqlGetContacts = ContactSql.GetLocalInfo_ABPerson;
                        break;
                }
                List<Contact> list = new List<Contact>();
                try
                {
                    if (this.allAccounts == null)
                    {
                        // Uses the private overload, which also clears accountNameList and hands
                        // out names again from the start of the list.
                        allAccounts = SelectAccounts(SelectDataKind.All, false);
                    }
                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, sqlGetContacts);
                    int rowCount = 0;
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            rowCount++;
                            Contact contact = this.ConvertToContact(row);
                            list.Add(contact);
                        }
                    }
                }
                catch (Exception)
                {
                }
                return list;
            }

            /// <summary>
            /// Public entry used by OnWork. It resets name tracking and returns the stores for
            /// kind, with every account not typed Other Account placed before those that are.
            /// </summary>
            public List<ContactAccount> SelectAccounts(SelectDataKind kind)
            {
                return this.SelectAccounts(kind, true);
            }
            
            private List<ContactAccount> SelectAccounts(SelectDataKind kind, bool showProgress)
            {
                // Both counters must restart, because each row's insert position and name
                // uniqueness are computed within this run only.
                this.accountNameList.Clear();
                this.otherAccountCount = 0;

                String sqlGetAccounts = String.Empty;
                // The extended queries need two things: the account database, for the description
                // lookup, and an ABAccount table in the address database, because they join it.
                bool accountExists = accountHelper.DataBaseExists && addressHelper.TableExists("ABAccount");
                if (accountExists)
                {
                    switch (kind)
                    {
                        case SelectDataKind.All:
                            sqlGetAccounts = ContactSql.SelectAllAccountEx;
                            break;
                        case SelectDataKind.ExcludeLocal:
                            sqlGetAccounts = ContactSql.SelectOtherAccountEx;
                            break;
                        case SelectDataKind.OnlyLocal:
                            sqlGetAccounts = ContactSql.SelectLocalAccountEx;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (kind)
                    {
                        case SelectDataKind.All:
                            sqlGetAccounts = ContactSql.SelectAllAccount;
                            break;
                        case SelectDataKind.ExcludeLocal:
                            sqlGetAccounts = ContactSql.SelectOtherAccount;
                            break;
                        case SelectDataKind.OnlyLocal:
                            sqlGetAccounts = ContactSql.SelectLocalAccount;
                            break;
                    }
                }
                List<ContactAccount> list = new List<ContactAccount>();
                try
                {
                    // A kind outside the switch would leave the query empty. In every case, a
                    // failing query is caught below.
                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, sqlGetAccounts);
                    int rowCount = 0;
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            ++rowCount;
                            ContactAccount account = this.ConvertToAccount(row, accountExists);
                            // Accounts typed Other Account are appended to the end of the list.
                            // Any other account is inserted just before the block of Other
                            // accounts already collected. Example: rows Phone, Other, iCloud give
                            // [Phone], then [Phone, Other] with otherAccountCount 1. iCloud is
                            // then inserted at 2 - 1 = 1, giving [Phone, iCloud, Other].
                            if (account.Type == ML.GetText("INF_OtherAccount","Other Account"))
                            {
                                list.Add(account);
                                otherAccountCount++;
                            }
                            else
                            {
                                list.Insert(list.Count - otherAccountCount, account);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged, and the accounts converted up to that point are still
                    // returned.
                    Loger.WriteLine(ex.Message, LogLevel.Error);
                }
                return list;
            }

            /// <summary>
            /// Same shape as GetContacts, but errors are logged. The store name and type of each
            /// group also come from allAccounts.
            /// </summary>
            public List<ContactGroup> SelectGroups(SelectDataKind  kind)
            {
                String sqlGetGroups = String.Empty;
                switch (kind)
                {
                    case SelectDataKind.All:
                        sqlGetGroups = ContactSql.GetGroups_ABGroup;
                        break;
                    case SelectDataKind.ExcludeLocal:
                        sqlGetGroups = ContactSql.SelectExpLocGroups;
                        break;
                    case SelectDataKind.OnlyLocal:
                        sqlGetGroups = ContactSql.SelectLocalGroups;
                        break;
                }
                List<ContactGroup> list = new List<ContactGroup>();
                try
                {
                    if (this.allAccounts == null)
                    {
                        allAccounts = SelectAccounts(SelectDataKind.All, false);
                    }
                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, sqlGetGroups);
                    int rowCount = 0;
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            rowCount++;
                            ContactGroup group = this.ConvertToGroup(row);
                            list.Add(group);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(ex.Message, LogLevel.Error);
                }
                return list;
            }
            
            #region 初始化各个对象
            /// <summary>
            /// 组信息
            /// </summary>
            /// <param name="row"></param>
            /// <returns></returns>
            private ContactGroup ConvertToGroup(DataRow row)
            {
                // The Name column is passed straight to the ContactGroup constructor; the
                // remaining fields are then set from the row.
                String name = DataRowHelper.SafeGetStr(row, "Name");
                ContactGroup group = new ContactGroup(this.manager, name);
                group.Id = DataRowHelper.SafeGetInt(row, "id");
                // Group keys carry a Group/ prefix, e.g. id 7 gives Group/7. This keeps them apart
                // from contact keys, which are the bare id.
                group.Record.Key = "Group/" + group.Id;
                group.AccountId = DataRowHelper.SafeGetInt(row, "StoreID");
                group.ExternalUUID = DataRowHelper.SafeGetStr(row, "uuid");

                // A group whose store is not in allAccounts leaves AccountName and AccountType
                // unset.
                ContactAccount account = this.allAccounts.Find(delegate(ContactAccount item)
                {
                    return item.ID == group.AccountId;
                });
                if (account != null)
                {
                    group.AccountName = account.Name;
                    group.AccountType = account.Type;
                }
                
                #region 设置成员
                String addMemberStr = String.Format(ContactSql.GetMembersByGroupId_ABGroupMembers,
                                                    group.Id);
                // Member ids come back as database integers and are stored as decimal strings, the
                // same form as the bare-id Record.Key given to contacts. If GetObjList gets no
                // result table it throws; SelectGroups catches this, which ends group loading.
                List<Object> memObjs = SqliteMethods.GetObjList(addressHelper, addMemberStr, "id");
                group.Record.members = memObjs.ConvertAll<string>(delegate(Object obj)
                {
                    return Convert.ToInt32(obj).ToString();
                });
                group.MemberCount = memObjs.Count;
                #endregion

                // Marks the freshly loaded state as the unchanged baseline.
                group.AcceptChanges();
                return group;
            }

            /// <summary>
            /// 账户信息
            /// </summary>
            /// <param name="row"></param>
            /// <returns></returns>
            private ContactAccount ConvertToAccount(DataRow row, bool accountExists)
            {
                // Kind starts as iTunes and becomes Local only for Type 0 stores.
                ContactAccount account = new ContactAccount();
                account.Kind = AccountKind.iTunes;
                account.ID = DataRowHelper.SafeGetInt(row, "id");

                String name = DataRowHelper.SafeGetStr(row, "Name");
                String exIdentify = DataRowHelper.SafeGetStr(row, "exIdentify");
                string uuid = string.Empty;
                string accountdesc = string.Empty;
                // The description lookup runs only with the extended queries and a non-empty
                // identifier. A failing lookup is swallowed and leaves accountdesc empty, so a
                // derived name is used instead.
                if (accountExists)
                {
                    uuid = DataRowHelper.SafeGetStr(row, "AccountIdentifier");
                    if (!string.IsNullOrEmpty(uuid))
                    {
                        try
                        {
                            accountdesc = Convert.ToString(this.accountHelper.ExecuteScalar("select ZACCOUNTDESCRIPTION as accountdesc from ZACCOUNT WHERE ZIDENTIFIER=@UUID",
                                                         new SQLiteParameter("@UUID", uuid)));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                int type = DataRowHelper.SafeGetInt(row, "Type");

                // A sync tag containing both http and facebook marks a Facebook store regardless
                // of Type. This early return skips the Type switch, sets CanAdd to false and
                // leaves UUID unset.
                if (!(row["syncTag"] is DBNull))
                {
                    string syncTag = row["syncTag"].ToString();
                    if ((syncTag.Contains("http"))
                        && syncTag.Contains("facebook"))
                    {
                        account.Type = GetAccountType(AccountType.Facebook);
                        account.Name = GetAccountName("Facebook");
                        account.CanAdd= false;
                        return account;
                    }
                }

                switch (type)
                {
                    // Type 0 is the local store. Its name is fixed to Local and added to
                    // accountNameList directly, not through GetAccountName.
                    case 0:
                        account.Type = GetAccountType(AccountType.Phone);
                        account.Kind= AccountKind.Local;
                        account.Name = "Local";
                        accountNameList.Add(account.Name);
                        break;
                    case 1:
                        account.Type = GetAccountType(AccountType.Exchange);
                        if (!string.IsNullOrEmpty(accountdesc))
                        {
                            account.Name = accountdesc;
                        }
                        else
                        {
                            // Without a description, the name is the store Name plus _Exchange,
                            // made unique; e.g. a second store named Work becomes Work_Exchange_1.
                            account.Name = GetAccountName(name + "_Exchange");
                        }
                        break;
                    // Other types derive both the type and a default name from the store's
                    // ExternalIdentifier. A parsed email is preferred over the type text as the
                    // name, and a stored description is preferred over both.
                    default:
                        string email = string.Empty;
                        account.Type = GetAccountType(CutIdentifierStr(exIdentify, out email));
                        if (!string.IsNullOrEmpty(accountdesc))
                        {
                            account.Name = accountdesc;
                        }
                        else
                        {
                            account.Name = string.IsNullOrEmpty(email) ? GetAccountName(account.Type) : email;
                        }
                        break;
                }
                // Only the Phone type allows adding contacts. Both sides are strings from
                // GetAccountType, so the comparison is on their text.
                account.CanAdd = account.Type == GetAccountType(AccountType.Phone);
                account.UUID= uuid ;
                return account;
            }
            /// <summary>
            /// 切分字符串：截取邮箱和账户类型
            /// </summary>
            /// <param name="iden"></param>
            /// <returns></returns>
            private AccountType CutIdentifierStr(string identifier, out string email)
            {
                // Major 5 uses the URL-with-@ parser, and majors 6 and 7 use the carddav path
                // parser. Any other major gives Other and an empty email.
                switch (this.version.Major)
                {
                    case 5:
                        return CutIdentifierStr5x(identifier, out email);
                    case 6:
                    case 7:
                        return CutIdentifierStr6x(identifier, out email);
                    default:
                        email = string.Empty;
                        return AccountType.Other;
                }
            }
            /// <summary>
            /// ios6以上版本的识别方法
            /// </summary>
            /// <param name="identifier"></param>
            /// <param name="email"></param>
            /// <returns></returns>
            private AccountType CutIdentifierStr6x(string identifier, out string email)
            {
                AccountType accountType = AccountType.Other;             
                email = string.Empty;
                // A path containing /carddavhome/ is iCloud and yields no email.
                if (identifier.Contains("/carddavhome/"))
                {                    
                    accountType = AccountType.iCloud;
                }
                else if (identifier.Contains("carddav/"))
                {
                    string temp = string.Empty;
                    string[] tempStr2 = identifier.Split(new string[] { "/" },
                        StringSplitOptions.RemoveEmptyEntries);

                    foreach (string str in tempStr2)
                    {
                        if (str.Contains("%40"))
                        {
                            int startIndex = str.IndexOf("%40");
                            int endIndex = str.LastIndexOf(".");
                            // At least one character must lie between the marker and the last dot;
                            // otherwise the segment is skipped.
                            if (startIndex + 3 < endIndex)
                            {
                                temp = str.Substring(startIndex + 3, endIndex - startIndex - 3);
                                email = str.Replace("%40", "@");
                                break;
                            }
                        }
                        if (str.Contains("%2540"))
                        {
                            int startIndex = str.IndexOf("%2540");
                            int endIndex = str.LastIndexOf(".");
                            if (startIndex + 5 < endIndex)
                            {
                                temp = str.Substring(startIndex + 5, endIndex - startIndex - 5);
                                email = str.Replace("%2540", "@");
                                break;
                            }
                        }

                    }

                    // The provider is recognized from the domain text alone, ignoring case. Any
                    // other domain stays Other, even when an email was found.
                    if (!string.IsNullOrEmpty(temp))
                    {
                        if (temp.ToLower().Contains("gmail"))
                        { accountType = AccountType.Google; }
                        else if (temp.ToLower().Contains("aol"))
                        { accountType = AccountType.Aol; }
                    }
                }
                return accountType;
            }

            private AccountType CutIdentifierStr5x(string identifier, out string email)
            {
                AccountType accountType = AccountType.Other;

                // Only http or https identifiers are parsed; anything else gives Other and no
                // email.
                if (identifier.StartsWith("http://")
                || identifier.StartsWith("https://"))
                {
                    //具备网站，但是如果字符串不符合条件，取不出用户名

                    int pos = identifier.IndexOf("@");
                    if (pos < 0)
                    {
                        email = string.Empty;
                        return AccountType.Other;
                    }
                    string tempStr = identifier.Substring(0, pos);
                    string tempStr1 = identifier.Substring(pos + 1);
                    // Cuts the host at its first slash. A host part with no slash makes Substring
                    // throw, and the exception propagates to SelectAccounts.
                    tempStr1 = tempStr1.Substring(0, tempStr1.IndexOf("/"));
                    String[] tempStr3 = tempStr1.Split(new char[] { '.' },
                        StringSplitOptions.RemoveEmptyEntries);

                    // Any dot-separated host label equal to icloud, ignoring case, marks the
                    // account as iCloud; in the example, host, icloud and com are checked.
                    foreach (string tempStr4 in tempStr3)
                    {
                        if (tempStr4.ToLower() == "icloud")
                        {
                            accountType = AccountType.iCloud;
                            break;
                        }
                    }
                    tempStr = tempStr.Replace("http://",null);
                    tempStr = tempStr.Replace("https://",null);
                    string tempStr2 = string.Empty;
                    if (tempStr.Contains("%2540"))
                    {
                        tempStr2 = tempStr.Substring(tempStr.IndexOf("%2540")).ToLower();
                        email = tempStr.Replace("%2540", "@");
                    }
                    else if (tempStr.Contains("%40"))
                    {
                        tempStr2 = tempStr.Substring(tempStr.IndexOf("%40")).ToLower();
                        email = tempStr.Replace("%40", "@");
                    }
                    else
                    {
                        email = string.Empty;
                    }

                    // The provider from the email domain applies only when the host did not
                    // already mark iCloud. So the example stays iCloud, while with host
                    // other.example.com it would become Yahoo.
                    if (!string.IsNullOrEmpty(tempStr2)
                        && accountType != AccountType.iCloud)
                    {
                        if (tempStr2.Contains("yahoo"))
                        { accountType = AccountType.Yahoo; }
                        else if (tempStr2.Contains("aol"))
                        { accountType = AccountType.Aol; }
                        else if (tempStr2.Contains("gmail"))
                        { accountType = AccountType.Google; }
                    }

                    return accountType;
                }
                else
                {
                    email = string.Empty;
                    return AccountType.Other;
                }
            }

            /// <summary>
            /// 根据Label判断是否为系统预置的属性
            /// </summary>
            /// <param name="label">原始的Label</param>
            /// <returns>如果是系统，返回PropertyLabelId的字符串；如果是普通字符串则返回原字符串</returns>
            private string SetLabel(string label)
            {
                string lbResult = string.Empty;

                // Labels wrapped in _$!< and >!$_ are built-in keys. Example: _$!<Mobile>!$_ is
                // stripped to Mobile. If DBGetLabelId maps it to an id other than Other, or the
                // key is Other itself, the result is that id's number as a string.
                if (label.StartsWith(@"_$!<")
                && label.EndsWith(@">!$_"))
                {
                    //_$!<Mobile>!$_
                    string subLabel = label.Replace(@"_$!<", null);
                    subLabel = subLabel.Replace(@">!$_", null);

                    PropertyLabelId labelId = PropertyLabelMapping.DBGetLabelId(subLabel);

                    //系统默认
                    if (PropertyLabelId.Other != labelId || subLabel == "Other")
                    {
                        lbResult = ((int)labelId).ToString();
                    }
                    else
                    //自定义
                    {
                        // An unrecognized wrapped key is kept as plain text and registered with
                        // manager.Labels.
                        lbResult = subLabel;
                        manager.Labels.CheckAdd(lbResult);
                    }
                }
                else
                {
                    // Unwrapped labels are used as given, with an empty one replaced by the
                    // INF_Other text, and are registered with manager.Labels too.
                    if (string.IsNullOrEmpty(label))
                    {
                            lbResult = ML.GetText("INF_Other", "Other");
                    }
                    else
                    {
                        lbResult = label;
                    }
                    manager.Labels.CheckAdd(lbResult);
                }

                return lbResult;
            }

            /// <summary>
            /// 设置联系人的简单属性
            /// </summary>
            /// <param name="contact"></param>
            /// <param name="kind"></param>
            private void SetNormalProperties(Contact contact, PropertyKind kind)
            {
                // Runs one query per kind per contact. Errors are logged, and the contact keeps
                // whatever items were added before the failure; this includes the
                // ArgumentException for kinds not handled below.
                try
                {
                    List<SQLiteParameter> paraList = new List<SQLiteParameter>();
                    paraList.Add(new SQLiteParameter("@recordId", contact.Id));
                    paraList.Add(new SQLiteParameter("@property", (int)kind));

                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper,
                        ContactSql.GetDates_ABMultiValue, paraList.ToArray());
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            Contact.NormalProperty item = ConvertToNormalItem(row);
                            // The identifier makes the item key unique within the contact and
                            // kind.
                            int identifier = DataRowHelper.SafeGetInt(row, "identifier");

                            switch (kind)
                            {
                                #region 公用部分
                                case PropertyKind.Url:
                                    // Keys follow kind/contactId/identifier. For example, a phone
                                    // row with identifier 2 on contact 15 gives 3/15/2.
                                    item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.Url, contact.Id, identifier);
                                    contact.Websites.Add(item);
                                    break;
                                case PropertyKind.EmailAddress:
                                    item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.EmailAddress, contact.Id, identifier);
                                    contact.Emails.Add(item);
                                    break;
                                case PropertyKind.PhoneNumber:
                                    item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.PhoneNumber, contact.Id, identifier);
                                    contact.PhoneNumbers.Add(item);
                                    break;
                                case PropertyKind.RingTone:

                                    // Ring tone rows are not kept as items. Each non-empty value
                                    // is appended to RingTone followed by a slash, so values a and
                                    // b add a/b/.
                                    if (!string.IsNullOrEmpty(item.Value))
                                    {
                                        contact.RingTone = contact.RingTone + item.Value + @"/";
                                    }
                                    break;
                                case PropertyKind.RelatedName://关联人
                                    item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.RelatedName, contact.Id, identifier);
                                    contact.RelatedContacts.Add(item);
                                    break;
                                #endregion
                                // Only the five kinds called from ConvertToContact reach this
                                // switch; any other kind throws into the catch below.
                                default:
                                    throw new ArgumentException(kind + ":SetNormalProperties");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("SetNormalProperties:" + ex.Message +
                        "--" + kind, LogLevel.Error);
                }
            }
            /// <summary>
            /// 属性的基本信息
            /// </summary>
            /// <param name="row"></param>
            /// <returns></returns>
            private Contact.NormalProperty ConvertToNormalItem(DataRow row)
            {
                // The label passes through SetLabel, so built-in labels become numeric id strings;
                // the UID becomes the item Id.
                String labelStr = DataRowHelper.SafeGetStr(row, "label");
                String valueStr = DataRowHelper.SafeGetStr(row, "value");

                Contact.NormalProperty item = new Contact.NormalProperty(SetLabel(labelStr), valueStr);
                item.Id = DataRowHelper.SafeGetInt(row, "UID");
                return item;
            }
            /// <summary>
            /// 设置时间，在ConvertToContact时调用
            /// </summary>
            /// <param name="contact"></param>
            private void SetContactDates(Contact contact)
            {
                try
                {
                    List<SQLiteParameter> paraList = new List<SQLiteParameter>();
                    paraList.Add(new SQLiteParameter("@recordId", contact.Id));
                    paraList.Add(new SQLiteParameter("@property", (int)PropertyKind.Date));

                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper,
                        ContactSql.GetDates_ABMultiValue, paraList.ToArray());
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            // Rows with a NULL value are skipped. The value is read as a double
                            // and converted by DateTimeFrom2001 as UTC.
                            if (!(row["value"] is DBNull))
                            {
                                DateTime dt = DateTimeUtils.DateTimeFrom2001(Convert.ToDouble(row["value"]), DateTimeKind.Utc);
                                string label = DataRowHelper.SafeGetStr(row, "label");
                                int identifier = DataRowHelper.SafeGetInt(row, "identifier");
                                Contact.DateProperty item = new Contact.DateProperty(SetLabel(label), dt);
                                // Date keys use the literal 12, the same number as
                                // PropertyKind.Date, followed by the contact id and the
                                // identifier.
                                item.Record.Key = string.Format("12/{0}/{1}", contact.Id, identifier);
                                contact.Dates.Add(item);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(ex.Message + "SetContactDates", LogLevel.Error);
                }
            }
            /// <summary>
            /// 通过联系人ID获取联系人的组
            /// </summary>
            /// <param name="contact"></param>
            private void GetGroupsBymemId(Contact contact)
            {
                // There is no catch here, so a failure propagates to GetContacts, which stops
                // converting contacts.
                String sqlGet = String.Format(ContactSql.GetGroupsByMemberId_ABGroupMembers, contact.Id);
                DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, sqlGet);
                if (rows != null)
                {
                    foreach (Object obj in rows)
                    {
                        // Each row adds a GroupProperty holding only the group id; no group object
                        // is looked up.
                        int id = DataRowHelper.SafeGetInt((DataRow)obj, "id");
                        Contact.GroupProperty item = new Contact.GroupProperty(contact);
                        item.GroupId = id;
                        contact.Groups.Add(item);
                    }
                }
                // Accepts the memberships as loaded state, which is why ConvertToContact does not
                // accept Groups again.
                contact.Groups.AcceptChanges();
            }
            /// <summary>
            /// 设置地址和特殊项，PropertyKind为StreetAddress, IM, Social
            /// </summary>
            /// <param name="contact"></param>
            /// <param name="kind"></param>
            private void SetAddresses(Contact contact, PropertyKind kind)
            {
                try
                {
                    List<SQLiteParameter> paraList = new List<SQLiteParameter>();
                    paraList.Add(new SQLiteParameter("@recordId", contact.Id));
                    paraList.Add(new SQLiteParameter("@property", (int)kind));

                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper,
                        ContactSql.GetDates_ABMultiValue, paraList.ToArray());
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            //主项
                            string labe = DataRowHelper.SafeGetStr(row, "label");
                            // The UID links the row to its ABMultiValueEntry sub-entries, and the
                            // identifier goes into the Record.Key.
                            int UID = DataRowHelper.SafeGetInt(row, "UID");
                            int identifier = DataRowHelper.SafeGetInt(row, "identifier");
                            switch (kind)
                            {
                                #region StreetAddress
                                case PropertyKind.StreetAddress:
                                    Contact.AddressProperty address = new Contact.AddressProperty(SetLabel(labe));
                                    address.Id = UID;
                                    address.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.StreetAddress, contact.Id, identifier);
                                    #region 获取子项
                                    // Each sub-entry label is compared with a SubPropertyKind
                                    // name; unmatched labels are ignored, and a repeated label
                                    // overwrites the earlier value. CountryCode goes to
                                    // ExtendedData, State to Province and ZIP to PostalCode.
                                    string sqlGetSub = String.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, UID);
                                    DataRowCollection subRows = SqliteMethods.GetDatarows(addressHelper, sqlGetSub);
                                    if (subRows != null)
                                    {
                                        foreach (DataRow subRow in subRows)
                                        {
                                            string subLabel = DataRowHelper.SafeGetStr(subRow, "label");
                                            string value = DataRowHelper.SafeGetStr(subRow, "value");
                                            
                                            if (subLabel == SubPropertyKind.City.ToString())
                                            {
                                                address.City = value;
                                            }
                                            else if (subLabel == SubPropertyKind.Country.ToString())
                                            {
                                                address.Country = value;
                                            }
                                            else if (subLabel == SubPropertyKind.Street.ToString())
                                            {
                                                address.Street = value;
                                            }
                                            else if (subLabel == SubPropertyKind.ZIP.ToString())
                                            {
                                                address.PostalCode = value;
                                            }
                                            else if (subLabel == SubPropertyKind.State.ToString())
                                            {
                                                address.Province = value;
                                            }
                                            else if (subLabel == SubPropertyKind.CountryCode.ToString())
                                            {
                                                address.ExtendedData = value;
                                            }
                                        }
                                    }
                                    contact.Addresses.Add(address);
                                    #endregion
                                    break;
                                #endregion

                                #region IM
                                case PropertyKind.IM:
                                    string labelIm = SetLabel(labe);
                                    // The row's own value is the starting IM value; a username
                                    // sub-entry replaces it.
                                    string value1 = DataRowHelper.SafeGetStr(row, "value");
                                    Contact.IMAddressProperty IMAddress = new Contact.IMAddressProperty(labelIm, value1);
                                    IMAddress.Id = UID;
                                    IMAddress.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.IM, contact.Id, identifier);
                                    #region 获取子项
                                    string sqlGetSubIM = String.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, UID);
                                    DataRowCollection subIMRows = SqliteMethods.GetDatarows(addressHelper, sqlGetSubIM);
                                    if (subIMRows != null)
                                    {
                                        foreach (DataRow subIMRow in subIMRows)
                                        {
                                            string subLabel = DataRowHelper.SafeGetStr(subIMRow, "label");
                                            string value = DataRowHelper.SafeGetStr(subIMRow, "value");

                                            if (subLabel == SubPropertyKind.service.ToString())
                                            {
                                                IMAddress.ServiceProvider = value;
                                            }
                                            else if (subLabel == SubPropertyKind.username.ToString())
                                            {
                                                IMAddress.Value = value;
                                            }
                                        }
                                    }
                                    #endregion
                                    contact.IMAddresses.Add(IMAddress);
                                    break;
                                #endregion

                                #region Social
                                case PropertyKind.Social:
                                    string labelSocial = SetLabel(labe);
                                    // Social entries start with an empty value: url fills Value,
                                    // username fills Name and service fills ServiceProvider. No
                                    // Record.Key is assigned for this kind.
                                    Contact.IMAddressProperty socialAddress = new Contact.IMAddressProperty(labelSocial,String.Empty);
                                    socialAddress.Id = UID;

                                    #region 获取子项
                                    string sqlGetSubSocial = String.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, UID);
                                    DataRowCollection subSocialRows = SqliteMethods.GetDatarows(addressHelper, sqlGetSubSocial);
                                    if (subSocialRows != null)
                                    {
                                        foreach (DataRow subSocialRow in subSocialRows)
                                        {
                                            string subLabel = DataRowHelper.SafeGetStr(subSocialRow, "label");
                                            string value = DataRowHelper.SafeGetStr(subSocialRow, "value");

                                            if (subLabel == SubPropertyKind.service.ToString())
                                            {
                                                socialAddress.ServiceProvider = value;
                                            }
                                            else if (subLabel == SubPropertyKind.url.ToString())
                                            {
                                                socialAddress.Value = value;
                                            }
                                            else if (subLabel == SubPropertyKind.username.ToString())
                                            {
                                                socialAddress.Name = value;
                                            }
                                        }
                                    }
                                    #endregion
                                    contact.SocialMedias.Add(socialAddress);
                                    break;
                                #endregion
                                // Any other kind throws; the catch below logs it, so nothing more
                                // is added for that call.
                                default:
                                    throw new ArgumentException("Who can tell me what the hell is this kind of "
                                    + kind);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("SelectAddresses:" + ex.Message, LogLevel.Error);
                }
            }

            private void GetImageData(Contact contact)
            {
                try
                {
                    //首先获取缩略图，如果数据为空，则获取Full size 图像
                    string thumbStr = String.Format(ContactSql.GetThumbImg, contact.Id);
                    // Thumbnail rows are checked first, and the first non-NULL blob is used. Only
                    // when none exists is the full-size table read, again taking the first
                    // non-NULL blob. A contact with neither keeps its PictureData unchanged.
                    List<Object> thumbImg = SqliteMethods.GetObjList(imageHelper, thumbStr, "data");
                    bool thumbHasImg = false;
                    if (thumbImg.Count > 0)
                    {
                        for (int i = 0; i < thumbImg.Count; i++)
                        {
                            if (!(thumbImg[i] is DBNull))
                            {
                                thumbHasImg = true;
                                // The cast expects a blob; any other stored type throws and is
                                // logged below.
                                contact.PictureData = (byte[])thumbImg[i];
                                break;
                            }
                        }
                    }

                    if (!thumbHasImg)
                    {
                        string srcStr = String.Format(ContactSql.GetSrcImg, contact.Id);
                        List<Object> srcImg = SqliteMethods.GetObjList(imageHelper, srcStr, "data");
                        if (srcImg.Count > 0)
                        {
                            for (int i = 0; i < srcImg.Count; i++)
                            {
                                if (!(srcImg[i] is DBNull))
                                {
                                    contact.PictureData = (byte[])srcImg[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("获取联系人头像：" + ex.Message, LogLevel.Error);
                }
            }


            private Contact ConvertToContact(DataRow row)
            {
                // Fields are filled from the person row, then each property group is loaded by its
                // own queries, and finally every collection is marked unchanged.
                Contact contact = new Contact(manager);
                contact.AccountId = DataRowHelper.SafeGetInt(row, "accountId");
                // allAccounts must already be loaded; GetContacts ensures that before converting
                // any row.
                ContactAccount account = this.allAccounts.Find((ContactAccount item) =>
                {
                    return item.ID == contact.AccountId;
                });
                if (account != null)
                {
                    contact.AccountName = account.Name;
                    contact.AccountType = account.Type;
                }

                // A NULL time becomes DateTime.MinValue. Otherwise the stored number is read as an
                // integer and converted by DateTimeFrom2001 in UTC; the Birthday column is read as
                // a double instead.
                contact.CreateTime = row["createTime"] is DBNull ? DateTime.MinValue :
                DateTimeUtils.DateTimeFrom2001(Convert.ToInt64(row["createTime"]), DateTimeKind.Utc);
                contact.FamilyName = DataRowHelper.SafeGetStr(row, "Last");
                contact.FamilyPronunciation = DataRowHelper.SafeGetStr(row, "LastPro");
                contact.GivenName = DataRowHelper.SafeGetStr(row, "First");
                contact.GivenPronunciation = DataRowHelper.SafeGetStr(row, "FirstPro");
                contact.Id = DataRowHelper.SafeGetInt(row, "id");
                contact.ExternalUUID = DataRowHelper.SafeGetStr(row, "uuid");
                contact.MiddleName = DataRowHelper.SafeGetStr(row, "Middle");
                contact.MiddlePronunciation = DataRowHelper.SafeGetStr(row, "MiddlePro");
                contact.ModifiedTime = row["modifyTime"] is DBNull ? DateTime.MinValue :
                DateTimeUtils.DateTimeFrom2001(Convert.ToInt64(row["modifyTime"]), DateTimeKind.Utc);
                contact.Prefix = DataRowHelper.SafeGetStr(row, "Prefix");
                contact.Suffix = DataRowHelper.SafeGetStr(row, "Suffix");
                String nickname = DataRowHelper.SafeGetStr(row, "Nickname");
                if (!string.IsNullOrEmpty(nickname))
                {
                    contact.NickNames.Add(nickname);
                }
                String note = DataRowHelper.SafeGetStr(row, "note");
                if (!string.IsNullOrEmpty(note))
                {
                    contact.Notes.Add(note);
                }

                //时间
                if (!(row["Birthday"] is DBNull))
                {
                    // The Birthday column becomes a Date item labeled with the Birthday label id.
                    // It is also kept in Record.birthday.
                    DateTime dt = DateTimeUtils.DateTimeFrom2001(Convert.ToDouble(row["Birthday"]), DateTimeKind.Utc);
                    Contact.DateProperty birthday = new Contact.DateProperty(((int)PropertyLabelId.Birthday).ToString(), dt);
                    contact.Dates.ListAdd(birthday);
                    contact.Record.birthday = dt;
                }
                // Extra dates from ABMultiValue are added after the birthday.
                SetContactDates(contact);


                //公司部门
                string strCompany = DataRowHelper.SafeGetStr(row, "org");
                string strDepartment = DataRowHelper.SafeGetStr(row, "depart");
                string strTitle = DataRowHelper.SafeGetStr(row, "JobTitle");
                // An organization item is created when any of company, department or title is
                // non-empty. It is labeled with the INF_Work text and has an empty third
                // constructor argument.
                if (!string.IsNullOrEmpty(strCompany)
                || !string.IsNullOrEmpty(strDepartment)
                || !string.IsNullOrEmpty(strTitle))
                {
                    Contact.OrganizationProperty item = new Contact.OrganizationProperty(
                        ML.GetText("INF_Work", "Work"), strCompany, String.Empty);
                    item.Title = strTitle;
                    item.Department = strDepartment;
                    contact.Organizations.Add(item);
                }

                #region 设置普通简单属性
                // Each call runs its own parameterized query and catches its own errors, so one
                // failing kind does not stop the others.
                SetNormalProperties(contact, PropertyKind.PhoneNumber);
                SetNormalProperties(contact, PropertyKind.EmailAddress);
                SetNormalProperties(contact, PropertyKind.Url);
                SetNormalProperties(contact, PropertyKind.RingTone);
                SetNormalProperties(contact, PropertyKind.RelatedName);
                #endregion

                //特殊属性
                GetGroupsBymemId(contact);
                // Addresses, IM and social entries each need a second query per row for their
                // sub-entries.
                SetAddresses(contact, PropertyKind.StreetAddress);
                SetAddresses(contact, PropertyKind.IM);
                SetAddresses(contact, PropertyKind.Social);

                //联系人照片
                GetImageData(contact);

                //唯一键
                contact.Record.Key = contact.Id.ToString();

                //设置接受更改
                contact.Emails.AcceptChanges();
                // Marks the loaded data as the baseline, so that later edits show up as changes.
                contact.PhoneNumbers.AcceptChanges();
                contact.IMAddresses.AcceptChanges();
                contact.Sips.AcceptChanges();
                contact.Addresses.AcceptChanges();
                contact.Organizations.AcceptChanges();
                contact.Websites.AcceptChanges();
                contact.NickNames.AcceptChanges();
                contact.Notes.AcceptChanges();
                contact.Dates.AcceptChanges();
                contact.AcceptChanges();

                return contact;
            }

            /// <summary>
            /// Returns the string ML.GetText gives for one key per type, with the second argument
            /// as its default. SelectAccounts compares account.Type with the Other Account result,
            /// so these strings also act as type tags.
            /// </summary>
            private string GetAccountType(AccountType type)
            {
                switch (type)
                {
                    case AccountType.Aol:
                        return ML.GetText("INF_AOLAccount", "Aol");
                    case AccountType.Exchange:
                        return ML.GetText("INF_ExchangeAccount","Exchange");
                    case AccountType.Google:
                        return ML.GetText("INF_GmailAccount","Gmail");
                    case AccountType.iCloud:
                        return ML.GetText("INF_iCloudAccount","iCloud");
                    case AccountType.Other:
                        return ML.GetText("INF_OtherAccount","Other Account");
                    case AccountType.Phone:
                        return ML.GetText("INF_PhoneAccount", "iDevice");
                    case AccountType.Yahoo:
                        return ML.GetText("INF_YahooAccount","Yahoo");
                    case AccountType.Facebook:
                        return ML.GetText("INF_FacebookAccount","Facebook");
                    default:
                        return ML.GetText("INF_OtherAccount", "Other Account");
                }
            }
            /// <summary>
            /// Returns str if it is unused in this run, else the first free str_1, str_2 and so on.
            /// For example, three Facebook stores get Facebook, Facebook_1 and Facebook_2. Each
            /// returned name is recorded.
            /// </summary>
            private string GetAccountName(string str)
            {
                if (!this.accountNameList.Contains(str))
                {
                    this.accountNameList.Add(str);
                    return str;
                }
                else
                {
                    int i = 1;
                    while (true)
                    {
                        string uniqueName = str + "_" + i.ToString();
                        if (!this.accountNameList.Contains(uniqueName))
                        {
                            this.accountNameList.Add(uniqueName);
                            return uniqueName;
                        }
                        i++;
                    }
                }
            }
            #endregion
            #endregion
        }
        #endregion

        /// <summary>
        /// Stages run in order: accounts, groups, contacts, with IncStep after each query and
        /// merge. The using block disposes the operation before the sync states are set. A missing
        /// address or image database makes the ContactOperation constructor throw out of OnWork
        /// before any step.
        /// </summary>
        protected override bool OnWork(Object workUserState)
        {
            using (ContactOperation op = new ContactOperation(this, owner))
            {

                // Only a full load clears the account list first; a filtered load adds to the
                // existing entries.
                if (dataKind == SelectDataKind.All)
                {
                    //物品信息搜集完毕，需要清除原物品信息
                    owner.Accounts.Clear();
                }
                List<ContactAccount> accounts = op.SelectAccounts(this.dataKind);
                this.IncStep();

                //Addrebook增加Account
                foreach (ContactAccount account in accounts)
                {
                    owner.Accounts.Add(account);
                }
                // Accounts are set to SyncState.Init here; groups and contacts get the same state
                // after the using block.
                owner.Accounts.SetSyncState(SyncState.Init);
                this.IncStep();

                List<ContactGroup> groups = op.SelectGroups(this.dataKind);
                this.IncStep();
                foreach (ContactGroup group in groups)
                {

                    // A group already present with the same ExternalUUID keeps its object, and
                    // only its Record is replaced by the backup's. The loaded group is then not
                    // added.
                    ContactGroup ex = owner.Groups.FindByExternalUUID(group.ExternalUUID);
                    if (ex == null)
                    {
                        owner.Groups.ListAdd(group);
                    }
                    else
                    {
                        Loger.Trace("<iCloudBackupAndSync_Contact> skip ContactGroup Name: " + ex.Name);
                        ex.Record = group.Record;
                    }
                    group.AcceptChanges();
                }

                // Contacts already in owner get AddSyncGroup before backup contacts are merged, so
                // contacts added by this load are not affected.
                this.IncStep();
                //增加同步组
                foreach (IContact item in owner.Contacts)
                {
                    ((Contact)item).AddSyncGroup();
                }
                List<Contact> contacts = op.GetContacts(this.dataKind);
                this.IncStep();
                //增加到备份列表中
                foreach (Contact con in contacts)
                {
                    // FindSameContact decides the match. A matching existing contact keeps its own
                    // data except PictureData, which takes the backup contact's value whatever it
                    // holds.
                    Contact ex = (Contact)owner.Contacts.FindSameContact(con);
                    if (ex == null)
                    {
                        owner.Contacts.ListAdd(con);
                    }
                    else
                    {
                        //使用备份中的头像
                        ex.PictureData = con.PictureData;

                        //获取Display Name
                        String displayName = ex.FullName;
                        // For the trace message, the display name falls back to the first phone
                        // number, then the first email, when FullName is empty.
                        if (string.IsNullOrEmpty(displayName))
                        {
                            if (ex.PhoneNumbers.Count > 0)
                            {
                                displayName = ex.PhoneNumbers[0].Value;
                            }
                            else if (ex.Emails.Count > 0)
                            {
                                displayName = ex.Emails[0].Value;
                            }
                        }

                        Loger.Trace("<iCloudBackupAndSync_Contact> sync has exist skip backup Contact sync FullName: " + displayName);
                    }
                    con.AcceptChanges();
                }
            }

            owner.Groups.SetSyncState(SyncState.Init);
            owner.Contacts.SetSyncState(SyncState.Init);
            // Completion is always reported with true. Failures inside the ContactOperation
            // queries are logged or swallowed there, so only exceptions thrown out of OnWork stop
            // this call.
            this.FireCompleted(true);
            return true;
        }

    }
}
