/*
 * Lists kinds of root-request confirmation; the single member serializes to XML as "1".
 */
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	public enum RootRequestConfirmType
	{
		[XmlEnum("1")]
		DaemonRequestRoot,
	}
}
