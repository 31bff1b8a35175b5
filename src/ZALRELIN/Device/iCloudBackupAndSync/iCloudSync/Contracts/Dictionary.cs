using pb = global::ProtoBuf;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts
{
    /// <summary>
    /// A Dictionary value of a synced Document; its fields are kept as extension data.
    /// </summary>
    [global::System.Serializable, pb::ProtoContract(Name = @"Dictionary")]
    public class Dictionary : pb::IExtensible
    {
        private pb::IExtension extensionObject;
        pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
            { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
