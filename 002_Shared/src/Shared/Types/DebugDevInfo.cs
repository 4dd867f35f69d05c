using System;

namespace Shared
{
    // the debug devices enabled in the admin settings
    public class DebugDevInfo
    {
        public bool bEnable;
        public DebugDevType type1;
        public DebugDevType type2;
    }
}
