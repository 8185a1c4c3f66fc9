namespace ZALRELIN.Device
{
    public static class IMobileItemSyncHelper
    {
        /// <summary>Saves the item with no completion callback.</summary>
        public static IAsyncTask Save(this IMobileItemSync This)
        {
            return This.Save(null, null);
        }

        /// <summary>Saves the media item with no completion callback.</summary>
        public static IAsyncTask Save(this IFileMedia This)
        {
            return This.Save(null, null);
        }
    }
}
