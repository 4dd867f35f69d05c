using System;
using CommonDefLibrary;
using Shared;

namespace CommonMsg
{
    // look for the devices on the network: all, or the one with a serial number
    public class DiscoveryMessage : GUIMessage
    {
        public DiscoveryMode mode;
        public int manID;
        public byte[] SN;
        public bool bFingerPrint;
        public bool bLockIP;

        public DiscoveryMessage(DiscoveryMode _mode, int _manID, byte[] _SN, bool _bFingerPrint, bool _bLockIP) : base(GUIEventTypeEnum.Request_StartDiscovery)
        {
            mode = _mode;
            manID = _manID;
            SN = _SN;
            bFingerPrint = _bFingerPrint;
            bLockIP = _bLockIP;
        }
    }
}
