/*
 * Declares no members, so any value, including the default 0, prints as its number.
 */
using System;

namespace CommonDefLibrary
{
    public enum GetRTBlockInfoMan
    {
    }
}
