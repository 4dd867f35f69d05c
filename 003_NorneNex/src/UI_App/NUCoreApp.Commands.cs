using System;
using CommonDefLibrary;
using CommonMsg;
using Shared;

namespace veltaVik
{
    // DSPSendCommand: the program's commands on a device. Application commands (bAppl, or the program's own
    // codes) act on the device's object and its connection; the other codes send a live edit of a block:
    // the request that MsgFactory builds for the block's parameters, or a plain setter (opcode, channel,
    // live memory, value) where the block has no request of its own.
    public partial class NUCoreApp
    {
        private const uint CMD_REMOVE_DEVICE = 0xFF24;
        private const uint CMD_RESET_COMM = 0xFF27;
        private const uint CMD_EQCHANGE = 0xFF0B;
        private const uint CMD_GAINCHANGE = 0xFF05;

        public ErrorLog DSPSendCommand(int ID, bool bAppl, uint opcode, int lv, object ch, int wParam, object lParam = null, object param = null)
        {
            DeviceParams device = param as DeviceParams ?? GetDeviceFromID(ID) ?? curr_device;
            if (device == null)
                return ErrorLog.ERRDEV_NULLDEVICE;

            switch (opcode)
            {
                case CMD_RESET_COMM:
                    if (nucom != null) nucom.Post(new DeviceCommandMessage(GUIEventTypeEnum.Request_RestartTCP, device.GetHashCode(), (int)Opcode.STATEMACHINE_RESTARTTCP));
                    return ErrorLog.OK;
                case CMD_REMOVE_DEVICE:
                case ObjectCode.Management_Remove_Device:
                    EnqueueDisconnectDevice(device.GetHashCode());
                    devices_list.Remove(device);
                    if (curr_device == device) curr_device = devices_list.Count > 0 ? devices_list[0] : firstnull_params;
                    if (MainWin != null) MainWin.UpdateDeviceList();
                    return ErrorLog.OK;
            }
            if (bAppl || (opcode >= 0xFE00 && opcode < 0xFF00))
                return ErrorLog.OK;   // the program's own notifications: nothing goes to the device

            bool[] vch = ch as bool[];
            int ich = ch is int ? (int)ch : -1;
            if (vch == null)
            {
                vch = new bool[Math.Max(ich + 1, 1)];
                if (ich >= 0) vch[ich] = true;
            }
            if (ich < 0) ich = Array.IndexOf(vch, true);
            object value = lParam ?? param;

            byte[] msg = null; int len_send = 0, len_rcvd = 0;
            object[] eq = lParam as object[];
            if (opcode == CMD_EQCHANGE && eq != null && eq.Length == 2 && eq[1] is EQChannelParams)
            {
                bool[] bands = (bool[])eq[0];
                EQChannelParams p = (EQChannelParams)eq[1];
                MsgFactory.Create_SendMultiEQFilter(device.Protocol, device.FWRevision, vch, vch.Length, bands, bands.Length, (ApplicationTab)wParam, p.curr_eq, p, ref msg, ref len_send, ref len_rcvd);
            }
            else if (opcode == CMD_GAINCHANGE && value is GainChannelParams)
                MsgFactory.Create_SendGainDelay(device.Protocol, vch, vch.Length, ((GainChannelParams)value).gain, true, DirectionOf((ApplicationTab)wParam), ref msg, ref len_send, ref len_rcvd);
            else if (opcode == (uint)ApplicationCmd.DELAY_DELAY && value is double)
                MsgFactory.Create_SendGainDelay(device.Protocol, vch, vch.Length, (double)value, false, DirectionOf((ApplicationTab)wParam), ref msg, ref len_send, ref len_rcvd);
            else if (opcode == DevOpcode.OUTMOD_SET_LIMITER && value is LimiterChannelParams)
                MsgFactory.Create_SendSingleLimiter(device.Protocol, device.FWRevision, ich, (LimiterChannelParams)value, ref msg, ref len_send, ref len_rcvd);
            else
                CreateSetter(device, opcode, lv, ich, wParam, value, ref msg, ref len_send, ref len_rcvd);

            if (msg == null)
                return ErrorLog.NotSupported;
            return EnqueueMsg(device, 0, PayloadVerMan.V1, msg, len_send, len_rcvd, device.ID,
                new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, lv) ? ErrorLog.OK : ErrorLog.SendFailedGeneric;
        }

        // the same on one channel
        public ErrorLog DSPSendCommandIO(int ID, bool bAppl, uint opcode, int lv, int ch, int wParam, object lParam = null, object param = null)
        {
            return DSPSendCommand(ID, bAppl, opcode, lv, ch, wParam, lParam, param);
        }

        private static int DirectionOf(ApplicationTab tab)
        {
            switch (tab)
            {
                case ApplicationTab.GAIN_OUTPUT:
                case ApplicationTab.DELAY_OUTPUT:
                case ApplicationTab.OUTPUT_AMP:
                case ApplicationTab.OUTPUTSDELAY:
                    return 1;
                default:
                    return 0;
            }
        }

        // a plain setter: [opcode] (or SECONDARY_MSG_SET + its low byte), then as the high level messages lay it
        // out: message ID [2..5], parameter [6], channel [7..8], live memory [9], and the value from [11]
        private static void CreateSetter(DeviceParams device, uint opcode, int lv, int ch, int wParam, object value, ref byte[] msg, ref int len_send, ref int len_rcvd)
        {
            byte[] v;
            if (value is bool) v = new byte[] { (byte)((bool)value ? 1 : 0) };
            else if (value is double) v = BitConverter.GetBytes((float)(double)value);
            else if (value is float) v = BitConverter.GetBytes((float)value);
            else if (value is int) v = BitConverter.GetBytes((int)value);
            else if (value == null) v = new byte[0];
            else return;
            msg = new byte[11 + v.Length];
            if (opcode > 0xFF)
            {
                msg[0] = DevOpcode.SECONDARY_MSG_SET;
                msg[1] = (byte)opcode;
            }
            else
                msg[0] = (byte)opcode;
            Array.Copy(BitConverter.GetBytes(device.count_msg++), 0, msg, 2, 4);
            msg[6] = (byte)wParam;
            Array.Copy(BitConverter.GetBytes((short)ch), 0, msg, 7, 2);
            msg[9] = (byte)lv;
            Array.Copy(v, 0, msg, 11, v.Length);
            len_send = msg.Length;
            len_rcvd = device.Protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
        }
    }
}
