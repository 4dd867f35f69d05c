using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the pages of the advanced board information
    public enum AdvancedBoardInfoEnums
    {
        PAGE_1 = 0,      // the page numbers the message builder and parser take
        PAGE_2,
        PAGE_3
    }
}
