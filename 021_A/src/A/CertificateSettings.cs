/*
 * Holds the settings for one certificate: a validity window, two authority flags and a collection
 * of extensions. The constructor gives each of these a default. UsageFlags turns the two flags
 * into a bit mask.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace A
{
    internal class CertificateSettings
    {
        public DateTime ValidFrom
        {
            get
            {
                return _validFrom;
            }
            set
            {
                _validFrom = value;
            }
        }

        public DateTime ValidTo
        {
            get
            {
                return _validTo;
            }
            set
            {
                _validTo = value;
            }
        }

        public bool RootCA
        {
            get
            {
                return _isRootCA;
            }
            set
            {
                _isRootCA = value;
            }
        }

        public bool HostCertificationAuthority
        {
            get
            {
                return _isHostCertificationAuthority;
            }
            set
            {
                _isHostCertificationAuthority = value;
            }
        }

        public X509ExtensionCollection Extensions
        {
            get
            {
                return _extensions;
            }
        }

        /// <summary>
        /// Sets bit 1 when RootCA is false and bit 2 when HostCertificationAuthority is false. With
        /// both defaults (true) the result is 0; with both false it is 1|2 = 3.
        /// </summary>
        internal uint UsageFlags
        {
            get
            {
                uint usageFlags = 0;

                if (!RootCA)
                {
                    usageFlags |= RootCA_Value;
                }
                if (!HostCertificationAuthority)
                {
                    usageFlags |= HostCA_Value;
                }
                return usageFlags;
            }
        }

        private bool _isHostCertificationAuthority;

        private DateTime _validFrom;

        private DateTime _validTo;

        private bool _isRootCA;

        private X509ExtensionCollection _extensions;

        private const uint RootCA_Value = 1u;

        private const uint HostCA_Value = 2u;

        public CertificateSettings()
        {
            // Both bounds read local time from two separate DateTime.Now calls. The window is
            // about one year from construction, offset by the small gap between the two reads.
            _validFrom = DateTime.Now;

            _validTo = DateTime.Now.AddYears(1);

            _isRootCA = true;

            _isHostCertificationAuthority = true;

            // Extensions has no setter, so callers add to this one collection instead of replacing
            // it.
            _extensions = new X509ExtensionCollection();
        }
    }
}
