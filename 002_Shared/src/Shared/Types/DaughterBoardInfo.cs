using System;

namespace Shared
{
    // the daughter board of a device
    public class DaughterBoardInfo
    {
        public bool bValid;
        public byte BoardVer;
        public ushort manufacturer_id;
        public ulong SN;
    }
}
