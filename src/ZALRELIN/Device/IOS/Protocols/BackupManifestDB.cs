/*
 * Keeps a SQLite manifest database of backed-up files. It creates the file and schema when
 * missing, writes rows through prepared insert and update commands, and reads rows back as
 * MBFileRecord objects. The constructor opens the connection and prepares the two reusable
 * commands. Their parameter fields are shared state that every AddNode and ModifyNode call
 * overwrites. Inserts fall back to an update when the fileID already exists. Every read goes
 * through Parse, which decodes the binary property list in the file column, and SearchItems builds
 * its WHERE text with the nested SQLCondition builder and numbered parameters.
 */
namespace ZALRELIN.Device.IOS.Protocols {
	using System;
	using System.Data;
	using System.Data.SQLite;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using System.Globalization;
	using System.Reflection;
	using System.IO;

	using ZALRELIN.Common;
	using ZALRELIN.Common.Data;
	using ZALRELIN.Serialization;
	using ZALRELIN.Device.IOS;

	//
	// 备份清单用的SQLite数据库
	// SchemaVersion：5
	// user_version：2
	//
	class BackupManifestDB : DisposableObject{

		#region Sqls
		/// <summary>
		/// The parameter names here must match those created in InitInsertCommand, because AddNode
		/// only sets their values.
		/// </summary>
		private const string addManifestNodeSql	   ="insert into Files(fileID, domain, relativePath, flags, file) values(@fileID, @domain, @path, @flag, @properties)";
		/// <summary>
		/// Only the file blob changes on update; domain, relativePath and flags keep their inserted
		/// values.
		/// </summary>
		private const string updateManifestNodeSql = "update Files set file = @properties where fileID = @fileID";
		private const string deleteManifestNodeSql = "delete from Files where fileID = @fileID";

		/// <summary>
		/// Empties both tables but keeps the schema and indexes, so the same instance can be
		/// refilled.
		/// </summary>
		private static readonly string[] clearSqls = new string[]
		{
			"delete from Files",
			"delete from Properties",
		};

		/// <summary>
		/// Schema for a new file: fileID is the primary key of Files, so inserting a second row
		/// with the same fileID fails with a constraint error, which AddNode turns into an update.
		/// </summary>
		private static readonly string[] CreateManifestDBSqls = new string []{
            "CREATE TABLE Files (fileID TEXT PRIMARY KEY, domain TEXT, relativePath TEXT, flags INTEGER, file BLOB)",
            "CREATE INDEX FilesDomainIdx ON Files(domain)",
            "CREATE INDEX FilesRelativePathIdx ON Files(relativePath)",
            "CREATE INDEX FilesFlagsIdx ON Files(flags)",
            "CREATE TABLE Properties (key TEXT PRIMARY KEY, value BLOB)",
		};
		#endregion

		/// <summary>
		/// Opens or creates the database immediately; the instance owns the connection and both
		/// prepared commands until Dispose.
		/// </summary>
		public BackupManifestDB(string fileName)
		{
			this.fileInfo = new FileInfo(fileName);
			this.CheckCreate();
		}

		private FileInfo fileInfo;
		private SqliteHelper helper;

		private SQLiteCommand		insertCommand;
		private SQLiteParameter		fileIDParameter;
		private SQLiteParameter		domainParameter;
		private SQLiteParameter		pathParameter;
		private SQLiteParameter		flagParameter;
		private SQLiteParameter		propParameter;

		private SQLiteCommand		updateCommand;
		private SQLiteParameter		fileIDParameter2;
		private SQLiteParameter		propParameter2;

