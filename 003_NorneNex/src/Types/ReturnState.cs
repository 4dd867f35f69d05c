using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the parents a state machine can return to that are not machines of a device
    public enum ReturnState
    {
        NU_DSP_380_AUTO_INIT = 0xE380
    }
}
