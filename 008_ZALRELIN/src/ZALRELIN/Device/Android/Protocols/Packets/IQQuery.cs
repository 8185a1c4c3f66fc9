/*
 * Base query element carrying ns and an optional param attribute that packs paging values as
 * hexadecimal. IQResponse parses the same formats back.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	[Serializable]
	[XmlRoot("query")]
	public class IQQuery
	{
		[XmlAttribute("ns")]
        public string ns = null;
		[XmlAttribute("param")]
        public string param = null;
        public IQQuery()
		{
			
		}
		public IQQuery(string ns)
		{
			this.ns = ns;
		}
		public IQQuery(string ns, int pageSize, int pageCount, int pageIndex, int total)
		{
			this.ns = ns;
			const int MaxValue = 7905;
			// Values too large for the packed form are written pipe-separated in hex as
			// total|index|count|size. When total and index are both 0, the form is x|count|size,
			// or just the bare size if count is also 0.
			if (total > MaxValue || pageCount > 0x1F || pageSize > 0xFF)
			{
				if (total == 0 && pageIndex == 0)
				{
					if (pageCount == 0)
						this.param = pageSize.ToString("x");
					else
						this.param = string.Format(CultureInfo.InvariantCulture, "x|{0:x}|{1:x}", pageCount, pageSize);
				}
				else
				{
					this.param = string.Format(CultureInfo.InvariantCulture, "{0:x}|{1:x}|{2:x}|{3:x}", total, pageIndex, pageCount, pageSize);
				}
				return;
			}

			// Bit layout: total from bit 18, index in bits 13-17, count in bits 8-12, size in bits
			// 0-7. For example, total 100, index 2, count 5, size 20 gives "1904514".
			int v = ((total & 0x3FFF) << 18) + ((pageIndex & 0x1F) << 13) + ((pageCount & 0x1F) << 8) + (pageSize & 0xFF);
			this.param = System.Convert.ToString(v, 16);
		}
		public IQQuery(string ns, int pageSize)
			: this(ns, pageSize, 0, 0, 0)
		{
		}
		public virtual void Save(XmlElement node)
		{
		}
	}
}
