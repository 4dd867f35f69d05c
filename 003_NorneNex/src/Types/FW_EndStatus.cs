using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // how an operation on a device ended, as the database records it
    public enum FW_EndStatus
    {
        MANUALTEST_END = 1
    }
}
