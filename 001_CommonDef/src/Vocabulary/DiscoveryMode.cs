/*
 * Five discovery modes, valued 0 to 4 with each value written out.
 */
using System;

namespace CommonDefLibrary
{
    public enum DiscoveryMode
    {
        DISCOVERY_SN = 0,
        DISCOVERY_RANGEIP = 1,
        DISCOVERY_SN_IP = 2,
        IPADDRESS = 3,
        SINGLE_SN = 4
    }
}
