/*
 * Three window values, 0 to 2; WIN_HAMMING is an alias equal to HAMMING.
 */
using System;

namespace CommonDefLibrary
{
    public enum FIRFilterWin
    {
        HAMMING = 0,
        WIN_HAMMING = HAMMING,
        BLACKMANN = 1,
        MAX = 2
    }
}
