/*
 * Date field collection whose extra Add overloads create a field and set its date in one call,
 * keyed by label string or numeric type.
 */
using A;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MobileDevice
{
	public interface IDateFieldCollection : ILabeledFieldCollection<IDateField>, IFieldCollection<IDateField>, IList<IDateField>, ICollection<IDateField>, IEnumerable<IDateField>, IEnumerable
	{
		IDateField Add(string label, DateTime date);

		IDateField Add(int type, DateTime date);
	}
}
