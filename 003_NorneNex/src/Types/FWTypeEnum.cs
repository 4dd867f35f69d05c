using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the firmware kinds the program compares a device's type with
    public static class FWTypeEnum
    {
        public const FWType FW_LIGHT = FWType.LITE;
    }
}
