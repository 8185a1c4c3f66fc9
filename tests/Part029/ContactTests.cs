using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Symbian;
using ZALRELIN.ThirdParty.Nokia;

namespace Tests.Part029
{
    public class ContactTests
    {
        private static CA_DATA_ITEM Field(int type, int subType, IntPtr data)
        {
            CA_DATA_ITEM item = new CA_DATA_ITEM();
            Contact.InitDataItem(ref item, 0, type, subType, data);
            return item;
        }

        private static IntPtr Array(params CA_DATA_ITEM[] items)
        {
            int size = Marshal.SizeOf(typeof(CA_DATA_ITEM));
            IntPtr p = Marshal.AllocCoTaskMem(size * items.Length);
            for (int i = 0; i < items.Length; i++)
                Marshal.StructureToPtr(items[i], p + i * size, false);
            return p;
        }

        private static List<CA_DATA_ITEM> Read(IntPtr p, int count)
        {
            int size = Marshal.SizeOf(typeof(CA_DATA_ITEM));
            return Enumerable.Range(0, count).Select(i => (CA_DATA_ITEM)Marshal.PtrToStructure(p + i * size, typeof(CA_DATA_ITEM))).ToList();
        }

        [Fact]
        public void AContactReadFromThePhoneIsWrittenBackWithTheSameFields()
        {
            CA_DATA_CONTACT read = new CA_DATA_CONTACT();
            read.bPICount = 2;
            read.pPIFields = Array(Field(1, 2, Marshal.StringToCoTaskMemUni("Ada")), Field(1, 4, Marshal.StringToCoTaskMemUni("Lovelace")));
            read.bNumberCount = 1;
            read.pNumberFields = Array(Field(2, 0x40, Marshal.StringToCoTaskMemUni("+441234567")));
            read.bAddressCount = 1;
            read.pAddressFields = Array(Field(3, 0x104, Marshal.StringToCoTaskMemUni("ada@example.org")));
            read.bGeneralCount = 1;
            read.pGeneralFields = Array(Field(4, 0x200, Marshal.StringToCoTaskMemUni("engine")));
            CA_ITEM_ID id = new CA_ITEM_ID { iTemporaryID = 7, iUidLen = 2, pbUid = Marshal.AllocCoTaskMem(2) };

            Contact contact = new Contact(null, read, id);
            PCSuitFormat.FreeContactWriteBuffers(ref read);

            Assert.Equal("Ada", contact.GivenName);
            Assert.Equal("Lovelace", contact.FamilyName);
            Assert.Equal("+441234567", contact.PhoneNumbers.Single().Value);
            Assert.Equal("ada@example.org", contact.Emails.Single().Value);
            Assert.Equal("engine", contact.Notes.Single().Value);
            Assert.Equal(7, contact.ItemId);

            CA_DATA_CONTACT written = contact.GetCADataContact();
            try
            {
                List<CA_DATA_ITEM> pi = Read(written.pPIFields, written.bPICount);
                Assert.Equal(new[] { "Ada", "Lovelace" }, pi.Select(PCSuitFormat.GetStringFromPIMData));
                Assert.Equal(new[] { 2, 4 }, pi.Select(f => f.iFieldSubType));
                CA_DATA_ITEM number = Read(written.pNumberFields, written.bNumberCount).Single();
                // The number keeps the mobile label it was read with.
                Assert.Equal(0x40, number.iFieldSubType);
                Assert.Equal("+441234567", PCSuitFormat.GetStringFromPIMData(number));
                Assert.Equal(0x104, Read(written.pAddressFields, written.bAddressCount).Single().iFieldSubType);
                Assert.Equal("engine", PCSuitFormat.GetStringFromPIMData(Read(written.pGeneralFields, written.bGeneralCount).Single()));
            }
            finally
            {
                PCSuitFormat.FreeContactWriteBuffers(ref written);
            }
        }
    }
}
