/*
 * Data item giving an app data directory, its storage medium and its file manager.
 */
namespace ZALRELIN.Device
{
    public interface IAppdataDirectory : IDataItem
    {
        IFileManager FileManager
        {
            get;
        }

        StoreMedium StoreMedium
        {
            get;
        }

        string Directory
        {
            get;
        }

    }
}
