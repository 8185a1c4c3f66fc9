using System.Xml;
using Xunit;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace Tests.Part008
{
    public class PacketTests
    {
        private static XmlElement Parse(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        private static XmlElement Root(string name)
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateElement(name));
            return document.DocumentElement;
        }

        [Fact]
        public void MsgPacketWritesIdTypeAndBody()
        {
            MsgPacket packet = new MsgPacket(MsgPacketType.chat, new MsgBody { ns = "sms", to = "5551234", Text = "hi" });
            XmlElement node = Root(packet.NodeName);
            packet.Save(node);
            Assert.Equal("<msg id=\"\" msgType=\"chat\"><body ns=\"sms\" to=\"5551234\">hi</body></msg>", node.OuterXml);
        }

        [Fact]
        public void NotifyIsReadWithTheCallersBodyType()
        {
            Packet packet = Packet.FromXml(Parse("<msg id=\"7\" msgType=\"notify\"><body ns=\"app\"><packageadd><name>org.demo</name></packageadd></body></msg>"));
            MsgResponsePacket response = Assert.IsType<MsgResponsePacket>(packet);
            Assert.Equal("7", response.Id);
            Assert.Equal("app", response.Body.ns);

            MsgResponseEventArgs e = new MsgResponseEventArgs(Parse("<msg id=\"7\" msgType=\"notify\"><body ns=\"app\"><packageadd><name>org.demo</name></packageadd></body></msg>"), null);
            Assert.Null(e.Exception);
            Assert.Equal("org.demo", e.GetBody<AppPackageAddMsgBody>().item.name);
        }

        [Fact]
        public void ErrorsAndUnknownTypesFailTheMessage()
        {
            MsgResponseEventArgs e = new MsgResponseEventArgs(Parse("<msg id=\"2\" msgType=\"error\"><error code=\"404\">no such item</error></msg>"), null);
            ResponseErrorException error = Assert.IsType<ResponseErrorException>(e.Exception);
            Assert.Equal(404, error.ErrorCode);
            Assert.Equal("no such item", error.Message);
            Assert.Null(e.GetBody<MsgBody>());

            Assert.Equal(MsgResponseType.error, new MsgResponseEventArgs(Parse("<msg id=\"3\" msgType=\"bogus\"/>"), null).State);
            Assert.Equal(ZALRELIN.Tasks.SyncState.SynchronizeError, new MsgResponseEventArgs(null, null).ToSyncCompletedEventArgs(null).State);
            Assert.IsType<IQTimeoutException>(new MsgResponseEventArgs(MsgResponseType.timeout, null).Exception);
        }

        [Fact]
        public void PagingParamIsPackedAndReadBack()
        {
            Assert.Equal("c82314", new IQQuery("sms", 20, 3, 1, 50).param);
            IQResponse page = new IQResponse { param = "c82314" };
            Assert.Equal(new[] { 50, 1, 3, 20 }, new[] { page.Total, page.PageIndex, page.PageCount, page.PageSize });
            Assert.False(page.IsLastPage);
            Assert.Equal(66, page.ProgressPercentage);

            // Values past the packed ranges go in the pipe form, read from the right.
            Assert.Equal("2710|1|3|14", new IQQuery("sms", 20, 3, 1, 10000).param);
            Assert.Equal("x|40|14", new IQQuery("sms", 20, 64, 0, 0).param);
            IQResponse wide = new IQResponse { param = "x|40|14" };
            Assert.Equal(new[] { 0, 0, 64, 20 }, new[] { wide.Total, wide.PageIndex, wide.PageCount, wide.PageSize });
            Assert.True(new IQResponse { param = "zz" }.IsLastPage);
        }

        [Fact]
        public void QueriesSerializeByTheirXmlAttributes()
        {
            XmlElement iq = Root("iq");
            new PacketSerializer().Serialize(iq, new AppInfoQuery(MediaAction.read, 20, false));
            Assert.Equal("<iq><query ns=\"appinfo\" param=\"14\"><action>read</action></query></iq>", iq.OuterXml);

            iq = Root("iq");
            CalendarEventNode node = new CalendarEventNode { id = 4, name = "Dentist", reminders = new[] { new CalendarReminderNode { id = 1, minutes = 15 } } };
            XmlElement query = new PacketSerializer().Serialize(iq, new CalendarEventQuery(MediaAction.add, node));
            XmlElement ev = (XmlElement)query.SelectSingleNode("event");
            Assert.Equal("4", ev.GetAttribute("id"));
            Assert.Equal("0", ev.GetAttribute("oldid"));
            Assert.Equal("Dentist", ev.SelectSingleNode("name").InnerText);
            Assert.Null(ev.SelectSingleNode("repeat"));
            Assert.Equal("<reminder><item id=\"1\"><minutes>15</minutes></item></reminder>", ev.SelectSingleNode("reminder").OuterXml);

            CalendarEventNode back = (CalendarEventNode)new PacketSerializer().Deserialize(ev, typeof(CalendarEventNode));
            Assert.Equal("Dentist", back.name);
            Assert.Equal(15, back.reminders[0].minutes);
            Assert.Null(back.attendees);
        }
    }
}
