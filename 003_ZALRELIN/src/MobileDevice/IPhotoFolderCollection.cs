/*
 * Photo folders found by name and added with an AlbumCategory, with a Default folder property
 * alongside positional access.
 */
using A;
using System.Collections;

namespace MobileDevice
{
	public interface IPhotoFolderCollection : ICollection, IEnumerable
	{
		IPhotoFolder Add(string name, AlbumCategory category);

		IPhotoFolder Find(string name);

		IPhotoFolder Default { get; }

		void Clear();

		bool Remove(IPhotoFolder folder);

		void RemoveAt(int index);

		IPhotoFolder this[int index] { get; }
	}
}
