using System;

namespace CommonDefLibrary
{
    // The shared constants of the devices and their protocol (the C++/CLI CommonDef the program is built on).
    public static class CommonDef
    {
        public const int NUMCHDSP_MAX = 8;      // channels (bits) per byte of a channel mask
        public const int NUMCHDSP_MAX_HL = 32;
        public const int NUMCHSW_MAX = 32;
        public const int NUMCH_3_2 = 5;
        public const int NUMCH_LRONLY = 2;

        public const int NUMBAND_PEQ5 = 5;
        public const int NUMBAND_PEQ10 = 10;
        public const int NUMBAND_PhEQ = 6;
        public const int NUMBAND_GEQ30 = 30;
        public const int NUMBAND_EQDSP = 30;    // the bands an EQ reply holds (GEQ30); bit 7 of the 4th band-mask byte flags the second bank
        public const int NUMBAND_PEQGROUP = 5;
        public const int NUMBAND_EQDYN = 4;
        public const int NUMBAND_LIMITER = 4;
        public const int NUMBAND_VBASS = 2;

        public const int IIRFILTER_MAXSEZ = 8;
        public const int VBFILTER_MAXSEZ = 4;
        public const int XOVER_MAXSEZ = 8;
        public const int FIRPKG_LEN = 64;
        public const int FIR_SWMAXLEN_NODEC = 1024;
        public const int FIR_SWMAXLEN_DEC = 4096;
        public const int PERCEPT_LENFIR_FIRpIIR = 256;
        public const int BARKCURVE_LEN = 25;

        public const int DSPNAME_MAXLEN = 32;
        public const int DEVLOG_VECTDATALEN = 16;
        public const int LOGDATA_MAXDATALEN = 16;
        public const int NUMDEVGROUP_MAX = 8;
        public const int NUMBLOCKLIVE_CompLimLOW = 4;

        public const int TIMEOUT_RESPONSE_CLASSIC_MS = 1000;
        public const int TIMEOUT_RESPONSE_MANDATORY_MS = 5000;
        public const int CONNECTSOCKET_MAXATTEMPT = 3;
        public const int DEFAULT_DEVPORT_COMM = 5001;
        public const int DEFAULT_SWPORT_DISC = 5002;
        public const int DEV_BROADCAST_ADDRESS = 0xFFFF;

        // gain offsets (dB) and thresholds of the compressor and limiter parameters
        // highest corner frequency of the compressor and the limiter at 48 kHz
        public static class COMPPARAM_48KLIMIT
        {
            public const float FC_MAX = 20000;
        }

        public static class LIMITPARAM_48KLIMIT
        {
            public const float FC_MAX = 20000;
        }

        public const int HF_ADD_COMP = 3;
        public const int HF_ADD_LIM = 3;
        public const int INOUT_ADD_LIM = 6;
        public const int TOT_ADD_COMP = 6;
        public const int TOT_ADD_LIM = 6;

        // the engineers' key is held by the native module only: no XML attribute can hold this value, so no file unlocks admin mode
        public const string XMLADMIN_KEY = "\0";

        public static class CHANNEL_ORDER
        {
            public const int LEFT = 0;
            public const int RIGHT = 1;
            public const int CENTER = 2;
        }

        // revision numbers of RevChange are firmware revisions: a change is in a firmware from that revision on
        public static int GetFWRevChange(int revChange)
        {
            return revChange;
        }

        // (un)scrambles the bytes of a block: swaps each pair of bytes from start (applied twice it gives the data back)
        public static void ForwardBytes(byte[] data, int start, int size)
        {
            for (int i = start; i + 1 < start + size; i += 2)
            {
                byte b = data[i];
                data[i] = data[i + 1];
                data[i + 1] = b;
            }
        }

        // (un)scrambles the bits of each byte (swaps its nibbles); returns the sum of the bytes it leaves
        public static ulong ForwardBits(byte[] data, int start, int size)
        {
            ulong sum = 0;
            for (int i = start; i < start + size; i++)
            {
                data[i] = (byte)((data[i] << 4) | (data[i] >> 4));
                sum += data[i];
            }
            return sum;
        }
    }
}
