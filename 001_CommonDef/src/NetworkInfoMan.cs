/*
 * Holds four-byte IP, gateway and subnet mask arrays and a six-byte MAC, all zero-filled on
 * construction.
 */
namespace CommonDefLibrary
{
    public class NetworkInfoMan
    {
        public byte[] IP;
        public byte[] Gateway;
        public byte[] Submask;
        public byte[] MAC;

        public NetworkInfoMan()
        {
            IP = new byte[4];
            Gateway = new byte[4];
            Submask = new byte[4];
            MAC = new byte[6];
        }
    }
}
