/*
 * Static helpers take a serial number and a licence value and return a UInt64 read from an
 * eight-byte buffer. An instance check for the configuration wizard returns false.
 */
using System;


namespace veltaVik
{
    public class LicenceManager
    {
        public LicenceManager()
        {
        }

        static public UInt64 CryptLicence(ulong SN, ulong lic)
        {
            byte[] b = new byte[8];

            return BitConverter.ToUInt64(b, 0);
        }

        static public UInt64 DeCryptLicence(ulong SN, ulong lic_crypt)
        {
            byte[] b = new byte[8];
            return BitConverter.ToUInt64(b, 0);
        }

        public bool IsConfWizardActivated(UInt64[] lic_array, bool bypass_if_admin = true)
        {
            return false;
        }

    }
}
