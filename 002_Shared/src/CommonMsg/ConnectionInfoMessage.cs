/*
 * Only href is set by the constructor; every other field starts at its default, with dstIP already
 * a zeroed four-byte array and ret_info null until filled, so the sender fills the rest.
 */
using System;
using Shared;

namespace CommonMsg
{
    // connect a device (request), and the outcome of the connection (return)
    public class ConnectionInfoMessage : GUIMessage
    {
        public int href;
        public ulong SN;
        public byte[] dstIP = new byte[4];
        public int port;
        public bool isNew;
        public int nAttempt;
        public bool bDisconnectFirst;
        public bool bResetTCP;
        public uint sm_opcode;
        public int err;
        public UIntPtr handle_ret;
        public int[] ret_info;

        public ConnectionInfoMessage(GUIEventTypeEnum _type, int _href) : base(_type)
        {
            href = _href;
        }
    }
}
