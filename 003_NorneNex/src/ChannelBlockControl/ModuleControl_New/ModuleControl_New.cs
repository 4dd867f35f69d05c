using System;

namespace ChannelBlockControl.ModuleControl_New
{
    // the live memories (levels) of a module
    public enum ChLevel
    {
        /// <summary>
        /// One value per live memory, as set by NUM_LIVE_MEM.
        /// </summary>
        MAXLEVEL = CommonDefLibrary.Constr.NUM_LIVE_MEM
    }

    // the bands of a crossover
    public enum DeviceCrossoverBand
    {
        /// <summary>
        /// A crossover has at most eight bands.
        /// </summary>
        BANDMAX = 8
    }
}
