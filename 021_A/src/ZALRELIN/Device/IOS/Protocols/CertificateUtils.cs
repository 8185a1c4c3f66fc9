using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Keys and certificates of a pair record: 2048-bit RSA keys, certificates signed by the
    /// record's root key, PEM text in and out.
    /// </summary>
    public static class CertificateUtils
    {
        private const string SignatureAlgorithm = "SHA256WithRSAEncryption";

        /// <summary>
        /// The DER bytes of PEM text (its BEGIN/END lines dropped); other data unchanged.
        /// </summary>
        public static byte[] ParsePemData(byte[] data)
        {
            string text = Encoding.ASCII.GetString(data).Trim();
            if (!text.StartsWith("-----BEGIN", StringComparison.Ordinal))
            {
                return data;
            }
            StringBuilder base64 = new StringBuilder();
            foreach (string line in text.Split('\n'))
            {
                string l = line.Trim();
                if (l.Length > 0 && !l.StartsWith("-----", StringComparison.Ordinal))
                {
                    base64.Append(l);
                }
            }
            return Convert.FromBase64String(base64.ToString());
        }

        /// <summary>
        /// An RSA private key (PKCS#1, PEM or DER) as a crypto service provider.
        /// </summary>
        public static RSACryptoServiceProvider GetRSAServiceProvider(byte[] privateKey)
        {
            RsaPrivateKeyStructure key = RsaPrivateKeyStructure.GetInstance(Asn1Object.FromByteArray(ParsePemData(privateKey)));
            RsaPrivateCrtKeyParameters parameters = new RsaPrivateCrtKeyParameters(key.Modulus, key.PublicExponent,
                key.PrivateExponent, key.Prime1, key.Prime2, key.Exponent1, key.Exponent2, key.Coefficient);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = Guid.NewGuid().ToString() });
            rsa.ImportParameters(DotNetUtilities.ToRSAParameters(parameters));
            return rsa;
        }

        /// <summary>
        /// A certificate (PEM or DER) with its private key attached, carried through PKCS#12 as
        /// the runtime cannot attach a key to a loaded certificate.
        /// </summary>
        public static X509Certificate2 GetCertificateWithKey(byte[] certificate, byte[] privateKey)
        {
            RsaPrivateKeyStructure key = RsaPrivateKeyStructure.GetInstance(Asn1Object.FromByteArray(ParsePemData(privateKey)));
            RsaPrivateCrtKeyParameters parameters = new RsaPrivateCrtKeyParameters(key.Modulus, key.PublicExponent,
                key.PrivateExponent, key.Prime1, key.Prime2, key.Exponent1, key.Exponent2, key.Coefficient);
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("pair", new AsymmetricKeyEntry(parameters),
                new[] { new X509CertificateEntry(new X509CertificateParser().ReadCertificate(ParsePemData(certificate))) });
            using (MemoryStream pfx = new MemoryStream())
            {
                store.Save(pfx, "pair".ToCharArray(), new SecureRandom());
                return new X509Certificate2(pfx.ToArray(), "pair", X509KeyStorageFlags.Exportable);
            }
        }

        /// <summary>
        /// The device's public key: PKCS#1 "RSA PUBLIC KEY" (PEM or DER) or a SubjectPublicKeyInfo.
        /// </summary>
        public static RSAParameters ParseRSAPublicKey(byte[] publicKey)
        {
            byte[] der = ParsePemData(publicKey);
            Asn1Sequence sequence = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(der));
            RsaKeyParameters key;
            if (sequence[0] is DerInteger)
            {
                RsaPublicKeyStructure structure = RsaPublicKeyStructure.GetInstance(sequence);
                key = new RsaKeyParameters(false, structure.Modulus, structure.PublicExponent);
            }
            else
            {
                key = (RsaKeyParameters)PublicKeyFactory.CreateKey(SubjectPublicKeyInfo.GetInstance(sequence));
            }
            return DotNetUtilities.ToRSAParameters(key);
        }

        public static AsymmetricCipherKeyPair MakeRSAKeyPair()
        {
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            generator.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537L), new SecureRandom(), 2048, 12));
            return generator.GenerateKeyPair();
        }

        public static byte[] MakeCert(RSAParameters publicKey, AsymmetricCipherKeyPair issuerKey, bool ca, bool keyUsage, bool subjectKeyId)
        {
            return MakeCert(DotNetUtilities.GetRsaPublicKey(publicKey), issuerKey, ca, keyUsage, subjectKeyId);
        }

        public static byte[] MakeCert(AsymmetricCipherKeyPair subjectKey, AsymmetricCipherKeyPair issuerKey, bool ca, bool keyUsage, bool subjectKeyId)
        {
            return MakeCert(subjectKey.Public, issuerKey, ca, keyUsage, subjectKeyId);
        }

        /// <summary>
        /// A DER certificate for the public key, signed with the issuer's private key: serial 1,
        /// empty names, valid from a minute ago for ten years less three days.
        /// </summary>
        private static byte[] MakeCert(AsymmetricKeyParameter publicKey, AsymmetricCipherKeyPair issuerKey, bool ca, bool keyUsage, bool subjectKeyId)
        {
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.One);
            generator.SetIssuerDN(EmptyName());
            generator.SetSubjectDN(EmptyName());
            DateTime notBefore = DateTime.UtcNow.AddMinutes(-1.0);
            generator.SetNotBefore(notBefore);
            generator.SetNotAfter(notBefore.AddYears(10).AddDays(-3.0));
            generator.SetPublicKey(publicKey);
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(ca));
            if (subjectKeyId)
            {
                generator.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new SubjectKeyIdentifierStructure(publicKey));
            }
            if (keyUsage)
            {
                generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment));
            }
            Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory signer =
                new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory(SignatureAlgorithm, issuerKey.Private);
            return generator.Generate(signer).GetEncoded();
        }

        public static byte[] MakeCertificatePEM(byte[] der)
        {
            return WritePem(new Org.BouncyCastle.Utilities.IO.Pem.PemObject("CERTIFICATE", der));
        }

        public static byte[] MakePrivateKeyPEM(AsymmetricCipherKeyPair keyPair)
        {
            return WritePem(keyPair.Private);
        }

        private static byte[] WritePem(object value)
        {
            using (StringWriter writer = new StringWriter())
            {
                writer.NewLine = "\n";
                PemWriter pem = new PemWriter(writer);
                pem.WriteObject(value);
                writer.Flush();
                return Encoding.ASCII.GetBytes(writer.ToString());
            }
        }

        private static X509Name EmptyName()
        {
            return new X509Name(new System.Collections.ArrayList(), new System.Collections.ArrayList());
        }
    }
}
