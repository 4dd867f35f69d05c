/*
 * Decodes a device's reply to an output-module data request into the caller's output-channel
 * structures. It first checks the reply opcode, then walks fixed byte offsets in ret_data. Bit
 * fields become flags and enums, and floats are read in BitConverter's host byte order; linear
 * gains and thresholds are converted to dB. Which sections are read depends on the firmware
 * revision rev, compared against GetFWRevChange thresholds, and on fw_type, so one buffer layout
 * serves several device families. Results go only into the three ref parameters. Values outside
 * expected ranges are replaced or reported through OutDebugInvalidData, and some of those checks
 * turn the returned ErrorLog into DATA_OUT_OF_RANGE.
 */
using System;
using System.Collections.Generic;

namespace veltaVik
{
    public partial class MsgParser
    {
        /// <summary>
        /// Parses one output-module reply. When the opcode matches, each section overwrites only
        /// the fields it decodes, so sections skipped for this rev or fw_type keep whatever the
        /// caller passed in. For example, an OUT8 device never touches the FIR or compressor
        /// parameters here. ret_data must be long enough for every offset read at this revision, up
        /// to byte 1120 when the hidden-block list is read, because array indexing and BitConverter
        /// throw on a short buffer.
        /// </summary>
        public static CommonDefLibrary.ErrorLog Parse_GetOutModuleDataFromDSP_deprecated(uint rev, CommonDefLibrary.FWType fw_type, int lv, int ch, byte[] ret_data, int len,
            ref Shared.ParseOutMod_TmpData tmp_data, ref Shared.XOVERBandParams tmp_DSPxo, ref bool tmp_bypass_xover)
        {
            // Starts clear. It becomes INVALID_DEVOPCODE_RETDATA on a wrong opcode, or
            // DATA_OUT_OF_RANGE at the end when bRangeWarnning is set. The two cannot combine,
            // because every range check runs only in the else branch.
            CommonDefLibrary.ErrorLog e = CommonDefLibrary.ErrorLog.ERROR_LOG_CLEAR;
            // Collects range problems from the checks whose result is OR-ed into it. Once true it
            // stays true, and it decides the return value after all sections are decoded.
            bool bRangeWarnning = false;

            // Byte 0 must be the OUTMOD_ACK_DATA opcode. Otherwise nothing else in the buffer is
            // decoded and all three ref parameters stay exactly as passed.
            if (ret_data[0] != CommonDefLibrary.DevOpcode.OUTMOD_ACK_DATA)
            {
                e = CommonDefLibrary.ErrorLog.INVALID_DEVOPCODE_RETDATA;
            }
            else
            {
                // Byte 1 holds one active bit per module, and a set bit means the module is in
                // use, so each bit is inverted into a bypass flag. Example: byte 1 = 0x05 gives
                // xover bypass false (bit 0 set), eqout1 bypass true (bit 1 clear) and gain bypass
                // false (bit 2 set).
                tmp_bypass_xover = (((ret_data[1] & 0x01) == 0x01) ? false : true);
                tmp_data.eqout1.bBypass = (((ret_data[1] >> 1) & 0x01) == 0x01) ? false : true;
                tmp_data.gain.bBypass = (((ret_data[1] >> 2) & 0x01) == 0x01) ? false : true;
                tmp_data.delay.bBypass = (((ret_data[1] >> 3) & 0x01) == 0x01) ? false : true;
                tmp_data.limiter.bBypass = (((ret_data[1] >> 4) & 0x01) == 0x01) ? false : true;
                tmp_data.compressor.bBypass = (((ret_data[1] >> 5) & 0x01) == 0x01) ? false : true;
                // The dynamic EQ active bit is bit 0 of byte 962 and is read only from the EQDYN
                // revision on, so older replies leave eqdyn.bBypass untouched. It is read for
                // every fw_type, although the dynamic EQ parameters further down are skipped for
                // I0 and OUT8.
                if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.EQDYN)) tmp_data.eqdyn.bBypass = (((ret_data[962] & 0x01) == 0x01) ? false : true);
                // The multi-band limiter active bit is bit 7 of byte 4. That byte also holds the
                // crossover prototypes in bits 0-5 and the crossover phase invert in bit 6.
                tmp_data.multilim.bBypass = (((ret_data[4] >> 7) & 0x01) == 0x01) ? false : true;
                // Bits 6 and 7 of byte 1 complete the module bits. The eqout2 and fir bypass flags
                // are set here whether or not those blocks are decoded later.
                tmp_data.eqout2.bBypass = (((ret_data[1] >> 6) & 0x01) == 0x01) ? false : true;
                tmp_data.fir.bBypass = (((ret_data[1] >> 7) & 0x01) == 0x01) ? false : true;
                
