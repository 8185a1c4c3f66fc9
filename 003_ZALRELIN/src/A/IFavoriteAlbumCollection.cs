using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
	/// <summary>
	/// A collection of IFavoriteAlbum albums. Creation takes a key and a title, with an optional GCI kind.
	/// </summary>
	public interface IFavoriteAlbumCollection : ICollection, ILoadable, HWH, IEnumerable, IEditable, ISyncVersioned, ICommittable
	{
		[IndexerName("SN")]
		IFavoriteAlbum this[int I]
		{
			get;
		}

		IFavoriteAlbum I(object I, string Z);

		/// <summary>
		/// This overload sets the GCI kind explicitly.
		/// </summary>
		IFavoriteAlbum I(object I, GCI Z, string AB);

		IFavoriteAlbum OD(object I);

		bool QN(IFavoriteAlbum I);

		void Clear();

		bool RN(IFavoriteAlbum I);

		void RemoveAt(int index);
	}
}
