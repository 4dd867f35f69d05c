/*
 * Turns a command for a device into a request and queues it through EnqueueMsg. The device comes
 * from param, then from ID, then the current device. The connection, removal and module-source
 * opcodes are handled first, even for application commands. The channel argument, an int or a bool
 * mask, is turned into both forms, the value is taken from lParam or param, and one MsgFactory
 * builder is picked by opcode and value type. Input-module enables go to the device's state
 * machine instead; an opcode with no builder, or a value of another type, yields NotSupported.
 */
using System;
using System.Collections.Generic;
using CommonDefLibrary;
using CommonMsg;
using Shared;

namespace veltaVik
{
    // DSPSendCommand: the program's commands on a device. Application commands (bAppl) act on the device's object
    // and its connection; the others send a live edit of a block: the request MsgFactory builds for it, in the
    // direction of the block that holds it.
    public partial class NUCoreApp
    {
        public ErrorLog DSPSendCommand(int ID, bool bAppl, uint opcode, int lv, object ch, int wParam, object lParam = null, object param = null)
        {
            // param is tried as the target device before ID, and the current device is the last
            // fallback, so the result is null only when curr_device is null.
            DeviceParams device = param as DeviceParams ?? GetDeviceFromID(ID) ?? curr_device;
            if (device == null)
                return ErrorLog.ERRDEV_NULLDEVICE;

            switch (opcode)
            {
                case (uint)Opcode.DEVICE_CONNECTIONERROR:       // the connection is opened again
                    // With no communication core nothing is posted, yet OK is still returned; the
                    // core finds the device by its hash code, the same reference EnqueueMsg uses.
                    if (nucom != null) nucom.Post(new DeviceCommandMessage(GUIEventTypeEnum.Request_RestartTCP, device.GetHashCode(), (int)Opcode.STATEMACHINE_RESTARTTCP));
                    return ErrorLog.OK;
                case (uint)Opcode.DEVICE_REMOVE:
                    // The disconnect is posted before the device leaves the list; curr_device then
                    // moves to the first remaining device, or to firstnull_params when none is
                    // left, so it never keeps the removed one.
                    EnqueueDisconnectDevice(device.GetHashCode());
                    devices_list.Remove(device);
                    if (curr_device == device) curr_device = devices_list.Count > 0 ? devices_list[0] : firstnull_params;
                    if (MainWin != null) MainWin.UpdateDeviceList();
                    return ErrorLog.OK;
                case (uint)StateMachineFunctions.SENDMSG_DATA_MOD_SETMODSRCCREATE:
                case (uint)StateMachineFunctions.SENDMSG_DATA_MOD_MODSRC_UPDATEPIN:
                    return ErrorLog.OK;     // the modules' sources: SourcesDataManager keeps none of its own
            }
            // This check comes after the switch, so the connection and removal cases above run
            // whether bAppl is set or not.
            if (bAppl)
                return ErrorLog.OK;         // the program's own notifications: nothing goes to the device

            // ch becomes a mask vch and a single index ich: ch = 3 gives vch = [F,F,F,T] and ich =
            // 3; a bool[] keeps its mask and ich becomes its first true entry; anything else gives
            // a one-entry all-false mask and ich = -1.
            bool[] vch = ch as bool[];
            int ich = ch is int ? (int)ch : -1;
            if (vch == null)
            {
                vch = new bool[Math.Max(ich + 1, 1)];
                if (ich >= 0) vch[ich] = true;
            }
            if (ich < 0) ich = Array.IndexOf(vch, true);
            object value = lParam ?? param;
            // wParam is read as the block's tab; when the device has no such block, direction 0 is
            // sent.
            GenericBlockParams block = device.GetBlock((ApplicationTab)wParam);
            int dir = block != null ? block.direction : 0;

            byte[] msg = null; int len_send = 0, len_rcvd = 0;
            PayloadVerMan ver = PayloadVerMan.V1;
            object[] data = lParam as object[];
            // A multi-band EQ edit needs lParam as a pair: a bool[] of the bands to change, then
            // the EQChannelParams that holds them; data[0] must be a bool[] because it is cast
            // directly.
            if (opcode == (uint)Opcode.IOMOD_SET_EQMULTI && data != null && data.Length == 2 && data[1] is EQChannelParams)
            {
                bool[] bands = (bool[])data[0];
                EQChannelParams p = (EQChannelParams)data[1];
                MsgFactory.Create_SendMultiEQFilter(device.Protocol, device.FWRevision, vch, vch.Length, bands, bands.Length, (ApplicationTab)wParam, p.curr_eq, p, ref msg, ref len_send, ref len_rcvd);
            }
            else if (opcode == (uint)Opcode.IOMOD_SET_GAIN && value is GainChannelParams g)     // linear, below 0: phase inverted (as the write sends it)
                MsgFactory.Create_SendGainDelay(device.Protocol, vch, vch.Length, (g.bPhaseInv ? -1 : 1) * Math.Pow(10, g.gain / 20), true, dir, ref msg, ref len_send, ref len_rcvd);
            else if (opcode == (uint)Opcode.IOMOD_SET_DELAY && value is double)
                MsgFactory.Create_SendGainDelay(device.Protocol, vch, vch.Length, (double)value, false, dir, ref msg, ref len_send, ref len_rcvd);
            else if ((opcode == DSP_AudioFilter.COMPCHANGE || opcode == DSP_AudioFilter.COMPCHANGE2 || opcode == DSP_AudioFilter.CENTERDELAYLOCATIONCHANGE)
                && value is CompressorChannelParams)
                MsgFactory.Create_SendCompressor(device.Protocol, vch, vch.Length, (CompressorChannelParams)value, ref msg, ref len_send, ref len_rcvd);
            else if (opcode == DevOpcode.OUTMOD_SET_LIMITER && value is LimiterChannelParams)
                MsgFactory.Create_SendSingleLimiter(device.Protocol, device.FWRevision, ich, (LimiterChannelParams)value, ref msg, ref len_send, ref len_rcvd);
            else if (opcode == DevOpcode.OUTMOD_SET_XOVER && data != null && data.Length == 2 && data[1] is XOVERBandParams)
                MsgFactory.Create_SendXOVERFilter(device.Protocol, wParam % CommonDef.NUMCHDSP_MAX, (int)data[0], (XOVERBandParams)data[1], ref msg, ref len_send, ref len_rcvd);
            else if (opcode == DevOpcode.OUTMOD_SET_MIXER_MAP || opcode == DevOpcode.OUTMOD_SET_MIXER_MAP_VALID)
            {
                // the mixer map of the module, a page of its lines at a time
                MixerMap map = device.GetMixerMap(lv, ich);
                // The mixer lines are sent in pages of 32: every page but the last is queued
                // inside the loop, and the last one stays in msg for the common send at the end.
                // With 80 lines, pages 0 and 32 are queued here and page 64 at the end; a null map
                // builds nothing and ends as NotSupported.
                for (int line = 0; map != null && line < map.mixer_val.Length; line += 32)
                {
                    // Each page takes a fresh message counter from the device and starts at its
                    // own line offset.
                    MsgFactory.Create_SendInModuleMixerXoMap(device.Protocol, device.FWRevision, device.count_msg++, ich, line, false, map, ref msg, ref len_send, ref len_rcvd, ref ver);
                    if (line + 32 < map.mixer_val.Length) EnqueueMsg(device, 0, ver, msg, len_send, len_rcvd, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, lv);
                }
            }
            else if (opcode == DevOpcode.DEVINFO_SET_AUDIODATA)
                MsgFactory.Create_SendAudioSettings(device.Protocol, device.FWRevision, false, device.devinfo.audio_settings,
                    device.GetFIRAlignment(), device.GetLimiterAlignment(), device.GetHWLimiterAlignment(), device.GetSourcesGeneralSettings(), ref msg, ref len_send, ref len_rcvd);
            else if (IsInModuleEnable(opcode))
                return device.StateMachine_SendInModuleMixerAndEnable_Init(lv, vch);    // the enables travel with the module's configuration
            else if (IsOutModuleEnable(opcode))
                SendOutModuleEnable(device, lv, Math.Max(ich, 0), ref msg, ref len_send, ref len_rcvd, ref ver);

            // msg is still null when no branch matched the opcode, or when the value had another
            // type.
            if (msg == null)
                return ErrorLog.NotSupported;
            // This uses the same queueing as each mixer page: state machine 0, page -1, live
            // memory lv, and the device's all-message and multi-package async flags.
            return EnqueueMsg(device, 0, ver, msg, len_send, len_rcvd, device.ID,
                new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, lv) ? ErrorLog.OK : ErrorLog.SendFailedGeneric;
        }

