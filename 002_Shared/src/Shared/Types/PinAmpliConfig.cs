using System;
using CommonDefLibrary;

namespace Shared
{
    // the amplifier settings of an output pin, and the aux channels of its monitors (-1: none)
    public class PinAmpliConfig
    {
        public AvailableAmpliList available_ampli = new AvailableAmpliList();
        public bool enable;
        public bool powerdown;
        public bool powermute;
        public bool bRealA;
        public bool bRealV;
        public double gain;
        public double impedance;
        public double maxvolt;
        public int mode;
        public int resistance;
        public int enable_ch = -1, powerdown_ch = -1, powermute_ch = -1, overcurr_ch = -1, overtemp_ch = -1, protection_ch = -1, clip_ch = -1, temp_ch = -1;
    }
}
