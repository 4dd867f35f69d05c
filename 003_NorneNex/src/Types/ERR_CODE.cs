using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // errors of the program that are not the devices'
    public enum ERR_CODE
    {
        FINALIZE_DSP = 0x1000
    }
}
