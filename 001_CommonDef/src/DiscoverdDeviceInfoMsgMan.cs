/*
 * Holds one discovered device's four-byte address, port, SN, busy, DHCP and mock flags, firmware
 * details, name and six-byte MAC; the constructor allocates only the two arrays.
 */
namespace CommonDefLibrary
{
    public class DiscoverdDeviceInfoMsgMan
    {
        public byte[] address;
        public int port;
        public ulong SN;
        public bool bBusy;
        public bool bBusy_byMe;
        public bool bDHCP;
        public bool isMock;
        public int fw_rev;
        public FWType fw_type;
        public int multifw;
        public int man_id;
        public string name;
        public byte[] mac;

        public DiscoverdDeviceInfoMsgMan()
        {
            address = new byte[4];
            mac = new byte[6];
        }
    }
}
