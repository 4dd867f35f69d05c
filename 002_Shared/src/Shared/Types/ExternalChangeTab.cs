using System;
using CommonDefLibrary;

namespace Shared
{
    // what was changed on a device from outside (its panel or another program), block by block
    public class ExternalChangeTab
    {
        public bool[] bPinIn = new bool[CommonDef.NUMCHSW_MAX];
        public bool[] bModIn = new bool[CommonDef.NUMCHSW_MAX];
        public bool[] bModOut = new bool[CommonDef.NUMCHSW_MAX];
        public bool[] bPinOut = new bool[CommonDef.NUMCHSW_MAX];
        public bool[] bZone = new bool[CommonDef.NUMCHSW_MAX];
        public bool bNoiseMasking;
        public bool bANC;
        public bool[] bAudio3D = new bool[5];
        public bool bBluetooth;
        public bool bMasterGain;
    }
}