        // the same on one channel
        public ErrorLog DSPSendCommandIO(int ID, bool bAppl, uint opcode, int lv, int ch, int wParam, object lParam = null, object param = null)
        {
            // The int ch is boxed into the object parameter, so it takes the single-channel path
            // of the channel normalisation.
            return DSPSendCommand(ID, bAppl, opcode, lv, ch, wParam, lParam, param);
        }

        /// <summary>
        /// These opcodes are not built as a message here; their enables go out with the input
        /// module's mixer configuration through the device's state machine.
        /// </summary>
        private static bool IsInModuleEnable(uint opcode)
        {
            return opcode == (uint)Opcode.INMOD_SET_ENABLE || opcode == (uint)Opcode.INMOD_SET_ENABLEXO || opcode == (uint)Opcode.INMOD_SET_ENABLEVBASS
                || opcode == (uint)Opcode.INMOD_SET_ENABLENMASKING || opcode == (uint)Opcode.INMOD_SET_ENABLEIIRFILTER || opcode == (uint)Opcode.INMOD_SET_ENABLEANC
                || opcode == (uint)Opcode.INMOD_SET_ENABLEAUDIO3D || opcode == DevOpcode.MODULE_SET_ENABLE || opcode == DevOpcode.AUDIO3D_SET_ENABLE
                || opcode == DevOpcode.IIR_SET_ENABLE || opcode == DevOpcode.NOISEMASKING_SET_ENABLE || opcode == DevOpcode.VIRTUALBASS_SET_ENABLE || opcode == DevOpcode.ANC_SET_ENABLE;
        }

