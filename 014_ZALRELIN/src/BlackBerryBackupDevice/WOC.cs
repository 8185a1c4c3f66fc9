/*
 * Casts an object to XmlElement; null stays null, and any other type throws InvalidCastException.
 */
using System;
using System.Xml;

namespace BlackBerryBackupDevice
{
	sealed class WOC
	{
		internal static XmlElement I(Object value)
		{
			return (XmlElement)value;
		}
	}
}
