/*
 * Holds a device's names, ids, three-part version, four-byte address, channel counts and channel
 * lists; each channel holds a name, SR, mute and enable flags, five int flags and a subscription
 * string.
 */
namespace CommonDefLibrary
{
    public class DeviceDanteChInfoMan
    {
        public string name;
        public int SR;
        public bool bMute;
        public bool bEnable;
        public int[] flags;
        public string subscription;

        public DeviceDanteChInfoMan()
        {
            flags = new int[5];
        }
    }

    public class DeviceDanteInfoMan
    {
        public string name;
        public int[] router_version;
        public string mf_id;
        public string model_id;
        public string mf_name;
        public string model_name;
        public int num_txch;
        public int num_rxch;
        public byte[] addr;
        /// <summary>
        /// The constructor leaves both channel arrays null, so they must be assigned before use.
        /// </summary>
        public DeviceDanteChInfoMan[] txchannel;
        public DeviceDanteChInfoMan[] rxchannel;

        public DeviceDanteInfoMan()
        {
            router_version = new int[3];
            addr = new byte[4];

        }
    }
}
