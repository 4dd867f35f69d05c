/*
 * Keeps a device's daughter board version, manufacturer and serial number, filled in from the
 * device's BoardInfo.
 */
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

        public void CopyFrom(BoardInfo board)
        {
            BoardVer = board.BoardVer;
            // The cast to ushort keeps only the low 16 bits of the manufacturer ID.
            manufacturer_id = (ushort)board.manufacturer_id;
            SN = board.daughterSN;
            // A serial number of ulong.MaxValue means there is no daughter board; the other fields
            // are copied either way.
            bValid = board.daughterSN != ulong.MaxValue;
        }
    }
}
