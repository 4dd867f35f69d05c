using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // application level edits that DSPSendCommand carries
    public enum ApplicationCmd
    {
        DELAY_DELAY = (int)Shared.Opcode.IOMOD_SET_DELAY      // the delay a block sends
    }
}
