using System;
using Shared;

namespace CommonMsg
{
    // an element the core heard while listening to the network
    public class NetworkListeningParamMsgMan : GUIMessage
    {
        public NetworkListeningParamMsgMan() : base(GUIEventTypeEnum.EV_NETWORKLISTENING_NOTIFY)
        {
        }
    }
}
