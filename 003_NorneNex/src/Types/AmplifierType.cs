using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the product library IDs of the amplifiers the program tells apart
    public enum AmplifierType
    {
        NA807N = 22,
        NA805M = 23,
        NA805NC = 24
    }
}
