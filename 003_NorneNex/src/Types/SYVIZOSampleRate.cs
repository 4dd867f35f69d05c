using System;

namespace veltaVik
{
    // a sample rate of the SYVIZO devices (Hz)
    public enum SYVIZOSampleRate
    {
    }
}
