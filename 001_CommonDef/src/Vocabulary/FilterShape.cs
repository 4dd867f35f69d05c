/*
 * Filter shapes where groups of names share one value: HP, LPF, FS_HPF and the like compare equal
 * to their group, and ToString on a shared value may give any of its names.
 */
using System;

namespace CommonDefLibrary
{
    public enum FilterShape
    {
        Undefined = 0,
        HighPass = 1,
        HIGHPASS = HighPass,
        HP = HighPass,
        FS_HPF = HighPass,
        FILTER_SHAPE_HPF = HighPass,
        LowPass = 2,
        LOWPASS = LowPass,
        LP = LowPass,
        LPF = LowPass,
        FS_LPF = LowPass,
        FILTER_SHAPE_LPF = LowPass,
        BandPass = 3,
        BANDPASS = BandPass,
        BPF = BandPass,
        FS_BPF = BandPass,
        AllPass = 4,
        FS_APF = AllPass,
        BANDSTOP = 5,
        BANDREJECT = BANDSTOP,
        Band = 6,
        BESSEL = 7,
        BOTH_SHAPE1 = 8,
        BOTH_SHAPE1_2 = 9,
        BOTH_SHAPE2 = 10,
        BUTTERworth = 11,
        /// <summary>
        /// FILTER_SHAPE_HLP and FILTER_SHAPE_THROUGH reuse 3 and 4, so no member holds 12 or 13.
        /// </summary>
        FILTER_SHAPE_HLP = BandPass,        // a band with both its high- and low-pass edges (the parsers read shapes 0-5)
        FILTER_SHAPE_THROUGH = AllPass,     // a band that passes all
        FLAT = 14,
        LINKwitz = 15,
        LR = 16,
        ORDER2 = 17,
        ORDER3 = 18,
        ORDER4 = 19,
        /// <summary>
        /// Implicitly one past ORDER4 = 19, so 20.
        /// </summary>
        _num
    }
}
