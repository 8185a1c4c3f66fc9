/*
 * Media item list keyed by path. Find is overloaded for a path string or any object key, so a
 * string argument picks the path overload. Add needs a MediaCategoryType.
 */
using A;
using System.Collections;
using ZALRELIN.Device;

namespace MobileDevice
{
	public interface IMediaItemCollection : ICollection, IEnumerable
	{
		ZIH Add(string path, MediaCategoryType category);

		ZIH Find(string path);

		ZIH Find(object key);

		bool Contains(ZIH item);

		void Clear();

		bool Remove(ZIH item);

		void RemoveAt(int index);

		ZIH this[int index] { get; }
	}
}
