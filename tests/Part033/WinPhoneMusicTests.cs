using System.Linq;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone;

namespace Tests.Part033
{
    public class WinPhoneMusicTests
    {
        [Fact]
        public void A_track_added_by_path_and_never_uploaded_is_deleted_by_its_save()
        {
            WinPhoneBackupDevice device = WinPhoneDeviceTests.PhoneWith("/Phone/Music/One.mp3");
            Assert.True(device.MusicManager.Load(null, null).WaitDone());
            MusicList musics = (MusicList)device.MusicManager.Musics;
            Music track = (Music)musics.Add("/home/ann/Two.mp3");
            musics.AcceptChanges();
            musics.Remove(track);
            // The track has no MTP object on the phone: there is nothing to delete there.
            Assert.True(track.Save(null, null).WaitDone());
            Assert.Equal(new[] { "One.mp3" }, musics.Select(m => m.FileName));
        }
    }
}
