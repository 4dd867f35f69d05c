/*
 * Turns raw device replies into application parameter objects: a channel EQ reply, a custom EQ
 * reply made of second-order sections, and a live-memory status reply. Each parser first checks
 * the opcode in byte 0 and returns an ErrorLog code. The two EQ parsers pick between an older and
 * a newer byte layout by comparing the firmware revision with the PERCEPTBLOCKwFIR change point;
 * in the newer layout the channel is a 16-bit value at offset 7, the front-protect index is at 9,
 * and flag bytes sit at 10 and 13. When a channel or protect check fails, the code jumps to
 * exitnow before any ref output is assigned.
 */
using CommonDefLibrary;
using Shared;
using System;
using System.Linq;
using System.Windows;

namespace veltaVik
{
    public partial class MsgParser
    {
        // 5.2.1.1 IOMOD::ACK_EQ
        public static ErrorLog Parse_GetEQParams(uint rev, int lv, int ch, int SR, byte[] ret_data, int len, ref EQChannelParams param_in, ref EQChannelParams param_out, ref bool bBypass)
        {
            // Stays OK unless a check below replaces it; the final log_invalid test can still turn
            // a successful parse into INVALID_DATA.
            ErrorLog err = ErrorLog.OK;
            // Collects every range or type problem found while decoding, so one bad band does not
            // stop the rest of the reply being parsed.
            bool log_invalid = false;

            // Decides which output receives the result: 1 fills param_out and 0 fills param_in, so
            // each call fills at most one of them.
            int baseParam = 1;

            // A custom-EQ reply is reported with its own code so the caller can hand the same
            // buffer to Parse_GetEQParamsCustom.
            if (ret_data[0] == DevOpcode.IOMOD_ACK_EQCUSTOM)
            {
                err = ErrorLog.EQ_TYPE_CUSTOM;
            }
            else if (ret_data[0] != DevOpcode.IOMOD_ACK_EQ)
            {
                err = ErrorLog.WRONG_MSG;
            }
            else
            {
                // baseidx is where the EQ body starts: 13 in the newer layout and 3 in the older
                // one, and every band offset below is relative to it.
                int baseidx = 13;

                if (rev < CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                {
                    baseidx = 3;

                    // In the older layout the channel is a single byte, so channel numbers above
                    // 255 cannot be matched here.
                    int nchannel = ret_data[1];

                    if (nchannel != ch) { err = ErrorLog.CHANNEL_ERR; goto exitnow; }

                    // Bit 7 of the flag byte set means the reply belongs to param_in.
                    if (((ret_data[2] >> 7) & 1) == 1) baseParam = 0;
                    // Bit 0 set means the block is active, so bBypass gets the inverse of the bit.
                    bBypass = (((ret_data[2]) & 1) == 1) ? false : true;

                    int isCustomAudio = (ret_data[2] >> 3) & 1;
                    int index_frontprotect = (ret_data[2] >> 4) & 7;
                }
                else
                {
                    // The channel is read as a 16-bit value in the host's byte order, from bytes 7
                    // and 8.
                    short nch = BitConverter.ToInt16(ret_data, 7);
                    int nchannel = (int)nch;

                    if (nchannel != ch) { err = ErrorLog.CHANNEL_ERR; goto exitnow; }

                    int index_frontprotect = (int)ret_data[9];

                    // The newer layout carries the front-protect level, and a reply for another
                    // level is refused before anything is decoded.
                    if (index_frontprotect != lv) { err = ErrorLog.FRONTPROTECT_ERR; goto exitnow; }

                    // In this layout the active flag is bit 3 of byte 13; set gives bBypass false.
                    bBypass = (((ret_data[13] >> 3) & 1) == 1) ? false : true;

                    int isCustomAudio = (ret_data[10] >> 3) & 1;
                    if (((ret_data[10] >> 7) & 1) == 1) baseParam = 0;
                    bool isEQTailAdded = ((ret_data[10] >> 6) & 1) == 1;
                }
                EQType curr_eq;
                curr_eq = EQType.UNSPECIFIED;
                // Only the low three bits of the first body byte pick the EQ kind, so codes 5 to 7
                // end up UNSPECIFIED and flag the reply as invalid.
                switch ((byte)(ret_data[baseidx] & 7))
                {
                    case 0: curr_eq = EQType.GEQ30; break;
                    case 1: curr_eq = EQType.PEQ5; break;
                    case 2: curr_eq = EQType.PEQ10; break;
                    case 3: curr_eq = EQType.PhEQ; break;
                    case 4: curr_eq = EQType.HYBRID; break;
                    default: curr_eq = EQType.UNSPECIFIED; log_invalid = true; break;
                }
                if ((int)curr_eq >= 9)
                {
                    curr_eq = EQType.UNSPECIFIED;
                    OutDebugInvalidData(DevOpcode.IOMOD_GET_EQ);
                    log_invalid = true;
                }

                // Values are built in a fresh object and copied to the chosen output only at the
                // end, so a jump to exitnow leaves both outputs untouched.
                EQChannelParams param = new EQChannelParams(SR, curr_eq);

                param.bEnable_peq10_v15b = ((ret_data[baseidx] >> 6) & 1) == 1 ? true : false;
                param.bEnable_pheq_v15b = ((ret_data[baseidx] >> 7) & 1) == 1 ? true : false;

                float val;

                if (param.curr_eq == EQType.GEQ30)
                {
                    for (int i = 0; i < CommonDef.NUMBAND_GEQ30; i++)
                    {
                        // Each GEQ band has a 4-byte float at baseidx+35+4i, holding a linear
                        // value that 20*log10 turns into decibels; for example 2.0 gives about
                        // 6.02 dB and 0.5 gives about -6.02 dB.
                        val = BitConverter.ToSingle(ret_data, baseidx + 35 + i * 4);
                        param.geq30[i].gain = (float)(20.0 * Math.Log10(val));
                    }

                    for (int i = 0; i < CommonDef.NUMBAND_GEQ30; i++)
                        log_invalid |= CheckFloatData(ref param.geq30[i].gain, 0, DevOpcode.IOMOD_GET_EQ);
                }
                else if (param.curr_eq == EQType.PEQ5)
                {
                    float temp_ripple = 1.0f;
                    EQProt temp_prot = EQProt.UNSPECIFIED;

                    for (int i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
                    {
                        // Band enable flags are packed one bit per band into byte baseidx+1, with
                        // band i at bit i.
                        param.peq5[i].enable = (((ret_data[baseidx + 1] >> i) & 1) == 1) ? true : false;
                        // The filter type is taken from the low six bits of one byte per band,
                        // starting at baseidx+5.
                        param.peq5[i].type = (EQFilterType)(ret_data[baseidx + 5 + i] & 0x3f);

                        val = BitConverter.ToSingle(ret_data, baseidx + 35 + i * 4);
                        // For these filter types the float in the gain slot is read as ripple, in
                        // dB, and the band's gain keeps its constructor value; when several bands
                        // qualify, the last one sets the shared ripple.
                        if (param.peq5[i].type == EQFilterType.LOWPASS || param.peq5[i].type == EQFilterType.PASS || param.peq5[i].type == EQFilterType.HIGHPASS || param.peq5[i].type == EQFilterType.HIGHSHELF || param.peq5[i].type == EQFilterType.LOWSHELF || param.peq5[i].type == EQFilterType.NOTCH)
                            temp_ripple = (float)(20.0 * Math.Log10(val));
                        else
                            param.peq5[i].gain = (float)(20.0 * Math.Log10(val));

                        // Q and frequency follow in two more blocks of 4-byte floats at
                        // baseidx+155 and baseidx+275, with the same per-band stride as gain.
                        val = BitConverter.ToSingle(ret_data, baseidx + 155 + i * 4);
                        param.peq5[i].Q = val;

                        val = BitConverter.ToSingle(ret_data, baseidx + 275 + i * 4);
                        param.peq5[i].freq = val;

                        // The prototype comes from the first band whose type maps to a known
                        // prototype, and later bands do not change it.
                        if (temp_prot == EQProt.UNSPECIFIED) temp_prot = Utility.GetPrototypeFromType(param.peq5[i].type);
                    }

                    // Ripple and prototype are stored once for the whole PEQ, so the values found
                    // above are copied into every band.
                    for (int i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
                    {
                        param.peq5[i].ripple = temp_ripple;
                        param.peq5[i].prot = temp_prot;
                    }

                    for (int i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
                    {
                        // An out-of-range type is replaced by MIDPASS so later code always sees a
                        // valid enum value, and the reply is marked invalid.
                        if ((int)param.peq5[i].type >= (int)EQFilterType.UNKNOWN)
                        {
                            param.peq5[i].type = EQFilterType.MIDPASS;
                            OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                            log_invalid = true;
                        }

                        // Each CheckFloatData result is ORed in, so a single true result anywhere
                        // makes the method return INVALID_DATA.
                        log_invalid |= CheckFloatData(ref param.peq5[i].gain, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.peq5[i].Q, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.peq5[i].freq, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.peq5[i].ripple, 0, DevOpcode.IOMOD_GET_EQ);
                    }
                }
                else if (param.curr_eq == EQType.PEQ10)
                {
                    float temp_ripple = 1.0f;
                    EQProt temp_prot = EQProt.UNSPECIFIED;

                    for (int i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                    {
                        // Ten-band enable bits span two bytes: bands 0 to 7 use byte baseidx+1,
                        // and bands 8 and 9 use bits 0 and 1 of byte baseidx+2.
                        if (i < 8)
                            param.peq10[i].enable = (((ret_data[baseidx + 1] >> i) & 1) == 1) ? true : false;
                        else
                            param.peq10[i].enable = (((ret_data[baseidx + 2] >> (i - 8)) & 1) == 1) ? true : false;
                        param.peq10[i].type = (EQFilterType)(ret_data[baseidx + 5 + i] & 0x3f);
                        val = BitConverter.ToSingle(ret_data, baseidx + 35 + i * 4);
                        if (param.peq10[i].type == EQFilterType.LOWPASS || param.peq10[i].type == EQFilterType.PASS || param.peq10[i].type == EQFilterType.HIGHPASS || param.peq10[i].type == EQFilterType.HIGHSHELF || param.peq10[i].type == EQFilterType.LOWSHELF || param.peq10[i].type == EQFilterType.NOTCH)
                            temp_ripple = (float)(20.0 * Math.Log10(val));
                        else
                            param.peq10[i].gain = (float)(20.0 * Math.Log10(val));
                        val = BitConverter.ToSingle(ret_data, baseidx + 155 + i * 4);
                        param.peq10[i].Q = val;
                        val = BitConverter.ToSingle(ret_data, baseidx + 275 + i * 4);
                        param.peq10[i].freq = val;
                        if (temp_prot == EQProt.UNSPECIFIED) temp_prot = Utility.GetPrototypeFromType(param.peq10[i].type);
                    }
                    for (int i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                    {
                        param.peq10[i].ripple = temp_ripple;
                        param.peq10[i].prot = temp_prot;
                    }
                    for (int i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                    {
                        if ((int)param.peq10[i].type >= (int)EQFilterType.UNKNOWN)
                        {
                            param.peq10[i].type = EQFilterType.MIDPASS;
                            OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                            log_invalid = true;
                        }

                        log_invalid |= CheckFloatData(ref param.peq10[i].gain, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.peq10[i].Q, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.peq10[i].freq, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.peq10[i].ripple, 0, DevOpcode.IOMOD_GET_EQ);
                    }
                }
                else if (param.curr_eq == EQType.PhEQ)
                {
                    for (int i = 0; i < CommonDef.NUMBAND_PhEQ; i++)
                    {
                        param.pheq[i].enable = (((ret_data[baseidx + 1] >> i) & 1) == 1) ? true : false;
                        param.pheq[i].type = (EQFilterType)(ret_data[baseidx + 5 + i] & 0x3f);

                        val = BitConverter.ToSingle(ret_data, baseidx + 35 + i * 4);
                        // For phase EQ bands the gain slot holds an angle and is stored as read,
                        // without the dB conversion.
                        param.pheq[i].angle = val;

                        val = BitConverter.ToSingle(ret_data, baseidx + 155 + i * 4);
                        param.pheq[i].Q = val;

                        val = BitConverter.ToSingle(ret_data, baseidx + 275 + i * 4);
                        param.pheq[i].freq = val;
                    }
                    for (int i = 0; i < CommonDef.NUMBAND_PhEQ; i++)
                    {
                        if ((int)param.pheq[i].type >= (int)EQFilterType.UNKNOWN)
                        {
                            param.pheq[i].type = EQFilterType.MIDPASS;
                            OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                            log_invalid = true;
                        }

                        log_invalid |= CheckFloatData(ref param.pheq[i].angle, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.pheq[i].Q, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.pheq[i].freq, 0, DevOpcode.IOMOD_GET_EQ);
                    }
                }
                else if (param.curr_eq == EQType.HYBRID || param.curr_eq == EQType.UPDATE_PEQ10)
                {
                    float temp_ripple = 1.0f;
                    EQProt temp_prot = EQProt.UNSPECIFIED;

                    // In the hybrid layout the PEQ bands and the phase bands share one run of
                    // slots, with the phase bands placed straight after the PEQ bands.
                    int nTotal = CommonDef.NUMBAND_PEQ10 + CommonDef.NUMBAND_PhEQ;

                    for (int i = 0; i < nTotal; i++)
                    {
                        // The slot number i gives both the enable byte and the bit within it: i=11
                        // gives idx1=1 and idx2=3, which is bit 3 of byte baseidx+2.
                        int idx1 = i / 8;
                        int idx2 = i % 8;

                        if (i < CommonDef.NUMBAND_PEQ10)
                        {
                            param.peq10[i].enable = (((ret_data[baseidx + 1 + idx1] >> idx2) & 1) == 1) ? true : false;
                            param.peq10[i].type = (EQFilterType)(ret_data[baseidx + 5 + i] & 0x3f);
                            val = BitConverter.ToSingle(ret_data, baseidx + 35 + i * 4);
                            if (param.peq10[i].type == EQFilterType.LOWPASS || param.peq10[i].type == EQFilterType.PASS || param.peq10[i].type == EQFilterType.HIGHPASS || param.peq10[i].type == EQFilterType.HIGHSHELF || param.peq10[i].type == EQFilterType.LOWSHELF || param.peq10[i].type == EQFilterType.NOTCH)
                                temp_ripple = (float)(20.0 * Math.Log10(val));
                            else
                                param.peq10[i].gain = (float)(20.0 * Math.Log10(val));
                            val = BitConverter.ToSingle(ret_data, baseidx + 155 + i * 4);
                            param.peq10[i].Q = val;

                            val = BitConverter.ToSingle(ret_data, baseidx + 275 + i * 4);
                            param.peq10[i].freq = val;
                            if (temp_prot == EQProt.UNSPECIFIED) temp_prot = Utility.GetPrototypeFromType(param.peq10[i].type);
                        }
                        else
                        {
                            // Phase bands are stored from index 0 of pheq, while the wire offsets
                            // keep using the running slot number i.
                            param.pheq[i - CommonDef.NUMBAND_PEQ10].enable = (((ret_data[baseidx + 1 + idx1] >> idx2) & 1) == 1) ? true : false;
                            param.pheq[i - CommonDef.NUMBAND_PEQ10].type = (EQFilterType)(ret_data[baseidx + 5 + i] & 0x3f);
                            val = BitConverter.ToSingle(ret_data, baseidx + 35 + i * 4);
                            param.pheq[i - CommonDef.NUMBAND_PEQ10].angle = val;
                            val = BitConverter.ToSingle(ret_data, baseidx + 155 + i * 4);
                            param.pheq[i - CommonDef.NUMBAND_PEQ10].Q = val;

                            val = BitConverter.ToSingle(ret_data, baseidx + 275 + i * 4);
                            param.pheq[i - CommonDef.NUMBAND_PEQ10].freq = val;
                        }
                    }

                    for (int i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                    {
                        param.peq10[i].ripple = temp_ripple;
                        param.peq10[i].prot = temp_prot;
                    }

                    for (int i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                    {
                        if ((int)param.peq10[i].type >= (int)EQFilterType.UNKNOWN)
                        {
                            param.peq10[i].type = EQFilterType.MIDPASS;
                            OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                            log_invalid = true;
                        }

                        log_invalid |= CheckFloatData(ref param.peq10[i].gain, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.peq10[i].Q, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.peq10[i].freq, 0, DevOpcode.IOMOD_GET_EQ);
                        log_invalid |= CheckFloatData(ref param.peq10[i].ripple, 0, DevOpcode.IOMOD_GET_EQ);
                    }

                    for (int i = 0; i < CommonDef.NUMBAND_PhEQ; i++)
                    {
                        if ((int)param.pheq[i].type >= (int)EQFilterType.UNKNOWN)
                        {
                            param.pheq[i].type = EQFilterType.MIDPASS;
                            OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                            log_invalid = true;
                        }

                        log_invalid |= CheckFloatData(ref param.pheq[i].angle, 0, DevOpcode.INMOD_GET_DATA);
                        log_invalid |= CheckFloatData(ref param.pheq[i].Q, 0, DevOpcode.INMOD_GET_DATA);
                        log_invalid |= CheckFloatData(ref param.pheq[i].freq, 0, DevOpcode.INMOD_GET_DATA);
                    }
                }

                // A prototype code held in bits 6 and 7 of the type byte, used only as a fallback
                // below.
                EQProt temp_ripple2 = (EQProt)((ret_data[baseidx] >> 6) & 3);

                val = BitConverter.ToSingle(ret_data, baseidx + 403);
                // Adding 1e-10 keeps the logarithm finite when the stored value is 0, and the
                // result is held at 0.1 dB or more: a value of 0 gives -200 dB, which becomes 0.1.
                float temp_ripple3 = (float)Math.Max(0.1, 20.0 * Math.Log10(val + 1e-10));

                if (param.curr_eq == EQType.PEQ5)
                {
                    // When no band produced a prototype, or the ripple is zero, the global
                    // prototype and ripple replace the per-band values for every band.
                    if (param.peq5[0].prot == EQProt.UNSPECIFIED || param.peq5[0].ripple == 0)
                    {
                        for (int i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
                        {
                            param.peq5[i].ripple = temp_ripple3;
                            param.peq5[i].prot = temp_ripple2;
                        }
                    }
                }
                else if (param.curr_eq == EQType.PEQ10 || param.curr_eq == EQType.HYBRID || param.curr_eq == EQType.UPDATE_PEQ10)
                {
                    if (param.peq10[0].prot == EQProt.UNSPECIFIED || param.peq10[0].ripple == 0)
                    {
                        for (int i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                        {
                            param.peq10[i].ripple = temp_ripple3;
                            param.peq10[i].prot = temp_ripple2;
                        }
                    }
                }

                val = BitConverter.ToSingle(ret_data, baseidx + 395);
                // A NaN speaker frequency falls back to 50.
                if (float.IsNaN(val)) val = 50;
                param.speaker_freq = val;

                val = BitConverter.ToSingle(ret_data, baseidx + 399);
                // A NaN speaker Q falls back to 2.
                if (float.IsNaN(val)) val = 2;
                param.speaker_q = val;

                // The same curr_eq is assigned before Copy, and Copy also receives it together
                // with the sample rate.
                if (param_in != null && baseParam == 0)
                {
                    param_in.curr_eq = curr_eq;
                    param_in.Copy(param, SR, curr_eq);
                }
                if (param_out != null && baseParam == 1)
                {
                    param_out.curr_eq = curr_eq;
                    param_out.Copy(param, SR, curr_eq);
                }
            }
            // Reached by normal flow and by the early jumps; on the jumps log_invalid is still
            // false, so the CHANNEL_ERR or FRONTPROTECT_ERR code survives.
            exitnow:

            if (log_invalid) err = ErrorLog.INVALID_DATA;

            return err;
        }

        // 5.2.1.9 IOMOD::ACK_EQCUSTOM
        public static ErrorLog Parse_GetEQParamsCustom(uint rev, ApplicationTab tab, int lv, int ch, byte[] ret_data, int len, ref PerceptChannelParams param, ref bool bypass)
        {
            // Any failed check below leaves the routine through exitnow with this code changed,
            // and param and bypass are not written before those checks.
            ErrorLog err = ErrorLog.OK;

            if (ret_data[0] != DevOpcode.IOMOD_ACK_EQCUSTOM)
            {
                err = ErrorLog.WRONG_MSG;
            }
            else
            {
                if (rev < CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                {
                    int nchannel = ret_data[1];

                    if (nchannel != ch) { err = ErrorLog.CHANNEL_ERR; goto exitnow; }

                    byte index_temp = ret_data[2];

                    // In the older layout bit 3 must be set, bit 7 must be clear, and bits 4 to 6
                    // must equal lv; bit 2 marks an added EQ tail and bit 0 is the active flag.
                    int isCustomAudio = (index_temp >> 3) & 1;
                    int index_frontprotect = (index_temp >> 4) & 7;

                    if (isCustomAudio == 0) { err = ErrorLog.CHANNEL_ERR; goto exitnow; }

                    // ret_data[2] is a byte, so shifting it right by 7 leaves only bit 7.
                    if ((ret_data[2] >> 7) == 1) { err = ErrorLog.CHANNEL_ERR; goto exitnow; }

                    if (index_frontprotect != lv) { err = ErrorLog.FRONTPROTECT_ERR; goto exitnow; }

                    bool eqTailAdded = ((ret_data[2] >> 2) & 1) == 1;
                    bypass = (((ret_data[2]) & 1) == 1) ? false : true;

                    // The section count is the number of set bits counted from bit 0 of bytes 3
                    // and 4, stopping at the first clear bit: 0x07 followed by 0xFF gives 3,
                    // because bit 3 is clear.
                    int nsos = 0;
                    for (int k = 0; k < 16; k++)
                    {
                        int idx1 = k / 8;
                        int idx2 = k % 8;

                        if (((ret_data[3 + idx1] >> idx2) & 1) == 1)
                            nsos++;
                        else
                            break;
                    }
                    param.nSOS = nsos;

                    // Each section takes six slots in the array but only five floats (20 bytes) on
                    // the wire; in this layout section k starts at byte 5+20k.
                    int datalen = nsos * 6;

                    float[] dt = new float[datalen];

                    int data_pos2 = 5;
                    for (int k = 0; k < nsos; k++)
                    {
                        float val = BitConverter.ToSingle(ret_data, data_pos2);
                        data_pos2 += 4;

                        dt[k * 6] = val;

                        val = BitConverter.ToSingle(ret_data, data_pos2);
                        data_pos2 += 4;

                        dt[k * 6 + 1] = val;

                        val = BitConverter.ToSingle(ret_data, data_pos2);
                        data_pos2 += 4;

                        dt[k * 6 + 2] = val;

                        // The fourth slot of each section is always set to the constant 1 and is
                        // not read from the buffer.
                        dt[k * 6 + 3] = 1;

                        val = BitConverter.ToSingle(ret_data, data_pos2);
                        data_pos2 += 4;

                        dt[k * 6 + 4] = val;

                        val = BitConverter.ToSingle(ret_data, data_pos2);
                        data_pos2 += 4;

                        dt[k * 6 + 5] = val;
                    }

                    // All three IIR arrays are cleared first, so only the one chosen below holds
                    // the newly read sections.
                    param.taps_iircascade_front = null;
                    param.taps_iircascade_channel = null;
                    param.taps_iirparallel = null;
                    if (eqTailAdded == true)
                    {
                        // In the older layout the tail value is read from a fixed offset, 305,
                        // whatever the section count.
                        float val = BitConverter.ToSingle(ret_data, 305);

                        // Only the first element of the FIR array is set from the tail value, and
                        // the rest stay 0.
                        param.taps_firparallel = new float[CommonDef.PERCEPT_LENFIR_FIRpIIR];
                        param.taps_firparallel[0] = val;

                        if (datalen > 0)
                        {
                            param.taps_iirparallel = new float[datalen];
                            Array.Copy(dt, param.taps_iirparallel, datalen);
                        }
                    }
                    else
                    {
                        if (datalen > 0)
                        {
                            // Without a tail, the existing param.type decides whether the sections
                            // go to the channel cascade or to the front cascade.
                            if (param.type == PerceptFilterTypeMan.IIRCASCADE)
                            {
                                param.taps_iircascade_channel = new float[datalen];
                                Utility.InitSOS(param.taps_iircascade_channel);
                                Array.Copy(dt, param.taps_iircascade_channel, datalen);
                            }
                            else
                            {
                                param.taps_iircascade_front = new float[datalen];
                                Array.Copy(dt, param.taps_iircascade_front, datalen);
                            }
                        }
                    }

                    // The older layout resets the FIR length; the newer branch does not change it.
                    param.len_fir = 0;
                }
                else
                {
                    short nch = BitConverter.ToInt16(ret_data, 7);
                    int nchannel = (int)nch;

                    if (nchannel != ch) { err = ErrorLog.CHANNEL_ERR; goto exitnow; }

                    int index_frontprotect = (int)ret_data[9];

                    if (index_frontprotect != lv) { err = ErrorLog.FRONTPROTECT_ERR; goto exitnow; }

                    int isCustomAudio = (ret_data[10] >> 3) & 1;
                    bool isEQTailAdded = ((ret_data[10] >> 6) & 1) == 1;
                    // Bits of byte 10 are checked against what the given tab expects: bit 7
                    // against numEndProtect, bit 3 against numIsEqTailAdded, and bit 6 against
                    // exist_eqtail.
                    int index_endprotect = (ret_data[10] >> 7) & 1;

                    int numEndProtect;
                    // SELECT, BAND and ACOUSTICSET expect bit 7 clear, and every other tab expects
                    // it set.
                    switch (tab)
                    {
                        case ApplicationTab.SELECT:
                        case ApplicationTab.BAND:
                        case ApplicationTab.ACOUSTICSET: numEndProtect = 0; break;
                        default: numEndProtect = 1; break;
                    }

                    bool exist_eqtail = (tab == ApplicationTab.SELECT);

                    int numIsEqTailAdded;
                    // Only TOTAL and ACOUSTICSET expect bit 3 set; for TOTAL the expected bits are
                    // 7 and 3 set and 6 clear.
                    switch (tab)
                    {
                        case ApplicationTab.TOTAL:
                        case ApplicationTab.ACOUSTICSET: numIsEqTailAdded = 1; break;
                        default: numIsEqTailAdded = 0; break;
                    }

                    // Every mismatch is reported as CHANNEL_ERR, the same code used for a wrong
                    // channel.
                    if (index_endprotect != numEndProtect) { err = ErrorLog.CHANNEL_ERR; goto exitnow; }
                    if (isCustomAudio != numIsEqTailAdded) { err = ErrorLog.CHANNEL_ERR; goto exitnow; }
                    if (isEQTailAdded != exist_eqtail) { err = ErrorLog.CHANNEL_ERR; goto exitnow; }

                    // In the newer layout the tail flag and the active flag both come from byte
                    // 13.
                    bool eqTailAdded = (ret_data[13] >> 2 & 1) == 1;
                    bypass = (((ret_data[13]) & 1) == 1) ? false : true;

                    int nsos = 0;
                    // Up to 30 section bits are read from bytes 14 to 17, counted the same way as
                    // in the older layout.
                    for (int k = 0; k < 30; k++)
                    {
                        int idx1 = k / 8;
                        int idx2 = k % 8;

                        if (((ret_data[14 + idx1] >> idx2) & 1) == 1)
                            nsos++;
                        else
                            break;
                    }
                    param.nSOS = nsos;

                    int datalen = nsos * 6;

                    float[] dt = new float[datalen];

                    // Sections start at byte 18, so section k begins at 18+20k.
                    int data_pos2 = 18;
                    for (int k = 0; k < nsos; k++)
                    {
                        float val = BitConverter.ToSingle(ret_data, data_pos2);
                        data_pos2 += 4;

                        dt[k * 6] = val;

                        val = BitConverter.ToSingle(ret_data, data_pos2);
                        data_pos2 += 4;

                        dt[k * 6 + 1] = val;

                        val = BitConverter.ToSingle(ret_data, data_pos2);
                        data_pos2 += 4;

                        dt[k * 6 + 2] = val;

                        dt[k * 6 + 3] = 1;

                        val = BitConverter.ToSingle(ret_data, data_pos2);
                        data_pos2 += 4;

                        dt[k * 6 + 4] = val;

                        val = BitConverter.ToSingle(ret_data, data_pos2);
                        data_pos2 += 4;

                        dt[k * 6 + 5] = val;
                    }

                    param.taps_iircascade_front = null;
                    param.taps_iircascade_channel = null;
                    param.taps_iirparallel = null;
                    if (eqTailAdded == true)
                    {
                        // Here the tail value is read right after the last section, at 18+20*nsos.
                        float val = BitConverter.ToSingle(ret_data, data_pos2);

                        param.taps_firparallel = new float[CommonDef.PERCEPT_LENFIR_FIRpIIR];
                        param.taps_firparallel[0] = val;

                        if (datalen > 0)
                        {
                            param.taps_iirparallel = new float[datalen];
                            Array.Copy(dt, param.taps_iirparallel, datalen);
                        }
                    }
                    else
                    {
                        if (datalen > 0)
                        {
                            if (param.type == PerceptFilterTypeMan.IIRCASCADE)
                            {
                                param.taps_iircascade_channel = new float[datalen];
                                Utility.InitSOS(param.taps_iircascade_channel);
                                Array.Copy(dt, param.taps_iircascade_channel, datalen);
                            }
                            else
                            {
                                param.taps_iircascade_front = new float[datalen];
                                Array.Copy(dt, param.taps_iircascade_front, datalen);
                            }
                        }
                    }
                }
            }
            // Both the normal path and the failed checks end here, returning err unchanged.
            exitnow:

            return err;
        }

        // 5.5.1.3 LIVEMEM::ACK_LIVEMEMORY_DATA
        public static ErrorLog Parse_GetLiveMemParams(uint rev, byte[] ret_data, int len, ref LiveInfo info)
        {
            // Only a wrong opcode changes the result; a flag or preset problem is sent to debug
            // output and the method still returns OK.
            ErrorLog err = ErrorLog.OK;

            if (ret_data[0] != DevOpcode.LIVEMEM_ACK_DATA)
            {
                err = ErrorLog.WRONG_MSG;
            }
            else
            {
                info.preset = ret_data[1];
                // Byte 2 holds the flags: bit 0 is empty, bit 1 is modified, bit 2 is defined, and
                // bit 3 is asserted.
                info.bEmpty = ((ret_data[2] & 1) == 1) ? true : false;
                info.bModified = ((ret_data[2] >> 1 & 1) == 1) ? true : false;
                bool asserted = ((ret_data[2] >> 3 & 1) == 1) ? true : false;
                bool defined = ((ret_data[2] >> 2 & 1) == 1) ? true : false;

                // Bit 3 gives the wizard-valid flag only for revisions from WIZARDVALIDFLAG up to,
                // but not including, MATRIX_MOD; for any other revision the data is taken as
                // valid.
                if (rev >= CommonDef.GetFWRevChange(RevChange.WIZARDVALIDFLAG) && rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                    info.IsWizardDataValid = ((ret_data[2] >> 3 & 1) == 1) ? true : false;
                else
                    info.IsWizardDataValid = true;


                // The mask 0xF8 covers bits 3 to 7, so a set bit 3 also produces this debug
                // output.
                if ((ret_data[2] & 0xF8) != 0) OutDebugInvalidData(DevOpcode.LIVEMEM_GET_DATA);

                // The return value of the preset check is not used, so it has no effect on the
                // returned code.
                CheckSignedIntData(ref info.preset, DevOpcode.LIVEMEM_GET_DATA);
            }

            return err;
        }
    }
}
