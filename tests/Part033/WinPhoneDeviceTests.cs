using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using OneDriveService;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.MTP;
using ZALRELIN.Device.WinPhone;

namespace Tests.Part033
{
    public class WinPhoneDeviceTests : IDisposable
    {
        readonly string contactsFile = Path.GetTempFileName();
        AccountService service;

        public void Dispose()
        {
            if (service != null) service.Dispose();
            File.Delete(contactsFile);
        }

        const string TwoContacts = "[" +
            "{\"first_name\":\"Ann\",\"last_name\":\"Lee\",\"is_favorite\":true," +
            "\"phones\":{\"business\":\"+44 20 7946 0001\",\"mobile\":\"07700 900123\"}," +
            "\"emails\":{\"account\":\"ann@example.org\"}," +
            "\"addresses\":{\"personal\":{\"region\":\"UK\",\"city\":\"Leeds\",\"street\":\"1 Road\",\"postal_code\":\"LS1\"}}}," +
            "{\"first_name\":\"Bo\",\"last_name\":\"\"}]";

        // The account service's stand-in serves the account of the token "t0k3n" on this machine,
        // and the program's setting points CloudServeManager at it.
        IMobileDevice SignIn(string token)
        {
            File.WriteAllText(contactsFile, TwoContacts);
            service = new AccountService("t0k3n", contactsFile);
            BaseConfig.Instance.WriteValue("OneDrive", "ApiUrl", service.Address);
            return new WinphoneManager().CreatDeviceByToken(token);
        }

        static IContact[] LoadContacts(IMobileDevice device)
        {
            Assert.True(device.ContactManager.Load(null, null).WaitDone());
            return device.ContactManager.Contacts.Cast<IContact>().ToArray();
        }

        [Fact]
        public void Contacts_are_read_from_the_account_the_token_signs_in_to()
        {
            IMobileDevice device = SignIn("t0k3n");
            Assert.Equal(DeviceConnectionStatus.Connected, device.Status);
            // An account has no phone storage: only its contacts are offered.
            Assert.Equal(DeviceCapacitabilities.Contact, device.Capacitabilities);

            IContact[] contacts = LoadContacts(device);
            Assert.Equal(new[] { "Ann Lee", "Bo" }, contacts.Select(c => c.FullName));
            // Numbers and emails the account leaves empty are not kept.
            Assert.Equal(new[] { "+44 20 7946 0001", "07700 900123" }, contacts[0].PhoneNumbers.Select(p => p.Value));
            Assert.Equal(new[] { "ann@example.org" }, contacts[0].Emails.Select(p => p.Value));
            Assert.Empty(contacts[1].PhoneNumbers);
            // A number written another way still finds its contact.
            Assert.Same(contacts[0], device.ContactManager.Contacts.FindByNumber("+447700900123"));
        }

        [Fact]
        public void A_token_the_service_refuses_loads_no_contacts()
        {
            IMobileDevice device = SignIn("expired");
            // The refusal fails the load rather than passing as an account without contacts.
            Assert.False(device.ContactManager.Load(null, null).WaitDone());
            Assert.Empty(device.ContactManager.Contacts);
        }

        [Fact]
        public void Without_a_token_there_is_no_device_and_a_cleared_token_loads_no_contacts()
        {
            Assert.Null(new WinphoneManager().CreatDeviceByToken(""));
            IMobileDevice device = SignIn("t0k3n");
            ((IOneDriveToken)device).Token = null;
            Assert.Empty(LoadContacts(device));
        }

