using System;
using System.IO;
using OneDriveService;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone;

namespace Tests.Part033
{
    public class WinPhoneMessageTests : IDisposable
    {
        readonly string contactsFile = Path.GetTempFileName();
        AccountService service;

        public void Dispose()
        {
            if (service != null) service.Dispose();
            File.Delete(contactsFile);
        }

        [Fact]
        public void A_new_thread_shows_the_name_given_or_that_of_the_contact_with_its_number()
        {
            File.WriteAllText(contactsFile, "[{\"first_name\":\"Ann\",\"last_name\":\"Lee\",\"phones\":{\"mobile\":\"07700 900123\"}}]");
            service = new AccountService("t0k3n", contactsFile);
            BaseConfig.Instance.WriteValue("OneDrive", "ApiUrl", service.Address);
            IMobileDevice device = new WinphoneManager().CreatDeviceByToken("t0k3n");
            Assert.True(device.ContactManager.Load(null, null).WaitDone());

            SmsThreadList threads = ((SMSManager)device.SmsManager).Threads;
            Assert.Equal("Bo", threads.Add(0, "07700 900456", 0, "Bo", "Hi", DateTime.Now).DisplayName);
            Assert.Equal("Ann Lee", threads.Add(0, "07700 900123", 0, null, "Hi", DateTime.Now).DisplayName);
        }
    }
}
