/*
 * Builds outgoing command frames for a device: acoustic identification starts, impulse-response
 * fetches, phase checks, fan speeds, wizard identification data, source selection, GPIO settings
 * and a change-table query. Each method allocates a fresh send_data buffer, writes the opcode
 * bytes and fields at fixed offsets, and reports the frame length and expected reply length
 * through ref parameters. Where a firmware revision is passed, it is compared against thresholds
 * from CommonDef.GetFWRevChange to pick an older compact layout (msg_ver LL) or a newer layout
 * (msg_ver HL) with a 4-byte message id at offset 2. Every method returns ErrorLog.NO_ERROR; the
 * caller sends the buffer and reads len_rcvd bytes back.
 */
using System;
using System.Collections.Generic;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    public partial class MsgFactory
    {
        /// <summary>
        /// Frames the start of an automatic EQ identification sweep. Firmware below HLMSG gets a
        /// 30-byte or 81-byte LL frame whose optional fields are gated by further revision checks.
        /// Newer firmware gets the HL layout, which lists output pins as 2-byte slots. Decibel
        /// inputs (level, thMic, thNoisyEnv) are sent as linear gains of 10^(dB/20), so -6 dB
        /// becomes about 0.501.
        /// </summary>
        public static ErrorLog Create_SendAEQIdentificationStart(ProtocolTypeMan protocol, uint rev, int idMsg,
            bool bUseXO, bool bUsePerceptGain, ZonePresetParams zone_param, float sweep_freq_low, 
            float sweep_freq_high, int sweep_len, float? level, 
            bool bLevelCheck, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            len_send = LenSend.IDENT_SEND_AEQSTART;
            // The reply is a plain acknowledgement; only its size depends on the transport
            // protocol.
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            msg_ver = PayloadVerMan.HL;
            // The oldest firmware, below IDENT_NEWPARAM, takes only 30 bytes, so byte 30 and the
            // level gain at 31..34 must stay unwritten for it.
            if (rev < CommonDef.GetFWRevChange(RevChange.IDENT_NEWPARAM))
            {
                len_send = 30;
                msg_ver = PayloadVerMan.LL;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 81;
                msg_ver = PayloadVerMan.LL;
            }
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.IDENT_SEND_AEQSTART;

            byte[] val;
            float valf;
            // An index of 128 or more is brought back into range by subtracting 128; for example,
            // 130 becomes 2.
            int mic_idx = zone_param.mic_idx >= 128 ? zone_param.mic_idx - 128 : zone_param.mic_idx;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                mic_idx %= CommonDef.NUMCHDSP_MAX;
                // Byte 1 packs bit 4 for the mic check, bit 5 for the noisy-environment check and
                // the mic index in bits 0..3. Bit 6 (XO) and bit 7 (level present) may be added
                // below.
                send_data[1] = Convert.ToByte(((zone_param.bCheckNoisyEnv ? 1 : 0) << 5) + (((zone_param.bCheckMic ? 1 : 0) & 0x01) << 4) + (mic_idx & 0xf));

                if(rev >= CommonDef.GetFWRevChange(RevChange.IDENT_LOADFROMBOARD))
                    send_data[1] += Convert.ToByte((bUseXO ? 1 : 0) << 6);
                if (rev >= CommonDef.GetFWRevChange(RevChange.IDENT_NEWPARAM))
                {
                    send_data[30] += Convert.ToByte(bUseXO ? 1 : 0);
                    if(rev >= CommonDef.GetFWRevChange(RevChange.PERCEPT_SUBSWEEP))
                        send_data[30] += Convert.ToByte((bUsePerceptGain ? 1 : 0) << 2);

                    // Only a non-null negative level sets bit 7 and writes its linear gain; null,
                    // zero or positive levels leave the flag clear and bytes 31..34 zero.
                    if (level != null && level < 0)
                    {
                        send_data[1] += 0x80;
                        valf = (float)Math.Pow(10, (double)level / 20);
                        val = BitConverter.GetBytes(valf);
                        Array.Copy(val, 0, send_data, 31, 4);
                    }
                }
                if (rev >= CommonDef.GetFWRevChange(RevChange.IRperLEVELCHECK))
                {
                    // Byte 30 collects bit 0 for XO, bit 2 for perceptual gain, bit 4 for the
                    // level check and bits 5..6 for the sweep-length code.
                    send_data[30] += (byte)(bLevelCheck ? 16 : 0);
                }

                // Output pins become bitmasks in three 4-byte groups chosen by GetPerceptSide:
                // side 2 at bytes 10..13, side 1 at 6..9, anything else at 2..5. The pin index
                // divided by NUMCHDSP_MAX picks the byte in the group, and the remainder picks the
                // bit. Bits are added, not OR-ed, so each pin should appear only once.
                foreach (OutputZonePresetParams ped in zone_param.output_list)
                {
                    int pin_idx = ped.pin_idx;
                    int out_lv = pin_idx / CommonDef.NUMCHDSP_MAX;
                    int out_ch = pin_idx % CommonDef.NUMCHDSP_MAX;
                    int outside = Utility.GetPerceptSide(ped.type, ped.xotype, true);
                    if (outside == 2)
                        send_data[10 + out_lv] += (byte)(1 << out_ch);
                    else if (outside == 1)
                        send_data[6 + out_lv] += (byte)(1 << out_ch);
                    else
                        send_data[2 + out_lv] += (byte)(1 << out_ch);

                    // Replay pins are classified with the parent output's type and xotype, so they
                    // always land in the same group as that output.
                    foreach (int other_idx in ped.replay_list)
                    {
                        pin_idx = other_idx;
                        out_lv = pin_idx / CommonDef.NUMCHDSP_MAX;
                        out_ch = pin_idx % CommonDef.NUMCHDSP_MAX;
                        outside = Utility.GetPerceptSide(ped.type, ped.xotype, true);
                        if (outside == 2)
                            send_data[10 + out_lv] += (byte)(1 << out_ch);
                        else if (outside == 1)
                            send_data[6 + out_lv] += (byte)(1 << out_ch);
                        else
                            send_data[2 + out_lv] += (byte)(1 << out_ch);
                    }
                }

                val = BitConverter.GetBytes(sweep_freq_low);
                Array.Copy(val, 0, send_data, 14, 4);
                val = BitConverter.GetBytes(sweep_freq_high);
                Array.Copy(val, 0, send_data, 18, 4);
                valf = (float)Math.Pow(10, (double)zone_param.thMic / 20);
                val = BitConverter.GetBytes(valf);
                Array.Copy(val, 0, send_data, 22, 4);
                valf = (float)Math.Pow(10, (double)zone_param.thNoisyEnv / 20);
                val = BitConverter.GetBytes(valf);
                Array.Copy(val, 0, send_data, 26, 4);

                // Sweep lengths map to a 2-bit code: 4096→1, 8192→2, 16384→0, 32768→3. Any other
                // length leaves the code 0, the same as 16384.
                if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPT_SUBSWEEP))
                {
                    int len = 0;
                    switch (sweep_len)
                    {
                        case 4096  : len = 1; break;
                        case 8192  : len = 2; break;
                        case 16384 : len = 0; break;
                        case 32768 : len = 3; break;
                    }
                    send_data[30] += (byte)(len << 5);
                }
            }
            else
            {
                // HL layout: message id at 2..5, the unreduced mic index as a 16-bit value at
                // 7..8, flag byte 13 with the same bit meanings as LL byte 1, and the same float
                // and byte-30 fields as LL.
                val = BitConverter.GetBytes(idMsg);
                Array.Copy(val, 0, send_data, 2, 4);
                val = BitConverter.GetBytes((short)mic_idx);
                Array.Copy(val, 0, send_data, 7, 2);
                send_data[13] = (byte)((zone_param.bCheckNoisyEnv ? 1 : 0) << 5);
                send_data[13] += (byte)(((zone_param.bCheckMic ? 1 : 0) & 0x01) << 4);
                send_data[13] += (byte)((bUseXO ? 1 : 0) << 6);
                send_data[13] += (byte)((level != null && level < 0) ? 0x80 : 0);
                val = BitConverter.GetBytes(sweep_freq_low);
                Array.Copy(val, 0, send_data, 14, 4);
                val = BitConverter.GetBytes(sweep_freq_high);
                Array.Copy(val, 0, send_data, 18, 4);
                valf = (float)Math.Pow(10, (double)zone_param.thMic / 20);
                val = BitConverter.GetBytes(valf);
                Array.Copy(val, 0, send_data, 22, 4);
                valf = (float)Math.Pow(10, (double)zone_param.thNoisyEnv / 20);
                val = BitConverter.GetBytes(valf);
                Array.Copy(val, 0, send_data, 26, 4);
                send_data[30] += (byte)((bUseXO ? 1 : 0));
                send_data[30] += (byte)((bUsePerceptGain ? 1 : 0) << 2);
                send_data[30] += (byte)((bLevelCheck ? 1 : 0) << 4);
                int len = 0;
                switch (sweep_len)
                {
                    case 4096: len = 1; break;
                    case 8192: len = 2; break;
                    case 16384: len = 0; break;
                    case 32768: len = 3; break;
                }
                send_data[30] += (byte)(len << 5);
                if (level != null && level < 0)
                {
                    valf = (float)Math.Pow(10, (double)level / 20);
                    val = BitConverter.GetBytes(valf);
                    Array.Copy(val, 0, send_data, 31, 4);
                }
                // Bytes 37..548 start as 0xFF, so every unused 2-byte pin slot reads 0xFFFF. The
                // buffer from LenSend.IDENT_SEND_AEQSTART must be at least 549 bytes long.
                for (int i = 37; i < 549; i++)
                    send_data[i] = 0xFF;
                // Separate running counters fill three slot arrays: other outputs from byte 37,
                // side-1 outputs from byte 101 and side-2 outputs from byte 165. The counters keep
                // going across outputs and their replay lists; for example, the third side-1 pin
                // goes to bytes 105..106.
                int nMicCh = 0;
                int nXOCh = 0;
                int nOtherCh = 0;
                foreach (OutputZonePresetParams ped in zone_param.output_list)
                {
                    int idx = 0;
                    int outside = Utility.GetPerceptSide(ped.type, ped.xotype, true);
                    if (outside == 2)
                    {
                        idx = 165 + 2 * nMicCh;
                        nMicCh++;
                    }
                    else if (outside == 1)
                    {
                        idx = 101 + 2 * nXOCh;
                        nXOCh++;
                    }
                    else
                    {
                        idx = 37 + 2 * nOtherCh;
                        nOtherCh++;
                    }
                    val = BitConverter.GetBytes((short)ped.pin_idx);
                    Array.Copy(val, 0, send_data, idx, 2);
                    foreach (int replay_idx in ped.replay_list)
                    {
                        outside = Utility.GetPerceptSide(ped.type, ped.xotype, true);
                        if (outside == 2)
                        {
                            idx = 165 + 2 * nMicCh;
                            nMicCh++;
                        }
                        else if (outside == 1)
                        {
                            idx = 101 + 2 * nXOCh;
                            nXOCh++;
                        }
                        else
                        {
                            idx = 37 + 2 * nOtherCh;
                            nOtherCh++;
                        }
                        val = BitConverter.GetBytes((short)replay_idx);
                        Array.Copy(val, 0, send_data, idx, 2);
                    }
                }
            }

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Frames the noise-measurement identification start, which has a single layout. The mic
        /// index and flags are packed into byte 1 as in the LL AEQ frame. The sweep bounds follow
        /// at 2..9 and the mic and noisy-environment thresholds, as linear gains, at 10..17.
        /// </summary>
        public static ErrorLog Create_SendNMIdentificationStart(ProtocolTypeMan protocol, uint rev, bool bUseXO, ZonePresetParams zone_param, 
            float sweep_freq_low, float sweep_freq_high, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.IDENT_SEND_NMSTART;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.IDENT_SEND_NMSTART;
            int mic_idx = zone_param.mic_idx >= 128 ? zone_param.mic_idx - 128 : zone_param.mic_idx;
            // The index is reduced modulo NUMCHDSP_MAX, and then only its low 4 bits fit in byte
            // 1.
            mic_idx %= CommonDef.NUMCHDSP_MAX;
            send_data[1] = Convert.ToByte(((zone_param.bCheckNoisyEnv ? 1 : 0) << 5) + (((zone_param.bCheckMic ? 1 : 0) & 0x01) << 4) + (mic_idx & 0xf));
            if (rev >= CommonDef.GetFWRevChange(RevChange.IDENT_LOADFROMBOARD))
                send_data[1] += Convert.ToByte((bUseXO ? 1 : 0) << 6);

            byte[] freqvalL = BitConverter.GetBytes(sweep_freq_low);
            Array.Copy(freqvalL, 0, send_data, 2, 4);
            byte[] freqvalH = BitConverter.GetBytes(sweep_freq_high);
            Array.Copy(freqvalH, 0, send_data, 6, 4);

            float valf = (float)Math.Pow(10, (double)zone_param.thMic / 20);
            byte[] val;
            val = BitConverter.GetBytes(valf);
            Array.Copy(val, 0, send_data, 10, 4);

            valf = (float)Math.Pow(10, (double)zone_param.thNoisyEnv / 20);
            val = BitConverter.GetBytes(valf);
            Array.Copy(val, 0, send_data, 14, 4);

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Requests one package of an identified impulse response for a side in the LL format.
        /// Firmware below IDENT_GETIRINFO replies with 4098 bytes instead of LenRcvd.IDENT_ACK_IR.
        /// The side keeps only its low 4 bits, and ipkg is truncated to a byte, so 300 is sent as
        /// 44.
        /// </summary>
        public static ErrorLog Create_GetAEqIdentIR(uint rev, int side, int ipkg, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.IDENT_GET_IR;
            len_rcvd = LenRcvd.IDENT_ACK_IR;

            if (rev < CommonDef.GetFWRevChange(RevChange.IDENT_GETIRINFO))
                len_rcvd = 4098;

            send_data = new byte[len_send];

            send_data[0] = DevOpcode.IDENT_GET_IR;
            send_data[1] = (byte)((int)side & 0xf);
            send_data[2] = (byte)ipkg;

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// HL variant of the impulse-response request: the message id goes at 2..5, the side at
        /// byte 10 and the package number at byte 11. The rev argument does not change the frame.
        /// </summary>
        public static ErrorLog Create_GetAEqIdentIR_HL(uint rev, int idMsg, int side, int ipkg, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.IDENT_GET_IR_HL;
            len_rcvd = LenRcvd.IDENT_ACK_IR_HL;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IDENT_GET_IR;
            byte[] val = BitConverter.GetBytes(idMsg);
            Array.Copy(val, 0, send_data, 2, 4);
            send_data[10] = (byte)((int)side & 0xf);
            send_data[11] = (byte)ipkg;

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Frames a phase-check start or stop as a secondary command (bytes 0 and 1 are both
        /// opcodes). The gain is in dB and is sent as the linear factor 10^(gain/20). Firmware
        /// below HLMSG gets a 21-byte LL frame; newer firmware gets the HL layout with 2-byte
        /// output slots.
        /// </summary>
        public static ErrorLog Create_SendPhaseCheckStart(ProtocolTypeMan protocol, uint rev, int idMsg, bool bStart, bool bEnableEval, bool bEnableMicCheck, 
            int mic_idx, List<int> outlist, double gain, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            len_send = LenSend.IDENT_SEND_PHASECHECKSTART;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            msg_ver = PayloadVerMan.HL;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 21;
                msg_ver = PayloadVerMan.LL;
            }
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.IDENT_SEND_PHASECHECKSTART;

            if (mic_idx >= 128) mic_idx -= 128;

            byte[] val;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                mic_idx %= CommonDef.NUMCHDSP_MAX;
                // Byte 2 holds the mic index in bits 0..5 and the mode in bits 6..7: 0x40 starts
                // with evaluation, 0x00 starts without it, and 0xC0 stops regardless of
                // bEnableEval.
                send_data[2] = (byte)(mic_idx & 0x3f);
                if (bStart)
                {
                    if (bEnableEval) send_data[2] += 0x40;
                    else send_data[2] += 0x00;
                }
                else
                    send_data[2] += 0xc0;
                // Outputs form a bitmask from byte 3: the pin divided by NUMCHDSP_MAX selects the
                // byte, and the remainder selects the bit.
                foreach (int pin_idx in outlist)
                {
                    int out_lv = pin_idx / CommonDef.NUMCHDSP_MAX;
                    int out_ch = pin_idx % CommonDef.NUMCHDSP_MAX;
                    send_data[3 + out_lv] += (byte)(1 << out_ch);
                }
                float valf = (float)Math.Pow(10, (double)gain / 20);
                val = BitConverter.GetBytes(valf);
                Array.Copy(val, 0, send_data, 7, 4);
                // The mic-check byte is inverted: 0 means the check is enabled and 1 means it is
                // disabled.
                send_data[11] = (byte)(bEnableMicCheck ? 0x00 : 0x01);
            }
            else
            {
                val = BitConverter.GetBytes(idMsg);
                Array.Copy(val, 0, send_data, 2, 4);
                // Unlike the LL branch, the mic index is not reduced modulo NUMCHDSP_MAX here.
                val = BitConverter.GetBytes((short)mic_idx);
                Array.Copy(val, 0, send_data, 7, 2);
                if (bStart)
                {
                    if (bEnableEval) send_data[13] += 0x40;
                    else send_data[13] += 0x00;
                }
                else
                    send_data[13] += 0xc0;
                float valf = (float)Math.Pow(10, (double)gain / 20);
                val = BitConverter.GetBytes(valf);
                Array.Copy(val, 0, send_data, 14, 4);
                send_data[18] += (byte)(bEnableMicCheck ? 0x00 : 0x01);

                // At most NUMCHDSP_MAX_HL outputs are written as 16-bit pins from byte 19, and any
                // extra entries are dropped. The remaining slots are set to 0xFFFF, so an empty
                // list sends every slot as 0xFFFF.
                int max_len = Math.Min(CommonDef.NUMCHDSP_MAX_HL, outlist.Count);
                for (int tk = 0; tk < max_len; tk++)
                {
                    val = BitConverter.GetBytes((short)outlist[tk]);
                    Array.Copy(val, 0, send_data, 19 + 2 * tk, 2);
                }
                for (int tk = max_len; tk < CommonDef.NUMCHDSP_MAX_HL; tk++)
                {
                    send_data[19 + 2 * tk] = 0xFF;
                    send_data[19 + 2 * tk + 1] = 0xFF;
                }
            } 
            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Sends up to eight fan values; entries past the eighth are ignored. A value of 0xFF sets
        /// that fan's bit in the mask at byte 2 and leaves its value byte zero. Other values go to
        /// byte 3+index. For example, {50, 0xFF} gives byte 2 = 0x02, byte 3 = 50 and byte 4 = 0.
        /// </summary>
        public static ErrorLog Create_SendFanValue(ProtocolTypeMan protocol, byte[] fanval, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_FANSPEED;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_FANSPEED;
            int len = Math.Min(8, fanval.Length);
            for (int ti = 0; ti < len; ti++)
            {
                if (fanval[ti] == 0xFF)
                    send_data[2] += (byte)(1 << ti);
                else
                    send_data[3 + ti] = fanval[ti];
            }

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Builds a request for the stored wizard identification parameters; it carries only the
        /// opcode.
        /// </summary>
        public static ErrorLog Create_GetWizardIdentParams(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEPRECATED_GET_IDENTINFO;
            len_rcvd = LenRcvd.DEPRECATED_ACK_IDENTINFO;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.DEPRECATED_GET_IDENTINFO;

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Writes wizard identification parameters. The frame is first filled from param.rawdata,
        /// so bytes not set below keep their raw values, such as 13..16 and 117..132. The named
        /// fields are then written over it. The pin, zone and side arrays are read at indices
        /// 0..15, so each must hold at least 16 entries.
        /// </summary>
        public static ErrorLog Create_SetWizardIdentParams(ProtocolTypeMan protocol, WizardData param, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEPRECATED_SET_IDENTINFO;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];

            Array.Copy(param.rawdata, send_data, Math.Min(param.rawdata.Length, send_data.Length));


            send_data[0] = DevOpcode.DEPRECATED_SET_IDENTINFO;
            send_data[3] = (byte)param.mic_idx;
            // A fixed 32-bit value, 629, is written at bytes 4..7 no matter what param contains.
            uint wVer = 629;
            byte[] val = BitConverter.GetBytes(wVer);
            Array.Copy(val, 0, send_data, 4, 4);
            send_data[8] = (byte)param.nzone;
            val = BitConverter.GetBytes((float)param.SNR);
            Array.Copy(val, 0, send_data, 9, 4);
            val = BitConverter.GetBytes((float)param.gainmax);
            Array.Copy(val, 0, send_data, 17, 4);

            int idx = 0;
            // Each input takes two bytes, stored in order at 21..52; each value is truncated to a
            // byte.
            for (int ti = 0; ti < 16; ti++)
            {
                send_data[21 + idx++] = (byte)param.pinin_idx[ti][0];
                send_data[21 + idx++] = (byte)param.pinin_idx[ti][1];
            }
            for (int ti = 0; ti < 16; ti++)
                send_data[53 + ti] = (byte)param.pinout_idx[ti];
            for (int ti = 0; ti < 16; ti++)
                send_data[69 + ti] = (byte)param.inmod_info_zone[ti];
            for (int ti = 0; ti < 16; ti++)
            {
                // Byte 85+ti packs zone[ti][0] in the low nibble and zone[ti][1] in the high
                // nibble. The third zone value gets its own byte at 101+ti.
                send_data[85 + ti] = (byte)((param.zone[ti][0] & 0x0f) + ((param.zone[ti][1] & 0x0f) << 4));
                send_data[101 + ti] = (byte)param.zone[ti][2];
            }
            send_data[133] = (byte)param.nm_id_zone;

            // Bit 0 carries the noisy-environment check and bit 1 the mic check; this replaces
            // whatever rawdata held at byte 134.
            send_data[134] = (byte)(((param.bCheckNoisyEnv ? 1 : 0) & 0x01) + (((param.bCheckMic ? 1 : 0) & 0x01) << 1));

            // Side values are packed two per byte from byte 135: even indices go in the low nibble
            // and odd indices in the high nibble. For example, ti = 3 shifts by 4 into byte 136.
            // The nibbles are added onto the bytes already copied from rawdata.
            for(int ti = 0; ti < 16; ti++)
            {
                int nIdx = ti / 2;
                int nRem = ti % 2;
                send_data[135 + nIdx] += (byte)(param.inmod_info_side[ti] << (4 * nRem));
            }

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Requests the selected sources. LL firmware gets a 17-byte frame with only the two
        /// opcodes and a 130-byte reply. HL firmware also sends the message id and the first zone
        /// and source indices as 16-bit values at 7..8 and 10..11. lv is not written into either
        /// frame.
        /// </summary>
        public static ErrorLog Create_GetSelSources(uint rev, int idMsg, int lv, int first_idx_zone, int first_idx_src, ref byte[] send_data, 
            ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.HL;

            len_send = LenSend.SOURCE_GET_SELSOURCE;
            len_rcvd = LenRcvd.SOURCE_ACK_SELSOURCE;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                msg_ver = PayloadVerMan.LL;
                len_send = 17;
                len_rcvd = 130;
            }
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.SOURCE_GET_SELSOURCE;
            if (rev >= CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                byte[] val = BitConverter.GetBytes(idMsg);
                Array.Copy(val, 0, send_data, 2, 4);
                val = BitConverter.GetBytes((short)first_idx_zone);
                Array.Copy(val, 0, send_data, 7, 2);
                val = BitConverter.GetBytes((short)first_idx_src);
                Array.Copy(val, 0, send_data, 10, 2);
            }

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Sends one GPIO channel's settings. Flag bits are 0x01 for output, 0x02 for active-low
        /// and 0x04 for the OR rule, and the type byte comes from in_type for inputs and from
        /// out_type otherwise. The LL frame is 40 bytes with flags at 3; HL moves the fields to 13
        /// and adds a first_idx window into ch_list.
        /// </summary>
        public static ErrorLog Create_SendGPIOParams(ProtocolTypeMan protocol, uint rev, int idMsg, int ch, int first_idx, PinGPIOInfo param, 
            ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            len_send = LenSend.DEVICE_SET_GPIOPARAMS;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            msg_ver = PayloadVerMan.HL;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 40;
                msg_ver = PayloadVerMan.LL;
            }
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_GPIOPARAMS;

            byte[] val;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                send_data[2] = (byte)ch;
                send_data[3] += (byte)((param.gpio_type == GPIOType.OUTPUT) ? 0x01 : 0x00);
                send_data[3] += (byte)(param.bLow ? 0x02 : 0x00);
                send_data[3] += (byte)(param.bRuleOR ? 0x04 : 0x00);
                byte byte_type = 0x00;
                if (param.gpio_type == GPIOType.INPUT)
                    byte_type = (byte)param.in_type;
                else
                    byte_type = (byte)param.out_type;
                send_data[4] = byte_type;
                // The first 32 channel flags become a 32-bit mask at bytes 7..10, eight flags per
                // byte with the lowest index in bit 0.
                int max_len1 = Math.Min(param.ch_list.Length, 32);
                for (int tk = 0; tk < max_len1; tk++)
                {
                    int idx = tk / 8;
                    int rem = tk % 8;
                    send_data[7 + idx] += (byte)(param.ch_list[tk] ? (1 << rem) : 0);
                }
                // An all-clear mask is sent as all 0xFF, so selecting no channels produces the
                // same frame as selecting all 32.
                if (send_data[7] == 0 && send_data[8] == 0 && send_data[9] == 0 && send_data[10] == 0)
                {
                    send_data[7] = 0xff;
                    send_data[8] = 0xff;
                    send_data[9] = 0xff;
                    send_data[10] = 0xff;
                }
                // vect_params is copied whole from byte 11, so it must fit in the 29 bytes left in
                // the 40-byte frame.
                Array.Copy(param.vect_params, 0, send_data, 11, param.vect_params.Length);
            }
            else
            {
                val = BitConverter.GetBytes(idMsg);
                Array.Copy(val, 0, send_data, 2, 4);
                val = BitConverter.GetBytes((short)first_idx);
                Array.Copy(val, 0, send_data, 9, 2);
                send_data[7] = (byte)ch;
                send_data[13] += (byte)((param.gpio_type == GPIOType.OUTPUT) ? 0x01 : 0x00);
                send_data[13] += (byte)(param.bLow ? 0x02 : 0x00);
                send_data[13] += (byte)(param.bRuleOR ? 0x04 : 0x00);
                byte byte_type = 0x00;
                if (param.gpio_type == GPIOType.INPUT)
                    byte_type = (byte)param.in_type;
                else
                    byte_type = (byte)param.out_type;
                send_data[14] = byte_type;
                // Only the 32 flags starting at first_idx are sent, at bytes 17..20. If first_idx
                // is at or past the end of ch_list, the loop does not run and the mask stays zero;
                // unlike LL, no all-0xFF substitution happens.
                int max_len1 = Math.Min(param.ch_list.Length - first_idx, 32);
                for (int tk = 0; tk < max_len1; tk++)
                {
                    int idx = tk / 8;
                    int rem = tk % 8;
                    send_data[17 + idx] += (byte)(param.ch_list[first_idx + tk] ? (1 << rem) : 0);
                }

                Array.Copy(param.vect_params, 0, send_data, 21, param.vect_params.Length);
            }

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Requests one GPIO channel's settings. LL firmware sends a 3-byte frame with the channel
        /// in 6 bits and expects a 40-byte reply. HL sends the message id, the channel at byte 7
        /// and first_idx at 9..10.
        /// </summary>
        public static ErrorLog Create_GetGPIOParams(uint rev, int idMsg, int first_idx, int ch, ref byte[] send_data, 
            ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            len_send = LenSend.DEVICE_GET_GPIOPARAMS;
            len_rcvd = LenRcvd.DEVICE_ACK_GPIOPARAMS;

            msg_ver = PayloadVerMan.HL;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 3;
                len_rcvd = 40;
                msg_ver = PayloadVerMan.LL;
            }
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_GET_GPIOPARAMS;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                send_data[2] = (byte)(ch & 0x3f);
            }
            else
            {
                byte[] val = BitConverter.GetBytes(idMsg);
                Array.Copy(val, 0, send_data, 2, 4);
                send_data[7] = (byte)ch;
                val = BitConverter.GetBytes((short)first_idx);
                Array.Copy(val, 0, send_data, 9, 2);
            }

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Asks which GPIO pins are available; the frame holds only the two opcodes.
        /// </summary>
        public static ErrorLog Create_GetAvailableGPIO(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVICE_GET_AVAILABLEGPIO;
            len_rcvd = LenRcvd.DEVICE_ACK_AVAILABLEGPIO;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_GET_AVAILABLEGPIO;

            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Requests an external change table. lv keeps only its low 3 bits, so 9 is sent as 1.
        /// </summary>
        public static ErrorLog Create_GetExternalChangeTab(int lv, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.EXTSERVER_GET_CHANGETAB;
            len_rcvd = LenRcvd.EXTSERVER_ACK_CHANGETAB;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.EXTSERVER_GET_CHANGETAB;
            send_data[1] = (byte)(lv & 0x07);

            return ErrorLog.NO_ERROR;
        }
    }
}
