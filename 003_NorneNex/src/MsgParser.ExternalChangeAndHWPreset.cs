/*
 * Decodes device acknowledgement packets into the program's DSP state: input- and output-module
 * snapshots sent through an external server, hardware-preset positions and block-usage masks, and
 * noise-masking curves. Each module and preset parser first checks the leading opcode bytes. On a
 * mismatch it jumps to the end and returns an error code without writing any output. The module
 * parsers choose a payload start (13, or 2 for firmware below the HLMSG revision) and read each
 * field at a fixed distance from that start. Fields added in newer firmware are read only for the
 * matching revision or firmware type. Results go into caller-owned ref structs, arrays and objects
 * rather than being returned.
 */
using CommonDefLibrary;
using DSPComponent;
using Shared;
using System;

namespace veltaVik
{
    public partial class MsgParser
    {
        #region EXTERNAL
        /// <summary>
        /// Fills tmp_data from an input-module change message and writes the crossover input mixer
        /// row directly into xoinmap, which the caller owns. It returns RECVFAIL_EXTSERVER_INMOD if
        /// either of the first two bytes is not the expected ack; otherwise it returns NONE,
        /// because problems with individual fields never change the return value.
        /// </summary>
        public static ErrorLog Parse_GetInModuleExternalChange(uint rev, FWType fw_type, byte[] ret_data, int len, ref ParseInMod_TmpData tmp_data, MixerMap xoinmap)
        {
            ErrorLog e = ErrorLog.NONE;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) { e = ErrorLog.RECVFAIL_EXTSERVER_INMOD; goto FUNCTION_END; }
            if (ret_data[1] != DevOpcode.EXTSERVER_ACK_INMODDATA) { e = ErrorLog.RECVFAIL_EXTSERVER_INMOD; goto FUNCTION_END; }

            // Newer firmware puts the payload 11 bytes later and carries a group index at byte 6.
            // That index selects which block of NUMCHDSP_MAX mixer entries this message fills.
            // Older firmware has no group byte, so offsetGroup stays 0.
            int offsetAlignment = 13;
            int offsetGroup = 0;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                offsetAlignment = 2;
            else offsetGroup = ret_data[6];
                
            // This message has no bypass bit for the mixer, so its bypass is always cleared.
            tmp_data.mixer.bBypass = false;
            // Byte +0 is a flag byte where a set bit means the block is active, so each bypass is
            // the inverse of its bit: bit 0 gain, bit 1 delay, bit 2 EQ, bit 4 ANC. Bit 3 is mute
            // and is taken as is.
            tmp_data.gain.bBypass = (ret_data[offsetAlignment + 0] & 0x1) == 0x1 ? false : true;
            tmp_data.delay.bBypass = (ret_data[offsetAlignment + 0] >> 1 & 0x1) == 0x1 ? false : true;
            tmp_data.eq.bBypass = (ret_data[offsetAlignment + 0] >> 2 & 0x1) == 0x1 ? false : true;
            tmp_data.anc.bBypass = (ret_data[offsetAlignment + 0] >> 4 & 0x1) == 0x1 ? false : true;
            tmp_data.bMute = (ret_data[offsetAlignment + 0] >> 3 & 0x1) == 0x1 ? true : false;

            tmp_data.gain.bUse = true;
            tmp_data.delay.bUse = true;
            // Gain is an unsigned byte centred on 192 in half steps: byte 200 gives (200-192)/2 =
            // 4.0, and byte 180 gives -6.0. In byte +1, bit 0 is phase invert and the top three
            // bits hold the EQ type read below.
            tmp_data.gain.param.gain = (ret_data[offsetAlignment + 2] - 192) / 2.0;
            tmp_data.gain.param.bPhaseInv = (ret_data[offsetAlignment + 1] & 0x1) == 0x1 ? true : false;

            // Delay is a signed 16-bit value at +3 and +4, read by BitConverter in host byte order
            // and divided by 100000, so raw 4800 gives 0.048.
            short b = BitConverter.ToInt16(ret_data, offsetAlignment + 3);
            tmp_data.delay.param.delay_time = b / 100000.0;
            CheckDoubleData(ref tmp_data.gain.param.gain, 0, DevOpcode.EXTSERVER_ACK_INMODDATA);
            CheckDoubleData(ref tmp_data.delay.param.delay_time, 0, DevOpcode.EXTSERVER_ACK_INMODDATA);

