using System.Linq;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone;

namespace Tests.Part033
{
    public class WinPhoneMediaTests
    {
        [Fact]
        public void A_photo_folder_added_twice_by_name_is_one_folder_under_pictures()
        {
            WinPhoneBackupDevice device = WinPhoneDeviceTests.PhoneWith("/Phone/Pictures/Camera Roll/WP_0001.JPG");
            Assert.True(device.PhotoManager.Load(null, null).WaitDone());
            IPhotoFolderList folders = device.PhotoManager.Folders;
            IPhotoFolder trips = folders.Add("Trips", MediaFolderCategory.Custom);
            Assert.Equal("/Phone/Pictures/Trips", trips.Path);
            Assert.Same(trips, folders.Add("Trips", MediaFolderCategory.Custom));
            Assert.Equal(3, folders.Count());
        }

        [Fact]
        public void A_video_folder_added_without_a_path_is_the_videos_folder_the_load_found()
        {
            WinPhoneBackupDevice device = WinPhoneDeviceTests.PhoneWith("/Phone/Videos/clip.WMV");
            Assert.True(device.VideoManager.Load(null, null).WaitDone());
            IVideoFolder videos = device.VideoManager.Folders.Single();
            Assert.Same(videos, device.VideoManager.Folders.Add("", MediaFolderCategory.None));
            Assert.Single(device.VideoManager.Folders);
            // A video added by name, not yet on the phone, tells its extension.
            Assert.Equal("mp4", videos.Items.Add("trip.mp4").Extension);
        }
    }
}
