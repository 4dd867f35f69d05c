using System;
using Shared;

namespace CommonMsg
{
    // a request and, once the device answered, its reply
    public class BlockingMessage : GUIMessage
    {
        public SendMsg sndmsg;
        public RcvdMsg rcvmsg;

        public BlockingMessage(GUIEventTypeEnum _type, SendMsg snd, RcvdMsg rcv) : base(_type)
        {
            sndmsg = snd;
            rcvmsg = rcv;
        }
    }
}
