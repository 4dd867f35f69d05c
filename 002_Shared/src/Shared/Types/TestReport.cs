using System;

namespace Shared
{
    // a device's self test: levels in dB, delay in ms, THD in %
    public class TestReport
    {
        public double gain;
        public double dev;
        public double SNR;
        public double INnoise;
        public double out_level;
        public double thd;
        public double delay;
        public bool bPhase;
        public bool bSPDIF_datapresent;
    }
}
