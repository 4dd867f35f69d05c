using System;
using CommonDefLibrary;

namespace CommonMsg
{
    // a request to a device: the device it goes to (href), the state machine waiting for it, how long to wait for its reply
    // and whether streaming pauses meanwhile, what it carries
    public class SendMsg
    {
        public int href;
        public uint statemachineref;
        public uint coderef;
        public PayloadVerMan payload_ver;
        public int lv_curr;
        public int ch_curr;
        public ulong devID;
        public int len_rcvd;
        public AsyncModeMan async;
        public Shared.DevicePauseStreaming pause;
        public uint timeout_ms;
        public byte[] dstIP;
        public MsgBuffer msg = new MsgBuffer();
    }
}
