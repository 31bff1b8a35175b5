using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// An account of the phone that holds contacts; the phone's own store is local, a SIM card
    /// is SIM, the others are cloud accounts.
    /// </summary>
    class ContactAccount : IContactAccount
    {
        public ContactAccount(ContactAccountResponse.AccountNode node)
        {
            Name = node.name;
            Type = node.type;
        }

        public string Name { get; private set; }

        public string Type { get; private set; }

        public AccountKind Kind
        {
            get
            {
                if (string.IsNullOrEmpty(Type) || Type == "LOCAL" || Type.EndsWith(".local"))
                    return AccountKind.Local;
                return Type.ToLowerInvariant().Contains("sim") ? AccountKind.SIM : AccountKind.Cloud;
            }
        }

        /// <summary>
        /// Contacts can be added to every account but a SIM card's.
        /// </summary>
        public bool CanAdd
        {
            get { return Kind != AccountKind.SIM; }
        }
    }
}
