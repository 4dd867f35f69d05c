using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the pages of the advanced board information
    public enum AdvancedBoardInfoEnums
    {
        PAGE_1 = 1,
        PAGE_2,
        PAGE_3
    }
}