        /// <summary>
        /// These opcodes share the one output-module enable message that SendOutModuleEnable
        /// builds.
        /// </summary>
        private static bool IsOutModuleEnable(uint opcode)
        {
            return opcode == DevOpcode.OUTMOD_SET_ENABLE || opcode == (uint)Opcode.OUTMOD_SET_ENABLEEQDYN || opcode == (uint)Opcode.OUTMOD_SET_ENABLEPERCEPT
                || opcode == (uint)Opcode.OUTMOD_SET_SPEAKERBLOCK;
        }

        // the output module's enables, as the write (SyncPcDev) sends them
        private static void SendOutModuleEnable(DeviceParams device, int lv, int ch, ref byte[] msg, ref int len_send, ref int len_rcvd, ref PayloadVerMan ver)
        {
            // The bypass flags, the crossover band, and the link and hidden lists are read from
            // the device first; band_ch and band_idx stay -1 unless GetXoOutChBand sets them.
            bool[] block_bypass = null;
            device.GetOutModuleBlockBypass(lv, ch, ref block_bypass);
            int band_ch = -1, band_idx = -1;
            device.GetXoOutChBand(lv, ch, ref band_ch, ref band_idx);
            List<int> link_block = new List<int>();
            device.GetLinkBlocks(lv, ch, 1, ref link_block);
            List<bool> hidden_block = new List<bool>();
            device.GetHiddenBlocks(1, ref hidden_block);
            // The message gets the channel within one DSP (ch % NUMCHDSP_MAX), the full ch, and
            // the channel's output module for live memory lv. It advances count_msg and may change
            // ver, which the caller passes on to EnqueueMsg.
            MsgFactory.Create_SendOutModuleEnable(device.Protocol, device.FWRevision, device.count_msg++, ch % CommonDef.NUMCHDSP_MAX, ch, block_bypass, false,
                device.module_output[lv][ch], band_ch, band_idx, new bool[4], link_block, hidden_block, ref msg, ref len_send, ref len_rcvd, ref ver);
        }
    }
}
