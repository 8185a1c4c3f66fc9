/*
 * Album grouping with a GCI kind, an ICI value HBB, and a settable object RU.
 */
namespace A
{
	public interface IFavoriteAlbum : AYH, ECI, IEditableTitle, IRecordTitle, IObjectIdentifiable, IDeviceItem, ISyncItem, IThumbnailSource
	{
		object PU
		{
			get;
		}

		GCI QU
		{
			get;
		}

		object RU
		{
			get;
			set;
		}

		ICI HBB
		{
			get;
		}
	}
}
