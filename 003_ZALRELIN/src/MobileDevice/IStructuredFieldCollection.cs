/*
 * Labeled collection of BMH fields whose Add overloads fill two string parts, first and second, by
 * label or by numeric type.
 */
using A;
using System.Collections;
using System.Collections.Generic;

namespace MobileDevice
{
	public interface IStructuredFieldCollection : ILabeledFieldCollection<BMH>, IFieldCollection<BMH>, IList<BMH>, ICollection<BMH>, IEnumerable<BMH>, IEnumerable
	{
		BMH Add(string label, string first, string second);

		BMH Add(int type, string first, string second);
	}
}
