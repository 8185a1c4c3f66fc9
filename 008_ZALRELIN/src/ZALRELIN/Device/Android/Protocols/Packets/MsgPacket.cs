/*
 * Outgoing msg packet. Save writes the base id attribute, then msgType as the enum name, then
 * serializes the body as a child element through XmlSerializerHelper when a body is set.
 */
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	public class MsgPacket : Packet
	{
		private MsgPacketType msgType;
		private MsgBody body;
		public MsgPacket(MsgPacketType msgType, MsgBody body)
		{
			this.msgType = msgType;
			this.body = body;
		}
		public override void Save(XmlElement Node)
		{
			base.Save(Node);
			Node.SetAttribute("msgType", msgType.ToString());
			if (body != null)
			{
				XmlSerializerHelper xhelper = new XmlSerializerHelper();
				XmlElement node = xhelper.Save(Node, body);
			}
		}
		#region 属性
		public MsgPacketType MsgType
		{
			get
			{
				return this.msgType;
			}
			set
			{
				this.msgType = value;
			}
		}
		public MsgBody Body
		{
			get
			{
				return body;
			}
		}
		/// <summary>
		/// Fixed element name, unlike Packet.NodeName, which only has a value after Load.
		/// </summary>
		public override string NodeName
		{
			get
			{
				return "msg";
			}
		}
		#endregion
	}
}
