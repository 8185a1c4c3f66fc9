/*
 * Keeps a fixed table of contact property labels, filled in the constructor, and looks labels up
 * by id, by name or by kind. An id is unique only within a kind, so lookups by id also take the
 * kind. Lookup by name matches kinds and flags as bit sets, while lookup by id requires the exact
 * kind. Loading reports success without reading anything.
 */
namespace A
{

	using System.Collections;
	using System.Collections.Generic;
	using ZALRELIN.Device.WinPhone.Serialization;

	internal class WinPhoneContactPropertyLabelList : MUB<IZH>, HZH
	{
		private const string LabelsListName = "Labels.list";
		private WinPhoneContactManager owner;

		public WinPhoneContactPropertyLabelList(WinPhoneContactManager owner)
		{
			this.owner = owner;
			// Each entry gets its name and a display name made by BJN.I from two EOL.I strings,
			// the second equal to the name; the four-argument overload gives every seeded label
			// flags (JZH)1.
			this.I(1, EOL.I(466), BJN.I(EOL.I(475), EOL.I(466)), (KZH)2);
			this.I(2, EOL.I(492), BJN.I(EOL.I(505), EOL.I(492)), (KZH)2);
			// Id 2 appears twice under kind 2 with different names; OD(int, KZH) returns only the
			// first, the one added just above.
			this.I(2, EOL.I(526), BJN.I(EOL.I(505), EOL.I(526)), (KZH)2);
			this.I(3, EOL.I(535), BJN.I(EOL.I(544), EOL.I(535)), (KZH)2);
			this.I(4, EOL.I(561), BJN.I(EOL.I(578), EOL.I(561)), (KZH)2);
			this.I(5, EOL.I(601), BJN.I(EOL.I(618), EOL.I(601)), (KZH)2);
			this.I(6, EOL.I(641), BJN.I(EOL.I(652), EOL.I(641)), (KZH)2);
			this.I(7, EOL.I(671), BJN.I(EOL.I(682), EOL.I(671)), (KZH)2);
			this.I(8, EOL.I(701), BJN.I(EOL.I(718), EOL.I(701)), (KZH)2);
			this.I(9, EOL.I(743), BJN.I(EOL.I(750), EOL.I(743)), (KZH)2);
			this.I(10, EOL.I(765), BJN.I(EOL.I(790), EOL.I(765)), (KZH)2);
			this.I(11, EOL.I(821), BJN.I(EOL.I(830), EOL.I(821)), (KZH)2);
			this.I(12, EOL.I(847), BJN.I(EOL.I(856), EOL.I(847)), (KZH)2);
			this.I(13, EOL.I(873), BJN.I(EOL.I(892), EOL.I(873)), (KZH)2);
			this.I(14, EOL.I(917), BJN.I(EOL.I(928), EOL.I(917)), (KZH)2);
			this.I(15, EOL.I(947), BJN.I(EOL.I(958), EOL.I(947)), (KZH)2);
			this.I(16, EOL.I(977), BJN.I(EOL.I(992), EOL.I(977)), (KZH)2);
			this.I(17, EOL.I(1013), BJN.I(EOL.I(1036), EOL.I(1013)), (KZH)2);
			this.I(18, EOL.I(1065), BJN.I(EOL.I(1086), EOL.I(1065)), (KZH)2);
			this.I(19, EOL.I(1113), BJN.I(EOL.I(1132), EOL.I(1113)), (KZH)2);
			this.I(20, EOL.I(1159), BJN.I(EOL.I(1166), EOL.I(1159)), (KZH)2);
			// Ids 21 and 22 get the display names already built for ids 3 and 2 of this kind.
			this.I(21, EOL.I(130), BJN.I(EOL.I(544), EOL.I(535)), (KZH)2);
			this.I(22, EOL.I(100), BJN.I(EOL.I(505), EOL.I(492)), (KZH)2);
			// From here the ids restart for other kinds, so id 1 exists under kinds 2, 4, 32 and
			// 128.
			this.I(1, EOL.I(466), BJN.I(EOL.I(475), EOL.I(466)), (KZH)4);
			this.I(2, EOL.I(535), BJN.I(EOL.I(544), EOL.I(535)), (KZH)4);
			this.I(3, EOL.I(671), BJN.I(EOL.I(682), EOL.I(671)), (KZH)4);
			this.I(4, EOL.I(492), BJN.I(EOL.I(505), EOL.I(492)), (KZH)4);
			this.I(5, EOL.I(1181), BJN.I(EOL.I(682), EOL.I(671)), (KZH)4);
			this.I(6, EOL.I(160), BJN.I(EOL.I(682), EOL.I(671)), (KZH)4);
			this.I(7, EOL.I(130), BJN.I(EOL.I(544), EOL.I(535)), (KZH)4);
			this.I(0, EOL.I(1200), BJN.I(EOL.I(1207), EOL.I(1200)), (KZH)8);
			this.I(1, EOL.I(1222), BJN.I(EOL.I(1229), EOL.I(1222)), (KZH)8);
			this.I(2, EOL.I(1244), BJN.I(EOL.I(1255), EOL.I(1244)), (KZH)8);
			this.I(3, EOL.I(1274), BJN.I(EOL.I(1285), EOL.I(1274)), (KZH)8);
			this.I(4, EOL.I(1304), BJN.I(EOL.I(1309), EOL.I(1304)), (KZH)8);
			this.I(5, EOL.I(1322), BJN.I(EOL.I(1345), EOL.I(1322)), (KZH)8);
			this.I(6, EOL.I(1374), BJN.I(EOL.I(1381), EOL.I(1374)), (KZH)8);
			this.I(7, EOL.I(1396), BJN.I(EOL.I(1409), EOL.I(1396)), (KZH)8);
			this.I(8, EOL.I(1430), BJN.I(EOL.I(1451), EOL.I(1430)), (KZH)8);
			this.I(1, EOL.I(1480), BJN.I(EOL.I(1503), EOL.I(1480)), (KZH)1024);
			this.I(3, EOL.I(1534), BJN.I(EOL.I(1551), EOL.I(1534)), (KZH)1024);
			this.I(2, EOL.I(671), BJN.I(EOL.I(682), EOL.I(671)), (KZH)1024);
			this.I(1, EOL.I(466), BJN.I(EOL.I(475), EOL.I(466)), (KZH)32);
			this.I(2, EOL.I(535), BJN.I(EOL.I(544), EOL.I(535)), (KZH)32);
			this.I(3, EOL.I(671), BJN.I(EOL.I(682), EOL.I(671)), (KZH)32);
			this.I(1, EOL.I(535), BJN.I(EOL.I(544), EOL.I(535)), (KZH)64);
			this.I(2, EOL.I(671), BJN.I(EOL.I(682), EOL.I(671)), (KZH)64);
			this.I(1, EOL.I(466), BJN.I(EOL.I(475), EOL.I(466)), (KZH)128);
			this.I(2, EOL.I(535), BJN.I(EOL.I(544), EOL.I(535)), (KZH)128);
			this.I(3, EOL.I(671), BJN.I(EOL.I(682), EOL.I(671)), (KZH)128);
		}

