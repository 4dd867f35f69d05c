/*
 * Payload versions where most names are aliases: eleven share 0 and thirteen share 1, so they
 * compare equal and ToString may print any of them.
 */
using System;

namespace CommonDefLibrary
{
    public enum PayloadVerMan
    {
        V0 = 0,
        _0 = V0,
        _PLV0 = V0,
        VER0 = V0,
        PAYLOAD_0 = V0,
        ZERO = V0,
        LL = V0,
        NO_IDMSG = V0,
        MODDATA_IN_BLOCK = V0,
        SIMPLE = V0,
        VER0_PRERIPPLE = V0,
        V1 = 1,
        _1 = V1,
        _PLV1 = V1,
        VER1 = V1,
        VERSION1 = V1,
        PAYLOAD_VER_1 = V1,
        HL = V1,
        HIGHLEVEL = V1,
        HAS_IDMSG = V1,
        MODDATA_PER_CHANNEL = V1,
        COMPLEX = V1,
        HIERARCHIC = V1,
        VER1_HARDWARE_LIVEDATA = V1,
        V2 = 2,
        NONE = 3,
        /// <summary>
        /// Unknown is an alias of NONE, so 3 has two names; every other value from 2 to 9 has one.
        /// </summary>
        Unknown = NONE,
        DEBUG = 4,
        PAYLOADVER_DEFAULT = 5,
        PV_DEFINED = 6,
        STANDARD = 7,
        V4_5 = 8,
        VERSION_LOCAL = 9
    }
}
