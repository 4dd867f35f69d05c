using System;
using Shared;

namespace CommonMsg
{
    // ping a range of addresses (start/stop), and each address that answered with the progress (notify)
    public class PingIPsMessage : GUIMessage
    {
        public byte[] start_IP = new byte[4];
        public byte[] stop_IP = new byte[4];
        public byte[] curr_IP = new byte[4];
        public double waitbarval;

        public PingIPsMessage(GUIEventTypeEnum _type) : base(_type)
        {
        }
    }
}
