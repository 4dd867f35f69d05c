/*
 * Only two values exist: 0 under two names and 1 under nine, so names in a group compare equal.
 */
using System;

namespace CommonDefLibrary
{
    public enum ProtocolTypeMan
    {
        IN_DSP = 0,
        moip_deprecated = IN_DSP,
        HL = 1,
        HLMSG = HL,
        HIGHLEVEL = HL,
        PROTOCOL_HIGHLAYER = HL,
        PROTOCOL_TYPE_HL = HL,
        HA_LE = HL,
        HEARING_LOOP = HL,
        HL20 = HL,
        moip_new = HL
    }
}
