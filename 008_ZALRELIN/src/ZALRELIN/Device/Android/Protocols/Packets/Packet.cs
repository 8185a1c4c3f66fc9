/*
 * Base for protocol packets, holding the id attribute and element name; FromXml picks the parser
 * by element name.
 */
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	public class Packet
	{
		private string id;
		private string nodeName;
		public Packet()
		{
		}
		public static Packet FromXml(XmlElement Node)
		{
			// Names are compared case-sensitively. "iq" becomes an IQResponsePacket with the base
			// IQResponse type, "msg" becomes a MsgResponsePacket with MsgBody, and any other name
			// becomes a plain Packet with only id and name.
			if (string.Compare(Node.Name, "iq") == 0)
			{
				return new IQResponsePacket(Node, typeof(IQResponse));
			}
			else if (string.Compare(Node.Name, "msg") == 0)
			{
				return new MsgResponsePacket(Node, typeof(MsgBody));
			}
			else
			{
				Packet Result = new Packet();
				Result.Load(Node);
				return Result;
			}
		}
		protected virtual void Load(XmlElement Node)
		{
			id = Node.GetAttribute("id");
			nodeName = Node.Name;
		}
		public virtual void Save(XmlElement Node)
		{
			Node.SetAttribute("id", id);
		}
		#region 属性
		public string Id
		{
			get
			{
				return this.id;
			}
			internal set
			{
				this.id = value;
			}
		}
		public virtual string NodeName
		{
			get
			{
				return nodeName;
			}
		}
		#endregion
	}
}