            tmp_data.eq.bUse = true;
            // Codes 3 to 7 map to -1, which matches none of the branches below, so the EQ band
            // parameters keep their previous values.
            switch ((byte)(ret_data[offsetAlignment + 1] >> 5 & 0x7))
            {
                case 0: tmp_data.eq.param.curr_eq = EQType.GEQ30; break;
                case 1: tmp_data.eq.param.curr_eq = EQType.PEQ; break;
                case 2: tmp_data.eq.param.curr_eq = EQType.PEQ10; break;
                default: tmp_data.eq.param.curr_eq = (EQType)(-1); break;
            }

            if (!((int)tmp_data.eq.param.curr_eq < 9))
            {
                tmp_data.eq.param.curr_eq = (EQType)(-1);
                OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
            }

            if (tmp_data.eq.param.curr_eq == EQType.GEQ30)
            {
                // Graphic EQ band gains start at +73, one byte per band, using the same
                // 192-centred half-step encoding as the main gain.
                for (int g = 0; g < CommonDef.NUMBAND_GEQ30; g++)
                {
                    tmp_data.eq.param.geq30[g].gain = (ret_data[offsetAlignment + 72 + 1 + g] - 192.0f) / 2.0f;
                    CheckFloatData(ref tmp_data.eq.param.geq30[g].gain, 0, DevOpcode.EXTSERVER_ACK_INMODDATA);
                }
            }
            else if (tmp_data.eq.param.curr_eq == EQType.PEQ)
            {
                // Value 3 marks the prototype as not yet chosen. GetPrototypeFromType is called
                // for each band's type until it returns something other than 3, so the first band
                // with a real prototype decides it for the whole EQ.
                EQProt e_prot = (EQProt)3;
                for (int p = 0; p < CommonDef.NUMBAND_PEQ5; p++)
                {
                    // All five enable flags share the byte at +69, with band p at bit p.
                    tmp_data.eq.param.peq5[p].enable = (ret_data[offsetAlignment + 68 + 1 + 0] >> p & 0x1) == 0x1 ? true : false;
                    // Filter types start at +103, one byte per band; only the low six bits are
                    // kept.
                    tmp_data.eq.param.peq5[p].type = (EQFilterType)(ret_data[offsetAlignment + 102 + 1 + p] & 0x3F);

                    // Gain is decoded only for types outside this list. For LPF, HPF, BPF, NOTCH,
                    // ALLPASS and BYPASS the existing gain is kept. Band gains start at +73.
                    if (!(tmp_data.eq.param.peq5[p].type == EQFilterType.LPF || tmp_data.eq.param.peq5[p].type == EQFilterType.HPF || tmp_data.eq.param.peq5[p].type == EQFilterType.BPF
                        || tmp_data.eq.param.peq5[p].type == EQFilterType.NOTCH || tmp_data.eq.param.peq5[p].type == EQFilterType.ALLPASS || tmp_data.eq.param.peq5[p].type == EQFilterType.BYPASS))
                    {
                        tmp_data.eq.param.peq5[p].gain = (ret_data[offsetAlignment + 72 + 1 + p] - 192.0f) / 2.0f;
                    }

                    // Q is a byte in tenths, so 7 gives 0.7 and 255 gives 25.5.
                    tmp_data.eq.param.peq5[p].Q = (float)(ret_data[offsetAlignment + 132 + 1 + p] / 10.0);

                    // Frequencies are signed 16-bit pairs starting at +163, two bytes per band, so
                    // band 2 reads +167 and +168.
                    b = BitConverter.ToInt16(ret_data, offsetAlignment + 162 + 1 + p * 2);
                    tmp_data.eq.param.peq5[p].freq = b;

                    if (e_prot == (EQProt)3 /* NOP */) e_prot = Utility.GetPrototypeFromType(tmp_data.eq.param.peq5[p].type);
                }

                // Every band gets the same prototype, so the bands of one EQ always agree on it.
                // This runs before the type check below, so the prototype is taken from the raw
                // types.
                for (int p = 0; p < CommonDef.NUMBAND_PEQ5; p++)
                {
                    tmp_data.eq.param.peq5[p].prot = e_prot;
                }

                for (int p = 0; p < CommonDef.NUMBAND_PEQ5; p++)
                {
                    // Types 26 and above are reset to BYPASS and reported. Ripple is never read
                    // from the message, but it still goes through the same check as the decoded
                    // fields.
                    if (!((int)tmp_data.eq.param.peq5[p].type < 26))
                    {
                        tmp_data.eq.param.peq5[p].type = EQFilterType.BYPASS;
                        OutDebugInvalidData(DevOpcode.EXTSERVER_ACK_INMODDATA);
                    }
                    CheckFloatData(ref tmp_data.eq.param.peq5[p].gain, 0.0f, DevOpcode.EXTSERVER_ACK_INMODDATA);
                    CheckFloatData(ref tmp_data.eq.param.peq5[p].Q, 0.0f, DevOpcode.EXTSERVER_ACK_INMODDATA);
                    CheckFloatData(ref tmp_data.eq.param.peq5[p].freq, 0.0f, DevOpcode.EXTSERVER_ACK_INMODDATA);
                    CheckFloatData(ref tmp_data.eq.param.peq5[p].ripple, 0.0f, DevOpcode.EXTSERVER_ACK_INMODDATA);
                }
            }
            else if (tmp_data.eq.param.curr_eq == EQType.PEQ10)
            {
                // Same layout and steps as the five-band branch, but over NUMBAND_PEQ10 bands.
                EQProt e_prot = (EQProt)3;
                for (int p = 0; p < CommonDef.NUMBAND_PEQ10; p++)
                {
                    // Ten bands need two enable bytes: band p uses bit p%8 of byte +69+p/8, so
                    // band 9 reads bit 1 of +70.
                    int pos = p / 8;
                    int offset = p % 8;
                    tmp_data.eq.param.peq10[p].enable = (ret_data[offsetAlignment + 68 + 1 + pos] >> offset & 0x1) == 0x1 ? true : false;
                    tmp_data.eq.param.peq10[p].type = (EQFilterType)(ret_data[offsetAlignment + 102 + 1 + p] & 0x3F);

                    if (!(tmp_data.eq.param.peq10[p].type == EQFilterType.LPF || tmp_data.eq.param.peq10[p].type == EQFilterType.HPF || tmp_data.eq.param.peq10[p].type == EQFilterType.BPF
                        || tmp_data.eq.param.peq10[p].type == EQFilterType.NOTCH || tmp_data.eq.param.peq10[p].type == EQFilterType.ALLPASS || tmp_data.eq.param.peq10[p].type == EQFilterType.BYPASS))
                    {
                        tmp_data.eq.param.peq10[p].gain = (ret_data[offsetAlignment + 72 + 1 + p] - 192.0f) / 2.0f;
                    }

                    tmp_data.eq.param.peq10[p].Q = (float)(ret_data[offsetAlignment + 132 + 1 + p] / 10.0);

                    b = BitConverter.ToInt16(ret_data, offsetAlignment + 162 + 1 + p * 2);
                    tmp_data.eq.param.peq10[p].freq = b;

                    if (e_prot == (EQProt)3 /* NOP */) e_prot = Utility.GetPrototypeFromType(tmp_data.eq.param.peq10[p].type);
                }

                for (int p = 0; p < CommonDef.NUMBAND_PEQ10; p++)
                {
                    tmp_data.eq.param.peq10[p].prot = e_prot;
                }

                for (int p = 0; p < CommonDef.NUMBAND_PEQ10; p++)
                {
                    if (!((int)tmp_data.eq.param.peq10[p].type < 26))
                    {
                        tmp_data.eq.param.peq10[p].type = EQFilterType.BYPASS;
                        OutDebugInvalidData(DevOpcode.EXTSERVER_ACK_INMODDATA);
                    }
                    CheckFloatData(ref tmp_data.eq.param.peq10[p].gain, 0.0f, DevOpcode.EXTSERVER_ACK_INMODDATA);
                    CheckFloatData(ref tmp_data.eq.param.peq10[p].Q, 0.0f, DevOpcode.EXTSERVER_ACK_INMODDATA);
                    CheckFloatData(ref tmp_data.eq.param.peq10[p].freq, 0.0f, DevOpcode.EXTSERVER_ACK_INMODDATA);
                    CheckFloatData(ref tmp_data.eq.param.peq10[p].ripple, 0.0f, DevOpcode.EXTSERVER_ACK_INMODDATA);
                }
            }