		private void CheckCreate() {
			// An empty file is treated like a missing one, since it has no schema to open.
			if (!this.fileInfo.Exists || this.fileInfo.Length == 0L) {
				// FailIfMissing = false lets SQLite create the file on open, and pooling is off so
				// disposing the helper releases the file.
				SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder
				{
					DataSource = this.fileInfo.FullName,
					Pooling = false,
					FailIfMissing = false,
					JournalMode = SQLiteJournalModeEnum.Delete,
                    PageSize = 4096
				};

				this.helper = new SqliteHelper( new SQLiteConnection(builder.ToString()) );

				this.helper.ExecuteNonQuery("PRAGMA schema_version = 5");
                this.helper.ExecuteNonQuery("PRAGMA user_version = 2");

				this.helper.ExecuteNonQuery(CreateManifestDBSqls, new SQLiteParameter[0]);
			}
			else
			{
				// An existing file is opened as is; its schema is not checked or created here.
				this.helper = new SqliteHelper(this.fileInfo.FullName, SQLiteDateFormats.ISO8601, DateTimeKind.Unspecified, SQLiteJournalModeEnum.Delete, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
			}

			// Opened before the commands below are prepared, because they are bound to this same
			// connection.
			if (this.helper.Connection.State != ConnectionState.Open) {
				this.helper.Connection.Open();
			}

			this.InitInsertCommand();
			this.InitUpdateCommand();
		}
		/// <summary>
		/// Builds the single reusable insert command; the five parameter fields stay attached to it
		/// and are refilled on every insert.
		/// </summary>
		private void InitInsertCommand() {
			this.insertCommand = new SQLiteCommand();
			this.insertCommand.Connection		= this.helper.Connection;
			this.insertCommand.CommandText		= addManifestNodeSql;
			this.insertCommand.CommandTimeout	= 30;

			SQLiteParameterCollection sqls			= this.insertCommand.Parameters;
			sqls.Clear();
			this.fileIDParameter 	= new SQLiteParameter("@fileID", DbType.String);
			this.domainParameter 	= new SQLiteParameter("@domain", DbType.String);
			this.pathParameter 		= new SQLiteParameter("@path", DbType.String);
			// flags stores the integer value of MbdbFileType.
			this.flagParameter 		= new SQLiteParameter("@flag", DbType.Int32);
			this.propParameter 		= new SQLiteParameter("@properties", DbType.Object);
			sqls.Add(fileIDParameter);
			sqls.Add(domainParameter);
			sqls.Add(pathParameter);
			sqls.Add(flagParameter);
			sqls.Add(propParameter);
			this.insertCommand.Prepare();
		}
		private void InitUpdateCommand() {
			this.updateCommand = new SQLiteCommand();
			this.updateCommand.Connection = this.helper.Connection;
			this.updateCommand.CommandText = updateManifestNodeSql;
			this.updateCommand.CommandTimeout = 30;

			SQLiteParameterCollection sqls = this.updateCommand.Parameters;
			sqls.Clear();
			this.fileIDParameter2 = new SQLiteParameter("@fileID", DbType.String);
			this.propParameter2 = new SQLiteParameter("@properties", DbType.Object);
			sqls.Add(propParameter2);
			sqls.Add(fileIDParameter2);
			this.updateCommand.Prepare();
		}

		/// <summary>
		/// The prepared commands are released first, then the helper that holds their connection.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (this.insertCommand != null) {
				this.insertCommand.Dispose();
			}

			if (this.updateCommand != null) {
				this.updateCommand.Dispose();
			}

			if (this.helper != null) {
				this.helper.Dispose();
			}

			base.Dispose(disposing);
		}

		public void Clear() {
			helper.ExecuteNonQuery(clearSqls, new SQLiteParameter[0]);
		}

		/// <summary>
		/// Returns a transaction on the shared connection, so many AddNode calls, which run on that
		/// connection, can be grouped in it.
		/// </summary>
		public IDbTransaction BeginTransaction() {
			return this.helper.Connection.BeginTransaction();
		}

		/// <summary>
		/// Wraps a directory record for domain and path; mode is cast to 16 bits, so 0x141ED is
		/// stored as 0x41ED.
		/// </summary>
		public bool AddNode(string domain, string path, MbdbProtectionClass protection, int mode) {
			MBFileRecord file = MBFileRecord.CreateDir(null, string.Empty, domain, path);
			file.ProtectionClass = protection;
			file.Mode = (ushort)mode;

			return this.AddNode(file);
		}

		/// <summary>
		/// The row key comes from domain and path through BackupService.GetBackupFileId, so records
		/// with the same domain and path map to the same row.
		/// </summary>
		public bool AddNode(MBFileRecord node) {
			string fileID		= BackupService.GetBackupFileId(node.Domain, node.Path);
			byte[] properties	= node.GetProperties();

			return this.AddNode(fileID, node.Domain, node.Path, node.FileType, properties);
		}

