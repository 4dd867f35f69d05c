using System;

namespace CommonDefLibrary
{
    // one record of a firmware file (Intel HEX), as the core sends it to a device
    public class FWRecordMan
    {
        public byte len;
        public ushort address;
        public byte type;
        public byte[] data = new byte[256];
        public byte checksum;
    }
}
