/*
 * Read-only collection of categories with a membership test and positional access, and no add or
 * remove.
 */
using A;
using System.Collections;

namespace MobileDevice
{
	public interface IMediaCategoryCollection : ICollection, IEnumerable
	{
		bool Contains(IMediaCategory category);

		IMediaCategory this[int index] { get; }
	}
}
