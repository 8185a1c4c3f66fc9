/*
 * Holds the parts of a contact's name and builds a display name from them. The constructors turn
 * null parts into empty strings, while the property setters store values as given. GetFullName
 * returns a stored full name when it is non-empty, and otherwise joins prefix, name parts and
 * suffix in Eastern or Western order, deciding at each join whether to insert a space. Full uses
 * that composition with CJK spacing suppressed and the default order, whereas FullInternal exposes
 * the stored value untouched.
 */
using System;
using System.Text;

namespace ZALRELIN.Device
{
	public struct ContactName
	{
		private string first;
		private string middle;
		private string last;
		private string full;
		private string prefix;
		private string suffix;

		#region constructors

		public ContactName(string full, string firstName, string lastName)
			: this(full, firstName, string.Empty, lastName, string.Empty, string.Empty)
		{
		}

		public ContactName(string full, string firstName, string middleName, string lastName)
			: this(full, firstName, middleName, lastName, string.Empty, string.Empty)
		{
		}

		public ContactName(string full, string firstName, string middleName, string lastName, string prefix, string suffix)
		{
			this.full = (full != null ? full : string.Empty);
			this.first = (firstName != null ? firstName : string.Empty);
			this.middle = (middleName != null ? middleName : string.Empty);
			this.last = (lastName != null ? lastName : string.Empty);
			this.prefix = (prefix != null ? prefix : string.Empty);
			this.suffix = (suffix != null ? suffix : string.Empty);
		}

		#endregion

		public string First
		{
			get { return first; }
			set { first = value; }
		}

		public string Middle
		{
			get { return middle; }
			set { middle = value; }
		}

		public string Last
		{
			get { return last; }
			set { last = value; }
		}

		public string Prefix
		{
			get { return prefix; }
			set { prefix = value; }
		}

		public string Suffix
		{
			get { return suffix; }
			set { suffix = value; }
		}

		// Get the private value directly
		public string FullInternal
		{
			get { return full; }
			set { full = value; }
		}

		/// <summary>
		/// Appends value, preceded by one space only when the builder already has text, neither
		/// side of the join is whitespace, and either suppression is off or neither the preceding
		/// part nor value contains CJK. The lastContainsCJK parameter describes the preceding part,
		/// not the last name. Null or empty values append nothing.
		/// </summary>
		private static void AppendName(StringBuilder builder, string value, bool noSpaceForFastEast, bool lastContainsCJK, bool containsCJK)
		{
			if (!string.IsNullOrEmpty(value))
			{
				if (builder.Length > 0 && !char.IsWhiteSpace(builder[builder.Length - 1]) && !char.IsWhiteSpace(value[0]))
				{
					if (!noSpaceForFastEast || (!containsCJK && !lastContainsCJK))
					{
						builder.Append(' ');
					}
				}
				builder.Append(value);
			}
		}

		public static string GetFullName(string firstName, string middleName, string lastName, string prefix, string suffix, bool noSpaceForFastEast, NameOrder order)
		{
			bool lastContainsCJK = lastName.ContainsCJK();
			bool firstContainsCJK = firstName.ContainsCJK();
			bool middleContainsCJK = middleName.ContainsCJK();
			bool prefixContainsCJK = prefix.ContainsCJK();
			bool suffixContainsCJK = suffix.ContainsCJK();
			bool containsCJK = lastContainsCJK || firstContainsCJK || middleContainsCJK || prefixContainsCJK || suffixContainsCJK;

			StringBuilder builder = new StringBuilder();
			// Eastern order (prefix, last, first, middle, suffix) applies when any part contains
			// CJK, when EastFirstName is requested, or when Default meets a CJK culture.
			if (containsCJK || order == NameOrder.EastFirstName || (order == NameOrder.Default && StringUtils.IsCJKCulture()))
			{
				AppendName(builder, prefix, false, false, prefixContainsCJK);
				// Each call passes the flag of the part before it in this order, so with
				// suppression on a CJK last name and a CJK first name are joined with no space
				// between them.
				AppendName(builder, lastName, noSpaceForFastEast, prefixContainsCJK, lastContainsCJK);
				AppendName(builder, firstName, noSpaceForFastEast, lastContainsCJK, firstContainsCJK);
				AppendName(builder, middleName, noSpaceForFastEast, firstContainsCJK, middleContainsCJK);
				AppendName(builder, suffix, noSpaceForFastEast, middleContainsCJK, suffixContainsCJK);
			}
			else
			{
				// Western order always separates parts with single spaces and skips empty ones:
				// first "A", empty middle and last "C" give "A C".
				AppendName(builder, prefix, false, false, false);
				AppendName(builder, firstName, false, false, false);
				AppendName(builder, middleName, false, false, false);
				AppendName(builder, lastName, false, false, false);
				AppendName(builder, suffix, false, false, false);
			}

			return builder.ToString();
		}

		public static string GetFullName(string fullName, string firstName, string middleName, string lastName, bool noSpaceForFastEast, NameOrder order)
		{
			// A non-empty fullName is returned as is, even when the parts would compose something
			// else.
			if (!string.IsNullOrEmpty(fullName))
			{ return fullName; }

			return GetFullName(firstName, middleName, lastName, string.Empty, string.Empty, noSpaceForFastEast, order);
		}

		public static string GetFullName(string fullName, string firstName, string middleName, string lastName, string prefix, string suffix, bool noSpaceForFastEast, NameOrder order)
		{
			if (!string.IsNullOrEmpty(fullName))
			{ return fullName; }

			return GetFullName(firstName, middleName, lastName, prefix, suffix, noSpaceForFastEast, order);
		}

		public string Full
		{
			get
			{
				// Composes from the parts only when the stored full name is empty, with CJK
				// spacing suppressed and NameOrder.Default letting the parts' content and the
				// culture pick the order.
				return GetFullName(full, first, middle, last, prefix, suffix, true, NameOrder.Default);
			}
			set
			{
				full = value;
			}
		}
	}
}
