using System;
using CommonDefLibrary;
using Shared;

namespace CommonMsgManager
{
    // the messages of the communication core's own command set (current live memory, asynchronous messages,
    // streaming, new address), in the byte layout of MsgFactory
    public static class MsgFactoryWrap
    {
        // select the live memory lv that the device plays (swlv: the program's live memory it comes from)
        public static ErrorLog Create_SendCurrLiveMem(ProtocolTypeMan protocol, uint rev, int swlv, int lv, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // Layout is opcode, live memory, swlv. Only the low three bits of lv are sent, so lv 9
            // arrives as 1.
            len_send = 3;
            // HL protocol acknowledgements have their own reply length.
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.LIVEMEM_SET_CURRENT;
            send_data[1] = (byte)(lv & 0x07);
            send_data[2] = (byte)swlv;
            return ErrorLog.None;
        }

        // which messages the device may send on its own
        public static ErrorLog Create_EnableAsyncComm(ProtocolTypeMan protocol, uint rev, AsyncFlagMan async, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = 2;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.MISC_SET_ASYNCMSG;
            // Bit 0 is all messages and bit 1 is multi-package, so both set gives 0x03.
            send_data[1] = (byte)(((async.bAllMsg ? 1 : 0) & 1) + (((async.bMultiPkg ? 1 : 0) & 1) << 1));
            return ErrorLog.None;
        }

        public static ErrorLog Create_SetStartStreaming(ProtocolTypeMan protocol, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            return Command(protocol, DevOpcode.MISC_SEND_STARTSTREAMING, ref send_data, ref len_send, ref len_rcvd);
        }

        public static ErrorLog Create_SetStopStreaming(ProtocolTypeMan protocol, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            return Command(protocol, DevOpcode.MISC_SEND_STOPSTREAMING, ref send_data, ref len_send, ref len_rcvd);
        }

        /// <summary>
        /// Shared by commands that are a bare opcode with no payload.
        /// </summary>
        private static ErrorLog Command(ProtocolTypeMan protocol, byte opcode, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = 1;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = opcode;
            return ErrorLog.None;
        }
    }

    public static class MsgParserWrap
    {
        // the reply to a new address (BROADCAST_SET_ETHINFO): the device's SN, the address it took and whether by DHCP;
        // a multicast reply carries 5 more bytes in front
        public static int Parse_SendNewIP(bool bMulticast, ulong SN, byte[] ret_data, int len, byte[] ip, ref bool dhcp)
        {
            // Layout after the offset: opcode at 0, SN at 1..8 in the machine's byte order,
            // address at 9..12, DHCP in bit 0 of byte 21. The reply must hold at least offset + 22
            // bytes.
            int o = bMulticast ? 5 : 0;
            if (len < o + 22) return (int)ErrorLog.MSG_LENGTH_ERROR;
            if (ret_data[o] != DevOpcode.BROADCAST_ACK_ETHINFO) return (int)ErrorLog.MSGERR_UNKNOWN_RESPONSE;
            if (BitConverter.ToUInt64(ret_data, o + 1) != SN) return (int)ErrorLog.DIFFERENT_DEVICE;
            // ip must hold at least 4 bytes. It is written only after the opcode and SN checks
            // pass.
            Array.Copy(ret_data, o + 9, ip, 0, 4);
            dhcp = (ret_data[o + 21] & 1) == 1;
            return (int)ErrorLog.NO_ERROR;
        }
    }

    public enum UpDown
    {
        UP
    }
}
