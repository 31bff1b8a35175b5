using pb = global::ProtoBuf;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts
{
    /// <summary>
    /// A Index value of a synced Document; its fields are kept as extension data.
    /// </summary>
    [global::System.Serializable, pb::ProtoContract(Name = @"Index")]
    public class Index : pb::IExtensible
    {
        private pb::IExtension extensionObject;
        pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
            { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