		/// <summary>
		/// Insert-or-update: returns true when a row was inserted or, if the fileID already exists,
		/// when its properties were updated.
		/// </summary>
		private bool AddNode(String fileID, String domain, String path, MbdbFileType fileType, byte[] properties) {
			bool result = false;

			// Reopens the connection if it was closed, since the prepared command runs on it.
			if (this.helper.Connection.State != ConnectionState.Open) {
				this.helper.Connection.Open();
			}

			this.fileIDParameter.Value	= fileID;
			this.domainParameter.Value	= domain;
			this.pathParameter.Value	= path;
			this.flagParameter.Value	= (int)fileType;
			this.propParameter.Value	= properties;

			try {
				result = this.insertCommand.ExecuteNonQuery() > 0;

			} catch (SQLiteException e){
				// A constraint error can only come from the fileID primary key, so the existing
				// row's blob is replaced. Other SQLite errors fall through and return false, and
				// any other exception is logged and returns false.
				if (e.ResultCode == SQLiteErrorCode.Constraint) {
					result = this.ModifyNode(fileID, properties);
				}
			} catch (Exception ex) {
				Loger.Write(ex);
			}
			return result;
		}

		/// <summary>
		/// Updates only the property blob of the row for the record's domain and path; returns
		/// false when no such row exists.
		/// </summary>
		public bool ModifyNode(MBFileRecord file) {
			string fileID		= BackupService.GetBackupFileId(file.Domain, file.Path);
			byte[] properties	= file.GetProperties();

			return this.ModifyNode(fileID, properties);
		}

		/// <summary>
		/// Exceptions are not caught here. That includes calls made from AddNode's catch block,
		/// from which they leave AddNode.
		/// </summary>
		private bool ModifyNode(String fileID, byte[] properties) {
			if (this.helper.Connection.State != ConnectionState.Open) {
				this.helper.Connection.Open();
			}
			this.fileIDParameter2.Value	= fileID;
			this.propParameter2.Value	= properties;

			return this.updateCommand.ExecuteNonQuery() > 0;
		}

		/// <summary>
		/// Takes the fileID itself rather than a record; true only when a row was removed.
		/// </summary>
		public bool DeleteNode(string fileID) {
			return helper.ExecuteNonQuery(deleteManifestNodeSql, new SQLiteParameter("@fileID", fileID)) > 0;
		}

		/// <summary>
		/// Decodes the blob as a binary property list and walks its "$objects" array. Dictionaries
		/// holding GroupID supply the attributes. For file rows with a path, a 20-byte value,
		/// either bare or under NS.data, becomes hashData, and a later match overwrites an earlier
		/// one. Any error is logged and leaves the record partly filled.
		/// </summary>
		private void ParseFileProperties(MBFileRecord record, string filePath, MbdbFileType type, byte[] byfile) {
			try {
				if (byfile != null && byfile.Length > 0) {
					NSDictionary dictionary = NSDictionary.FromData(byfile, NSPropertyListFormat.Binary);
					if (dictionary != null) {
						NSArray objects = dictionary.TryGetValue("$objects", (NSArray)null);
						if (objects != null) {
							foreach (object item in objects) {
								NSDictionary dic = item as NSDictionary;
								if (dic != null && dic.ContainsKey("GroupID")) {
									ParsePropertiesDic(record, dic);
								} else if (type == MbdbFileType.File && !string.IsNullOrEmpty(filePath)) {
									if (dic != null && dic.ContainsKey("NS.data")) {
										// The one-byte default fails the 20-byte check below, so a
										// missing NS.data leaves hashData unchanged.
										byte[] bytehash = dic.TryGetValue("NS.data", new byte[1]);
										if (bytehash != null && bytehash.Length == 20) {
											record.hashData = bytehash;
										}
									} else {
										byte[] bytehash = item as byte[];
										if (bytehash != null && bytehash.Length == 20) {
											record.hashData = bytehash;
										}
									}
								}
							}
						}

                    }
				}
			} catch (Exception e) {
				Loger.WriteLine("SetMBFileRecord failed: ", e);
			}
		}

