using System;
using Shared;

namespace CommonMsg
{
    // progress of a long operation of the core on a device (href)
    public class ProcEventMessage : GUIMessage
    {
        public int href;
        public double value;

        public ProcEventMessage() : base(GUIEventTypeEnum.EV_NOTIFY_PROCESSOR_EVENT)
        {
        }
    }
}
