/*
 * Copies Android contact data rows into item objects and writes them back through the platform
 * contacts provider. `TContactItem<T>` holds the shared logic, and each subclass supplies three
 * pieces: `fill` reads a cursor row into an item, `updateTo` turns an item into `ContentValues`,
 * and `getMimeType` names the row kind. The base class uses these to insert, update or delete rows
 * at once through the `ContentResolver`, or to queue the same changes as
 * `ContentProviderOperation`s for a later batch. Each item's `state` chooses which action
 * `bulkUpdate` takes, and a successful direct call records the new state on the item.
 * `LocalContactIcon` handles photo bytes on its own and shrinks large images first.
 * `LocalContactEvent` can convert event date strings for particular device models.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Database;
using Android.Provider;

namespace ZALRELIN.DeviceHelper.AndroidHelper
{
	public abstract class TContactItem<T> where T : IdItem
	{
		/// <summary>
		/// Set once by the constructor and used for every direct insert, update and delete.
		/// </summary>
		protected ContentResolver contentResolver;
		/// <summary>
		/// `minType` and `maxType` are the inclusive range of numeric type codes that subclass
		/// constructors accept; any other code is treated as a custom label.
		/// </summary>
		protected int maxType;
		protected int minType;

		public TContactItem(ContentResolver contentResolver)
		{
			this.contentResolver = contentResolver;
		}

		/// <summary>
		/// The cursor's projection must put `is_primary` at index 13 and `is_super_primary` at
		/// index 14, whatever the subclass reads at lower indexes.
		/// </summary>
		protected void fillPrimaryCols(ICursor cursor, PrimaryCols item)
		{
			item.is_primary = cursor.GetInt(13);
			item.is_super_primary = cursor.GetInt(14);
		}

		public abstract T fill(ICursor cursor, long data_id);

		protected void updatePrimaryColumns(PrimaryCols primary, ContentValues values)
		{
			int is_primary = primary.is_primary;
			values.Put("is_primary", primary.is_primary);
			int is_super_primary = primary.is_super_primary;
			values.Put("is_super_primary", primary.is_super_primary);
		}


		public abstract bool updateTo(T item, ContentValues values);
		public abstract String getMimeType();

		/// <summary>
		/// Returns 1 or 0 so that callers can add up how many fields have text.
		/// </summary>
		protected static int existData(String value)
		{
			if (!String.IsNullOrEmpty(value))
				return 1;
			return 0;

		}

		/// <summary>
		/// Returns false only for null, so nothing is written for that key. An empty string becomes
		/// an explicit SQL null, which clears the column. Values that are not string, int or long
		/// are skipped but still return true.
		/// </summary>
		protected bool updateColumn(ContentValues values, String key, Object value)
		{
			if (value != null)
			{
				if (value is String)
				{
					String a = (String)value;
					if (String.IsNullOrEmpty(a))
						values.PutNull(key);
					else
						values.Put(key, a);
				}
				else if (value is int)
				{
					values.Put(key, (int)value);
				}
				else if (value is long)
				{
					values.Put(key, (long)value);
				}
				return true;
			}
			return false;

		}

		/// <summary>
		/// A code inside `minType`..`maxType` is stored as its decimal text; anything else takes
		/// the label string from `replaceCol`. For phone numbers (range 1–20), code 2 becomes "2",
		/// while code 0 takes the text in column 3.
		/// </summary>
		protected void fillType(TypeItem item, ICursor cursor, int typeCol, int replaceCol)
		{
			int type = cursor.GetInt(typeCol);
			if (type >= minType && type <= maxType)
			{
				item.type = type + "";
			}
			else
			{
				item.type = cursor.GetString(replaceCol);
			}
		}

		protected void fillType(TypeCols item, ICursor cursor, int typeCol, int replaceCol)
		{
			int type = cursor.GetInt(typeCol);
			if (type >= minType && type <= maxType)
			{
				item.type = type + "";
			}
			else
			{
				item.type = cursor.GetString(replaceCol);
			}
		}

		/// <summary>
		/// Empty `type` leaves the type columns untouched. Numeric text in range is written as the
		/// code. Any other text is written as the label, with type 0.
		/// </summary>
		protected void updateType(TypeCols item, ContentValues values, String type, int custom, String label)
		{
			if (String.IsNullOrEmpty(item.type))
				return;

			int targetType = -1;
			if (Int32.TryParse(item.type, out targetType) && targetType >= minType && targetType <= maxType)
			{
				values.Put(type, targetType);
			}
			else
			{
				values.Put(type, 0);
				values.Put(label, item.type);
			}
		}


		/// <summary>
		/// Example for a phone: "3" writes data2=3. "Work line" writes data2=`custom` (0 for
		/// phones, -1 for IM) and data3="Work line".
		/// </summary>
		protected void updateType(TypeItem item, ContentValues values, String type, int custom, String label)
		{
			if (String.IsNullOrEmpty(item.type))
				return;

			int targetType = -1;
			if (Int32.TryParse(item.type, out targetType) && targetType >= minType && targetType <= maxType)
			{
				values.Put(type, targetType);
			}
			else
			{
				values.Put(type, custom);
				values.Put(label, item.type);
			}
		}

		private bool isMotorola()
		{
			return Android.OS.Build.Manufacturer.Equals("motorola", StringComparison.OrdinalIgnoreCase);
		}

		int getGroupRawid(String groupId)
		{
			return 0;
		}

		private void doSpecialForMotorola(long rawContactId, T item, ContentValues values)
		{
		}

		/// <summary>
		/// Reuses the caller's `ContentValues` by clearing it first. When `updateTo` returns false,
		/// nothing is inserted and null is returned.
		/// </summary>
		public Android.Net.Uri insert(long rawContactId, T item, ContentValues values)
		{
			values.Clear();
			values.Put("raw_contact_id", rawContactId);

			String mimetype = getMimeType();
			values.Put("mimetype", mimetype);

			if (!updateTo(item, values))
				return null;
			Android.Net.Uri url = contentResolver.Insert(ContactsContract.Data.ContentUri, values);
			if (url != null)
			{
				// `setId` moves the previous id into `oldId`, so the caller can still match the
				// item to the id it had before the insert.
				long id = Android.Content.ContentUris.ParseId(url);
				item.setId(id);
				item.state = EIState.insert;
			}

			return url;
		}

		/// <summary>
		/// Builds the same values as the direct insert but only queues the operation; the item's id
		/// and state stay as they are until the batch is applied elsewhere.
		/// </summary>
		public void insert(long rawContactId, T item, ContentValues values, List<ContentProviderOperation> ops)
		{
			values.Clear();
			values.Put("raw_contact_id", rawContactId);

			String mimetype = getMimeType();
			values.Put("mimetype", mimetype);

			if (!updateTo(item, values))
				return;
			ops.Add(ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri).WithValues(values).Build());
		}

		/// <summary>
		/// Counts only the items whose insert returned a URI. One `ContentValues` instance is
		/// shared by every insert. A null or empty list gives 0.
		/// </summary>
		public int bulkInsert(long rawContactId, List<T> items)
		{
			int iCount = 0;
			if (items == null || items.Count <= 0)
				return iCount;

			ContentValues values = new ContentValues();
			foreach (T item in items)
			{
				if (insert(rawContactId, item, values) != null)
					iCount++;
			}

			return iCount;
		}

		/// <summary>
		/// Like the single-item insert, values are cleared for each item and items rejected by
		/// updateTo are skipped.
		/// </summary>
		public void batchInsert(long rawContactId, List<T> items, List<ContentProviderOperation> ops, List<object> items2)
		{
			if (items == null || items.Count <= 0)
				return;

			ContentValues values = new ContentValues();
			String mimetype = getMimeType();

			foreach (T item in items)
			{
				values.Clear();
				values.Put("raw_contact_id", rawContactId);
				values.Put("mimetype", mimetype);
				if (!updateTo(item, values))
					continue;
				// The item is appended at the same moment as its operation, so `items2` and `ops`
				// grow in step and batch results can be paired with items by position.
				items2.Add(item);
				ops.Add(ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri).WithValues(values).Build());
			}
		}

		public void batchInsert(long rawContactId, T item, ContentValues values, List<ContentProviderOperation> ops, List<object> items2)
		{
			values.Clear();
			values.Put("raw_contact_id", rawContactId);

			String mimetype = getMimeType();
			values.Put("mimetype", mimetype);

			if (!updateTo(item, values))
				return;
			items2.Add(item);
			ops.Add(ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri).WithValues(values).Build());
		}

		/// <summary>
		/// Dispatches on each item's `state`: insert adds a row, update rewrites it by id and
		/// delete removes it. Items in any other state are skipped. The count adds up rows changed.
		/// </summary>
		public int bulkUpdate(long rawContactId, List<T> items, ContentValues values)
		{
			int iCount = 0;
			if (items == null || items.Count <= 0)
				return iCount;

			foreach (T item in items)
			{
				values.Clear();
				switch (item.state)
				{
					case EIState.insert:
						if (insert(rawContactId, item, values) != null)
							iCount++;
						break;
					case EIState.update:
						iCount += update(item, values);
						break;
					case EIState.delete:
						iCount += delete(item);
						break;
				}
			}
			return iCount;
		}

		/// <summary>
		/// Queues operations instead of running them, with the same dispatch on `state` as the
		/// counting overload.
		/// </summary>
		public void bulkUpdate(long rawContactId, List<T> items, ContentValues values, List<ContentProviderOperation> ops)
		{
			if (items == null || items.Count <= 0)
				return;

			foreach (T item in items)
			{
				values.Clear();
				switch (item.state)
				{
					case EIState.insert:
						insert(rawContactId, item, values, ops);
						break;
					case EIState.update:
						update(item, values, ops);
						break;
					case EIState.delete:
						delete(item, ops);
						break;
				}
			}
		}

		public int update(T item, ContentValues values)
		{
			values.Clear();
			// The result of `updateTo` is not checked here, so an item that would be refused on
			// insert still produces an update.
			updateTo(item, values);

			// `getId_long` yields -1 for an id that cannot be parsed, which points at a data row
			// that does not exist.
			Android.Net.Uri dataUri = Android.Content.ContentUris.WithAppendedId(ContactsContract.Data.ContentUri, item.getId_long());
			int result = contentResolver.Update(dataUri, values, null, null);
			if (result > 0)
			{
				item.state = EIState.update;
			}
			return result;
		}

		public void update(T item, ContentValues values, List<ContentProviderOperation> ops)
		{
			values.Clear();
			updateTo(item, values);

			Android.Net.Uri dataUri = Android.Content.ContentUris.WithAppendedId(ContactsContract.Data.ContentUri, item.getId_long());
			ops.Add(ContentProviderOperation.NewUpdate(dataUri).WithValues(values).Build());
		}

		/// <summary>
		/// Only items with an id are deleted. `state` is set to delete only when the provider
		/// reports at least one row removed.
		/// </summary>
		public int delete(T item)
		{
			int result = 0;
			if (item.getId() != null)
			{
				Android.Net.Uri dataUri = Android.Content.ContentUris.WithAppendedId(ContactsContract.Data.ContentUri, item.getId_long());
				result = contentResolver.Delete(dataUri, null, null);
				if (result > 0)
				{
					item.state = EIState.delete;
				}
			}
			return result;
		}

		public void delete(T item, List<ContentProviderOperation> ops)
		{
			if (item.getId() != null)
			{
				Android.Net.Uri dataUri = Android.Content.ContentUris.WithAppendedId(ContactsContract.Data.ContentUri, item.getId_long());
				ops.Add(ContentProviderOperation.NewDelete(dataUri).Build());
			}
		}

		/// <summary>
		/// A linear search over the dictionary's values. When no entry matches, the default pair
		/// (0, null) is returned.
		/// </summary>
		protected KeyValuePair<int, String> findType(Dictionary<int, String> typeList, String value)
		{
			foreach (KeyValuePair<int, String> item in typeList)
			{
				if (item.Value.Equals(value))
					return item;
			}

			return new KeyValuePair<int, String>();
		}
	}

	public class LocalContactName : TContactItem<TPersonName>
	{

		public LocalContactName(ContentResolver contentResolver)
			: base(contentResolver)
		{
		}

		/// <summary>
		/// The cursor is expected to hold the structured-name fields at indexes 1–9, in the order
		/// read below.
		/// </summary>
		public override TPersonName fill(ICursor cursor, long data_id)
		{
			TPersonName item = new TPersonName();
			item.setId(data_id);

			fillPrimaryCols(cursor, item);
			// COLUMN_DISPLAY_NAME
			item.displayName = cursor.GetString(1);
			// COLUMN_GIVEN_NAME,
			item.givenName = cursor.GetString(2);
			// COLUMN_FAMILY_NAME,
			item.familyName = cursor.GetString(3);
			// COLUMN_PREFIX,
			item.prefix = cursor.GetString(4);
			//COLUMN_MIDDLE_NAME,
			item.middleName = cursor.GetString(5);
			// COLUMN_SUFFIX,
			item.suffix = cursor.GetString(6);
			// COLUMN_PHONETIC_GIVEN_NAME,
			item.phoneticGiven = cursor.GetString(7);
			// COLUMN_PHONETIC_MIDDLE_NAME,
			item.phoneticMiddle = cursor.GetString(8);
			// COLUMN_PHONETIC_FAMILY_NAME,		
			item.phoneticFamily = cursor.GetString(9);

			return item;
		}

		/// <summary>
		/// Always returns true, so even a name with no fields is inserted. The data1..data9 keys
		/// follow the same order as the cursor indexes used in `fill`.
		/// </summary>
		public override bool updateTo(TPersonName item, ContentValues values)
		{
			updatePrimaryColumns(item, values);
			updateColumn(values, "data1", item.displayName);
			updateColumn(values, "data2", item.givenName);
			updateColumn(values, "data3", item.familyName);
			updateColumn(values, "data4", item.prefix);
			updateColumn(values, "data5", item.middleName);
			updateColumn(values, "data6", item.suffix);
			updateColumn(values, "data7", item.phoneticGiven);
			updateColumn(values, "data8", item.phoneticMiddle);
			updateColumn(values, "data9", item.phoneticFamily);
			return true;
		}

		public override String getMimeType()
		{
			return "vnd.android.cursor.item/name";
		}

		/// <summary>
		/// Only the given and family names count. A name with just a display name or prefix is
		/// still reported as empty.
		/// </summary>
		public bool isEmptyName(TPersonName item)
		{
			int count = existData(item.givenName) + existData(item.familyName);
			return count == 0;
		}
	}

	/// <summary>
	/// Manages contact photo rows directly rather than through `TContactItem`, because the value is
	/// raw image bytes in data15.
	/// </summary>
	public class LocalContactIcon
	{
		ContentResolver contentResolver;

		public LocalContactIcon(ContentResolver contentResolver)
		{
			this.contentResolver = contentResolver;
		}

		public Android.Net.Uri insert(long rawContactId, TPersonIcon item, ContentValues values)
		{
			Android.Net.Uri url = null;
			if (item != null && item.data != null)
			{
				values.Clear();
				values.Put("raw_contact_id", rawContactId);
				values.Put("mimetype", ContactsContract.CommonDataKinds.Photo.ContentItemType);
				// Each inserted photo is marked super-primary, making it the contact's default
				// photo.
				values.Put("is_super_primary", 1);
				// Images larger than 524288 bytes (512 KiB) are replaced by the output of
				// `CompressBitmap` before being stored, and the item itself keeps the replaced
				// bytes.
				if (item.data.Length > 524288)
				{
					item.data = LocalContactManager.CompressBitmap(item.data, 10);
				}
				values.Put("data15", item.data);

				url = contentResolver.Insert(ContactsContract.Data.ContentUri, values);
				if (url != null)
				{
					long id = Android.Content.ContentUris.ParseId(url);
					item.setId(id);
					item.state = EIState.insert;
				}
			}
			return url;
		}

		/** only for new one */
		internal void insert(long rawContactId, TPersonIcon item, ContentValues values, List<ContentProviderOperation> ops, List<ContentProviderOperation> bigOps)
		{
			if (item != null && item.data != null)
			{
				values.Clear();
				values.Put("raw_contact_id", rawContactId);
				values.Put("mimetype", ContactsContract.CommonDataKinds.Photo.ContentItemType);
				values.Put("is_super_primary", 1);

				if (item.data.Length > 524288)
				{
					item.data = LocalContactManager.CompressBitmap(item.data, 10);
				}
				values.Put("data15", item.data);

				// Operations that carry photo bytes go into `bigOps`, so the caller can submit
				// them apart from the smaller operations in `ops`.
				if (item.data != null)
					bigOps.Add(ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri).WithValues(values).Build());
				else
					ops.Add(ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri).WithValues(values).Build());
			}
		}

		/// <summary>
		/// Rewrites only data15 of the existing photo row that the item's id names; an item without
		/// an id changes nothing and returns 0.
		/// </summary>
		public int update(TPersonIcon item, ContentValues values)
		{
			int result = 0;
			if (item != null && item.getId() != null)
			{
				long photoid = item.getId_long();
				Android.Net.Uri dataUri = Android.Content.ContentUris.WithAppendedId(ContactsContract.Data.ContentUri, photoid);

				values.Clear();
				if (item.data != null && item.data.Length > 524288)
				{
					item.data = LocalContactManager.CompressBitmap(item.data, 10);
				}
				values.Put("data15", item.data);

				result = contentResolver.Update(dataUri, values, null, null);
				if (result > 0)
				{
					item.state = EIState.update;
				}
			}
			return result;
		}

		internal void update(TPersonIcon item, ContentValues values, List<ContentProviderOperation> ops, List<ContentProviderOperation> bigOps)
		{
			if (item != null && item.getId() != null)
			{
				long photoid = item.getId_long();
				Android.Net.Uri dataUri = Android.Content.ContentUris.WithAppendedId(ContactsContract.Data.ContentUri, photoid);

				values.Clear();
				if (item.data != null && item.data.Length > 524288)
				{
					item.data = LocalContactManager.CompressBitmap(item.data, 10);
				}
				values.Put("data15", item.data);

				// The same split as insert: operations carrying bytes go to `bigOps`, others to
				// `ops`.
				if (item.data != null)
					bigOps.Add(ContentProviderOperation.NewUpdate(dataUri).WithValues(values).Build());
				else
					ops.Add(ContentProviderOperation.NewUpdate(dataUri).WithValues(values).Build());
			}
		}

		/// <summary>
		/// When the provider removes no row, the method still reports 1 and marks the item deleted,
		/// so a photo that is already gone counts as a successful delete.
		/// </summary>
		public int delete(TPersonIcon item)
		{
			int result = 0;
			if (item != null && item.getId() != null)
			{
				long photoid = item.getId_long();
				Android.Net.Uri dataUri = Android.Content.ContentUris.WithAppendedId(ContactsContract.Data.ContentUri, photoid);
				result = contentResolver.Delete(dataUri, null, null);
				if (result > 0)
				{
					item.state = EIState.delete;
				}
				else if (result == 0)
				{
					result = 1;
					item.state = EIState.delete;
				}
			}
			return result;
		}

		public void delete(TPersonIcon item, List<ContentProviderOperation> ops)
		{
			if (item != null && item.getId() != null)
			{
				long photoid = item.getId_long();
				Android.Net.Uri dataUri = Android.Content.ContentUris.WithAppendedId(ContactsContract.Data.ContentUri, photoid);
				ops.Add(ContentProviderOperation.NewDelete(dataUri).Build());
			}
		}
	}


	//手机
	public class LocalContactNumber : TContactItem<TypeItem>
	{
		/// <summary>
		/// Phone type codes from 1 to 20 are kept as numbers; any other code is carried as the
		/// label text.
		/// </summary>
		public LocalContactNumber(ContentResolver contentResolver)
			: base(contentResolver)
		{
			minType = 1;
			maxType = 20;
		}

		public override TypeItem fill(ICursor cursor, long data_id)
		{
			TypeItem item = new TypeItem();
			item.setId(data_id);

			fillPrimaryCols(cursor, item);
			item.value = cursor.GetString(1);//号码本身
			fillType(item, cursor, 2, 3);

			return item;
		}

		public override bool updateTo(TypeItem item, ContentValues values)
		{
			updatePrimaryColumns(item, values);
			updateColumn(values, "data1", item.value);
			updateType(item, values, "data2", 0, "data3");
			// Only numbers with text are accepted, so the insert paths skip empty numbers.
			return (item.value != null && item.value.Length > 0);
		}

		public override String getMimeType()
		{
			return "vnd.android.cursor.item/phone_v2";
		}
	}

	//邮箱
	public class LocalContactEmail : TContactItem<TypeItem>
	{
		/// <summary>
		/// Email type codes 1–4 are numeric; everything else is a label.
		/// </summary>
		public LocalContactEmail(ContentResolver contentResolver)
			: base(contentResolver)
		{
			minType = 1;
			maxType = 4;
		}

		public override TypeItem fill(ICursor cursor, long data_id)
		{
			TypeItem item = new TypeItem();
			item.setId(data_id);

			fillPrimaryCols(cursor, item);
			// CommonDataKinds.Email.ADDRESS 
			item.value = cursor.GetString(1);
			fillType(item, cursor, 2, 3);

			return item;
		}

		public override bool updateTo(TypeItem item, ContentValues values)
		{
			updatePrimaryColumns(item, values);
			updateColumn(values, "data1", item.value);
			updateType(item, values, "data2", 0, "data3");
			// Addresses with no text are refused for insertion.
			return (item.value != null && item.value.Length > 0);
		}

		public override String getMimeType()
		{
			return "vnd.android.cursor.item/email_v2";
		}
	}

	//即时通讯 
	public class LocalContactIm : TContactItem<TypeItem>
	{
		/// <summary>
		/// Here the type range 0–8 applies to the IM protocol columns rather than to data2.
		/// </summary>
		public LocalContactIm(ContentResolver contentResolver)
			: base(contentResolver)
		{
			minType = 0;
			maxType = 8;
		}

		public override TypeItem fill(ICursor cursor, long data_id)
		{
			TypeItem item = new TypeItem();
			item.setId(data_id);

			fillPrimaryCols(cursor, item);
			item.value = cursor.GetString(1);
			// The protocol is read from index 5 and its custom name from index 6, instead of the 2
			// and 3 used by the other kinds.
			fillType(item, cursor, 5, 6);

			return item;
		}

		public override bool updateTo(TypeItem item, ContentValues values)
		{
			updatePrimaryColumns(item, values);
			updateColumn(values, "data1", item.value);
			// Unknown protocol text is written with code -1 and the text in data6.
			updateType(item, values, "data5", -1, "data6");
			return (item.value != null && item.value.Length > 0);
		}

		public override String getMimeType()
		{
			return "vnd.android.cursor.item/im";
		}
	}

	/// <summary>
	/// The base conversion returns the value unchanged. Subclasses reshape event date strings when
	/// reading (`toValue`) and writing (`fromValue`), and the constants are the maker and model
	/// names that pick a subclass.
	/// </summary>
	public class IEventSpecialModel
	{

		public const String MOTOROLA_MANUFACTURER = "motorola";
		public const String MB525_MODEL = "MB525";
		public const String ME722_MODEL = "ME722";
		public const String ZTE_MANUFACTURER = "ZTE";
		public const String V880_MODEL = "V880";

		public virtual String toValue(String value)
		{
			return value;
		}

		public virtual String fromValue(String value)
		{

			return value;
		}
	}

	//事件：纪念日等
	public class LocalContactEvent : TContactItem<TypeItem>
	{
		/// <summary>
		/// Stays null unless `checkSpecialModel` picks a converter. While it is null, event values
		/// pass through unchanged.
		/// </summary>
		IEventSpecialModel specialModel;

		public const int TYPE_ANNIVERSARY = 1;
		public const int TYPE_OTHER = 2;
		public const int TYPE_BIRTHDAY = 3;



		/// <summary>
		/// Motorola MB525 or ME722 devices get the `MB525` converter. ZTE devices whose upper-cased
		/// model ends in "V880", such as "zte-v880", get the `V880` converter. Returns whether a
		/// converter was chosen.
		/// </summary>
		bool checkSpecialModel()
		{

			String mf = Android.OS.Build.Manufacturer;
			if (IEventSpecialModel.MOTOROLA_MANUFACTURER.Equals(mf, StringComparison.OrdinalIgnoreCase))
			{
				String model = Android.OS.Build.Model;
				if (IEventSpecialModel.MB525_MODEL.Equals(model, StringComparison.OrdinalIgnoreCase)
						|| IEventSpecialModel.ME722_MODEL.Equals(model, StringComparison.OrdinalIgnoreCase))
				{
					specialModel = new MB525();
				}
			}
			else if (IEventSpecialModel.ZTE_MANUFACTURER.Equals(mf, StringComparison.OrdinalIgnoreCase))
			{
				String model = Android.OS.Build.Model;
				if (model != null && model.ToUpper().EndsWith(IEventSpecialModel.V880_MODEL))
				{
					specialModel = new V880();
				}
			}
			return specialModel != null;
		}

		public LocalContactEvent(ContentResolver contentResolver)
			: base(contentResolver)
		{
			minType = 1;
			maxType = 3;
		}

		public override TypeItem fill(ICursor cursor, long data_id)
		{
			TypeItem item = new TypeItem();
			item.setId(data_id);


			item.value = cursor.GetString(1);
			if (specialModel != null)
			{
				item.value = specialModel.toValue(item.value);
			}
			// Primary flags are not read from the cursor but derived from the event type: a
			// birthday is both primary and super-primary, an anniversary only primary.
			int iType = cursor.GetInt(2);
			if (iType == TYPE_BIRTHDAY)
			{
				item.is_primary = 1;
				item.is_super_primary = 1;
			}
			else if (iType == TYPE_ANNIVERSARY)
			{
				item.is_primary = 1;
			}

			if (iType >= minType && iType <= maxType)
				item.type = iType + "";
			else
				item.type = cursor.GetString(3);
			return item;
		}

		public override bool updateTo(TypeItem item, ContentValues values)
		{
			updatePrimaryColumns(item, values);

			// The conversion is written back into `item.value`, so the item holds the device
			// format after this call.
			if (specialModel != null)
			{
				item.value = specialModel.fromValue(item.value);
			}

			updateColumn(values, "data1", item.value);
			updateType(item, values, "data2", 0, "data3");
			// Always returns true, so events are inserted even without a date value.
			return true;
		}

		public override String getMimeType()
		{
			return "vnd.android.cursor.item/contact_event";
		}

		/// <summary>
		/// True only when the type text parses as 3, the birthday code; a custom label or empty
		/// type gives false.
		/// </summary>
		public bool isBirthday(TypeItem item)
		{
			if (String.IsNullOrEmpty(item.type))
				return false;

			int targetType = -1;
			if (Int32.TryParse(item.type, out targetType) && targetType >= minType && targetType <= maxType && (targetType == TYPE_BIRTHDAY))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// On these devices the stored event value is a millisecond count. `toValue` formats it as
		/// yyyy-MM-dd in GMT, and `fromValue` parses that form back into milliseconds.
		/// </summary>
		private class MB525 : IEventSpecialModel
		{
			Android.Icu.Text.SimpleDateFormat formatter;

			public MB525()
			{// GMT
				formatter = new Android.Icu.Text.SimpleDateFormat("yyyy-MM-dd");
				formatter.TimeZone = Android.Icu.Util.TimeZone.GetTimeZone("GMT");
			}

			public override String toValue(String lValue)
			{
				try
				{
					if (lValue != null)
					{
						// Any failure, including text that is not a number, leaves the original
						// value, because every exception is caught.
						Java.Util.Date date = new Java.Util.Date(Int64.Parse(lValue));
						lValue = formatter.Format(date);
					}
				}
				catch (Exception)
				{
				}
				return lValue;
			}

			public override String fromValue(String lValue)
			{
				try
				{
					lValue = formatter.Parse(lValue).Time + "";
				}
				catch (Java.Text.ParseException)
				{
				}
				return lValue;
			}

		}

		/// <summary>
		/// Reading normalizes the value through a yyyy-MM-dd parse and format. Writing also appends
		/// midnight UTC, so a yyyy-MM-dd value is stored as that value followed by
		/// "T00:00:00.000Z".
		/// </summary>
		private class V880 : IEventSpecialModel
		{
			Android.Icu.Text.SimpleDateFormat formatter;
			const String Time_End = "T00:00:00.000Z";

			public V880()
			{
				formatter = new Android.Icu.Text.SimpleDateFormat("yyyy-MM-dd");
			}

			public override String toValue(String lValue)
			{
				if (lValue != null)
				{
					try
					{
						Java.Util.Date date = formatter.Parse(lValue);
						lValue = formatter.Format(date);
					}
					catch (Java.Text.ParseException)
					{
					}
				}
				return lValue;
			}

			public override String fromValue(String lValue)
			{
				if (lValue != null)
				{
					try
					{
						Java.Util.Date date = formatter.Parse(lValue);
						lValue = formatter.Format(date);
						// Text that does not parse is returned unchanged, without the suffix.
						lValue += Time_End;
					}
					catch (Java.Text.ParseException)
					{
					}
				}
				return lValue;
			}

		}
	}
}
