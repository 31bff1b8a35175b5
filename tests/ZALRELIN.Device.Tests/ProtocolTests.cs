using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Phone;
using Xunit;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// The packet protocol of the Android app, through Session and the operators, against the
    /// stand-in app in stubs/Phone.
    /// </summary>
    public class ProtocolTests : IDisposable
    {
        private const int Timeout = 5000;

        private readonly string folder = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        private readonly AppServer app;
        private readonly Session session = new Session();

        public ProtocolTests()
        {
            app = new AppServer(folder, 0);
            app.Start();
            session.Init("127.0.0.1", app.Port);
            session.StartSession(DeviceConnectionMode.USB, 0);
            Assert.True(session.WaitSessionStart(Timeout));
        }

        public void Dispose()
        {
            session.Dispose();
            app.Stop();
            Directory.Delete(folder, true);
        }

        private ContactResponse.ContactNode AddContact(int id, string name, params string[] numbers)
        {
            ContactResponse.ContactNode node = new ContactResponse.ContactNode { id = id, name = name };
            node.numbers = numbers.Select((n, i) => new ContactResponse.TextItem { id = i + 1, state = DataUpdateState.Add, name = "mobile", value = n }).ToArray();
            IIQAsyncResult task = session.SendIQPacket(new IQPacket(IQPacketType.set, new ContactQuery(MediaAction.add, node)), null, null);
            Assert.True(task.WaitDone(Timeout));
            return task.Response.GetResponse<ContactResponse>().items.Single();
        }

        [Fact]
        public void ContactsLoadPageByPageInOrder()
        {
            for (int i = 0; i < 5; i++)
                AddContact(-1 - i, "c" + i);
            List<string> names = new List<string>();
            List<SyncPageReadEventArgs> pages = new List<SyncPageReadEventArgs>();
            IIQAsyncResult task = session.SendIQPacket(new IQPacket(IQPacketType.get, new ContactQuery(MediaAction.sync, 2)),
                delegate(object sender, IQResponseEventArgs e)
                {
                    ContactResponse page = e.GetResponse<ContactResponse>();
                    Assert.Equal(names.Count == 0, page.IsFirstPage);
                    names.AddRange(page.items.Select(c => c.name));
                    e.PageItems = page.items;
                },
                delegate(object sender, SyncPageReadEventArgs e) { pages.Add(e); }, null, null);

            Assert.True(task.WaitDone(Timeout));
            Assert.Equal(new[] { "c0", "c1", "c2", "c3", "c4" }, names);
            Assert.Equal(new[] { 0, 1, 2 }, pages.Select(p => p.PageIndex));
            Assert.Equal(new[] { 2, 2, 1 }, pages.Select(p => p.Items.Count));
            Assert.True(pages[2].IsLastPage && pages[2].Total == 5);
        }

        [Fact]
        public void SavedContactComesBackWithThePhonesIds()
        {
            ContactResponse.ContactNode added = AddContact(-77, "Ann", "123");
            Assert.Equal(-77, added.oldid);
            Assert.True(added.id > 0);
            Assert.Equal(1, added.numbers.Single().oldid);
            Assert.NotEqual(1, added.numbers.Single().id);

            IIQAsyncResult load = session.SendIQPacket(new IQPacket(IQPacketType.get, new ContactQuery(MediaAction.sync, 0)), null, null);
            Assert.True(load.WaitDone(Timeout));
            ContactResponse.ContactNode stored = load.Response.GetResponse<ContactResponse>().items.Single();
            Assert.Equal(added.id, stored.id);
            Assert.Equal(0, stored.oldid);
            Assert.Equal("123", stored.numbers.Single(n => n.id == added.numbers[0].id).value);
        }

        [Fact]
        public void ErrorReplyFailsTheItemAndTheWholeSave()
        {
            List<SyncItemCompletedEventArgs> items = new List<SyncItemCompletedEventArgs>();
            SyncCompletedEventArgs all = null;
            MultiIQQueryTask save = new MultiIQQueryTask(session, delegate(object sender, SyncCompletedEventArgs e) { all = e; }, null);
            SyncItemCompletedHandler itemCompleted = delegate(object sender, SyncItemCompletedEventArgs e) { items.Add(e); };
            save.Add(new DataItemIQQueryTask(null, new IQPacket(IQPacketType.set, new CalllogQuery(MediaAction.remove, new CallLogNode { id = 999 })), null, itemCompleted, null));
            save.Add(new DataItemIQQueryTask(null, new IQPacket(IQPacketType.set, new CalllogQuery(MediaAction.add, new CallLogNode { number = "1" })), null, itemCompleted, null));
            save.Add((IQQueryTask)null);
            save.Start();

            Assert.False(save.WaitDone(Timeout));
            Assert.Equal(SyncResult.Fail, all.Result);
            Assert.Equal(new[] { SyncResult.Fail, SyncResult.Success }, items.Select(e => e.Result));
            Assert.Equal(SyncItemAction.Remove, items[0].Action);
            Assert.Equal(404, items[0].ErrorCode);
        }

        [Fact]
        public void LostSessionFailsTheRequestStillWaiting()
        {
            for (int i = 0; i < 3; i++)
                Assert.True(session.SendIQPacket(IQPacketType.set, new CalllogQuery(MediaAction.add, new CallLogNode { number = "n" + i }), null, null).WaitDone(Timeout));
            List<IQResponseType> answers = new List<IQResponseType>();
            ManualResetEvent disconnected = new ManualResetEvent(false);
            session.DisConnected += delegate { disconnected.Set(); };
            SyncCompletedEventArgs done = null;

            IAsyncTask load = CallLogOperator.LoadCallLogs(session, 1,
                delegate(object sender, IQResponseEventArgs e)
                {
                    answers.Add(e.State);
                    if (answers.Count == 1)
                        app.Stop();
                }, null, delegate(object sender, SyncCompletedEventArgs e) { done = e; }, null);

            Assert.False(load.WaitDone(Timeout));
            Assert.Equal(new[] { IQResponseType.response, IQResponseType.disconnected }, answers);
            Assert.Equal(SyncResult.Fail, done.Result);
            Assert.True(disconnected.WaitOne(Timeout));
            Assert.True(session.IsNeedReconnect);
            Assert.False(session.SendIQPacket(IQPacketType.get, new IQQuery("calllog"), null, null).WaitDone(Timeout));
        }

        [Fact]
        public void PushedIncomingCallReachesItsHandlerOnly()
        {
            AddContact(-1, "Bob", "555");
            CallInMsgBody call = null;
            ManualResetEvent received = new ManualResetEvent(false);
            bool otherCalled = false;
            session.PacketDispatcher.AddHandler("/msg/body[@ns='sms']", delegate { otherCalled = true; });
            session.PacketDispatcher.AddHandler("/msg/body[@ns='calllog']", delegate(object sender, XmlElement packet)
            {
                call = (CallInMsgBody)new MsgResponsePacket(packet, typeof(CallInMsgBody)).Body;
                received.Set();
            });

            app.PushCallIn("555", null);

            Assert.True(received.WaitOne(Timeout));
            Assert.Equal(CallAction.CallIn, call.action);
            Assert.Equal("555", call.item.number);
            Assert.Equal("Bob", call.item.name);
            Assert.False(otherCalled);
        }

        [Fact]
        public void BoundFileChannelAnswersUntilUnbound()
        {
            int port = 0;
            IIQAsyncResult bind = FileOperator.BindFilePort(session, 0, true,
                delegate(object sender, IQResponseEventArgs e) { port = e.GetResponse<BindPortResponse>().port; });
            Assert.True(bind.WaitDone(Timeout));
            Assert.NotEqual(0, port);

            FileTransferSession channel = new FileTransferSession();
            ManualResetEvent lost = new ManualResetEvent(false);
            channel.DisConnected += delegate { lost.Set(); };
            Assert.True(channel.Init(session, port, port));
            Assert.True(channel.SendIQPacket(IQPacketType.get, new IQQuery("calllog"), null, null).WaitDone(Timeout));

            Assert.True(FileOperator.UnBindFilePort(session, port, true, null).WaitDone(Timeout));
            Assert.True(lost.WaitOne(Timeout));
            Assert.False(FileOperator.UnBindFilePort(session, port, true, null).WaitDone(Timeout));
        }
    }
}
