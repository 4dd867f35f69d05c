using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the clock a board has (MHz)
    public enum BoardClock
    {
        BOARD_HAVE_84 = 84
    }
}