            tmp_data.mixer.bUse = true;
            {
                // Matrix width depends on firmware: 8 entries before the 16-channel revision, 16
                // before the 32-channel revision, and 32 after that.
                int matrix_sz = 32;
                if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) matrix_sz = 8;
                else if (rev < CommonDef.GetFWRevChange(RevChange._32CHANNEL)) matrix_sz = 16;
                // c limits the copy so that group start plus c never passes the end of mixer_val.
                // If the group start is at or past the end, c is zero or negative and the loop
                // writes nothing.
                int c = Math.Min(matrix_sz, tmp_data.mixer.param.map.mixer_val.Length - offsetGroup * CommonDef.NUMCHDSP_MAX);
                for (int i = 0; i < c; i++)
                {
                    // Input mixer levels start at +5, and each byte is halved, so 64 gives 32.0.
                    tmp_data.mixer.param.map.mixer_val[offsetGroup * CommonDef.NUMCHDSP_MAX + i] = ret_data[offsetAlignment + 4 + 1 + i] / 2.0;
                    CheckDoubleData(ref tmp_data.mixer.param.map.mixer_val[offsetGroup * CommonDef.NUMCHDSP_MAX + i], 0.0, DevOpcode.EXTSERVER_ACK_INMODDATA);
                }
            }

