/*
 * Holds the parts of a person's name and builds a display string from them. The six-argument
 * constructor takes display, first, middle, last, prefix and suffix in that order and turns null
 * into empty. EB returns the stored display name when it is non-empty and otherwise joins the
 * parts through FormatName with NAI.Default. FormatName puts prefix, last, first, middle, suffix
 * in family-first order, or prefix, first, middle, last, suffix otherwise, and AppendPart decides
 * the spaces between non-empty parts.
 */
using System;
using System.Text;

namespace A
{
	public struct ETB
	{
		private string firstName;

		private string middleName;

		private string lastName;

		private string displayName;

		private string prefix;

		private string suffix;

		public string I
		{
			get
			{
				return firstName;
			}
			set
			{
				firstName = value;
			}
		}

		public string Z
		{
			get
			{
				return middleName;
			}
			set
			{
				middleName = value;
			}
		}

		public string AB
		{
			get
			{
				return lastName;
			}
			set
			{
				lastName = value;
			}
		}

		public string BB
		{
			get
			{
				return prefix;
			}
			set
			{
				prefix = value;
			}
		}

		public string CB
		{
			get
			{
				return suffix;
			}
			set
			{
				suffix = value;
			}
		}

		public string DB
		{
			get
			{
				return displayName;
			}
			set
			{
				displayName = value;
			}
		}

		public string EB
		{
			get
			{
				return GetName(displayName, firstName, middleName, lastName, prefix, suffix, true, NAI.Default);
			}
			set
			{
				displayName = value;
			}
		}

		/// <summary>
		/// Takes display, first and last name; middle, prefix and suffix are empty.
		/// </summary>
		public ETB(string I, string Z, string AB)
			: this(I, Z, string.Empty, AB, string.Empty, string.Empty)
		{
		}

		/// <summary>
		/// Takes display, first, middle and last name; prefix and suffix are empty.
		/// </summary>
		public ETB(string I, string Z, string AB, string BB)
			: this(I, Z, AB, BB, string.Empty, string.Empty)
		{
		}

		public ETB(string I, string Z, string AB, string BB, string CB, string DB)
		{
			displayName = (I ?? string.Empty);
			firstName = (Z ?? string.Empty);
			middleName = (AB ?? string.Empty);
			lastName = (BB ?? string.Empty);
			prefix = (CB ?? string.Empty);
			suffix = (DB ?? string.Empty);
		}

		private static void AppendPart(StringBuilder builder, string part, bool compact, bool previousCJK, bool currentCJK)
		{
			if (!string.IsNullOrEmpty(part))
			{
				// A space is added only between two non-whitespace characters; in compact mode it
				// is also left out when this part or the one before it holds CJK text.
				if (builder.Length > 0 && !char.IsWhiteSpace(builder[builder.Length - 1]) && !char.IsWhiteSpace(part[0]) && (!compact || (!currentCJK && !previousCJK)))
				{
					builder.Append(' ');
				}
				builder.Append(part);
			}
		}

		/// <summary>
		/// Family-first order is also used whenever any part holds CJK text, whatever the requested
		/// ordering.
		/// </summary>
		public static string FormatName(string I, string Z, string AB, string BB, string CB, bool DB, NAI EB)
		{
			// The parameters are first (I), middle (Z), last (AB), prefix (BB), suffix (CB),
			// compact (DB) and ordering (EB).
			bool lastCJK = AB.ContainsCJK();
			bool firstCJK = I.ContainsCJK();
			bool middleCJK = Z.ContainsCJK();
			bool prefixCJK = BB.ContainsCJK();
			bool suffixCJK = CB.ContainsCJK();
			bool anyCJK = lastCJK || firstCJK || middleCJK || prefixCJK || suffixCJK;
			StringBuilder stringBuilder = new StringBuilder();
			if (anyCJK || EB == NAI.FamilyNameFirst || (EB == NAI.Default && CVK.Z()))
			{
				AppendPart(stringBuilder, BB, false, false, prefixCJK);
				AppendPart(stringBuilder, AB, DB, prefixCJK, lastCJK);
				AppendPart(stringBuilder, I, DB, lastCJK, firstCJK);
				AppendPart(stringBuilder, Z, DB, firstCJK, middleCJK);
				AppendPart(stringBuilder, CB, DB, middleCJK, suffixCJK);
			}
			else
			{
				// Example for this branch: prefix "Dr", first "Ann" and last "Lee", with empty
				// middle and suffix, give "Dr Ann Lee", because empty parts are skipped and add no
				// space.
				AppendPart(stringBuilder, BB, false, false, false);
				AppendPart(stringBuilder, I, false, false, false);
				AppendPart(stringBuilder, Z, false, false, false);
				AppendPart(stringBuilder, AB, false, false, false);
				AppendPart(stringBuilder, CB, false, false, false);
			}
			return stringBuilder.ToString();
		}

		public static string GetName(string I, string Z, string AB, string BB, bool CB, NAI DB)
		{
			// The display name wins whenever it is non-empty; prefix and suffix are passed to
			// FormatName as empty.
			if (!string.IsNullOrEmpty(I))
			{
				return I;
			}
			return FormatName(Z, AB, BB, string.Empty, string.Empty, CB, DB);
		}

		public static string GetName(string I, string Z, string AB, string BB, string CB, string DB, bool EB, NAI FB)
		{
			if (!string.IsNullOrEmpty(I))
			{
				return I;
			}
			return FormatName(Z, AB, BB, CB, DB, EB, FB);
		}
	}
}