        /// <summary>
        /// Copies the attributes from the dictionary, each defaulting to 0 when the key is absent,
        /// with times converted by DateTimeFromEpoch. It also raises the static
        /// MBFileRecord.maxinode, which every parsed record shares across all instances, to the
        /// largest inode seen.
        /// </summary>
        private static void ParsePropertiesDic(MBFileRecord record, NSDictionary dic) 
        {
            try
				{
                        if (dic != null) {
                              record.FileLength = (long)dic.TryGetValue("Size", 0L);
                              record.TimeCreated = DateTimeUtils.DateTimeFromEpoch((long)dic.TryGetValue("Birth", 0L));
                              record.TimeModified = DateTimeUtils.DateTimeFromEpoch((long)dic.TryGetValue("LastModified", 0L));
                              record.TimeAccess = DateTimeUtils.DateTimeFromEpoch((long)dic.TryGetValue("LastStatusChange", 0L));
                              record.GroupId = dic.TryGetValue("GroupID", 0);
                              record.Mode = (ushort)dic.TryGetValue("Mode", 0);
                              record.UserId = (uint)dic.TryGetValue("UserID", 0);
                              record.inode = (uint)dic.TryGetValue("InodeNumber", 0);
                              // The value is narrowed to a byte before the enum cast.
                              record.ProtectionClass = (MbdbProtectionClass)(byte)dic.TryGetValue("ProtectionClass", 0);
                              if (record.inode > MBFileRecord.maxinode)
                              {
                                 MBFileRecord.maxinode = record.inode;
                              }
                        }
          }
          catch (Exception ex)
          {
            Loger.WriteLine("ParsePropertiesDic failed: ", ex);
          }
        }
        /// <summary>
        /// Reads the columns by position, so every SELECT passed here must list fileID, domain,
        /// relativePath, flags and file in that order. On failure it logs and returns the partly
        /// filled record, never null.
        /// </summary>
        private MBFileRecord Parse(SQLiteDataReader reader) {
			MBFileRecord record = new MBFileRecord();
			try {
				record.Key = reader.GetString(0, string.Empty);
				record.Domain = reader.GetString(1, string.Empty);
				record.Path = reader.GetString(2, string.Empty);
				record.FileType = (MbdbFileType)reader.GetInt32(3, 0);

				// A NULL blob is flagged in propertiesIsNull so callers can tell rows without
				// properties.
				byte[] byfile = reader.GetValue(4, null) as byte[];
				record.propertiesIsNull = (byfile == null);

				this.ParseFileProperties(record, record.Path, record.FileType, byfile);
			} catch (Exception e) {
				ZALRELIN.Common.Loger.Error("Parse failed: ", e);
			}
			return record;
		}

	/// <summary>
	/// Lazy: the reader stays open until enumeration ends or the enumerator is disposed, and
	/// leaving a foreach early closes it.
	/// </summary>
	public IEnumerable<MBFileRecord> GetItems() {
      using (SQLiteDataReader reader = helper.ExecuteReader("select fileID as key, domain, relativePath as path, flags as filetype, file as properties from Files"))
      {
        while (reader.Read())
        {
          yield return Parse(reader);
        }
      }
    }

		/// <summary>
		/// Reads the whole table into a new dictionary on each access; when two records share a
		/// FileId, the one read later wins.
		/// </summary>
		public Dictionary<String, MBFileRecord> Files {
			get {
				Dictionary<String, MBFileRecord> result = new Dictionary<String, MBFileRecord>();

				foreach(MBFileRecord file in this.GetItems()) {
					result[file.FileId] = file;
				}
				return result;
			}
		}

		/// <summary>
		/// fileID is the primary key, so at most one row matches; null means none.
		/// </summary>
		public MBFileRecord GetItem(String fileId) {
			using (SQLiteDataReader reader = helper.ExecuteReader("select fileID as key, domain, relativePath as path, flags as filetype, file as properties from Files where fileID=@fileID", new SQLiteParameter("@fileID", fileId))) {
				while(reader.Read()) {
					return this.Parse(reader);
				}
			}
			return null;
		}

		//属性 条件连接类型
		#region private enum ConditionCombType
		[Obfuscation(Exclude=false)]
		private enum ConditionCombType {
			And,
			Or,
		}
		#endregion

		//条件赋值
		#region private class SQLCondition
		private class SQLCondition {
			public SQLCondition() {
				this.allcondition = new StringBuilder();
			}

			//方法 附加条件
			#region public void AppendCondition(ConditionCombType combType, string newcondition)
			public void AppendCondition(ConditionCombType combType, string newcondition) {
				this.Begin(combType);

				this.allcondition.Append(newcondition);

				this.End();
			}
			#endregion

			//方法 开始一个新的条件
			#region public void Begin(ConditionCombType combType)
			public void Begin(ConditionCombType combType) {
				// The first group at a level gets no connector, so its combType is ignored.
				if (!this.haveContition) {
					this.allcondition.Append("(");
				} else {
					switch(combType) {
					case ConditionCombType.And:
						this.allcondition.Append(" and (");
						break;

					case ConditionCombType.Or:
						this.allcondition.Append(" or (");
						break;
					}
				}
				// Reset so the first child inside the new group also gets no connector.
				this.haveContition = false;
				this.beginCount++;
			}
			#endregion

