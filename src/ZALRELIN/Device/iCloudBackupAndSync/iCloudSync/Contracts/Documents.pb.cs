/*
 * Declares the protobuf-net message contracts for a synced document. A Document holds two vector
 * timestamps, a list of DocObject values, and lists of strings and byte arrays. Each DocObject has
 * optional slots for registers, set-like collections, timestamps, an index, a weak reference, a
 * OneOf and a CustomObject, whose MapEntry items pair integer keys with ObjectID values. Every
 * class implements IExtensible, so fields the contract does not declare are kept in an extension
 * object rather than dropped. The ProtoMember numbers, not the property names, identify fields on
 * the wire.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::ProtoBuf;
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts {
    /// <summary>
    /// Root message, read and written by the member numbers 1 to 6 below.
    /// </summary>
    [global::System.Serializable, pb::ProtoContract(Name = @"Document")]
    public class Document : pb::IExtensible {
        private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.VectorTimestamp _version;
        /// <summary>
        /// Optional message field: DefaultValue(null) means a null version is not written, and
        /// reading a stream without field 1 leaves it null.
        /// </summary>
        [pb::ProtoMember(1, IsRequired = false, Name = @"version", DataFormat = pb::DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.VectorTimestamp version {
            get { return _version; }
            set { _version = value; }
        }

        private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.VectorTimestamp _startVersion;
        /// <summary>
        /// Field 2, following the same optional rule as version.
        /// </summary>
        [pb::ProtoMember(2, IsRequired = false, Name = @"startVersion", DataFormat = pb::DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
        public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.VectorTimestamp startVersion {
            get { return _startVersion; }
            set { _startVersion = value; }
        }

        /// <summary>
        /// Repeated fields are read-only lists created at construction, so they are never null;
        /// deserialization appends into them, and there is no setter to replace them.
        /// </summary>
        private readonly global::System.Collections.Generic.List<ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Document.DocObject> _object = new global::System.Collections.Generic.List<ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Document.DocObject>();
        [pb::ProtoMember(3, Name = @"object", DataFormat = pb::DataFormat.Default)]
        public global::System.Collections.Generic.List<ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Document.DocObject> @object {
            get { return _object; }
        }

        private readonly global::System.Collections.Generic.List<string> _keyItem = new global::System.Collections.Generic.List<string>();
        /// <summary>
        /// keyItem and typeItem are repeated strings in fields 4 and 5; an empty list writes
        /// nothing.
        /// </summary>
        [pb::ProtoMember(4, Name = @"keyItem", DataFormat = pb::DataFormat.Default)]
        public global::System.Collections.Generic.List<string> keyItem {
            get { return _keyItem; }
        }

        private readonly global::System.Collections.Generic.List<string> _typeItem = new global::System.Collections.Generic.List<string>();
        [pb::ProtoMember(5, Name = @"typeItem", DataFormat = pb::DataFormat.Default)]
        public global::System.Collections.Generic.List<string> typeItem {
            get { return _typeItem; }
        }

        private readonly global::System.Collections.Generic.List<byte[]> _uuidItem = new global::System.Collections.Generic.List<byte[]>();
        /// <summary>
        /// Each uuidItem entry is written as one length-delimited bytes value.
        /// </summary>
        [pb::ProtoMember(6, Name = @"uuidItem", DataFormat = pb::DataFormat.Default)]
        public global::System.Collections.Generic.List<byte[]> uuidItem {
            get { return _uuidItem; }
        }

        private pb::IExtension extensionObject;
        /// <summary>
        /// protobuf-net keeps unknown fields here; the object is created only when createIfMissing
        /// is true, so messages without extra data carry none.
        /// </summary>
        pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
            { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        [global::System.Serializable, pb::ProtoContract(Name = @"CustomObject")]
        public class CustomObject : pb::IExtensible {
            private int _type;
            /// <summary>
            /// TwosComplement writes a plain varint, so a negative type takes ten bytes; the value
            /// 0 equals the DefaultValue and is left out.
            /// </summary>
            [pb::ProtoMember(1, IsRequired = false, Name = @"type", DataFormat = pb::DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(int))]
            public int type {
                get { return _type; }
                set { _type = value; }
            }

            private readonly global::System.Collections.Generic.List<ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Document.CustomObject.MapEntry> _mapEntry = new global::System.Collections.Generic.List<ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Document.CustomObject.MapEntry>();
            /// <summary>
            /// Field number 2 is unused in CustomObject; renumbering mapEntry would break reading
            /// of existing data.
            /// </summary>
            [pb::ProtoMember(3, Name = @"mapEntry", DataFormat = pb::DataFormat.Default)]
            public global::System.Collections.Generic.List<ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Document.CustomObject.MapEntry> mapEntry {
                get { return _mapEntry; }
            }

            private pb::IExtension extensionObject;
            pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
                { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
            [global::System.Serializable, pb::ProtoContract(Name = @"MapEntry")]
            public class MapEntry : pb::IExtensible {
                private int _key;
                /// <summary>
                /// IsRequired makes key always written, even when it is 0, unlike the optional ints
                /// that carry a DefaultValue.
                /// </summary>
                [pb::ProtoMember(1, IsRequired = true, Name = @"key", DataFormat = pb::DataFormat.TwosComplement)]
                public int key {
                    get { return _key; }
                    set { _key = value; }
                }

                private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.ObjectID _value;
                /// <summary>
                /// Required like key, so each entry pairs one int key with one ObjectID.
                /// </summary>
                [pb::ProtoMember(2, IsRequired = true, Name = @"value", DataFormat = pb::DataFormat.Default)]
                public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.ObjectID value {
                    get { return _value; }
                    set { _value = value; }
                }

                private pb::IExtension extensionObject;
                pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
                    { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
            }
        }

        /// <summary>
        /// Every member is optional and defaults to null or 0, and the class itself does not stop
        /// several from being set at once; unset members are not written.
        /// </summary>
        [global::System.Serializable, pb::ProtoContract(Name = @"DocObject")]
        public class DocObject : pb::IExtensible {
            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.RegisterLatest _registerLatest;
            /// <summary>
            /// registerLatest, registerGreatest and registerLeast share the RegisterLatest type and
            /// differ only by field number 1, 2 or 3.
            /// </summary>
            [pb::ProtoMember(1, IsRequired = false, Name = @"registerLatest", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.RegisterLatest registerLatest {
                get { return _registerLatest; }
                set { _registerLatest = value; }
            }

            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.RegisterLatest _registerGreatest;
            [pb::ProtoMember(2, IsRequired = false, Name = @"registerGreatest", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.RegisterLatest registerGreatest {
                get { return _registerGreatest; }
                set { _registerGreatest = value; }
            }

            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.RegisterLatest _registerLeast;
            [pb::ProtoMember(3, IsRequired = false, Name = @"registerLeast", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.RegisterLatest registerLeast {
                get { return _registerLeast; }
                set { _registerLeast = value; }
            }

            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Dictionary _set;
            /// <summary>
            /// set, orderedSet and dictionary all use the Dictionary message type under fields 4, 5
            /// and 6; the @ prefix lets object and set be used as member names.
            /// </summary>
            [pb::ProtoMember(4, IsRequired = false, Name = @"set", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Dictionary @set {
                get { return _set; }
                set { _set = value; }
            }

            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Dictionary _orderedSet;
            [pb::ProtoMember(5, IsRequired = false, Name = @"orderedSet", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Dictionary orderedSet {
                get { return _orderedSet; }
                set { _orderedSet = value; }
            }

            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Dictionary _dictionary;
            [pb::ProtoMember(6, IsRequired = false, Name = @"dictionary", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Dictionary dictionary {
                get { return _dictionary; }
                set { _dictionary = value; }
            }

            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Timestamp _timestamp;
            /// <summary>
            /// Field 7 holds a single Timestamp, while field 8 holds a VectorTimestamp, the same
            /// type as Document.version.
            /// </summary>
            [pb::ProtoMember(7, IsRequired = false, Name = @"timestamp", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Timestamp timestamp {
                get { return _timestamp; }
                set { _timestamp = value; }
            }

            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.VectorTimestamp _vectorTimestamp;
            [pb::ProtoMember(8, IsRequired = false, Name = @"vectorTimestamp", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.VectorTimestamp vectorTimestamp {
                get { return _vectorTimestamp; }
                set { _vectorTimestamp = value; }
            }

            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Index _index;
            [pb::ProtoMember(9, IsRequired = false, Name = @"index", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Index index {
                get { return _index; }
                set { _index = value; }
            }

            private ulong _weakReference;
            /// <summary>
            /// Field 10 is skipped; weakReference is an unsigned varint whose default of 0 is not
            /// written.
            /// </summary>
            [pb::ProtoMember(11, IsRequired = false, Name = @"weakReference", DataFormat = pb::DataFormat.TwosComplement)]
            [global::System.ComponentModel.DefaultValue(default(ulong))]
            public ulong weakReference {
                get { return _weakReference; }
                set { _weakReference = value; }
            }

            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.OneOf _oneof;
            /// <summary>
            /// oneof holds a OneOf message in field 12, and field 13 embeds the CustomObject
            /// defined above.
            /// </summary>
            [pb::ProtoMember(12, IsRequired = false, Name = @"oneof", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.OneOf oneof {
                get { return _oneof; }
                set { _oneof = value; }
            }

            private ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Document.CustomObject _custom;
            [pb::ProtoMember(13, IsRequired = false, Name = @"custom", DataFormat = pb::DataFormat.Default)]
            [global::System.ComponentModel.DefaultValue(null)]
            public ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.Contracts.Document.CustomObject custom {
                get { return _custom; }
                set { _custom = value; }
            }

            private pb::IExtension extensionObject;
            pb::IExtension pb::IExtensible.GetExtensionObject(bool createIfMissing)
                { return pb::Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        }


    }

    #endregion
}
