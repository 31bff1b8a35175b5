namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// A store of contacts on the phone: the phone itself, iCloud, Exchange, Gmail... ID is the
    /// store's row id, UUID the account it belongs to.
    /// </summary>
    internal class ContactAccount : IContactAccount
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public AccountKind Kind { get; set; }

        public bool CanAdd { get; set; }

        public string UUID { get; set; }
    }
}
