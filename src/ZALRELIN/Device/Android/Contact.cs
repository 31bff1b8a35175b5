/*
 * Models one Android contact for device sync as a ContactRecord with the scalar fields plus eleven
 * typed lists of sub-properties (phones, emails, groups, addresses and so on). Each list entry
 * carries its own record and change state. A contact is filled either from a protocol ContactNode
 * or from a helper TRawContact, and edits to any list reach the contact through the ItemChanged
 * hook. Save picks a local ContactSaveTask or an IQ packet task by connection type. Their
 * callbacks copy device-assigned ids over the random temporary ids, then accept or reject pending
 * changes; ToNode and Serialize turn the current state back into a ContactNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
	using ContactNode = Protocols.Packets.ContactResponse.ContactNode;
	using ContactXmlQuery = Protocols.Packets.ContactXmlQuery;

	using ZALRELIN.DeviceHelper;
	using DateTime = System.DateTime;

	/// <summary>
	/// Change tracking comes from DataItem. Record holds the current values, and ItemState decides
	/// whether Save and ToNode treat the contact as an add, an update or a remove.
	/// </summary>
	internal class Contact : DataItem<Contact.ContactRecord>,
		IContact, IMobileItemSync
	{
		/// <summary>
		/// Manager this contact belongs to. Through it the contact reaches the device connection
		/// and session, the shared label registry fed by CheckAdd, and the group list that
		/// GroupProperty.Name searches.
		/// </summary>
		private ContactManager owner;

		/// <summary>
		/// Each list is created in the constructor and subscribed by HookSubChanged. Any code that
		/// swaps a list, as Clone does, must hook the new instance, or edits to it will not reach
		/// SubItemChanged.
		/// </summary>
		private GroupPropertyList groups;
		private NormalPropertyList emails;
		private NormalPropertyList numbers;
		private IMPropertyList ims;
		private NormalPropertyList sip;
		private AddressPropertyList addresses;
		private OrganizationPropertyList organizations;
		private DatePropertyList dates;
		private NormalPropertyList websites;
		private StringPropertyList nicknames;
		private StringPropertyList notes;

		/// <summary>
		/// The lists are handed out through their interfaces and edited in place by callers;
		/// SubItemChanged turns those edits into a Modified state on the contact.
		/// </summary>
		public ZALRELIN.Device.IContactGroupPropertyList Groups
		{
			get { return groups; }
		}

		public ZALRELIN.Device.IContactNormalPropertyList Emails
		{
			get { return emails; }
		}

		public ZALRELIN.Device.IContactNormalPropertyList PhoneNumbers
		{
			get { return numbers; }
		}

		public ZALRELIN.Device.IContactIMPropertyList IMAddresses
		{
			get { return ims; }
		}

		public ZALRELIN.Device.IContactAddressPropertyList Addresses
		{
			get { return addresses; }
		}

		public ZALRELIN.Device.IContactOrganizationPropertyList Organizations
		{
			get { return organizations; }
		}

		public ZALRELIN.Device.IContactNormalPropertyList Websites
		{
			get { return websites; }
		}

		public ZALRELIN.Device.IContactStringPropertyList NickNames
		{
			get { return nicknames; }
		}

		public ZALRELIN.Device.IContactStringPropertyList Notes
		{
			get { return notes; }
		}

		public ZALRELIN.Device.IContactDatePropertyList Dates
		{
			get { return dates; }
		}

		public ZALRELIN.Device.IContactNormalPropertyList Sips
		{
			get { return sip; }
		}

		/// <summary>
		/// Base constructor that every other path chains to. It creates all eleven empty lists and
		/// subscribes to them, so Record and the lists exist before the loading constructors fill
		/// them.
		/// </summary>
		internal Contact(ContactManager owner)
		{
			this.owner = owner;

			groups = new GroupPropertyList(this);
			emails = new NormalPropertyList();
			numbers = new NormalPropertyList();
			ims = new IMPropertyList();
			sip = new NormalPropertyList();
			addresses = new AddressPropertyList();
			organizations = new OrganizationPropertyList();
			websites = new NormalPropertyList();
			nicknames = new StringPropertyList();
			notes = new StringPropertyList();
			dates = new DatePropertyList();

			HookSubChanged();
		}

		/// <summary>
		/// Subscribes SubItemChanged to all eleven lists. Running it twice on the same list
		/// instances would attach the handler twice, so it belongs only right after lists are
		/// created or replaced.
		/// </summary>
		private void HookSubChanged()
		{
			groups.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			emails.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			numbers.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			ims.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			sip.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			addresses.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			organizations.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			websites.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			nicknames.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			notes.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			dates.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
		}

		/// <summary>
		/// An entry added, removed or edited moves the contact to Modified, but only from Original.
		/// An Added contact stays Added and a Deleted one stays Deleted, so Save still sends an add
		/// or a remove for them. Other actions are ignored.
		/// </summary>
		private void SubItemChanged(object sender, DataItemChangeEventArgs e)
		{
			switch (e.Action)
			{
				case DataItemAction.ValueChanged:
				case DataItemAction.Add:
				case DataItemAction.Remove:
					{
						if (ItemState == DataItemState.Original)
							SetModified();
					}
					break;
			}
		}

		/// <summary>
		/// Builds a contact from a protocol ContactNode. Each non-null array is copied into its
		/// list, and a null array leaves that list empty. For label-carrying kinds each entry's
		/// label name is registered with the manager. AcceptChanges follows each list so the loaded
		/// entries are accepted rather than left pending as additions.
		/// </summary>
		internal Contact(ContactManager owner, ContactNode node)
			: this(owner)
		{
			// Record already holds a random id from ContactRecord's constructor; FromNode replaces
			// it with the node's id.
			Record.FromNode(owner, node);

			if(node.groups != null)
			{
				// Group entries get this contact as owner so GroupProperty.Name can reach the
				// manager's group list.
				foreach (var item in node.groups)
					groups.Add(new GroupProperty(this, item));
				groups.AcceptChanges();
			}

			if (node.numbers != null)
			{
				foreach (var item in node.numbers)
				{
					numbers.Add(new NormalProperty(item));
					owner.Labels.CheckAdd(item.name, PropertyLabelType.Phone);
				}
				numbers.AcceptChanges();
			}

			if (node.emails != null)
			{
				foreach (var item in node.emails)
				{
					emails.Add(new NormalProperty(item));
					owner.Labels.CheckAdd(item.name, PropertyLabelType.Email);
				}
				emails.AcceptChanges();
			}

			if (node.ims != null)
			{
				foreach (var item in node.ims)
				{
					ims.Add(new IMProperty(item));
					owner.Labels.CheckAdd(item.name, PropertyLabelType.IM);
				}
				ims.AcceptChanges();
			}

			if (node.addresses != null)
			{
				foreach (var item in node.addresses)
				{
					addresses.Add(new AddressProperty(item));
					owner.Labels.CheckAdd(item.name, PropertyLabelType.Address);
				}
				addresses.AcceptChanges();
			}

			if (node.organizations != null)
			{
				foreach (var item in node.organizations)
				{
					organizations.Add(new OrganizationProperty(item));
					owner.Labels.CheckAdd(item.name, PropertyLabelType.Organization);
				}
				organizations.AcceptChanges();
			}

			// Websites, nicknames and notes carry no label, so nothing is registered for them.
			if (node.websites != null)
			{
				foreach (var item in node.websites)
					websites.Add(new NormalProperty(item));
				websites.AcceptChanges();
			}

			if (node.nicknames != null)
			{
				foreach (var item in node.nicknames)
					nicknames.Add(new StringProperty(item));
				nicknames.AcceptChanges();
			}

			if (node.notes != null)
			{
				foreach (var item in node.notes)
					notes.Add(new StringProperty(item));
				notes.AcceptChanges();
			}

			if(node.dates != null)
			{
				foreach (var item in node.dates)
				{
					dates.Add(new DateProperty(item));
					owner.Labels.CheckAdd(item.name, PropertyLabelType.Date);
				}
				dates.AcceptChanges();
			};

			if (node.sip != null)
			{
				foreach (var item in node.sip)
				{
					sip.Add(new NormalProperty(item));
					owner.Labels.CheckAdd(item.name, PropertyLabelType.SipAddress);
				}
				sip.AcceptChanges();
			};
		}

		/// <summary>
		/// Same loading as the ContactNode constructor, but from the helper's raw contact. Its
		/// string ids are read with int.Parse, so a non-numeric id throws out of this constructor.
		/// Here events fill the dates list and groupIds fill the groups list.
		/// </summary>
		public Contact(ContactManager owner, DeviceHelper.AndroidHelper.TRawContact node)
			: this(owner)
		{
			Record.FromNode(owner, node);

			if (node.groupIds != null)
			{
				foreach (DeviceHelper.AndroidHelper.SingleItem item in node.groupIds)
					groups.Add(new GroupProperty(this, item));
				groups.AcceptChanges();
			}

			if (node.numbers != null)
			{
				foreach (DeviceHelper.AndroidHelper.TypeItem item in node.numbers)
				{
					numbers.Add(new NormalProperty(item));
					owner.Labels.CheckAdd(item.type, PropertyLabelType.Phone);
				}
				numbers.AcceptChanges();
			}

			if (node.emails != null)
			{
				foreach (DeviceHelper.AndroidHelper.TypeItem item in node.emails)
				{
					emails.Add(new NormalProperty(item));
					owner.Labels.CheckAdd(item.type, PropertyLabelType.Email);
				}
				emails.AcceptChanges();
			}

			if (node.ims != null)
			{
				foreach (DeviceHelper.AndroidHelper.TypeItem item in node.ims)
				{
					ims.Add(new IMProperty(item));
					owner.Labels.CheckAdd(item.type, PropertyLabelType.IM);
				}
				ims.AcceptChanges();
			}

			if (node.addresses != null)
			{
				foreach (DeviceHelper.AndroidHelper.TAddress item in node.addresses)
				{
					addresses.Add(new AddressProperty(item));
					owner.Labels.CheckAdd(item.type, PropertyLabelType.Address);
				}
				addresses.AcceptChanges();
			}

			if (node.organizations != null)
			{
				foreach (var item in node.organizations)
				{
					organizations.Add(new OrganizationProperty(item));
					owner.Labels.CheckAdd(item.type, PropertyLabelType.Organization);
				}
				organizations.AcceptChanges();
			}

			if (node.websites != null)
			{
				foreach (var item in node.websites)
					websites.Add(new NormalProperty(item));
				websites.AcceptChanges();
			}

			if (node.nickNames != null)
			{
				foreach (var item in node.nickNames)
					nicknames.Add(new StringProperty(item));
				nicknames.AcceptChanges();
			}

			if (node.notes != null)
			{
				foreach (var item in node.notes)
					notes.Add(new StringProperty(item));
				notes.AcceptChanges();
			}

			if (node.events != null)
			{
				foreach (var item in node.events)
				{
					dates.Add(new DateProperty(item));
					owner.Labels.CheckAdd(item.type, PropertyLabelType.Date);
				}
				dates.AcceptChanges();
			};

			if (node.sipAddresses != null)
			{
				foreach (var item in node.sipAddresses)
				{
					sip.Add(new NormalProperty(item));
					owner.Labels.CheckAdd(item.value, PropertyLabelType.SipAddress);
				}
				sip.AcceptChanges();
			};
		}

		/// <summary>
		/// Deep copy: a new contact with a cloned Record and every list rebuilt from clones of its
		/// entries. The list copy constructors accept the clones, so the copy's entries start
		/// unchanged. HookSubChanged is called again because new Contact(owner) hooked the lists
		/// that were just replaced.
		/// </summary>
		public virtual object Clone()
		{
			Contact newitem = new Contact(owner);

			newitem.Record = (ContactRecord)Record.Clone();

			newitem.groups = new GroupPropertyList(this, this.groups);
			newitem.emails = new NormalPropertyList(this.emails);
			newitem.addresses = new AddressPropertyList(this.addresses);
			newitem.numbers = new NormalPropertyList(this.numbers);
			newitem.ims = new IMPropertyList(this.ims);
			newitem.organizations = new OrganizationPropertyList(this.organizations);
			newitem.websites = new NormalPropertyList(this.websites);
			newitem.nicknames = new StringPropertyList(this.nicknames);
			newitem.notes = new StringPropertyList(this.notes);
			newitem.dates = new DatePropertyList(this.dates);
			newitem.sip = new NormalPropertyList(this.sip);

			newitem.HookSubChanged();

			return newitem;
		}

		/// <summary>
		/// Writes this contact to the device. On a local connection the task is queued with
		/// AddTaskDelayCommit, not started here; otherwise the IQ task starts on the device session
		/// at once. Both paths return null when there is nothing to send, as for an Original
		/// contact or a Deleted one with an Id of zero.
		/// </summary>
		public IAsyncTask Save(SyncItemCompletedHandler completed, Object userState)
		{
			if (owner.Device.Connection.IsLocalConnection)
			{
				AsyncTask task = GetLocalSaveTask(completed, userState);
				if (task != null)
				{
					owner.AddTaskDelayCommit(task);
				}
				return task;
			}
			else
			{
				IQQueryTask task = GetSaveTask(completed, userState);
				if (task != null) task.Start(owner.Device.Session);
				return task;
			}
		}

		/// <summary>
		/// Maps ItemState to an IQ task. Added sends an add answered by OnAddContact, Modified
		/// sends an update answered by OnUpdateContact, and Deleted sends a remove. Original and
		/// any other state yield null.
		/// </summary>
		public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
		{
			switch (ItemState)
			{
				case DataItemState.Added:
					return GetSaveTask(MediaAction.add, OnAddContact, completed, userState);
				case DataItemState.Deleted:
					// With an Id of zero no packet is built. Changes are accepted here, completed
					// is raised with Successful and Remove, and the break leads to a null return.
					if (Id != 0)
					{
						return GetDeleteTask(null, completed, userState);
					}
					else
					{
						AcceptChanges();

						if (completed != null)
							completed(this, new SyncItemCompletedEventArgs(userState, this,
								SyncResult.Successful, 0, string.Empty, SyncItemAction.Remove));
					}
					break;
				case DataItemState.Modified:
					return GetSaveTask(MediaAction.update, OnUpdateContact, completed, userState);
			}
			return null;
		}

		/// <summary>
		/// Local counterpart of GetSaveTask. It picks the same callbacks but wraps them in a
		/// ContactSaveTask, and a Deleted contact with Id zero completes at once in the same way.
		/// </summary>
		public AsyncTask GetLocalSaveTask(SyncItemCompletedHandler completed, object userState)
		{
			switch (ItemState)
			{
				case DataItemState.Added:
					return GetLocalSaveTask(MediaAction.add, OnAddContact, completed, userState);
				case DataItemState.Deleted:
					if (Id != 0)
					{
						return GetLocalSaveTask(MediaAction.remove, null, completed, userState);
					}
					else
					{
						AcceptChanges();

						if(completed != null)
							completed(this, new SyncItemCompletedEventArgs(userState, this,
							SyncResult.Successful, 0, string.Empty, SyncItemAction.Remove));
					}
					break;
				case DataItemState.Modified:
					// A Modified contact whose Id is zero or below is switched to Added and sent
					// as an add, so OnAddContact handles the reply. Random.Next never gives a
					// negative temporary id, but FromNode stores whatever id it parses.
					if (this.Id <= 0)
					{
						this.SetAdded();
						return GetLocalSaveTask(MediaAction.add, OnAddContact, completed, userState);
					}
					else
					{
						return GetLocalSaveTask(MediaAction.update, OnUpdateContact, completed, userState);
					}
			}
			return null;
		}

		/// <summary>
		/// Wraps the contact, the response callback and the completion handler in a
		/// ContactSaveTask. The task is returned unstarted; Save hands it to the manager.
		/// </summary>
		private AsyncTask GetLocalSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
		{
			var task = new ContactSaveTask(this, callback, completed, userState);
			return task;
		}

		private IQQueryTask GetDeleteTask(IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
		{
			// The packet body comes from ToNode(). In the Deleted state ContactRecord.ToNode fills
			// only the id, so the remove names the contact by id alone.
			IQPacket packet = new IQPacket(IQPacketType.set, new ContactQuery(MediaAction.remove, ToNode()));
			return new DataItemIQQueryTask(this, packet, callback, completed, userState);
		}

		private IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
		{
			// ContactXmlQuery receives the contact itself rather than a prebuilt node.
			IQPacket packet = new IQPacket(IQPacketType.set, new ContactXmlQuery(action, this));
			return new DataItemIQQueryTask(this, packet, callback, completed, userState);
		}

		/// <summary>
		/// Callback for an add. On a response over a remote connection, the first node in the reply
		/// supplies the device id, name id and account fields, and each sub-property array maps
		/// temporary entry ids to device ids. Every list and then the contact accept their changes.
		/// Any other state rolls all lists and the record back with RejectChanges.
		/// </summary>
		private void OnAddContact(object sender, IQResponseEventArgs e)
		{
			if (e.State == IQResponseType.response)
			{
				if (!owner.Device.Connection.IsLocalConnection)
				{
					var response = e.GetResponse<ContactResponse>();
					if (response.items != null)
					{
						foreach (ContactResponse.ContactNode node in response.items)
						{
							// A node with a zero oldid or id ends the loop before anything is
							// copied. The accept steps below still run.
							if (node.oldid == 0 || node.id == 0)
								break;

							// Replaces the random temporary id from ContactRecord's constructor
							// with the id the device assigned.
							Id = node.id;
							NameId = node.nameid;
							AccountName = node.accountname;
							AccountType = node.accounttype;

							DataSubNode[] props;

							props = node.groups;
							UpdateContactProperty(props, (IPropertyCollection)Groups);

							props = node.numbers;
							UpdateContactProperty(props, (IPropertyCollection)PhoneNumbers);

							props = node.emails;
							UpdateContactProperty(props, (IPropertyCollection)Emails);

							props = node.ims;
							UpdateContactProperty(props, (IPropertyCollection)IMAddresses);

							props = node.sip;
							UpdateContactProperty(props, (IPropertyCollection)Sips);

							props = node.organizations;
							UpdateContactProperty(props, (IPropertyCollection)Organizations);

							props = node.nicknames;
							UpdateContactProperty(props, (IPropertyCollection)NickNames);

							props = node.websites;
							UpdateContactProperty(props, (IPropertyCollection)Websites);

							props = node.notes;
							UpdateContactProperty(props, (IPropertyCollection)Notes);

							props = node.addresses;
							UpdateContactProperty(props, (IPropertyCollection)Addresses);

							props = node.dates;
							UpdateContactProperty(props, (IPropertyCollection)Dates);
							// Only the first node of the reply is ever used.
							break;
						}
					}
				}

				// Reached for local connections too, where this method does not read the response.
				// The lists accept their sub-changes before the contact accepts its own.
				groups.AcceptChanges();
				emails.AcceptChanges();
				numbers.AcceptChanges();
				ims.AcceptChanges();
				sip.AcceptChanges();
				addresses.AcceptChanges();
				organizations.AcceptChanges();
				websites.AcceptChanges();
				nicknames.AcceptChanges();
				notes.AcceptChanges();
				dates.AcceptChanges();

				this.AcceptChanges();
			}
			else
			{
				// Failure path: each list and then the base record discard their pending edits.
				groups.RejectChanges();
				emails.RejectChanges();
				numbers.RejectChanges();
				ims.RejectChanges();
				sip.RejectChanges();
				addresses.RejectChanges();
				organizations.RejectChanges();
				websites.RejectChanges();
				nicknames.RejectChanges();
				notes.RejectChanges();
				dates.RejectChanges();

				base.RejectChanges();
			}
		}

		/// <summary>
		/// Callback for an update. Only the reply node whose id equals this contact's Id is
		/// applied: its icon may update Picture, and its sub-property arrays map temporary ids of
		/// newly added entries to device ids. Unlike OnAddContact, a non-response state touches
		/// nothing, so all pending changes stay in place.
		/// </summary>
		private void OnUpdateContact(object sender, IQResponseEventArgs e)
		{
			if (e.State == IQResponseType.response)
			{
				if (!owner.Device.Connection.IsLocalConnection)
				{
					var response = e.GetResponse<ContactResponse>();
					if (response.items != null)
					{
						foreach (ContactResponse.ContactNode node in response.items)
						{
							// Only the item whose id matches this contact is applied; others in
							// the response are ignored.
							if (node.id != Id)
								continue;

							// A null or empty icon leaves Picture unchanged. The single character
							// "." means the picture was removed and is stored as null.
							if (!string.IsNullOrEmpty(node.icon))
							{
								if (node.icon == ".")
									node.icon = null;
								this.Record.picture = node.icon;
							}

							DataSubNode[] props;

							props = node.groups;
							UpdateContactProperty(props, (IPropertyCollection)Groups);

							props = node.numbers;
							UpdateContactProperty(props, (IPropertyCollection)PhoneNumbers);

							props = node.emails;
							UpdateContactProperty(props, (IPropertyCollection)Emails);

							props = node.ims;
							UpdateContactProperty(props, (IPropertyCollection)IMAddresses);

							props = node.sip;
							UpdateContactProperty(props, (IPropertyCollection)Sips);

							props = node.organizations;
							UpdateContactProperty(props, (IPropertyCollection)Organizations);

							props = node.nicknames;
							UpdateContactProperty(props, (IPropertyCollection)NickNames);

							props = node.websites;
							UpdateContactProperty(props, (IPropertyCollection)Websites);

							props = node.notes;
							UpdateContactProperty(props, (IPropertyCollection)Notes);

							props = node.addresses;
							UpdateContactProperty(props, (IPropertyCollection)Addresses);

							props = node.dates;
							UpdateContactProperty(props, (IPropertyCollection)Dates);
							break;
						}
					}
				}

				groups.AcceptChanges();
				emails.AcceptChanges();
				numbers.AcceptChanges();
				ims.AcceptChanges();
				sip.AcceptChanges();
				addresses.AcceptChanges();
				organizations.AcceptChanges();
				websites.AcceptChanges();
				nicknames.AcceptChanges();
				notes.AcceptChanges();
				dates.AcceptChanges();

				this.AcceptChanges();
			}
		}

		/// <summary>
		/// For each returned entry with a nonzero oldid, the list renames the local entry whose Id
		/// equals oldid. For example, a phone number added with temporary id 51234 comes back as
		/// oldid 51234 and id 88, and Find(51234) gets Id 88. A null array, a zero oldid or an
		/// oldid with no match changes nothing.
		/// </summary>
		private void UpdateContactProperty(DataSubNode[] props, IPropertyCollection propList)
		{
			if (props != null)
			{
				foreach (var item in props)
				{
					if (item.oldid != 0)
						propList.UpdateId(item.oldid, item.id);
				}
			}
		}

		/// <summary>
		/// Writes this contact as a new child of Node. For Modified the serializer gets the current
		/// node plus one built from OriginalRecord; both are built from the same current lists, so
		/// only their scalar fields can differ. Deleted writes a node with just the id and the list
		/// entries chosen for that state. Other states write the full current node.
		/// </summary>
		public void Serialize(System.Xml.XmlElement Node)
		{
			Serialization.SimpleXmlSerializer serializer = new Serialization.SimpleXmlSerializer();
			if (this.ItemState == DataItemState.Modified)
			{
				ContactNode oldnode = this.ToNode(this.OriginalRecord);
				ContactNode newnode = this.ToNode(this.Record);
				// icondata is base64 text, so this compares content. When the picture bytes
				// changed, the old node's icon is cleared.
				if (newnode.icondata != oldnode.icondata)
					oldnode.icon = null;
				serializer.SerializeToNewChild(Node, typeof(ContactNode), newnode, oldnode);
				return;
			}
			else if(this.ItemState == DataItemState.Deleted)
			{
				ContactNode node = this.ToNode(this.Record);
				serializer.SerializeToNewChild(Node, node);
				return;
			}
			else
			{
				serializer.SerializeToNewChild(Node, this.ToNode());
				return;
			}
		}

		public ContactNode ToNode()
		{
			return ToNode(this.Record);
		}

		/// <summary>
		/// Builds the protocol node for the current ItemState. The record decides which scalar
		/// fields appear, and for each list GetSubChanges(state) chooses the entries. Each entry is
		/// encoded with its own ItemState, so it can carry Add or Remove. An array is set only when
		/// at least one entry was chosen. Labels of outgoing entries are registered with the
		/// manager along the way.
		/// </summary>
		public ContactNode ToNode(ContactRecord record)
		{
			DataItemState state = this.ItemState;
			ContactNode node = record.ToNode(state);

			if (groups != null)
			{
				List<ContactResponse.GroupItem> items = new List<ContactResponse.GroupItem>();
				foreach (GroupProperty item in groups.GetSubChanges(state))
				{
					items.Add(item.Record.ToNode(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.groups = items.ToArray();
				}
			}

			if (numbers != null)
			{
				List<ContactResponse.TextItem> items = new List<ContactResponse.TextItem>();
				foreach (NormalProperty item in numbers.GetSubChanges(state))
				{
					owner.Labels.CheckAdd(item, PropertyLabelType.Phone);
					items.Add(item.Record.ToNode(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.numbers = items.ToArray();
				}
			}

			if (emails != null)
			{
				List<ContactResponse.TextItem> items = new List<ContactResponse.TextItem>();
				foreach (NormalProperty item in emails.GetSubChanges(state))
				{
					owner.Labels.CheckAdd(item, PropertyLabelType.Email);
					items.Add(item.Record.ToNode(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.emails = items.ToArray();
				}
			}

			if (ims != null)
			{
				List<ContactResponse.TextItem> items = new List<ContactResponse.TextItem>();
				foreach (IMProperty item in ims.GetSubChanges(state))
				{
					owner.Labels.CheckAdd(item, PropertyLabelType.IM);
					items.Add(item.Record.ToNode(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.ims = items.ToArray();
				}
			}

			if (addresses != null)
			{
				List<ContactResponse.AddressItem> items = new List<ContactResponse.AddressItem>();
				foreach (AddressProperty item in addresses.GetSubChanges(state))
				{
					owner.Labels.CheckAdd(item, PropertyLabelType.Address);
					items.Add(item.Record.ToNode(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.addresses = items.ToArray();
				}
			}

			if (organizations != null)
			{
				List<ContactResponse.OrganizationItem> items = new List<ContactResponse.OrganizationItem>();
				foreach (OrganizationProperty item in organizations.GetSubChanges(state))
				{
					owner.Labels.CheckAdd(item, PropertyLabelType.Organization);
					items.Add(item.Record.ToNode(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.organizations = items.ToArray();
				}
			}

			if (websites != null)
			{
				List<ContactResponse.NamelessItem> items = new List<ContactResponse.NamelessItem>();
				foreach (NormalProperty item in websites.GetSubChanges(state))
				{
					// Websites use ToNode2, which sends the value without a name or primary flag.
					items.Add(item.Record.ToNode2(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.websites = items.ToArray();
				}
			}

			if (nicknames != null)
			{
				List<ContactResponse.NamelessItem> items = new List<ContactResponse.NamelessItem>();
				foreach (StringProperty item in nicknames.GetSubChanges(state))
				{
					items.Add(item.Record.ToNode(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.nicknames = items.ToArray();
				}
			}

			if (notes != null)
			{
				List<ContactResponse.NamelessItem> items = new List<ContactResponse.NamelessItem>();
				foreach (StringProperty item in notes.GetSubChanges(state))
				{
					items.Add(item.Record.ToNode(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.notes = items.ToArray();
				}
			}

			if (dates != null)
			{
				List<ContactResponse.TextItem> items = new List<ContactResponse.TextItem>();
				foreach (DateProperty item in dates.GetSubChanges(state))
				{
					owner.Labels.CheckAdd(item, PropertyLabelType.Date);
					items.Add(item.Record.ToNode(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.dates = items.ToArray();
				}
			}

			if (sip != null)
			{
				List<ContactResponse.TextItem> items = new List<ContactResponse.TextItem>();
				foreach (NormalProperty item in sip.GetSubChanges(state))
				{
					owner.Labels.CheckAdd(item, PropertyLabelType.SipAddress);
					items.Add(item.Record.ToNode(item.ItemState));
				}
				if (items.Count > 0)
				{
					node.sip = items.ToArray();
				}
			}

			return node;
		}

		public ContactManager Owner { get { return owner; } }

		/// <summary>
		/// Before the device answers an add, this holds the random temporary value from
		/// ContactRecord's constructor; OnAddContact then replaces it.
		/// </summary>
		public int Id
		{
			get { return Record.id; }
			set { Record.id = value; }
		}

		public string AccountName
		{
			get { return Record.accountname; }
			set { Record.accountname = value; }
		}

		public string AccountType
		{
			get { return Record.accounttype; }
			set { Record.accounttype = value; }
		}

		public int NameId
		{
			get { return Record.nameid; }
			set { Record.nameid = value; }
		}

		public string GivenName
		{
			get { return Record.name.First; }
			set { Record.name.First = value; }
		}

		public string MiddleName
		{
			get { return Record.name.Middle; }
			set { Record.name.Middle = value; }
		}

		public string FamilyName
		{
			get { return Record.name.Last; }
			set { Record.name.Last = value; }
		}

		/// <summary>
		/// Reads and writes name.Full, while both FromNode overloads and ContactRecord.ToNode use
		/// name.FullInternal.
		/// </summary>
		public string FullName
		{
			get { return Record.name.Full; }
			set { Record.name.Full = value; }
		}

		public string FormalName
		{
			get { return Record.formalName; }
			set { Record.formalName = value; }
		}

		public string Picture
		{
			get { return Record.picture; }
			set { Record.picture = value; }
		}

		public byte[] PictureData
		{
			get { return Record.pictureData; }
			set { Record.pictureData = value; }
		}

		public string RingTone
		{
			get { return Record.ringTone; }
			set { Record.ringTone = value; }
		}

		public DateTime CreateTime
		{
			get { return Record.createTime; }
			set { Record.createTime = value; }
		}

		public DateTime ModifiedTime
		{
			get { return Record.modifyTime; }
			set { Record.modifyTime = value; }
		}

		public string Prefix
		{
			get { return Record.name.Prefix; }
			set { Record.name.Prefix = value; }
		}

		public string Suffix
		{
			get { return Record.name.Suffix; }
			set { Record.name.Suffix = value; }
		}

		public string GivenPronunciation
		{
			get { return Record.givenPronunciation; }
			set { Record.givenPronunciation = value; }
		}

		public string FamilyPronunciation
		{
			get { return Record.familyPronunciation; }
			set { Record.familyPronunciation = value; }
		}

		public string MiddlePronunciation
		{
			get { return Record.middlePronunciation; }
			set { Record.middlePronunciation = value; }
		}

		public bool Favorited
		{
			get { return Record.favorited; }
			set { Record.favorited = value; }
		}

		/// <summary>
		/// Scalar fields of one contact in the shape shared by both loaders and by ToNode. logicid
		/// holds the node's contactid or the raw contact_id, kept apart from id. fullName is filled
		/// only by the ContactNode loader.
		/// </summary>
		internal class ContactRecord : DataRecord
		{
			public int id;
			public string sourceid;
			public int nameid;
			public int logicid;
			public int version;

			public string accountname;
			public string accounttype;
			public string fullName;

			public ContactName name;

			public bool dirty;

			public string formalName;
			public string picture;
			public byte[] pictureData;
			public string ringTone;

			public DateTime createTime;
			public DateTime modifyTime;

			public string givenPronunciation;
			public string familyPronunciation;
			public string middlePronunciation;

			public bool favorited;

			/// <summary>
			/// Random is seeded from a fresh Guid's hash, so records created in quick succession
			/// get different seeds. The result, from 0 to int.MaxValue minus 1, is a temporary id
			/// until the device reply replaces it. Every record type in this file uses the same
			/// scheme.
			/// </summary>
			public ContactRecord()
			{
				Random rand = new Random(Guid.NewGuid().GetHashCode());
				id = rand.Next();
			}

			/// <summary>
			/// Copies every scalar from the protocol node. Nonzero dirty and stared values become
			/// true.
			/// </summary>
			internal void FromNode(ContactManager manager, ContactNode node)
			{
				id = node.id;
				sourceid = node.sourceid;
				nameid = node.nameid;
				logicid = node.contactid;
				accountname = node.accountname;
				accounttype = node.accounttype;
				version = node.version;

				name.FullInternal = node.name;
				name.First = node.givenname;
				name.Middle = node.middlename;
				name.Last = node.familyname;
				fullName = node.name;

				name.Prefix = node.prefix;
				name.Suffix = node.suffix;

				givenPronunciation = node.phoneticgiven;
				middlePronunciation = node.phoneticmiddle;
				familyPronunciation = node.phoneticfamily;

				ringTone = node.ringtone;
				picture = node.icon;

				// Base64 text that fails to decode is traced, and pictureData keeps its previous
				// value so the rest of the load goes on.
				if (node.icondata != null)
				{
					try
					{
						pictureData = Convert.FromBase64String(node.icondata);
					}
					catch (Exception e)
					{
						System.Diagnostics.Trace.WriteLine(e.Message);
					}
				}

				dirty = node.dirty != 0;
				favorited = node.stared != 0;
			}

			/// <summary>
			/// Loads from the raw helper contact. id, contact_id and version go through int.Parse
			/// and throw on bad text. nameid uses TryParse and stays unchanged on failure. A null
			/// names is replaced on the input node itself with an empty TPersonName, so the name
			/// reads below cannot hit null.
			/// </summary>
			internal void FromNode(ContactManager owner, DeviceHelper.AndroidHelper.TRawContact node)
			{
				id = int.Parse(node.id);
				sourceid = (node.source_id);
				if (node.names == null)
					node.names = new DeviceHelper.AndroidHelper.TPersonName();

				int nameid;
				if (int.TryParse(node.names.id, out nameid))
					this.nameid = nameid;

				logicid = int.Parse(node.contact_id);
				accountname = (node.account_name);
				accounttype = (node.account_type);
				version = int.Parse((node.version));

				name.FullInternal = node.names.displayName;
				name.First = node.names.givenName;
				name.Middle = node.names.middleName;
				name.Last = node.names.familyName;

				name.Prefix = node.names.prefix;
				name.Suffix = node.names.suffix;

				givenPronunciation = node.names.phoneticGiven;
				middlePronunciation = node.names.phoneticMiddle;
				familyPronunciation = node.names.phoneticFamily;

				ringTone = node.custom_ringtone;

				if (node.icon != null)
				{
					picture = node.icon.id;
					pictureData = node.icon.data;
				}

				// Any dirty or starred text other than exactly "0" counts as true, so both "1" and
				// "true" give true.
				dirty = !node.dirty.Equals("0");
				favorited = !node.starred.Equals("0");
			}

			public override object Clone()
			{
				ContactRecord newitem = (ContactRecord)base.Clone();
				return newitem;
			}

			/// <summary>
			/// Only Added and Modified carry scalar fields. For Deleted or Original the node holds
			/// just the id.
			/// </summary>
			public ContactResponse.ContactNode ToNode(DataItemState state)
			{
				ContactResponse.ContactNode node = new ContactResponse.ContactNode();

				node.id = id;

				if (state == DataItemState.Added || state == DataItemState.Modified)
				{
					node.sourceid = sourceid;
					node.nameid = nameid;
					node.contactid = logicid;
					node.accountname = accountname;
					node.accounttype = accounttype;
					node.version = version;
					
					node.name = name.FullInternal;
					node.givenname = name.First;
					node.middlename = name.Middle;
					node.familyname = name.Last;

					node.prefix = name.Prefix;
					node.suffix = name.Suffix;
					node.phoneticgiven = givenPronunciation;
					node.phoneticmiddle = middlePronunciation;
					node.phoneticfamily = familyPronunciation;
					node.ringtone = ringTone;

					// Picture bytes go out as base64 in icondata, which Serialize compares between
					// old and new nodes.
					if (pictureData != null)
					{
						try
						{
							node.icondata = Convert.ToBase64String(pictureData);
						}
						catch(Exception e)
						{
							System.Diagnostics.Trace.WriteLine(e.Message);
						}
					}

					node.dirty = dirty ? 1 : 0;
					node.stared = favorited ? 1 : 0;
				}
				return node;
			}
		}

		/// <summary>
		/// Base for every property list: T is the concrete entry type and TI its interface. Find
		/// scans linearly by Id and returns null when nothing matches; UpdateId relies on it to
		/// locate temporary ids.
		/// </summary>
		internal class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI>
			where T : class, IDataItem, TI, new()
			where TI : class, IContactProperty
		{
			protected Contact owner;

			public PropertyList() { }
			public PropertyList(Contact owner) { this.owner = owner; }

			/// <summary>
			/// Copy constructor. Each source entry is cast to ICloneable and cloned, so a source
			/// entry without that interface makes the cast throw. AcceptChanges then makes the
			/// copies start as unchanged entries.
			/// </summary>
			public PropertyList(IEnumerable<TI> collection)
			{
				foreach (var src in collection)
				{
					TI der = (TI)((ICloneable)src).Clone();
					this.Add(der);
				}
				this.AcceptChanges();
			}

			public PropertyList(Contact owner, IEnumerable<TI> collection)
				: this(collection)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Creates a default entry of T and adds it, so the list raises its change event as for
			/// any other add.
			/// </summary>
			public virtual T Add()
			{
				T t = new T();
				Add(t);
				return t;
			}

			TI IContactPropertyList<TI>.Add()
			{
				return Add();
			}

			TI IContactPropertyList<TI>.Find(int id)
			{
				return Find(id);
			}

			public T Find(int id)
			{
				foreach (TI item in this)
				{
					T t = (T)item;
					if (t.Id == id)
						return t;
				}
				return default(T);
			}
		}

		internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI>
			where T : class, TI, new()
			where TI : class, INamedProperty
		{
			public NamedPropertyList() { }

			public NamedPropertyList(IEnumerable<TI> collection)
				: base(collection)
			{
			}

			/// <summary>
			/// Returns the first entry whose Name equals name by ordinal, case-sensitive
			/// comparison, or null.
			/// </summary>
			public TI FindByName(string name)
			{
				foreach (TI item in this)
				{
					T t = (T)item;
					if (t.Name == name)
						return t;
				}
				return default(TI);
			}

			public TI Add(string name)
			{
				TI ret = Add();
				ret.Name = name;
				return ret;
			}

			/// <summary>
			/// A numeric label is stored as its decimal text, so label 2 becomes Name "2" and
			/// numeric and named labels share one field.
			/// </summary>
			public TI Add(int labelId)
			{
				return Add(labelId.ToString());
			}

			TI INamedPropertyList<TI>.Add(string name)
			{
				return Add(name);
			}

			TI INamedPropertyList<TI>.Add(int labelId)
			{
				return Add(labelId);
			}
		}

		internal class NormalPropertyList<T, TI> : NamedPropertyList<T, TI>
			where T : class, TI, new()
			where TI : class, IContactNormalProperty
		{
			public NormalPropertyList() { }

			public NormalPropertyList(IEnumerable<TI> collection)
				: base(collection)
			{
			}

			/// <summary>
			/// Adds a named entry, then sets its value on that same entry. The int overload turns
			/// the label id into text first, as NamedPropertyList does.
			/// </summary>
			public TI Add(string name, string value)
			{
				TI ret = Add(name);
				ret.Value = value;
				return ret;
			}

			public TI Add(int labelId, string value)
			{
				return Add(labelId.ToString(), value);
			}
		}

		/// <summary>
		/// Group memberships of the contact. Unlike the other lists it keeps the owning contact,
		/// which new GroupProperty entries need for Name.
		/// </summary>
		internal class GroupPropertyList : PropertyList<GroupProperty, IContactGroupProperty>,
			IContactGroupPropertyList, IPropertyCollection
		{
			public GroupPropertyList(Contact owner) : base(owner) { }
			public GroupPropertyList(Contact owner, IEnumerable<IContactGroupProperty> collection)
				: base(owner, collection)
			{
			}

			public IContactGroupProperty Add(int groupid)
			{
				IContactGroupProperty ret = new GroupProperty(owner, groupid);
				this.Add(ret);
				return ret;
			}

			/// <summary>
			/// Compares GroupId, the group itself, not Id, the membership entry.
			/// </summary>
			public bool Contains(int groupid)
			{
				foreach (GroupProperty item in this)
				{
					if (item.GroupId == groupid)
						return true;
				}
				return false;
			}

			public void UpdateId(int oldid, int newid)
			{
				GroupProperty item = Find(oldid);
				if (item != null)
				{
					item.Id = newid;
				}
			}
		}

		/// <summary>
		/// Used for phone numbers, emails, SIP addresses and websites alike.
		/// </summary>
		internal class NormalPropertyList : NormalPropertyList<NormalProperty, IContactNormalProperty>,
			IContactNormalPropertyList, IPropertyCollection
		{
			public NormalPropertyList() { }

			public NormalPropertyList(IEnumerable<IContactNormalProperty> collection)
				: base(collection)
			{ }

			public void UpdateId(int oldid, int newid)
			{
				NormalProperty item = Find(oldid);
				if (item != null)
					item.Id = newid;
			}
		}

		internal class IMPropertyList : NormalPropertyList<IMProperty, IContactIMProperty>,
			IContactIMPropertyList, IPropertyCollection
		{
			public IMPropertyList() { }

			public IMPropertyList(IEnumerable<IContactIMProperty> collection)
				: base(collection)
			{ }

			public void UpdateId(int oldid, int newid)
			{
				IMProperty item = Find(oldid);
				if (item != null)
					item.Id = newid;
			}
		}

		internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>,
			IContactAddressPropertyList, IPropertyCollection
		{
			public AddressPropertyList() { }

			public AddressPropertyList(IEnumerable<IAddressProperty> collection)
				: base(collection)
			{ }

			public void UpdateId(int oldid, int newid)
			{
				AddressProperty item = Find(oldid);
				if (item != null)
					item.Id = newid;
			}
		}

		internal class StringPropertyList : PropertyList<StringProperty, IContactStringProperty>,
			IContactStringPropertyList, IPropertyCollection
		{
			public StringPropertyList() { }
			public StringPropertyList(IEnumerable<IContactStringProperty> collection)
				: base(collection)
			{ }

			public IContactStringProperty Add(string value)
			{
				StringProperty ret = new StringProperty(value);
				Add(ret);
				return ret;
			}

			public void UpdateId(int oldid, int newid)
			{
				StringProperty item = Find(oldid);
				if (item != null)
					item.Id = newid;
			}
		}

		internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>,
			IContactOrganizationPropertyList, IPropertyCollection
		{
			public OrganizationPropertyList() { }
			public OrganizationPropertyList(IEnumerable<IOrganizationProperty> collection)
				: base(collection)
			{ }

			public IOrganizationProperty Add(string name, string company, string title)
			{
				OrganizationProperty ret = new OrganizationProperty(name, company, title);
				Add(ret);
				return ret;
			}

			public IOrganizationProperty Add(int labelId, string company, string title)
			{
				return Add(labelId.ToString(), company, title);
			}

			public void UpdateId(int oldid, int newid)
			{
				OrganizationProperty item = Find(oldid);
				if (item != null)
					item.Id = newid;
			}
		}

		internal class DatePropertyList : NamedPropertyList<DateProperty, IContactDateProperty>,
			IContactDatePropertyList, IPropertyCollection
		{
			public DatePropertyList() { }
			public DatePropertyList(IEnumerable<IContactDateProperty> collection)
				: base(collection)
			{ }

			public IContactDateProperty Add(string name, DateTime value)
			{
				IContactDateProperty ret = new DateProperty(name, value);
				this.Add(ret);
				return ret;
			}

			public IContactDateProperty Add(int labelId, DateTime value)
			{
				return Add(labelId.ToString(), value);
			}

			public void UpdateId(int oldid, int newid)
			{
				DateProperty item = Find(oldid);
				if (item != null)
					item.Id = newid;
			}
		}

		/// <summary>
		/// Lets UpdateContactProperty rewrite an entry id on any list without knowing its type.
		/// Each implementation here finds the entry by oldid and assigns newid, and does nothing
		/// when no entry matches.
		/// </summary>
		internal interface IPropertyCollection
		{
			void UpdateId(int oldid, int newid);
		}

		/// <summary>
		/// One group membership: Id identifies the membership entry and GroupId the group it points
		/// to.
		/// </summary>
		internal class GroupProperty : DataItem<GroupProperty.GroupRecord>, IContactGroupProperty
		{
			Contact owner;

			public GroupProperty()
			{
			}

			internal GroupProperty(Contact owner, int groupid)
			{
				this.owner = owner;
				this.Record.groupid = groupid;
			}

			internal GroupProperty(Contact owner, ContactResponse.GroupItem node)
			{
				this.owner = owner;
				Record.FromNode(node);
			}

			public GroupProperty(Contact contact, DeviceHelper.AndroidHelper.SingleItem item)
			{
				owner = contact;
				Record.FromNode(item);
			}

			public virtual object Clone()
			{
				GroupProperty newitem = (GroupProperty)MemberwiseClone();
				newitem.Record = (GroupRecord)Record.Clone();
				return newitem;
			}

			public int Id
			{
				get { return Record.id; }
				set { Record.id = value; }
			}

			public int GroupId
			{
				get { return Record.groupid; }
				set { Record.groupid = value; }
			}

			/// <summary>
			/// Looked up on each read in the manager's group list by GroupId. An unknown group
			/// gives an empty string rather than null.
			/// </summary>
			public string Name
			{
				get
				{
					var g = owner.Owner.Groups.Find(this.GroupId);
					if (g != null)
						return g.Name;
					return string.Empty;
				}
			}

			public class GroupRecord : DataRecord
			{
				public int id;
				public int groupid;

				public GroupRecord()
				{
					Random rand = new Random(Guid.NewGuid().GetHashCode());
					id = rand.Next();
				}

				public void FromNode(ContactResponse.GroupItem node)
				{
					id = node.id;
					groupid = node.groupid;
				}

				/// <summary>
				/// The item's value holds the group id as text. Non-numeric text leaves groupid as
				/// it was, which is 0 for a new record.
				/// </summary>
				internal void FromNode(DeviceHelper.AndroidHelper.SingleItem node)
				{
					id = int.Parse(node.id);
					int gid;
					if (int.TryParse(node.value, out gid))
						groupid = gid;
				}

				/// <summary>
				/// Added marks the node Add and falls through to Modified, so both send id and
				/// groupid. Deleted marks Remove and sends only the id. Original sends only the id
				/// with no state set.
				/// </summary>
				public ContactResponse.GroupItem ToNode(DataItemState state)
				{
					ContactResponse.GroupItem node = new ContactResponse.GroupItem();

					node.id = id;
					switch (state)
					{
						case DataItemState.Added:
							node.state = DataUpdateState.Add;
							goto case DataItemState.Modified;
						case DataItemState.Modified:
							node.id = id;
							node.groupid = groupid;
							break;
						case DataItemState.Deleted:
							node.state = DataUpdateState.Remove;
							break;
					}
					return node;
				}
			}
		}

		/// <summary>
		/// A labelled text value with a primary flag, used for phones, emails, SIP addresses and
		/// websites.
		/// </summary>
		internal class NormalProperty : DataItem<NormalProperty.NormalRecord>, IContactNormalProperty
		{
			public NormalProperty()
			{
			}

			public NormalProperty(DeviceHelper.AndroidHelper.TypeItem item)
			{
				Record.FromNode(item);
			}

			public NormalProperty(DeviceHelper.AndroidHelper.SingleItem item)
			{
				Record.FromNode(item);
			}

			public NormalProperty(ContactResponse.TextItem node)
			{
				Record.FromNode(node);
			}

			/// <summary>
			/// Nameless nodes carry only an id and a value, so name and primary keep their
			/// defaults.
			/// </summary>
			public NormalProperty(ContactResponse.NamelessItem node)
			{
				Record.id = node.id;
				Record.value = node.value;
			}

			public virtual object Clone()
			{
				NormalProperty newitem = (NormalProperty)MemberwiseClone();
				newitem.Record = (NormalRecord)Record.Clone();
				return newitem;
			}

			public NormalProperty(string name, string value)
			{
				Record.name = name;
				Record.value = value;
			}

			public int Id
			{
				get { return Record.id; }
				set { Record.id = value; }
			}

			public string Name
			{
				get { return Record.name; }
				set { Record.name = value; }
			}

			public string Value
			{
				get { return Record.value; }
				set { Record.value = value; }
			}

			public int Primary
			{
				get { return Record.primary; }
				set { Record.primary = value; }
			}

			public class NormalRecord : DataRecord
			{
				public int id;
				public string name;
				public string value;
				public int primary;

				public NormalRecord()
				{
					Random rand = new Random(Guid.NewGuid().GetHashCode());
					id = rand.Next();
				}

				public void FromNode(ContactResponse.TextItem node)
				{
					id = node.id;
					this.name = node.name;
					this.value = node.value;
					this.primary = node.primary;
				}

				internal void FromNode(DeviceHelper.AndroidHelper.TypeItem node)
				{
					id = int.Parse(node.id);
					name = node.type;
					value = node.value;
					primary = node.is_primary;
				}

				/// <summary>
				/// A SingleItem has no type field, so name stays null.
				/// </summary>
				internal void FromNode(DeviceHelper.AndroidHelper.SingleItem node)
				{
					id = int.Parse(node.id);
					value = node.value;
					primary = node.is_primary;
				}

				/// <summary>
				/// Same state pattern as the other records: Added marks Add and then fills the
				/// fields as Modified does, while Deleted marks Remove and sends only the id.
				/// </summary>
				public ContactResponse.TextItem ToNode(DataItemState state)
				{
					ContactResponse.TextItem node = new ContactResponse.TextItem();

					node.id = id;
					switch (state)
					{
						case DataItemState.Added:
							node.state = DataUpdateState.Add;
							goto case DataItemState.Modified;
						case DataItemState.Modified:
							{
								node.name = name;
								node.value = value;
								node.primary = primary;
							}
							break;
						case DataItemState.Deleted:
							node.state = DataUpdateState.Remove;
							break;
					}
					return node;
				}

				/// <summary>
				/// Nameless form used for websites: the same state handling as ToNode, but only the
				/// value is sent.
				/// </summary>
				public ContactResponse.NamelessItem ToNode2(DataItemState state)
				{
					ContactResponse.NamelessItem node = new ContactResponse.NamelessItem();

					node.id = id;
					switch (state)
					{
						case DataItemState.Added:
							node.state = DataUpdateState.Add;
							goto case DataItemState.Modified;
						case DataItemState.Modified:
							{
								node.value = value;
							}
							break;
						case DataItemState.Deleted:
							node.state = DataUpdateState.Remove;
							break;
					}
					return node;
				}
			}
		}

		/// <summary>
		/// IM address with its own record type that adds a provider field.
		/// </summary>
		internal class IMProperty : DataItem<IMProperty.NormalRecord>, IContactIMProperty
		{
			public IMProperty()
			{
			}

			public IMProperty(DeviceHelper.AndroidHelper.TypeItem item)
			{
				Record.FromNode(item);
			}

			public IMProperty(ContactResponse.TextItem node)
			{
				Record.FromNode(node);
			}

			public IMProperty(ContactResponse.NamelessItem node)
			{
				Record.id = node.id;
				Record.value = node.value;
			}

			public virtual object Clone()
			{
				IMProperty newitem = (IMProperty)MemberwiseClone();
				newitem.Record = (NormalRecord)Record.Clone();
				return newitem;
			}

			public IMProperty(string name, string value)
			{
				Record.name = name;
				Record.value = value;
			}

			public int Id
			{
				get { return Record.id; }
				set { Record.id = value; }
			}

			public string Name
			{
				get { return Record.name; }
				set { Record.name = value; }
			}

			public string ServiceProvider
			{
				get { return Record.provider; }
				set { Record.provider = value; }
			}

			public string Value
			{
				get { return Record.value; }
				set { Record.value = value; }
			}

			public int Primary
			{
				get { return Record.primary; }
				set { Record.primary = value; }
			}

			public class NormalRecord : DataRecord
			{
				public int id;
				public string name;
				public string provider;
				public string value;
				public int primary;

				public NormalRecord()
				{
					Random rand = new Random(Guid.NewGuid().GetHashCode());
					id = rand.Next();
				}

				public void FromNode(ContactResponse.TextItem node)
				{
					id = node.id;
					this.name = node.name;
					// Both loaders copy the incoming label into name and provider alike.
					this.provider = node.name;
					this.value = node.value;
					this.primary = node.primary;
				}

				internal void FromNode(DeviceHelper.AndroidHelper.TypeItem node)
				{
					id = int.Parse(node.id);
					name = node.type;
					provider = node.type;
					value = node.value;
					primary = node.is_primary;
				}

				public ContactResponse.TextItem ToNode(DataItemState state)
				{
					ContactResponse.TextItem node = new ContactResponse.TextItem();

					node.id = id;
					switch (state)
					{
						case DataItemState.Added:
							node.state = DataUpdateState.Add;
							goto case DataItemState.Modified;
						case DataItemState.Modified:
							{
								node.name = name;
								// An empty name falls back to provider, so an IM entry whose Name
								// was cleared still goes out labelled.
								if (string.IsNullOrEmpty(node.name))
									node.name = provider;
								node.value = value;
								node.primary = primary;
							}
							break;
						case DataItemState.Deleted:
							node.state = DataUpdateState.Remove;
							break;
					}
					return node;
				}

				public ContactResponse.NamelessItem ToNode2(DataItemState state)
				{
					ContactResponse.NamelessItem node = new ContactResponse.NamelessItem();

					node.id = id;
					switch (state)
					{
						case DataItemState.Added:
							node.state = DataUpdateState.Add;
							goto case DataItemState.Modified;
						case DataItemState.Modified:
							{
								node.value = value;
							}
							break;
						case DataItemState.Deleted:
							node.state = DataUpdateState.Remove;
							break;
					}
					return node;
				}
			}
		}

		/// <summary>
		/// Bare text entry used for nicknames and notes.
		/// </summary>
		internal class StringProperty : DataItem<StringProperty.StringRecord>, IContactStringProperty
		{
			public StringProperty()
			{
			}

			public StringProperty(DeviceHelper.AndroidHelper.SingleItem item)
			{
				Record.FromNode(item);
			}

			public StringProperty(string value)
			{
				Record.value = value;
			}

			public StringProperty(ContactResponse.NamelessItem node)
			{
				Record.FromNode(node);
			}

			public virtual object Clone()
			{
				StringProperty newitem = (StringProperty)MemberwiseClone();
				newitem.Record = (StringRecord)Record.Clone();
				return newitem;
			}

			public int Id
			{
				get { return Record.id; }
				set { Record.id = value; }
			}

			public string Value
			{
				get { return Record.value; }
				set { Record.value = value; }
			}

			public class StringRecord : DataRecord
			{
				public int id;
				public string value;

				public StringRecord()
				{
					Random rand = new Random(Guid.NewGuid().GetHashCode());
					id = rand.Next();
				}

				public void FromNode(ContactResponse.NamelessItem node)
				{
					this.id = node.id;
					this.value = node.value;
				}

				internal void FromNode(DeviceHelper.AndroidHelper.SingleItem node)
				{
					id = int.Parse(node.id);
					value = node.value;
				}

				/// <summary>
				/// Added sends the Add state and the value, Modified only the value, and Deleted
				/// the Remove state with just the id.
				/// </summary>
				public ContactResponse.NamelessItem ToNode(DataItemState state)
				{
					ContactResponse.NamelessItem node = new ContactResponse.NamelessItem();
					node.id = id;
					switch (state)
					{
						case DataItemState.Added:
							node.state = DataUpdateState.Add;
							node.value = value;
							break;
						case DataItemState.Modified:
							node.value = value;
							break;
						case DataItemState.Deleted:
							node.state = DataUpdateState.Remove;
							break;
					}
					return node;
				}
			}
		}

		/// <summary>
		/// Postal address with a label name and separate address parts.
		/// </summary>
		internal class AddressProperty : DataItem<AddressProperty.AddressRecord>, IAddressProperty
		{
			public AddressProperty()
			{
			}

			public AddressProperty(DeviceHelper.AndroidHelper.TAddress item)
			{
				Record.FromNode(item);
			}

			public AddressProperty(string name)
			{
				Record.name = name;
			}

			public AddressProperty(ContactResponse.AddressItem node)
			{
				Record.FromNode(node);
			}

			public virtual object Clone()
			{
				AddressProperty newitem = (AddressProperty)MemberwiseClone();
				newitem.Record = (AddressRecord)Record.Clone();
				return newitem;
			}

			/// <summary>
			/// Copies every address part from any IAddressProperty, but not Id or Name. Street
			/// falls back to the source's Address when the source Street is null or empty.
			/// </summary>
			public void Assign(object source)
			{
				IAddressProperty je = source as IAddressProperty;
				if (je != null)
				{
					Country = je.Country;
					Province = je.Province;
					City = je.City;
					SubLocality = je.SubLocality;
					POBox = je.POBox;
					PostalCode = je.PostalCode;
					ExtendedData = je.ExtendedData;
					Address = je.Address;
					Street = string.IsNullOrEmpty(je.Street) ? je.Address : je.Street;
				}
			}

			public int Id
			{
				get { return Record.id; }
				set { Record.id = value; }
			}

			public string Name
			{
				get { return Record.name; }
				set { Record.name = value; }
			}

			public string Address
			{
				get { return Record.address; }
				set { Record.address = value; }
			}

			public string Country
			{
				get { return Record.country; }
				set { Record.country = value; }
			}

			public string SubLocality
			{
				get { return Record.sublocality; }
				set { Record.sublocality = value; }
			}

			public string Province
			{
				get { return Record.province; }
				set { Record.province = value; }
			}

			public string City
			{
				get { return Record.city; }
				set { Record.city = value; }
			}

			public string Street
			{
				get { return Record.street; }
				set { Record.street = value; }
			}

			public string PostalCode
			{
				get { return Record.postcode; }
				set { Record.postcode = value; }
			}

			public string POBox
			{
				get { return Record.pobox; }
				set { Record.pobox = value; }
			}

			public string ExtendedData
			{
				get { return Record.extendedData; }
				set { Record.extendedData = value; }
			}

			/// <summary>
			/// Always reads as empty, and assignments are discarded.
			/// </summary>
			public string CountryCode
			{
				get { return string.Empty; }
				set { }
			}

			public class AddressRecord : DataRecord
			{
				public int id;
				public string name;
				public string address;
				public string country;
				public string sublocality;
				public string province;
				public string city;
				public string street;
				public string postcode;
				public string pobox;
				public string extendedData;

				public AddressRecord()
				{
					Random rand = new Random(Guid.NewGuid().GetHashCode());
					id = rand.Next();
				}

				public void FromNode(ContactResponse.AddressItem node)
				{
					id = node.id;
					this.name = node.name;
					this.address = node.address;
					this.country = node.country;
					this.province = node.province;
					this.city = node.city;
					this.street = node.street;
					this.postcode = node.postcode;
					this.pobox = node.pobox;
					// The protocol's neighborhood field is kept as extendedData, and ToNode sends
					// it back as neighborhood.
					this.extendedData = node.neighborhood;
				}

				internal void FromNode(DeviceHelper.AndroidHelper.TAddress node)
				{
					id = int.Parse(node.id);
					name = node.type;
					address = node.formattedAddress;
					country = node.country;
					city = node.city;
					street = node.street;
					postcode = node.postcode;
					pobox = node.pobox;
					extendedData = node.neighborhood;
				}

				public ContactResponse.AddressItem ToNode(DataItemState state)
				{
					ContactResponse.AddressItem node = new ContactResponse.AddressItem();

					node.id = id;
					switch (state)
					{
						case DataItemState.Added:
							node.state = DataUpdateState.Add;
							goto case DataItemState.Modified;
						case DataItemState.Modified:
							{
								node.name = name;
								node.address = address;
								node.country = country;
								node.province = province;
								node.city = city;
								// A non-empty sublocality is sent inside street, above it:
								// sublocality "A" and street "B" go out as "A\nB". Neither
								// FromNode splits street, so the combined text is what a later
								// load stores in street.
								if (!string.IsNullOrEmpty(sublocality))
								{
									node.street = sublocality + "\n" + street;
								}
								else
								{
									node.street = street;
								}
								node.postcode = postcode;
								node.pobox = pobox;
								node.neighborhood = extendedData;
							}
							break;
						case DataItemState.Deleted:
							node.state = DataUpdateState.Remove;
							break;
					}
					return node;
				}
			}
		}

		/// <summary>
		/// Organization entry with a label name, company, title and further job details.
		/// </summary>
		internal class OrganizationProperty : DataItem<OrganizationProperty.OrganizationRecord>, IOrganizationProperty
		{
			public OrganizationProperty()
			{
			}

			public OrganizationProperty(DeviceHelper.AndroidHelper.TOrganization item)
			{
				Record.FromNode(item);
			}

			public OrganizationProperty(string name, string company, string title)
			{
				Record.name = name;
				Record.company = company;
				Record.title = title;
			}

			public OrganizationProperty(ContactResponse.OrganizationItem node)
			{
				Record.FromNode(node);
			}

			public virtual object Clone()
			{
				OrganizationProperty newitem = (OrganizationProperty)MemberwiseClone();
				newitem.Record = (OrganizationRecord)Record.Clone();
				return newitem;
			}

			public int Id
			{
				get { return Record.id; }
				set { Record.id = value; }
			}

			public string Name
			{
				get { return Record.name; }
				set { Record.name = value; }
			}

			public string Department
			{
				get { return Record.department; }
				set { Record.department = value; }
			}

			public string Company
			{
				get { return Record.company; }
				set { Record.company = value; }
			}

			public string Job
			{
				get { return Record.job; }
				set { Record.job = value; }
			}

			public string Title
			{
				get { return Record.title; }
				set { Record.title = value; }
			}

			public string Symbol
			{
				get { return Record.symbol; }
				set { Record.symbol = value; }
			}

			public string CompanyPronunciation
			{
				get { return Record.pronunciation; }
				set { Record.pronunciation = value; }
			}

			public string OfficeLocation
			{
				get { return Record.officelocation; }
				set { Record.officelocation = value; }
			}

			public class OrganizationRecord : DataRecord
			{
				public int id;
				public string name;
				public string company;
				public string department;
				public string job;
				public string title;
				public string symbol;
				public string pronunciation;
				public string officelocation;

				public OrganizationRecord()
				{
					Random rand = new Random(Guid.NewGuid().GetHashCode());
					id = rand.Next();
				}

				/// <summary>
				/// jobdescription maps to job and phoneticname to pronunciation; the other fields
				/// keep their names.
				/// </summary>
				public void FromNode(ContactResponse.OrganizationItem node)
				{
					id = node.id;
					this.name = node.name;
					this.company = node.company;
					this.department = node.department;
					this.job = node.jobdescription;
					this.title = node.title;
					this.symbol = node.symbol;
					this.pronunciation = node.phoneticname;
					this.officelocation = node.officelocation;
				}

				internal void FromNode(DeviceHelper.AndroidHelper.TOrganization node)
				{
					id = int.Parse(node.id);
					name = node.type;
					company = node.company;
					department = node.department;
					job = node.jobDescription;
					title = node.title;
					symbol = node.symbol;
					pronunciation = node.phoneticName;
					officelocation = node.officeLocation;
				}

				public ContactResponse.OrganizationItem ToNode(DataItemState state)
				{
					ContactResponse.OrganizationItem node = new ContactResponse.OrganizationItem();

					node.id = id;
					switch (state)
					{
						case DataItemState.Added:
							node.state = DataUpdateState.Add;
							goto case DataItemState.Modified;
						case DataItemState.Modified:
							{
								node.name = name;
								node.company = company;
								node.department = department;
								node.jobdescription = job;
								node.title = title;
								node.symbol = symbol;
								node.phoneticname = pronunciation;
								node.officelocation = officelocation;
							}
							break;
						case DataItemState.Deleted:
							node.state = DataUpdateState.Remove;
							break;
					}
					return node;
				}
			}
		}

		/// <summary>
		/// Labelled date such as an anniversary, held as a DateTime.
		/// </summary>
		internal class DateProperty : DataItem<DateProperty.DateRecord>, IContactDateProperty
		{
			public DateProperty()
			{
			}

			public DateProperty(DeviceHelper.AndroidHelper.TypeItem item)
			{
				Record.FromNode(item);
			}

			public DateProperty(string name, DateTime value)
			{
				Record.name = name;
				Record.value = value;
			}

			public DateProperty(ContactResponse.TextItem node)
			{
				Record.FromNode(node);
			}

			public virtual object Clone()
			{
				DateProperty newitem = (DateProperty)MemberwiseClone();
				newitem.Record = (DateRecord)Record.Clone();
				return newitem;
			}

			public DateTime Value
			{
				get { return Record.value; }
				set { Record.value = value; }
			}

			public int Id
			{
				get { return Record.id; }
				set { Record.id = value; }
			}

			public string Name
			{
				get { return Record.name; }
				set { Record.name = value; }
			}

			public class DateRecord : DataRecord
			{
				public int id;
				public string name;
				public DateTime value;
				/// <summary>
				/// Read from the node's primary flag and sent back by ToNode; no property of
				/// DateProperty exposes it.
				/// </summary>
				public bool primary;

				public DateRecord()
				{
					Random rand = new Random(Guid.NewGuid().GetHashCode());
					id = rand.Next();
				}

				/// <summary>
				/// Tries the exact form yyyy-MM-dd first, then any form the invariant culture
				/// accepts. AssumeUniversal reads the text as UTC but returns local time, so
				/// ToUniversalTime brings it back to UTC; a date-only value ends up at midnight
				/// UTC. If both parses fail, value is DateTime.MinValue before the conversion.
				/// </summary>
				public void FromNode(ContactResponse.TextItem node)
				{
					id = node.id;
					name = node.name;
					primary = node.primary != 0;
					if (!DateTime.TryParseExact(node.value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out value))
						DateTime.TryParse(node.value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out value);
					value = value.ToUniversalTime();
				}

				internal void FromNode(DeviceHelper.AndroidHelper.TypeItem node)
				{
					id = int.Parse(node.id);
					name = node.type;
					primary = node.is_primary != 0;
					if (!DateTime.TryParseExact(node.value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out value))
						DateTime.TryParse(node.value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out value);
					value = value.ToUniversalTime();
				}

				/// <summary>
				/// The date goes out as yyyy-MM-dd in the invariant culture with no time zone
				/// conversion, so a value loaded above is written back with the same date.
				/// </summary>
				public ContactResponse.TextItem ToNode(DataItemState state)
				{
					ContactResponse.TextItem node = new ContactResponse.TextItem();

					node.id = id;
					switch (state)
					{
						case DataItemState.Added:
							node.state = DataUpdateState.Add;
							goto case DataItemState.Modified;
						case DataItemState.Modified:
							{
								node.name = name;
								node.primary = primary ? 1 : 0;
								node.value = value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
							}
							break;
						case DataItemState.Deleted:
							node.state = DataUpdateState.Remove;
							break;
					}
					return node;
				}
			}
		}
	}
}
