/*
 * Represents an outgoing iq request made of a request type and an optional query. Save writes the
 * type as an attribute on the element, and only for get and set requests with a query does it
 * serialize the query as a child element and let the query fill that child.
 */
using System.Xml;
using A;
using ZALRELIN.Device.Android.Util.Streams;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	[System.Xml.Serialization.XmlRoot("iq")]
	public class IQPacket : Packet
	{
		private IQPacketType iqtype;
		private IQQuery query;

		public IQPacket(IQPacketType iqtype, IQQuery query)
		{
			this.query = query;
			this.iqtype = iqtype;
		}

		public override void Save(XmlElement Node)
		{
			base.Save(Node);
			XmlHelper.SetAttribute(Node, ResourceStrings.Get(6584), iqtype.ToString());
			if ((iqtype == IQPacketType.get || iqtype == IQPacketType.set) && query != null)
			{
				PacketSerializer serializer = new PacketSerializer();
				XmlElement queryNode = serializer.Serialize(Node, query);
				query.Save(queryNode);
			}
		}

		public IQPacketType IQType
		{
			get { return iqtype; }
			set { iqtype = value; }
		}

		public IQQuery Query
		{
			get { return query; }
		}

		public override string NodeName
		{
			get { return ResourceStrings.Get(6593); }
		}
	}
}
