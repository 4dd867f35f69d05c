/*
 * Holds a single result, 0, reachable under two names that compare equal.
 */
using System;

namespace CommonDefLibrary
{
    public enum FIRFilterError
    {
        FIRFILTERERR_OK = 0,
        ERROR_NOERROR = FIRFILTERERR_OK
    }
}
