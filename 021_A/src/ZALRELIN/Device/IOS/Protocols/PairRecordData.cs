using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Org.BouncyCastle.Crypto;

using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Holds one pairing record: three PEM certificates, the host and root private keys, the escrow
    /// bag and the identifiers. It is read from and written to a property list dictionary.
    /// </summary>
    public class PairRecordData
    {
        #region Fields

        private byte[] deviceCertificate;
        private byte[] hostCertificate;
        private byte[] rootCertificate;
        private byte[] hostPrivateKey;
        private byte[] rootPrivateKey;
        private byte[] escrowBag;

        private string hostID;
        private string systemBUID;
        private string wiFiMACAddress;

        private bool hasPaired;
        private bool isInvalid;

        private X509Certificate2Collection certs;
        private object syncObject = new object();

        #endregion fields

        #region Constructors

        public PairRecordData()
        {
            hasPaired = false;
        }

        /// <summary>
        /// A parse failure never throws here. It marks the record invalid and logs, so
        /// CheckValidate later returns false, and every field stays null.
        /// </summary>
        public PairRecordData(byte[] data, bool hasPaired)
        {
            this.hasPaired = hasPaired;
            try
            {
                FromPList(NSDictionary.FromData(data, NSPropertyListFormat.Old));
                isInvalid = false;
            }
            catch (Exception ex)
            {
                isInvalid = true;
                ZALRELIN.Common.Loger.Write("Error Parse PairRecord", ex);
            }
        }

        /// <summary>
        /// Unlike the byte constructor, exceptions from FromPList reach the caller here.
        /// </summary>
        public PairRecordData(NSDictionary dict, bool hasPaired)
        {
            this.hasPaired = hasPaired;
            isInvalid = false;
            FromPList(dict);
        }

        #endregion Constructors

        #region Properties

        #region Properties - PListValue

        public bool HasPaired
        {
            get { return hasPaired; }
            set { hasPaired = value; }
        }

        public byte[] DeviceCertificate
        {
            get { return deviceCertificate; }
            set { deviceCertificate = value; }
        }

        public byte[] HostCertificate
        {
            get { return hostCertificate; }
            set { hostCertificate = value; }
        }

        public byte[] RootCertificate
        {
            get { return rootCertificate; }
            set { rootCertificate = value; }
        }

        public byte[] HostPrivateKey
        {
            get { return hostPrivateKey; }
            set { hostPrivateKey = value; }
        }

        public byte[] RootPrivateKey
        {
            get { return rootPrivateKey; }
            set { rootPrivateKey = value; }
        }

        public string HostID
        {
            get { return hostID; }
            set { hostID = value; }
        }

        public string SystemBUID
        {
            get { return systemBUID; }
            set { systemBUID = value; }
        }

        public string WiFiMACAddress
        {
            get { return wiFiMACAddress; }
            set { wiFiMACAddress = value; }
        }

        public byte[] EscrowBag
        {
            get { return escrowBag; }
            set { escrowBag = value; }
        }

        /// <summary>
        /// Built on first use: the root certificate with the root private key attached. It is
        /// rebuilt whenever the cache is null or empty, and throws if the root certificate or key
        /// is missing or cannot be parsed. The lock keeps concurrent first calls from building two
        /// collections.
        /// </summary>
        public X509Certificate2Collection Certificates
        {
            get
            {
                lock (syncObject)
                {
                    if (certs == null || certs.Count <= 0)
                    {
                        certs = new X509Certificate2Collection();

                        X509Certificate2 cert = CertificateUtils.GetCertificateWithKey(rootCertificate, rootPrivateKey);

                        certs.Add(cert);
                    }

                    return certs;
                }
            }
        }

        #endregion Properties - PListValue

        #endregion Properties

        #region Methods

        /// <summary>
        /// Missing keys leave byte fields null and string fields empty. ToPList and CheckValidate
        /// treat both as absent.
        /// </summary>
        private void FromPList(NSDictionary dict)
        {
            deviceCertificate = dict.TryGetValue<byte[]>("DeviceCertificate", null);
            hostCertificate = dict.TryGetValue<byte[]>("HostCertificate", null);
            rootCertificate = dict.TryGetValue<byte[]>("RootCertificate", null);
            hostPrivateKey = dict.TryGetValue<byte[]>("HostPrivateKey", null);
            rootPrivateKey = dict.TryGetValue<byte[]>("RootPrivateKey", null);
            escrowBag = dict.TryGetValue<byte[]>("EscrowBag", null);

            hostID = dict.TryGetValue("HostID", string.Empty);
            systemBUID = dict.TryGetValue("SystemBUID", string.Empty);
            wiFiMACAddress = dict.TryGetValue("WiFiMACAddress", string.Empty);
        }

        /// <summary>
        /// Null byte fields and empty strings are left out rather than written as empty values.
        /// With completed false, the private keys, escrow bag and WiFi MAC address are also left
        /// out, giving only certificates and identifiers.
        /// </summary>
        public NSDictionary ToPList(bool completed)
        {
            NSDictionary dict = new NSDictionary();

            if (deviceCertificate != null)
                dict["DeviceCertificate"] = deviceCertificate;

            if (hostCertificate != null)
                dict["HostCertificate"] = hostCertificate;

            if (!string.IsNullOrEmpty(hostID))
                dict["HostID"] = hostID;

            if (rootCertificate != null)
                dict["RootCertificate"] = rootCertificate;

            if (!string.IsNullOrEmpty(systemBUID))
                dict["SystemBUID"] = systemBUID;

            if (completed)
            {
                if (hostPrivateKey != null)
                    dict["HostPrivateKey"] = hostPrivateKey;

                if (rootPrivateKey != null)
                    dict["RootPrivateKey"] = rootPrivateKey;

                if (escrowBag != null)
                    dict["EscrowBag"] = escrowBag;
                if (!string.IsNullOrEmpty(WiFiMACAddress))
                    dict["WiFiMACAddress"] = wiFiMACAddress;
            }

            return dict;
        }

        public void Invalid()
        {
            isInvalid = true;
        }

        /// <summary>
        /// Only the escrow bag is cleared. The record keeps its validity, and the next
        /// ToPList(true) omits the bag.
        /// </summary>
        public void InvalidEscrowBag()
        {
            escrowBag = null;
        }

        /// <summary>
        /// publicKeyData is the device's RSA public key. A new root key signs the host and device
        /// certificates. The device's private key is not known here, so only host and root private
        /// keys are kept. HostID, SystemBUID and the escrow bag are left unchanged, and
        /// CheckValidate still needs a non-empty HostID.
        /// </summary>
        public void Generate(byte[] publicKeyData)
        {
            RSAParameters publicKey = CertificateUtils.ParseRSAPublicKey(publicKeyData);

            AsymmetricCipherKeyPair rootKeyPair = CertificateUtils.MakeRSAKeyPair();
            AsymmetricCipherKeyPair hostKeyPair = CertificateUtils.MakeRSAKeyPair();

            // The root is self-signed: the same key pair is passed as both subject and issuer.
            byte[] rootCert = CertificateUtils.MakeCert(rootKeyPair, rootKeyPair, true, false, false);
            byte[] hostCert = CertificateUtils.MakeCert(hostKeyPair, rootKeyPair, false, true, false);
            byte[] deviceCert = CertificateUtils.MakeCert(publicKey, rootKeyPair, false, true, true);

            this.deviceCertificate = CertificateUtils.MakeCertificatePEM(deviceCert);
            this.hostCertificate = CertificateUtils.MakeCertificatePEM(hostCert);
            this.rootCertificate = CertificateUtils.MakeCertificatePEM(rootCert);

            this.hostPrivateKey = CertificateUtils.MakePrivateKeyPEM(hostKeyPair);
            this.rootPrivateKey = CertificateUtils.MakePrivateKeyPEM(rootKeyPair);
        }

        /// <summary>
        /// Valid needs: not marked invalid, all three certificates present, and a non-empty HostID.
        /// The root certificate and key are parsed only while the Certificates cache is empty. Once
        /// it is built, this check is skipped.
        /// </summary>
        public bool CheckValidate()
        {
            bool isValid = !isInvalid && deviceCertificate != null && hostCertificate != null && rootCertificate != null && !string.IsNullOrEmpty(HostID);
            if (isValid)
            {
                lock (syncObject)
                {
                    if (certs == null || certs.Count <= 0)
                    {
                        try
                        {
                            X509Certificate2 cert = new X509Certificate2(CertificateUtils.ParsePemData(rootCertificate));
                            RSACryptoServiceProvider key = CertificateUtils.GetRSAServiceProvider(rootPrivateKey);

                            isValid = cert != null && key != null;
                        }
                        catch (Exception ex)
                        {
                            isValid = false;
                            ZALRELIN.Common.Loger.WriteLine("Check PairRecord Error: ", ex);
                        }
                    }
                }
            }

            return isValid;
        }

        #endregion Methods
    }
}
