using System;
using CommonDefLibrary;

namespace Shared
{
    // one entry of a device's log, as read from the device
    public class DevLogEntryInfo
    {
        public bool bValid;
        public uint idPage;
        public int nPage;
        public byte[] data = new byte[CommonDef.DEVLOG_VECTDATALEN];
    }
}
