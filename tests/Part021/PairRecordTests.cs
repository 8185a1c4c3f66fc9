using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.OpenSsl;
using System.IO;
using Xunit;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace Tests.Part021
{
    public class PairRecordTests
    {
        private static byte[] DevicePublicKeyPem()
        {
            AsymmetricCipherKeyPair device = CertificateUtils.MakeRSAKeyPair();
            StringWriter text = new StringWriter();
            new PemWriter(text).WriteObject(new Org.BouncyCastle.Utilities.IO.Pem.PemObject("RSA PUBLIC KEY",
                new Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure(((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)device.Public).Modulus,
                    ((Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)device.Public).Exponent).GetDerEncoded()));
            return Encoding.ASCII.GetBytes(text.ToString());
        }

        [Fact]
        public void GeneratedRecordSurvivesThePlistAndIsValid()
        {
            PairRecordData record = new PairRecordData();
            record.HostID = "HOST";
            record.SystemBUID = "BUID";
            record.EscrowBag = new byte[] { 9 };
            record.Generate(DevicePublicKeyPem());

            byte[] data = record.ToPList(true).GetBytes(NSPropertyListFormat.Xml);
            PairRecordData back = new PairRecordData(data, true);
            Assert.True(back.CheckValidate());
            Assert.Equal("HOST", back.HostID);
            Assert.Equal(new byte[] { 9 }, back.EscrowBag);
            Assert.Single(back.Certificates);
            Assert.True(back.Certificates[0].HasPrivateKey);
        }

        [Fact]
        public void PartialPlistLeavesOutKeysAndBag()
        {
            PairRecordData record = new PairRecordData();
            record.HostID = "HOST";
            record.Generate(DevicePublicKeyPem());
            NSDictionary dict = record.ToPList(false);
            Assert.False(dict.ContainsKey("HostPrivateKey"));
            Assert.False(dict.ContainsKey("RootPrivateKey"));
            Assert.True(dict.ContainsKey("DeviceCertificate"));
        }

        [Fact]
        public void UnreadableRecordIsInvalid()
        {
            PairRecordData record = new PairRecordData(Encoding.ASCII.GetBytes("not a plist"), false);
            Assert.False(record.CheckValidate());
        }

        [Fact]
        public void RecordWithoutItsRootKeyIsInvalid()
        {
            PairRecordData record = new PairRecordData();
            record.HostID = "HOST";
            record.Generate(DevicePublicKeyPem());
            Assert.False(new PairRecordData(record.ToPList(false), true).CheckValidate());
        }
    }
}
