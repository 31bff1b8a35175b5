using System;
using System.Collections.Generic;
using System.Xml;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// Called with a message the phone pushed (the msg element).
    /// </summary>
    public delegate void PacketHandler(object sender, XmlElement packet);

    /// <summary>
    /// Hands each message the phone pushes (&lt;msg&gt;&lt;body ns="..."&gt;) to the handlers whose
    /// XPath selects something in it, such as "/msg/body[@ns='calllog']". The handlers run in
    /// turn on the session's reading thread, so messages reach them in order; a handler must not
    /// wait for an answer from the phone.
    /// </summary>
    public class PacketDispatcher
    {
        private readonly object sender;
        private readonly List<KeyValuePair<string, PacketHandler>> handlers = new List<KeyValuePair<string, PacketHandler>>();

        internal PacketDispatcher(object sender)
        {
            this.sender = sender;
        }

        public void AddHandler(string xpath, PacketHandler handler)
        {
            lock (handlers)
                handlers.Add(new KeyValuePair<string, PacketHandler>(xpath, handler));
        }

        internal void Dispatch(XmlElement packet)
        {
            KeyValuePair<string, PacketHandler>[] list;
            lock (handlers)
                list = handlers.ToArray();
            foreach (KeyValuePair<string, PacketHandler> item in list)
            {
                if (packet.OwnerDocument.SelectSingleNode(item.Key) == null)
                    continue;
                try
                {
                    item.Value(sender, packet);
                }
                catch (Exception e)
                {
                    Loger.Error("Pushed message handler failed", e);
                }
            }
        }
    }
}
