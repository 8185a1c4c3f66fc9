using ZALRELIN.Serialization;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Holds the <see cref="IPhotoFolderList"/> members.
	/// </summary>
	public static class IPhotoFolderListHelper
	{
		/// <summary>
		/// Gets the System camera roll folder used by Photos.app.
		/// </summary>
		/// <param name="This"></param>
		/// <returns></returns>
		public static IPhotoFolder GetLibraryFolder(this IPhotoFolderList This)
		{
			// Returns the first folder in enumeration order whose category is Library; any later
			// Library folders are never reached.
			foreach (IPhotoFolder folder in This)
			{
				if (folder.Category == MediaFolderCategory.Library)
					return folder;
			}

			// Null when the list is empty or holds no Library folder; callers must check for it.
			return null;
		}

		/// <summary>
		/// Gets the user's internal photo folder.
		/// </summary>
		/// <param name="This"></param>
		/// <returns></returns>
		public static IPhotoFolder GetCameraFolder(this IPhotoFolderList This)
		{
			// Only the first Camera folder is returned, so the list order decides which one wins
			// when there are several.
			foreach (IPhotoFolder folder in This)
			{
				if (folder.Category == MediaFolderCategory.Camera)
					return folder;
			}

			return null;
		}

		/// <summary>
		/// Matches the id with object.Equals, so a boxed id compares by value and a null folderId
		/// matches a folder whose Id is null.
		/// </summary>
		public static IPhotoFolder Find(this IPhotoFolderList This, object folderId)
		{
			foreach (IPhotoFolder folder in This)
			{
				if (object.Equals(folder.Id, folderId))
					return folder;
			}
			
			return null;
		}
	}

	/// <summary>
	/// Holds the <see cref="IStorageSpaceInfos"/> members.
	/// </summary>
	public static class IStorageSpaceInfosHelper
	{
		/// <summary>
		/// Picks the storage with the most Available space, in the order external card, card,
		/// memory. Ties are not won by the external card, because it needs strictly more than each
		/// other storage.
		/// </summary>
		public static IStorageSpaceInfo GetMaxAvailableStorage(this IStorageSpaceInfos This)
		{
			IStorageSpaceInfo extCard = This.ExternalCard;
			IStorageSpaceInfo card = This.Card;
			IStorageSpaceInfo memory = This.Memory;

			// Example: external card 5, card 3, memory 4 returns the external card. External card
			// 3, card 5, memory 4 falls through to the card.
			if (extCard != null)
			{
				if (card == null || extCard.Available > card.Available)
				{
					if (memory == null || extCard.Available > memory.Available)
						return extCard;
				}
			}
			
			// The card wins over memory only with strictly more space. On a tie, or with memory
			// larger, memory is returned below.
			if (card != null)
			{
				if (memory == null || card.Available > memory.Available)
					return card;
			}

			// Memory is returned here when it has at least as much space as the card; the result
			// is null only when there is no memory either.
			return memory; // default if card is not available.
		}

		/// <summary>
		/// Gives an empty string, not null, when no storage is chosen.
		/// </summary>
		public static string GetMaxAvailableStorageRootPath(this IStorageSpaceInfos This)
		{
			IStorageSpaceInfo storage = This.GetMaxAvailableStorage();
			if (storage != null)
				return storage.RootPath;

			return string.Empty;
		}

		/// <summary>
		/// Auto picks by free space. Any other medium is matched against each storage's own
		/// StoreMedium, checking card, then external card, then memory.
		/// </summary>
		public static IStorageSpaceInfo GetStorage(this IStorageSpaceInfos This, StoreMedium medium)
		{
			IStorageSpaceInfo extCard = This.ExternalCard;
			IStorageSpaceInfo card = This.Card;
			IStorageSpaceInfo memory = This.Memory;

			if (medium == StoreMedium.Auto)
				return This.GetMaxAvailableStorage();

			if (card != null && medium == card.StoreMedium)
			{
				return card;
			}
			else if (extCard != null && medium == extCard.StoreMedium)
			{
				return extCard;
			}
			else if (memory != null && medium == memory.StoreMedium)
			{
				return memory;
			}

			// An unmatched medium falls back to the card, which may be null.
			return card;
		}
	}
}