            {
                int matrix_sz = 32;
                if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) matrix_sz = 8;
                else if (rev < CommonDef.GetFWRevChange(RevChange._32CHANNEL)) matrix_sz = 16;
                // Same rule applied to the caller's xoinmap, whose levels start at +37, 32 bytes
                // after the input mixer block.
                int c = Math.Min(matrix_sz, xoinmap.mixer_val.Length - offsetGroup * CommonDef.NUMCHDSP_MAX);
                for (int i = 0; i < c; i++)
                {
                    xoinmap.mixer_val[offsetGroup * CommonDef.NUMCHDSP_MAX + i] = ret_data[offsetAlignment + 36 + 1 + i] / 2.0;
                    CheckDoubleData(ref xoinmap.mixer_val[offsetGroup * CommonDef.NUMCHDSP_MAX + i], 0.0, DevOpcode.EXTSERVER_ACK_INMODDATA);
                }
            }

            // Noise masking is read only on stereo firmware, with bit 7 of the flag byte as its
            // enable.
            if (fw_type == FWType.STEREO_TYPE)
            {
                tmp_data.nmask.bUse = true;
                tmp_data.nmask.bBypass = (ret_data[offsetAlignment + 0] >> 7 & 0x1) == 0x1 ? false : true;
            }
            // Cross-point firmware carries the ANC mutes in bits 5 and 6. Before the SPLITANCMUTE
            // revision there is only one mute bit, so bMute2 copies bMute1.
            if (fw_type == FWType.CROSSP_TYPE)
            {
                tmp_data.anc.bUse = true;
                tmp_data.anc.bBypass = (ret_data[offsetAlignment + 0] >> 4 & 0x1) == 0x1 ? false : true;

                tmp_data.anc.param.bMute1 = (ret_data[offsetAlignment + 0] >> 5 & 0x1) == 0x1 ? true : false;
                if (rev >= CommonDef.GetFWRevChange(RevChange.SPLITANCMUTE))
                    tmp_data.anc.param.bMute2 = (ret_data[offsetAlignment + 0] >> 6 & 0x1) == 0x1 ? true : false;
                else tmp_data.anc.param.bMute2 = tmp_data.anc.param.bMute1;
            }

            // 3D audio fields exist only on stereo firmware from AUDIO3D_3RDPART on. Bit 3 of +227
            // is the enable and its high nibble the upmixer type; the raw angle and speed bytes at
            // +228 and +229 are converted by DSPWrapper. Random upmix reuses the circular speed.
            if (rev >= CommonDef.GetFWRevChange(RevChange.AUDIO3D_3RDPART) && fw_type == FWType.STEREO_TYPE)
            {
                tmp_data.audio3D.bUse = true;
                tmp_data.audio3D.bBypass = (ret_data[offsetAlignment + 227] >> 3 & 0x1) == 0x1 ? false : true;
                tmp_data.audio3D.param.upmixer.type = (UpmixerType)(ret_data[offsetAlignment + 227] >> 4 & 0xF);

                tmp_data.audio3D.param.upmixer.fixedupmix.angle = DSPWrapper.ConvertUpmixerAngle_Wrapper(ret_data[offsetAlignment + 228]);
                tmp_data.audio3D.param.upmixer.circular.speed = DSPWrapper.ConvertUpmixerSpeed_Wrapper(ret_data[offsetAlignment + 229]);
                tmp_data.audio3D.param.upmixer.random.speed = tmp_data.audio3D.param.upmixer.circular.speed;
            }

        FUNCTION_END:
            return e;
        }

        /// <summary>
        /// Output-module counterpart of the input parser, with its own ack opcode and error code.
        /// There is no group byte and no mixer data. Only eqout1 is decoded in full; eqout2 and
        /// multilim get only a bypass flag, and limiter gets a bypass flag and bUse.
        /// </summary>
        public static ErrorLog Parse_GetOutModuleExternalChange(uint rev, byte[] ret_data, int len, ref ParseOutMod_TmpData tmp_data)
        {
            ErrorLog e = ErrorLog.NONE;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) { e = ErrorLog.RECVFAIL_EXTSERVER_OUTMOD; goto FUNCTION_END; }
            if (ret_data[1] != DevOpcode.EXTSERVER_ACK_OUTMODDATA) { e = ErrorLog.RECVFAIL_EXTSERVER_OUTMOD; goto FUNCTION_END; }

            int offsetAlignment = 13;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG)) offsetAlignment = 2;

            // Flag bits, where a set bit means active: 0 gain, 1 delay, 2 eqout1, 3 eqout2, 4
            // limiter, 5 multilim. Bit 7 is mute.
            tmp_data.gain.bBypass = (ret_data[offsetAlignment + 0] & 0x1) == 0x1 ? false : true;
            tmp_data.delay.bBypass = (ret_data[offsetAlignment + 0] >> 1 & 0x1) == 0x1 ? false : true;
            tmp_data.eqout1.bBypass = (ret_data[offsetAlignment + 0] >> 2 & 0x1) == 0x1 ? false : true;
            tmp_data.eqout2.bBypass = (ret_data[offsetAlignment + 0] >> 3 & 0x1) == 0x1 ? false : true;
            tmp_data.limiter.bBypass = (ret_data[offsetAlignment + 0] >> 4 & 0x1) == 0x1 ? false : true;
            tmp_data.multilim.bBypass = (ret_data[offsetAlignment + 0] >> 5 & 0x1) == 0x1 ? false : true;
            tmp_data.bMute = (ret_data[offsetAlignment + 0] >> 7 & 0x1) == 0x1 ? true : false;


            tmp_data.eqout1.bUse = true;
            switch ((byte)(ret_data[offsetAlignment + 1] >> 5 & 0x7))
            {
                case 0: tmp_data.eqout1.param.curr_eq = EQType.GEQ30; break;
                case 1: tmp_data.eqout1.param.curr_eq = EQType.PEQ; break;
                case 2: tmp_data.eqout1.param.curr_eq = EQType.PEQ10; break;
                default: tmp_data.eqout1.param.curr_eq = (EQType)(-1); break;
            }

            // The output EQ block sits closer to the start than in the input message: gains from
            // +9, enable bits from +5, types from +39, Q from +69 and frequencies from +99.
            if (tmp_data.eqout1.param.curr_eq == EQType.GEQ30)
            {
                for (int g = 0; g < CommonDef.NUMBAND_GEQ30; g++)
                {
                    tmp_data.eqout1.param.geq30[g].gain = (ret_data[offsetAlignment + 8 + 1 + g] - 192.0f) / 2.0f;
                }

                // Checks run in a separate pass, after all band gains have been decoded.
                for (int g = 0; g < CommonDef.NUMBAND_GEQ30; g++)
                    CheckFloatData(ref tmp_data.eqout1.param.geq30[g].gain, 0, DevOpcode.EXTSERVER_ACK_OUTMODDATA);
            }
            else if (tmp_data.eqout1.param.curr_eq == EQType.PEQ)
            {
                EQProt e_prot = (EQProt)3;
                for (int p = 0; p < CommonDef.NUMBAND_PEQ5; p++)
                {
                    tmp_data.eqout1.param.peq5[p].enable = (ret_data[offsetAlignment + 4 + 1 + 0] >> p & 0x1) == 0x1 ? true : false;
                    tmp_data.eqout1.param.peq5[p].type = (EQFilterType)(ret_data[offsetAlignment + 38 + 1 + p] & 0x3F);

                    if (!(tmp_data.eqout1.param.peq5[p].type == EQFilterType.LPF || tmp_data.eqout1.param.peq5[p].type == EQFilterType.HPF || tmp_data.eqout1.param.peq5[p].type == EQFilterType.BPF
                        || tmp_data.eqout1.param.peq5[p].type == EQFilterType.NOTCH || tmp_data.eqout1.param.peq5[p].type == EQFilterType.ALLPASS || tmp_data.eqout1.param.peq5[p].type == EQFilterType.BYPASS))
                    {
                        tmp_data.eqout1.param.peq5[p].gain = (float)((ret_data[offsetAlignment + 8 + 1 + p] - 192) / 2.0f);
                    }

                    tmp_data.eqout1.param.peq5[p].Q = (float)(ret_data[offsetAlignment + 68 + 1 + p] / 10.0f);
                    // Each band's frequency is a host-order int16 at +99+2p, so band 1 reads +101
                    // and +102.
                    short b = BitConverter.ToInt16(ret_data, offsetAlignment + 98 + 1 + p * 2);
                    tmp_data.eqout1.param.peq5[p].freq = b;
                    if (e_prot == (EQProt)3 /* NOP */) e_prot = Utility.GetPrototypeFromType(tmp_data.eqout1.param.peq5[p].type);
                }

                for (int p = 0; p < CommonDef.NUMBAND_PEQ5; p++)
                {
                    tmp_data.eqout1.param.peq5[p].prot = e_prot;
                }

                for (int p = 0; p < CommonDef.NUMBAND_PEQ5; p++)
                {
                    if (!((int)tmp_data.eqout1.param.peq5[p].type < 26))
                    {
                        tmp_data.eqout1.param.peq5[p].type = EQFilterType.BYPASS;
                        OutDebugInvalidData(DevOpcode.EXTSERVER_ACK_OUTMODDATA);
                    }
                    CheckFloatData(ref tmp_data.eqout1.param.peq5[p].gain, 0.0f, DevOpcode.EXTSERVER_ACK_OUTMODDATA);
                    CheckFloatData(ref tmp_data.eqout1.param.peq5[p].Q, 0.0f, DevOpcode.EXTSERVER_ACK_OUTMODDATA);
                    CheckFloatData(ref tmp_data.eqout1.param.peq5[p].freq, 0.0f, DevOpcode.EXTSERVER_ACK_OUTMODDATA);
                    CheckFloatData(ref tmp_data.eqout1.param.peq5[p].ripple, 0.0f, DevOpcode.EXTSERVER_ACK_OUTMODDATA);
                }
            }
            else if (tmp_data.eqout1.param.curr_eq == EQType.PEQ10)
            {
                // Ten-band layout as in the input parser: band p's enable is bit p%8 of byte
                // +5+p/8.
                EQProt e_prot = (EQProt)3;
                for (int p = 0; p < CommonDef.NUMBAND_PEQ10; p++)
                {
                    int pos = p / 8;
                    int offset = p % 8;
                    tmp_data.eqout1.param.peq10[p].enable = (ret_data[offsetAlignment + 4 + 1 + pos] >> offset & 0x1) == 0x1 ? true : false;
                    tmp_data.eqout1.param.peq10[p].type = (EQFilterType)(ret_data[offsetAlignment + 38 + 1 + p] & 0x3F);

                    if (!(tmp_data.eqout1.param.peq10[p].type == EQFilterType.LPF || tmp_data.eqout1.param.peq10[p].type == EQFilterType.HPF || tmp_data.eqout1.param.peq10[p].type == EQFilterType.BPF
                        || tmp_data.eqout1.param.peq10[p].type == EQFilterType.NOTCH || tmp_data.eqout1.param.peq10[p].type == EQFilterType.ALLPASS || tmp_data.eqout1.param.peq10[p].type == EQFilterType.BYPASS))
                    {
                        tmp_data.eqout1.param.peq10[p].gain = (float)((ret_data[offsetAlignment + 8 + 1 + p] - 192) / 2.0f);
                    }

                    tmp_data.eqout1.param.peq10[p].Q = (float)(ret_data[offsetAlignment + 68 + 1 + p] / 10.0f);
                    short b = BitConverter.ToInt16(ret_data, offsetAlignment + 98 + 1 + p * 2);
                    tmp_data.eqout1.param.peq10[p].freq = b;
                    if (e_prot == (EQProt)3 /* NOP */) e_prot = Utility.GetPrototypeFromType(tmp_data.eqout1.param.peq10[p].type);
                }

                for (int p = 0; p < CommonDef.NUMBAND_PEQ10; p++)
                {
                    tmp_data.eqout1.param.peq10[p].prot = e_prot;
                }

                for (int p = 0; p < CommonDef.NUMBAND_PEQ10; p++)
                {
                    if (!((int)tmp_data.eqout1.param.peq10[p].type < 26))
                    {
                        tmp_data.eqout1.param.peq10[p].type = EQFilterType.BYPASS;
                        OutDebugInvalidData(DevOpcode.EXTSERVER_ACK_OUTMODDATA);
                    }
                    CheckFloatData(ref tmp_data.eqout1.param.peq10[p].gain, 0.0f, DevOpcode.EXTSERVER_ACK_OUTMODDATA);
                    CheckFloatData(ref tmp_data.eqout1.param.peq10[p].Q, 0.0f, DevOpcode.EXTSERVER_ACK_OUTMODDATA);
                    CheckFloatData(ref tmp_data.eqout1.param.peq10[p].freq, 0.0f, DevOpcode.EXTSERVER_ACK_OUTMODDATA);
                    CheckFloatData(ref tmp_data.eqout1.param.peq10[p].ripple, 0.0f, DevOpcode.EXTSERVER_ACK_OUTMODDATA);
                }
            }


            tmp_data.limiter.bUse = true;

            tmp_data.gain.bUse = true;
            tmp_data.delay.bUse = true;

            // Gain, phase and delay use the same bytes and encodings as in the input module, but
            // are decoded after the EQ here.
            tmp_data.gain.param.gain = (ret_data[offsetAlignment + 2] - 192) / 2.0;
            tmp_data.gain.param.bPhaseInv = (ret_data[offsetAlignment + 1] & 0x1) == 0x1 ? true : false;

            short a = BitConverter.ToInt16(ret_data, offsetAlignment + 3);
            tmp_data.delay.param.delay_time = a / 100000.0;
            CheckDoubleData(ref tmp_data.gain.param.gain, 0, DevOpcode.EXTSERVER_ACK_OUTMODDATA);
            CheckDoubleData(ref tmp_data.delay.param.delay_time, 0, DevOpcode.EXTSERVER_ACK_OUTMODDATA);

        FUNCTION_END:
            return e;
        }
        #endregion

        #region EXTERNAL HW CONTROL
        /// <summary>
        /// Reads the selected position for each of eight hardware preset controls. Bytes 2 to 9
        /// hold the position counts and bytes 10 to 17 the current positions. A current position at
        /// or past its count is clamped to count-1, so count 4 with position 6 becomes 3.
        /// CheckIsValid runs once, after all eight pairs are stored.
        /// </summary>
        public static ErrorLog Parse_GetCurrSelHWPreset(byte[] ret_data, int len, ExternalHWControl info)
        {
            ErrorLog e = ErrorLog.NONE;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) { e = ErrorLog.RECVFAIL_EXTHWPRESET; goto FUNCTION_END; }
            if (ret_data[1] != DevOpcode.PRESETHW_ACK_CURRSEL) { e = ErrorLog.RECVFAIL_EXTHWPRESET; goto FUNCTION_END; }

            for (int pow = 0; pow < 8; ++pow)
            {
                info.num_pos[pow] = ret_data[2 + pow + 0];
                info.curr_pos[pow] = ret_data[2 + pow + 8];

                if (info.curr_pos[pow] < 0) info.curr_pos[pow] = 0;
                if (!(info.curr_pos[pow] < info.num_pos[pow])) info.curr_pos[pow] = info.num_pos[pow] - 1;
            }

            info.CheckIsValid();

        FUNCTION_END:
            return e;
        }

        /// <summary>
        /// Copies per-block hardware-preset usage masks into info.used_mask, at most 32 bytes each
        /// and never more than the target array holds. FIR-in starts at byte 2, EQ-in at 34,
        /// EQ-out1 at 66, delay-out at 98, gain-in at 130 and crossover at 162. The last two are
        /// read only from their firmware revisions on; before that the existing masks are left
        /// unchanged.
        /// </summary>
        public static ErrorLog Parse_GetBlockInfoHWPreset(uint rev, byte[] ret_data, int len, ExternalHWControl info)
        {
            ErrorLog e = ErrorLog.NONE;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) { e = ErrorLog.RECVFAIL_EXTHWPRESET; goto FUNCTION_END; }
            if (ret_data[1] != DevOpcode.PRESETHW_ACK_BLOCKINFO) { e = ErrorLog.RECVFAIL_EXTHWPRESET; goto FUNCTION_END; }

            {
                int c = Math.Min(32, info.used_mask.firin.Length);
                for (int i = 0; i < c; i++) info.used_mask.firin[i] = ret_data[2 + i];
            }
            {
                int c = Math.Min(32, info.used_mask.eqin.Length);
                for (int i = 0; i < c; i++) info.used_mask.eqin[i] = ret_data[34 + i];
            }
            {
                int c = Math.Min(32, info.used_mask.eqout1.Length);
                for (int i = 0; i < c; i++) info.used_mask.eqout1[i] = ret_data[66 + i];
            }
            {
                int c = Math.Min(32, info.used_mask.delayout.Length);
                for (int i = 0; i < c; i++) info.used_mask.delayout[i] = ret_data[98 + i];
            }
            if (!(rev < CommonDef.GetFWRevChange(RevChange.XOVER_HWPRESET)))
            {
                int c = Math.Min(32, info.used_mask.xover.Length);
                for (int i = 0; i < c; i++) info.used_mask.xover[i] = ret_data[162 + i];
            }
            if (!(rev < CommonDef.GetFWRevChange(RevChange.GAININ_HWPRESET)))
            {
                int c = Math.Min(32, info.used_mask.gainin.Length);
                for (int i = 0; i < c; i++) info.used_mask.gainin[i] = ret_data[130 + i];
            }

        FUNCTION_END:
            return e;
        }
        #endregion

        #region INPUT MODULE
        /// <summary>
        /// Copies BARKCURVE_LEN 32-bit floats into curve, starting right after the single opcode
        /// byte and widening each to double. curve must hold at least that many entries.
        /// </summary>
        public static ErrorLog Parse_GetNoiseMaskingRealTimeCurve(byte[] ret_data, int len, double[] curve)
        {
            ErrorLog e = ErrorLog.NONE;

            if (ret_data[0] != DevOpcode.INMOD_ACK_NMRTCURVE) { e = ErrorLog.RECVFAIL_INMOD_NMRTCURVE; goto FUNCTION_END; }

            for (int i = 0; i < CommonDef.BARKCURVE_LEN; i++)
            {
                float a = BitConverter.ToSingle(ret_data, 1 + i * 4 + 0);
                curve[i] = a;
            }

        FUNCTION_END:
            return e;
        }

        /// <summary>
        /// Handles a noise-masking path identification reply, which is either a warning or a
        /// result. A warning checks the left-channel failure bit before the right. On firmware from
        /// IDENT_GETIRINFO on it also sets noise_lvl to byte 2 minus 255, so 200 gives -55.0. In
        /// the warning case curve and delay are left unchanged. Any opcode other than the result or
        /// warning yields RECVFAIL_IDENT_IR.
        /// </summary>
        public static ErrorLog Parse_GetNMIdentPath(uint rev, byte[] ret_data, int len, double[] curve, ref int delay, ref double noise_lvl)
        {
            ErrorLog e = ErrorLog.NONE;

            if (ret_data[0] == DevOpcode.IDENT_ACK_IRWARNING)
            {
                if ((ret_data[1] & 0x1) == 0x1) e = ErrorLog.INMOD_NMMIXER_SET_FAIL_LEFT_CH;
                else if ((ret_data[1] >> 1 & 0x1) == 0x1) e = ErrorLog.INMOD_NMMIXER_SET_FAIL_RIGHT_CH;
                else e = ErrorLog.NONE;

                if (!(rev < CommonDef.GetFWRevChange(RevChange.IDENT_GETIRINFO)))
                {
                    noise_lvl = (ret_data[2] - 255.0);
                }
            }
            else if (ret_data[0] != DevOpcode.IDENT_ACK_NMPATH_DLY)
            {
                e = ErrorLog.RECVFAIL_IDENT_IR;
            } else
            {
                // Result payload: the curve floats start at byte 2, and the delay is a 32-bit
                // integer read at fixed byte 98 whatever BARKCURVE_LEN is.
                for (int i = 0; i < CommonDef.BARKCURVE_LEN; i++)
                {
                    float a = BitConverter.ToSingle(ret_data, 2 + i * 4 + 0);
                    curve[i] = a;
                }

                delay = BitConverter.ToInt32(ret_data, 98);
            }

            return e;
        }
        #endregion
    }
}