        // The phone's MTP storage and file list are given to its MtpDevice as libmtp would list
        // them.
        internal static WinPhoneBackupDevice PhoneWith(params string[] files)
        {
            var mtp = new MtpDevice("1118:1539:3:0", null, "NOKIA", "00000001", "Lumia 520", "Windows Phone", "8.0");
            var storage = new MtpStorage(mtp, null, "/Phone", "65537");
            var folders = new Dictionary<string, MtpObject>();
            var items = new List<MtpObject>();
            foreach (string path in files)
            {
                string parentPath = path.Substring(0, path.LastIndexOf('/'));
                MtpObject parent;
                if (!folders.TryGetValue(parentPath, out parent))
                {
                    parent = new MtpFileObject(mtp, storage, parentPath, (items.Count + 1).ToString(), MTP_File_Type.MTP_folder);
                    folders.Add(parentPath, parent);
                    items.Add(parent);
                }
                items.Add(new MtpFileObject(mtp, parent, path, (items.Count + 1).ToString(), MTP_File_Type.MTP_normal));
            }
            typeof(MtpDevice).GetField("storages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mtp, new List<MtpStorage> { storage });
            typeof(MtpDevice).GetField("cacheItems", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mtp, items);
            var device = new WinPhoneBackupDevice();
            typeof(WinPhoneBackupDevice).GetField("mtpDevice", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device, mtp);
            return device;
        }

        [Fact]
        public void Photos_are_read_into_the_folders_they_sit_in_on_the_phone()
        {
            WinPhoneBackupDevice device = PhoneWith("/Phone/Pictures/Camera Roll/WP_0001.JPG",
                "/Phone/Pictures/Saved Pictures/map.png", "/Phone/Pictures/Saved Pictures/notes.txt",
                "/Phone/Music/song.mp3");
            IPhotoManager photos = device.PhotoManager;
            Assert.True(photos.Load(null, null).WaitDone());

            IPhotoFolder[] folders = device.PhotoManager.Folders.Cast<IPhotoFolder>().ToArray();
            Assert.Equal(new[] { "/Phone/Pictures", "/Phone/Pictures/Camera Roll", "/Phone/Pictures/Saved Pictures" },
                folders.Select(f => f.Path));
            Assert.Equal("Custom Camera None", string.Join(" ", folders.Select(f => f.Category)));
            Assert.Empty(folders[0].Items);
            Assert.Equal(new[] { "WP_0001" }, folders[1].Items.Cast<IPhoto>().Select(p => p.Title));
            Assert.Equal(new[] { "map" }, folders[2].Items.Cast<IPhoto>().Select(p => p.Title));
            Assert.Equal(SyncState.Loaded, photos.SyncState);
        }

        [Fact]
        public void Music_is_every_track_of_the_phone_with_a_music_extension()
        {
            WinPhoneBackupDevice device = PhoneWith("/Phone/Music/Artist/One.MP3", "/Phone/Music/Two.wma",
                "/Phone/Music/cover.jpg", "/Phone/Ringtones/ring.m4r");
            // A playlist is listed by part 019 as an MtpPlayList; its tracks are read from the phone.
            device.MTPDevice.AddCacheItem(new MtpPlayList(device.MTPDevice, null, "Road trip", "40"));
            Assert.True(device.MusicManager.Load(null, null).WaitDone());
            Assert.Equal(new[] { "One.MP3", "Two.wma", "ring.m4r" }, device.MusicManager.Musics.Cast<IAudio>().Select(m => m.FileName));
            Assert.Equal(new[] { "Road trip" }, device.MusicManager.Playlists.Select(p => p.Title));
            Assert.Equal(SyncState.Loaded, device.MusicManager.SyncState);
        }

        [Fact]
        public void Videos_are_read_into_their_folders_after_the_videos_folder()
        {
            WinPhoneBackupDevice device = PhoneWith("/Phone/Pictures/Camera Roll/WP_0002.mp4", "/Phone/Videos/clip.WMV",
                "/Phone/Pictures/Camera Roll/WP_0001.jpg");
            Assert.True(device.VideoManager.Load(null, null).WaitDone());
            IVideoFolder[] folders = device.VideoManager.Folders.Cast<IVideoFolder>().ToArray();
            Assert.Equal(new[] { "/Phone/Videos", "/Phone/Pictures/Camera Roll" }, folders.Select(f => f.Path));
            Assert.Equal(new[] { "clip" }, folders[0].Items.Cast<IVideo>().Select(v => v.Title));
            Assert.Equal(new[] { "WP_0002" }, folders[1].Items.Cast<IVideo>().Select(v => v.Title));
            Assert.Equal(2, device.VideoManager.VideoCount);
        }

        [Fact]
        public void A_phone_without_storage_fails_the_photo_load()
        {
            WinPhoneBackupDevice device = PhoneWith();
            typeof(MtpDevice).GetField("storages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device.MTPDevice, new List<MtpStorage>());
            IPhotoManager photos = device.PhotoManager;
            Assert.False(photos.Load(null, null).WaitDone());
            Assert.Empty(device.PhotoManager.Folders);
            Assert.Equal(SyncState.LoadFailed, photos.SyncState);
        }

        [Fact]
        public void An_address_without_a_street_is_kept()
        {
            IMobileDevice device = SignIn("t0k3n");
            File.WriteAllText(contactsFile, "[{\"first_name\":\"Cy\",\"addresses\":{\"business\":{\"city\":\"York\",\"postal_code\":\"YO1\"}}}]");
            // The personal address the account leaves empty is not kept.
            Assert.Equal(new[] { "York YO1" }, LoadContacts(device)[0].Addresses.Select(a => a.City + " " + a.PostalCode));
        }
    }
}
