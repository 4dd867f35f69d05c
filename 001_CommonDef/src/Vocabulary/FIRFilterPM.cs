/*
 * Two values, 0 and 1; RIPPLE_PASS_STOP is an alias of RIPPLE and equals it.
 */
using System;

namespace CommonDefLibrary
{
    public enum FIRFilterPM
    {
        PM_PARKSMCCLELLAN = 0,
        RIPPLE = 1,
        RIPPLE_PASS_STOP = RIPPLE
    }
}
