/*
 * One member, MODE_INFO, holding 0, which is also the default value.
 */
using System;

namespace CommonDefLibrary
{
    public enum GetRTInfoMan
    {
        MODE_INFO = 0
    }
}
