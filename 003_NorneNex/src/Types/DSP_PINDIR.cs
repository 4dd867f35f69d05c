using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the direction of a pin or a module
    public enum DSP_PINDIR
    {
        PININ = 0,
        PINOUT = 1
    }
}
