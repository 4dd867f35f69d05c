using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // application level edits that DSPSendCommand carries
    public enum ApplicationCmd
    {
        DELAY_DELAY = 0xFE20
    }
}
