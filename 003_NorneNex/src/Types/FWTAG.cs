using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the firmware types of the NA amplifiers
    public enum FWTAG
    {
        NA805M = 0x200,
        NA805NC,
        NA807,
        NA807C
    }
}
