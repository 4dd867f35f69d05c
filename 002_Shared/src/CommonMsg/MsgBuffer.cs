using System;

namespace CommonMsg
{
    // the bytes of a device message and how many of them count
    public class MsgBuffer
    {
        public byte[] data;
        public int len;
    }
}
