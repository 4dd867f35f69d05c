using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // software log events
    public enum event_list
    {
        SYSTEM_SYNC_CONFIG = 0x8040
    }
}
