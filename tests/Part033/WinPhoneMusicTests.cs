using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.MTP;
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

        [Fact]
        public void A_renamed_phone_playlist_goes_by_its_new_name_and_waits_for_its_save()
        {
            WinPhoneBackupDevice device = WinPhoneDeviceTests.PhoneWith("/Phone/Music/One.mp3");
            device.MTPDevice.AddCacheItem(new MtpPlayList(device.MTPDevice, null, "Road trip", "40"));
            Assert.True(device.MusicManager.Load(null, null).WaitDone());
            Playlist playlist = (Playlist)device.MusicManager.Playlists.Single();
            playlist.Title = "Holiday";
            // The save writes the new name to the phone; until then the list knows it by that name.
            Assert.True(playlist.IsNeedSave);
            Assert.Same(playlist, device.MusicManager.Playlists.Add("Holiday"));
        }

        [Fact]
        public void A_playlist_whose_save_fails_on_the_phone_waits_for_the_next_save()
        {
            WinPhoneBackupDevice device = WinPhoneDeviceTests.PhoneWith("/Phone/Music/One.mp3");
            Assert.True(device.MusicManager.Load(null, null).WaitDone());
            Playlist playlist = (Playlist)device.MusicManager.Playlists.Add("Holiday");
            // The phone shows no storage (locked): the write throws and nothing is written.
            typeof(MtpDevice).GetField("storages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device.MTPDevice, new List<MtpStorage>());
            Assert.False(playlist.Save(null, null).WaitDone());
            Assert.True(playlist.IsNeedSave);
        }

        [Fact]
        public void Saving_the_phone_playlists_runs_and_ends()
        {
            WinPhoneBackupDevice device = WinPhoneDeviceTests.PhoneWith("/Phone/Music/One.mp3");
            device.MTPDevice.AddCacheItem(new MtpPlayList(device.MTPDevice, null, "Road trip", "40"));
            Assert.True(device.MusicManager.Load(null, null).WaitDone());
            // The music transfer waits on this save; an unchanged playlist has nothing to write.
            Assert.True(device.MusicManager.Playlists.Save(null, null, null).WaitDone(5000));
        }
    }
}