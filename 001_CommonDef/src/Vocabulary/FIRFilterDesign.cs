/*
 * Seven filter design methods, 0 to 6; the four FIRFILTDESIGN_ names are aliases equal to the
 * first four.
 */
using System;

namespace CommonDefLibrary
{
    public enum FIRFilterDesign
    {
        WINDOW = 0,
        FIRFILTDESIGN_WINDOWING = WINDOW,
        EQUIRIPPLE = 1,
        FIRFILTDESIGN_PARKSMC = EQUIRIPPLE,
        IFIR = 2,
        FIRFILTDESIGN_IFIR = IFIR,
        EIGEN = 3,
        FIRFILTDESIGN_EIGEN = EIGEN,
        FIRWIN2 = 4,
        FLATTOP = 5,
        PulseWindow = 6
    }
}
