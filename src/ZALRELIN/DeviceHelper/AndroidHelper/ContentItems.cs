/*
 * Holds the contact data items that are moved between the device and a remote side, with each
 * item's id and change state. `IdItem` tracks the current id, the previous id and a state that
 * either comes from a one-character prefix or is set after a provider call. `PrimaryCols` adds
 * primary flags and converts them to and from a 0–2 count. `TRawContact` groups all of a contact's
 * items and can build a sparse copy that carries only the ids of inserted or deleted items.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Provider;
using Android.Database;
using Android.Net;

namespace ZALRELIN.DeviceHelper.AndroidHelper
{
	public abstract class IdItem
	{
		/// <summary>
		/// `id` is the current identifier as text, and `oldId` keeps the value `id` had before the
		/// last `setId(long)` call.
		/// </summary>
		public String id;
		public String oldId;
		public EIState state;

		const char C_InsertId = '+';
		const char C_DeleteId = '-';
		const char C_UpdateId = '=';

		public const String C_ClearText = ".";

		public String getOldId()
		{
			return oldId;
		}

		/// <summary>
		/// Returns -1 when `id` is null or not a number, because every exception from parsing is
		/// caught.
		/// </summary>
		public long getId_long()
		{
			try
			{
				return Int64.Parse(id);
			}
			catch (Exception)
			{
				return -1;
			}
		}

		public String getId()
		{
			return id;
		}

		public void setId(long long_id)
		{
			oldId = id;
			this.id = long_id + "";
		}

		/// <summary>
		/// Unlike the long overload, this leaves `oldId` unchanged.
		/// </summary>
		public void setId(String id_fromPC)
		{
			this.id = id_fromPC;

			var dummyState = state; //only for compile warning
		}

		/// <summary>
		/// Only the first character matters: '+' means insert, '=' means update and '-' means
		/// delete, so "+abc" gives insert. Any other character leaves `state` unchanged.
		/// </summary>
		public void setState(String state_fromPC)
		{
			if (state_fromPC != null && state_fromPC.Length > 0)
			{
				switch (state_fromPC[0])
				{
					case C_InsertId:
						state = EIState.insert;
						break;
					case C_UpdateId:
						state = EIState.update;
						break;
					case C_DeleteId:
						state = EIState.delete;
						break;
				}
			}

			// A state of `usingOld`, whether set before or left by the switch, always ends up as
			// update.
			if (state == EIState.usingOld)
				state = EIState.update;
		}

		/// <summary>
		/// Distinguishes an explicit empty string (true) from null (false), so that an empty string
		/// can mean clearing a value while null means the value was not given.
		/// </summary>
		protected bool isEmptyData(String value)
		{
			return (value != null && value.Length == 0);
		}
	}

	public abstract class SyncCols : IdItem
	{
		public String account_name;
		public String account_type;
		public String source_id;
		public String version;
		public String dirty;
	}

	public abstract class PrimaryCols : IdItem
	{
		public int is_primary;
		public int is_super_primary;

		/// <summary>
		/// Orders first by `is_primary`, then by `is_super_primary`. For example, (1,0) against
		/// (1,1) gives -1.
		/// </summary>
		public static int comparePrimary(PrimaryCols a, PrimaryCols b)
		{
			int a_is_primary = a.is_primary;
			int b_is_primary = b.is_primary;
			if (a_is_primary > b_is_primary)
				return 1;
			if (a_is_primary < b_is_primary)
				return -1;

			int a_is_super_primary = a.is_super_primary;
			int b_is_super_primary = b.is_super_primary;
			if (a_is_super_primary > b_is_super_primary)
				return 1;
			if (a_is_super_primary < b_is_super_primary)
				return -1;

			return 0;
		}

		/// <summary>
		/// Adds the two flags and clamps the sum to 0..2, so (1,1) gives "2".
		/// </summary>
		public String getPrimary()
		{
			int primary_count = is_primary + is_super_primary;
			if (primary_count > 2)
				primary_count = 2;
			else if (primary_count < 0)
				primary_count = 0;
			return primary_count + "";
		}

		/// <summary>
		/// Reverses `getPrimary`: "2" sets both flags and "1" sets only `is_primary`. Values of 0
		/// or less, and text that is not a number, leave the flags as they were rather than
		/// clearing them.
		/// </summary>
		public void setPrimary(String primary)
		{
			try
			{
				if (primary != null)
				{
					int primary_count = Convert.ToInt32(primary);
					if (primary_count >= 1)
					{
						is_primary = 1;
						if (primary_count >= 2)
							is_super_primary = 1;
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}

	public class SingleItem : PrimaryCols
	{
		public String value;
	}

	public class TypeItem : PrimaryCols
	{
		public String type;
		public String value;
	}

	public class TPersonName : PrimaryCols
	{
		public String familyName;
		public String middleName;
		public String givenName;
		public String prefix;
		public String displayName;
		public String suffix;
		public String phoneticFamily;
		public String phoneticMiddle;
		public String phoneticGiven;
	}

	public class TPersonIcon : PrimaryCols
	{
		public byte[] data;

		public String toBase64()
		{
			if (data != null && data.Length != 0)
				return Convert.ToBase64String(data);
			return null;
		}

		public void fromBase64(String base64)
		{
			// An empty string drops the photo and marks the item for deletion. Null leaves the
			// data and state unchanged.
			if (isEmptyData(base64))
			{
				data = null;
				state = EIState.delete;
				return;
			}

			if (base64 != null && base64.Length > 0)
			{
				data = Convert.FromBase64String(base64);
			}
		}
	}

	public abstract class TypeCols : PrimaryCols
	{
		public String type;
	}

	public class TAddress : TypeCols
	{
		public String street;
		public String city;
		public String region;
		public String country;
		public String formattedAddress;
		public String postcode;
		public String pobox;
		public String neighborhood;
	}

	public class TOrganization : TypeCols
	{
		public String company;
		public String title;
		public String department;
		public String jobDescription;
		public String symbol;
		public String phoneticName;
		public String officeLocation;
	}

	public class TRawContact : SyncCols
	{
		public String contact_id;
		public String starred;
		public String custom_ringtone;

		public TPersonName names;
		public TPersonIcon icon;
		public List<TypeItem> numbers;
		public List<TypeItem> emails;
		public List<TypeItem> ims;
		public List<TypeItem> events;
		public List<TAddress> addresses;
		public List<TOrganization> organizations;
		public List<SingleItem> sipAddresses;
		public List<SingleItem> groupIds;
		public List<SingleItem> websites;
		public List<SingleItem> nickNames;
		public List<SingleItem> notes;

		/// <summary>
		/// Creates the list when it is null, so the caller must store the returned list.
		/// </summary>
		public List<T> addItem<T>(List<T> items, T item)
		{
			if (items == null)
				items = new List<T>();
			items.Add(item);
			return items;
		}

		/// <summary>
		/// A reference-type counter so that every `cloneInsertItem` call adds to the same total.
		/// </summary>
		class CloneRecord
		{
			public int iCount;
		}

		private List<T> cloneInsertItem<T>(List<T> items, List<T> cloneItems, CloneRecord record) where T : IdItem
		{
			if (items == null)
				return cloneItems;

			int iType = 0;
			foreach (T physicalItem in items)
			{
				// The concrete type is chosen once, from the first element, and reused for the
				// rest of the list. If the first element is of an unrecognized type, the loop
				// stops and nothing is cloned.
				if (iType == 0)
				{
					if (physicalItem is TypeItem)
						iType = 1;
					else if (physicalItem is SingleItem)
						iType = 2;
					else if (physicalItem is TAddress)
						iType = 3;
					else if (physicalItem is TOrganization)
						iType = 4;
					else
						break;
				}

				// Only inserted items are copied, and only their `id` and `oldId`; the values and
				// types are left out.
				if (physicalItem.state == EIState.insert)
				{
					Object obj = null;
					switch (iType)
					{
						case 1:
							obj = new TypeItem();
							break;
						case 2:
							obj = new SingleItem();
							break;
						case 3:
							obj = new TAddress();
							break;
						case 4:
							obj = new TOrganization();
							break;
					}

					T item = obj as T;
					if (item != null)
					{
						item.oldId = physicalItem.oldId;
						item.id = physicalItem.id;
						if (cloneItems == null)
							cloneItems = new List<T>();
						cloneItems.Add(item);
						record.iCount++;
					}
				}
			}

			return cloneItems;
		}

		//删除 和 更新时直接保存，只有插入时记录区分C_One 和 C_ALL的时候需要clone出来
		public TRawContact cloneItemIds()
		{
			// Builds a copy holding just the ids produced by inserts, along with removal markers
			// and account fields. The copy is returned only if something was counted, and null
			// otherwise.
			TRawContact copy = new TRawContact();
			CloneRecord record = new CloneRecord();
			record.iCount = 0;

			if (state == EIState.insert)
			{
				copy.oldId = oldId;
				copy.id = id;
				copy.state = state;
				record.iCount++;
			}

			if (names != null)
			{
				switch (names.state)
				{
					case EIState.insert:
						copy.names = new TPersonName();
						if (names.displayName != null)
							copy.names.displayName = names.displayName;
						copy.names.id = names.id;
						record.iCount++;
						break;
					case EIState.delete:
						copy.names = new TPersonName();
						// A deleted name or icon is marked with the "." id instead of a real id.
						copy.names.id = TRawContact.C_ClearText;
						record.iCount++;
						break;
				}
			}

			if (icon != null)
			{
				switch (icon.state)
				{
					case EIState.insert:
						copy.icon = new TPersonIcon();
						copy.icon.id = icon.id;
						record.iCount++;
						break;
					case EIState.delete:
						copy.icon = new TPersonIcon();
						copy.icon.id = TRawContact.C_ClearText;
						record.iCount++;
						break;
				}
			}

			copy.numbers = cloneInsertItem<TypeItem>(numbers, copy.numbers, record);
			copy.emails = cloneInsertItem<TypeItem>(emails, copy.emails, record);
			copy.ims = cloneInsertItem<TypeItem>(ims, copy.ims, record);
			copy.events = cloneInsertItem<TypeItem>(events, copy.events, record);
			copy.addresses = cloneInsertItem<TAddress>(addresses, copy.addresses, record);
			copy.organizations = cloneInsertItem<TOrganization>(organizations, copy.organizations, record);
			copy.sipAddresses = cloneInsertItem<SingleItem>(sipAddresses, copy.sipAddresses, record);
			copy.groupIds = cloneInsertItem<SingleItem>(groupIds, copy.groupIds, record);
			copy.websites = cloneInsertItem<SingleItem>(websites, copy.websites, record);
			copy.nickNames = cloneInsertItem<SingleItem>(nickNames, copy.nickNames, record);
			copy.notes = cloneInsertItem<SingleItem>(notes, copy.notes, record);

			// Account fields are copied but not counted, so on their own they do not make the
			// method return a copy.
			if (account_name != null)
				copy.account_name = account_name;
			if (account_type != null)
				copy.account_type = account_type;

			// An updated contact always yields a copy, carrying its id and, when present, the
			// display name.
			if (state == EIState.update)
			{
				copy.id = id;
				record.iCount++;
				if (names != null && names.displayName != null)
				{
					if (copy.names == null)
						copy.names = new TPersonName();
					copy.names.displayName = names.displayName;
				}
			}

			if (record.iCount > 0)
				return copy;
			return null;
		}
	}
}
