/*
 * Builds the request byte arrays sent to the device for several jobs: external module data
 * queries, hardware presets, the connection flag, noise masking curves, path delays, device tests,
 * IO diagnostics, statistics, logs and debug data. Each static method picks the request length and
 * the expected reply length, allocates a zeroed send_data of that size, writes the opcode bytes,
 * then packs its arguments into fixed offsets. Many methods compare the firmware revision with
 * CommonDef.GetFWRevChange thresholds to choose an older size and layout, and some also report the
 * payload version through msg_ver. The methods share no state and every one returns ErrorLog.None.
 * Multi-byte fields come from BitConverter and so use host byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    public partial class MsgFactory
    {
        // get in module external data change
        public static ErrorLog Create_GetInModuleExternalChange(uint rev, int idMsg, int iPg, int ch, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            // These defaults describe the per-channel layout of newer firmware. The revision check
            // below replaces all three for older firmware.
            len_send = LenSend.EXTSERVER_GET_INMODDATA;
            len_rcvd = LenRcvd.EXTSERVER_ACK_INMODDATA;
            msg_ver = PayloadVerMan.MODDATA_PER_CHANNEL;
            // Firmware older than the HLMSG revision takes a 3-byte request and sends a fixed
            // 242-byte reply in block form.
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 3;
                len_rcvd = 242;
                msg_ver = PayloadVerMan.MODDATA_IN_BLOCK;
            }

            // The length is settled before allocation, so the array always matches the chosen
            // layout. The newer branch writes up to index 8, so LenSend.EXTSERVER_GET_INMODDATA
            // must be at least 9.
            send_data = new byte[len_send];
            // Byte 0 marks a secondary message set and byte 1 selects the request inside it.
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.EXTSERVER_GET_INMODDATA;
            // The legacy layout carries only the channel, in 6 bits: ch 70 gives 70 & 0x3f = 6.
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                send_data[2] = (byte)(ch & 0x3f);
            else
            {
                // The message id fills bytes 2..5 and the page number is cut to its low 8 bits in
                // byte 6.
                byte[] bytes = BitConverter.GetBytes(idMsg);
                Array.Copy(bytes, 0, send_data, 2, 4);
                send_data[6] = (byte)iPg;
                // Casting to short keeps the low 16 bits of the channel, which fill bytes 7..8.
                bytes = BitConverter.GetBytes((short)ch);
                Array.Copy(bytes, 0, send_data, 7, 2);
            }
            return ErrorLog.None;
        }

        // get out module external data change
        public static ErrorLog Create_GetOutModuleExternalChange(uint rev, int idMsg, int ch, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            // Sizes and payload versions follow the same revision rule as the input module
            // request.
            msg_ver = PayloadVerMan.MODDATA_PER_CHANNEL;
            len_send = LenSend.EXTSERVER_GET_OUTMODDATA;
            len_rcvd = LenRcvd.EXTSERVER_ACK_OUTMODDATA;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                msg_ver = PayloadVerMan.MODDATA_IN_BLOCK;
                len_send = 3;
                len_rcvd = 242;
            }

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.EXTSERVER_GET_OUTMODDATA;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                send_data[2] = (byte)(ch & 0x3f);
            else
            {
                // The id and channel go to the same offsets as in the input request, but no page
                // is written, so byte 6 stays zero.
                byte[] bytes = BitConverter.GetBytes(idMsg);
                Array.Copy(bytes, 0, send_data, 2, 4);
                bytes = BitConverter.GetBytes((short)ch);
                Array.Copy(bytes, 0, send_data, 7, 2);
            }
            return ErrorLog.None;
        }

        // enable custom device config
        public static ErrorLog Create_SendEnableCustomDeviceConf(ProtocolTypeMan protocol, bool bEnable, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // The request is the two opcode bytes plus one enable byte (1 or 0). With HLMSG the
            // device sends the longer acknowledgement.
            len_send = LenSend.DEVICE_SET_CUSTOMDEFCONF;
            len_rcvd = protocol == ProtocolTypeMan.HLMSG ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_CUSTOMDEFCONF;
            send_data[2] = (byte)(bEnable ? 1 : 0);
            return ErrorLog.None;
        }

        // set ID of hardware preset to load on power up
        public static ErrorLog Create_SendCurrSelHWPreset(ProtocolTypeMan protocol, int[] pos, bool bTmpLoad, bool bOnlyUnmemData, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // Bytes 2..9 carry eight preset positions, so pos needs at least eight entries, and
            // each entry is cut to its low byte.
            len_send = LenSend.PRESETHW_SET_CURRSEL;
            len_rcvd = protocol == ProtocolTypeMan.HLMSG ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.PRESETHW_SET_CURRSEL;
            for (int i = 0; i < 8; ++i)
                send_data[2 + i] = (byte)pos[i];
            // Bit 0 is set when the load is not temporary, and bit 1 is set for loading only
            // unmemorised data. For example, bTmpLoad false with bOnlyUnmemData true gives 1 + 2 =
            // 3.
            send_data[10] = (byte)(bTmpLoad ? 0 : 1);
            send_data[10] += (byte)((bOnlyUnmemData ? 1 : 0) << 1);
            return ErrorLog.None;
        }

        // get ID of power up hardware preset
        public static ErrorLog Create_GetCurrSelHWPreset(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // The request holds only the two opcode bytes, and the reply length is fixed.
            len_send = LenSend.PRESETHW_GET_CURRSEL;
            len_rcvd = LenRcvd.PRESETHW_ACK_CURRSEL;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.PRESETHW_GET_CURRSEL;
            return ErrorLog.None;
        }

        // get hardware preset block info
        public static ErrorLog Create_GetBlockInfoHWPreset(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // The request holds only the two opcode bytes.
            len_send = LenSend.PRESETHW_GET_BLOCKINFO;
            len_rcvd = LenRcvd.PRESETHW_ACK_BLOCKINFO;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.PRESETHW_GET_BLOCKINFO;
            return ErrorLog.None;
        }

        // save hardware preset
        public static ErrorLog Create_SendSaveHWPreset(ProtocolTypeMan protocol, uint rev, int[] pos, bool[] vch_fir, bool[] vch_eqin, bool[] vch_eqout1, bool[] vch_delayout, bool[] vch_gainin, bool[] vch_xover, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // Firmware older than the XOVER_HWPRESET revision gets a 33-byte request (indices
            // 0..32). That leaves no room for the crossover mask at 30..33, and the crossover
            // write below is gated by the same revision.
            len_send = LenSend.PRESETHW_SAVE_CURRDATA;
            len_rcvd = protocol == ProtocolTypeMan.HLMSG ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.XOVER_HWPRESET))
                len_send = 33;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.PRESETHW_SAVE_CURRDATA;
            // Bytes 2..9 hold eight preset positions, so pos needs at least eight entries.
            for (int i = 0; i < 8; ++i)
                send_data[2 + i] = (byte)pos[i];
            // For each of 32 channels, each feature mask sets bit i % 8 of byte i / 8 in its own
            // 4-byte block: FIR at 10, EQ in at 14, EQ out at 18, delay out at 22, gain in at 26,
            // crossover at 30. For example, channel 11 of the FIR mask sets 0x08 in byte 11. A
            // null array, or one shorter than 32, leaves the missing channels clear.
            for (int i = 0; i < 32; ++i)
            {
                int idx = i / 8;
                int bit = i % 8;
                if (vch_fir != null && i < vch_fir.Length)
                    send_data[10 + idx] += (byte)((vch_fir[i] ? 1 : 0) << bit);
                if (vch_eqin != null && i < vch_eqin.Length)
                    send_data[14 + idx] += (byte)((vch_eqin[i] ? 1 : 0) << bit);
                if (vch_eqout1 != null && i < vch_eqout1.Length)
                    send_data[18 + idx] += (byte)((vch_eqout1[i] ? 1 : 0) << bit);
                if (vch_delayout != null && i < vch_delayout.Length)
                    send_data[22 + idx] += (byte)((vch_delayout[i] ? 1 : 0) << bit);
                // The gain-in mask is sent only from the GAININ_HWPRESET revision on, so older
                // firmware sees bytes 26..29 as zero.
                if (rev >= CommonDef.GetFWRevChange(RevChange.GAININ_HWPRESET) && vch_gainin != null && i < vch_gainin.Length)
                    send_data[26 + idx] += (byte)((vch_gainin[i] ? 1 : 0) << bit);
                if (rev >= CommonDef.GetFWRevChange(RevChange.XOVER_HWPRESET) && vch_xover != null && i < vch_xover.Length)
                    send_data[30 + idx] += (byte)((vch_xover[i] ? 1 : 0) << bit);
            }
            return ErrorLog.None;
        }

        // set connection flag between model and device
        public static ErrorLog Create_SendConnectionFlag(ProtocolTypeMan protocol, uint rev, bool bDisconnectExt, bool bSetSync, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.MISC_SEND_CONNFLAG;
            len_rcvd = protocol == ProtocolTypeMan.HLMSG ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.MISC_SEND_CONNFLAG;
            // Bit 0 requests disconnecting the external side.
            send_data[2] = (byte)(bDisconnectExt ? 1 : 0);
            // Bit 1 (the sync flag) is added only from the ENDSYNCMSG revision on, so older
            // firmware always gets bit 1 clear.
            if(rev >= CommonDef.GetFWRevChange(RevChange.ENDSYNCMSG))
            { 
                send_data[2] += (byte)(bSetSync ? 2 : 0);
            }
            return ErrorLog.None;
        }

        // get Noise masking user real time curves
        public static ErrorLog Create_GetNoiseMaskingRealTimeCurve(NMRealTimeCurve type, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.INMOD_GET_NMRTCURVE;
            len_rcvd = LenRcvd.INMOD_ACK_NMRTCURVE;
            send_data = new byte[len_send];
            // This request puts its opcode straight into byte 0 with no secondary-set prefix, and
            // the curve type is cut to 3 bits in byte 1.
            send_data[0] = DevOpcode.INMOD_GET_NMRTCURVE;
            send_data[1] = (byte)((int)type & 0x7);
            return ErrorLog.None;
        }

        // get path dlys between each channel and the mic
        public static ErrorLog Create_GetNMIdentPath(int lv, int ch, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.IDENT_GET_NMPATH_DLY;
            len_rcvd = LenRcvd.IDENT_ACK_NMPATH_DLY;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IDENT_GET_NMPATH_DLY;
            // The level fills bits 4..6 and the channel fills the low nibble: lv 2, ch 5 gives
            // 0x25 = 37.
            send_data[1] = (byte)(((lv & 0x7) << 4) + (ch & 0xf));
            return ErrorLog.None;
        }

        // start auto test
        public static ErrorLog Create_StartAutoTest(ProtocolTypeMan protocol, uint rev, int idMsg, List<int> pin_in, List<int> pin_out, double? outlevel, bool bOutLvl_dB, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            len_send = LenSend.DEVICE_STARTTEST;
            len_rcvd = protocol == ProtocolTypeMan.HLMSG ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            msg_ver = PayloadVerMan.MODDATA_PER_CHANNEL;
            // There are three layouts. Firmware older than NEWTESTHEDD takes 67 bytes, firmware
            // older than HLMSG takes 111 bytes, and both use block payloads. Newer firmware uses
            // the LenSend constant with per-channel payloads.
            if (rev < CommonDef.GetFWRevChange(RevChange.NEWTESTHEDD))
            {
                len_send = 67;
                msg_ver = PayloadVerMan.MODDATA_IN_BLOCK;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 111;
                msg_ver = PayloadVerMan.MODDATA_IN_BLOCK;
            }
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_STARTTEST;
            // In both legacy sizes, input pins start at byte 3 and output pins at byte 35, one
            // 6-bit pin per byte.
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                // When either pin list is null, only 0x80 is written in byte 3, and the pair count
                // in byte 2 stays zero.
                if (pin_in == null || pin_out == null)
                {
                    send_data[3] = 0x80;
                }
                else
                {
                    // Only as many pairs as the shorter list are sent. t must not exceed 32,
                    // because the output block ends at index 66.
                    int t = Math.Min(pin_in.Count, pin_out.Count);
                    send_data[2] = (byte)t;
                    for (int i = 0; i < t; ++i)
                    {
                        send_data[3 + i] = (byte)(pin_in[i] & 0x3f);
                        send_data[35 + i] = (byte)(pin_out[i] & 0x3f);
                    }
                    // Unused slots up to 32 are padded with 0x3f, the all-ones 6-bit value.
                    for (int i = t; i < 32; ++i)
                    {
                        send_data[3 + i] = 0x3f;
                        send_data[35 + i] = 0x3f;
                    }
                    // Pins are masked to 6 bits, so the flags ride on bit 6 of the first two input
                    // pin bytes. Byte 3 marks that a level follows and byte 4 marks dB output.
                    // Firmware older than NEWTESTHEDD never gets these flags or the level.
                    if (rev >= CommonDef.GetFWRevChange(RevChange.NEWTESTHEDD))
                    {
                        if (outlevel != null)
                        {
                            send_data[3] += (byte)0x40;
                            // The level arrives in dB and is sent as a linear amplitude
                            // 10^(dB/20), so -6 dB becomes about 0.501. The value is stored as a
                            // float at 67..70, which fits only in the 111-byte layout.
                            float v = (float)Math.Pow(10, (double)outlevel / 20);
                            byte[] bytes = BitConverter.GetBytes(v);
                            Array.Copy(bytes, 0, send_data, 67, 4);
                        }
                        if (bOutLvl_dB)
                            send_data[4] += 0x40;
                    }
                }
            }
            else
            {
                // The HLMSG layout puts the id at 2..5, the pair count at 13, the flags at 14 and
                // the level at 15..18. It then has 32 16-bit input pins at 19..82 and 32 16-bit
                // output pins at 83..146.
                byte[] bytes = BitConverter.GetBytes(idMsg);
                Array.Copy(bytes, 0, send_data, 2, 4);
                if (pin_in == null || pin_out == null)
                {
                    // With a null list only bit 7 of the flag byte is set, and the count stays
                    // zero.
                    send_data[14] = 0x80;
                }
                else
                {
                    int t = Math.Min(pin_in.Count, pin_out.Count);
                    send_data[13] = (byte)t;
                    // The loop ends at 2*2*32 + 19 = 147, so bytes 19..146 become 0xff and every
                    // unused slot reads as 0xffff.
                    for (int i = 19; i < 2 * 2 * 32 + 19; ++i)
                        send_data[i] = (byte)0xff;
                    for (int i = 0; i < t; ++i)
                    {
                        // Pins are sent as 16-bit values with no 6-bit mask, and pair i uses
                        // offsets 19 + 2i and 83 + 2i.
                        bytes = BitConverter.GetBytes((short)pin_in[i]);
                        Array.Copy(bytes, 0, send_data, 19 + 2 * i, 2);
                        bytes = BitConverter.GetBytes((short)pin_out[i]);
                        Array.Copy(bytes, 0, send_data, 19 + 32 * 2 + 2 * i, 2);
                    }
                    // Bit 6 of byte 14 marks that a level is present, using the same dB-to-linear
                    // conversion as the legacy branch.
                    if (outlevel != null)
                    {
                        send_data[14] += (byte)0x40;
                        float v = (float)Math.Pow(10, (double)outlevel / 20);
                        bytes = BitConverter.GetBytes(v);
                        Array.Copy(bytes, 0, send_data, 15, 4);
                    }
                    // In this layout the dB flag is bit 5 of byte 14, not bit 6 of byte 4 as in
                    // the legacy layout.
                    if (bOutLvl_dB)
                        send_data[14] += (byte)0x20;
                }
            }
            return ErrorLog.None;
        }

        // get auto test report
        public static ErrorLog Create_GetTestReport(int iPath, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_GET_REPORTTEST;
            len_rcvd = LenRcvd.DEVICE_ACK_REPORTTEST;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_GET_REPORTTEST;
            // The path index is cut to 6 bits.
            send_data[2] = (byte)(iPath & 0x3f);
            return ErrorLog.None;
        }

        // start GPIO Test
        public static ErrorLog Create_StartGPIOTest(uint rev, List<int> pin_in, List<int> pin_out, int[] fixed_val, int fixed_time, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_GPIOTEST;
            len_rcvd = LenRcvd.DEVICE_ACK_GPIOTEST;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_GPIOTEST;
            // All 32 input and output slots start at 0x3f. Only the listed pins overwrite them, so
            // the rest read as unused.
            for (int i = 0; i < 32; ++i)
            {
                send_data[3 + i] = 0x3f;
                send_data[35 + i] = 0x3f;
            }
            if (pin_in != null)
            {
                // Byte 2 takes the input count first. When pin_out is not null, its count
                // overwrites byte 2, so the output count wins when both lists are given.
                send_data[2] = (byte)pin_in.Count;
                for (int i = 0; i < pin_in.Count; ++i)
                {
                    send_data[3 + i] = (byte)(pin_in[i] & 0x3f);
                }
            }
            if (pin_out != null)
            {
                send_data[2] = (byte)pin_out.Count;
                for (int i = 0; i < pin_out.Count; ++i)
                {
                    send_data[35 + i] = (byte)(pin_out[i] & 0x3f);
                }
            }
            // From the FIXEDGPO revision on, and only when both fixed_val and pin_out are given,
            // bit 6 of byte 35 marks fixed output values.
            if (rev >= CommonDef.GetFWRevChange(RevChange.FIXEDGPO))
            {
                if (fixed_val != null && pin_out != null)
                {
                    send_data[35] += 0x40;
                    // The value bitmap at 67..70 is indexed by pin number, not list position: pin
                    // 10 sets bit 2 of byte 68. fixed_val[i] belongs to pin_out[i] and needs at
                    // least as many entries as pin_out.
                    for (int i = 0; i < pin_out.Count; ++i)
                    {
                        int id = pin_out[i];
                        int idx = id / 8;
                        int bit = id % 8;
                        send_data[67 + idx] += (byte)((fixed_val[i] & 1) << bit);
                    }
                    // The time is sent in units of 100 with integer truncation: 1550 becomes 15.
                    send_data[71] = (byte)(fixed_time / 100);
                }
            }
            return ErrorLog.None;
        }

        // start LED & GPIO combined test
        public static ErrorLog Create_StartLEDwGPIOTest(int time, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // This reuses the GPIO test opcode and length. Pin counts and pin slots stay zero, not
            // 0x3f.
            len_send = LenSend.DEVICE_SET_GPIOTEST;
            len_rcvd = LenRcvd.DEVICE_ACK_GPIOTEST;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_GPIOTEST;
            // Bit 6 of byte 35 is the same fixed-value flag that the GPIO test uses. Bytes 67 and
            // 68 fall in its fixed-value bitmap.
            send_data[35] = 0x40;
            send_data[67] = 103;
            send_data[68] = 1;
            // The time is divided by 100.0 and the cast truncates: 2550 becomes 25.
            send_data[71] = (byte)(time / 100.0);
            return ErrorLog.None;
        }

        // start amplifier mode test
        public static ErrorLog Create_StartAmpliModeTest(List<int> pin_out, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_AMPLIMODETEST;
            len_rcvd = LenRcvd.DEVICE_ACK_AMPLIMODETEST;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_AMPLIMODETEST;
            // pin_out is read without a null check, and byte 2 takes its count.
            int t = pin_out.Count;
            send_data[2] = (byte)t;
            for (int i = 0; i < t; ++i)
            {
                send_data[3 + i] = (byte)(pin_out[i] & 0x3f);
            }
            // Slots after the listed pins, up to 32, are padded with 0x3f. More than 32 pins would
            // write past the slot block.
            for (int i = t; i < 32; ++i)
            {
                send_data[3 + i] = 0x3f;
            }
            return ErrorLog.None;
        }

        // start Auto power on test
        public static ErrorLog Create_StartAutoPowerOn(bool bStartTest, bool bAutoRestart, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_AUTOPOWERONTEST;
            len_rcvd = LenRcvd.DEVICE_ACK_AUTOPOWERONTEST;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_AUTOPOWERONTEST;
            // Bit 0 starts the test.
            send_data[2] = (byte)(bStartTest ? 1 : 0);
            // Bit 1 is set when auto restart is not wanted, so bStartTest true with bAutoRestart
            // true gives 1.
            send_data[2] += (byte)((bAutoRestart ? 0 : 1) << 1);
            return ErrorLog.None;
        }


        // start Peak evaluation
        public static ErrorLog Create_StartPeakEval(bool bStart, bool bReset, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_PEAKEVALTEST;
            len_rcvd = LenRcvd.DEVICE_ACK_PEAKEVALTEST;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_PEAKEVALTEST;
            // Bit 0 requests a reset and bit 1 a start, so both together give 3.
            send_data[2] = (byte)(bReset ? 1 : 0);
            send_data[2] += (byte)((bStart ? 1 : 0) << 1);
            return ErrorLog.None;
        }

        // start potentiometer test
        public static ErrorLog Create_StartPotentiometerTest(bool bStartTest, bool bStopTest, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_POTENTIOMETERTEST;
            len_rcvd = LenRcvd.DEVICE_ACK_POTENTIOMETERTEST;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_POTENTIOMETERTEST;
            // Bit 0 starts the test and bit 1 stops it.
            send_data[2] = (byte)(bStartTest ? 1 : 0);
            send_data[2] += (byte)((bStopTest ? 1 : 0) << 1);
            return ErrorLog.None;
        }

        // fixed GPO state
        public static ErrorLog Create_SendGPOFixedState(ProtocolTypeMan protocol, int[] state, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_GPOFIXED;
            len_rcvd = protocol == ProtocolTypeMan.HLMSG ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_GPOFIXED;
            // At most 32 states are sent, as a 4-byte bitmap at 2..5 that uses each state's low
            // bit. For example, {1,0,1} gives byte 2 = 5.
            int len = Math.Min(state.Length, 32);
            for (int j = 0; j < len; ++j)
            {
                int b1 = j / 8;
                int b2 = j % 8;
                send_data[2 + b1] += (byte)((state[j] & 0x1) << b2);
            };
            return ErrorLog.None;
        }

        // save device data in external end server log
        public static ErrorLog Create_SendSWLog(ProtocolTypeMan protocol, int logid, byte[] logdata, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_SWLOG;
            len_rcvd = protocol == ProtocolTypeMan.HLMSG ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_SWLOG;
            // Only the low byte of the log id is kept.
            send_data[2] = (byte)(logid & 0xff);
            if (logdata != null)
            {
                // Up to 8 bytes of log data go to 3..10. Shorter data leaves the rest zero and
                // longer data is cut. Null data sends only the id.
                int numdata = Math.Min(logdata.Length, 8);
                Array.Copy(logdata, 0, send_data, 3, numdata);
            }
            return ErrorLog.None;
        }

        // start IO startup eval
        public static ErrorLog Create_StartIODiagnostics(ProtocolTypeMan protocol, uint rev, int idMsg, bool bStart, int dir1, int ch1, bool bUse2, int dir2, int ch2, int nSamples, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.MODDATA_PER_CHANNEL;

            len_send = LenSend.DEVICE_SET_STARTDIAGNOSTICS;
            len_rcvd = protocol == ProtocolTypeMan.HLMSG ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            // Firmware older than HLMSG gets a 21-byte block-form request.
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 21;
                msg_ver = PayloadVerMan.MODDATA_IN_BLOCK;
            }
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_STARTDIAGNOSTICS;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                // Byte 2 holds bit 7 = start, bit 6 = direction 1 and the low 6 bits = channel 1.
                // For example, start with dir1 = 1 and ch1 = 5 gives 0xC5.
                send_data[2] = (byte)(bStart ? 0x80 : 0);
                send_data[2] += (byte)((dir1 & 0x1) << 6);
                send_data[2] += (byte)(ch1 & 0x3f);
                // Byte 3 packs the second path the same way, with bit 7 marking that it is used.
                send_data[3] = (byte)(bUse2 ? 0x80 : 0);
                send_data[3] += (byte)((dir2 & 0x1) << 6);
                send_data[3] += (byte)(ch2 & 0x3f);
                // The sample count fills bytes 4..7.
                byte[] bytes = BitConverter.GetBytes(nSamples);
                Array.Copy(bytes, 0, send_data, 4, 4);
            }
            else
            {
                // The HLMSG layout puts the id at 2..5, 16-bit channels at 7..8 and 9..10, the
                // flag byte at 13 and the sample count at 14..17. Bytes 6, 11 and 12 stay zero.
                byte[] bytes = BitConverter.GetBytes(idMsg);
                Array.Copy(bytes, 0, send_data, 2, 4);
                bytes = BitConverter.GetBytes((short)ch1);
                Array.Copy(bytes, 0, send_data, 2 + 5, 2);
                bytes = BitConverter.GetBytes((short)ch2);
                Array.Copy(bytes, 0, send_data, 2 + 7, 2);
                // The flag byte holds bit 0 = start, bit 1 = second path used, bit 2 = direction 1
                // and bit 3 = direction 2.
                send_data[13] += (byte)(bStart ? 1 : 0);
                send_data[13] += (byte)((bUse2 ? 1 : 0) << 1);
                send_data[13] += (byte)((dir1 & 0x1) << 2);
                send_data[13] += (byte)((dir2 & 0x1) << 3);
                bytes = BitConverter.GetBytes(nSamples);
                Array.Copy(bytes, 0, send_data, 2 + 12, 4);
            }
            return ErrorLog.None;
        }


        // get IO startup eval data
        public static ErrorLog Create_GetDiagnosticsRec(int track_idx, int rec_idx, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_GET_DIAGNOSTICSREC;
            len_rcvd = LenRcvd.DEVICE_ACK_DIAGNOSTICSREC;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_GET_DIAGNOSTICSREC;
            // Only the low bit of the track index is sent, followed by the record index at 3..6.
            send_data[2] = (byte)(track_idx & 1);
            byte[] bytes = BitConverter.GetBytes(rec_idx);
            Array.Copy(bytes, 0, send_data, 3, 4);
            // Byte 7 is always set to 58.
            send_data[7] = 58;
            return ErrorLog.None;
        }

        // get Performance Monitoring data
        public static ErrorLog Create_GetStatistics(uint rev, int idx_ses, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_GET_STATISTICS;
            len_rcvd = LenRcvd.DEVICE_ACK_STATISTICS;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_GET_STATISTICS;
            // From the PERCEPT_PERCHANNELPROC revision on, a 16-bit session index fills bytes
            // 2..3. Older firmware gets those bytes as zero.
            if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPT_PERCHANNELPROC))
            {
                byte[] bytes = BitConverter.GetBytes((short)idx_ses);
                Array.Copy(bytes, 0, send_data, 2, 2);
            }
            return ErrorLog.None;
        }

        // resets stats data
        public static ErrorLog Create_ResetStatistics(ProtocolTypeMan protocol, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_RESETSTATISTICS;
            len_rcvd = protocol == ProtocolTypeMan.HLMSG ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            // The opcode goes straight into byte 0 with no secondary-set prefix.
            send_data[0] = DevOpcode.DEVICE_SET_RESETSTATISTICS;
            return ErrorLog.None;
        }

        // send debug data
        public static ErrorLog Create_SendDebugData(ProtocolTypeMan protocol, byte[] data, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_DEBUGDATA;
            len_rcvd = protocol == ProtocolTypeMan.HLMSG ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_DEBUGDATA;
            // All of data is copied from byte 2 on, so it must fit in len_send - 2 bytes; a longer
            // or null array makes the call fail.
            Array.Copy(data, 0, send_data, 2, data.Length);
            return ErrorLog.None;
        }
    }
}