		/// <summary>
		/// Returns true without reading, so the list holds only the seeded labels and any added
		/// through I.
		/// </summary>
		protected override bool XQ(ITK source, object state)
		{
			return true;
		}

		/// <summary>
		/// Appends a new label and returns it; no check stops a duplicate id or name.
		/// </summary>
		public IZH I(int id, string name, string displayName, KZH kind, JZH flags)
		{
			WinPhoneContactPropertyLabel label = new WinPhoneContactPropertyLabel(id, name, displayName, kind, flags);
			((List<IZH>)this).Add((IZH)label);
			return label;
		}

		internal IZH I(int id, string name, string displayName, KZH kind)
		{
			return this.I(id, name, displayName, kind, (JZH)1);
		}

		/// <summary>
		/// Needs the id and an exact kind value to match, and returns the first such label or null.
		/// </summary>
		public IZH OD(int id, KZH kind)
		{
			IZH label;
            using (System.Collections.Generic.List<IZH>.Enumerator enumerator = ((System.Collections.Generic.List<IZH>)this).GetEnumerator())
			{
                while (enumerator.MoveNext())
				{
					label = enumerator.Current;
					if (label.TB == id)
					{
						if (label.BJ == kind)
						{
							return label;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Text that parses as an integer is looked up as an id, for example "2" with kind 2 finds
		/// the first id-2 label; any other text is looked up by name with flags 3, which matches
		/// the seeded flags value 1.
		/// </summary>
		public IZH OD(string name, KZH kind)
		{
			int id;
			if (int.TryParse(name, out id))
			{
				return OD(id, kind);
			}
			return OD(name, kind, (JZH)3);
		}

		/// <summary>
		/// A label matches when its kind shares a bit with kind, its flags share a bit with flags,
		/// and its internal name equals name ignoring case.
		/// </summary>
		public IZH OD(string name, KZH kind, JZH flags)
		{
			IZH label;
            using (System.Collections.Generic.List<IZH>.Enumerator enumerator = ((System.Collections.Generic.List<IZH>)this).GetEnumerator())
			{
                while (enumerator.MoveNext())
				{
					label = enumerator.Current;
					if ((label.BJ & kind) != (KZH)0)
					{
						if ((label.VI & flags) != (JZH)0)
						{
							if (string.Compare(name, label.AJ, true) == 0)
							{
                                return label;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps labels whose kind holds every bit of kind, so a kind of 0 selects all labels.
		/// </summary>
		public IZH[] YI(KZH kind)
		{
			List<IZH> labels = new List<IZH>();
			string lastName = string.Empty;
			IZH label;
			IEnumerator<IZH> enumerator = ((System.Collections.Generic.IEnumerable<IZH>)this).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					label = enumerator.Current;
					if ((label.BJ & kind) == kind)
					{
						// A label is added only when EPL.I accepts its display name against the
						// last one added, and lastName then moves to this label.
						if (EPL.I(label.BE, lastName))
						{
							lastName = label.BE;
							labels.Add(label);
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return labels.ToArray();
		}

		IZH HZH.get_SN(int index)
		{
			return ((System.Collections.Generic.List<IZH>)this)[index];
		}
	}

}
