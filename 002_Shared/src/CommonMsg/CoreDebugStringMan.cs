using System;
using Shared;

namespace CommonMsg
{
    // a line of the core's debug output
    public class CoreDebugStringMan : GUIMessage
    {
        public string stringa = string.Empty;

        public CoreDebugStringMan() : base(GUIEventTypeEnum.EV_DEBUG_STRING)
        {
        }
    }
}
