using System;
using CommonDefLibrary;

namespace Shared
{
    // the identification wizard's setup on a device: zones, the pins of each side, the microphone and its checks
    public class WizardData
    {
        public bool bDefault = true;
        public int nzone = 1;
        public int mic_idx;
        public int nm_id_zone;
        public bool bCheckMic;
        public bool bCheckNoisyEnv;
        public double SNR;
        public int gainmax;
        public int[][] zone = NewArray<int>(16, 3);
        public sbyte[][] pinin_idx = NewArray<sbyte>(16, 2);
        public sbyte[] pinout_idx = new sbyte[16];
        public sbyte[] inmod_info_zone = new sbyte[16];
        public int[] inmod_info_side = new int[16];
        public byte[] rawdata = new byte[256];

        private static T[][] NewArray<T>(int n, int m)
        {
            T[][] a = new T[n][];
            for (int i = 0; i < n; i++) a[i] = new T[m];
            return a;
        }
    }
}
