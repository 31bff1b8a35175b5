/*
 * Reads and writes the device's contacts through the Android contacts provider, working on raw
 * contacts and the data rows attached to them. One instance is created by Init and shared through
 * Instance. The constructor picks a raw-contacts filter for the device maker and builds one helper
 * per data kind, all sharing the same ContentResolver. Reading runs query, which loads raw
 * contacts sorted by _id and then walks the data table sorted by raw_contact_id, handing each row
 * to fillContactDataItem by its mimetype. Writing builds ContentProviderOperation lists through
 * the helpers and applies them to the "com.android.contacts" authority, with photo rows applied in
 * their own batches.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using Android.Graphics;
using ZALRELIN.Common;
using Android.App;
using System.IO;
using Android.OS;
using RawContacts = Android.Provider.ContactsContract.RawContacts;
using Data = Android.Provider.ContactsContract.Data;
namespace ZALRELIN.DeviceHelper.AndroidHelper
{
	
	/// <summary>
	/// Holds one helper per contact data kind. Each public write method converts TRawContact
	/// objects into provider rows, and each read converts provider rows back into TRawContact
	/// objects.
	/// </summary>
	public class LocalContactManager
	{
		
		/// <summary>
		/// Private, so the only way to create an instance is Init. It must run before any query or
		/// write, because every method depends on the resolver, the filter and the helpers set
		/// here.
		/// </summary>
		private LocalContactManager(Context context) 
		{
			this.context = context;
			contentResolver = context.ContentResolver;
					
			// The manufacturer string decides which raw_contacts rows are filtered out by every
			// later query.
			string manufacturer = Build.Manufacturer;
			string HTC_ROW_ACCOUNT_TYPE_DEVICE_ONLY = "DeviceOnly";
			string SONY_ROW_ACCOUNT_TYPE = "com.sonyericsson.localcontacts";
					
			// On HTC and Sony Ericsson devices, the filter also drops the row whose _id is 1 and
			// whose account_type is the maker's local value. On all devices, rows flagged deleted
			// are dropped.
			if (manufacturer.Equals("HTC", StringComparison.OrdinalIgnoreCase))
			{
				this.RawContacts_Where = "NOT (_id=1 AND account_type='" + HTC_ROW_ACCOUNT_TYPE_DEVICE_ONLY + "') AND deleted<>1";
			}
			else if (manufacturer.Equals("Sony Ericsson", StringComparison.OrdinalIgnoreCase))
			{
				this.RawContacts_Where = "NOT (_id=1 AND account_type='" + SONY_ROW_ACCOUNT_TYPE + "') AND deleted<>1";
			}
			else
			{
				// Other makers only exclude raw contacts already marked deleted=1.
				this.RawContacts_Where = "deleted<>1";
			}
					
			// Every helper gets the same resolver, so all reads and writes go through one provider
			// connection.
			iContactName = new LocalContactName(contentResolver);
			iContactIcon = new LocalContactIcon(contentResolver);
			iContactNumber = new LocalContactNumber(contentResolver);
			iContactEmail = new LocalContactEmail(contentResolver);
			iContactIm = new LocalContactIm(contentResolver);
			iContactEvent = new LocalContactEvent(contentResolver);
			iContactAddress = new LocalContactAddress(contentResolver);
			iContactOrganization = new LocalContactOrganization(contentResolver);
			iContactGroup = new LocalContactGroup(contentResolver);
			iContactWebsite = new LocalContactWebsite(contentResolver);
			iContactNickname = new LocalContactNickname(contentResolver);
			iContactNote = new LocalContactNote(contentResolver);
			// The SIP address data kind exists only from API level 9. On older systems this helper
			// stays null, and every SIP branch below checks for null before using it.
			if ((int)Android.OS.Build.VERSION.SdkInt >= 9)
            {
               iContactSipAddress = new LocalContactSipAddress(contentResolver);
            }
		}

		/// <summary>
		/// Overwrites or creates the file at filePath with the raw bytes. Both streams are disposed
		/// even if the write throws.
		/// </summary>
		static void WriteBinaryToFile(string filePath, byte[] data)
        {
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                {
                    binaryWriter.Write(data);
                }
            }
        }
        /// <summary>
        /// 获取联系人全名字符串
        /// </summary>
        public static string getFullName(TRawContact contact)
        {
            // Joins every non-null name part in a fixed order, each followed by a space, and
            // returns "" when names is null. For example, family "Smith", given "Ann" and display
            // "Ann Smith" give "Smith Ann Ann Smith ". The result is used only in trace logs here.
            string fullName = "";

            if (contact.names != null)
            {
                if (contact.names.familyName != null)
                {
                    fullName += contact.names.familyName + " ";
                }
                if (contact.names.middleName != null)
                {
                    fullName += contact.names.middleName + " ";
                }
                if (contact.names.givenName != null)
                {
                    fullName += contact.names.givenName + " ";
                }
                if (contact.names.prefix != null)
                {
                    fullName += contact.names.prefix + " ";
                }
                if (contact.names.displayName != null)
                {
                    fullName += contact.names.displayName + " ";
                }
                if (contact.names.suffix != null)
                {
                    fullName += contact.names.suffix + " ";
                }
                if (contact.names.phoneticFamily != null)
                {
                    fullName += contact.names.phoneticFamily + " ";
                }
                if (contact.names.phoneticMiddle != null)
                {
                    fullName += contact.names.phoneticMiddle + " ";
                }
                if (contact.names.phoneticGiven != null)
                {
                    fullName += contact.names.phoneticGiven + " ";
                }
            }

            return fullName;
        }

        /// <summary>
        /// 有时候拍照来的图片，素材太大，会产生大量内存消耗解析异常
        /// </summary>
        public static byte[] CompressBitmap(byte[] bytesBitmap, int quality)
        {
            // Decodes the image bytes and re-encodes them as JPEG at the given quality, from 0 to
            // 100, which usually shrinks large camera photos.
            try
            {
                Bitmap originalBmp = BitmapFactory.DecodeByteArray(bytesBitmap, 0, bytesBitmap.Length);
                using (MemoryStream memStream = new MemoryStream())
                {
                    // The result is always JPEG, whatever format the input was.
                    originalBmp.Compress(Bitmap.CompressFormat.Jpeg, quality, memStream);
                    return memStream.ToArray();
                }
            }
            catch (Exception e)
            {
                Loger.Error("CompressBitmap error", e);
            }
            // If decoding or compressing throws, the error is logged and the original bytes come
            // back unchanged, so callers always get usable data.
            return bytesBitmap;

        }

        //单例封装
        #region singleton
        private static LocalContactManager localContactManager = null;
        /// <summary>
        /// Set once by the constructor, together with the resolver below, and never replaced
        /// afterwards.
        /// </summary>
        private Context context = null;
        private ContentResolver contentResolver = null;
		/// <summary>
		/// The selection used by queryRawContact. The constructor picks it per maker, and it always
		/// contains "deleted&lt;&gt;1".
		/// </summary>
		private string RawContacts_Where = null;
		private LocalContactName iContactName;
		private LocalContactNumber iContactNumber;
		private LocalContactEmail iContactEmail;
		private LocalContactIm iContactIm;
		private LocalContactEvent iContactEvent;
		private LocalContactAddress iContactAddress;
		private LocalContactOrganization iContactOrganization;
		private LocalContactGroup iContactGroup;
		private LocalContactWebsite iContactWebsite;
		private LocalContactNickname iContactNickname;
		private LocalContactNote iContactNote;
		/// <summary>
		/// Remains null on systems below API 9, and that null is how the other methods know to skip
		/// SIP addresses.
		/// </summary>
		private LocalContactSipAddress iContactSipAddress = null;
        private LocalContactIcon iContactIcon = null;

        /// <summary>
        /// 获取本地联系人管理实例
        /// </summary>
        public static LocalContactManager Instance
        {
            // Returns null until Init has been called.
            get { return localContactManager; }
        }

        //Context在程序启动一次，主程序必须生成一次实例
        public static void Init(Context context)
        {
            // Only the first call creates the instance. A Context passed in any later call is
            // ignored.
            if (localContactManager == null)
            {
                localContactManager = new LocalContactManager(context);
            }
        }
        #endregion

        //成员封装
        #region members
        String[] RawContacts_PROJECTION = new String[]{
			"_id",
			"contact_id",
			"starred",
			"custom_ringtone",
			"account_name",
			"account_type",
			"sourceid",
			"version",
			"dirty",
		};
		
		/// <summary>
		/// Column order matters: readers use positions. Index 0 is the data _id, 11 is
		/// raw_contact_id, 12 is mimetype, 13 and 14 are the primary flags, and 15 is data15, which
		/// holds the photo blob for photo rows.
		/// </summary>
		String[] Data_PROJECTION = new String[]{
			"_id",
			"data1",
			"data2",
			"data3",
			"data4",
			"data5",
			"data6",
			"data7",
			"data8",
			"data9",
			"data10",
			"raw_contact_id",
			"mimetype",
			"is_primary",
			"is_super_primary",
			"data15",
		};
		
		/// <summary>
		/// Projection limited to photo columns. Nothing in this class reads it.
		/// </summary>
		String[] PHOTO_PROJECTION = new String[]{
		    "_id",
		    "data15", 
		    "is_primary", 
		    "is_super_primary"};
		
		/// <summary>
		/// Maximum number of raw_contacts inserts per ApplyBatch call in BatchInsert. For example,
		/// 950 contacts are sent as batches of 400, 400 and 150.
		/// </summary>
		int InsretBatchCount = 400;

        /// <summary>
        /// Maximum number of detail-row operations per ApplyBatch call in BatchInsert.
        /// </summary>
        int DetailBatchCount = 300;

        /// <summary>
        /// Maximum number of operations per ApplyBatch call in BatchUpdate.
        /// </summary>
        int UpdateBatchCount = 100;
		#endregion
		
		/// <summary>
		/// Puts value under key only when it is not null. An empty string is written as SQL NULL so
		/// the column is cleared. Int32 and long are stored with their own types. A non-null value
		/// of any other type puts nothing but still returns true, so the return value only means
		/// "value was not null".
		/// </summary>
		protected static bool updateColumn(ContentValues values, string key, object value)
		{
			if (value != null)
			{
				if(value is string)
				{
					string sValue = (string) value;
					// existData returns 0 for both null and "", so an empty string clears the
					// column instead of storing "".
					if(existData(sValue) == 0)
					{
						values.PutNull(key);
					}
					else
					{
						values.Put (key, sValue);
					}
				}
				else if(value is Int32)
				{
					values.Put(key, (Int32)value);
				}
				else if(value is long)
				{
					values.Put(key, (long)value);
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns 0 for a null or empty string and 1 otherwise.
		/// </summary>
		protected static int existData(string value)
        {
            return string.IsNullOrEmpty(value) ? 0 : 1;
        }
		
		/// <summary>
		/// Writes sync and account columns only when the contact has an account name. Otherwise the
		/// provider applies its own defaults for a new row.
		/// </summary>
		protected void updateContactSyncColumns(SyncCols sync, ContentValues values)
        {
			if(sync.account_name != null)
            {
			    updateColumn(values, "account_name", sync.account_name);
			    updateColumn(values, "account_type", sync.account_type);
			    updateColumn(values, "sourceid", sync.source_id);
			    updateColumn(values, "version", sync.version);
			    updateColumn(values, "dirty", sync.dirty);
			}
		}
		
		/// <summary>
		/// Same columns as updateContactSyncColumns but without the account_name check. Any null
		/// field is simply skipped by updateColumn, so existing values stay.
		/// </summary>
		protected void updateContactAccount(SyncCols sync, ContentValues values)
        {
			updateColumn(values, "account_name", sync.account_name);
			updateColumn(values, "account_type", sync.account_type);
			updateColumn(values, "sourceid", sync.source_id);
			updateColumn(values, "version", sync.version);
			updateColumn(values, "dirty", sync.dirty);
		}
		
		/// <summary>
		/// Reads the is_primary and is_super_primary flags by their fixed positions in
		/// Data_PROJECTION.
		/// </summary>
		private void fillPrimaryCols(ICursor cursor, PrimaryCols item)
        {
			item.is_primary = cursor.GetInt(13);
			item.is_super_primary = cursor.GetInt(14);
		}
		
		/// <summary>
		/// Decides whether a new item may join the list. An empty or null list always accepts it.
		/// Otherwise the loop returns on its first element, so only list[0] is compared, and the
		/// item is accepted when that element ranks lower than the new one according to
		/// PrimaryCols.comparePrimary.
		/// </summary>
		private bool comparePrimary<T>(List<T> list, T item) where T : PrimaryCols
        {
			if(list == null || list.Count <= 0)
            {
			    return true;
			}
			
		    foreach(var old in list)
		    {
				return (PrimaryCols.comparePrimary(old, item) < 0);
		    }
		    
			return true;
		}
		
		/// <summary>
		/// Maps one data row onto the contact by mimetype. Names and photos keep only the
		/// best-ranked row. Group rows are added in both modes. In quick mode only a reduced set of
		/// phone, email, birthday and nickname data is kept. In full mode every supported kind is
		/// appended and the photo blob is loaded.
		/// </summary>
		private void fillContactDataItem(ICursor cursor, TRawContact contact, string mimetype, bool isQuick)
        {
			if (mimetype == null)
			{
				return;
			}
			long data_id = cursor.GetLong(0);
			
			if ("vnd.android.cursor.item/name".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
			{
				TPersonName name = iContactName.fill(cursor, data_id);
				// When the contact already has a name that ranks the same or higher, the new row
				// is dropped. For example, an existing super-primary name beats a later plain one.
				if (contact.names != null && (PrimaryCols.comparePrimary(contact.names, name) >= 0))
				{
					return;
				}
				contact.names = name;
			}
			else if ("vnd.android.cursor.item/photo".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
			{
				TPersonIcon icon = new TPersonIcon();
				icon.setId(data_id);
				fillPrimaryCols(cursor, icon);
				// Ranking for photos works like names, so only one photo row survives per contact.
				if (contact.icon != null && (PrimaryCols.comparePrimary(contact.icon, icon) >= 0))
				{
					return;
				}
				// Quick mode leaves icon.data null, so no blob is loaded. The icon still records
				// its data id and primary flags.
				if (!isQuick)
				{
					icon.data = cursor.GetBlob(15);
				}
				contact.icon = icon;
			}
			else if ("vnd.android.cursor.item/group_membership".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
			{
				// The group helper may return null for a row, and such rows are skipped.
				SingleItem group = iContactGroup.fill(cursor, data_id);
				if (group != null)
				{
					contact.groupIds = contact.addItem(contact.groupIds, group);
				}
			}
			else if (isQuick)
			{
				// Quick mode keeps a phone only when the list is empty or its first entry ranks
				// below the new one. Accepted numbers are appended.
				if ("vnd.android.cursor.item/phone_v2".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					TypeItem item = iContactNumber.fill(cursor, data_id);
					if (this.comparePrimary(contact.numbers, item))
					{
						contact.numbers = contact.addItem(contact.numbers, item);
					}
				}
				else if ("vnd.android.cursor.item/email_v2".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					TypeItem item = iContactEmail.fill(cursor, data_id);
					if (this.comparePrimary(contact.emails, item))
					{
						contact.emails = contact.addItem(contact.emails, item);
					}
				}
				else if ("vnd.android.cursor.item/contact_event".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					TypeItem item = iContactEvent.fill(cursor, data_id);
					//生日是重要信息
					if(iContactEvent.isBirthday(item))
					{
						// Only birthday events are kept in quick mode. When the list already has
						// items, each new birthday is inserted at index 0, so the most recently
						// read birthday comes first.
						if(contact.events != null && contact.events.Count > 0)
						{
							contact.events.Insert(0, item);
						}
						else
						{
							contact.events = contact.addItem(contact.events, item);
						}
					}
				}
				else if ("vnd.android.cursor.item/nickname".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					// Only the first nickname is kept in quick mode. Later nickname rows are
					// ignored once the list is non-empty.
					if(contact.nickNames == null || contact.nickNames.Count == 0)
					{
						SingleItem item = iContactNickname.fill(cursor, data_id);
						contact.nickNames = contact.addItem(contact.nickNames, item);
					}
				}
			}
			else
			{
				// Full mode appends every row of each supported kind without ranking, in the order
				// the cursor returns them.
				if ("vnd.android.cursor.item/phone_v2".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					TypeItem item = iContactNumber.fill(cursor, data_id);
					contact.numbers = contact.addItem(contact.numbers, item);
				}
				else if ("vnd.android.cursor.item/email_v2".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					TypeItem item = iContactEmail.fill(cursor, data_id);
					contact.emails = contact.addItem(contact.emails, item);
				}
				else if ("vnd.android.cursor.item/im".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					TypeItem item = iContactIm.fill(cursor, data_id);
					contact.ims = contact.addItem(contact.ims, item);
				}
				else if ("vnd.android.cursor.item/contact_event".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					TypeItem item = iContactEvent.fill(cursor, data_id);
					contact.events = contact.addItem(contact.events, item);
				}
				else if ("vnd.android.cursor.item/postal-address_v2".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					TAddress address = iContactAddress.fill(cursor, data_id);
					contact.addresses = contact.addItem(contact.addresses, address);
				}
				else if ("vnd.android.cursor.item/organization".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					TOrganization organization = iContactOrganization.fill(cursor, data_id);
					contact.organizations = contact.addItem(contact.organizations, organization);
				}
				else if ("vnd.android.cursor.item/website".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					SingleItem website = iContactWebsite.fill(cursor, data_id);
					contact.websites = contact.addItem(contact.websites, website);
				}
				else if ("vnd.android.cursor.item/nickname".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					SingleItem nickName = iContactNickname.fill(cursor, data_id);
					contact.nickNames = contact.addItem(contact.nickNames, nickName);
				}
				else if ("vnd.android.cursor.item/note".Equals(mimetype, StringComparison.OrdinalIgnoreCase))
				{
					SingleItem note = iContactNote.fill(cursor, data_id);
					contact.notes = contact.addItem(contact.notes, note);
				}
				else if (iContactSipAddress != null && iContactSipAddress.getMimeType().Equals(mimetype))
				{
					// The SIP mimetype comes from the helper, and this branch runs only on systems
					// where the helper was created.
					SingleItem sipAddress = iContactSipAddress.fill(cursor, data_id);
					contact.sipAddresses = contact.addItem(contact.sipAddresses, sipAddress);
				}
			}
		}
		
		/// <summary>
		/// Loads the raw_contacts rows that pass RawContacts_Where, ordered by _id ascending. That
		/// order is required by the merge in query. It returns an empty list when the cursor is
		/// null or has no rows.
		/// </summary>
		private List<TRawContact> queryRawContact()
        {
			ICursor cursor = null;
			string sortOrder = "_id";
			cursor = contentResolver.Query(RawContacts.ContentUri, RawContacts_PROJECTION, RawContacts_Where, null, sortOrder);
			List<TRawContact> contacts = new List<TRawContact>();
			if (cursor != null && cursor.MoveToFirst())
			{
				int count = cursor.Count;
				// Sized from the cursor count so adding the contacts does not have to grow the
				// list.
				contacts = new List<TRawContact>(count);
				do
				{
					// Column positions follow RawContacts_PROJECTION: 0 is _id, then contact_id,
					// starred, ringtone, account and sync fields.
					long rawContactId = cursor.GetLong(0);
					TRawContact rawContact = new TRawContact();
					rawContact.setId(rawContactId);
					rawContact.contact_id = cursor.GetString(1);
					rawContact.starred = cursor.GetString(2);
					rawContact.custom_ringtone = cursor.GetString(3);
					rawContact.account_name = cursor.GetString(4);
					rawContact.account_type = cursor.GetString(5);
					rawContact.source_id = cursor.GetString(6);
					rawContact.version = cursor.GetString(7);
					rawContact.dirty = cursor.GetString(8);
					
					contacts.Add(rawContact);
				}
				while (cursor.MoveToNext());
				
				if( cursor != null )
                {
					cursor.Close();
				}
			}
			return contacts;
		}
		
		/// <summary>
		/// Builds the full contact list in one pass over the whole Data table. Raw contacts come
		/// sorted by _id and data rows sorted by raw_contact_id, and the cursor only moves forward,
		/// shared across contacts. A row with a smaller raw id than the current contact is passed
		/// over. A matching row is filled in. A larger raw id stops the inner loop without moving
		/// the cursor, so the next contact starts from that same row.
		/// </summary>
		public List<TRawContact> query(bool isQuick)
        {
			List<TRawContact> contacts = queryRawContact();
			if (contacts.Count == 0)
			{
				return contacts;
			}
			string sortOrder = "raw_contact_id";
			// There is no selection here, so every data row is read, including rows of raw
			// contacts removed by RawContacts_Where. The merge passes over those rows.
			ICursor cursor = contentResolver.Query(Data.ContentUri, Data_PROJECTION, null, null, sortOrder);
			if (cursor != null && cursor.MoveToFirst())
			{
				// begin and end wrap the whole fill pass, so that group handling in
				// iContactGroup.fill runs between them.
				iContactGroup.begin();
				int dataCount = cursor.Count;
				foreach (var contact in contacts)
				{
					long rawIdTmp = contact.getId_long();
					do
					{
						// Once MoveToNext has run off the end, Position equals dataCount. This
						// check then stops the loop for every remaining contact, so they get no
						// data.
						if (cursor.Position >= dataCount)
						{
							break;
						}
						long dataRawId = cursor.GetLong(11);
						if (rawIdTmp == dataRawId)
						{
							string type = cursor.GetString(12);
							fillContactDataItem(cursor, contact, type, isQuick);
						}
						else
						{
							// A data row whose raw id is below the current contact's is skipped by
							// falling through to MoveToNext. Only a larger raw id breaks out of
							// the loop.
							if (rawIdTmp <= dataRawId)
							{
								if (rawIdTmp < dataRawId)
								{
									break;
								}
							}
						}
					}
					while (cursor.MoveToNext());
				}
				iContactGroup.end();
				if( cursor != null )
                {
					cursor.Close();
				}
			}
			return contacts;
		}
		
		/// <summary>
		/// Inserts one raw contact and then its details. Non-photo rows go in one ApplyBatch and
		/// the photo in a second one. It returns 1 on success, and 0 when the raw row could not be
		/// created or either batch threw.
		/// </summary>
		public int insert(TRawContact contact)
		{
		    ContentValues values = new ContentValues();
			List<ContentProviderOperation> ops = new List<ContentProviderOperation>();
            List<ContentProviderOperation> bigOps = new List<ContentProviderOperation>();
            List<object> items = new List<object>();
						
			updateColumn(values, "starred", contact.starred);
			updateColumn(values, "custom_ringtone", contact.custom_ringtone);
			updateContactSyncColumns(contact, values);
			
			// In ContactsContract, aggregation_mode 3 is the disabled mode, so the provider does
			// not merge this raw contact into other contacts automatically.
			values.Put("aggregation_mode", 3);
			int count = 0;
			
			// The raw row is inserted directly, before the batch, because the detail rows need its
			// new id. That id is parsed from the returned URI and stored on the contact.
			Android.Net.Uri uri = contentResolver.Insert(RawContacts.ContentUri, values);
			if (uri != null)
			{
				long rawContactId = ContentUris.ParseId(uri);
				contact.setId(rawContactId);
				count++;
				// batchOtherInfo only queues operations. Nothing is written until the ApplyBatch
				// calls below.
				batchOtherInfo(contact, values, ops, bigOps, items, rawContactId);
			}
			// ApplyBatch runs even when no raw row was created. In that case the list is empty.
			try
			{
                contentResolver.ApplyBatch("com.android.contacts", ops);
			}
			catch( Exception e )
            {
                Loger.Error(e);
				count = 0;
		    } 
            // The photo batch runs separately, so a failing photo is logged and zeroes the count
            // without undoing the detail rows already written.
            try
			{
                contentResolver.ApplyBatch("com.android.contacts", bigOps);
			}
			catch( Exception e )
            {
                Loger.Error(e);
				count = 0;
		    } 
			
			return count;
		}

        /// <summary>
        /// Queues insert operations for every data kind of one contact under rawContactId. Ordinary
        /// rows go to ops. The photo goes to bigOps so it can be applied on its own. Each inserted
        /// item is also recorded in items. The shared values object is cleared and reused for the
        /// photo.
        /// </summary>
        private void batchOtherInfo(TRawContact contact, ContentValues values, List<ContentProviderOperation> ops, List<ContentProviderOperation> bigOps, List<object> items, long rawContactId)
        {
			//插入中文时加上家姓名，魅族M9 AND 三星s5570 插入联系人姓名后，根据姓名进行排序检索时出现拼音不规则现象，需要如下处理
			string fullName = "";
			
			if (contact.names != null && !iContactName.isEmptyName(contact.names))
			{
				// Only on model GT-S5570 are the family, middle and given names joined into given
				// name, and the other two parts cleared. For example, family "Li" and given "Ming"
				// become given "Li Ming". This changes the caller's contact object.
				if (Build.Model.Equals("GT-S5570", StringComparison.OrdinalIgnoreCase))
				{
					if (contact.names.familyName != null)
					{
						fullName = contact.names.familyName + " ";
					}
					if (contact.names.middleName != null)
					{
						fullName = fullName + contact.names.middleName + " ";
					}
					if (contact.names.givenName != null)
					{
						fullName += contact.names.givenName;
					}
					
					contact.names.familyName = null;
					contact.names.middleName = null;
					contact.names.givenName = fullName;
				}
				// An empty name, as judged by isEmptyName, creates no name row.
				iContactName.batchInsert(rawContactId, contact.names, values, ops, items);
			}
			
			// The helpers receive possibly null lists, and each decides what to queue for its
			// kind.
			iContactNumber.batchInsert(rawContactId, contact.numbers, ops, items);
			iContactEmail.batchInsert(rawContactId, contact.emails, ops, items);
			iContactIm.batchInsert(rawContactId, contact.ims, ops, items);
			iContactEvent.batchInsert(rawContactId, contact.events, ops, items);
			iContactAddress.batchInsert(rawContactId, contact.addresses, ops, items);
			iContactOrganization.batchInsert(rawContactId, contact.organizations, ops, items);
			iContactGroup.batchInsert(rawContactId, contact.groupIds, ops, items);
			iContactWebsite.batchInsert(rawContactId, contact.websites, ops, items);
			iContactNickname.batchInsert(rawContactId, contact.nickNames, ops, items);
			iContactNote.batchInsert(rawContactId, contact.notes, ops, items);
			if (iContactSipAddress != null)
			{
				iContactSipAddress.batchInsert(rawContactId, contact.sipAddresses, ops, items);
			}

            // A photo row is queued only when image bytes exist. An icon with null data adds
            // nothing on insert.
            if (contact.icon != null && contact.icon.data != null)
            {
                items.Add(contact.icon);
                contact.icon.state = EIState.insert;
                values.Clear();
                values.Put("raw_contact_id", rawContactId);
                values.Put("mimetype", "vnd.android.cursor.item/photo");
                //设置成大头像显示
                values.Put("is_super_primary", 1);
                Loger.Trace(string.Format("Contact {0} 'icon size: {1}", getFullName(contact), contact.icon.data.Length));
                // Photos over 512 × 1024 = 524288 bytes are recompressed as JPEG at quality 10
                // before storing. If compression fails, the original bytes are kept.
                if (contact.icon.data.Length > 512 * 1024)
                {
                    contact.icon.data = CompressBitmap(contact.icon.data, 10);
                }
                values.Put("data15", contact.icon.data);
                // Photo rows are added to bigOps as single inserts into Data. They are applied
                // apart from the other rows.
                bigOps.Add(ContentProviderOperation.NewInsert(Data.ContentUri).WithValues(values).Build());
            }
			// The state is marked insert once operations are queued, even though the batches have
			// not been applied yet.
			contact.state = EIState.insert;
		}
		
		/// <summary>
		/// Inserts many contacts in three phases. First, raw_contacts rows are created in chunks of
		/// InsretBatchCount and their ids are read back. Then the queued detail operations are
		/// applied in chunks of DetailBatchCount. Then each photo is applied alone. Failures are
		/// logged per chunk and the next chunk still runs. The same list is returned with ids set
		/// on the contacts that were inserted.
		/// </summary>
		public List<TRawContact> BatchInsert(List<TRawContact> raws)
        {
            DateTime nowDate = DateTime.Now;
            try
            {
                List<ContentProviderOperation> rawContactOps = new List<ContentProviderOperation>();
                ContentValues values = new ContentValues();

                // There is exactly one raw operation per input contact in the same order, so
                // result index and raws index match inside each chunk.
                foreach (var raw in raws)
                {
                    values.Clear();
                    updateColumn(values, "starred", raw.starred);
                    updateColumn(values, "custom_ringtone", raw.custom_ringtone);
                    updateContactSyncColumns(raw, values);
                    values.Put("aggregation_mode", 3);  //聚合模式

                    rawContactOps.Add(ContentProviderOperation.NewInsert(RawContacts.ContentUri).WithValues(values).Build());
                }

                List<ContentProviderOperation> ops = new List<ContentProviderOperation>();
                List<ContentProviderOperation> bigOps = new List<ContentProviderOperation>();
                List<object> items = new List<object>();
                //批量插入 raw_contacts，返回 raw_contacts Uri
                for (int i = 0; i < rawContactOps.Count; i += InsretBatchCount)
                {
                    // The last chunk takes whatever is left. For example, 950 operations at i =
                    // 800 give 800 + 400 ≥ 950, so batchCount = 150.
                    int batchCount = InsretBatchCount;
                    if (i + InsretBatchCount >= rawContactOps.Count)
                    {
                        batchCount = rawContactOps.Count - i;
                    }
                    var insertRawOperations = rawContactOps.GetRange(i, batchCount);
                    var insertRawContacts = raws.GetRange(i, batchCount);

                    ContentProviderResult[] results;
                    try
                    {
                        results = contentResolver.ApplyBatch("com.android.contacts", insertRawOperations);
                    }
                    catch(Exception ex)
                    {
                        Loger.Error("BatchInsert ID Error:", ex);
                        // When a chunk fails, its contacts keep no id and get no detail rows
                        // queued. Later chunks go on.
                        continue;
                    }

                    int index = 0;
                    foreach (var raw in insertRawContacts)
                    {
                        values.Clear();
                        // Results come back in the same order as the operations, so results[index]
                        // belongs to this contact.
                        ContentProviderResult contentProviderResult = results[index];
                        index++;
                        if (contentProviderResult.Uri != null)
                        {
                            long rawContactId = ContentUris.ParseId(contentProviderResult.Uri);
                            if (rawContactId > 0)
                            {
                                raw.setId(rawContactId);
                                batchOtherInfo(raw, values, ops, bigOps, items, rawContactId);
                            }
                        }
                    }
                }

                // The step is DetailBatchCount on each pass. With 700 operations, the chunks start
                // at 0, 300 and 600, and the last one is shortened to 100.
                for (int i = 0; i < ops.Count;)
                {
                    int batchCount = DetailBatchCount;
                    if (i + DetailBatchCount >= ops.Count)
                    {
                        batchCount = ops.Count - i;
                    }
                    List<ContentProviderOperation> insertOps = ops.GetRange(i, batchCount);
                    try
                    {
                        contentResolver.ApplyBatch("com.android.contacts", insertOps);
                    }
                    catch (Exception ex)
                    {
                        Loger.Error("BatchInsert Detail Error:", ex);
                    }
                    i += DetailBatchCount;
                }

                // Each photo insert is its own ApplyBatch, so one oversized or failing photo does
                // not affect the others.
                foreach (var op in bigOps)
                {
                    try
                    {
                        contentResolver.ApplyBatch("com.android.contacts", new List<ContentProviderOperation>() { op });
                    }
                    catch (Exception ex)
                    {
                        Loger.Error("BatchInsert bigOps Detail Error:", ex);
                    }
                }
            }
            catch (Exception e)
            {
                Loger.Error(e);
            }

            Loger.Info(string.Format("Batch Insert Done! Count：{0} Time:{1}", raws.Count, (DateTime.Now - nowDate).ToString()));
			// Returns the input list whether or not any phase failed. Callers can check which
			// contacts received an id.
			return raws;
		}

        /// <summary>
        /// Updates many contacts by queuing all operations into rawOps, applied in chunks of
        /// UpdateBatchCount, and photo blob operations into slowOps, applied one at a time.
        /// Contacts with a negative id are skipped. Every failure is logged and the method carries
        /// on.
        /// </summary>
        public void BatchUpdate(List<TRawContact> rawContacts)
        {
            DateTime nowDate = DateTime.Now;
            try
            {
                //处理rawcontact
                List<ContentProviderOperation> rawOps = new List<ContentProviderOperation>();
                //处理data中图片其它慢的
                List<ContentProviderOperation> slowOps = new List<ContentProviderOperation>();

                foreach (var rawContact in rawContacts)
                {
                    //rawID
                    long rawId = rawContact.getId_long();
                    // A negative id means the contact was never stored, so there is nothing to
                    // update.
                    if (rawId < 0)
                    {
                        continue;
                    }

                    ContentValues values = new ContentValues();
                    updateColumn(values, "starred", rawContact.starred);
                    if (rawContact != null && rawContact.custom_ringtone != null)
                    {
                        string ringtoneUri = rawContact.custom_ringtone;
                        Android.Net.Uri mediaUri = Android.Provider.MediaStore.Audio.Media.ExternalContentUri;
                        // A non-empty ringtone that does not already contain the external audio
                        // media URI is treated as a media id and gets that URI plus "/" in front.
                        // An empty string is passed through and clears the column.
                        if (ringtoneUri.Length > 0 && !(ringtoneUri.Contains(mediaUri.ToString())))
                        {
                            ringtoneUri = mediaUri.ToString() + "/" + ringtoneUri;
                        }

                        updateColumn(values, "custom_ringtone", ringtoneUri);
                    }
                    updateContactAccount(rawContact, values);
                    // The raw_contacts row is updated only when at least one column was set. The
                    // same values object is then handed on to the helper calls below.
                    if (values != null && values.Size() > 0)
                    {
                        Android.Net.Uri rawContactUri = ContentUris.WithAppendedId(RawContacts.ContentUri, rawId);
                        rawOps.Add(ContentProviderOperation.NewUpdate(rawContactUri).WithValues(values).Build());
                    }

                    if (rawContact.names != null)
                    {
                        if (iContactName.isEmptyName(rawContact.names))
                        {
                            //删除联系人姓名
                            iContactName.delete(rawContact.names, rawOps);
                        }
                        else
                        {
                            //更新联系人姓名
                            string id;
                            id = rawContact.names.getId();
                            // A name with no id, or the id "0", has no data row yet, so it is
                            // inserted instead of updated.
                            if (id == null || id.Equals("0"))
                            {
                                iContactName.insert(rawId, rawContact.names, values, rawOps);
                            }
                            else
                            {
                                iContactName.update(rawContact.names, values, rawOps);
                            }
                        }
                    }

                    // Each helper compares and queues operations for its own kind against rawId.
                    iContactNumber.bulkUpdate(rawId, rawContact.numbers, values, rawOps);
                    iContactEmail.bulkUpdate(rawId, rawContact.emails, values, rawOps);
                    iContactIm.bulkUpdate(rawId, rawContact.ims, values, rawOps);
                    iContactEvent.bulkUpdate(rawId, rawContact.events, values, rawOps);
                    iContactAddress.bulkUpdate(rawId, rawContact.addresses, values, rawOps);
                    iContactOrganization.bulkUpdate(rawId, rawContact.organizations, values, rawOps);
                    iContactGroup.bulkUpdate(rawId, rawContact.groupIds, values, rawOps);
                    iContactWebsite.bulkUpdate(rawId, rawContact.websites, values, rawOps);
                    iContactNickname.bulkUpdate(rawId, rawContact.nickNames, values, rawOps);
                    iContactNote.bulkUpdate(rawId, rawContact.notes, values, rawOps);
                    if (iContactSipAddress != null)
                    {
                        iContactSipAddress.bulkUpdate(rawId, rawContact.sipAddresses, values, rawOps);
                    }
                    // An icon with null data means the photo should be removed. An icon with data
                    // and no id gets a new photo row. Otherwise the existing row is updated, and
                    // an insert is also queued right after the update.
                    if (rawContact.icon != null)
                    {
                        if (rawContact.icon.data == null)
                        {
                            //删除头像
                            iContactIcon.delete(rawContact.icon, rawOps);
                        }
                        else
                        {
                            //更新联系人头像
                            string id = rawContact.icon.getId();
                            if (id == null)
                            {
                                if (rawContact.icon != null && rawContact.icon.data != null)
                                {
                                    Loger.Trace(string.Format("Contact {0} 'icon size: {1}", getFullName(rawContact), rawContact.icon.data.Length));
                                }
                                iContactIcon.insert(rawId, rawContact.icon, values, rawOps, slowOps);
                            }
                            else
                            {
                                if (rawContact.icon != null && rawContact.icon.data != null)
                                {
                                    Loger.Trace(string.Format("Contact {0} 'icon size: {1}", getFullName(rawContact), rawContact.icon.data.Length));
                                }

                                iContactIcon.update(rawContact.icon, values, rawOps, slowOps);
                                iContactIcon.insert(rawId, rawContact.icon, values, rawOps, slowOps);
                            }
                        }
                    }
					
				    // The state is marked update when the operations are queued, before any batch
				    // has run.
				    rawContact.state = EIState.update;
                }

                //执行修改
                for (int i = 0; i < rawOps.Count; )
                {
                    // Same chunking as BatchInsert. For example, 250 operations give chunks of
                    // 100, 100 and 50, and each failed chunk is only logged.
                    int batchCount = UpdateBatchCount;
                    if (i + UpdateBatchCount >= rawOps.Count)
                    {
                        batchCount = rawOps.Count - i;
                    }
                    var updateRawOperations = rawOps.GetRange(i, batchCount);
                    try
                    {
                        contentResolver.ApplyBatch("com.android.contacts", updateRawOperations);
                    }
                    catch(Exception ex)
                    {
                        Loger.Error("BatchUpdate Error:", ex);
                    }
                    i += UpdateBatchCount;
                }

                // Photo operations go one per ApplyBatch, after all other rows, so a failing photo
                // is isolated.
                foreach (var op in slowOps)
                {
                    try
                    {
                        contentResolver.ApplyBatch("com.android.contacts", new List<ContentProviderOperation>() { op });
                    }
                    catch (Exception ex)
                    {
                        Loger.Error("BatchUpdate Error:", ex);
                    }
                }
            }
            catch (Exception e)
            {
                Loger.Error(e);
            }
            Loger.Info(string.Format("Batch Update Done! Count：{0} Time:{1}", rawContacts.Count, (DateTime.Now - nowDate).ToString()));
        }
		
		/// <summary>
		/// Updates one contact with direct resolver calls instead of batches, and adds up the rows
		/// each step reports. At the end it reads back a display name into contact.names. It
		/// returns 0 right away for a negative id.
		/// </summary>
		public int update(TRawContact contact)
		{
			int count = 0;
			long rawId = contact.getId_long();
			if (rawId < 0)
			{
				return count;
			}
			
			ContentValues values = new ContentValues();
            updateColumn(values, "starred", contact.starred);
            if (contact != null && contact.custom_ringtone != null)
            {
                string ringtoneUri = contact.custom_ringtone;
                Android.Net.Uri mediaUri = Android.Provider.MediaStore.Audio.Media.ExternalContentUri;
                // The ringtone is prefixed the same way as in BatchUpdate: a bare media id gets
                // the external audio media URI in front of it.
                if (ringtoneUri.Length > 0 && !(ringtoneUri.Contains(mediaUri.ToString())))
                {
                    ringtoneUri = mediaUri.ToString() + "/" + ringtoneUri;
                }

                updateColumn(values, "custom_ringtone", ringtoneUri);
            }
            updateContactAccount(contact, values);
            if (values != null && values.Size() > 0)
            {
                Android.Net.Uri rawContactUri = ContentUris.WithAppendedId(RawContacts.ContentUri, rawId);
                // Update returns the number of rows changed, and that number is added to the
                // running count.
                count += contentResolver.Update(rawContactUri, values, null, null);
            }
			
			if (contact.names != null)
			{
				if (iContactName.isEmptyName(contact.names))
				{
					//删除联系人姓名
					count += iContactName.delete(contact.names);
				}
				else
				{
					//更新联系人姓名
					string id;
					id = contact.names.getId();
					if (id == null || id.Equals("0"))
					{
						// A name insert adds 1 to the count when the helper returns a non-null
						// result.
						if (iContactName.insert(rawId, contact.names, values) != null)
						{
							count++;
						}
					}
					else
					{
						count += iContactName.update(contact.names, values);
					}
				}
			}
			
			// The helpers return their own changed-row counts, which are added to the total.
			count += iContactNumber.bulkUpdate(rawId, contact.numbers, values);
			count += iContactEmail.bulkUpdate(rawId, contact.emails, values);
			count += iContactIm.bulkUpdate(rawId, contact.ims, values);
			count += iContactEvent.bulkUpdate(rawId, contact.events, values);
			count += iContactAddress.bulkUpdate(rawId, contact.addresses, values);
			count += iContactOrganization.bulkUpdate(rawId, contact.organizations, values);
			count += iContactGroup.bulkUpdate(rawId, contact.groupIds, values);
			count += iContactWebsite.bulkUpdate(rawId, contact.websites, values);
			count += iContactNickname.bulkUpdate(rawId, contact.nickNames, values);
			count += iContactNote.bulkUpdate(rawId, contact.notes, values);
			if(iContactSipAddress != null)
			{
				count += iContactSipAddress.bulkUpdate(rawId, contact.sipAddresses, values);
			}
			if (contact.icon != null)
			{
				if (contact.icon.data == null)
				{
					//删除联系人头像
					count += iContactIcon.delete(contact.icon);
				}
				else
				{
					//更新联系人头像
					string id = contact.icon.getId();
					if (id == null)
					{
						if (contact.icon != null && contact.icon.data != null)
						{
							Loger.Trace(string.Format("Contact {0} 'icon size: {1}", getFullName(contact), contact.icon.data.Length));
						}
						if (iContactIcon.insert(rawId, contact.icon, values) != null)
						{
							count++;
						}
					}
					else
					{
						if (contact.icon != null && contact.icon.data != null)
						{
							Loger.Trace(string.Format("Contact {0} 'icon size: {1}", getFullName(contact), contact.icon.data.Length));
						}

						// When the photo update changes 0 rows, for example because the stored row
						// is gone, the photo is inserted instead. A successful insert counts as 1.
						int ret = iContactIcon.update(contact.icon, values);
						if (ret == 0)
						{
							if (contact.icon != null && contact.icon.data != null)
							{
								Loger.Trace(string.Format("Contact {0} 'icon size: {1}", getFullName(contact), contact.icon.data.Length));
							}
							if (iContactIcon.insert(rawId, contact.icon, values) != null)
							{
								ret = 1;
							}
						}
						count += ret;
					}
				}
			}
			
			if (contact.names != null)
			{
				// Reads the name data row back by its id. Column 1 is data1, which for a
				// structured name row is the display name, so the object picks up the provider's
				// value.
				Android.Net.Uri dataUrl = ContentUris.WithAppendedId(Data.ContentUri, contact.names.getId_long());
				ICursor baseCursor = contentResolver.Query(dataUrl, Data_PROJECTION, null, null, null);
				if (baseCursor != null && baseCursor.MoveToFirst())
				{
					string base_displayName = baseCursor.GetString(1);
					contact.names.displayName = base_displayName;
				}
				if (baseCursor != null)
				{
                    baseCursor.Close();
                }
				baseCursor = null;
                //增加此处用来获取在只更新了表情详细中的名字时，需要刷新主表显示名的情况
            }
            else
            {
                // With no name on the contact, it takes data1 from the first data row returned for
                // this raw contact, whatever its mimetype, and creates a TPersonName to hold it.
                string raw_id_where = "raw_contact_id = " + contact.getId_long();
                ICursor baseCursor = contentResolver.Query(Data.ContentUri, Data_PROJECTION, raw_id_where, null, null);
                if (baseCursor != null && baseCursor.MoveToFirst())
                {
                    string base_displayName = baseCursor.GetString(1);
                    contact.names = new TPersonName();
                    contact.names.displayName = base_displayName;
                }
                if (baseCursor != null)
                {
                    baseCursor.Close();
                }
                baseCursor = null;
            }
			
			contact.state = EIState.update;
			return count;
		}
		
		/// <summary>
		/// Marks the raw contact deleted, then deletes all of its data rows. When no other raw
		/// contact under the same contact_id is still live, it also deletes the aggregate contact.
		/// It returns the sum of the affected-row counts, or 0 when the first update changed
		/// nothing.
		/// </summary>
		public int delete(TRawContact rawContact)
		{
			long rawId = rawContact.getId_long();
			
			Android.Net.Uri uri = ContentUris.WithAppendedId(RawContacts.ContentUri, rawId);
			ContentValues values = new ContentValues();
			// Setting deleted=1 makes every later query here leave the row out, since they all
			// filter on deleted.
			values.Put("deleted", 1);
			int count = contentResolver.Update(uri, values, null, null);
			// All further cleanup depends on the mark succeeding. When no row was updated, only
			// the state is changed.
			if (count > 0)
			{
				//删除联系人所有数据，如姓名，电话，邮箱，QQ等等
				count += contentResolver.Delete(Data.ContentUri, "raw_contact_id=" + rawId, null);
				//删除raw_contacts表中联系人
				string[] rawContactProjection = new string[] { "contact_id" };
				// The contact_id is read from the raw row after its data has been deleted, so the
				// sibling raw contacts can be checked.
				ICursor cursor = contentResolver.Query(uri, rawContactProjection, null, null, null);
				if (cursor != null && cursor.MoveToFirst())
				{
					long contact_id = cursor.GetLong(0);
					if (cursor != null)
					{
                        cursor.Close();
                    }
					string selection = "contact_id=" + contact_id;
					String[] deletedProjection = new String[] { "deleted" };
					cursor = contentResolver.Query(RawContacts.ContentUri, deletedProjection, selection, null, null);
					if (cursor != null && cursor.MoveToFirst())
					{
						//判断是否全部删除（有可能一人有多个联系人）
						bool allDeleted = false;
						// With more than one raw contact under this contact_id, finding any row
						// still at deleted=0 sets the flag and keeps the aggregate. With a single
						// row the flag stays false, so the aggregate is deleted.
						if (cursor.Count > 1)
						{
							do
							{
								if (cursor.GetInt(0) == 0)
								{
									allDeleted = true;
									break;
								}
							}
							while (cursor.MoveToNext());
						}
						if (cursor != null)
						{
                            cursor.Close();
                        }
						// The aggregate contact is deleted only when no live sibling was found.
						if (!allDeleted)
						{
							// The id is appended to Android.Provider.ContactsContract.Contacts.ContentUri.
							uri = ContentUris.WithAppendedId(Android.Provider.ContactsContract.Contacts.ContentUri, contact_id);
							count += contentResolver.Delete(uri, null, null);
						}
					}
				}
				if (cursor != null)
				{
                    cursor.Close();
                }
			}
			// The state is set to delete even when nothing was changed.
			rawContact.state = EIState.delete;
			return count;
		}

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="objContact">需要删除的联系人</param>
        /// <returns>成功数量</returns>
        public int BatchDeletes(List<TRawContact> objContact)
        {
			DateTime nowDate = DateTime.Now;
            try
            {
                // A null or empty list returns 0 before building any SQL.
                if (objContact == null || objContact.Count == 0)
                {
                    return 0;
                }
                string idString = "";
                foreach (var item in objContact)
                {
                    // Builds a comma-separated id list. For ids 5 and 9 this gives "5,9," and then
                    // "5,9" once the trailing comma is cut.
                    idString = idString + item.getId_long().ToString() + ",";
                }

                //删除多余的逗号
                idString = idString.Substring(0, idString.Length - 1);
                string id_where = "_id in (" + idString + ")";
                Android.Net.Uri deleteUri = RawContacts.ContentUri;
                // One Delete call removes every listed raw contact, and its row count is returned
                // directly.
                return contentResolver.Delete(deleteUri, id_where, null);
            }
            catch (Exception e)
            {
                Loger.Error(e);
            }

            // Because success returns earlier, this summary log runs only after an exception has
            // been caught, and 0 is then returned.
            Loger.Info(string.Format("Batch Delete Done! Count：{0} Time:{1}", objContact.Count, (DateTime.Now - nowDate).ToString()));

            return 0; 
        }

        /// <summary>
        /// 删除所有联系人，慎用！！！
        /// </summary>
        /// <returns></returns>
        public int deleteAll()
        {
            // Appends a caller_is_syncadapter query parameter to the raw contacts URI and deletes
            // every row with a positive _id. It returns the number of rows the provider reports.
            return contentResolver.Delete(Android.Net.Uri.Parse(RawContacts.ContentUri.ToString() + "?caller_is_syncadapter = true"), "_id > 0", null);
        }
	}
}
