using System;
using CommonDefLibrary;
using Shared;

namespace CommonMsg
{
    // a keepalive's answer: the device's real time info
    public class RealTimeInfoMessage : GUIMessage
    {
        public RealTimeInfoMan info = new RealTimeInfoMan();

        public RealTimeInfoMessage() : base(GUIEventTypeEnum.EV_KEEPALIVE)
        {
        }
    }
}