                #region Module Param for APP v1.7.0.4535
                // From ZONEDATA_onMODULE on, the zone id is a 32-bit value at bytes 1105-1108. It
                // is followed by the side type at 1109 and the crossover type at 1110, which
                // I_ZONE_XOTYPE derives as I_ZONE_TYPE + 1.
                if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.ZONEDATA_onMODULE))
                {
                    const int I_ZONE_ID = 1105, I_ZONE_TYPE = 1109, I_ZONE_XOTYPE = I_ZONE_TYPE + 1;
                    uint tmp_ui = System.BitConverter.ToUInt32(ret_data, I_ZONE_ID);
                    tmp_data.module_param.param.zone_id = tmp_ui;
                    // Only the low six bits of byte 1109 and the low four bits of byte 1110 are
                    // kept. Any upper bits are dropped without a report.
                    tmp_data.module_param.param.zone_type = (Shared.ZoneSideType)(ret_data[I_ZONE_TYPE] & 0x3F);
                    tmp_data.module_param.param.zone_xotype = (Shared.ZoneXoverType)(ret_data[I_ZONE_XOTYPE] & 0x0F);
                    // When the side part under TYPE_MASK equals SIDE_INDIVIDUAL, every device type
                    // except OUT8 gets 0x40 added to the stored zone type. The 0x3F mask above
                    // leaves that bit clear, so the addition cannot carry into higher bits: at
                    // most 0x3F + 0x40 = 0x7F.
                    if ((tmp_data.module_param.param.zone_type & Shared.ZoneSideType.TYPE_MASK) == Shared.ZoneSideType.SIDE_INDIVIDUAL)
                    {
                        if (fw_type != CommonDefLibrary.FWType.OUT8)
                            tmp_data.module_param.param.zone_type += 0x40;
                    }
                }
                else
                {
                    // Replies older than the zone revision carry no zone bytes, so fixed values
                    // are written instead: an all-ones id, the individual side type combined with
                    // INDEX_MASK, and XZONE_MASK as the crossover type.
                    tmp_data.module_param.param.zone_id = 0xFFFFFFFF;
                    tmp_data.module_param.param.zone_type = Shared.ZoneSideType.SIDE_INDIVIDUAL | Shared.ZoneSideType.INDEX_MASK;
                    tmp_data.module_param.param.zone_xotype = Shared.ZoneXoverType.XZONE_MASK;
                }
                #endregion
                #region Bypass Setting
                // The solo flag, bit 0 of byte 2, is read only in the revision window that starts
                // at CHANNELSOLO_ONDSP and ends before MATRIX_MOD. Outside that window bSolo keeps
                // its previous value.
                if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.CHANNELSOLO_ONDSP)
                    && rev < CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.MATRIX_MOD))
                {
                    tmp_data.bSolo = (((ret_data[2] & 0x01) == 0x01) ? true : false);
                }
                #endregion
                #region Xover Setting
                // Before MIXOVER, only bit 0 of byte 2 and bits 0-1 of byte 813 carry data, so any
                // other set bit in those bytes is reported. From MIXOVER on, those upper bits hold
                // index values, decoded below.
                if (rev < CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.MIXOVER))
                {
                    if ((ret_data[2] & 0xFE) != 0x00)
                        OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    if ((ret_data[813] & 0xFC) != 0x00)
                        OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                }
                // Byte 804 uses bits 0-5 and byte 858 uses bits 0-3, so a set bit above those is
                // reported at every revision. These reports only call OutDebugInvalidData and do
                // not change bRangeWarnning.
                if ((ret_data[804] & 0xC0) != 0x00)
                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                if ((ret_data[858] & 0xF0) != 0x00)
                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                // The index and flag locals below are filled only for MIXOVER and later replies.
                int tmp_band_index;
                int tmp_index;
                bool tmp_Power15OutputFlag, tmp_Power15OutputFlag_v13;
                // From MIXOVER on, the upper six bits of bytes 2 and 813 hold index values, and
                // byte 17 supplies two flags. Example: byte 2 = 0x0D gives tmp_band_index 3,
                // because 13 >> 2 = 3.
                if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.MIXOVER))
                {
                    #region for APP v1.7.0.4535
                    tmp_band_index = (byte)(ret_data[2] >> 2);
                    tmp_index = (int)(ret_data[813] >> 2);
                    tmp_Power15OutputFlag = ((ret_data[17] & 0x80) >> 7 == 1) ? true : false;
                    // This compares both upper bits to 1, so it is true only for the bit pattern
                    // 01. Byte 17 = 0x40 gives 1 and true, while 0xC0 gives 3 and false. The flag
                    // read just above uses bit 7 alone.
                    tmp_Power15OutputFlag_v13 = (ret_data[17] >> 6 == 1) ? true : false;
                    #endregion
                }

                // tmp_u8 is a scratch int reused by the FIR, dynamic EQ and multi-limiter
                // sections. Each use overwrites it before reading.
                int tmp_u8;
                byte tmp_protType, tmp_protType1, tmp_slopeType1, tmp_slopeType2;
                // Byte 4 holds two 3-bit crossover prototypes: bits 0-2 belong to the lowpass side
                // and bits 3-5 to the highpass side. Zero means no filter on that side. Which
                // sides are zero picks the shape: both zero gives FLAT, one zero gives a
                // single-sided shape, neither gives BANDPASS.
                tmp_protType = (byte)(ret_data[4] & 0x07);
                tmp_protType1 = (byte)((ret_data[4] >> 3) & 0x07);
                if (tmp_protType == 0x00 && tmp_protType1 == 0x00)
                {
                    tmp_DSPxo.shape = CommonDefLibrary.FilterShape.FLAT;
                    tmp_DSPxo.prot1 = CommonDefLibrary.XoverProt.PROT_NONE;
                    tmp_DSPxo.prot2 = CommonDefLibrary.XoverProt.PROT_NONE;
                }
                else if (tmp_protType == 0x00)
                {
                    tmp_DSPxo.shape = CommonDefLibrary.FilterShape.HIGHPASS;
                    tmp_DSPxo.prot1 = (CommonDefLibrary.XoverProt)(tmp_protType1);
                    tmp_DSPxo.prot2 = (CommonDefLibrary.XoverProt)(tmp_protType1);
                }
                else if (tmp_protType1 == 0x00)
                {
                    tmp_DSPxo.shape = CommonDefLibrary.FilterShape.LOWPASS;
                    tmp_DSPxo.prot1 = (CommonDefLibrary.XoverProt)(tmp_protType);
                    tmp_DSPxo.prot2 = (CommonDefLibrary.XoverProt)(tmp_protType);
                }
                else
                {
                    tmp_DSPxo.shape = CommonDefLibrary.FilterShape.BANDPASS;
                    tmp_DSPxo.prot1 = (CommonDefLibrary.XoverProt)(tmp_protType1);
                    tmp_DSPxo.prot2 = (CommonDefLibrary.XoverProt)(tmp_protType);
                }
                // Each slope nibble stores slope / 6 minus one, so the value is rebuilt as (nibble
                // + 1) * 6. Example: byte 3 = 0x31 gives slope1 = 12 from the low nibble 1 and
                // slope2 = 24 from the high nibble 3. The possible range is 6 to 96.
                tmp_slopeType1 = (byte)((ret_data[3] & 0x0F) + 1);
                tmp_slopeType2 = (byte)(((ret_data[3] >> 4) & 0x0F) + 1);
                tmp_DSPxo.slope1 = (Shared.FilterSlope)(tmp_slopeType1 * 6);
                tmp_DSPxo.slope2 = (Shared.FilterSlope)(tmp_slopeType2 * 6);
                tmp_DSPxo.phase_inv = (((ret_data[4] >> 6) & 0x01) == 0x01 ? true : false);
                Single rcvSgl;
                // The crossover frequencies are floats at bytes 5-8 and 9-12. They are stored in
                // freq1 and freq2 in that order, whatever the shape.
                rcvSgl = BitConverter.ToSingle(ret_data, 5);
                tmp_DSPxo.freq1 = rcvSgl;
                rcvSgl = BitConverter.ToSingle(ret_data, 9);
                tmp_DSPxo.freq2 = rcvSgl;
                // Bit 7 of byte 13 is the crossover link. The rest of byte 13 carries the EQ type
                // codes in bits 0-5 and the all-pass phase invert in bit 6.
                tmp_DSPxo.xolink = (((ret_data[13] >> 7) & 0x01) == 0x01 ? true : false);

                // Shapes above 5, prototypes above 4, and slopes that are not a multiple of 6 are
                // replaced and reported, and each replacement sets bRangeWarnning. Prototype
                // values 5 to 7 can come straight from the 3-bit fields. A slope is rounded down
                // to a multiple of 6, so 27 would become 24.
                if ((int)tmp_DSPxo.shape > 0x05)
                {
                    tmp_DSPxo.shape = CommonDefLibrary.FilterShape.LOWPASS;
                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    bRangeWarnning = true;
                }
                if ((int)tmp_DSPxo.prot1 > 0x04)
                {
                    tmp_DSPxo.prot1 = CommonDefLibrary.XoverProt.PROT_NONE;
                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    bRangeWarnning = true;
                }
                if ((int)tmp_DSPxo.prot2 > 0x04)
                {
                    tmp_DSPxo.prot2 = CommonDefLibrary.XoverProt.PROT_NONE;
                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    bRangeWarnning = true;
                }
                if ((int)tmp_DSPxo.slope1 % 6 != 0x00)
                {
                    tmp_DSPxo.slope1 = (Shared.FilterSlope)(6 * ((int)tmp_DSPxo.slope1 / 6));
                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    bRangeWarnning = true;
                }
                if ((int)tmp_DSPxo.slope2 % 6 != 0x00)
                {
                    tmp_DSPxo.slope2 = (Shared.FilterSlope)(6 * ((int)tmp_DSPxo.slope2 / 6));
                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    bRangeWarnning = true;
                }
                // The crossover frequencies are checked against 0.0, and each bool result joins
                // bRangeWarnning like the enum checks above.
                bRangeWarnning |= CheckDoubleData(ref tmp_DSPxo.freq1, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                bRangeWarnning |= CheckDoubleData(ref tmp_DSPxo.freq2, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                #endregion
                #region Parametric EQ Setting
                // The parametric EQ layout below applies only to replies older than EQIN2. Newer
                // replies leave both EQ blocks untouched by this method.
                if (rev < CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.EQIN2))
                {
                    // for APP v1.3.2.3650
                    #region EQ (IN#1)
                    tmp_data.eqout1.bUse = true;
                    // Bits 0-2 of byte 13 select the first EQ's type. Codes 5 to 7 map to OFF.
                    // Example: byte 13 = 0x1A has low bits 2, which selects PEQ10.
                    switch ((byte)(ret_data[13] & 0x07))
                    {
                        case 0x00: tmp_data.eqout1.param.curr_eq = CommonDefLibrary.EQType.GEQ30; break;
                        case 0x01: tmp_data.eqout1.param.curr_eq = CommonDefLibrary.EQType.PEQ5; break;
                        case 0x02: tmp_data.eqout1.param.curr_eq = CommonDefLibrary.EQType.PEQ10; break;
                        case 0x03: tmp_data.eqout1.param.curr_eq = CommonDefLibrary.EQType.PhEQ; break;
                        case 0x04: tmp_data.eqout1.param.curr_eq = CommonDefLibrary.EQType.ADV_EQ; break;
                        default: tmp_data.eqout1.param.curr_eq = CommonDefLibrary.EQType.OFF; break;
                    }
                    if ((int)(tmp_data.eqout1.param.curr_eq) >= 0x09)
                    {
                        tmp_data.eqout1.param.curr_eq = CommonDefLibrary.EQType.OFF;
                        OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        bRangeWarnning = true;
                    }
                    // On I5 devices, bits 6 and 7 of byte 411 set the bEnable_peq10_v15b and
                    // bEnable_pheq_v15b flags for the first EQ.
                    if (fw_type == CommonDefLibrary.FWType.I5)
                    {
                        tmp_data.eqout1.param.bEnable_peq10_v15b = ((ret_data[411] >> 6) & 0x01) == 0x01 ? true : false;
                        tmp_data.eqout1.param.bEnable_pheq_v15b = ((ret_data[411] >> 7) & 0x01) == 0x01 ? true : false;
                    }
                    // From LINKWITZTRANSFORM on, bytes 805 and 809 hold a speaker frequency and Q.
                    // A NaN float is replaced by 50 and 2 respectively. For replies before
                    // HWPRESET, the FIR section reads these same two offsets again as filter
                    // frequencies.
                    if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.LINKWITZTRANSFORM))
                    {
                        rcvSgl = BitConverter.ToSingle(ret_data, 805);
                        if (Single.IsNaN(rcvSgl)) rcvSgl = 50.0f;
                        tmp_data.eqout1.param.speaker_freq = rcvSgl;
                        rcvSgl = BitConverter.ToSingle(ret_data, 809);
                        if (Single.IsNaN(rcvSgl)) rcvSgl = 2.0f;
                        tmp_data.eqout1.param.speaker_q = rcvSgl;
                    }

                    // Band data uses one layout across EQ types: enable bits from byte 14, one
                    // type byte per band from byte 18, then float arrays at 48, 168 and 288. The
                    // arrays are 120 bytes apart, room for 30 floats each. GEQ30 uses only the
                    // first array, a linear gain turned into dB: 0.5 becomes about -6.02 dB and
                    // 2.0 about +6.02 dB.
                    if (tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.GEQ30)
                    {
                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_GEQ30; ++idx)
                        {
                            rcvSgl = BitConverter.ToSingle(ret_data, 48 + (idx * 4));
                            tmp_data.eqout1.param.geq30[idx].gain = (float)(20.0 * Math.Log10(rcvSgl));
                        }
                        // The checks run after the whole array is decoded, and each result is
                        // OR-ed into bRangeWarnning.
                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_GEQ30; ++idx)
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.geq30[idx].gain, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    }
                    else if (tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.PEQ5)
                    {
                        // Every PEQ band shares one prototype and one ripple. tmp_prot starts as
                        // PROT_MASK, meaning not yet found, and tmp_prot_ripple stays 1.0 unless
                        // some band carries a ripple value.
                        float tmp_prot_ripple = 1.0f;
                        Shared.EQProt tmp_prot = Shared.EQProt.PROT_MASK;

                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ5; ++idx)
                        {
                            // Band idx is enabled by bit idx of byte 14, and its type is the low
                            // six bits of byte 18 + idx.
                            tmp_data.eqout1.param.peq5[idx].enable = ((ret_data[14] >> idx) & 0x01) == 0x01 ? true : false;
                            tmp_data.eqout1.param.peq5[idx].type = (CommonDefLibrary.EQFilterType)(ret_data[18 + idx] & 0x3F);
                            rcvSgl = BitConverter.ToSingle(ret_data, 48 + (idx * 4));
                            // For ripple, band-pass and INITIAL_MODE types, the first float is the
                            // shared ripple in dB rather than a gain, and that band's gain field
                            // keeps its old value. When several bands have such types, the last
                            // one read sets the ripple.
                            if (tmp_data.eqout1.param.peq5[idx].type == CommonDefLibrary.EQFilterType.PE_RIPPLE
                                || tmp_data.eqout1.param.peq5[idx].type == CommonDefLibrary.EQFilterType.PE_ORIPPLE
                                || tmp_data.eqout1.param.peq5[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_DAC
                                || tmp_data.eqout1.param.peq5[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_FET
                                || tmp_data.eqout1.param.peq5[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_VACTROL
                                || tmp_data.eqout1.param.peq5[idx].type == CommonDefLibrary.EQFilterType.INITIAL_MODE)
                            {
                                tmp_prot_ripple = (float)(20.0 * Math.Log10(rcvSgl));
                            }
                            else tmp_data.eqout1.param.peq5[idx].gain = (float)(20.0 * Math.Log10(rcvSgl));
                            rcvSgl = BitConverter.ToSingle(ret_data, 168 + (idx * 4));
                            tmp_data.eqout1.param.peq5[idx].Q = rcvSgl;
                            rcvSgl = BitConverter.ToSingle(ret_data, 288 + (idx * 4));
                            tmp_data.eqout1.param.peq5[idx].freq = rcvSgl;
                            // The prototype comes from the first band for which
                            // GetPrototypeFromType returns something other than PROT_MASK. Later
                            // bands do not change it.
                            if (tmp_prot == Shared.EQProt.PROT_MASK) tmp_prot = Shared.Utility.GetPrototypeFromType(tmp_data.eqout1.param.peq5[idx].type);
                        }

                        // This second pass must follow the read loop, because both shared values
                        // are known only after every band has been seen. Every band then gets the
                        // same ripple and prototype.
                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ5; ++idx)
                        {
                            tmp_data.eqout1.param.peq5[idx].ripple = tmp_prot_ripple;
                            tmp_data.eqout1.param.peq5[idx].prot = tmp_prot;
                        }

                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ5; ++idx)
                        {
                            // The type byte was masked to 0..63, so codes of 0x1A (26) and above
                            // are replaced with PE_SBELL, reported, and flagged. The gain, Q,
                            // frequency and ripple checks then feed bRangeWarnning.
                            if ((int)(tmp_data.eqout1.param.peq5[idx].type) >= 0x1A)
                            {
                                tmp_data.eqout1.param.peq5[idx].type = CommonDefLibrary.EQFilterType.PE_SBELL;
                                OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                bRangeWarnning = true;
                            }
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq5[idx].gain, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq5[idx].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq5[idx].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq5[idx].ripple, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        }
                    }
                    else if (tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.PEQ10)
                    {
                        // PEQ10 uses the same layout and shared prototype rules as PEQ5, but it
                        // can have more than eight bands.
                        float tmp_prot_ripple = 1.0f;
                        Shared.EQProt tmp_prot = Shared.EQProt.PROT_MASK;

                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++idx)
                        {
                            // Bands 0-7 use bits 0-7 of byte 14, and band 8 onward continues in
                            // byte 15 from bit 0. For example, band 9 is bit 1 of byte 15.
                            if (idx < 0x08)
                                tmp_data.eqout1.param.peq10[idx].enable = ((ret_data[14] >> idx) & 0x01) == 0x01 ? true : false;
                            else
                                tmp_data.eqout1.param.peq10[idx].enable = ((ret_data[14 + 0x01] >> (idx - 0x08)) & 0x01) == 0x01 ? true : false;
                            tmp_data.eqout1.param.peq10[idx].type = (CommonDefLibrary.EQFilterType)(ret_data[18 + idx] & 0x3F);
                            rcvSgl = BitConverter.ToSingle(ret_data, 48 + (idx * 4));
                            if (tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_RIPPLE
                                || tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_ORIPPLE
                                || tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_DAC
                                || tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_FET
                                || tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_VACTROL
                                || tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.INITIAL_MODE)
                            {
                                tmp_prot_ripple = (float)(20.0 * Math.Log10(rcvSgl));
                            }
                            else tmp_data.eqout1.param.peq10[idx].gain = (float)(20.0 * Math.Log10(rcvSgl));
                            rcvSgl = BitConverter.ToSingle(ret_data, 168 + (idx * 4));
                            tmp_data.eqout1.param.peq10[idx].Q = rcvSgl;
                            rcvSgl = BitConverter.ToSingle(ret_data, 288 + (idx * 4));
                            tmp_data.eqout1.param.peq10[idx].freq = rcvSgl;
                            if (tmp_prot == Shared.EQProt.PROT_MASK) tmp_prot = Shared.Utility.GetPrototypeFromType(tmp_data.eqout1.param.peq10[idx].type);
                        }

                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++idx)
                        {
                            tmp_data.eqout1.param.peq10[idx].ripple = tmp_prot_ripple;
                            tmp_data.eqout1.param.peq10[idx].prot = tmp_prot;
                        }

                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++idx)
                        {
                            if ((int)(tmp_data.eqout1.param.peq10[idx].type) >= 0x1A)
                            {
                                tmp_data.eqout1.param.peq10[idx].type = CommonDefLibrary.EQFilterType.PE_SBELL;
                                OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                bRangeWarnning = true;
                            }
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq10[idx].gain, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq10[idx].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq10[idx].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq10[idx].ripple, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        }
                    }
                    else if (tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.PhEQ)
                    {
                        // Phase EQ bands reuse the same positions, but the first float is a phase
                        // angle kept without dB conversion. No prototype or ripple is derived for
                        // them.
                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PhEQ; ++idx)
                        {
                            tmp_data.eqout1.param.pheq[idx].enable = ((ret_data[14] >> idx) & 0x01) == 0x01 ? true : false;
                            tmp_data.eqout1.param.pheq[idx].type = (CommonDefLibrary.EQFilterType)(ret_data[18 + idx] & 0x3F);
                            rcvSgl = BitConverter.ToSingle(ret_data, 48 + (idx * 4));
                            tmp_data.eqout1.param.pheq[idx].angle = rcvSgl;
                            rcvSgl = BitConverter.ToSingle(ret_data, 168 + (idx * 4));
                            tmp_data.eqout1.param.pheq[idx].Q = rcvSgl;
                            rcvSgl = BitConverter.ToSingle(ret_data, 288 + (idx * 4));
                            tmp_data.eqout1.param.pheq[idx].freq = rcvSgl;
                        }

                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PhEQ; ++idx)
                        {
                            if ((int)(tmp_data.eqout1.param.pheq[idx].type) >= 0x1A)
                            {
                                tmp_data.eqout1.param.pheq[idx].type = CommonDefLibrary.EQFilterType.PE_SBELL;
                                OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                bRangeWarnning = true;
                            }
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.pheq[idx].angle, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.pheq[idx].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.pheq[idx].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        }
                    }
                    else if (tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.ADV_EQ || tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.PAR_EQ)
                    {
                        // ADV_EQ and PAR_EQ hold the PEQ10 bands followed by the PhEQ bands under
                        // one combined index. PhEQ band k therefore sits at position NUMBAND_PEQ10
                        // + k in the enable bits, type bytes and float arrays.
                        float tmp_prot_ripple = 1.0f;
                        Shared.EQProt tmp_prot = Shared.EQProt.PROT_MASK;

                        int tmp_sum_n = (CommonDefLibrary.CommonDef.NUMBAND_PEQ10 + CommonDefLibrary.CommonDef.NUMBAND_PhEQ);
                        for (int idx = 0; idx < tmp_sum_n; ++idx)
                        {
                            // The combined index idx maps to enable byte 14 + idx / 8, bit idx %
                            // 8. For example, idx 11 is bit 3 of byte 15.
                            int tmp_idx1 = (int)(idx / 8), tmp_idx2 = idx % 8;
                            if (idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10)
                            {
                                tmp_data.eqout1.param.peq10[idx].enable = ((ret_data[14 + tmp_idx1] >> tmp_idx2) & 0x01) == 0x01 ? true : false;
                                tmp_data.eqout1.param.peq10[idx].type = (CommonDefLibrary.EQFilterType)(ret_data[18 + idx] & 0x3F);
                                rcvSgl = BitConverter.ToSingle(ret_data, 48 + (idx * 4));
                                if (tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_RIPPLE
                                    || tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_ORIPPLE
                                    || tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_DAC
                                    || tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_FET
                                    || tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_VACTROL
                                    || tmp_data.eqout1.param.peq10[idx].type == CommonDefLibrary.EQFilterType.INITIAL_MODE)
                                {
                                    tmp_prot_ripple = (float)(20.0 * Math.Log10(rcvSgl));
                                }
                                else tmp_data.eqout1.param.peq10[idx].gain = (float)(20.0 * Math.Log10(rcvSgl));
                                rcvSgl = BitConverter.ToSingle(ret_data, 168 + (idx * 4));
                                tmp_data.eqout1.param.peq10[idx].Q = rcvSgl;
                                rcvSgl = BitConverter.ToSingle(ret_data, 288 + (idx * 4));
                                tmp_data.eqout1.param.peq10[idx].freq = rcvSgl;
                                if (tmp_prot == Shared.EQProt.PROT_MASK) tmp_prot = Shared.Utility.GetPrototypeFromType(tmp_data.eqout1.param.peq10[idx].type);
                            }
                            else
                            {
                                // The PhEQ array index is the combined index minus NUMBAND_PEQ10,
                                // while the buffer positions keep using the combined index.
                                tmp_data.eqout1.param.pheq[idx - CommonDefLibrary.CommonDef.NUMBAND_PEQ10].enable = ((ret_data[14 + tmp_idx1] >> tmp_idx2) & 0x01) == 0x01 ? true : false;
                                tmp_data.eqout1.param.pheq[idx - CommonDefLibrary.CommonDef.NUMBAND_PEQ10].type = (CommonDefLibrary.EQFilterType)(ret_data[18 + idx] & 0x3F);
                                rcvSgl = BitConverter.ToSingle(ret_data, 48 + (idx * 4));
                                tmp_data.eqout1.param.pheq[idx - CommonDefLibrary.CommonDef.NUMBAND_PEQ10].angle = rcvSgl;
                                rcvSgl = BitConverter.ToSingle(ret_data, 168 + (idx * 4));
                                tmp_data.eqout1.param.pheq[idx - CommonDefLibrary.CommonDef.NUMBAND_PEQ10].Q = rcvSgl;
                                rcvSgl = BitConverter.ToSingle(ret_data, 288 + (idx * 4));
                                tmp_data.eqout1.param.pheq[idx - CommonDefLibrary.CommonDef.NUMBAND_PEQ10].freq = rcvSgl;
                            }
                        }

                        // Only the PEQ10 bands receive the shared ripple and prototype. PhEQ bands
                        // have neither and are checked separately below.
                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++idx)
                        {
                            tmp_data.eqout1.param.peq10[idx].ripple = tmp_prot_ripple;
                            tmp_data.eqout1.param.peq10[idx].prot = tmp_prot;
                        }

                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++idx)
                        {
                            if ((int)(tmp_data.eqout1.param.peq10[idx].type) >= 0x1A)
                            {
                                tmp_data.eqout1.param.peq10[idx].type = CommonDefLibrary.EQFilterType.PE_SBELL;
                                OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                bRangeWarnning = true;
                            }
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq10[idx].gain, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq10[idx].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq10[idx].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.peq10[idx].ripple, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        }

                        for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PhEQ; ++idx)
                        {
                            if ((int)(tmp_data.eqout1.param.pheq[idx].type) >= 0x1A)
                            {
                                tmp_data.eqout1.param.pheq[idx].type = CommonDefLibrary.EQFilterType.PE_SBELL;
                                OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                bRangeWarnning = true;
                            }
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.pheq[idx].angle, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.pheq[idx].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            bRangeWarnning |= CheckFloatData(ref tmp_data.eqout1.param.pheq[idx].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        }
                    }

                    // From PROTnRIPPLE on, the prototype is also stored explicitly: bits 0-1 of
                    // byte 952 for the first EQ, with the ripple as a linear float at 953.
                    if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.PROTnRIPPLE))
                    {
                        Shared.EQProt tmp_protNew = (Shared.EQProt)(ret_data[952] & 0x03);
                        rcvSgl = BitConverter.ToSingle(ret_data, 953);
                        // The 1e-10 offset keeps a zero from becoming negative infinity, and
                        // Math.Max raises the result to at least 0.1 dB. Linear 1.0 gives 0 dB and
                        // is raised to 0.1, while 1.122 gives about 1.0 dB.
                        float ripple = (float)Math.Max(0.1f, 20.0 * Math.Log10(rcvSgl + 1.0e-10));

                        if (tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.PEQ5)
                        {
                            // The stored values replace the per-band ones only when band 0 still
                            // has no prototype or has a ripple of exactly 0. A ripple-type band
                            // whose float read 1.0 produces that 0 dB ripple, which triggers the
                            // replacement. Band 0 stands for every band because the loop above set
                            // them all equal.
                            if (tmp_data.eqout1.param.peq5[0].prot == Shared.EQProt.PROT_MASK || tmp_data.eqout1.param.peq5[0].ripple == 0.0f)
                            {
                                for (int i = 0; i < CommonDefLibrary.CommonDef.NUMBAND_PEQ5; ++i)
                                {
                                    tmp_data.eqout1.param.peq5[i].ripple = ripple;
                                    tmp_data.eqout1.param.peq5[i].prot = tmp_protNew;
                                }
                            }
                        }
                        else if (tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.PEQ10 || tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.ADV_EQ
                            || tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.PAR_EQ)
                        {
                            if (tmp_data.eqout1.param.peq10[0].prot == Shared.EQProt.PROT_MASK || tmp_data.eqout1.param.peq10[0].ripple == 0.0f)
                            {
                                for (int i = 0; i < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++i)
                                {
                                    tmp_data.eqout1.param.peq10[i].ripple = ripple;
                                    tmp_data.eqout1.param.peq10[i].prot = tmp_protNew;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Older replies have no stored prototype, so under the same condition the
                        // code falls back to a 1.0 dB ripple and PROT_BUTTERWORTH.
                        if (tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.PEQ5)
                        {
                            if (tmp_data.eqout1.param.peq5[0].prot == Shared.EQProt.PROT_MASK || tmp_data.eqout1.param.peq5[0].ripple == 0.0f)
                            {
                                for (int i = 0; i < CommonDefLibrary.CommonDef.NUMBAND_PEQ5; ++i)
                                {
                                    tmp_data.eqout1.param.peq5[i].ripple = 1.0f;
                                    tmp_data.eqout1.param.peq5[i].prot = Shared.EQProt.PROT_BUTTERWORTH;
                                }
                            }
                        }
                        else if (tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.PEQ10 || tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.ADV_EQ
                            || tmp_data.eqout1.param.curr_eq == CommonDefLibrary.EQType.PAR_EQ)
                        {
                            if (tmp_data.eqout1.param.peq10[0].prot == Shared.EQProt.PROT_MASK || tmp_data.eqout1.param.peq10[0].ripple == 0.0f)
                            {
                                for (int i = 0; i < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++i)
                                {
                                    tmp_data.eqout1.param.peq10[i].ripple = 1.0f;
                                    tmp_data.eqout1.param.peq10[i].prot = Shared.EQProt.PROT_BUTTERWORTH;
                                }
                            }
                        }
                    }

                    #endregion
                    #region EQ (IN#2)
                    // The second EQ is read only on OUT6 and OUT16 devices. Its layout is the
                    // first EQ's shifted by 394 bytes: enable bits at 408, types at 412, and
                    // floats at 442, 562 and 682.
                    if (fw_type == CommonDefLibrary.FWType.OUT6 || fw_type == CommonDefLibrary.FWType.OUT16)
                    {
                        tmp_data.eqout2.bUse = true;

                        // Bits 3-5 of byte 13 give the second EQ's type, using the same code table
                        // as the first. Example: byte 13 = 0x11 gives code 2 (PEQ10) here and code
                        // 1 (PEQ5) for the first EQ.
                        switch ((byte)((ret_data[13] >> 3) & 0x07))
                        {
                            case 0x00: tmp_data.eqout2.param.curr_eq = CommonDefLibrary.EQType.GEQ30; break;
                            case 0x01: tmp_data.eqout2.param.curr_eq = CommonDefLibrary.EQType.PEQ5; break;
                            case 0x02: tmp_data.eqout2.param.curr_eq = CommonDefLibrary.EQType.PEQ10; break;
                            case 0x03: tmp_data.eqout2.param.curr_eq = CommonDefLibrary.EQType.PhEQ; break;
                            case 0x04: tmp_data.eqout2.param.curr_eq = CommonDefLibrary.EQType.ADV_EQ; break;
                            default: tmp_data.eqout2.param.curr_eq = CommonDefLibrary.EQType.OFF; break;
                        }
                        if ((int)(tmp_data.eqout2.param.curr_eq) >= 0x09)
                        {
                            tmp_data.eqout2.param.curr_eq = CommonDefLibrary.EQType.OFF;
                            OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        }
                        // For this EQ the I5 flags would come from bits 6 and 7 of byte 804.
                        if (fw_type == CommonDefLibrary.FWType.I5)
                        {
                            tmp_data.eqout2.param.bEnable_peq10_v15b = ((ret_data[804] >> 6) & 0x01) == 0x01 ? true : false;
                            tmp_data.eqout2.param.bEnable_pheq_v15b = ((ret_data[804] >> 7) & 0x01) == 0x01 ? true : false;
                        }

                        // GEQ30 is decoded as for the first EQ, from the linear gain array at 442.
                        if (tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.GEQ30)
                        {
                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_GEQ30; ++idx)
                            {
                                rcvSgl = BitConverter.ToSingle(ret_data, 442 + (idx * 4));
                                tmp_data.eqout2.param.geq30[idx].gain = (float)(20.0 * Math.Log10(rcvSgl));
                            }

                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_GEQ30; ++idx)
                                CheckFloatData(ref tmp_data.eqout2.param.geq30[idx].gain, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        }
                        else if (tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.PEQ5)
                        {
                            // The prototype and ripple are derived from this EQ's own bands with
                            // the same first-prototype and last-ripple rules as the first EQ.
                            float tmp_prot_ripple = 1.0f;
                            Shared.EQProt tmp_prot = Shared.EQProt.PROT_MASK;
                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ5; ++idx)
                            {
                                tmp_data.eqout2.param.peq5[idx].enable = ((ret_data[408] >> idx) & 0x01) == 0x01 ? true : false;
                                tmp_data.eqout2.param.peq5[idx].type = (CommonDefLibrary.EQFilterType)(ret_data[412 + idx] & 0x3F);
                                rcvSgl = BitConverter.ToSingle(ret_data, 442 + (idx * 4));
                                if (tmp_data.eqout2.param.peq5[idx].type == CommonDefLibrary.EQFilterType.PE_RIPPLE
                                    || tmp_data.eqout2.param.peq5[idx].type == CommonDefLibrary.EQFilterType.PE_ORIPPLE
                                    || tmp_data.eqout2.param.peq5[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_DAC
                                    || tmp_data.eqout2.param.peq5[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_FET
                                    || tmp_data.eqout2.param.peq5[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_VACTROL
                                    || tmp_data.eqout2.param.peq5[idx].type == CommonDefLibrary.EQFilterType.INITIAL_MODE)
                                {
                                    tmp_prot_ripple = (float)(20.0 * Math.Log10(rcvSgl));
                                }
                                else tmp_data.eqout2.param.peq5[idx].gain = (float)(20.0 * Math.Log10(rcvSgl));
                                rcvSgl = BitConverter.ToSingle(ret_data, 562 + (idx * 4));
                                tmp_data.eqout2.param.peq5[idx].Q = rcvSgl;
                                rcvSgl = BitConverter.ToSingle(ret_data, 682 + (idx * 4));
                                tmp_data.eqout2.param.peq5[idx].freq = rcvSgl;
                                if (tmp_prot == Shared.EQProt.PROT_MASK) tmp_prot = Shared.Utility.GetPrototypeFromType(tmp_data.eqout2.param.peq5[idx].type);
                            }

                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ5; ++idx)
                            {
                                tmp_data.eqout2.param.peq5[idx].ripple = tmp_prot_ripple;
                                tmp_data.eqout2.param.peq5[idx].prot = tmp_prot;
                            }

                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ5; ++idx)
                            {
                                if ((int)(tmp_data.eqout2.param.peq5[idx].type) >= 0x1A)
                                {
                                    tmp_data.eqout2.param.peq5[idx].type = CommonDefLibrary.EQFilterType.PE_SBELL;
                                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                }
                                CheckFloatData(ref tmp_data.eqout2.param.peq5[idx].gain, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.peq5[idx].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.peq5[idx].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.peq5[idx].ripple, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            }
                        }
                        else if (tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.PEQ10)
                        {
                            float tmp_prot_ripple = 1.0f;
                            Shared.EQProt tmp_prot = Shared.EQProt.PROT_MASK;
                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++idx)
                            {
                                // Enable bits for bands 0-7 come from byte 408, and later bands
                                // continue in byte 409 from bit 0.
                                if (idx < 0x08)
                                    tmp_data.eqout2.param.peq10[idx].enable = ((ret_data[408] >> idx) & 0x01) == 0x01 ? true : false;
                                else
                                    tmp_data.eqout2.param.peq10[idx].enable = ((ret_data[408 + 0x01] >> (idx - 0x08)) & 0x01) == 0x01 ? true : false;
                                tmp_data.eqout2.param.peq10[idx].type = (CommonDefLibrary.EQFilterType)(ret_data[412 + idx] & 0x3F);
                                rcvSgl = BitConverter.ToSingle(ret_data, 442 + (idx * 4));
                                if (tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_RIPPLE
                                    || tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_ORIPPLE
                                    || tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_DAC
                                    || tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_FET
                                    || tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_VACTROL
                                    || tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.INITIAL_MODE)
                                {
                                    tmp_prot_ripple = (float)(20.0 * Math.Log10(rcvSgl));
                                }
                                else tmp_data.eqout2.param.peq10[idx].gain = (float)(20.0 * Math.Log10(rcvSgl));
                                rcvSgl = BitConverter.ToSingle(ret_data, 562 + (idx * 4));
                                tmp_data.eqout2.param.peq10[idx].Q = rcvSgl;
                                rcvSgl = BitConverter.ToSingle(ret_data, 682 + (idx * 4));
                                tmp_data.eqout2.param.peq10[idx].freq = rcvSgl;
                                if (tmp_prot == Shared.EQProt.PROT_MASK) tmp_prot = Shared.Utility.GetPrototypeFromType(tmp_data.eqout2.param.peq10[idx].type);
                            }

                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++idx)
                            {
                                tmp_data.eqout2.param.peq10[idx].ripple = tmp_prot_ripple;
                                tmp_data.eqout2.param.peq10[idx].prot = tmp_prot;
                            }

                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++idx)
                            {
                                if ((int)(tmp_data.eqout2.param.peq10[idx].type) >= 0x1A)
                                {
                                    tmp_data.eqout2.param.peq10[idx].type = CommonDefLibrary.EQFilterType.PE_SBELL;
                                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                }
                                CheckFloatData(ref tmp_data.eqout2.param.peq10[idx].gain, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.peq10[idx].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.peq10[idx].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.peq10[idx].ripple, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            }
                        }
                        else if (tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.PhEQ)
                        {
                            int tmpbypassOffset = 0, tmpfTypeOffset = 0;
                            if (tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.ADV_EQ)
                            {
                                tmpbypassOffset = CommonDefLibrary.CommonDef.NUMBAND_PEQ10;
                                tmpfTypeOffset = 2;
                            }

                            // Each phase EQ band reads its enable bit from byte 408 plus
                            // tmpfTypeOffset, and its type and three floats from 412, 442, 562 and
                            // 682 at position idx plus tmpbypassOffset.
                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PhEQ; ++idx)
                            {
                                tmp_data.eqout2.param.pheq[idx].enable = ((ret_data[408 + tmpfTypeOffset] >> idx) & 0x01) == 0x01 ? true : false;
                                tmp_data.eqout2.param.pheq[idx].type = (CommonDefLibrary.EQFilterType)(ret_data[412 + (idx + tmpbypassOffset)] & 0x3F);
                                rcvSgl = BitConverter.ToSingle(ret_data, 442 + (idx + tmpbypassOffset) * 4);
                                tmp_data.eqout2.param.pheq[idx].angle = rcvSgl;
                                rcvSgl = BitConverter.ToSingle(ret_data, 562 + (idx + tmpbypassOffset) * 4);
                                tmp_data.eqout2.param.pheq[idx].Q = rcvSgl;
                                rcvSgl = BitConverter.ToSingle(ret_data, 682 + (idx + tmpbypassOffset) * 4);
                                tmp_data.eqout2.param.pheq[idx].freq = rcvSgl;
                            }

                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PhEQ; ++idx)
                            {
                                if ((int)(tmp_data.eqout2.param.pheq[idx].type) >= 0x1A)
                                {
                                    tmp_data.eqout2.param.pheq[idx].type = CommonDefLibrary.EQFilterType.PE_SBELL;
                                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                }
                                CheckFloatData(ref tmp_data.eqout2.param.pheq[idx].angle, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.pheq[idx].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.pheq[idx].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            }
                        }
                        else if (tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.ADV_EQ || tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.PAR_EQ)
                        {
                            float tmp_prot_ripple = 1.0f;
                            Shared.EQProt tmp_prot = Shared.EQProt.PROT_MASK;

                            // This uses the same combined PEQ10-then-PhEQ index as the first EQ,
                            // based at enable byte 408 and type byte 412.
                            int tmp_sum_n = (CommonDefLibrary.CommonDef.NUMBAND_PEQ10 + CommonDefLibrary.CommonDef.NUMBAND_PhEQ);
                            for (int idx = 0; idx < tmp_sum_n; ++idx)
                            {
                                int tmp_idx1 = (int)(idx / 8), tmp_idx2 = idx % 8;
                                if (idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10)
                                {
                                    tmp_data.eqout2.param.peq10[idx].enable = ((ret_data[408 + tmp_idx1] >> tmp_idx2) & 0x01) == 0x01 ? true : false;
                                    tmp_data.eqout2.param.peq10[idx].type = (CommonDefLibrary.EQFilterType)(ret_data[412 + idx] & 0x3F);
                                    rcvSgl = BitConverter.ToSingle(ret_data, 442 + (idx * 4));
                                    if (tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_RIPPLE
                                        || tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_ORIPPLE
                                    || tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_DAC
                                    || tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_FET
                                    || tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.PE_BPF_VACTROL
                                    || tmp_data.eqout2.param.peq10[idx].type == CommonDefLibrary.EQFilterType.INITIAL_MODE)
                                    {
                                        tmp_prot_ripple = (float)(20.0 * Math.Log10(rcvSgl));
                                    }
                                    else tmp_data.eqout2.param.peq10[idx].gain = (float)(20.0 * Math.Log10(rcvSgl));
                                    rcvSgl = BitConverter.ToSingle(ret_data, 562 + (idx * 4));
                                    tmp_data.eqout2.param.peq10[idx].Q = rcvSgl;
                                    rcvSgl = BitConverter.ToSingle(ret_data, 682 + (idx * 4));
                                    tmp_data.eqout2.param.peq10[idx].freq = rcvSgl;
                                    if (tmp_prot == Shared.EQProt.PROT_MASK) tmp_prot = Shared.Utility.GetPrototypeFromType(tmp_data.eqout2.param.peq10[idx].type);
                                }
                                else
                                {
                                    tmp_data.eqout2.param.pheq[idx - CommonDefLibrary.CommonDef.NUMBAND_PEQ10].enable = ((ret_data[408 + tmp_idx1] >> tmp_idx2) & 0x01) == 0x01 ? true : false;
                                    tmp_data.eqout2.param.pheq[idx - CommonDefLibrary.CommonDef.NUMBAND_PEQ10].type = (CommonDefLibrary.EQFilterType)(ret_data[412 + idx] & 0x3F);
                                    rcvSgl = BitConverter.ToSingle(ret_data, 442 + (idx * 4));
                                    tmp_data.eqout2.param.pheq[idx - CommonDefLibrary.CommonDef.NUMBAND_PEQ10].angle = rcvSgl;
                                    rcvSgl = BitConverter.ToSingle(ret_data, 562 + (idx * 4));
                                    tmp_data.eqout2.param.pheq[idx - CommonDefLibrary.CommonDef.NUMBAND_PEQ10].Q = rcvSgl;
                                    rcvSgl = BitConverter.ToSingle(ret_data, 682 + (idx * 4));
                                    tmp_data.eqout2.param.pheq[idx - CommonDefLibrary.CommonDef.NUMBAND_PEQ10].freq = rcvSgl;
                                }
                            }

                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++idx)
                            {
                                tmp_data.eqout2.param.peq10[idx].ripple = tmp_prot_ripple;
                                tmp_data.eqout2.param.peq10[idx].prot = tmp_prot;
                            }

                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++idx)
                            {
                                if ((int)(tmp_data.eqout2.param.peq10[idx].type) >= 0x1A)
                                {
                                    tmp_data.eqout2.param.peq10[idx].type = CommonDefLibrary.EQFilterType.PE_SBELL;
                                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                }
                                CheckFloatData(ref tmp_data.eqout2.param.peq10[idx].gain, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.peq10[idx].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.peq10[idx].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.peq10[idx].ripple, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            }

                            for (int idx = 0; idx < CommonDefLibrary.CommonDef.NUMBAND_PhEQ; ++idx)
                            {
                                if ((int)(tmp_data.eqout2.param.pheq[idx].type) >= 0x1A)
                                {
                                    tmp_data.eqout2.param.pheq[idx].type = CommonDefLibrary.EQFilterType.PE_SBELL;
                                    OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                }
                                CheckFloatData(ref tmp_data.eqout2.param.pheq[idx].angle, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.pheq[idx].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                                CheckFloatData(ref tmp_data.eqout2.param.pheq[idx].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                            }
                        }

                        // The second EQ's stored prototype is bits 2-3 of byte 952. Its ripple
                        // float is at 957, right after the first EQ's at 953-956.
                        if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.PROTnRIPPLE))
                        {
                            Shared.EQProt tmp_protNew = (Shared.EQProt)((ret_data[952] >> 2) & 0x03);
                            rcvSgl = BitConverter.ToSingle(ret_data, 957);
                            // The conversion and the 0.1 dB floor are the same as for the first
                            // EQ, as is the band-0 condition below.
                            float ripple = (float)Math.Max(0.1f, 20.0 * Math.Log10(rcvSgl + 1.0e-10));

                            if (tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.PEQ5)
                            {
                                if (tmp_data.eqout2.param.peq5[0].prot == Shared.EQProt.PROT_MASK || tmp_data.eqout2.param.peq5[0].ripple == 0.0f)
                                {
                                    for (int i = 0; i < CommonDefLibrary.CommonDef.NUMBAND_PEQ5; ++i)
                                    {
                                        tmp_data.eqout2.param.peq5[i].ripple = ripple;
                                        tmp_data.eqout2.param.peq5[i].prot = tmp_protNew;
                                    }
                                }
                            }
                            else if (tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.PEQ10 || tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.ADV_EQ
                                || tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.PAR_EQ)
                            {
                                if (tmp_data.eqout2.param.peq10[0].prot == Shared.EQProt.PROT_MASK || tmp_data.eqout2.param.peq10[0].ripple == 0.0f)
                                {
                                    for (int i = 0; i < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++i)
                                    {
                                        tmp_data.eqout2.param.peq10[i].ripple = ripple;
                                        tmp_data.eqout2.param.peq10[i].prot = tmp_protNew;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without a stored prototype, this uses the same 1.0 dB and
                            // PROT_BUTTERWORTH fallback as the first EQ.
                            if (tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.PEQ5)
                            {
                                if (tmp_data.eqout2.param.peq5[0].prot == Shared.EQProt.PROT_MASK || tmp_data.eqout2.param.peq5[0].ripple == 0.0f)
                                {
                                    for (int i = 0; i < CommonDefLibrary.CommonDef.NUMBAND_PEQ5; ++i)
                                    {
                                        tmp_data.eqout2.param.peq5[i].ripple = 1.0f;
                                        tmp_data.eqout2.param.peq5[i].prot = Shared.EQProt.PROT_BUTTERWORTH;
                                    }
                                }
                            }
                            else if (tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.PEQ10 || tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.ADV_EQ
                                || tmp_data.eqout2.param.curr_eq == CommonDefLibrary.EQType.PAR_EQ)
                            {
                                if (tmp_data.eqout2.param.peq10[0].prot == Shared.EQProt.PROT_MASK || tmp_data.eqout2.param.peq10[0].ripple == 0.0f)
                                {
                                    for (int i = 0; i < CommonDefLibrary.CommonDef.NUMBAND_PEQ10; ++i)
                                    {
                                        tmp_data.eqout2.param.peq10[i].ripple = 1.0f;
                                        tmp_data.eqout2.param.peq10[i].prot = Shared.EQProt.PROT_BUTTERWORTH;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
                #endregion
                #region All Pass
                // On I5 devices, bit 6 of byte 13 is the all-pass phase invert, and the phase
                // block is marked in use.
                if (fw_type == CommonDefLibrary.FWType.I5)
                {
                    tmp_data.phase.bUse = true;
                    tmp_data.phase.param.bInv = (((ret_data[13] >> 6) & 0x01) == 0x01 ? true : false);
                }
                #endregion
                #region FIR Filter Setting
                // FIR settings are decoded only for non-OUT8 devices on revisions before HWPRESET.
                // Both custom decimation fields are set to f1 here rather than read from the
                // buffer.
                if (fw_type != CommonDefLibrary.FWType.OUT8)
                {
                    if (rev < CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.HWPRESET))
                    {
                        tmp_data.fir.bUse = true;
                        tmp_data.fir.param.custom.original_decf = Shared.FIRFilterDec.f1;
                        tmp_data.fir.param.custom.decf = Shared.FIRFilterDec.f1;

                        // Bits 3-5 of byte 803 select the system decimation, with codes 0-4
                        // mapping to f1 through f16. Codes 5-7 fall back to f1 and are reported.
                        tmp_u8 = (byte)((ret_data[803] >> 3) & 0x07);
                        switch (tmp_u8)
                        {
                            case 0x00: tmp_data.fir.param.system.decf = Shared.FIRFilterDec.f1; break;
                            case 0x01: tmp_data.fir.param.system.decf = Shared.FIRFilterDec.f2; break;
                            case 0x02: tmp_data.fir.param.system.decf = Shared.FIRFilterDec.f4; break;
                            case 0x03: tmp_data.fir.param.system.decf = Shared.FIRFilterDec.f8; break;
                            case 0x04: tmp_data.fir.param.system.decf = Shared.FIRFilterDec.f16; break;
                            default: tmp_data.fir.param.system.decf = Shared.FIRFilterDec.f1; OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA); break;
                        }
                        // The tap count is an 11-bit field: byte 802 plus bits 0-2 of byte 803
                        // shifted up by 8, stored as the count minus 2. Example: 802 = 0xFE and
                        // low bits 3 give 254 + 768 + 2 = 1024. That count is then multiplied by
                        // decf's integer value, so decf must already be decoded above.
                        tmp_u8 = ret_data[802];
                        tmp_u8 += ((ret_data[803] & 0x07) << 8);
                        tmp_u8++;
                        tmp_u8++;
                        tmp_data.fir.param.system.len = (Shared.FIRFilterLen)(tmp_u8 * (int)(tmp_data.fir.param.system.decf));
                        // A length that is not a multiple of 64 is replaced by n1024 and reported.
                        if ((int)(tmp_data.fir.param.system.len) % 64 != 0x00)
                        {
                            tmp_data.fir.param.system.len = Shared.FIRFilterLen.n1024;
                            OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        }

                        // The window type is bits 0-2 of byte 804, and values 4 and above become
                        // HAMMING.
                        tmp_u8 = (byte)(ret_data[804] & 0x07);
                        tmp_data.fir.param.system.win_type = (CommonDefLibrary.FIRFilterWin)tmp_u8;
                        if ((int)(tmp_data.fir.param.system.win_type) >= 0x04)
                        {
                            tmp_data.fir.param.system.win_type = CommonDefLibrary.FIRFilterWin.HAMMING;
                            OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        }

                        // The shape is bits 3-5 of byte 804, with a code order of its own that
                        // differs from the crossover coding. Codes 4-7 become LOWPASS and are
                        // reported.
                        tmp_u8 = (byte)((ret_data[804] >> 3) & 0x07);
                        switch (tmp_u8)
                        {
                            case 0x00: tmp_data.fir.param.system.shape = CommonDefLibrary.FilterShape.LOWPASS; break;
                            case 0x01: tmp_data.fir.param.system.shape = CommonDefLibrary.FilterShape.HIGHPASS; break;
                            case 0x02: tmp_data.fir.param.system.shape = CommonDefLibrary.FilterShape.BANDPASS; break;
                            case 0x03: tmp_data.fir.param.system.shape = CommonDefLibrary.FilterShape.FLAT; break;
                            default: tmp_data.fir.param.system.shape = CommonDefLibrary.FilterShape.LOWPASS; OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA); break;
                        }

                        // The floats at 805 and 809 swap roles by shape. For LOWPASS, 805 goes to
                        // freq2 and 809 to freq1; for every other shape, 805 is freq1 and 809 is
                        // freq2. This is why the shape must be decoded first.
                        rcvSgl = System.BitConverter.ToSingle(ret_data, 805);
                        if (tmp_data.fir.param.system.shape == CommonDefLibrary.FilterShape.LOWPASS)
                            tmp_data.fir.param.system.freq2 = rcvSgl;
                        else
                            tmp_data.fir.param.system.freq1 = rcvSgl;
                        rcvSgl = System.BitConverter.ToSingle(ret_data, 809);
                        if (tmp_data.fir.param.system.shape == CommonDefLibrary.FilterShape.LOWPASS)
                            tmp_data.fir.param.system.freq1 = rcvSgl;
                        else
                            tmp_data.fir.param.system.freq2 = rcvSgl;

                        // Bits 6-7 of byte 803 form a tri-state: 2 sets bUseCustom true, 1 sets it
                        // false, and 0 or 3 leave it null.
                        tmp_u8 = (byte)((ret_data[803] >> 6) & 0x03);
                        if (tmp_u8 == 0x02) tmp_data.fir.param.bUseCustom = true;
                        else if (tmp_u8 == 0x01) tmp_data.fir.param.bUseCustom = false;
                        else tmp_data.fir.param.bUseCustom = null;

                        CheckDoubleData(ref tmp_data.fir.param.system.freq1, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        CheckDoubleData(ref tmp_data.fir.param.system.freq2, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    }
                }
                #endregion
                #region Compressor/Expander Setting
                // Compressor and expander data are read for every fw_type except I0 and OUT8. Bits
                // 0 and 1 of byte 813 enable the compressor and expander. From MIXOVER on, the
                // upper bits of the same byte hold the index read earlier.
                if (fw_type != CommonDefLibrary.FWType.I0 && fw_type != CommonDefLibrary.FWType.OUT8)
                {
                    tmp_data.compressor.bUse = true;
                    tmp_data.compressor.param.bCompressor = (((ret_data[813] >> 0) & 0x01) == 0x01 ? true : false);
                    tmp_data.compressor.param.bExpander = (((ret_data[813] >> 1) & 0x01) == 0x01 ? true : false);

                    // The thresholds are linear floats converted to dB with a 1e-10 offset, so a
                    // stored 0 gives -200 dB rather than negative infinity. The ratios and times
                    // at 822-834 are kept as read.
                    rcvSgl = BitConverter.ToSingle(ret_data, 814);
                    tmp_data.compressor.param.compThreshold = 20.0 * Math.Log10(rcvSgl + 1.0e-10);
                    rcvSgl = BitConverter.ToSingle(ret_data, 818);
                    tmp_data.compressor.param.expThreshold = 20.0 * Math.Log10(rcvSgl + 1.0e-10);
                    rcvSgl = BitConverter.ToSingle(ret_data, 822);
                    tmp_data.compressor.param.compRatio = rcvSgl;
                    rcvSgl = BitConverter.ToSingle(ret_data, 826);
                    tmp_data.compressor.param.expRatio = rcvSgl;
                    rcvSgl = BitConverter.ToSingle(ret_data, 830);
                    tmp_data.compressor.param.release_time = rcvSgl;
                    rcvSgl = BitConverter.ToSingle(ret_data, 834);
                    tmp_data.compressor.param.attack_time = rcvSgl;

                    CheckDoubleData(ref tmp_data.compressor.param.compThreshold, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.compressor.param.expThreshold, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.compressor.param.compRatio, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.compressor.param.expRatio, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.compressor.param.release_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.compressor.param.attack_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                }
                #endregion
                #region Dynamic EQ
                // Dynamic EQ parameters need both a capable device type (not I0 or OUT8) and a
                // revision at or past EQDYN.
                bool tmp_bUseDynEq;
                if (fw_type == CommonDefLibrary.FWType.I0 || fw_type == CommonDefLibrary.FWType.OUT8) tmp_bUseDynEq = false;
                else tmp_bUseDynEq = rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.EQDYN);
                if (tmp_bUseDynEq)
                {
                    tmp_data.eqdyn.bUse = true;
                    // The side-chain channel is the low six bits of byte 961. Byte 962 packs the
                    // active flag in bit 0 (read earlier), detect in bit 1, trigger in bit 2,
                    // side-chain shape in bits 3-4 and side-chain type in bits 5-7.
                    tmp_data.eqdyn.param.sidech.ch = (ret_data[961] & 0x3F);
                    tmp_data.eqdyn.param.detect = (Shared.EQDynDetect)((ret_data[962] >> 1) & 0x01);
                    tmp_data.eqdyn.param.trigger = (Shared.EQDynTrigger)((ret_data[962] >> 2) & 0x01);
                    // Shape code 3 is BANDPASS, 2 LOWPASS, 1 HIGHPASS and 0 FLAT. Example: byte
                    // 962 = 0x18 gives code 3, BANDPASS.
                    tmp_u8 = (byte)((ret_data[962] >> 3) & 0x03);
                    if (tmp_u8 == 0x03) tmp_data.eqdyn.param.sidech.shape = CommonDefLibrary.FilterShape.BANDPASS;
                    else if (tmp_u8 == 0x02) tmp_data.eqdyn.param.sidech.shape = CommonDefLibrary.FilterShape.LOWPASS;
                    else if (tmp_u8 == 0x01) tmp_data.eqdyn.param.sidech.shape = CommonDefLibrary.FilterShape.HIGHPASS;
                    else tmp_data.eqdyn.param.sidech.shape = CommonDefLibrary.FilterShape.FLAT;
                    tmp_data.eqdyn.param.sidech.type = (Shared.EQDynSideChType)((ret_data[962] >> 5) & 0x07);
                    // Byte 964 holds the side-chain slopes, with slope1 in the high nibble and
                    // slope2 in the low nibble. That is the opposite order from the crossover's
                    // byte 3. Each is rebuilt as (nibble + 1) * 6.
                    tmp_data.eqdyn.param.sidech.slope1 = (Shared.FilterSlope)((((ret_data[964] >> 4) & 0x0F) + 1) * 6);
                    tmp_data.eqdyn.param.sidech.slope2 = (Shared.FilterSlope)((((ret_data[964] >> 0) & 0x0F) + 1) * 6);
                    // The side-chain frequencies, threshold, dynamics and the three times are
                    // consecutive floats from 965 to 992. Threshold and dynamics are linear values
                    // converted to dB with the 1e-10 offset.
                    rcvSgl = System.BitConverter.ToSingle(ret_data, 965);
                    tmp_data.eqdyn.param.sidech.freq1 = rcvSgl;
                    rcvSgl = System.BitConverter.ToSingle(ret_data, 969);
                    tmp_data.eqdyn.param.sidech.freq2 = rcvSgl;
                    rcvSgl = BitConverter.ToSingle(ret_data, 973);
                    tmp_data.eqdyn.param.threshold = 20.0 * Math.Log10(rcvSgl + 1.0e-10);
                    rcvSgl = BitConverter.ToSingle(ret_data, 977);
                    tmp_data.eqdyn.param.dynamics = 20.0 * Math.Log10(rcvSgl + 1.0e-10);
                    rcvSgl = BitConverter.ToSingle(ret_data, 981);
                    tmp_data.eqdyn.param.lookahead_time = rcvSgl;
                    rcvSgl = BitConverter.ToSingle(ret_data, 985);
                    tmp_data.eqdyn.param.attack_time = rcvSgl;
                    rcvSgl = BitConverter.ToSingle(ret_data, 989);
                    tmp_data.eqdyn.param.release_time = rcvSgl;
                    // Band enable bits come from byte 963, one per band. The band arrays start at
                    // 993, 1021, 1049 and 1077, 28 bytes apart, room for seven floats each. Gain
                    // and target gain are converted to dB, while Q and frequency are kept as read.
                    for (int tmp_i = 0; tmp_i < CommonDefLibrary.CommonDef.NUMBAND_EQDYN; ++tmp_i)
                    {
                        tmp_data.eqdyn.param.peq[tmp_i].enable = ((ret_data[963] >> tmp_i) & 0x01) == 0x01 ? true : false;
                        rcvSgl = BitConverter.ToSingle(ret_data, 993 + tmp_i * 4);
                        tmp_data.eqdyn.param.peq[tmp_i].gain = (float)(20.0 * Math.Log10(rcvSgl + 1.0e-10));
                        rcvSgl = BitConverter.ToSingle(ret_data, 1021 + tmp_i * 4);
                        tmp_data.eqdyn.param.peq[tmp_i].Q = rcvSgl;
                        rcvSgl = BitConverter.ToSingle(ret_data, 1049 + tmp_i * 4);
                        tmp_data.eqdyn.param.peq[tmp_i].freq = rcvSgl;
                        rcvSgl = BitConverter.ToSingle(ret_data, 1077 + tmp_i * 4);
                        tmp_data.eqdyn.param.peq[tmp_i].gain_target = (float)(20.0 * Math.Log10(rcvSgl + 1.0e-10));
                    }
                    // The checks run only after every dynamic EQ field has been decoded.
                    CheckDoubleData(ref tmp_data.eqdyn.param.sidech.freq1, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.eqdyn.param.sidech.freq2, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.eqdyn.param.threshold, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.eqdyn.param.dynamics, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.eqdyn.param.lookahead_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.eqdyn.param.attack_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.eqdyn.param.release_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    for (int tmp_i = 0; tmp_i < CommonDefLibrary.CommonDef.NUMBAND_EQDYN; ++tmp_i)
                    {
                        CheckFloatData(ref tmp_data.eqdyn.param.peq[tmp_i].gain, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        CheckFloatData(ref tmp_data.eqdyn.param.peq[tmp_i].Q, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        CheckFloatData(ref tmp_data.eqdyn.param.peq[tmp_i].freq, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                        CheckFloatData(ref tmp_data.eqdyn.param.peq[tmp_i].gain, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    }
                }
                #endregion
                #region Limiter Setting
                // The limiter is always marked in use. Its peak threshold at 838 and RMS threshold
                // at 944 are linear values converted to dB; the release and lookahead floats at
                // 842 and 846 are kept as read.
                tmp_data.limiter.bUse = true;
                rcvSgl = BitConverter.ToSingle(ret_data, 838);
                tmp_data.limiter.param.thPeak = 20.0 * Math.Log10(rcvSgl + 1.0e-10);
                rcvSgl = BitConverter.ToSingle(ret_data, 944);
                tmp_data.limiter.param.thRMS = 20.0 * Math.Log10(rcvSgl + 1.0e-10);
                rcvSgl = BitConverter.ToSingle(ret_data, 842);
                tmp_data.limiter.param.release_time = rcvSgl;
                rcvSgl = BitConverter.ToSingle(ret_data, 846);
                tmp_data.limiter.param.lookahead_time = rcvSgl;
                // An attack time float at 948 exists only from ATTACKTIME on and is checked as it
                // is read. Older replies copy the lookahead time instead, so this step must follow
                // the lookahead read.
                if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.ATTACKTIME))
                {
                    rcvSgl = BitConverter.ToSingle(ret_data, 948);
                    CheckFloatData(ref rcvSgl, 0.0f, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    tmp_data.limiter.param.attack_time = rcvSgl;
                }
                else
                {
                    tmp_data.limiter.param.attack_time = tmp_data.limiter.param.lookahead_time;
                }
                #endregion
                #region Multi Limiter Setting
                // Each band's floats sit in five arrays at 864, 880, 896, 912 and 928, 16 bytes
                // apart. tmpIndex_bandparam is band tmp_i's byte offset within each array.
                tmp_data.multilim.bUse = true;
                int tmpIndex_bandparam;
                for (int tmp_i = 0; tmp_i < CommonDefLibrary.CommonDef.NUMBAND_LIMITER; ++tmp_i)
                {
                    tmpIndex_bandparam = (tmp_i * 4);
                    // A band is enabled by bit tmp_i of byte 858. Its shape uses two bits per band
                    // from byte 859, band 0 in bits 0-1. For example, band 2 reads bits 4-5, so
                    // byte 859 = 0x20 makes band 2 BANDPASS.
                    tmp_data.multilim.param.band[tmp_i].bEnable = ((ret_data[858] >> tmp_i) & 0x01) == 0x01 ? true : false;

                    tmp_u8 = (byte)((ret_data[859] >> (2 * tmp_i)) & 0x03);
                    switch (tmp_u8)
                    {
                        case 0x00: tmp_data.multilim.param.band[tmp_i].shape = CommonDefLibrary.FilterShape.LOWPASS; break;
                        case 0x01: tmp_data.multilim.param.band[tmp_i].shape = CommonDefLibrary.FilterShape.HIGHPASS; break;
                        case 0x02: tmp_data.multilim.param.band[tmp_i].shape = CommonDefLibrary.FilterShape.BANDPASS; break;
                        case 0x03: tmp_data.multilim.param.band[tmp_i].shape = CommonDefLibrary.FilterShape.FLAT; break;
                        default: tmp_data.multilim.param.band[tmp_i].shape = CommonDefLibrary.FilterShape.LOWPASS; OutDebugInvalidData(CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA); break;
                    }

                    // The band threshold is converted to dB with the 1e-10 offset; release,
                    // attack, frequency and Q are kept as read.
                    rcvSgl = System.BitConverter.ToSingle(ret_data, 864 + tmpIndex_bandparam);
                    tmp_data.multilim.param.band[tmp_i].threshold = 20.0 * Math.Log10(rcvSgl + 1.0e-10);
                    rcvSgl = System.BitConverter.ToSingle(ret_data, 880 + tmpIndex_bandparam);
                    tmp_data.multilim.param.band[tmp_i].release_time = rcvSgl;
                    rcvSgl = System.BitConverter.ToSingle(ret_data, 896 + tmpIndex_bandparam);
                    tmp_data.multilim.param.band[tmp_i].attack_time = rcvSgl;
                    rcvSgl = System.BitConverter.ToSingle(ret_data, 912 + tmpIndex_bandparam);
                    tmp_data.multilim.param.band[tmp_i].freq = rcvSgl;
                    rcvSgl = System.BitConverter.ToSingle(ret_data, 928 + tmpIndex_bandparam);
                    tmp_data.multilim.param.band[tmp_i].Q = rcvSgl;
                }
                // The shared lookahead float at 860 sits between the shape byte at 859 and the
                // first band array at 864.
                rcvSgl = System.BitConverter.ToSingle(ret_data, 860);
                tmp_data.multilim.param.lookahead_time = rcvSgl;
                #endregion
                #region Check for limiter warnning
                // The limiter and multi-band limiter checks run after both blocks are decoded.
                CheckDoubleData(ref tmp_data.limiter.param.thPeak, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.limiter.param.thRMS, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.limiter.param.release_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.limiter.param.lookahead_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.limiter.param.attack_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.limiter.param.lookahead_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                for (int tmp_i = 0; tmp_i < CommonDefLibrary.CommonDef.NUMBAND_LIMITER; ++tmp_i)
                {
                    CheckDoubleData(ref tmp_data.multilim.param.band[tmp_i].threshold, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.multilim.param.band[tmp_i].release_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.multilim.param.band[tmp_i].attack_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.multilim.param.band[tmp_i].freq, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                    CheckDoubleData(ref tmp_data.multilim.param.band[tmp_i].Q, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                }
                #endregion
                #region Gain Setting
                // Gain and delay are always marked in use. The gain float at 850 is signed: its
                // magnitude gives the dB gain and a negative sign sets bPhaseInv. Example: -0.5
                // gives about -6.02 dB with phase inverted, and 0.0 gives -200 dB with no
                // inversion.
                tmp_data.gain.bUse = true;
                tmp_data.delay.bUse = true;
                rcvSgl = BitConverter.ToSingle(ret_data, 850);
                tmp_data.gain.param.gain = 20.0 * Math.Log10(Math.Abs(rcvSgl) + 1.0e-10);
                tmp_data.gain.param.bPhaseInv = (rcvSgl >= 0.0f ? false : true);
                #endregion
                #region Delay Setting
                // The delay is the float at 854, kept in the units the device sends.
                rcvSgl = BitConverter.ToSingle(ret_data, 854);
                tmp_data.delay.param.delay_time = rcvSgl;
                #endregion
                #region Check for warnning
                // The gain and delay checks feed bRangeWarnning, like the crossover and first-EQ
                // checks.
                bRangeWarnning |= CheckDoubleData(ref tmp_data.gain.param.gain, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                bRangeWarnning |= CheckDoubleData(ref tmp_data.delay.param.delay_time, 0.0, CommonDefLibrary.DevOpcode.OUTMOD_GET_DATA);
                #endregion

                #region Output Routing
                // From LINKBLOCK on, bytes 1111-1118 hold 16 link entries of four bits each, low
                // nibble first. Example: dataIdx 3 reads the high nibble of byte 1112. Entries are
                // appended to tmp_data.link_list, so a list that already holds entries grows past
                // 16.
                if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.LINKBLOCK))
                {
                    #region get Link List
                    int tmpAddr = 1111, dataIdx;
                    int tmpIndex_addr, tmpIndex_start, tmpValue;
                    for (dataIdx = 0; dataIdx < 16; ++dataIdx)
                    {
                        tmpIndex_addr = (dataIdx / 2);
                        tmpIndex_start = (dataIdx % 2);
                        tmpValue = ((ret_data[tmpAddr + tmpIndex_addr] >> (tmpIndex_start * 4) & 0x0F));
                        tmp_data.link_list.Add(tmpValue);
                    }

                    bool tmpHiddenData;
                    // From HIDDENBLOCKS on, tmpAddr is advanced by 8 past the link bytes. The next
                    // two bytes, 1119 and 1120, hold 16 hidden flags, one bit each, lowest bit
                    // first; dataIdx 9 reads bit 1 of byte 1120. The flags are appended to
                    // hidden_list the same way.
                    if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.HIDDENBLOCKS))
                    {
                        tmpAddr += (16 / 2);
                        for (dataIdx = 0; dataIdx < 16; ++dataIdx)
                        {
                            tmpIndex_addr = (dataIdx / 8);
                            tmpIndex_start = (dataIdx % 8);
                            tmpHiddenData = ((((ret_data[tmpAddr + tmpIndex_addr]) >> tmpIndex_start) & 0x01) == 0x01 ? true : false);
                            tmp_data.hidden_list.Add(tmpHiddenData);
                        }
                    }
                    #endregion
                }
                #endregion
            }
            // DATA_OUT_OF_RANGE is returned when any check folded into bRangeWarnning failed. The
            // decoded data, including any replaced values, is already in the ref parameters either
            // way.
            if (bRangeWarnning) e = CommonDefLibrary.ErrorLog.DATA_OUT_OF_RANGE;

            return e;
        }
    }
}
