/*
 * Holds a fixed table of contact property labels, each with an id, a name, a caption and a KZH
 * kind, and answers lookups by id or by name within a kind. Lookups return the first match, so the
 * order in which the constructor adds entries decides which entry wins. Lookups by id compare
 * kinds for equality, while lookups by name test for shared kind and vendor bits.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using ZALRELIN;
using VirtualFS;
using MobileDevice;
using Backup10;
using BlackBerryBackupDevice;

namespace BlackBerryBackup10.Device
{
	public class ContactPropertyLabelList: List<IZH>, HZH
	{
		#region Конструкторы и финализаторы

		public ContactPropertyLabelList()
		{
			// Ids are unique only within a kind. Id 1 appears under kinds 2, 4, 32 and 128, and id
			// 2 is listed twice for kind 2, so OD(2, (KZH)2) returns the entry added first.
			I(1,LFC.I(6032),BJN.I(LFC.I(6041),LFC.I(6032)),(KZH)2);
			I(2,LFC.I(6058),BJN.I(LFC.I(6071),LFC.I(6058)),(KZH)2);
			I(2,LFC.I(6092),BJN.I(LFC.I(6071),LFC.I(6092)),(KZH)2);
			I(3,LFC.I(6101),BJN.I(LFC.I(6110),LFC.I(6101)),(KZH)2);
			I(4,LFC.I(6127),BJN.I(LFC.I(6144),LFC.I(6127)),(KZH)2);
			I(5,LFC.I(6167),BJN.I(LFC.I(6184),LFC.I(6167)),(KZH)2);
			I(6,LFC.I(6207),BJN.I(LFC.I(6218),LFC.I(6207)),(KZH)2);
			I(7,LFC.I(6237),BJN.I(LFC.I(6248),LFC.I(6237)),(KZH)2);
			I(8,LFC.I(6267),BJN.I(LFC.I(6284),LFC.I(6267)),(KZH)2);
			I(9,LFC.I(6309),BJN.I(LFC.I(6316),LFC.I(6309)),(KZH)2);
			I(10,LFC.I(6331),BJN.I(LFC.I(6356),LFC.I(6331)),(KZH)2);
			I(11,LFC.I(6387),BJN.I(LFC.I(6396),LFC.I(6387)),(KZH)2);
			I(12,LFC.I(6413),BJN.I(LFC.I(6422),LFC.I(6413)),(KZH)2);
			I(13,LFC.I(6439),BJN.I(LFC.I(6458),LFC.I(6439)),(KZH)2);
			I(14,LFC.I(6483),BJN.I(LFC.I(6494),LFC.I(6483)),(KZH)2);
			I(15,LFC.I(6513),BJN.I(LFC.I(6524),LFC.I(6513)),(KZH)2);
			I(16,LFC.I(6543),BJN.I(LFC.I(6558),LFC.I(6543)),(KZH)2);
			I(17,LFC.I(6579),BJN.I(LFC.I(6602),LFC.I(6579)),(KZH)2);
			I(18,LFC.I(6631),BJN.I(LFC.I(6652),LFC.I(6631)),(KZH)2);
			I(19,LFC.I(6679),BJN.I(LFC.I(6698),LFC.I(6679)),(KZH)2);
			I(20,LFC.I(6725),BJN.I(LFC.I(6732),LFC.I(6725)),(KZH)2);
			I(1,LFC.I(6032),BJN.I(LFC.I(6041),LFC.I(6032)),(KZH)4);
			I(2,LFC.I(6101),BJN.I(LFC.I(6110),LFC.I(6101)),(KZH)4);
			I(3,LFC.I(6237),BJN.I(LFC.I(6248),LFC.I(6237)),(KZH)4);
			I(4,LFC.I(6058),BJN.I(LFC.I(6071),LFC.I(6058)),(KZH)4);
			I(0,LFC.I(6747),BJN.I(LFC.I(6754),LFC.I(6747)),(KZH)8);
			I(1,LFC.I(6769),BJN.I(LFC.I(6776),LFC.I(6769)),(KZH)8);
			I(2,LFC.I(6791),BJN.I(LFC.I(6802),LFC.I(6791)),(KZH)8);
			I(3,LFC.I(6821),BJN.I(LFC.I(6832),LFC.I(6821)),(KZH)8);
			I(4,LFC.I(6851),BJN.I(LFC.I(6856),LFC.I(6851)),(KZH)8);
			I(5,LFC.I(6869),BJN.I(LFC.I(6892),LFC.I(6869)),(KZH)8);
			I(6,LFC.I(6921),BJN.I(LFC.I(6928),LFC.I(6921)),(KZH)8);
			I(7,LFC.I(6943),BJN.I(LFC.I(6956),LFC.I(6943)),(KZH)8);
			I(8,LFC.I(6977),BJN.I(LFC.I(6998),LFC.I(6977)),(KZH)8);
			I(1,LFC.I(7027),BJN.I(LFC.I(7050),LFC.I(7027)),(KZH)1024);
			I(3,LFC.I(7081),BJN.I(LFC.I(7098),LFC.I(7081)),(KZH)1024);
			I(2,LFC.I(6237),BJN.I(LFC.I(6248),LFC.I(6237)),(KZH)1024);
			I(1,LFC.I(6032),BJN.I(LFC.I(6041),LFC.I(6032)),(KZH)32);
			I(2,LFC.I(6101),BJN.I(LFC.I(6110),LFC.I(6101)),(KZH)32);
			I(3,LFC.I(6237),BJN.I(LFC.I(6248),LFC.I(6237)),(KZH)32);
			I(1,LFC.I(6101),BJN.I(LFC.I(6110),LFC.I(6101)),(KZH)64);
			I(2,LFC.I(6237),BJN.I(LFC.I(6248),LFC.I(6237)),(KZH)64);
			I(1,LFC.I(6032),BJN.I(LFC.I(6041),LFC.I(6032)),(KZH)128);
			I(2,LFC.I(6101),BJN.I(LFC.I(6110),LFC.I(6101)),(KZH)128);
			I(3,LFC.I(6237),BJN.I(LFC.I(6248),LFC.I(6237)),(KZH)128);
		}

		#endregion

		#region Прочие методы

		internal ContactPropertyLabel I(int id,string name,string caption,KZH kind,JZH vendor)
		{
			ContactPropertyLabel e;
			e=new ContactPropertyLabel(id,name,caption,kind,vendor);
			Add(e);
			return e;
		}

		IZH HZH.I(int id,string name,string caption,KZH kind,JZH vendor)
		{
			return this.I(id,name,caption,kind,vendor);
		}

		internal ContactPropertyLabel I(int id,string name,string caption,KZH kind)
		{
			return this.I(id,name,caption,kind,JZH.I);
		}
		
		/// <summary>
		/// Возвращает первый попавшийся список с id, равным указанному id и типом BJN, равным указанному типу.
		/// </summary>
		public IZH OD(int id,KZH kind)
		{
            // The kind must equal BJ exactly. A combined kind such as (KZH)6 therefore matches
            // none of the entries the constructor adds, since each of their kinds is a single bit.
            foreach (IZH item in this)
			{
                if (item.TB == id)
				{
                    if(item.BJ == kind)
					{
						return item;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Возвращает список с именем, равным указанному имени и типом BJN, равным указанному типу.
		/// </summary>
		public IZH OD(string name,KZH kind)
		{
            int id;

            // Numeric text is treated as an id: "12" resolves like OD(12, kind), while other text
            // falls through to the name search with vendor JZH.MG.
            if (int.TryParse(name, out id))
            {
                return OD(id, kind);
            }

			return OD(name,kind,JZH.MG);
		}

		/// <summary>
		/// Возвращает список с именем, равным указанному имени и типом BJN, равным указанному типу и вендором, равным указанному вендору.
		/// </summary>
		public IZH OD(string name,KZH kind,JZH vendor)
		{
            foreach (IZH item in this)
			{
                // Uses bit tests rather than equality: with kind (KZH)6, an entry of kind 2 or 4
                // qualifies. The vendor must share a bit with VI, and the name is then compared
                // with AJ, ignoring case.
                if ((item.BJ & kind) != 0)
				{
                    if((item.VI & vendor) != 0)
					{
                        if (string.Compare(name, item.AJ, true) == 0)
						{
							return item;
						}
					}
				}
			}

			return null;
		}

		public IZH NHB(string name,KZH kind)
		{
			// A failed TryParse sets id to 0, so an entry created for an unknown name gets id 0
			// and the name as its caption. The search and any new entry use KZH.OB and JZH.NG.
			// Null, empty and numeric names return null.
			int id=0;

			if(!string.IsNullOrEmpty(name))
			{
				if(!int.TryParse(name,out id))
				{
					IZH item=OD(name,KZH.OB,JZH.NG);
					if(item==null)
					{
						item=this.I(id,name,name,KZH.OB,JZH.NG);
					}
					return item;
				}
			}

			return null;
		}

		public string NHB(int id,KZH kind)
		{
            foreach (IZH item in this)
			{
                if (item.TB == id)
				{
                    if(item.BJ == kind)
					{
						return item.BE;
					}
				}
			}

			return string.Empty;
		}

		public string pz(string name,KZH kind)
		{
            int id;

            // A name that is not an integer yields an empty string without scanning.
            if (int.TryParse(name, out id))
			{
                foreach (IZH item in this)
				{
                    if (item.TB == id)
					{
                        if (item.BJ == kind)
						{
                            return item.BE;
						}
					}
				}
			}

			return string.Empty;
		}
		
		public IZH[] YI(KZH kind)
		{
			List<IZH> result=new List<IZH>();
			
			string lastCaption=string.Empty;
			
			foreach(IZH item in this)
			{
				// Keeps entries whose BJ contains every bit of kind. An entry is added only when
				// TFC.I accepts its BE against the last added caption, which starts empty and
				// changes only on an add.
				if((item.BJ & kind)==kind)
				{
					if(TFC.I(item.BE, lastCaption))
					{
						lastCaption=item.BE;
						result.Add(item);
					}
				}
			}
			
			return result.ToArray();
		}

		#endregion

		IZH HZH.this[int index]
		{
			get { return base[index]; }
		}
	}
}
