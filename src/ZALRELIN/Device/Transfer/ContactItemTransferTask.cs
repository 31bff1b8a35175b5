/*
 * Copies one contact from a source device to a destination device. It either merges the contact
 * into a matching destination contact or creates a new one. Transfer is the entry point: it stores
 * the destination's capability flags and the shared ContactsTransferArgs in fields, and the
 * matching, group and merge helpers read those fields afterwards, so both must be set before any
 * helper runs. A match found by FindSameContact is edited in place through the Merge* methods;
 * otherwise the TransferRowTo* methods fill a newly added contact. Property labels pass through
 * ConvertLabel to map source labels onto destination ones, and the result is saved when the
 * destination list supports saving.
 */
#region Using directives

using System;
using System.ComponentModel;
using ZALRELIN.Common;

#endregion

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Handles a single source contact per instance; sourceDevice, destDevice, curTask, Merge,
    /// SkipDuplicate and the step and progress members are inherited from ContentItemTransferTask.
    /// </summary>
    public class ContactItemTransferTask : ContentItemTransferTask
    {
        /// <summary>
        /// The contact being copied; assigned once in the constructor and read by Transfer,
        /// FindSameContact and MergeContacts.
        /// </summary>
        private IContact sContact;
        /// <summary>
        /// Destination capability flags captured at the start of Transfer. MergeNickName and
        /// MergeNote test this field to decide whether each value becomes its own entry or is
        /// folded into an existing one.
        /// </summary>
        private ContactCapacitabilities destCapacitabibities;
        /// <summary>
        /// Shared transfer state handed to Transfer. The duplicate lookup, source account kind
        /// checks, the "any account group holds contacts" test and the default account name used
        /// for group matching all come from it, and the duplicate counter is incremented on it.
        /// </summary>
        private ContactsTransferArgs transferArgs;
        /// <summary>
        /// The task Name falls back in order: full name, then the first phone number's value, then
        /// the first email's value. Example: an empty full name, no phones and one email make Name
        /// that email. With none of these, Name keeps the empty full name.
        /// </summary>
        public ContactItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, IContact sourceItem, TransferOptions options)
            : base(sourceDevice, destDevice, sourceItem, TransferContentType.Contacts, options)
        {
            sContact = sourceItem;
            string name = sourceItem.FullName;
            if (string.IsNullOrEmpty(name))
            {
                if (sourceItem.PhoneNumbers.Count > 0)
                {
                    name = sourceItem.PhoneNumbers[0].Value;
                }
                else if (sourceItem.Emails.Count > 0)
                {
                    name = sourceItem.Emails[0].Value;
                }
            }
            Name = name;
        }
        private void ShowContactInfo(IContact targetContact)
        {
            try
            {
                if (targetContact == null)
                {
                    return;
                }
                Loger.WriteLine(@"AccountName is: " + targetContact.AccountName, LogLevel.Debug);
                Loger.WriteLine(@"AccountType is: " + targetContact.AccountType, LogLevel.Debug);
                Loger.WriteLine(@"CreateTime is: " + targetContact.CreateTime, LogLevel.Debug);
                Loger.WriteLine(@"ModifiedTime is: " + targetContact.ModifiedTime, LogLevel.Debug);
                Loger.WriteLine(@"Favorited is: " + targetContact.Favorited, LogLevel.Debug);
                Loger.WriteLine(@"FamilyPronunciation is: " + targetContact.FamilyPronunciation, LogLevel.Debug);
                Loger.WriteLine(@"GivenPronunciation is: " + targetContact.GivenPronunciation, LogLevel.Debug);
                Loger.WriteLine(@"MiddlePronunciation is: " + targetContact.MiddlePronunciation, LogLevel.Debug);
                Loger.WriteLine(@"MiddleName is: " + targetContact.MiddleName, LogLevel.Debug);
                Loger.WriteLine(@"FullName is: " + targetContact.FullName, LogLevel.Debug);

                if (targetContact.Addresses != null && targetContact.Addresses.Count > 0)
                {
                    foreach (IAddressProperty address in targetContact.Addresses)
                    {
                        Loger.WriteLine("Addresses is: " + address.Address, LogLevel.Debug);
                    }
                }
                if (targetContact.Emails != null && targetContact.Emails.Count > 0)
                {
                    foreach (IContactNormalProperty email in targetContact.Emails)
                    {
                        Loger.WriteLine("Emails is: " + email.Value, LogLevel.Debug);
                    }
                }

                if (targetContact.Groups != null && targetContact.Groups.Count > 0)
                {
                    foreach (IContactGroupProperty group in targetContact.Groups)
                    {
                        Loger.WriteLine("GroupsID is: " + group.Id + ", GroupsName is: " + group.Name, LogLevel.Debug);
                    }
                }
                else { Loger.WriteLine("Groups is: null", LogLevel.Debug); }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("ShowContactInfo failed: ", ex);
            }
        }

        /// <summary>
        /// Returns true unless the synchronous save through ExecuteTask reports failure. With
        /// inTransaction set, the save task is only started and its progress forwarded; it stays in
        /// curTask and is not executed here. Without a transaction, the save is executed and
        /// awaited here and curTask is cleared.
        /// </summary>
        internal bool Transfer(bool inTransaction, ContactsTransferArgs transferArgs)
        {
            StartWorking();
            // Both fields must be assigned before FindSameContact, ProcessContactGroup and the
            // merges run, because those helpers read them rather than taking them as arguments.
            this.destCapacitabibities = destDevice.ContactManager.Capacitabibities;
            this.transferArgs = transferArgs;
            bool ret = true;
            this.Step = ContentItemTransferStep.Start;
            IContactList destContactData = this.destDevice.ContactManager.Contacts;
            // Tested after the edits. Without the SupportSave flag, the contact is changed in
            // memory only: it is neither saved nor reported through OnSaveCompleted.
            MobileSyncMethods syncMethod = destContactData.SupportSyncMethods;
            IContact targetContact;
            // A match depends on the options. With SkipDuplicate, transferArgs supplies it; with
            // Merge, the destination list is scanned. In all other cases a new contact is created.
            if (FindSameContact(sContact, destContactData, out targetContact))
            {
                string name = sContact.FullName;
                string dname = targetContact.FullName;
                // Edits to an existing contact are bracketed by BeginEdit and EndEdit. Groups are
                // processed first, then every property list is merged.
                targetContact.BeginEdit();
                ProcessContactGroup(sContact, targetContact);
                MergeContacts(targetContact, sContact);
                targetContact.EndEdit();
                // The source is counted as a duplicate even though its data was merged into the
                // matched contact.
                transferArgs.IncDuplicatedCount();
                Loger.Trace(string.Format("Found a same contact '{0}'", StringUtils.TrimLength(dname, 50, true)));
            }
            else
            {
                // The new contact is created from the three name parts. The remaining properties
                // are then copied one list at a time, after group membership is set.
                targetContact = destContactData.Add(sContact.GivenName, sContact.MiddleName, sContact.FamilyName);
                ProcessContactGroup(sContact, targetContact);
                TransferRowToContact(sContact, targetContact);
                TransferRowToPhoneNumbers(sContact.PhoneNumbers, targetContact);
                TransferRowToAddress(sContact.Addresses, targetContact);
                TransferRowToOrg(sContact.Organizations, targetContact);
                TransferRowToIM(sContact.IMAddresses, targetContact);
                TransferRowToEmails(sContact.Emails, targetContact);
                TransferRowToWeb(sContact.Websites, targetContact);
                TransferRowToDate(sContact.Dates, targetContact);
                TransferRowToNickName(sContact.NickNames, targetContact);
                TransferRowToNotes(sContact.Notes, targetContact);
                TransferRowToSip(sContact.Sips, targetContact);
                // MaidenName, social profiles and related names exist only on IContact2, so they
                // are copied only when both contacts implement it.
                IContact2 ic2 = sContact as IContact2;
                IContact2 destic2 = targetContact as IContact2;
                if (ic2 != null && destic2 != null)
                {
                    destic2.MaidenName = ic2.MaidenName;
                    TransferRowToSocialProfiles(ic2.SocialProfiles, destic2);
                    TransferRowToRelatedNames(ic2.RelatedNames, destic2);
                }
            }
            if ((syncMethod & MobileSyncMethods.SupportSave) == MobileSyncMethods.SupportSave)
            {
                // An unchanged contact skips the save but still raises OnSaveCompleted with
                // Success, so completion handling runs without a round trip to the device.
                if (targetContact.ItemState != DataItemState.Unchanged)
                {
                    // Save returns a task or null. A null task leaves ret at true with nothing
                    // executed or subscribed.
                    curTask = targetContact.Save(new SyncItemCompletedHandler(OnSaveCompleted), null);
                    if (curTask != null)
                    {
                        if (inTransaction)
                        {
                            // Inside a transaction only progress reporting is attached, so the
                            // outer operation sees this item's save progress.
                            curTask.ProgressChanged += OnProgress;
                        }
                        else
                        {
                            // The second argument gives this save the full weight of the step; the
                            // boolean result of ExecuteTask becomes the return value.
                            ret = base.ExecuteTask(curTask, 1d);
                            curTask = null;
                        }
                    }
                }
                else
                {
                    this.OnSaveCompleted(curTask, new SyncItemCompletedEventArgs(null, targetContact,
                         SyncResult.Success, 0, string.Empty, SyncItemAction.None));
                }
            }
            return ret;
        }

        /// <summary>
        /// Forwards save progress into this task's step progress; it is attached only for saves
        /// started inside a transaction.
        /// </summary>
        private void OnProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            ReportStepProgress(e);
        }

        /// <summary>
        /// Each Merge* call adds source values the destination lacks and relabels entries that
        /// match. None of them removes a destination entry, though MergeName and MergePicture
        /// overwrite some scalar fields.
        /// </summary>
        private void MergeContacts(IContact destContact, IContact srcContact)
        {
            MergePhoneNumber(srcContact, destContact);
            MergeEmail(srcContact, destContact);
            MergeIM(srcContact, destContact);
            MergeDate(srcContact, destContact);
            MergeAddress(srcContact, destContact);
            MergeOrganization(srcContact, destContact);
            MergeWebSite(srcContact, destContact);
            MergeSip(srcContact, destContact);
            MergeNote(srcContact, destContact);
            MergePicture(srcContact, destContact);
            MergeNickName(srcContact, destContact);
            MergeName(srcContact, destContact);
            IContact2 ic2 = sContact as IContact2;
            IContact2 destic2 = destContact as IContact2;
            if (ic2 != null && destic2 != null)
            {
                destic2.MaidenName = ic2.MaidenName;
                MergeRelatedNames(ic2, destic2);
                MergeSocialProfiles(ic2, destic2);
            }
        }

        /// <summary>
        /// Times and the Favorited flag are copied unconditionally. The text fields are copied only
        /// when the source has a value, so a blank source never clears destination text. Given and
        /// family names are not touched here.
        /// </summary>
        private void MergeName(IContact srcContact, IContact destContact)
        {
            destContact.CreateTime = srcContact.CreateTime;
            destContact.ModifiedTime = srcContact.ModifiedTime;
            if (!string.IsNullOrEmpty(srcContact.FamilyPronunciation))
            {
                destContact.FamilyPronunciation = srcContact.FamilyPronunciation;
            }
            destContact.Favorited = srcContact.Favorited;
            if (!string.IsNullOrEmpty(srcContact.GivenPronunciation))
            {
                destContact.GivenPronunciation = srcContact.GivenPronunciation;
            }

            if (!string.IsNullOrEmpty(srcContact.MiddlePronunciation))
            {
                destContact.MiddlePronunciation = srcContact.MiddlePronunciation;
            }
            if (!string.IsNullOrEmpty(srcContact.MiddleName))
            {
                destContact.MiddleName = srcContact.MiddleName;
            }
            if (!string.IsNullOrEmpty(srcContact.RingTone))
            {
                destContact.RingTone = srcContact.RingTone;
            }
            if (!string.IsNullOrEmpty(srcContact.Suffix))
            {
                destContact.Suffix = srcContact.Suffix;
            }
            if (!string.IsNullOrEmpty(srcContact.Prefix))
            {
                destContact.Prefix = srcContact.Prefix;
            }
        }

        /// <summary>
        /// Compares case-insensitively under the current culture. Used to avoid adding a nickname
        /// or note the destination already has; for example "Bob" and "bob" count as present.
        /// </summary>
        private bool PropExists(IContactStringPropertyList list, string value)
        {
            foreach (IContactStringProperty prop in list)
            {
                if (string.Equals(prop.Value, value, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private bool FindProp(IContactStringPropertyList list, string note, out IContactStringProperty prop)
        {
            prop = null;
            foreach (IContactStringProperty lprop in list)
            {
                string value = lprop.Value;
                prop = lprop;
                return !string.IsNullOrEmpty(value) && value.EndsWith(note);
            }
            return false;
        }

        /// <summary>
        /// Deleted or empty source nicknames are skipped. When the destination supports nicknames,
        /// each value becomes its own entry unless an equal one already exists.
        /// </summary>
        private void MergeNickName(IContact srcContact, IContact destContact)
        {
            foreach (IContactStringProperty source in srcContact.NickNames)
            {
                if (source.ItemState == DataItemState.Deleted || string.IsNullOrEmpty(source.Value))
                {
                    continue;
                }
                if ((destCapacitabibities & ContactCapacitabilities.SupportNickName) == ContactCapacitabilities.SupportNickName)
                {
                    if (!PropExists(destContact.NickNames, source.Value))
                    {
                        destContact.NickNames.Add(source.Value);
                    }
                }
                else
                {
                    // Without that support, the value is appended on a new line to the entry
                    // FindProp hands back. A new entry is added only when FindProp yields none.
                    IContactStringProperty prop;
                    if (!FindProp(destContact.NickNames, source.Value, out prop))
                    {
                        if (prop != null)
                        {
                            prop.BeginEdit();
                            {
                                prop.Value += Environment.NewLine + source.Value;
                            }
                            prop.EndEdit();

                        }
                        else
                        {
                            destContact.NickNames.Add(source.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picture is overwritten whenever the source has one. PictureData is copied only into a
        /// destination with no image bytes, so existing image data is kept.
        /// </summary>
        private void MergePicture(IContact srcContact, IContact destContact)
        {
            if (!string.IsNullOrEmpty(srcContact.Picture))
            {
                destContact.Picture = srcContact.Picture;
            }
            if (srcContact.PictureData != null && srcContact.PictureData.Length > 0)
            {
                if (destContact.PictureData == null || destContact.PictureData.Length == 0)
                {
                    destContact.PictureData = srcContact.PictureData;
                }
            }
        }

        /// <summary>
        /// Numbers match after removing spaces and dashes; for example "555-12 34" and "5551234"
        /// are the same. A match with a different label takes the source's converted label. An
        /// unmatched number is added with its original formatting. Deleted and empty numbers are
        /// skipped.
        /// </summary>
        private void MergePhoneNumber(IContact srcContact, IContact destContact)
        {
            foreach (IContactNormalProperty srcPhoneNumber in srcContact.PhoneNumbers)
            {
                if (srcPhoneNumber.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                bool exists = false;
                string srcType = ConvertLabel(sourceDevice, srcPhoneNumber.Name, destDevice, PropertyLabelType.Phone);
                if (string.IsNullOrEmpty(srcPhoneNumber.Value))
                {
                    continue;
                }

                // The same normalization is applied to both sides below, so only spaces and dashes
                // are ignored; other punctuation such as parentheses still has to agree.
                String srcNumber = StringUtils.SafeReplace(srcPhoneNumber.Value, new string[] { " ", "-" }, string.Empty);
                foreach (IContactNormalProperty destPhoneNumber in destContact.PhoneNumbers)
                {
                    String destNumber = StringUtils.SafeReplace(destPhoneNumber.Value, new string[] { " ", "-" }, string.Empty);

                    if (TransferUtils.SameText(srcNumber, destNumber))
                    {
                        exists = true;
                        // Same value and same label means the entry already agrees, so no edit is
                        // opened.
                        if (TransferUtils.SameText(srcType, destPhoneNumber.Name))
                        {
                            break;
                        }
                        destPhoneNumber.BeginEdit();
                        destPhoneNumber.Name = srcType;
                        destPhoneNumber.EndEdit();
                        break;
                    }
                }
                // Reaching here without a match means no destination number equals this one after
                // normalization, so it is appended under the converted label.
                if (!exists)
                {
                    destContact.PhoneNumbers.Add(srcType,
                       srcPhoneNumber.Value);
                }
            }
        }

        /// <summary>
        /// Applies the MergePhoneNumber rules to SIP addresses: spaces and dashes are ignored, a
        /// matched entry is relabeled, and an unmatched value is added.
        /// </summary>
        private void MergeSip(IContact srcContact, IContact destContact)
        {
            foreach (IContactNormalProperty srcSip in srcContact.Sips)
            {
                if (srcSip.ItemState == DataItemState.Deleted)
                {
                    continue;
                }

                bool exists = false;
                string srcSipType = ConvertLabel(sourceDevice, srcSip.Name, destDevice, PropertyLabelType.Phone);
                if (string.IsNullOrEmpty(srcSip.Value))
                {
                    continue;
                }

                String srcSipNumber = StringUtils.SafeReplace(srcSip.Value, new string[] { " ", "-" }, string.Empty);
                foreach (IContactNormalProperty destSip in destContact.Sips)
                {
                    String destSipNumber = StringUtils.SafeReplace(destSip.Value, new string[] { " ", "-" }, string.Empty);

                    if (TransferUtils.SameText(srcSipNumber, destSipNumber))
                    {
                        exists = true;
                        if (TransferUtils.SameText(srcSipType, destSip.Name))
                        {
                            break;
                        }
                        destSip.BeginEdit();
                        destSip.Name = srcSipType;
                        destSip.EndEdit();
                        break;
                    }
                }
                if (!exists)
                {
                    destContact.Sips.Add(srcSipType, srcSip.Value);
                }
            }
        }

        /// <summary>
        /// Related names are compared with spaces and dashes removed, so "A-B", "A B" and "AB" are
        /// equal. Labels are mapped through the CustomPhonetic label table.
        /// </summary>
        private void MergeRelatedNames(IContact2 srcContact, IContact2 destContact)
        {
            foreach (IContactNormalProperty srcName in srcContact.RelatedNames)
            {
                if (srcName.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                bool exists = false;
                string srcNameType = ConvertLabel(this.sourceDevice, srcName.Name, this.destDevice, PropertyLabelType.CustomPhonetic);
                if (string.IsNullOrEmpty(srcName.Value))
                {
                    continue;
                }

                String srcRelatedName = StringUtils.SafeReplace(srcName.Value, new string[] { " ", "-" }, string.Empty);
                foreach (IContactNormalProperty destName in destContact.RelatedNames)
                {
                    String destUrl = StringUtils.SafeReplace(destName.Value, new string[] { " ", "-" }, string.Empty);

                    if (TransferUtils.SameText(srcRelatedName, destUrl))
                    {
                        exists = true;
                        if (TransferUtils.SameText(srcNameType, destName.Name))
                        {
                            break;
                        }

                        destName.BeginEdit();
                        destName.Name = srcNameType;
                        destName.EndEdit();
                        break;
                    }
                }

                if (!exists)
                {
                    destContact.RelatedNames.Add(srcNameType, srcName.Value);
                }
            }
        }

        /// <summary>
        /// Profiles match on value through SameText without normalization. On a label change the
        /// service provider is copied as well, and a newly added profile carries the source's
        /// provider.
        /// </summary>
        private void MergeSocialProfiles(IContact2 srcContact, IContact2 destContact)
        {
            foreach (IContactIMProperty srcProfile in srcContact.SocialProfiles)
            {
                if (srcProfile.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                bool exists = false;
                string srcProfileType = ConvertLabel(this.sourceDevice, srcProfile.Name, this.destDevice, PropertyLabelType.CustomPhonetic);
                if (string.IsNullOrEmpty(srcProfile.Value))
                {
                    continue;
                }

                foreach (IContactIMProperty destEmail in destContact.SocialProfiles)
                {
                    if (TransferUtils.SameText(srcProfile.Value, destEmail.Value))
                    {
                        exists = true;
                        if (TransferUtils.SameText(srcProfileType, destEmail.Name))
                        {
                            break;
                        }
                        destEmail.BeginEdit();
                        destEmail.Name = srcProfileType;
                        destEmail.ServiceProvider = srcProfile.ServiceProvider;
                        destEmail.EndEdit();
                        break;
                    }
                }
                if (!exists)
                {
                    IContactIMProperty newEmail = destContact.SocialProfiles.Add(srcProfileType, srcProfile.Value);
                    newEmail.ServiceProvider = srcProfile.ServiceProvider;
                }
            }
        }

        /// <summary>
        /// Emails match by value through SameText without normalization. Matched entries are
        /// relabeled to the source's converted label; others are added.
        /// </summary>
        private void MergeEmail(IContact srcContact, IContact destContact)
        {
            foreach (IContactNormalProperty srcEmail in srcContact.Emails)
            {
                if (srcEmail.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                bool exists = false;
                string srcEmailType = ConvertLabel(sourceDevice, srcEmail.Name, destDevice, PropertyLabelType.Email);
                if (string.IsNullOrEmpty(srcEmail.Value))
                {
                    continue;
                }
                
                foreach (IContactNormalProperty destEmail in destContact.Emails)
                {
                    if (TransferUtils.SameText(srcEmail.Value, destEmail.Value))
                    {
                        exists = true;
                        if (TransferUtils.SameText(srcEmailType, destEmail.Name))
                        {
                            break;
                        }
                        destEmail.BeginEdit();
                        destEmail.Name = srcEmailType;
                        destEmail.EndEdit();
                        break;
                    }
                }
                if (!exists)
                {
                    destContact.Emails.Add(srcEmailType, srcEmail.Value);
                }
            }
        }

        /// <summary>
        /// IM addresses follow the email pattern and also carry the service provider, both when a
        /// matched entry is relabeled and when a new one is added.
        /// </summary>
        private void MergeIM(IContact srcContact, IContact destContact)
        {
            foreach (IContactIMProperty srcIM in srcContact.IMAddresses)
            {
                if (srcIM.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                bool exists = false;
                string srcIMType = ConvertLabel(sourceDevice, srcIM.Name, destDevice, PropertyLabelType.IM);
                if (string.IsNullOrEmpty(srcIM.Value))
                {
                    continue;
                }
                foreach (IContactIMProperty destIM in destContact.IMAddresses)
                {
                    if (TransferUtils.SameText(srcIM.Value, destIM.Value))
                    {
                        exists = true;
                        if (TransferUtils.SameText(srcIMType, destIM.Name))
                        {
                            break;
                        }
                        destIM.BeginEdit();
                        destIM.Name = srcIMType;
                        destIM.ServiceProvider = srcIM.ServiceProvider;
                        destIM.EndEdit();
                        break;
                    }
                }
                if (!exists)
                {
                    IContactIMProperty newIM = destContact.IMAddresses.Add(srcIMType, srcIM.Value);
                    newIM.ServiceProvider = srcIM.ServiceProvider;
                }
            }
        }

        /// <summary>
        /// Dates match when they fall on the same calendar day and either the converted label
        /// equals the destination's or both label names agree ignoring case. A same-day pair with
        /// unrelated labels does not match, so the source date is added as a separate entry.
        /// </summary>
        private void MergeDate(IContact srcContact, IContact destContact)
        {
            foreach (IContactDateProperty srcDate in srcContact.Dates)
            {
                if (srcDate.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                bool exists = false;
                string srcLabelName;
                // This overload also returns the source label's name, used as the second matching
                // key below.
                string srcDateType = ConvertLabel(sourceDevice, srcDate.Name, destDevice, PropertyLabelType.Date, out srcLabelName);
                string destType, destLabelName;

                foreach (IContactDateProperty destDate in destContact.Dates)
                {
                    // Resolves the destination entry's label name so it can be compared with
                    // srcLabelName.
                    GetContactPropertyType(destDate.Name, destDevice, PropertyLabelType.Date, out destType, out destLabelName);

                    // Only the date part is compared, so entries differing only in time of day
                    // count as the same date.
                    if (srcDate.Value.Date == destDate.Value.Date)
                    {
                        if (TransferUtils.SameText(srcDateType, destDate.Name) || string.Equals(srcLabelName, destLabelName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            exists = true;
                            if (TransferUtils.SameText(srcDateType, destDate.Name))
                            {
                                break;
                            }
                            destDate.BeginEdit();
                            destDate.Name = srcDateType;
                            destDate.EndEdit();
                            break;
                        }
                    }
                }
                if (!exists)
                {
                    destContact.Dates.Add(srcDateType, srcDate.Value);
                }
            }
        }

        /// <summary>
        /// Addresses match when the streets pass SameTextStart and city, province, country, postal
        /// code and PO box each pass SameText. A matched address is relabeled. A new address copies
        /// each component plus the combined Address text.
        /// </summary>
        private void MergeAddress(IContact srcContact, IContact destContact)
        {
            foreach (IAddressProperty srcAddress in srcContact.Addresses)
            {
                if (srcAddress.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                bool exists = false;
                string srcType = ConvertLabel(sourceDevice, srcAddress.Name, destDevice, PropertyLabelType.Address);
                foreach (IAddressProperty destAddress in destContact.Addresses)
                {
                    if (TransferUtils.SameTextStart(srcAddress.Street, destAddress.Street)
                        && TransferUtils.SameText(srcAddress.City, destAddress.City)
                        && TransferUtils.SameText(srcAddress.Province, destAddress.Province)
                        && TransferUtils.SameText(srcAddress.Country, destAddress.Country)
                        && TransferUtils.SameText(srcAddress.PostalCode, destAddress.PostalCode)
                        && TransferUtils.SameText(srcAddress.POBox, destAddress.POBox))
                    {
                        exists = true;
                        if (TransferUtils.SameText(srcType, destAddress.Name))
                        {
                            break;
                        }
                        destAddress.BeginEdit();
                        destAddress.Name = srcType;
                        destAddress.EndEdit();
                        break;
                    }
                }
                if (!exists)
                {
                    IAddressProperty destAddress = destContact.Addresses.Add(srcType);
                    destAddress.Address = srcAddress.Address;
                    destAddress.Country = srcAddress.Country;
                    destAddress.Province = srcAddress.Province;
                    destAddress.City = srcAddress.City;
                    destAddress.SubLocality = srcAddress.SubLocality;
                    destAddress.Street = srcAddress.Street;
                    destAddress.PostalCode = srcAddress.PostalCode;
                    destAddress.POBox = srcAddress.POBox;
                }
            }
        }

        /// <summary>
        /// Organizations match only when company, title, department, job and office location all
        /// agree. A new one gets those five fields, not the symbol or company pronunciation that
        /// TransferRowToOrg copies.
        /// </summary>
        private void MergeOrganization(IContact srcContact, IContact destContact)
        {
            foreach (IOrganizationProperty srcOrg in srcContact.Organizations)
            {
                if (srcOrg.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                bool exists = false;
                string srcType = ConvertLabel(sourceDevice, srcOrg.Name, destDevice, PropertyLabelType.Organization);
                foreach (IOrganizationProperty destOrg in destContact.Organizations)
                {
                    if (TransferUtils.SameText(srcOrg.Company, destOrg.Company)
                        && TransferUtils.SameText(srcOrg.Title, destOrg.Title)
                        && TransferUtils.SameText(srcOrg.Department, destOrg.Department)
                        && TransferUtils.SameText(srcOrg.Job, destOrg.Job)
                        && TransferUtils.SameText(srcOrg.OfficeLocation, destOrg.OfficeLocation))
                    {
                        exists = true;
                        if (TransferUtils.SameText(srcType, destOrg.Name))
                        {
                            break;
                        }
                        destOrg.BeginEdit();
                        destOrg.Name = srcType;
                        destOrg.EndEdit();
                        break;
                    }
                }
                if (!exists)
                {
                    IOrganizationProperty destOrg = destContact.Organizations.Add(srcType, srcOrg.Company, srcOrg.Title);
                    destOrg.Department = srcOrg.Department;
                    destOrg.Job = srcOrg.Job;
                    destOrg.OfficeLocation = srcOrg.OfficeLocation;
                }
            }
        }

        /// <summary>
        /// Websites match by value through SameText. Matched entries are relabeled; others are
        /// added under the converted label.
        /// </summary>
        private void MergeWebSite(IContact srcContact, IContact destContact)
        {
            foreach (IContactNormalProperty srcURL in srcContact.Websites)
            {
                if (srcURL.ItemState == DataItemState.Deleted)
                {
                    continue;
                }

                bool exists = false;
                string srcURLType = ConvertLabel(sourceDevice, srcURL.Name, destDevice, PropertyLabelType.Url);
                if (string.IsNullOrEmpty(srcURL.Value))
                {
                    continue;
                }
                
                foreach (IContactNormalProperty destURL in destContact.Websites)
                {
                    if (TransferUtils.SameText(srcURL.Value, destURL.Value))
                    {
                        exists = true;
                        if (TransferUtils.SameText(srcURLType, destURL.Name))
                        {
                            break;
                        }
                        destURL.BeginEdit();
                        destURL.Name = srcURLType;
                        destURL.EndEdit();
                        break;
                    }
                }
                if (!exists)
                {
                    destContact.Websites.Add(srcURLType, srcURL.Value);
                }
            }
        }

        /// <summary>
        /// Notes follow the nickname rules, gated on SupportNote: separate entries when supported,
        /// otherwise folded line by line into the entry FindProp returns.
        /// </summary>
        private void MergeNote(IContact srcContact, IContact destContact)
        {
            foreach (IContactStringProperty source in srcContact.Notes)
            {
                if (source.ItemState == DataItemState.Deleted || string.IsNullOrEmpty(source.Value))
                {
                    continue;
                }
                if ((destCapacitabibities & ContactCapacitabilities.SupportNote) == ContactCapacitabilities.SupportNote)
                {
                    if (!PropExists(destContact.Notes, source.Value))
                    {
                        destContact.Notes.Add(source.Value);
                    }
                }
                else
                {
                    IContactStringProperty prop;
                    if (!FindProp(destContact.Notes, source.Value, out prop))
                    {
                        if (prop != null)
                        {
                            prop.BeginEdit();
                            {
                                prop.Value += Environment.NewLine + source.Value;
                            }
                            prop.EndEdit();

                        }
                        else
                        {
                            destContact.Notes.Add(source.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends "_" and the account type unless the name already ends with that suffix, ignoring
        /// case. Example: ("Ungrouped", any, "T") gives "Ungrouped_T", and "Ungrouped_T" stays
        /// unchanged. An empty group name returns the account type alone.
        /// </summary>
        private string GroupNameConcatAccount(string groupName, string accountName, string accountType)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return accountType;
            }
            if (!string.IsNullOrEmpty(accountType) && !groupName.EndsWith("_" + accountType, StringComparison.CurrentCultureIgnoreCase))
            {
                return groupName += "_" + accountType;
            }
            return groupName;
        }

        /// <summary>
        /// Scans the destination groups under the group list's SyncRoot for one with both the given
        /// name and account. An empty account name never matches, so null is returned in that case.
        /// </summary>
        private IContactGroup FindDestGroup(string accountName, string groupName)
        {
            lock ((this.destDevice.ContactManager.Groups).SyncRoot)
            {
                foreach (IContactGroup destGroup in destDevice.ContactManager.Groups)
                {
                    if (TransferUtils.SameText(groupName, destGroup.Name))
                    {
                        if (!string.IsNullOrEmpty(accountName) && TransferUtils.SameText(destGroup.AccountName, accountName))
                        {
                            return destGroup;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds destination group ids to the target contact, checking Contains first so an id is
        /// never added twice.
        /// </summary>
        private void ProcessContactGroup(IContact sContact, IContact targetContact)
        {
            if (sContact.Groups.Count > 0)
            {
                // In Sync connection mode, groups are matched by the source account name and group
                // name. In any other mode, each destination group is tested with
                // IsContactBelongsToGroup.
                if (destDevice.Connection.Mode == DeviceConnectionMode.Sync)
                {
                    foreach (IContactGroupProperty sGroup in sContact.Groups)
                    {
                        IContactGroup destGroup = FindDestGroup(sContact.AccountName, sGroup.Name);
                        if (destGroup != null)
                        {
                            int destId = destGroup.Id;
                            if (!targetContact.Groups.Contains(destId))
                            {
                                targetContact.Groups.Add(destId);
                            }
                        }
                    }
                }
                else
                {
                    foreach (IContactGroupProperty sGroup in sContact.Groups)
                    {
                        // The lock is taken per source group and held while the whole destination
                        // group list is scanned, so one source group can add several destination
                        // ids.
                        lock ((this.destDevice.ContactManager.Groups).SyncRoot)
                        {
                            foreach (IContactGroup destGroup in destDevice.ContactManager.Groups)
                            {
                                if (IsContactBelongsToGroup(sContact, sGroup, destGroup))
                                {
                                    int destId = destGroup.Id;
                                    if (!targetContact.Groups.Contains(destId))
                                    {
                                        targetContact.Groups.Add(destId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (transferArgs.GetSourceAccountType(sContact.AccountName) != AccountKind.Local)
            {
                // A contact without groups from a non-local account is placed by account type.
                // When some group of that account holds contacts, it goes into "Ungrouped_<type>";
                // otherwise it goes into a group named after the type itself. Both are looked up
                // in the default account.
                if (transferArgs.IsAnyAccountGroupContainsContacts(sContact.AccountName))
                {
                    // -1 means no group. It is replaced, and the id added, only when the account
                    // type is non-empty and the lookup finds a group.
                    int srcId = -1;
                    string tempName = @"Ungrouped";
                    if (!string.IsNullOrEmpty(sContact.AccountType))
                    {
                        tempName = GroupNameConcatAccount(tempName, sContact.AccountName, sContact.AccountType);
                        srcId = GetGroupIDByName(tempName, transferArgs.defaultAccountName);
                        if (srcId > -1 && !targetContact.Groups.Contains(srcId))
                        {
                            targetContact.Groups.Add(srcId);
                        }
                    }
                }
                else
                {
                    // Example: account type "T" with no populated groups looks up a
                    // default-account group named "T"; if none exists, the contact gets no group.
                    int srcId = GetGroupIDByName(sContact.AccountType, transferArgs.defaultAccountName);
                    if (srcId > -1 && !targetContact.Groups.Contains(srcId))
                    {
                        targetContact.Groups.Add(srcId);
                    }
                }
            }
        }

        /// <summary>
        /// Only groups of the default account can match. The source group matches on its own name
        /// for local-account contacts, on the name the source device lists for its id, or on that
        /// name with the account type suffix. Example: source group "G" with type "T" matches
        /// destination group "G_T".
        /// </summary>
        private bool IsContactBelongsToGroup(IContact sourceContact, IContactGroupProperty contactGroup, IContactGroup targetGroup)
        {
            if (TransferUtils.SameText(targetGroup.AccountName, transferArgs.defaultAccountName))
            {
                if (transferArgs.GetSourceAccountType(sourceContact.AccountName) == AccountKind.Local
                    && TransferUtils.SameText(contactGroup.Name, targetGroup.Name))
                {
                    return true;
                }
                string srcGroupName = GetGroupNameById(sourceDevice, contactGroup.GroupId);
                if (TransferUtils.SameText(srcGroupName, targetGroup.Name))
                {
                    return true;
                }
                srcGroupName = GroupNameConcatAccount(srcGroupName, sourceContact.AccountName, sourceContact.AccountType);
                if (TransferUtils.SameText(srcGroupName, targetGroup.Name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the id of the first destination group that matches both name and account, or -1.
        /// Callers test for a value greater than -1.
        /// </summary>
        private int GetGroupIDByName(string groupName, string accountName)
        {
            lock ((this.destDevice.ContactManager.Groups).SyncRoot)
            {
                foreach (IContactGroup destGroup in destDevice.ContactManager.Groups)
                {
                    if (TransferUtils.SameText(destGroup.Name, groupName) && TransferUtils.SameText(destGroup.AccountName, accountName))
                    {
                        return destGroup.Id;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the name of the group with this id on the given device, or an empty string when
        /// no group has it.
        /// </summary>
        private string GetGroupNameById(IMobileDevice device, int groupId)
        {
            foreach (IContactGroup group in device.ContactManager.Groups)
            {
                if (group.Id == groupId)
                {
                    return group.Name;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Every name part of both contacts first passes through the same SafeReplace call.
        /// Contacts match when their full names are equal, or when given, middle and family names
        /// agree, either directly or with given and family swapped. Example: given "A" and family
        /// "B" matches given "B" and family "A".
        /// </summary>
        private bool ContactNameEquals(IContact contact1, IContact contact2)
        {
            bool ret = false;
            string fullName1 = StringUtils.SafeReplace(contact1.FullName, " +", "");
            string fullName2 = StringUtils.SafeReplace(contact2.FullName, " +", "");
            string family1 = StringUtils.SafeReplace(contact1.FamilyName, " +", "");
            string family2 = StringUtils.SafeReplace(contact2.FamilyName, " +", "");
            string middle1 = StringUtils.SafeReplace(contact1.MiddleName, " +", "");
            string middle2 = StringUtils.SafeReplace(contact2.MiddleName, " +", "");
            string given1 = StringUtils.SafeReplace(contact1.GivenName, " +", "");
            string given2 = StringUtils.SafeReplace(contact2.GivenName, " +", "");
            if (fullName1 == fullName2)
            {
                ret = true;
            }
            else
            {
                if (family1 == family2 && middle1 == middle2 && given1 == given2)
                {
                    ret = true;
                }
                else if (family1 == given2 && middle1 == middle2 && given1 == family2)
                {
                    ret = true;
                }
                else if (given1 + middle1 + family1 == given2 + middle2 + family2)
                {
                    ret = true;
                }
                else if (given1 + middle1 + family1 == family2 + middle2 + given2)
                {
                    ret = true;
                }
                else if (family1 + middle1 + given1 == family2 + middle2 + given2)
                {
                    ret = true;
                }
                else if (family1 + middle1 + given1 == given2 + middle2 + family2)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Two contacts with no numbers count as the same. Otherwise one shared number, ignoring
        /// spaces and dashes, is enough. When only one side has numbers, the loops find no pair and
        /// the result is false, unlike the email check below.
        /// </summary>
        private bool IsSameNumbers(IContact sContact, IContact destContact)
        {
            if (sContact.PhoneNumbers.Count == 0 && destContact.PhoneNumbers.Count == 0)
            {
                return true;
            }

            {
                foreach (IContactNormalProperty srcPhone in sContact.PhoneNumbers)
                {
                    string sNumber = StringUtils.SafeReplace(srcPhone.Value, new string[] { " ", "-" }, string.Empty);
                    foreach (IContactNormalProperty destPhone in destContact.PhoneNumbers)
                    {
                        String dNumber = StringUtils.SafeReplace(destPhone.Value, new string[] { " ", "-" }, string.Empty);
                        if (TransferUtils.SameText(sNumber, dNumber))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A side without addresses matches, so that a merge can add them; else one shared address
        /// is enough.
        /// </summary>
        private bool IsSameEmails(IContact sContact, IContact destContact)
        {
            if (sContact.Emails.Count == 0 || destContact.Emails.Count == 0)
            {
                return true;
            }

            foreach (IContactNormalProperty srcEmail in sContact.Emails)
            {
                foreach (IContactNormalProperty destEmail in destContact.Emails)
                {
                    if (TransferUtils.SameText(srcEmail.Value, destEmail.Value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// With SkipDuplicate, the duplicate lookup in transferArgs decides. With Merge, the
        /// destination list is scanned under its SyncRoot and the first contact with an equal name,
        /// a shared or jointly absent phone set and compatible emails is taken. With neither
        /// option, or without a match, it returns false and Transfer adds a new contact.
        /// </summary>
        private bool FindSameContact(IContact sContact, IContactList tContactData, out IContact targetContact)
        {
            if (SkipDuplicate)
            {
                bool bFind = transferArgs.FindDuplicateItem(sContact, out targetContact);
                return bFind;
            }
            if (Merge)
            {
                lock ((tContactData).SyncRoot)
                {
                    foreach (IContact tContact in tContactData)
                    {
                        bool bNameEquals = this.ContactNameEquals(sContact, tContact);
                        if (bNameEquals)
                        {
                            bool mergeNumber = this.IsSameNumbers(sContact, tContact);
                            bool mergeEmails = this.IsSameEmails(sContact, tContact);
                            // All three checks must hold. Name alone is not enough, so two
                            // contacts with the same name but disjoint numbers stay separate.
                            if (bNameEquals && mergeNumber && mergeEmails)
                            {
                                targetContact = tContact;
                                return true;
                            }
                        }
                    }
                }
                targetContact = null;
            }
            targetContact = null;
            return false;
        }

        /// <summary>
        /// Adds each source SIP entry under its label converted through the Sip label table.
        /// </summary>
        private void TransferRowToSip(IContactNormalPropertyList sSips, IContact tContact)
        {
            foreach (IContactNormalProperty srcSip in sSips)
            {
                string sipType = ConvertLabel(sourceDevice, srcSip.Name, destDevice, PropertyLabelType.Sip);
                tContact.Sips.Add(sipType, srcSip.Value);
            }
        }

        /// <summary>
        /// The destination gets one Address string, formatted from country, province, city,
        /// sub-locality, street (or the whole source address when street is empty) and postal code,
        /// in that order.
        /// </summary>
        private void TransferRowToAddress(IContactAddressPropertyList sAddresses, IContact tContact)
        {
            foreach (IAddressProperty srcAddress in sAddresses)
            {
                string addressType = ConvertLabel(sourceDevice, srcAddress.Name, destDevice, PropertyLabelType.Address);
                IAddressProperty destAddress = tContact.Addresses.Add(addressType);
                destAddress.Address = string.Format("{0}{1}{2}{3}{4}{5}", srcAddress.Country, srcAddress.Province, srcAddress.City,
                    srcAddress.SubLocality, string.IsNullOrEmpty(srcAddress.Street) ? srcAddress.Address : srcAddress.Street, srcAddress.PostalCode);
            }
        }

        /// <summary>
        /// Deleted entries are skipped, and the primary flag is carried over with each number.
        /// </summary>
        private void TransferRowToPhoneNumbers(IContactNormalPropertyList sPhones, IContact tContact)
        {
            foreach (IContactNormalProperty srcPhone in sPhones)
            {
                if (srcPhone.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                string destType = ConvertLabel(sourceDevice, srcPhone.Name, destDevice, PropertyLabelType.Phone);
                IContactNormalProperty destPhone = tContact.PhoneNumbers.Add(destType, srcPhone.Value);
                destPhone.Primary = srcPhone.Primary;
            }
        }

        /// <summary>
        /// Company and title go into Add; symbol, job, title, company pronunciation, department and
        /// office location are then set on the new entry.
        /// </summary>
        private void TransferRowToOrg(IContactOrganizationPropertyList sOrgs, IContact tContact)
        {
            foreach (IOrganizationProperty srcOrg in sOrgs)
            {
                if (srcOrg.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                string orgType = ConvertLabel(sourceDevice, srcOrg.Name, destDevice, PropertyLabelType.Organization);
                IOrganizationProperty destOrg = tContact.Organizations.Add(orgType, srcOrg.Company, srcOrg.Title);
                destOrg.Symbol = srcOrg.Symbol;
                destOrg.Job = srcOrg.Job;
                destOrg.Title = srcOrg.Title;
                destOrg.CompanyPronunciation = srcOrg.CompanyPronunciation;
                destOrg.Department = srcOrg.Department;
                destOrg.OfficeLocation = srcOrg.OfficeLocation;
            }
        }

        /// <summary>
        /// Each non-deleted IM address is added with its converted label and the source's service
        /// provider.
        /// </summary>
        private void TransferRowToIM(IContactIMPropertyList sIMs, IContact tContact)
        {
            foreach (IContactIMProperty srcIM in sIMs)
            {
                if (srcIM.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                string type = ConvertLabel(sourceDevice, srcIM.Name, destDevice, PropertyLabelType.IM);
                IContactIMProperty destEmail = tContact.IMAddresses.Add(type, srcIM.Value);
                destEmail.ServiceProvider = srcIM.ServiceProvider;
            }
        }

        /// <summary>
        /// Deleted emails are skipped, and the primary flag travels with each address.
        /// </summary>
        private void TransferRowToEmails(IContactNormalPropertyList sEmails, IContact tContact)
        {
            foreach (IContactNormalProperty srcEmail in sEmails)
            {
                if (srcEmail.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                string type = ConvertLabel(sourceDevice, srcEmail.Name, destDevice, PropertyLabelType.Email);
                IContactNormalProperty destEmail = tContact.Emails.Add(type, srcEmail.Value);
                destEmail.Primary = srcEmail.Primary;
            }
        }

        private void TransferRowToWeb(IContactNormalPropertyList sWebSites, IContact tContact)
        {
            foreach (IContactNormalProperty srcURL in sWebSites)
            {
                if (srcURL.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                string type = ConvertLabel(sourceDevice, srcURL.Name, destDevice, PropertyLabelType.Url);
                tContact.Websites.Add(type, srcURL.Value);
            }
        }

        /// <summary>
        /// Each date value goes through Convert.ToDateTime before it is added under its converted
        /// label.
        /// </summary>
        private void TransferRowToDate(IContactDatePropertyList sDates, IContact tContact)
        {
            foreach (IContactDateProperty srcDate in sDates)
            {
                if (srcDate.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                string type = ConvertLabel(sourceDevice, srcDate.Name, destDevice, PropertyLabelType.Date);
                tContact.Dates.Add(type, Convert.ToDateTime(srcDate.Value));
            }
        }

        /// <summary>
        /// Nicknames are copied verbatim without label conversion; deleted ones are skipped.
        /// </summary>
        private void TransferRowToNickName(IContactStringPropertyList sNicks, IContact tContact)
        {
            foreach (IContactStringProperty srcNick in sNicks)
            {
                if (srcNick.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                tContact.NickNames.Add(srcNick.Value);
            }
        }

        /// <summary>
        /// Notes are copied verbatim without label conversion; deleted ones are skipped.
        /// </summary>
        private void TransferRowToNotes(IContactStringPropertyList sNotes, IContact tContact)
        {
            foreach (IContactStringProperty srcNote in sNotes)
            {
                if (srcNote.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                tContact.Notes.Add(srcNote.Value);
            }
        }

        /// <summary>
        /// Related names and social profiles use the CustomPhonetic label table, as their merge
        /// counterparts do.
        /// </summary>
        private void TransferRowToRelatedNames(IContactNormalPropertyList relatedNames, IContact2 tContact)
        {
            foreach (IContactNormalProperty srcName in relatedNames)
            {
                if (srcName.ItemState == DataItemState.Deleted)
                {
                    continue;
                }

                string type = ConvertLabel(this.sourceDevice, srcName.Name, this.destDevice, PropertyLabelType.CustomPhonetic);
                tContact.RelatedNames.Add(type, srcName.Value);
            }
        }

        private void TransferRowToSocialProfiles(IContactIMPropertyList socialProfiles, IContact2 tContact)
        {
            foreach (IContactIMProperty srcProfile in socialProfiles)
            {
                if (srcProfile.ItemState == DataItemState.Deleted)
                {
                    continue;
                }
                string type = ConvertLabel(this.sourceDevice, srcProfile.Name, this.destDevice, PropertyLabelType.CustomPhonetic);
                IContactIMProperty destProfile = tContact.SocialProfiles.Add(type, srcProfile.Value);
                destProfile.ServiceProvider = srcProfile.ServiceProvider;
            }
        }

        /// <summary>
        /// Account name and type are cleared so the new contact does not carry the source's
        /// account. The remaining scalar fields are copied even when empty, unlike MergeName.
        /// </summary>
        private void TransferRowToContact(IContact sContact, IContact dContact)
        {
            dContact.AccountName = null;
            dContact.AccountType = null;
            dContact.CreateTime = sContact.CreateTime;
            dContact.ModifiedTime = sContact.ModifiedTime;
            dContact.Favorited = sContact.Favorited;
            dContact.FamilyPronunciation = sContact.FamilyPronunciation;
            dContact.GivenPronunciation = sContact.GivenPronunciation;
            dContact.MiddlePronunciation = sContact.MiddlePronunciation;
            dContact.MiddleName = sContact.MiddleName;
            dContact.FullName = sContact.FullName;
            dContact.Picture = sContact.Picture;
            dContact.PictureData = sContact.PictureData;
            dContact.RingTone = sContact.RingTone;
            dContact.Suffix = sContact.Suffix;
            dContact.Prefix = sContact.Prefix;
        }

        /// <summary>
        /// Looks the value up among the source labels, by id when it parses as an integer and by
        /// text otherwise, then maps the found label onto the destination. A value with no source
        /// label is returned unchanged, so unknown custom labels pass through as written.
        /// </summary>
        private string ConvertLabel(IMobileDevice sourceDevice, string value, IMobileDevice destDevice, PropertyLabelType labelType)
        {
            string name, srcLabelName;
            if (GetContactPropertyType(value, this.sourceDevice, labelType, out srcLabelName, out name))
            {
                return GetContactLabelTypeID(srcLabelName, name, this.destDevice, labelType);
            }
            return value;
        }

        /// <summary>
        /// Same mapping, also returning the source label's LabelName for use as MergeDate's second
        /// matching key; on a failed lookup it is empty.
        /// </summary>
        private string ConvertLabel(IMobileDevice sourceDevice, string value, IMobileDevice destDevice, PropertyLabelType labelType, out string labelName)
        {
            string srcLabelName;
            if (GetContactPropertyType(value, this.sourceDevice, labelType, out srcLabelName, out labelName))
            {
                return GetContactLabelTypeID(srcLabelName, labelName, this.destDevice, labelType);
            }
            return value;
        }


        /// <summary>
        /// Numeric values are treated as label ids and anything else as label text. On success,
        /// name and labelName come from the found label; on failure both are empty strings and
        /// false is returned.
        /// </summary>
        private bool GetContactPropertyType(string value, IMobileDevice device, PropertyLabelType labelType, out string name, out string labelName)
        {
            int id;
            if (int.TryParse(value, out id))
            {
                IContactPropertyLabel label = device.ContactManager.Labels.Find(id, labelType);
                if (label != null)
                {
                    name = label.Name;
                    labelName = label.LabelName;
                    return true;
                }
            }
            else
            {
                IContactPropertyLabel label = device.ContactManager.Labels.Find(value, labelType);
                if (label != null)
                {
                    name = label.Name;
                    labelName = label.LabelName;
                    return true;
                }
            }
            name = string.Empty;
            labelName = string.Empty;
            return false;
        }

        /// <summary>
        /// Searches the destination labels by label name first, then by name. A standard label
        /// yields its id as text; a custom one whose Name differs from its LabelName yields the
        /// LabelName. Otherwise the result falls back to labelName, or to name when labelName is
        /// empty. Example: a standard destination label with id 3 returns "3".
        /// </summary>
        private string GetContactLabelTypeID(string name, string labelName, IMobileDevice device, PropertyLabelType labelType)
        {
            IContactPropertyLabel label = device.ContactManager.Labels.Find(labelName, labelType);
            if (label == null)
            {
                label = device.ContactManager.Labels.Find(name, labelType);
            }
            if (label != null)
            {
                if (label.Kind == PropertyLabelKind.Standard)
                {
                    return label.Id.ToString();
                }
                if (!string.Equals(label.Name, label.LabelName))
                {
                    return label.LabelName;
                }
            }
            if (string.IsNullOrEmpty(labelName))
            {
                return name;
            }
            return labelName;
        }

        /// <summary>
        /// Both overrides give the base class the contact managers of the two devices.
        /// </summary>
        public override IMobileResManager SourceContentManager
        {
            get { return this.sourceDevice.ContactManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return this.destDevice.ContactManager; }
        }
    }
}
