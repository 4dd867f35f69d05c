/*
 * Seventeen filter types numbered 0 to 16 without gaps, each value written out and none shared, so
 * a number read back maps to exactly one name; NONE is 0 and so the default.
 */
using System;

namespace CommonDefLibrary
{
    public enum PerceptFilterTypeMan
    {
        NONE = 0,
        IIRCASCADE = 1,
        PERCEPT_FILTERT_1ST1ST = 2,
        PERCEPT_FILTERT_1STSHELF = 3,
        PERCEPT_FILTERT_2NDEQ = 4,
        PERCEPT_FILTERT_3RDFIR = 5,
        PERCEPT_FILTERT_3RDFIR_HP = 6,
        PERCEPT_FILTERT_3RDFIR_LP = 7,
        PERCEPTFILTER_25HZ12DB = 8,
        PERCEPTFILTER_25HZ18DB = 9,
        PERCEPTFILTER_25HZ24DB = 10,
        PERCEPTFILTER_35HZ24DB = 11,
        PERCEPTFILTER_35HZ24DB_RESET = 12,
        PERCEPTFILTER_45HZ12DB_RESET = 13,
        SOS_FIR = 14,
        SOS_GAIN = 15,
        SOS_GAIN_FIR = 16
    }
}
