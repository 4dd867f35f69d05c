/*
 * Holds a software revision, an id and a six-byte MAC.
 */
namespace CommonDefLibrary
{
    public class FingerprintInfoMsgMan
    {
        public int sw_rev;
        public int man_id;
        public byte[] mac;

        public FingerprintInfoMsgMan()
        {
            mac = new byte[6];
        }
    }
}