			//方法 结束上次开始的条件
			#region public void End()
			public void End() {
				this.beginCount--;

				// An empty group becomes "(1 = 1)" to keep the SQL valid; Begin then End alone
				// yields "(1 = 1)".
				if (this.allcondition[this.allcondition.Length - 1] == '(') {
					this.allcondition.Append("1 = 1");
				}
				this.allcondition.Append(")");
				// Marks that a sibling exists, so the next Begin at this level prefixes its
				// connector.
				this.haveContition = true;
			}
			#endregion

			//属性 返回结果
			#region public string Condition
			public string Condition {
				get {
					return this.allcondition.ToString();
				}
			}
			#endregion

			//属性 是否空
			#region public bool IsEmpty
			public bool IsEmpty {
				// True only before the first Begin; any group leaves text behind.
				get {
					return this.allcondition.Length == 0;
				}
			}
			#endregion

			private StringBuilder allcondition;
			private int beginCount;
			private bool haveContition;
		}
		#endregion

		//条件的筛选
		#region private static void AppendFlagsCondition(SQLCondition condition, MbdbFileType searchType)
		private static void AppendFlagsCondition(SQLCondition condition, MbdbFileType searchType) {
			switch(searchType) {
			case MbdbFileType.Error:
			case MbdbFileType.All:
				//不用筛选
				break;

			default:
				condition.Begin(ConditionCombType.And);
				if ((searchType & MbdbFileType.File) == MbdbFileType.File) {
					condition.AppendCondition(ConditionCombType.Or, "flags = 1");
				}
				if ((searchType & MbdbFileType.Folder) == MbdbFileType.Folder) {
					condition.AppendCondition(ConditionCombType.Or, "flags = 2");
				}
				if ((searchType & MbdbFileType.Symlink) == MbdbFileType.Symlink){
					condition.AppendCondition(ConditionCombType.Or, "flags = 4");
				}
				condition.End();
				break;
			}
		}
		#endregion

		//路径
		#region private static string GetRelativePathCondition(string[] relativePaths)
		private static string GetRelativePathCondition(string[] relativePaths) {
			string result = string.Empty;
			if (relativePaths != null) {
				foreach(string rp in relativePaths) {
					if (string.IsNullOrEmpty(result)) {
						result = string.Format(" relativePath like '%{0}%'", rp);
					} else {
						result = string.Format(" relativePath like '%{0}%' or {1}", rp, result);
					}
				}
			}
			return result;
		}
		#endregion

		//查询参数
		#region private static string AddParameter(List<SQLiteParameter> parameters, object value)
		private static string AddParameter(List<SQLiteParameter> parameters, object value) {
			string name = "@p" + parameters.Count.ToString(CultureInfo.InvariantCulture);
			parameters.Add(new SQLiteParameter(name, value));
			return name;
		}
		#endregion

