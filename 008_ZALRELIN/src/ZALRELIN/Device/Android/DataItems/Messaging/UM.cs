/*
 * UM holds the stored fields of one WM and converts between them and the SmsNode wire form. The
 * first EB copies a received node into the fields. When that node has parts, EB also switches the
 * type to MMS and adds AndroidSmsPart entries to the owner's part list. The second EB builds a
 * node from the fields according to the given change state.
 */
using A;

using M = ZALRELIN.Device.Android.Protocols.Packets.SmsResponse.SmsNode;
using E = ZALRELIN.Device.Android.Protocols.Packets.DataUpdateState;
using WC = ZALRELIN.Device.Android.Protocols.Packets.SmsResponse.part;
using PD = ZALRELIN.Device.Android.Protocols.Packets.SmsResponse.pdu;

namespace ZALRELIN.Device.Android.DataItems.Messaging
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	using ZALRELIN.Device;

	internal partial class WM : VVD<WM.UM>, ROH, QOH, XVD, ANH, YJK
	{
		public class UM : WVD
		{
			public int I;
			public string ob;
			public string Z;
			public string AB;
			public SOH oc;
			public System.DateTime od;
			public WOH oe;
			public string BB;
			public int of;
			public bool og;
			public bool oh;

			public void EB(M I, WM Z)
			{
				this.I = I.id;
				this.Z = I.content;
				this.ob = (I.pdu == null) ? I.subject : I.pdu.sub;
				this.AB = I.number;
				this.oc = I.smstype;
				// Nodes with parts are MMS and replace this time with the IN.Z conversion below.
				this.od = IN.I(I.time);
				this.oe = I.type;
				this.BB = Convert.ToString(I.contactid, CultureInfo.InvariantCulture);
				of = I.threadid;
				this.og = I.locked != 0;
				this.oh = I.read != 0;
				if (I.parts != null && I.parts.Length > 0)
				{
					oc = SOH.MMS;
					this.od = IN.Z(I.time);
					foreach (var item in I.parts)
					{
						// SMIL layout parts are skipped, and a single-part message takes its size
						// from the pdu.
						if (!"application/smil".Equals(item.ct, StringComparison.OrdinalIgnoreCase))
						{
							AndroidSmsPart _mmsPart = new AndroidSmsPart(Z, item);
							if (I.pdu != null)
							{
								if (I.parts.Length == 1)
									_mmsPart.SC = I.pdu.m__size;
							}
							Z.oa.ListAdd(_mmsPart);
							_mmsPart.YQ();
						}
					}
				}
			}
			public M EB(YVD I, WM Z)
			{
				M I2 = new M();
				I2.id = this.I;
				switch (I)
				{
					case YVD.Added:
					case YVD.Modified:
						if (I == YVD.Added)
							I2.state = E.Add;
						I2.subject = this.ob;
						// Empty content is sent as a fixed non-empty placeholder.
						I2.content = string.IsNullOrEmpty(this.Z) ? ".     ." : this.Z;
						I2.number = AB;
						I2.smstype = SOH.SMS;
						I2.time = IN.I(od);
						I2.type = this.oe;
						I2.threadid = Z.I.WC;
						I2.locked = this.og ? 1 : 0;
						I2.read = this.oh ? 1 : 0;
						// This overrides the subject set above and falls back to SP.I when ob is
						// empty.
						I2.subject = !string.IsNullOrEmpty(this.ob) ? this.ob : SP.I;
						List<WC> parts = new List<WC>();
						// A subject or any attached part makes the node MMS with a pdu, whose size
						// is the sum of the parts' SC values. With no parts, the body text is sent
						// as one text/plain part. The SMIL part from WM.GZ is always appended
						// last.
						if (!string.IsNullOrEmpty(this.ob) || (Z.oa != null && Z.oa.Count > 0))
						{
							I2.smstype = SOH.MMS;
							I2.pdu = new PD();
							I2.pdu.sub = this.ob;
							I2.time = IN.Z(this.od);
							if (Z.oa != null && Z.oa.Count > 0) {
								int i = 0;
								foreach (AndroidSmsPart _mmsPart in Z.oa)
								{
									WC _part = _mmsPart.AQ.EB(_mmsPart.BU, i);
									parts.Add(_part);
									I2.pdu.m__size += (int)_mmsPart.SC;
									i++;
								}
							}
							else
							{
								WC part__ = new WC();
								part__.ct = "text/plain";
								part__.cl = "text";
								part__.cid = "text0";
								part__.text = this.Z;
								parts.Add(part__);
							}
							WC _text = new WC();
							_text.text = Z.GZ();
							_text.cl = _text.name = "apltxt.xml";
							_text.cid = "text";
							_text.ct = "application/smil";
							parts.Add(_text);
							I2.parts = parts.ToArray();
						}
						break;
					// Detached and Removed nodes carry only the id and the Remove state, and any
					// other state, such as Unchanged, carries only the id.
					case YVD.Detached:
					case YVD.Removed:
						I2.state = E.Remove;
						break;
				}
				return I2;
			}
		}
	}
}
