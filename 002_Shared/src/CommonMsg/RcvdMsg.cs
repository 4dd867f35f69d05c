using System;
using CommonDefLibrary;

namespace CommonMsg
{
    // a device's reply: its error code, protocol and bytes
    public class RcvdMsg
    {
        public int err;
        public ProtocolTypeMan protocol_type;
        public MsgBuffer msg = new MsgBuffer();
    }
}
