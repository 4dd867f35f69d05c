/*
 * EQ kinds where groups of names share one value, so those names compare equal and ToString on a
 * shared value may give any of its names.
 */
using System;

namespace CommonDefLibrary
{
    public enum EQType
    {
        UNKNOWN = 0,
        _undefined = UNKNOWN,
        UNSPECIFIED = UNKNOWN,
        PEQ10 = 1,
        EQ_10BAND_PEQ = PEQ10,
        PEQ_10Band = PEQ10,
        PEQ5 = 2,
        EQ_5BAND_PEQ = PEQ5,
        PEQ_5Band = PEQ5,
        GEQ30 = 3,
        EQ_30BAND_GEQ = GEQ30,
        GEQ = GEQ30,
        _32band_pheq = 4,
        _32band_pheq_peq10 = 5,
        ADV_EQ = 6,
        ALLPASS = 7,
        bewtween_pheq10_with_48band = 8,
        EQ_10BAND_PEQ_POST = 9,
        EQ_10BAND_PHEQ = 10,
        EQ_10BAND_PHEQ_POST = 11,
        graphic = 12,
        HPF = 13,
        /// <summary>
        /// HYBRID reuses 5 and PhEQ below reuses 4, so no member holds 14 or 27.
        /// </summary>
        HYBRID = _32band_pheq_peq10,     // PEQ10 bands with PhEQ bands (the parsers read types 0-8)
        LPF = 15,
        NONE = 16,
        OFF = 17,
        PAR_EQ = 18,
        parametric11 = 19,
        parametric31 = 20,
        /// <summary>
        /// PEQ reuses 2, so no member holds 21.
        /// </summary>
        PEQ = PEQ5,                      // the parametric EQ a module reply names with 1, as PEQ5
        PEQ10_EXT = 22,
        PEQ10_LC = 23,
        PEQ10_LP2 = 24,
        PEQ_10Band_PhEQ = 25,
        PEQ_10Band_PhEQ_SLIDER = 26,
        PhEQ = _32band_pheq,
        UPDATE_PEQ10 = 28,
        V15E = 29,
        V15F = 30,
        V15G = 31,
        V15H = 32,
        V15H3 = 33,
        V15I = 34,
        /// <summary>
        /// Implicitly one past V15I = 34, so 35.
        /// </summary>
        _num
    }
}
