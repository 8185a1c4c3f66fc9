using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Symbian;

namespace Tests.Part029
{
    // A Nokia phone's photos, figures and files read twice or past their end give what the phone holds.
    public class SymbianReloadTests
    {
        static void WithPhone(Action<string> fill, Action<SymbianDevice> run)
        {
            string dir = Path.Combine(Path.GetTempPath(), "nokia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "version"), "22.14\n");
            fill(dir);
            Assert.True(PCSuite.StandIn.Phones.Plug("NOKIA7", "Nokia N8", dir));
            USBDeviceBaseInfo info = (USBDeviceBaseInfo)FormatterServices.GetUninitializedObject(typeof(USBDeviceBaseInfo));
            info.PSN = "NOKIA7";
            info.Id = @"USB\VID_0421&PID_0001\7";
            typeof(USBDeviceBaseInfo).GetField("deviceNode", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(info, FormatterServices.GetUninitializedObject(typeof(DeviceNodeInfo)));
            try
            {
                SymbianDevice device = new SymbianDevice(new SymbianUSBConnection(info));
                Assert.True(device.Connect());
                run(device);
            }
            finally
            {
                PCSuite.StandIn.Phones.Unplug("NOKIA7");
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void StatisticsLoadedTwiceCountTheMmsAndPhotoBytesOnce()
        {
            WithPhone(dir =>
            {
                Directory.CreateDirectory(Path.Combine(dir, "E:", "Images"));
                File.WriteAllBytes(Path.Combine(dir, "E:", "Images", "a.jpg"), new byte[] { 1, 2, 3 });
                Directory.CreateDirectory(Path.Combine(dir, "mms", "inbox"));
                File.WriteAllText(Path.Combine(dir, "mms", "inbox", "1"), "status 5\ntime 2013-07-14 21:05:09\nnumber +441234567\ndata 00\n");
            }, device =>
            {
                Statistics stats = (Statistics)device.Statistics;
                for (int i = 0; i < 2; i++)
                {
                    Assert.True(stats.Load(null, null).WaitDone(20000));
                    Assert.Equal(1, stats.MMS.Count);
                    Assert.Equal(1, stats.Photos.Count);
                    Assert.Equal(3L, ((SymbianStatItem)stats.Photos).Size);
                }
            });
        }

        [Fact]
        public void APhotoStreamMadeLongerReadsOnlyThePhotosBytes()
        {
            WithPhone(dir =>
            {
                Directory.CreateDirectory(Path.Combine(dir, "E:", "Images"));
                File.WriteAllBytes(Path.Combine(dir, "E:", "Images", "a.jpg"), new byte[] { 1, 2, 3 });
            }, device =>
            {
                using (Stream stream = device.FileManager.Open(@"\\E:\Images\a.jpg", FileStreamAccess.ContentRead, FileOptions.None))
                {
                    stream.SetLength(64);
                    Assert.Equal(3, stream.Read(new byte[64], 0, 64));
                }
            });
        }

        [Fact]
        public void PhotosInTheCameraFolderAndItsSubfoldersMakeOneCameraFolder()
        {
            WithPhone(dir =>
            {
                Directory.CreateDirectory(Path.Combine(dir, "E:", "Images", "Camera", "2009"));
                File.WriteAllBytes(Path.Combine(dir, "E:", "Images", "Camera", "a.jpg"), new byte[] { 1, 2, 3 });
                File.WriteAllBytes(Path.Combine(dir, "E:", "Images", "Camera", "2009", "b.jpg"), new byte[] { 4, 5 });
            }, device =>
            {
                Assert.True(device.PhotoManager.Load(null, null).WaitDone(20000));
                IPhotoFolder camera = Assert.Single(device.PhotoManager.Folders);
                Assert.Equal(MediaFolderCategory.SystemCamera, camera.Category);
                Assert.Equal(2, camera.Items.Count);
            });
        }

        [Fact]
        public void AThreadLoadedByItselfHoldsEachMessageOnce()
        {
            WithPhone(dir =>
            {
                Directory.CreateDirectory(Path.Combine(dir, "messages", "inbox"));
                File.WriteAllText(Path.Combine(dir, "messages", "inbox", "1"), "status 4\ntime 2013-07-14 21:05:09\nnumber +441234567\ntext Hello\n");
            }, device =>
            {
                Assert.True(device.SmsManager.Threads.Load(null, null).WaitDone(20000));
                ISmsThread thread = device.SmsManager.Threads[0];
                Assert.True(thread.Items.Load(null, null).WaitDone(20000));
                Assert.Equal(1, thread.Items.Count);
                Assert.Equal("Hello", thread.Items[0].Body);
            });
        }

        [Fact]
        public void AMessageSentToAPhoneUnpluggedBeforehandIsNotSent()
        {
            WithPhone(dir => { }, device =>
            {
                Assert.True(PCSuite.StandIn.Phones.Unplug("NOKIA7"));
                ISmsItem sms = ((SMSManager)device.SmsManager).SendSms("+441234567", "Hi", SmsType.Sms, null, out IAsyncTask task);
                Assert.False(task.WaitDone(20000));
                Assert.NotEqual(SmsSendState.Sent, sms.SendState);
            });
        }
    }
}
