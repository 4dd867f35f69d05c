using System;

namespace Shared
{
    // a device's master gain (dB) and mute
    public class MasterLiveParams
    {
        public double gain;
        public bool bMute;
    }
}
