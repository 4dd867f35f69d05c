using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // audio filter edits of the compressor/limiter blocks that DSPSendCommand carries
    public static class DSP_AudioFilter
    {
        public const uint COMPCHANGE = 0xFE30;
        public const uint COMPCHANGE2 = 0xFE31;
        public const uint CENTERDELAYLOCATIONCHANGE = 0xFE32;
    }
}
