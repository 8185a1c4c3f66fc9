/*
 * Indexable list of app data directories; Add builds an entry from a path and a medium, while
 * Clear runs as an asynchronous task.
 */
namespace ZALRELIN.Device
{
    public interface IAppdataDirectoryList : System.Collections.ICollection, IDataItemList
    {
        IAppdataDirectory this[int index] { get;}
        IAsyncTask Clear(SyncCompletedHandler completed, object userState);
        IAppdataDirectory Add(string directory, StoreMedium storeMedium);
        bool Remove(IAppdataDirectory value);
        void RemoveAt(int index);

    }
}
