/*
 * Decodes device reply buffers into parameter objects that the caller passes by ref, using two
 * static parsers on the partial MsgParser class. Each parser first checks for null or short data,
 * then the opcode byte, then the channel (and, for output modules, the level). At the first
 * mismatch it returns an ErrorLog code and leaves the outputs unwritten. Otherwise it reads fields
 * at fixed byte offsets, converts linear amplitudes to dB, and runs values through CheckDoubleData
 * or CheckFloatData. A check whose result is OR-ed into bInvalidData turns a success into
 * ERROR_INVALID_DATA at the end. The first parser fills an output module's blocks, gated by
 * firmware type; the second loads FIR taps and routes them by revision and header flags.
 */
using CommonDefLibrary;
using NUCoreCommunication;
using Shared;
using System;

namespace veltaVik
{
    public partial class MsgParser
    {
        /// <summary>
        /// Fills tmp_data, tmp_DSPxo and tmp_bypass_xover from an OUTMOD_ACK_DATA reply. Outputs
        /// are written only after the length, opcode, channel and level checks pass. The return
        /// value is the first failed check's code. If every check passes, it is INFO_SUCCESS, or
        /// ERROR_INVALID_DATA when a crossover, gain or delay value was flagged.
        /// </summary>
        public static ErrorLog Parse_GetOutModuleDataFromDSP(uint rev, FWType fw_type, int lv, int ch, byte[] ret_data, int len, ref ParseOutMod_TmpData tmp_data, ref XOVERBandParams tmp_DSPxo, ref bool tmp_bypass_xover)
        {
            ErrorLog e = ErrorLog.INFO_SUCCESS;
            // Set by range and float checks. Read only once all parsing is done, so a flagged
            // value never stops later fields from being decoded.
            bool bInvalidData = false;

            // The last byte read is index 333 (the second hidden-list byte), so 334 is the
            // smallest buffer every fixed offset below fits in.
            if (ret_data == null || ret_data.Length < 334)
            {
                e = ErrorLog.ERROR_INVALID_DATA;
            }
            else if (ret_data[0] != DevOpcode.OUTMOD_ACK_DATA)
            {
                e = ErrorLog.ERROR_INVALID_OPCODE;
            }
            else
            {
                int idx = 0, nch = 0, nlv = 0;
                float fval = 0;

                //--Level & Port 
                nch = (Int16)System.BitConverter.ToInt16(ret_data, 7);
                if (nch != ch)
                {
                    e = ErrorLog.ERROR_UNSUITABLE_PARAM;
                }
                else
                {
                    nlv = ret_data[9];
                    if (nlv != lv)
                    {
                        e = ErrorLog.ERROR_INVALID_LEVEL;
                    }
                    else
                    {
                        // Byte 13 is a flag byte: bit 0 is crossover, bits 2 to 5 are gain, delay,
                        // limiter and compressor. A cleared bit means bypass is on, so 0x00
                        // bypasses all five blocks.
                        tmp_bypass_xover = ((ret_data[13] >> 0) & 1) == 0 ? true : false;
                        tmp_data.gain.bBypass = ((ret_data[13] >> 2) & 1) == 0 ? true : false;
                        tmp_data.delay.bBypass = ((ret_data[13] >> 3) & 1) == 0 ? true : false;
                        tmp_data.limiter.bBypass = ((ret_data[13] >> 4) & 1) == 0 ? true : false;
                        tmp_data.compressor.bBypass = ((ret_data[13] >> 5) & 1) == 0 ? true : false;
                        // The multiband limiter's flag is bit 7 of byte 16, which shares that byte
                        // with the crossover slopes and phase bit. The dynamic EQ's flag is bit 0
                        // of byte 175.
                        tmp_data.multilim.bBypass = ((ret_data[16] >> 7) & 1) == 0 ? true : false;
                        tmp_data.eqdyn.bBypass = ((ret_data[175]) & 1) == 0 ? true : false;

                        // The zone id occupies bytes 318 to 321, just before the link and hidden
                        // lists.
                        uint rid = (UInt32)(System.BitConverter.ToUInt32(ret_data, 318));
                        tmp_data.module_param.param.zone_id = rid;
                        // Only the low 6 bits of byte 322 hold the zone type, and only the low 4
                        // bits of byte 323 hold the crossover type.
                        tmp_data.module_param.param.zone_type = (Shared.ZoneSideType)(ret_data[322] & 0x3F);
                        tmp_data.module_param.param.zone_xotype = (Shared.ZoneXoverType)(ret_data[323] & 0x0F);
                        // When the zone type's bits 4 to 7 equal 1 (values 0x10 to 0x1F) and the
                        // firmware isn't the dummy type, 64 is added to the stored zone type. For
                        // example, 0x12 becomes 0x52.
                        if (((int)tmp_data.module_param.param.zone_type & 0x0F0) == 0x010 && fw_type != FWType.FWTYPE_DUMMY)
                            tmp_data.module_param.param.zone_type += 64;

                        // Byte 16 holds two 3-bit slope codes: bits 0 to 2 for the high-pass side
                        // and bits 3 to 5 for the low-pass side. A zero code means that side is
                        // off, which selects the filter shape below.
                        byte slope1 = (byte)(ret_data[16] & 0x07);
                        byte slope2 = (byte)((ret_data[16] >> 3) & 0x07);
                        // Both sides off gives a pass-through crossover with Butterworth kept as
                        // the placeholder for both prot values.
                        if (slope1 == 0 && slope2 == 0)
                        {
                            tmp_DSPxo.shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_THROUGH;
                            tmp_DSPxo.prot1 = CommonDefLibrary.XoverProt.XOVER_PROT_BW;
                            tmp_DSPxo.prot2 = CommonDefLibrary.XoverProt.XOVER_PROT_BW;
                        }
                        else if (slope1 == 0)
                        {
                            tmp_DSPxo.shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_LPF;
                            tmp_DSPxo.prot1 = (CommonDefLibrary.XoverProt)slope2;
                            tmp_DSPxo.prot2 = (CommonDefLibrary.XoverProt)slope2;
                        }
                        else if (slope2 == 0)
                        {
                            tmp_DSPxo.shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_HPF;
                            tmp_DSPxo.prot1 = (CommonDefLibrary.XoverProt)slope1;
                            tmp_DSPxo.prot2 = (CommonDefLibrary.XoverProt)slope1;
                        }
                        else
                        {
                            // Both sides on gives a band-pass. prot1 takes the low-pass code and
                            // prot2 takes the high-pass code.
                            tmp_DSPxo.shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_HLP;
                            tmp_DSPxo.prot1 = (CommonDefLibrary.XoverProt)slope2;
                            tmp_DSPxo.prot2 = (CommonDefLibrary.XoverProt)slope1;
                        }
                        // Byte 15 holds two nibbles, each stored one less than a multiple of 6.
                        // For example, 0x23 gives idx_1 = 4 and idx_2 = 3, so slope1 = 24 and
                        // slope2 = 18.
                        byte idx_1 = (byte)((ret_data[15] & 0x0F) + 1);
                        byte idx_2 = (byte)(((ret_data[15] >> 4) & 0x0F) + 1);
                        tmp_DSPxo.slope1 = (Shared.FilterSlope)(idx_1*6);
                        tmp_DSPxo.slope2 = (Shared.FilterSlope)(idx_2*6);
                        tmp_DSPxo.phase_inv = ((ret_data[16] >> 6) & 1) == 1 ? true : false;

                        // The two crossover frequencies are raw floats at bytes 17 and 21, with no
                        // unit conversion.
                        int at_idx = 17;
                        fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                        tmp_DSPxo.freq1 = fval;
                        at_idx = 21;
                        fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                        tmp_DSPxo.freq2 = fval;
                        // Byte 25 is shared: bit 7 is the crossover link and bit 6 is the TX phase
                        // inversion read further down.
                        tmp_DSPxo.xolink = ((ret_data[25] >> 7) & 1) == 1 ? true : false;

                        // An out-of-range enum is replaced with a default, bInvalidData is set,
                        // and the opcode is reported through OutDebugInvalidData. The 3-bit codes
                        // can reach 7, so a prot above 4 falls back to Butterworth.
                        if (((int)tmp_DSPxo.shape) > 5) { tmp_DSPxo.shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_HPF; bInvalidData = true; OutDebugInvalidData(DevOpcode.OUTMOD_GET_DATA); }
                        if (((int)tmp_DSPxo.prot1) > 4) { tmp_DSPxo.prot1 = CommonDefLibrary.XoverProt.XOVER_PROT_BW; bInvalidData = true; OutDebugInvalidData(DevOpcode.OUTMOD_GET_DATA); }
                        if (((int)tmp_DSPxo.prot2) > 4) { tmp_DSPxo.prot2 = CommonDefLibrary.XoverProt.XOVER_PROT_BW; bInvalidData = true; OutDebugInvalidData(DevOpcode.OUTMOD_GET_DATA); }
                        if (((int)tmp_DSPxo.slope1) % 6 != 0) { tmp_DSPxo.slope1 = (Shared.FilterSlope)(6 * ((int)tmp_DSPxo.slope1 / 6)); bInvalidData = true; OutDebugInvalidData(DevOpcode.OUTMOD_GET_DATA); }
                        if (((int)tmp_DSPxo.slope2) % 6 != 0) { tmp_DSPxo.slope2 = (Shared.FilterSlope)(6 * ((int)tmp_DSPxo.slope2 / 6)); bInvalidData = true; OutDebugInvalidData(DevOpcode.OUTMOD_GET_DATA); }

                        // The check results are OR-ed in, so either frequency failing marks the
                        // whole reply invalid.
                        bInvalidData |= CheckDoubleData(ref tmp_DSPxo.freq1, 0.0, DevOpcode.OUTMOD_GET_DATA);
                        bInvalidData |= CheckDoubleData(ref tmp_DSPxo.freq2, 0.0, DevOpcode.OUTMOD_GET_DATA);

                        // The phase block is turned on only for TX firmware. The other firmware
                        // types leave tmp_data.phase as the caller supplied it.
                        if (fw_type == FWType.FWTYPE_TX)
                        {
                            tmp_data.phase.bUse = true;
                            tmp_data.phase.param.bInv = ((ret_data[25] >> 6) & 1) == 1 ? true : false;
                        }
                        // Compressor fields are decoded for every firmware type except RX and
                        // dummy.
                        if (fw_type != FWType.FWTYPE_RX && fw_type != FWType.FWTYPE_DUMMY)
                        {
                            tmp_data.compressor.bUse = true;

                            // Byte 34 bit 0 enables the compressor and bit 1 enables the expander.
                            // The six floats that follow sit at 4-byte steps from 35 to 55.
                            tmp_data.compressor.param.bCompressor = ((ret_data[34] >> 0) & 1) == 1 ? true : false;
                            tmp_data.compressor.param.bExpander = ((ret_data[34] >> 1) & 1) == 1 ? true : false;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, 35));
                            // Thresholds arrive as linear amplitude and are stored in dB. The
                            // 1e-10 keeps Log10 finite for a zero value, so 0 becomes -200 dB and
                            // 0.5 becomes about -6.02 dB.
                            tmp_data.compressor.param.compThreshold = 20 * System.Math.Log10(fval + 1e-10);
                            fval = (float)(System.BitConverter.ToSingle(ret_data, 39));
                            tmp_data.compressor.param.expThreshold = 20 * System.Math.Log10(fval + 1e-10);
                            fval = (float)(System.BitConverter.ToSingle(ret_data, 43));
                            tmp_data.compressor.param.compRatio = fval;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, 47));
                            tmp_data.compressor.param.expRatio = fval;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, 51));
                            tmp_data.compressor.param.release_time = fval;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, 55));
                            tmp_data.compressor.param.attack_time = fval;

                            // These checks run on the converted values, but their results are not
                            // OR-ed into bInvalidData.
                            CheckDoubleData(ref tmp_data.compressor.param.compThreshold, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.compressor.param.expThreshold, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.compressor.param.compRatio, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.compressor.param.expRatio, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.compressor.param.release_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.compressor.param.attack_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                        }

                        // The dynamic EQ is decoded under the same firmware condition as the
                        // compressor.
                        if (fw_type != FWType.FWTYPE_RX && fw_type != FWType.FWTYPE_DUMMY)
                        {
                            tmp_data.eqdyn.bUse = true;

                            at_idx = 173;
                            // The sidechain channel is a signed 16-bit value at bytes 173 and 174.
                            Int16 _temp = (Int16)System.BitConverter.ToInt16(ret_data, at_idx);
                            tmp_data.eqdyn.param.sidech.ch = (int)_temp;

                            // Byte 175 packs the following: bit 0 bypass, bit 1 detect, bit 2
                            // trigger, bits 3 and 4 sidechain shape, bits 5 to 7 sidechain type.
                            tmp_data.eqdyn.param.detect = (Shared.EQDynDetect)((ret_data[175] >> 1) & 1);
                            tmp_data.eqdyn.param.trigger = (Shared.EQDynTrigger)((ret_data[175] >> 2) & 1);
                            int shape_idx = (int)((ret_data[175] >> 3) & 3);
                            // The 2-bit code maps 0 to through, 1 to LPF, 2 to HPF and 3 to HLP.
                            // This order differs from the multiband limiter's table further down.
                            if (shape_idx == 3) tmp_data.eqdyn.param.sidech.shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_HLP;
                            else if (shape_idx == 2) tmp_data.eqdyn.param.sidech.shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_HPF;
                            else if (shape_idx == 1) tmp_data.eqdyn.param.sidech.shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_LPF;
                            else tmp_data.eqdyn.param.sidech.shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_THROUGH;
                            tmp_data.eqdyn.param.sidech.type = (Shared.EQDynSideChType)((ret_data[175] >> 5) & 7);
                            // Byte 177's nibbles run opposite to the crossover's byte 15: the high
                            // nibble is slope1 and the low nibble is slope2. Each is (n + 1) * 6,
                            // so 0x50 gives slope1 = 36 and slope2 = 6.
                            tmp_data.eqdyn.param.sidech.slope1 = (Shared.FilterSlope)((((ret_data[177] >> 4) & 15) + 1) * 6);
                            tmp_data.eqdyn.param.sidech.slope2 = (Shared.FilterSlope)((((ret_data[177] >> 0) & 15) + 1) * 6);
                            at_idx = 178;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                            tmp_data.eqdyn.param.sidech.freq1 = fval;
                            at_idx = 182;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                            tmp_data.eqdyn.param.sidech.freq2 = fval;
                            at_idx = 186;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                            // Threshold and dynamics are linear values converted to dB. The three
                            // times after them are stored as raw floats.
                            tmp_data.eqdyn.param.threshold = 20 * System.Math.Log10(fval + 1e-10);
                            at_idx = 190;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                            tmp_data.eqdyn.param.dynamics = 20 * System.Math.Log10(fval + 1e-10);
                            at_idx = 194;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                            tmp_data.eqdyn.param.lookahead_time = fval;
                            at_idx = 198;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                            tmp_data.eqdyn.param.attack_time = fval;
                            at_idx = 202;
                            fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                            tmp_data.eqdyn.param.release_time = fval;
                            // Byte 176 holds one enable bit per band, with bit i for band i. Gain,
                            // Q, freq and target gain each form a float array, starting at 206,
                            // 234, 262 and 290, with band i at 4*i from its start.
                            for (int i = 0; i < CommonDef.NUMBAND_EQDYN; i++)
                            {
                                tmp_data.eqdyn.param.peq[i].enable = ((ret_data[176] >> i) & 1) == 1 ? true : false;
                                at_idx = 206 + (i * 4);
                                fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                                // Both gain and gain_target are stored in dB and narrowed back to
                                // float.
                                tmp_data.eqdyn.param.peq[i].gain = (float)(20 * System.Math.Log10(fval + 1e-10));
                                at_idx = 234 + (i * 4);
                                fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                                tmp_data.eqdyn.param.peq[i].Q = fval;
                                at_idx = 262 + (i * 4);
                                fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                                tmp_data.eqdyn.param.peq[i].freq = fval;
                                at_idx = 290 + (i * 4);
                                fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                                tmp_data.eqdyn.param.peq[i].gain_target = (float)(20 * System.Math.Log10(fval + 1e-10));

                            }

                            // Checks on the dynamic EQ don't change bInvalidData.
                            CheckDoubleData(ref tmp_data.eqdyn.param.sidech.freq1, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.eqdyn.param.sidech.freq2, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.eqdyn.param.threshold, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.eqdyn.param.dynamics, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.eqdyn.param.lookahead_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.eqdyn.param.attack_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.eqdyn.param.release_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            for (int i = 0; i < CommonDef.NUMBAND_EQDYN; i++)
                            {
                                CheckFloatData(ref tmp_data.eqdyn.param.peq[i].gain, 0.0f, DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqdyn.param.peq[i].Q, 0.0f, DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqdyn.param.peq[i].freq, 0.0f, DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqdyn.param.peq[i].gain, 0.0f, DevOpcode.OUTMOD_GET_DATA);
                            }
                        }

                        // The limiter, multiband limiter, gain and delay blocks are decoded for
                        // every firmware type.
                        tmp_data.limiter.bUse = true;
                        // The limiter's fields are not contiguous: peak threshold, release and
                        // lookahead are at 59, 63 and 67, while RMS threshold and attack are at
                        // 165 and 169.
                        at_idx = 59;
                        fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                        tmp_data.limiter.param.thPeak = 20 * System.Math.Log10(fval + 1e-10);
                        at_idx = 165;
                        fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                        tmp_data.limiter.param.thRMS = 20 * System.Math.Log10(fval + 1e-10);
                        at_idx = 63;
                        fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                        tmp_data.limiter.param.release_time = fval;
                        at_idx = 67;
                        fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                        tmp_data.limiter.param.lookahead_time = fval;
                        at_idx = 169;
                        fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                        // The attack time is checked as a float before it is stored, unlike the
                        // other limiter fields, which are checked after conversion.
                        CheckFloatData(ref fval, 0.0f, DevOpcode.OUTMOD_GET_DATA);
                        tmp_data.limiter.param.attack_time = fval;

                        for (int i = 0; i < CommonDef.NUMBAND_LIMITER; i++)
                        {
                            int offset = i * 4;

                            // Byte 79 holds one enable bit per band. Byte 80 holds a 2-bit shape
                            // per band, so band 2 reads bits 4 and 5.
                            tmp_data.multilim.param.band[i].bEnable = ((ret_data[79] >> i) & 1) == 1 ? true : false;

                            int shape_val = (byte)((ret_data[80] >> (2 * i)) & 0x3);
                            // This code's mapping is 0 HPF, 1 LPF, 2 HLP, 3 through.
                            switch (shape_val)
                            {
                                case 0:
                                    tmp_data.multilim.param.band[i].shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_HPF;
                                    break;
                                case 1:
                                    tmp_data.multilim.param.band[i].shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_LPF;
                                    break;
                                case 2:
                                    tmp_data.multilim.param.band[i].shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_HLP;
                                    break;
                                case 3:
                                    tmp_data.multilim.param.band[i].shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_THROUGH;
                                    break;
                                default:
                                    tmp_data.multilim.param.band[i].shape = CommonDefLibrary.FilterShape.FILTER_SHAPE_HPF;
                                    OutDebugInvalidData(DevOpcode.OUTMOD_GET_DATA);
                                    break;
                            }


                            // The five per-band float arrays start at 85, 101, 117, 133 and 149,
                            // each 16 bytes long. Band i is at offset 4*i within each.
                            at_idx = 85 + offset;
                            fval = (float)System.BitConverter.ToSingle(ret_data, at_idx);
                            tmp_data.multilim.param.band[i].threshold = 20.0 * System.Math.Log10(fval + 1e-10);
                            at_idx = 101 + offset;
                            fval = (float)System.BitConverter.ToSingle(ret_data, at_idx);
                            tmp_data.multilim.param.band[i].release_time = fval;
                            at_idx = 117 + offset;
                            fval = (float)System.BitConverter.ToSingle(ret_data, at_idx);
                            tmp_data.multilim.param.band[i].attack_time = fval;
                            at_idx = 133 + offset;
                            fval = (float)System.BitConverter.ToSingle(ret_data, at_idx);
                            tmp_data.multilim.param.band[i].freq = fval;
                            at_idx = 149 + offset;
                            fval = (float)System.BitConverter.ToSingle(ret_data, at_idx);
                            tmp_data.multilim.param.band[i].Q = fval;

                        }

                        // The multiband limiter has a single shared lookahead, stored at byte 81
                        // between the band flags and the band arrays.
                        at_idx = 81;
                        fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                        tmp_data.multilim.param.lookahead_time = fval;

                        // Limiter checks don't change bInvalidData.
                        CheckDoubleData(ref tmp_data.limiter.param.thPeak, 0.0, DevOpcode.OUTMOD_GET_DATA);
                        CheckDoubleData(ref tmp_data.limiter.param.thRMS, 0.0, DevOpcode.OUTMOD_GET_DATA);
                        CheckDoubleData(ref tmp_data.limiter.param.release_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                        CheckDoubleData(ref tmp_data.limiter.param.lookahead_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                        CheckDoubleData(ref tmp_data.limiter.param.attack_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                        CheckDoubleData(ref tmp_data.limiter.param.lookahead_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                        for (int i = 0; i < CommonDef.NUMBAND_LIMITER; i++)
                        {
                            CheckDoubleData(ref tmp_data.multilim.param.band[i].threshold, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.multilim.param.band[i].release_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.multilim.param.band[i].attack_time, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.multilim.param.band[i].freq, 0.0, DevOpcode.OUTMOD_GET_DATA);
                            CheckDoubleData(ref tmp_data.multilim.param.band[i].Q, 0.0, DevOpcode.OUTMOD_GET_DATA);
                        }

                        tmp_data.gain.bUse = true;
                        tmp_data.delay.bUse = true;
                        at_idx = 71;
                        fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                        // The gain float is signed, and its sign carries polarity. The magnitude
                        // becomes dB, and a negative value sets bPhaseInv; for example, -0.5 gives
                        // -6.02 dB with inversion on.
                        tmp_data.gain.param.gain = 20 * System.Math.Log10(System.Math.Abs(fval) + 1e-10);
                        tmp_data.gain.param.bPhaseInv = (fval >= 0) ? false : true;
                        at_idx = 75;
                        fval = (float)(System.BitConverter.ToSingle(ret_data, at_idx));
                        tmp_data.delay.param.delay_time = fval;

                        // Gain and delay failures mark the reply invalid.
                        bInvalidData |= CheckDoubleData(ref tmp_data.gain.param.gain, 0.0, DevOpcode.OUTMOD_GET_DATA);
                        bInvalidData |= CheckDoubleData(ref tmp_data.delay.param.delay_time, 0.0, DevOpcode.OUTMOD_GET_DATA);

                        // Bytes 324 to 331 hold 16 link values as nibbles, low nibble first. For
                        // example, 0x21 gives 1 and then 2. The values are appended, so the
                        // caller's list must start empty to hold just this reply.
                        idx = 324;
                        for (int i = 0; i < 16; i++)
                        {
                            int j = i / 2;
                            int k = i % 2;
                            int val = ((ret_data[idx + j] >> (k * 4)) & 0xF);
                            tmp_data.link_list.Add(val);
                        }

                        // Bytes 332 and 333 hold 16 hidden flags, with bit 0 first. These are also
                        // appended to the caller's list.
                        idx += 8;
                        for (int i = 0; i < 16; i++)
                        {

                            int j = i / 8;
                            int k = i % 8;
                            bool val = ((ret_data[idx + j] >> k) & 1) == 1;
                            tmp_data.hidden_list.Add(val);
                        }
                    }
                }
            }
            // This can only fire after a full parse, because every earlier failure leaves
            // bInvalidData false.
            if (bInvalidData) e = ErrorLog.ERROR_INVALID_DATA;
            return e;
        }

        /// <summary>
        /// Reads a custom FIR reply for channel ch and copies the taps into param_percept, param_in
        /// or param_out. Where they go depends on the firmware revision and the header bits. For
        /// input and output, the taps are then handed with SR to Shared.Utility.DesignFIRFilter.
        /// </summary>
        public static ErrorLog Parse_GetFIRFilterCustom_deprecated(uint rev, int ch, int SR, byte[] ret_data, int len, ref FIRChannelParams param_in, ref FIRChannelParams param_out, ref FIRChannelParams param_percept, string default_path)
        {
            ErrorLog e = ErrorLog.INFO_SUCCESS;
            bool bInvalidData = false;
            // The default target is the output side (1). Only a newer header flag can switch it to
            // the input side (0).
            int inout = 1;

            // Five header bytes come before the tap floats. The tap count check further down
            // covers the rest.
            if (ret_data == null || ret_data.Length < 5)
            {
                e = ErrorLog.ERROR_INVALID_DATA;
            }
            else if (ret_data[0] != DevOpcode.IOMOD_ACK_FIRCUSTOM)
            {
                e = ErrorLog.ERROR_INVALID_OPCODE;
            }
            else
            {
                int ipch;
                // Before the HWPRESET revision, byte 1 is a one-hot channel mask converted to an
                // index with a rounded log2, so 8 becomes 3. From that revision on, byte 1 is the
                // index itself.
                if (rev < CommonDef.GetFWRevChange(RevChange.HWPRESET))
                    ipch = (int)(0.5 + System.Math.Log(ret_data[1]) / System.Math.Log(2));
                else
                    ipch = ret_data[1];
                if (ipch != ch)
                {
                    e = ErrorLog.ERROR_UNSUITABLE_PARAM;
                }
                else
                {
                    if (rev >= CommonDef.GetFWRevChange(RevChange.HWPRESET))
                    {
                        // Bit 7 of byte 3 selects the input side, but only on HWPRESET revisions
                        // or later.
                        if (((ret_data[3] >> 7) & 1) == 1)
                            inout = 0;
                    }

                    // Byte 2 packs the following: bits 0 to 2 decimation factor, bits 3 and 4
                    // mode, bits 5 to 7 software flags. Mode 0 is rejected as an invalid
                    // parameter.
                    int dec_idx = (ret_data[2] >> 3) & 3;
                    if (dec_idx == 0)
                    {
                        e = ErrorLog.ERROR_INVALID_PARAM;
                    }
                    else
                    {
                        // Only mode 2 marks the filter as custom. Modes 1 and 3 both give false.
                        bool bCustom = (dec_idx - 1) == 1;
                        FIRFilterDec dec;
                        // Codes 0 to 4 map to the DECF values. Codes 5 to 7 fall back to DECF_NONE
                        // and mark the reply invalid.
                        int fsfactor_idx = (ret_data[2] >> 0) & 7;
                        if (fsfactor_idx == 0) dec = FIRFilterDec.DECF_NONE;
                        else if (fsfactor_idx == 1) dec = FIRFilterDec.DECF_MUL2;
                        else if (fsfactor_idx == 2) dec = FIRFilterDec.DECF_MUL4;
                        else if (fsfactor_idx == 3) dec = FIRFilterDec.DECF_MUL8;
                        else if (fsfactor_idx == 4) dec = FIRFilterDec.DECF_MUL16;
                        else { dec = FIRFilterDec.DECF_NONE; bInvalidData = true; OutDebugInvalidData(DevOpcode.IOMOD_ACK_FIRCUSTOM); }

                        bool bPerception = false;
                        // Software flags are read only from the SWFLAGinFIRCUSTOM revision onward.
                        // A flags value of exactly 1 requests the perception filter.
                        if (rev >= CommonDef.GetFWRevChange(RevChange.SWFLAGinFIRCUSTOM))
                        {
                            byte swflags = (byte)(ret_data[2] >> 5);
                            if (swflags == 1) bPerception = true;
                        }

                        // The tap count is 12 bits, made from byte 3's low nibble and byte 4, plus
                        // 2. For example, bytes 0x01 and 0x00 give 258 taps, which need 5 + 258*4
                        // = 1037 bytes.
                        int taps = (int)(ret_data[4] + ((ret_data[3] & 0xf) << 8)) + 2;
                        if (5 + (taps * 4) > ret_data.Length)
                            return ErrorLog.ERROR_INVALID_DATA;
                        // The taps are spread out by the decimation enum's integer value d. With d
                        // = 2, 258 taps become 515 slots, and each received tap lands at every
                        // second index.
                        int cc_taps = ((int)((taps - 1)) * ((int)dec)) + 1;
                        // A new float array is zero-filled, so the slots between spread taps stay
                        // 0.
                        float[] temp_taps = new float[cc_taps];

                        for (int i = 0; i < taps; i++)
                        {
                            float fval = (float)System.BitConverter.ToSingle(ret_data, 5 + (i * 4));
                            // Each tap is divided by d as it is placed. This keeps the overall
                            // gain of the spread filter in step with the received one.
                            temp_taps[i * ((int)dec)] = ((float)fval) / ((int)dec);
                            bInvalidData |= CheckFloatData(ref temp_taps[i * ((int)dec)], 0.0f, DevOpcode.IOMOD_ACK_FIRCUSTOM);
                        }

                        // A perception request is dropped when there is no perception object to
                        // receive it.
                        if (bPerception && param_percept == null) bPerception = false;
                        // The perception block gets its own copy of the taps, and then neither the
                        // input nor the output side is written.
                        if (bPerception && rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCK))
                        {
                            param_percept.bUseCustom = true;
                            param_percept.custom.taps_loaded = new float[cc_taps];
                            param_percept.custom.len = cc_taps;
                            System.Array.Copy(temp_taps, param_percept.custom.taps_loaded, cc_taps);
                        }
                        else
                        {
                            // Clearing the perception's bUseCustom to null marks it as unused when
                            // the taps go to input or output.
                            if (param_percept != null) param_percept.bUseCustom = null;
                            // The input side is written only when the header selected it (inout =
                            // 0) and an object was passed.
                            if (param_in != null && inout == 0)
                            {
                                param_in.bUseCustom = bCustom;
                                param_in.custom.decf = dec;
                                param_in.custom.original_decf = FIRFilterDec.DECF_NONE;
                                // When a perception request reaches this branch (because the
                                // revision is below PERCEPTBLOCK), the taps are labelled as the
                                // perception filter instead of using default_path.
                                param_in.custom.file_name = bPerception ? "Percept Filter" : default_path;
                                if (bPerception)
                                {
                                    param_in.custom.filter_name = "Percept Filter";
                                    // The label is passed through Truncate with DSPNAME_MAXLEN.
                                    param_in.custom.filter_name = param_in.custom.filter_name.Truncate(CommonDef.DSPNAME_MAXLEN);
                                }
                                // A fresh array with the spread length is allocated, so the target
                                // doesn't share temp_taps with any other parameter object.
                                param_in.custom.taps_loaded = new float[cc_taps];
                                param_in.custom.len = cc_taps;
                                System.Array.Copy(temp_taps, param_in.custom.taps_loaded, cc_taps);
                                Shared.Utility.DesignFIRFilter(param_in, SR);
                            }
                            // The output side is the default target and gets the same treatment as
                            // the input side.
                            if (param_out != null && inout == 1)
                            {
                                param_out.bUseCustom = bCustom;
                                param_out.custom.decf = dec;
                                param_out.custom.original_decf = FIRFilterDec.DECF_NONE;
                                param_out.custom.file_name = bPerception ? "Percept Filter" : default_path;
                                if (bPerception)
                                {
                                    param_percept.bUseCustom = false;
                                    param_out.custom.filter_name = "Percept Filter";
                                    param_out.custom.filter_name = param_out.custom.filter_name.Truncate(CommonDef.DSPNAME_MAXLEN);
                                }
                                param_out.custom.taps_loaded = new float[cc_taps];
                                param_out.custom.len = cc_taps;
                                System.Array.Copy(temp_taps, param_out.custom.taps_loaded, cc_taps);
                                Shared.Utility.DesignFIRFilter(param_out, SR);
                            }
                        }
                    }
                }
            }
            // A flagged decimation code or tap overrides the result with ERROR_INVALID_DATA, but
            // only after the taps have been stored.
            if (bInvalidData) e = ErrorLog.ERROR_INVALID_DATA;
            return e;
        }
    }

}