		#region public IEnumerable<MBFileRecord> SelectAppDocSqlItems()
		/// <summary>
		/// Fixed query for non-folder rows in AppDomain- or AppDomainGroup- domains whose path ends
		/// with one of the listed document extensions. As an iterator, even the start log runs only
		/// when enumeration begins.
		/// </summary>
		public IEnumerable<MBFileRecord> SelectAppDocSqlItems() 
		{
          Loger.WriteLine("SelectAppDocSqlItems start==================");
			string appdocsql = "select fileID as key, domain, relativePath as path, flags as filetype, file as properties from Files"
				+ "    where flags != 2 and((domain like 'AppDomainGroup-%') or (domain like 'AppDomain-%'))"
				+ "   and ((relativePath like '%.pdf') or (relativePath like '%.txt') or (relativePath like '%.doc') or (relativePath like '%.docx')"
				+ "  or (relativePath like '%.xls') or (relativePath like '%.xlsx') or (relativePath like '%.ppt') or (relativePath like '%.pps')"
				+ " or (relativePath like '%.numbers') or (relativePath like '%.pages') or (relativePath like '%.key') or (relativePath like '%.zip')"
				+ " or (relativePath like '%.pptx') or (relativePath like '%.vsd') or (relativePath like '%.vsdx')"
				+ " )";
            if ((this.helper != null) && (!string.IsNullOrEmpty(appdocsql)))
          {
              Loger.WriteLine("SelectAppDocSqlItems sql:=================="+ appdocsql );
            using(SQLiteDataReader reader = this.helper.ExecuteReader(appdocsql))
			{
              while(reader.Read()) {
                  yield return this.Parse(reader);
              }
			}
          }
		}
		#endregion
		//按条件检索
		#region public IEnumerable<MBFileRecord> SearchItems(params BackupSearchRole[] conditions)
		public IEnumerable<MBFileRecord> SearchItems(params BackupSearchRole[] conditions) {
          Loger.WriteLine("searchitems =======================");
			const string selsql = "select fileID as key, domain, relativePath as path, flags as filetype, file as properties from Files";
			const string weback = " where ";
			string sqlsforrole = selsql;
			List<SQLiteParameter> parameters = new List<SQLiteParameter>();
			if (conditions != null) {
				//allcondition用于统一附加所有检索条件
				SQLCondition allcondition = new SQLCondition();
				//每项为一个条件 筛选逻辑 consitions[i] || consitions[i+1] || ...
				foreach(BackupSearchRole role in conditions) {
					allcondition.Begin(ConditionCombType.Or);

					//添加Type的检索
					AppendFlagsCondition(allcondition, role.SearchType);

					#region Domain
					if (!string.IsNullOrEmpty(role.Domain)) {
						// Match types other than the four cases add no domain test.
						switch(role.DomainMatchType) {
						case BackupPathMatchType.StartFuzzy:
							allcondition.AppendCondition(ConditionCombType.And, "domain like " + AddParameter(parameters, role.Domain + "%"));
							break;
						case BackupPathMatchType.EndFuzzy:
							allcondition.AppendCondition(ConditionCombType.And, "domain like " + AddParameter(parameters, "%" + role.Domain));
							break;
						case BackupPathMatchType.Fuzzy:
							allcondition.AppendCondition(ConditionCombType.And, "domain like " + AddParameter(parameters, "%" + role.Domain + "%"));
							break;
						case BackupPathMatchType.Exact:
							allcondition.AppendCondition(ConditionCombType.And, "domain = " + AddParameter(parameters, role.Domain));
							break;
						}
					}
					#endregion
					#region RelativePath
					if (!string.IsNullOrEmpty(role.RelativePath)) {
						switch(role.PathMatchType) {
						case BackupPathMatchType.StartFuzzy:
							allcondition.AppendCondition(ConditionCombType.And, "relativePath like " + AddParameter(parameters, role.RelativePath + "%"));
							break;
						case BackupPathMatchType.EndFuzzy:
							allcondition.AppendCondition(ConditionCombType.And, "relativePath like " + AddParameter(parameters, "%" + role.RelativePath));
							break;
						case BackupPathMatchType.Fuzzy:
							allcondition.AppendCondition(ConditionCombType.And, "relativePath like " + AddParameter(parameters, "%" + role.RelativePath + "%"));
							break;
						case BackupPathMatchType.Exact:
							allcondition.AppendCondition(ConditionCombType.And, "relativePath = " + AddParameter(parameters, role.RelativePath));
							break;
						}
					}
					#endregion

					#region Extensions
					// Extensions are given without the dot and form one AND group of ORed suffix
					// tests, "%." + ext.
					if (role.Extensions != null && role.Extensions.Length > 0) {
						allcondition.Begin(ConditionCombType.And);
						foreach(string ext in role.Extensions) {
							//从尾部判断
							allcondition.AppendCondition(ConditionCombType.Or, "relativePath like " + AddParameter(parameters, "%." + ext));
						}
						allcondition.End();
					}
					#endregion

					allcondition.End();
				}

				// After any role has been processed the builder is non-empty, so the WHERE is
				// skipped only for a null or empty conditions array, which returns the whole
				// table.
				if (!allcondition.IsEmpty) {
					sqlsforrole += weback;
					sqlsforrole += allcondition.Condition;
				}
			}
			Loger.WriteLine( "SearchItems sql is: " + sqlsforrole);
			// The parameters collected while building are passed together, and their @pN names
			// match the ones written into the text.
			using (SQLiteDataReader reader = this.helper.ExecuteReader(sqlsforrole, parameters.ToArray())) {
				while(reader.Read()) {
					yield return this.Parse(reader);
				}
			}
		}
		#endregion

	}
}
