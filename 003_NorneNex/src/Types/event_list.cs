using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // software log events
    public enum event_list
    {
        SYSTEM_SYNC_CONFIG = Opcode.SW_SYNCALL      // the end of a read from the device in the event log
    }
}
