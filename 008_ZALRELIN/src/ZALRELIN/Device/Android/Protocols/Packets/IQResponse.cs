/*
 * Response element whose param setter decodes the paging values IQQuery encodes, exposing them
 * with first-page, last-page and progress helpers.
 */
using System.Xml.Serialization;
using System;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    [Serializable]
	[XmlRoot("response")]
	public class IQResponse
	{
		private string paramstr = null;
		[XmlAttribute("ns")]
        public string ns = null;
        public IQResponse()
		{
		}
		public IQResponse(string ns)
		{
			this.ns = ns;
		}
		[XmlAttribute("param")]
		public string param
		{
			get
			{
				return this.paramstr;
			}
			set
			{
				this.paramstr = value;
				try
				{
					if (!string.IsNullOrEmpty(value))
					{
						int k = value.LastIndexOf('|');
						if (k >= 0)
						{
							// The pipe form is read from the right, all in hex: the last part is
							// PageSize, then PageCount, PageIndex and Total. Parts beyond four and
							// unparsable parts such as x are skipped, so "x|5|20" gives count 5
							// and size 32.
							string[] parts = value.Split('|');
							int n = parts.Length;
							k = 0;
							for (; k < n; k++)
							{
								string regex = parts[n - 1 - k];
								try
								{
									int r = Convert.ToInt32(regex, 16);
									switch (k)
									{
										case 0:
											this.PageSize = r;
											break;
										case 1:
											this.PageCount = r;
											break;
										case 2:
											this.PageIndex = r;
											break;
										case 3:
											this.Total = r;
											break;
									}
								}
								catch
								{
								}
							}
						}
						else
						{
							int r = Convert.ToInt32(value, 16);
							// Packed form, using the same bits as IQQuery: "1904514" gives Total
							// 100, index 2, count 5, size 20. Count is raised to at least 1 and
							// index is capped at count - 1.
							this.Total = (r >> 18) & 0x3FFF;
							this.PageCount = Math.Max(1, (r >> 8) & 0x1F);
							this.PageIndex = Math.Min((r >> 13) & 0x1F, PageCount - 1);
							this.PageSize = r & 0xFF;
						}
					}
				}
				catch
				{
					// Bad hex in the packed form leaves Total and PageSize unchanged and zeroes
					// count and index, which reads as unpaged and last page.
					int r = 0;
					this.PageCount = r;
					this.PageIndex = r;
				}
			}
		}
		[XmlIgnore]
		public int PageSize { get; protected set; }
		[XmlIgnore]
		public int PageIndex { get; protected set; }
		[XmlIgnore]
		public int PageCount { get; protected set; }
		[XmlIgnore]
		public int Total { get; protected set; }
		[XmlIgnore]
		public bool IsFirstPage
		{
			get
			{
				return this.PageIndex == 0;
			}
		}
		[XmlIgnore]
		public bool IsLastPage
		{
			get
			{
                return (PageCount == 0) || PageIndex >= PageCount - 1;
			}
		}
		[XmlIgnore]
		public bool IsPaging
		{
			get
			{
				return this.PageCount > 0;
			}
		}
		public int ProgressPercentage
		{
			get
			{
				if (PageCount > 0)
				{
					// For example, index 2 of 5 pages gives (3 * 100) / 5 = 60.
					return (this.PageIndex + 1) * 100 / this.PageCount;
				}
				return 100;
			}
		}
	}
}
