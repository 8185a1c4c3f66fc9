using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Symbian;

namespace Tests.Part029
{
    public class SymbianDeviceTests
    {
        // What the jobs count of a Nokia phone is read field by field: a contact's name, number and
        // birthday, a message's number, body, time and state, a photo's path and data.
        [Fact]
        public void APluggedPhonesContactsMessagesAndPhotosAreReadFieldByField()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nokia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "E:", "Images", "Camera"));
            Directory.CreateDirectory(Path.Combine(dir, "contacts"));
            Directory.CreateDirectory(Path.Combine(dir, "messages", "inbox"));
            File.WriteAllText(Path.Combine(dir, "version"), "22.14\n");
            File.WriteAllBytes(Path.Combine(dir, "E:", "Images", "Camera", "b.jpg"), new byte[] { 1, 2, 3 });
            File.WriteAllText(Path.Combine(dir, "contacts", "1"), "1 2 Ada\n1 4 Lovelace\n2 32 +441234567\n1 9 1815-12-10 00:00:00\n");
            File.WriteAllText(Path.Combine(dir, "messages", "inbox", "1"), "status 5\ntime 2013-07-14 21:05:09\nnumber +441234567\ntext Hello\\nthere\n");
            Assert.True(PCSuite.StandIn.Phones.Plug("NOKIA1", "Nokia N8", dir));
            // The info and its USB node are read from the system by their constructors: made without them.
            USBDeviceBaseInfo info = (USBDeviceBaseInfo)FormatterServices.GetUninitializedObject(typeof(USBDeviceBaseInfo));
            info.PSN = "NOKIA1";
            info.Id = @"USB\VID_0421&PID_0001\7";
            typeof(USBDeviceBaseInfo).GetField("deviceNode", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(info, FormatterServices.GetUninitializedObject(typeof(DeviceNodeInfo)));
            try
            {
                SymbianDevice device = new SymbianDevice(new SymbianUSBConnection(info));
                Assert.True(device.Connect());
                Assert.True(device.IsOnline);
                Assert.Equal(new Version(22, 14), device.DeviceInfo.OSVersionCode);

                Assert.True(device.ContactManager.Load(null, null).WaitDone(20000));
                IContact ada = device.ContactManager.Contacts.Cast<IContact>().Single();
                Assert.Equal("Lovelace", ada.FamilyName);
                Assert.Equal("+441234567", ada.PhoneNumbers[0].Value);
                Assert.Equal(new DateTime(1815, 12, 10), ada.Dates[0].Value);
                Assert.True(device.SmsManager.Threads.Load(null, null).WaitDone(20000));
                ISmsItem sms = device.SmsManager.Threads[0].Items[0];
                Assert.Equal("Hello\nthere", sms.Body);
                Assert.Equal(new DateTime(2013, 7, 14, 21, 5, 9, DateTimeKind.Utc).ToLocalTime(), sms.Time);
                Assert.True(sms.Read);
                Assert.True(device.PhotoManager.Load(null, null).WaitDone(20000));
                IPhoto photo = device.PhotoManager.Folders[0].Items[0];
                Assert.Equal(@"\\E:\Images\Camera\b.jpg", photo.Path);
                using (Stream stream = photo.Open(FileStreamAccess.Read, FileOptions.None))
                    Assert.Equal(3, stream.Read(new byte[8], 0, 8));
            }
            finally
            {
                PCSuite.StandIn.Phones.Unplug("NOKIA1");
                Directory.Delete(dir, true);
            }
        }
    }
}
