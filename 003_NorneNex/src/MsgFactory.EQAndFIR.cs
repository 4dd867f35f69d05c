/*
 * Builds outgoing device command messages for parametric EQ bands, custom biquad sections and FIR
 * filters. Each method allocates send_data and sets len_send and len_rcvd through ref parameters,
 * then returns NO_ERROR on every path. The message layout is chosen by comparing the firmware
 * revision with GetFWRevChange thresholds, and older firmware gets shorter messages with fewer
 * fields. The methods share no state and can be called in any order. The two EQ builders read band
 * values through ExtractDataFromEqStrucutre, and all floats and integers are copied with
 * BitConverter in the machine's byte order.
 */
using System;
using CommonDefLibrary;

namespace veltaVik
{
    public partial class MsgFactory
    {
        /// <summary>
        /// Builds one message that carries the values of every selected band of a single EQ type.
        /// It has a fixed header (opcode, channel mask, band mask, type and the shared ripple and
        /// link fields) followed by one record of lenTap bytes per selected band, packed with no
        /// gaps in ascending band order.
        /// </summary>
        public static ErrorLog Create_SendMultiEQFilter(ProtocolTypeMan protocol, uint rev, bool[] vch, int lench, bool[] vBand, int lenBand, ApplicationTab tab, EQType eqtype, Shared.EQChannelParams eq, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            int isOutput = 0;
            int isSecond = 0;
            byte opcode;
            int numSelected = 0;
            // Only the two input tabs count as input; every other tab, including unlisted ones, is
            // treated as output. Only INPUT_EQ2 and OUTPUT_EQ2 set the second-bank flag.
            if (tab == ApplicationTab.INPUT_EQ || tab == ApplicationTab.INPUT_EQ2)
            {
                isOutput = 0;
                if (tab == ApplicationTab.INPUT_EQ2) isSecond = 1;
            }
            else
            {
                isOutput = 1;
                if (tab == ApplicationTab.OUTPUT_EQ2) isSecond = 1;
            }
            // Bands past the end of vBand are ignored even if lenBand is larger.
            int numBand = Math.Min(vBand.Length, lenBand);
            int lenTap, count, offset;
            float freq, gain, qFactor, linkFreq, linkQ;
            bool enabled;
            int rippleMode;
            float ripple;
            int filterType;
            for (int i = 0; i < numBand; i++) numSelected += vBand[i] ? 1 : 0;
            lenTap = LenSend.IOMOD_SET_EQMULTI_TAPS;
            // The record count comes from the number of selected bands, not numBand; for example,
            // three selected bands on the newest layout give the header length plus 3 * lenTap.
            len_send = LenSend.IOMOD_SET_EQMULTI_HEADER + numSelected * lenTap;
            len_rcvd = protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            // Older firmware uses a shorter header: 7 bytes before ripple support, 11 before the
            // link fields, 31 before the second input bank. The record offset set further down
            // must match these lengths.
            if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE))
                len_send = 7 + numSelected * lenTap;
            else if (rev < CommonDef.GetFWRevChange(RevChange.LINKWITZTRANSFORM))
                len_send = 11 + numSelected * lenTap;
            else if (rev < CommonDef.GetFWRevChange(RevChange.EQIN2))
                len_send = 31 + numSelected * lenTap;
            opcode = DevOpcode.IOMOD_SET_EQMULTI;
            // Before EQIN2, input and output used different opcodes; from EQIN2 on, input is
            // flagged by bit 7 of byte 6 instead.
            if (rev < CommonDef.GetFWRevChange(RevChange.EQIN2) && isOutput == 0)
            {
                opcode = DevOpcode.INMOD_SET_EQMULTI;
            }
            offset = 0;
            freq = 0f;
            gain = 0f;
            qFactor = 0f;
            linkFreq = 0f;
            linkQ = 0f;
            enabled = false;
            rippleMode = 0;
            ripple = 0f;
            filterType = 0;
            // Every byte the code below does not write stays zero.
            send_data = new byte[len_send];
            send_data[0] = opcode;
            send_data[1] = 0;
            count = Math.Min(lench, 8);
            // Channel i sets bit i of byte 1, and only the first 8 channels fit; for example vch =
            // {true, false, true} gives 0b101 = 5. vch must hold at least min(lench, 8) entries.
            for (int i = 0; i < count; i++) send_data[1] += (byte)(((vch[i] ? 1 : 0) & 1) << i);
            count = 0;
            offset = 0;
            int remaining = numBand;
            // Bytes 2 to 5 hold bands 0 to 31, eight per byte. For example, bands 0, 2 and 9
            // selected give byte 2 = 5 and byte 3 = 2.
            for (int i = 0; i < 4; i++)
            {
                send_data[2 + i] = 0;
                count = Math.Min(remaining, 8);
                for (int j = 0; j < count; j++) send_data[2 + i] += (byte)(((vBand[offset + j] ? 1 : 0) & 1) << j);
                remaining -= count;
                offset += count;
            }
            // The second-bank flag is added into bit 7 of byte 5, the same bit position that holds
            // band 31's mask bit.
            send_data[5] += (byte)((isSecond & 1) << 7);
            // Type codes sit in the low bits of byte 6. PEQ10 and PEQ10_EXT both send 4, and any
            // type not listed leaves 0, the same as PEQ.
            switch (eqtype)
            {
                case EQType.PEQ:
                    send_data[6] = 0;
                    break;
                case EQType.HPF:
                    send_data[6] = 1;
                    break;
                case EQType.LPF:
                    send_data[6] = 2;
                    break;
                case EQType.ALLPASS:
                    send_data[6] = 3;
                    break;
                case EQType.PEQ10:
                    send_data[6] = 4;
                    break;
                case EQType.PEQ10_EXT:
                    send_data[6] = 4;
                    break;
            }
            offset = LenSend.IOMOD_SET_EQMULTI_HEADER;
            if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE)) offset = 7;
            else if (rev < CommonDef.GetFWRevChange(RevChange.LINKWITZTRANSFORM)) offset = 11;
            else if (rev < CommonDef.GetFWRevChange(RevChange.EQIN2)) offset = 31;
            // The ripple and link values sent in the header come from band 0 of the chosen type,
            // so they apply to every band in the message.
            ExtractDataFromEqStrucutre(eq, eqtype, 0, ref enabled, ref freq, ref gain, ref qFactor, ref filterType, ref rippleMode, ref ripple, ref linkFreq, ref linkQ);
            if (!(rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE)))
            {
                // Ripple mode goes in bits 3 and 4 of byte 6, above the type code, and the ripple
                // float goes in bytes 7 to 10.
                send_data[6] += (byte)((rippleMode & 3) << 3);
                byte[] bytes = BitConverter.GetBytes(ripple);
                Array.Copy(bytes, 0, send_data, 7, 4);
            }
            if (!(rev < CommonDef.GetFWRevChange(RevChange.LINKWITZTRANSFORM)))
            {
                // The link frequency and Q go in bytes 11 to 18, and are written only when the
                // header is at least 31 bytes long.
                byte[] bytes = BitConverter.GetBytes(linkFreq);
                Array.Copy(bytes, 0, send_data, 11, 4);
                bytes = BitConverter.GetBytes(linkQ);
                Array.Copy(bytes, 0, send_data, 15, 4);
            }
            if (!(rev < CommonDef.GetFWRevChange(RevChange.EQIN2)))
            {
                if (isOutput == 0) send_data[6] += 128;
            }
            // numSelected is reused here as the index of the next record to write.
            numSelected = 0;
            for (int band = 0; band < numBand; band++)
            {
                if (vBand[band])
                {
                    if (eqtype == EQType.PEQ10 || eqtype == EQType.PEQ10_EXT)
                    {
                        // PEQ10 and PEQ10_EXT bands form one numbering: bands below NUMBAND_PEQ10
                        // read the base set, and higher bands read the extended set at band minus
                        // NUMBAND_PEQ10.
                        if (band < CommonDef.NUMBAND_PEQ10)
                            ExtractDataFromEqStrucutre(eq, EQType.PEQ10, band, ref enabled, ref freq, ref gain, ref qFactor, ref filterType, ref rippleMode, ref ripple, ref linkFreq, ref linkQ);
                        else
                            ExtractDataFromEqStrucutre(eq, EQType.PEQ10_EXT, band - CommonDef.NUMBAND_PEQ10, ref enabled, ref freq, ref gain, ref qFactor, ref filterType, ref rippleMode, ref ripple, ref linkFreq, ref linkQ);
                    }
                    else
                        ExtractDataFromEqStrucutre(eq, eqtype, band, ref enabled, ref freq, ref gain, ref qFactor, ref filterType, ref rippleMode, ref ripple, ref linkFreq, ref linkQ);
                    // Record layout: byte 0 holds the enable flag in bit 6 and the filter type in
                    // bits 0 to 5, then frequency, Q and gain floats follow at +1, +5 and +9.
                    send_data[offset + numSelected * lenTap] = (byte)(((enabled ? 1 : 0) << 6) + (filterType & 63));
                    byte[] bytes = BitConverter.GetBytes(freq);
                    Array.Copy(bytes, 0, send_data, offset + 1 + numSelected * lenTap, 4);
                    bytes = BitConverter.GetBytes(qFactor);
                    Array.Copy(bytes, 0, send_data, offset + 5 + numSelected * lenTap, 4);
                    bytes = BitConverter.GetBytes(gain);
                    Array.Copy(bytes, 0, send_data, offset + 9 + numSelected * lenTap, 4);
                    numSelected++;
                }
            }
            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Builds a message for one band of one EQ type. The opcode, channel mask, flags and band
        /// index come first, then frequency, Q and gain, then the ripple and link fields when the
        /// firmware is new enough.
        /// </summary>
        public static ErrorLog Create_SendEQFilter(ProtocolTypeMan protocol, uint rev, bool[] vch, int lench, int iBand, ApplicationTab tab, EQType eqtype, Shared.EQChannelParams eq, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            int isOutput = 0;
            int isSecond = 0;
            if (tab == ApplicationTab.INPUT_EQ || tab == ApplicationTab.INPUT_EQ2)
            {
                isOutput = 0;
                if (tab == ApplicationTab.INPUT_EQ2) isSecond = 1;
            }
            else
            {
                isOutput = 1;
                if (tab == ApplicationTab.OUTPUT_EQ2) isSecond = 1;
            }
            // Sixteen bytes hold just the basic band; 21 adds ripple; 41 adds the link fields and
            // leaves the bytes after 28 as zero.
            len_send = LenSend.INMOD_SET_EQ;
            len_rcvd = protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE))
                len_send = 16;
            else if (rev < CommonDef.GetFWRevChange(RevChange.LINKWITZTRANSFORM))
                len_send = 21;
            else if (rev < CommonDef.GetFWRevChange(RevChange.EQIN2))
                len_send = 41;
            byte opcode = DevOpcode.IOMOD_SET_EQ;
            if (rev < CommonDef.GetFWRevChange(RevChange.EQIN2) && isOutput == 0)
            {
                opcode = DevOpcode.INMOD_SET_EQ;
            }
            send_data = new byte[len_send];
            float freq = 0f;
            float gain = 0f;
            float qFactor = 0f;
            int rippleMode = 0;
            float ripple = 0f;
            bool enabled = false;
            int filterType = 0;
            float linkFreq = 0f;
            float linkQ = 0f;
            // The values are read with the caller's iBand before the PEQ10_EXT case below shifts
            // it, so the extended set is looked up with its own local index.
            ExtractDataFromEqStrucutre(eq, eqtype, iBand, ref enabled, ref freq, ref gain, ref qFactor, ref filterType, ref rippleMode, ref ripple, ref linkFreq, ref linkQ);
            send_data[0] = opcode;
            send_data[1] = 0;
            int count = Math.Min(lench, 8);
            byte[] bytes;
            for (int i = 0; i < count; i++) send_data[1] += (byte)(((vch[i] ? 1 : 0) & 1) << i);
            // Byte 2 packs the second-bank flag in bit 7, enable in bit 6 and filter type in bits
            // 0 to 5; for example, second bank, enabled, type 2 gives 128 + 64 + 2 = 194.
            send_data[2] = (byte)(((isSecond & 1) << 7) + (((enabled ? 1 : 0) & 1) << 6) + (filterType & 63));
            switch (eqtype)
            {
                case EQType.PEQ:
                    send_data[3] = 0;
                    break;
                case EQType.HPF:
                    send_data[3] = 1;
                    break;
                case EQType.LPF:
                    send_data[3] = 2;
                    break;
                case EQType.ALLPASS:
                    send_data[3] = 3;
                    break;
                case EQType.PEQ10:
                    send_data[3] = 4;
                    break;
                case EQType.PEQ10_EXT:
                    send_data[3] = 4;
                    // Extended PEQ10 bands are sent after the base ones, so the device sees band
                    // iBand + NUMBAND_PEQ10.
                    iBand += CommonDef.NUMBAND_PEQ10;
                    break;
            }
            // The band index goes in bits 3 to 7 above the type code, so only 0 to 31 fit; for
            // example, PEQ band 5 gives byte 3 = 0 + (5 << 3) = 40.
            send_data[3] += (byte)((iBand & 31) << 3);
            bytes = BitConverter.GetBytes(freq);
            Array.Copy(bytes, 0, send_data, 4, 4);
            bytes = BitConverter.GetBytes(qFactor);
            Array.Copy(bytes, 0, send_data, 8, 4);
            bytes = BitConverter.GetBytes(gain);
            Array.Copy(bytes, 0, send_data, 12, 4);
            if (!(rev < CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE)))
            {
                // Ripple mode takes bits 0 and 1 of byte 16, and the ripple float takes bytes 17
                // to 20.
                send_data[16] = (byte)(rippleMode & 3);
                bytes = BitConverter.GetBytes(ripple);
                Array.Copy(bytes, 0, send_data, 17, 4);
            }
            if (!(rev < CommonDef.GetFWRevChange(RevChange.LINKWITZTRANSFORM)))
            {
                bytes = BitConverter.GetBytes(linkFreq);
                // The link frequency goes in bytes 21 to 24 and the link Q in bytes 25 to 28.
                Array.Copy(bytes, 0, send_data, 21, 4);
                bytes = BitConverter.GetBytes(linkQ);
                Array.Copy(bytes, 0, send_data, 25, 4);
            }
            if (!(rev < CommonDef.GetFWRevChange(RevChange.EQIN2)))
            {
                // On EQIN2 firmware, the input flag is added as bit 6 of byte 16, next to the
                // ripple mode bits.
                if (isOutput == 0) send_data[16] += 64;
            }
            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Builds a message that loads custom second-order sections for an EQ or Percept block.
        /// Firmware before PERCEPTBLOCKwFIR gets the VER0 layout, with an 8-channel mask and
        /// sections from byte 5. Newer firmware gets VER1, with a message id, page, wide channel
        /// mask and sections from byte 18.
        /// </summary>
        public static ErrorLog Create_SendEQCustom(ProtocolTypeMan protocol, uint rev, int idMsg, PerceptFilterTypeMan type, ApplicationTab tab, bool[] vch, int lench, int iPg, int nSOS, float[] taps, float? extra_coeff, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.VER1;
            len_send = LenSend.IOMOD_SET_EQCUSTOM;
            len_rcvd = protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            // Any tab not matched below, including PERCEPT, keeps isSecond at 1; PERCEPT also
            // keeps isOutput at 1 and sets the Percept flag.
            int isOutput = 1;
            int isSecond = 1;
            bool isPercept = false;
            if (tab == ApplicationTab.PERCEPT)
            {
                isOutput = 1;
                isPercept = true;
            }
            else if (tab == ApplicationTab.INPUT_EQ)
            {
                isOutput = 0;
                isSecond = 0;
            }
            else if (tab == ApplicationTab.INPUT_EQ2)
            {
                isOutput = 0;
                isSecond = 1;
            }
            else if (tab == ApplicationTab.OUTPUT_EQ)
            {
                isOutput = 1;
                isSecond = 0;
            }
            else if (tab == ApplicationTab.OUTPUT_EQ2)
            {
                isOutput = 1;
                isSecond = 1;
            }
            // Each section takes six consecutive entries of taps, so the section count is capped
            // at taps.Length / 6. A null taps array gives zero sections.
            if (taps == null) nSOS = 0; else nSOS = Math.Min(nSOS, taps.Length / 6);
            send_data = new byte[len_send];
            // The buffer is already allocated at the constant length, so only len_send reports the
            // shorter 493-byte message.
            if (rev < CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
            {
                len_send = 493;
                msg_ver = PayloadVerMan.VER0;
            }
            send_data[0] = DevOpcode.IOMOD_SET_EQCUSTOM;
            byte[] bytes;
            if (rev < CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
            {
                send_data[1] = 0;
                int count = Math.Min(lench, 8);
                int offset;
                for (int i = 0; i < count; i++) send_data[1] += (byte)(((vch[i] ? 1 : 0) & 1) << i);
                // Byte 2 holds the second-bank flag in bit 7, an input flag in bit 3 and the
                // SOS_GAIN flag in bit 2.
                send_data[2] = (byte)(((isSecond & 1) << 7) + (((isOutput == 1 ? 0 : 1) & 1) << 3) + ((type == PerceptFilterTypeMan.SOS_GAIN ? 1 : 0) << 2));
                // Section i sets bit i of the mask starting at byte 3, and the coefficients start
                // right after it at byte 5.
                for (int i = 0; i < nSOS; i++)
                {
                    int index = i / 8;
                    int bit = i % 8;
                    send_data[3 + index] += (byte)(1 << bit);
                }
                offset = 5;
                if (taps != null)
                {
                    // Five of each six coefficients are sent (indices 0, 1, 2, 4 and 5), so each
                    // section takes 20 bytes.
                    for (int i = 0; i < nSOS; i++)
                    {
                        bytes = BitConverter.GetBytes(taps[i * 6]);
                        Array.Copy(bytes, 0, send_data, offset, 4);
                        offset += 4;
                        bytes = BitConverter.GetBytes(taps[i * 6 + 1]);
                        Array.Copy(bytes, 0, send_data, offset, 4);
                        offset += 4;
                        bytes = BitConverter.GetBytes(taps[i * 6 + 2]);
                        Array.Copy(bytes, 0, send_data, offset, 4);
                        offset += 4;
                        bytes = BitConverter.GetBytes(taps[i * 6 + 4]);
                        Array.Copy(bytes, 0, send_data, offset, 4);
                        offset += 4;
                        bytes = BitConverter.GetBytes(taps[i * 6 + 5]);
                        Array.Copy(bytes, 0, send_data, offset, 4);
                        offset += 4;
                    }
                }
                // Byte 4 bit 7 is the mask bit of section 15, and 305 = 5 + 15 * 20 is where that
                // section's data would start, so the gain value takes the slot after fifteen
                // sections.
                if (type == PerceptFilterTypeMan.SOS_GAIN && extra_coeff.HasValue)
                {
                    send_data[4] += 128;
                    bytes = BitConverter.GetBytes(extra_coeff.Value);
                    Array.Copy(bytes, 0, send_data, 305, 4);
                }
            }
            else
            {
                // Bytes 2 to 5 carry idMsg and byte 6 carries the page number.
                bytes = BitConverter.GetBytes(idMsg);
                Array.Copy(bytes, 0, send_data, 2, 4);
                send_data[6] = (byte)iPg;
                // Channel i sets bit i % 8 of byte 7 + i / 8, for up to NUMCHDSP_MAX_HL channels.
                int count = Math.Min(lench, CommonDef.NUMCHDSP_MAX_HL);
                int offset;
                for (int i = 0; i < count; i++)
                {
                    int index = i / 8;
                    int bit = i % 8;
                    send_data[7 + index] += (byte)(((vch[i] ? 1 : 0) & 1) << bit);
                }
                // Byte 11 holds the same flags as the older layout, plus the Percept flag in bit
                // 6; byte 12 is left zero.
                send_data[11] = (byte)(((isSecond & 1) << 7) + ((isPercept ? 1 : 0) << 6) + (((isOutput == 1 ? 0 : 1) & 1) << 3) + ((type == PerceptFilterTypeMan.SOS_GAIN ? 1 : 0) << 2));
                int hasExtra = (type == PerceptFilterTypeMan.SOS_GAIN || type == PerceptFilterTypeMan.SOS_FIR || type == PerceptFilterTypeMan.SOS_GAIN_FIR) ? 1 : 0;
                // Bit 7 of byte 13 is set for SOS_GAIN, SOS_FIR and SOS_GAIN_FIR, even when no
                // extra coefficient is written.
                send_data[13] += (byte)(hasExtra << 7);
                for (int i = 0; i < nSOS; i++)
                {
                    int index = i / 8;
                    int bit = i % 8;
                    // The section mask spans bytes 14 to 17, one bit per section.
                    send_data[14 + index] += (byte)(1 << bit);
                }
                offset = 18;
                // When taps is null, nSOS was already forced to 0, so this loop does not run and
                // taps is never indexed.
                for (int i = 0; i < nSOS; i++)
                {
                    bytes = BitConverter.GetBytes(taps[i * 6]);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                    bytes = BitConverter.GetBytes(taps[i * 6 + 1]);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                    bytes = BitConverter.GetBytes(taps[i * 6 + 2]);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                    bytes = BitConverter.GetBytes(taps[i * 6 + 4]);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                    bytes = BitConverter.GetBytes(taps[i * 6 + 5]);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                }
                // The gain takes the mask bit and data slot just after the last section. For
                // example, with nSOS = 3, byte 14 becomes 0b1111 = 15 and the float lands at 18 +
                // 3 * 20 = 78.
                if (type == PerceptFilterTypeMan.SOS_GAIN && extra_coeff.HasValue && nSOS < 30)
                {
                    int index = nSOS / 8;
                    int bit = nSOS % 8;
                    send_data[14 + index] += (byte)(1 << bit);
                    bytes = BitConverter.GetBytes(extra_coeff.Value);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                }
            }
            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Builds a message that asks the device to design a FIR filter from its system parameters.
        /// It holds channels, order, decimation, window, shape and edge frequencies, and from
        /// FIR_UPDATING on, design-method fields whose layout depends on the method.
        /// </summary>
        public static ErrorLog Create_SendFIRFilter(ProtocolTypeMan protocol, uint rev, int dir, bool[] vch, int lench, Shared.FIRChannelParams param, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.IOMOD_SET_FIRFILTER;
            len_rcvd = protocol == ProtocolTypeMan.HL ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.FIR_UPDATING)) len_send = 13;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IOMOD_SET_FIRFILTER;
            send_data[1] = 0;
            int count = Math.Min(lench, 8);
            int order;
            for (int i = 0; i < count; i++) send_data[1] += (byte)(((vch[i] ? 1 : 0) & 1) << i);
            // The order is the tap count divided by the integer value of decf, minus 2; older
            // firmware adds 1 back. For example, len 256 with a value of 2 gives 126, or 127
            // before _16CHANNEL.
            order = (int)param.system.len / (int)param.system.decf - 1 - 1;
            if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) order++;
            send_data[2] = (byte)(order & 255);
            // The order is split over 11 bits: the low 8 go in byte 2, and bits 8 to 10 go in bits
            // 0 to 2 of byte 3.
            send_data[3] = (byte)(((order & 65280) >> 8) & 7);
            if (param.custom.taps_loaded != null)
            {
                // When custom taps are loaded, bits 6 and 7 of byte 3 become 2 if bUseCustom is
                // true, or 1 if it is false or null.
                send_data[3] += (byte)((param.bUseCustom == true ? 2 : 1) << 6);
            }
            // Decimation codes go in bits 3 to 5 of byte 3: DEC2 1, DEC4 2, DEC8 3, DEC16 4, while
            // DEC1 and DEC3 both leave 0.
            switch (param.system.decf)
            {
                case Shared.FIRFilterDec.DEC1:
                    break;
                case Shared.FIRFilterDec.DEC2:
                    send_data[3] += 8;
                    break;
                case Shared.FIRFilterDec.DEC4:
                    send_data[3] += 16;
                    break;
                case Shared.FIRFilterDec.DEC8:
                    send_data[3] += 24;
                    break;
                case Shared.FIRFilterDec.DEC16:
                    send_data[3] += 32;
                    break;
                case Shared.FIRFilterDec.DEC3:
                    break;
            }
            // Byte 4 holds the window type in its low bits and the shape code in bits 3 and 4:
            // highpass 0, lowpass 1, bandpass 2, bandstop 3.
            send_data[4] = (byte)(int)param.system.win_type;
            switch (param.system.shape)
            {
                case FilterShape.HIGHPASS:
                    break;
                case FilterShape.LOWPASS:
                    send_data[4] += 8;
                    break;
                case FilterShape.BANDPASS:
                    send_data[4] += 16;
                    break;
                case FilterShape.BANDSTOP:
                    send_data[4] += 24;
                    break;
            }
            if (!(rev < CommonDef.GetFWRevChange(RevChange.HWPRESET)))
            {
                // From HWPRESET on, bit 7 of byte 4 is set when dir is 0.
                send_data[4] += (byte)(dir == 0 ? 128 : 0);
            }
            float freq1 = (float)param.system.freq1;
            // For firmware before FIRFREQ_BUGFIXING, a highpass filter sends freq1 and freq2
            // swapped. Both lines read the original param values, so the result is a true swap.
            if (rev < CommonDef.GetFWRevChange(RevChange.FIRFREQ_BUGFIXING))
            {
                if (param.system.shape == FilterShape.HIGHPASS) freq1 = (float)param.system.freq2;
            }
            byte[] freq1Bytes = BitConverter.GetBytes(freq1);
            Array.Copy(freq1Bytes, 0, send_data, 5, 4);
            float freq2 = (float)param.system.freq2;
            if (rev < CommonDef.GetFWRevChange(RevChange.FIRFREQ_BUGFIXING))
            {
                if (param.system.shape == FilterShape.HIGHPASS) freq2 = (float)param.system.freq1;
            }
            byte[] freq2Bytes = BitConverter.GetBytes(freq2);
            Array.Copy(freq2Bytes, 0, send_data, 9, 4);
            if (!(rev < CommonDef.GetFWRevChange(RevChange.FIR_UPDATING)))
            {
                int offset = 13;
                // Byte 13 holds the design method in its low 4 bits, and each method's fields
                // start at byte 14.
                send_data[offset] = (byte)((int)param.system.method & 15);
                if (param.system.method == FIRFilterDesign.WINDOW && param.bUseCustom.HasValue)
                {
                    offset++;
                    // Each character of the custom filter name becomes one byte, up to
                    // DSPNAME_MAXLEN characters. This happens only when bUseCustom has a value.
                    char[] name = param.custom.filter_name.ToCharArray();
                    count = Math.Min(CommonDef.DSPNAME_MAXLEN, name.Length);
                    for (int i = 0; i < count; i++) send_data[offset + i] = (byte)name[i];
                }
                else if (param.system.method == FIRFilterDesign.EQUIRIPPLE)
                {
                    // Equiripple puts its type in the high nibble of byte 13, the fixed slope in
                    // byte 14 and the transition band float in bytes 15 to 18.
                    send_data[offset] += (byte)(((int)param.system.pm_type & 15) << 4);
                    offset++;
                    send_data[offset] = (byte)(int)param.system.slope_fixed;
                    offset++;
                    float value = (float)param.system.tBand;
                    byte[] bytes = BitConverter.GetBytes(value);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                    if (param.system.pm_type == FIRFilterPM.RIPPLE_PASS_STOP)
                    {
                        // This type sends separate passband and stopband ripple in bytes 19 to 26.
                        value = (float)param.system.ripple_pass;
                        bytes = BitConverter.GetBytes(value);
                        Array.Copy(bytes, 0, send_data, offset, 4);
                        offset += 4;
                        value = (float)param.system.ripple_stop;
                        bytes = BitConverter.GetBytes(value);
                        Array.Copy(bytes, 0, send_data, offset, 4);
                        offset += 4;
                    }
                    else
                    {
                        value = (float)param.system.ripple_fixed;
                        bytes = BitConverter.GetBytes(value);
                        Array.Copy(bytes, 0, send_data, offset, 4);
                        offset += 4;
                        // The unused second ripple slot is skipped and left zero, so both
                        // equiripple variants end at byte 27.
                        offset += 4;
                    }
                }
                else if (param.system.method == FIRFilterDesign.IFIR)
                {
                    offset++;
                    // IFIR sends three 16-bit lengths at bytes 14, 16 and 18. Then come stop
                    // frequencies and ripples as floats at bytes 20, 24, 28 and 32.
                    short length = (short)param.system.IFIR_firlen1;
                    byte[] bytes = BitConverter.GetBytes(length);
                    Array.Copy(bytes, 0, send_data, offset, 2);
                    offset += 2;
                    length = (short)param.system.IFIR_firlen2;
                    bytes = BitConverter.GetBytes(length);
                    Array.Copy(bytes, 0, send_data, offset, 2);
                    offset += 2;
                    length = (short)param.system.IFIR_Lfact;
                    bytes = BitConverter.GetBytes(length);
                    Array.Copy(bytes, 0, send_data, offset, 2);
                    offset += 2;
                    float value = (float)param.system.freq1_stop;
                    bytes = BitConverter.GetBytes(value);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                    value = (float)param.system.freq2_stop;
                    bytes = BitConverter.GetBytes(value);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                    value = (float)param.system.ripple_pass;
                    bytes = BitConverter.GetBytes(value);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                    value = (float)param.system.ripple_stop;
                    bytes = BitConverter.GetBytes(value);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                }
                else if (param.system.method == FIRFilterDesign.EIGEN)
                {
                    offset++;
                    // Eigen sends the first stop frequency in bytes 14 to 17 and alpha in bytes 18
                    // to 21.
                    float value = (float)param.system.freq1_stop;
                    byte[] bytes = BitConverter.GetBytes(value);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                    value = (float)param.system.eigen_alpha;
                    bytes = BitConverter.GetBytes(value);
                    Array.Copy(bytes, 0, send_data, offset, 4);
                    offset += 4;
                }
            }
            return ErrorLog.NO_ERROR;
        }

        /// <summary>
        /// Builds a message that uploads already decimated custom FIR taps for one channel. It has
        /// a 5-byte header followed by one 4-byte float per tap.
        /// </summary>
        public static ErrorLog Create_SendFIRCustom(uint rev, int dir, int ch, Shared.FIRChannelParams param, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // The tap count is len divided by the integer value of decf, rounded up. For example,
            // len 1001 with a value of 4 gives ceil(250.25) = 251 taps, so lastTap is 250 and
            // len_send is 5 + 251 * 4 = 1009.
            int lastTap = (int)Math.Ceiling((double)param.custom.len / (double)(int)param.custom.decf) - 1;
            len_send = 5 + (lastTap + 1) * 4;
            // There is no protocol argument, so the non-HL acknowledgement length is always used.
            len_rcvd = LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IOMOD_SET_FIRCUSTOM;
            // A single channel bit is set; ch must be 0 to 7, because the byte cast drops any
            // higher bit.
            send_data[1] = (byte)(1 << ch);
            Shared.FIRFilterDec decf;
            float tap;
            // Bits 3 and 4 of byte 2 become 2 if bUseCustom is true, or 1 if it is false or null.
            send_data[2] += (byte)(((param.bUseCustom == true ? 2 : 1) & 3) << 3);
            // The code sent is taken from original_decf unless that is DEC1, in which case decf is
            // used. The codes are DEC2 1, DEC4 2, DEC8 3, DEC16 4, and 0 for DEC1 and DEC3.
            if (param.custom.original_decf == Shared.FIRFilterDec.DEC1) decf = param.custom.decf; else decf = param.custom.original_decf;
            switch (decf)
            {
                case Shared.FIRFilterDec.DEC1:
                    break;
                case Shared.FIRFilterDec.DEC2:
                    send_data[2]++;
                    break;
                case Shared.FIRFilterDec.DEC4:
                    send_data[2] += 2;
                    break;
                case Shared.FIRFilterDec.DEC8:
                    send_data[2] += 3;
                    break;
                case Shared.FIRFilterDec.DEC16:
                    send_data[2] += 4;
                    break;
                case Shared.FIRFilterDec.DEC3:
                    break;
            }
            if (!(rev < CommonDef.GetFWRevChange(RevChange.HWPRESET)))
            {
                send_data[2] += (byte)(dir == 0 ? 128 : 0);
            }
            // The count field is lastTap - 1, split into bits 8 to 11 in the low nibble of byte 3
            // and bits 0 to 7 in byte 4. For example, lastTap 250 gives byte 3 = 0 and byte 4 =
            // 249.
            send_data[3] = (byte)(((lastTap - 1) & 3840) >> 8);
            if (!(rev < CommonDef.GetFWRevChange(RevChange.SWFLAGinFIRCUSTOM)))
            {
                // From SWFLAGinFIRCUSTOM on, bit 5 of byte 3 flags a file named exactly "Percept
                // Filter".
                if (param.custom.file_name == "Percept Filter") send_data[3] += 32;
            }
            send_data[4] = (byte)((lastTap - 1) & 255);
            // taps_dec must hold at least lastTap + 1 values; tap i is written at byte 5 + i * 4.
            for (int i = 0; i < lastTap + 1; i++)
            {
                tap = param.custom.taps_dec[i];
                byte[] bytes = BitConverter.GetBytes(tap);
                Array.Copy(bytes, 0, send_data, 5 + i * 4, 4);
            }
            return ErrorLog.NO_ERROR;
        }
    }
}
