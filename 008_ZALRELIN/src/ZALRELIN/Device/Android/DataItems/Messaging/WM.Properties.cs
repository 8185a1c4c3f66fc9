/*
 * Constructs messages, exposes the UM fields as properties, and builds the layout text that UM.EB
 * sends as the application/smil part. A message created locally takes a fresh id by
 * pre-incrementing the manager's nw counter. A message built from a server node raises that
 * counter past the node id, so later local ids start above it.
 */
using A;

namespace ZALRELIN.Device.Android.DataItems.Messaging
{
	using System;
	using System.Xml;

	partial class WM
	{
		private AndroidSmsThread I;
		private AndroidSmsPartList oa;

		internal WM(AndroidSmsThread I)
		{
			this.I = I;
			// Pre-increment: with nw at 41, the message gets id 42 and nw becomes 42. The thread's
			// WC is stored as the message's thread id.
			this.AQ.I = ++I.GZ.nw;
			this.AQ.of = I.WC;
		}

		internal WM(AndroidSmsThread I, string Z, string AB, SOH BB)
			: this(I)
		{
			this.AQ.AB = Z;
			this.AQ.Z = AB;
			this.AQ.oc = BB;
		}

		internal WM(AndroidSmsThread I, ZALRELIN.Device.Android.Protocols.Packets.SmsResponse.SmsNode Z)
		{
			this.I = I;
			oa = new AndroidSmsPartList(this);
			this.AQ.EB(Z, this);
			// Example: with nw at 100, a node id of 250 leaves nw at 1250, so the next local
			// message gets 1251. A node id of 100 or less leaves nw unchanged.
			if (Z.id > I.GZ.nw)
				I.GZ.nw = Z.id + 1000;
		}

		/// <summary>
		/// Builds an html root holding a body with one img, plus a smil element with one 8s par per
		/// part. Each media element's region is the part's JC, or the part index as two hex digits
		/// when JC is empty, so index 10 gives 0a. With no parts, a single par with region text is
		/// written.
		/// </summary>
		public string GZ()
		{
			XmlDocument _doc = new XmlDocument();
			XmlElement _root = _doc.CreateElement(@"html");
			XmlNode _html = _doc.AppendChild(_root);

			XmlElement _body = _doc.CreateElement(@"body");
			_root.AppendChild(_body);

			XmlElement _img = _doc.CreateElement(@"img");
			XmlNode _body0 = _body.AppendChild(_img);

			XmlElement _smil = _doc.CreateElement(@"smil");
			XmlNode _text = _root.AppendChild(_smil);

			if (oa != null && oa.Count > 0)
			{
				int _index = 0;
				foreach (AndroidSmsPart _mmsPart in oa)
				{
					// Starts as VU.I, which Custom or Application parts whose DD is
					// application/smil keep. A par is added only for a non-null element.
					XmlElement _mediaElement = VU.I;
					switch (_mmsPart.AD)
					{
						case MediaType.Image:
							_mediaElement = _doc.CreateElement(@"img");
							_mediaElement.SetAttribute("src", "cid:{0}");
							break;
						case MediaType.Audio:
							_mediaElement = _doc.CreateElement(@"audio");
							_mediaElement.SetAttribute("src", "cid:{0}");
							break;
						case MediaType.Movie:
							_mediaElement = _doc.CreateElement(@"video");
							_mediaElement.SetAttribute("src", "cid:{0}");
							break;
						case MediaType.Custom:
						case MediaType.Application:
							if (!string.Equals(_mmsPart.DD, "application/smil", StringComparison.OrdinalIgnoreCase))
							{
								_mediaElement = _doc.CreateElement(@"a");
								_mediaElement.SetAttribute("src", "cid:{0}");
							}
							break;
						default:
							_mediaElement = _doc.CreateElement(@"ref");
							break;
					}
					if (_mediaElement != null)
					{
						XmlElement _par = _doc.CreateElement(@"par");
						XmlNode _mediaElement0 = _par.AppendChild(_mediaElement);
						XmlNode _smil0 = _smil.AppendChild(_par);
						_par.SetAttribute("dur", "8s");
						if (!string.IsNullOrEmpty(_mmsPart.JC))
							_mediaElement.SetAttribute("region", _mmsPart.JC);
						else
							_mediaElement.SetAttribute("region", string.Format(System.Globalization.NumberFormatInfo.InvariantInfo, "{0:x2}", _index));
					}
					// The index advances even for skipped parts, so hex regions follow each part's
					// position in oa.
					_index++;
				}
			}
			else
			{
				XmlElement _mediaElement = _doc.CreateElement(@"a");
				_mediaElement.SetAttribute("src", "cid:{0}");
				XmlElement _par = _doc.CreateElement(@"par");
				_par.SetAttribute("dur", "8s");
				XmlNode _mediaElement0 = _par.AppendChild(_mediaElement);
				XmlNode _smil0 = _smil.AppendChild(_par);
				_mediaElement.SetAttribute("region", "text");
			}
			return _doc.OuterXml;
		}

		#region storage : properties : extended ( ex )

		public AndroidSmsThread Thread
		{
			get { return this.I; }
		}

		public int WC
		{
			get
			{
				return this.AQ.I;
			}
			internal set
			{
				this.AQ.I = value;
			}
		}

		public string SN
		{
			get
			{
				return this.AQ.AB;
			}
			set
			{
				this.AQ.AB = value;
			}
		}

		public string TN
		{
			get
			{
				return this.AQ.ob;
			}
			set
			{
				this.AQ.ob = value;
			}
		}

		public string UN
		{
			get
			{
				return this.AQ.Z;
			}
			set
			{
				this.AQ.Z = value;
			}
		}

		public SOH VN
		{
			get
			{
				return this.AQ.oc;
			}
			set
			{
				this.AQ.oc = value;
			}
		}

		public DateTime WN
		{
			get
			{
				return this.AQ.od;
			}
			set
			{
				this.AQ.od = value;
			}
		}

		public WOH XN
		{
			get
			{
				return this.AQ.oe;
			}
			set
			{
				this.AQ.oe = value;
			}
		}

		public string YN
		{
			get
			{
				return this.AQ.BB;
			}
			set
			{
				this.AQ.BB = value;
			}
		}

		public int ZN
		{
			get
			{
				// Returns the thread's WC only while the thread's GZ flag is set, and 0 otherwise
				// or when there is no thread.
				if (this.I != null && ((VVD<AndroidSmsThread.XM>)this.I).GZ)
					return this.I.WC;
				return 0;
			}
		}

		public bool AO
		{
			get
			{
				return this.AQ.og;
			}
			set
			{
				this.AQ.og = value;
			}
		}

		public bool BO
		{
			get { return this.AQ.oh; }
			set { this.AQ.oh = value; }
		}

		public AndroidSmsPartList GT
		{
			// Creates the part list on first access while oa is still null. GZ() and UM.EB read oa
			// directly and treat null as having no parts.
			get { return this.oa ?? (this.oa = new AndroidSmsPartList(this)); }
		}

		UOH ROH.GT
		{
			get { return (this.oa ?? (this.oa = new AndroidSmsPartList(this))); }
		}

		#endregion
	}
}
