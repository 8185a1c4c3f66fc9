/*
 * Playlist entries keyed by arbitrary objects. Add and FindByKey take a key, ContainsKey tests by
 * key and Contains tests by item.
 */
using A;
using System.Collections;

namespace MobileDevice
{
	public interface IPlaylistItemCollection : ICollection, IEnumerable
	{
		IPlaylistItem Add(object key);

		IPlaylistItem FindByKey(object key);

		bool Contains(IPlaylistItem item);

		void Clear();

		bool Remove(IPlaylistItem item);

		void RemoveAt(int index);

		bool ContainsKey(object key);

		IPlaylistItem this[int index] { get; }
	}
}
