using System;
using System.Xml;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// A message the phone pushed: &lt;msg&gt;&lt;body ns="..."&gt;...&lt;/body&gt;&lt;/msg&gt;,
    /// with its body read as the given type (null when the message has no body).
    /// </summary>
    public class MsgResponsePacket
    {
        public MsgResponsePacket(XmlElement packet, Type bodyType)
        {
            XmlElement body = packet.Name == "body" ? packet : packet["body"];
            if (body != null)
                Body = IQPacket.GetSerializer(bodyType, "body").Deserialize(new XmlNodeReader(body));
        }

        public object Body { get; private set; }
    }
}
