/*
 * Enumerates the main window tabs as values zero through five, ending with NoTab.
 */
namespace WindowsMobile.DeviceCenter.Sync
{
    internal enum MainWindowTabIndex
    {
        GeneralTab,
        MusicTab,
        PhotosTab,
        VideosTab,
        Other,
        NoTab
    }
}
