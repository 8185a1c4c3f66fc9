/*
 * Root body element of a msg packet: ns, from and to as attributes, with any text content in Text.
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	[XmlRoot("body")]
	public class MsgBody
	{
		[XmlAttribute]
		public string ns;
		[XmlAttribute]
		public string from;
		[XmlAttribute]
		public string to;
		[XmlText]
		public string Text;
		public MsgBody()
		{
		}
	}
}
