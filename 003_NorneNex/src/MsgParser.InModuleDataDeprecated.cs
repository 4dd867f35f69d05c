/*
 * Decodes an INMOD_ACK_DATA reply for one input channel into tmp_data and into column ch of the
 * crossover-input map xoinmap. The front of the layout (flags, gain, delay, EQ) is fixed. Later
 * sections shift by firmware type: the default layout, V15B (+68 bytes) and LITE (+25 bytes).
 * Further sections are added as rev crosses GetFWRevChange thresholds. Several check results and
 * invalid enum codes set a minor-error flag, which turns the final Success into
 * XML_Load_MinorError. A wrong opcode returns a transmission error before anything is written.
 */
using System;
using System.Linq;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    public partial class MsgParser
    {
        /// <summary>
        /// ch must be a valid index into xoinmap and into each row's input, mixer_val and mixer_sub
        /// arrays. link_list and hidden_list in tmp_data are appended to, not cleared.
        /// </summary>
        public static ErrorLog Parse_GetInModuleDataFromDSP_decrated(
            uint rev, FWType fw_type, int lv, int ch, byte[] ret_data, int len, ref ParseInMod_TmpData tmp_data, MixerMap[] xoinmap
            )
        {
            ErrorLog e = ErrorLog.Success;
            bool bMinorError = false;

            // Nothing in tmp_data or xoinmap is touched when the opcode is wrong.
            if (ret_data[0] != DevOpcode.INMOD_ACK_DATA)
            {
                // NO ACK??
                e = ErrorLog.Parse_GetDSPPacket_TransmissionError;
                return e;
            }

            // The reply has no input mixer bypass bit, so the mixer is forced active.
            tmp_data.mixer.bBypass = false;

            // bypass/jump
            tmp_data.eq.bBypass = ((ret_data[1] >> 1) & 0x01) == 1 ? false : true;
            // In byte 1, bit 1 is EQ active, bit 3 gain active and bit 4 delay active; a cleared
            // bit means bypass. Bits 5-7 are the EQ type on older firmware.
            tmp_data.gain.bBypass = ((ret_data[1] >> 3) & 0x01) == 1 ? false : true;
            tmp_data.delay.bBypass = ((ret_data[1] >> 4) & 0x01) == 1 ? false : true;

            // Mask 5 covers bits 0 and 2, which are expected to be zero. A set bit is only
            // reported through OutDebugInvalidData.
            if ((ret_data[1] & 5) != 0)
                OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);

            // gain
            tmp_data.gain.bUse = true;
            float val = BitConverter.ToSingle(ret_data, 2);
            // The magnitude becomes dB with a 1e-10 floor, so 0 gives -200 dB, and the sign
            // becomes phase inversion, as in the other gain blocks.
            tmp_data.gain.param.gain = 20 * Math.Log10(Math.Abs(val) + 1e-10);
            tmp_data.gain.param.bPhaseInv = (val >= 0.0) ? false : true;

            // delay
            tmp_data.delay.bUse = true;
            val = BitConverter.ToSingle(ret_data, 6);
            tmp_data.delay.param.delay_time = val;

            // check data validity
            bMinorError |= CheckDoubleData(ref tmp_data.gain.param.gain, 0.0, DevOpcode.INMOD_GET_DATA);
            // The gain and delay check results feed bMinorError.
            bMinorError |= CheckDoubleData(ref tmp_data.delay.param.delay_time, 0.0, DevOpcode.INMOD_GET_DATA);


            int eq_off;
            int i, j;

            // EQ fields are decoded only for firmware before EQIN2; newer revisions leave
            // tmp_data.eq untouched here apart from its bypass flag. All modes share one layout
            // from eq_off = 10. Enable bits start at byte 10 and there is one type byte per band
            // from 14. Float arrays follow for gain/ripple/angle at 44, Q at 164 and freq at 284,
            // each 4 bytes per band.
            if (rev < CommonDef.GetFWRevChange(RevChange.EQIN2))
            {
                /* 예전 버전 */
                eq_off = 10;


                // EQ
                tmp_data.eq.bUse = true;
                // Codes 0-4 map to EQ types; codes 5-7 give _undefined and a minor error. For
                // example, byte 1 = 0x4A has bits 5-7 = 2 (parametric31), with EQ and gain active.
                switch ((ret_data[1] >> 5) & 0x07)
                {
                    case 0: tmp_data.eq.param.curr_eq = EQType.graphic; break;
                    case 1: tmp_data.eq.param.curr_eq = EQType.parametric11; break;
                    case 2: tmp_data.eq.param.curr_eq = EQType.parametric31; break;
                    case 3: tmp_data.eq.param.curr_eq = EQType._32band_pheq; break;
                    case 4: tmp_data.eq.param.curr_eq = EQType._32band_pheq_peq10; break;
                    default: tmp_data.eq.param.curr_eq = EQType._undefined; bMinorError = true; break;
                }
                // Guards against a type value at or past _num.
                if (tmp_data.eq.param.curr_eq >= EQType._num)
                {
                    tmp_data.eq.param.curr_eq = EQType._undefined;
                    OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                    bMinorError = true;
                }

                if (fw_type == FWType.RX)
                {
                    // On RX firmware, bits 6 and 7 of byte 13 (eq_off + 3) carry two extra enable
                    // flags.
                    tmp_data.eq.param.bEnable_peq10_v15b = ((ret_data[eq_off + 3] >> 6) & 0x01) == 1 ? true : false;
                    tmp_data.eq.param.bEnable_pheq_v15b = ((ret_data[eq_off + 3] >> 7) & 0x01) == 1 ? true : false;
                }

                if (tmp_data.eq.param.curr_eq == EQType.graphic)
                {
                    // Graphic EQ gains are linear floats from byte 44, 4 bytes apart, converted to
                    // dB.
                    for (i = 0; i < CommonDef.NUMBAND_GEQ30; i++)
                    {
                        val = BitConverter.ToSingle(ret_data, eq_off + 34 + i * 4);
                        tmp_data.eq.param.geq30[i].gain = (float)(20 * Math.Log10(val));
                    }

                    for (i = 0; i < CommonDef.NUMBAND_GEQ30; i++)
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.geq30[i].gain, 0, DevOpcode.INMOD_GET_DATA);
                }
                else if (tmp_data.eq.param.curr_eq == EQType.parametric11)
                {
                    // Ripple and prototype are shared by the band set. The ripple comes from the
                    // last shelf-type band and the prototype from the first band whose type gives
                    // a prototype other than undefined. Both are copied to every band afterwards.
                    float ripple = 1;
                    EQProt proto = EQProt.undefined;

                    // peq_5
                    for (i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
                    {
                        tmp_data.eq.param.peq5[i].enable = ((ret_data[eq_off + 0] >> i) & 0x01) == 1 ? true : false;
                        tmp_data.eq.param.peq5[i].type = (EQFilterType)(ret_data[eq_off + 4 + i] & 0x3F);

                        val = BitConverter.ToSingle(ret_data, eq_off + 34 + i * 4);

                        // The six shelf types carry a ripple in the gain slot, so their gain keeps
                        // its previous value.
                        if (tmp_data.eq.param.peq5[i].type == EQFilterType.low_shelf
                            || tmp_data.eq.param.peq5[i].type == EQFilterType.high_shelf
                            || tmp_data.eq.param.peq5[i].type == EQFilterType.band_shelf
                            || tmp_data.eq.param.peq5[i].type == EQFilterType.tilt_shelf
                            || tmp_data.eq.param.peq5[i].type == EQFilterType.flat_shelf
                            || tmp_data.eq.param.peq5[i].type == EQFilterType.notch_shelf)
                        {
                            ripple = (float)(20 * Math.Log10(val));
                        }
                        else
                        {
                            tmp_data.eq.param.peq5[i].gain = (float)(20 * Math.Log10(val));
                        }

                        val = BitConverter.ToSingle(ret_data, eq_off + 154 + i * 4);
                        tmp_data.eq.param.peq5[i].Q = val;

                        val = BitConverter.ToSingle(ret_data, eq_off + 274 + i * 4);
                        tmp_data.eq.param.peq5[i].freq = val;

                        if (proto == EQProt.undefined)
                            proto = Utility.GetPrototypeFromType(tmp_data.eq.param.peq5[i].type);
                    }

                    for (i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
                    {
                        tmp_data.eq.param.peq5[i].ripple = ripple;
                        tmp_data.eq.param.peq5[i].prot = proto;
                    }



                    for (i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
                    {
                        // Invalid types are replaced with bypass and counted as a minor error.
                        if (tmp_data.eq.param.peq5[i].type >= EQFilterType._num)
                        {
                            tmp_data.eq.param.peq5[i].type = EQFilterType.bypass;
                            OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                            bMinorError = true;
                        }

                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq5[i].gain, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq5[i].Q, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq5[i].freq, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq5[i].ripple, 0, DevOpcode.INMOD_GET_DATA);
                    }
                }
                else if (tmp_data.eq.param.curr_eq == EQType.parametric31)
                {
                    float ripple = 1;
                    EQProt proto = EQProt.undefined;

                    // peq_10
                    for (i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                    {
                        // Enable bits span two bytes: bands 0-7 are in byte 10, and band 8 onward
                        // in byte 11 from bit 0.
                        if (i < 8)
                            tmp_data.eq.param.peq10[i].enable = ((ret_data[eq_off + 0] >> i) & 0x01) == 1 ? true : false;
                        else
                            tmp_data.eq.param.peq10[i].enable = ((ret_data[eq_off + 1] >> (i - 8)) & 0x01) == 1 ? true : false;

                        tmp_data.eq.param.peq10[i].type = (EQFilterType)(ret_data[eq_off + 4 + i] & 0x3F);

                        val = BitConverter.ToSingle(ret_data, eq_off + 34 + i * 4);

                        if (tmp_data.eq.param.peq10[i].type == EQFilterType.low_shelf
                            || tmp_data.eq.param.peq10[i].type == EQFilterType.high_shelf
                            || tmp_data.eq.param.peq10[i].type == EQFilterType.band_shelf
                            || tmp_data.eq.param.peq10[i].type == EQFilterType.tilt_shelf
                            || tmp_data.eq.param.peq10[i].type == EQFilterType.flat_shelf
                            || tmp_data.eq.param.peq10[i].type == EQFilterType.notch_shelf)
                        {
                            ripple = (float)(20 * Math.Log10(val));
                        }
                        else
                        {
                            tmp_data.eq.param.peq10[i].gain = (float)(20 * Math.Log10(val));
                        }

                        val = BitConverter.ToSingle(ret_data, eq_off + 154 + i * 4);
                        tmp_data.eq.param.peq10[i].Q = val;

                        val = BitConverter.ToSingle(ret_data, eq_off + 274 + i * 4);
                        tmp_data.eq.param.peq10[i].freq = val;

                        if (proto == EQProt.undefined)
                            proto = Utility.GetPrototypeFromType(tmp_data.eq.param.peq10[i].type);
                    }

                    for (i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                    {
                        tmp_data.eq.param.peq10[i].ripple = ripple;
                        tmp_data.eq.param.peq10[i].prot = proto;
                    }

                    for (i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                    {
                        if (tmp_data.eq.param.peq10[i].type >= EQFilterType._num)
                        {
                            tmp_data.eq.param.peq10[i].type = EQFilterType.bypass;
                            OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                            bMinorError = true;
                        }

                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq10[i].gain, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq10[i].Q, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq10[i].freq, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq10[i].ripple, 0, DevOpcode.INMOD_GET_DATA);
                    }
                }
                else if (tmp_data.eq.param.curr_eq == EQType._32band_pheq)
                {
                    // Phase EQ bands store an angle in the gain slot and have no ripple or
                    // prototype.
                    for (i = 0; i < CommonDef.NUMBAND_PhEQ; i++)
                    {
                        tmp_data.eq.param.pheq[i].enable = ((ret_data[eq_off + 0] >> i) & 0x01) == 1 ? true : false;
                        tmp_data.eq.param.pheq[i].type = (EQFilterType)(ret_data[eq_off + 4 + i] & 0x3F);

                        val = BitConverter.ToSingle(ret_data, eq_off + 34 + i * 4);
                        tmp_data.eq.param.pheq[i].angle = val;

                        val = BitConverter.ToSingle(ret_data, eq_off + 154 + i * 4);
                        tmp_data.eq.param.pheq[i].Q = val;

                        val = BitConverter.ToSingle(ret_data, eq_off + 274 + i * 4);
                        tmp_data.eq.param.pheq[i].freq = val;
                    }

                    for (i = 0; i < CommonDef.NUMBAND_PhEQ; i++)
                    {
                        if (tmp_data.eq.param.pheq[i].type >= EQFilterType._num)
                        {
                            tmp_data.eq.param.pheq[i].type = EQFilterType.bypass;
                            OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                            bMinorError = true;
                        }

                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.pheq[i].angle, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.pheq[i].Q, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.pheq[i].freq, 0, DevOpcode.INMOD_GET_DATA);
                    }
                }
                else if (tmp_data.eq.param.curr_eq == EQType.bewtween_pheq10_with_48band || tmp_data.eq.param.curr_eq == EQType._32band_pheq_peq10)
                {
                    float ripple = 1;
                    EQProt proto = EQProt.undefined;
                    // Combined mode reads the PEQ bands first and the phase bands after them as
                    // one run of indices. Phase band m therefore uses index NUMBAND_PEQ10 + m for
                    // its enable bit, type byte and float slots.
                    int numALL = CommonDef.NUMBAND_PEQ10 + CommonDef.NUMBAND_PhEQ;

                    for (i = 0; i < numALL; i++)
                    {
                        // The enable bit for index i is bit i % 8 of byte 10 + i / 8; for i = 9
                        // that is bit 1 of byte 11.
                        j = i / 8;
                        int k = i % 8;

                        if (i < CommonDef.NUMBAND_PEQ10)
                        {
                            tmp_data.eq.param.peq10[i].enable = ((ret_data[eq_off + j] >> k) & 0x01) == 1 ? true : false;
                            tmp_data.eq.param.peq10[i].type = (EQFilterType)(ret_data[eq_off + 4 + i] & 0x3F);

                            val = BitConverter.ToSingle(ret_data, eq_off + 34 + i * 4);

                            if (tmp_data.eq.param.peq10[i].type == EQFilterType.low_shelf
                                || tmp_data.eq.param.peq10[i].type == EQFilterType.high_shelf
                                || tmp_data.eq.param.peq10[i].type == EQFilterType.band_shelf
                                || tmp_data.eq.param.peq10[i].type == EQFilterType.tilt_shelf
                                || tmp_data.eq.param.peq10[i].type == EQFilterType.flat_shelf
                                || tmp_data.eq.param.peq10[i].type == EQFilterType.notch_shelf)
                            {
                                ripple = (float)(20 * Math.Log10(val));
                            }
                            else
                            {
                                tmp_data.eq.param.peq10[i].gain = (float)(20 * Math.Log10(val));
                            }

                            val = BitConverter.ToSingle(ret_data, eq_off + 154 + i * 4);
                            tmp_data.eq.param.peq10[i].Q = val;

                            val = BitConverter.ToSingle(ret_data, eq_off + 274 + i * 4);
                            tmp_data.eq.param.peq10[i].freq = val;

                            if (proto == EQProt.undefined)
                                proto = Utility.GetPrototypeFromType(tmp_data.eq.param.peq10[i].type);
                        }
                        else
                        {
                            tmp_data.eq.param.pheq[i - CommonDef.NUMBAND_PEQ10].enable = ((ret_data[eq_off + j] >> k) & 0x01) == 1 ? true : false;
                            tmp_data.eq.param.pheq[i - CommonDef.NUMBAND_PEQ10].type = (EQFilterType)(ret_data[eq_off + 4 + i] & 0x3F);

                            val = BitConverter.ToSingle(ret_data, eq_off + 34 + i * 4);
                            tmp_data.eq.param.pheq[i - CommonDef.NUMBAND_PEQ10].angle = val;

                            val = BitConverter.ToSingle(ret_data, eq_off + 154 + i * 4);
                            tmp_data.eq.param.pheq[i - CommonDef.NUMBAND_PEQ10].Q = val;

                            val = BitConverter.ToSingle(ret_data, eq_off + 274 + i * 4);
                            tmp_data.eq.param.pheq[i - CommonDef.NUMBAND_PEQ10].freq = val;
                        }
                    }

                    // Only the PEQ bands receive the shared ripple and prototype.
                    for (i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                    {
                        tmp_data.eq.param.peq10[i].ripple = ripple;
                        tmp_data.eq.param.peq10[i].prot = proto;
                    }

                    for (i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                    {
                        if (tmp_data.eq.param.peq10[i].type >= EQFilterType._num)
                        {
                            tmp_data.eq.param.peq10[i].type = EQFilterType.bypass;
                            OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                            bMinorError = true;
                        }

                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq10[i].gain, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq10[i].Q, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq10[i].freq, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.peq10[i].ripple, 0, DevOpcode.INMOD_GET_DATA);
                    }

                    for (i = 0; i < CommonDef.NUMBAND_PhEQ; i++)
                    {
                        if (tmp_data.eq.param.pheq[i].type >= EQFilterType._num)
                        {
                            tmp_data.eq.param.pheq[i].type = EQFilterType.bypass;
                            OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                            bMinorError = true;
                        }

                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.pheq[i].angle, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.pheq[i].Q, 0, DevOpcode.INMOD_GET_DATA);
                        bMinorError |= CheckFloatData(ref tmp_data.eq.param.pheq[i].freq, 0, DevOpcode.INMOD_GET_DATA);
                    }
                }

                // From PROTnRIPPLE on, an explicit prototype (low 2 bits) and a ripple float sit
                // at byte 477, or 545 on V15B and 502 on LITE. They are applied only when band 0
                // still has an undefined prototype or zero ripple.
                if (rev >= CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE))
                {
                    // PROT and RIPPLE are enabled
                    int prot_off = 477;
                    if (fw_type == FWType.V15B) prot_off = 545;
                    else if (fw_type == FWType.LITE) prot_off = 502;

                    EQProt prot = (EQProt)(ret_data[prot_off] & 0x03);
                    val = BitConverter.ToSingle(ret_data, prot_off + 1);
                    // The ripple is clamped to at least 0.1 dB: a float of 1.0 gives 0 dB and is
                    // stored as 0.1.
                    float ripple = (float)Math.Max(0.1, 20 * Math.Log10(val + 1e-10));

                    if (tmp_data.eq.param.curr_eq == EQType.parametric11)
                    {
                        // Graphic and phase-only modes are left as decoded above.
                        if (tmp_data.eq.param.peq5[0].prot == EQProt.undefined || tmp_data.eq.param.peq5[0].ripple == 0)
                        {
                            for (i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
                            {
                                tmp_data.eq.param.peq5[i].ripple = ripple;
                                tmp_data.eq.param.peq5[i].prot = prot;
                            }
                        }
                    }
                    else if (tmp_data.eq.param.curr_eq == EQType.parametric31 || tmp_data.eq.param.curr_eq == EQType.bewtween_pheq10_with_48band
                        || tmp_data.eq.param.curr_eq == EQType._32band_pheq_peq10)
                    {
                        if (tmp_data.eq.param.peq10[0].prot == EQProt.undefined || tmp_data.eq.param.peq10[0].ripple == 0)
                        {
                            for (i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                            {
                                tmp_data.eq.param.peq10[i].ripple = ripple;
                                tmp_data.eq.param.peq10[i].prot = prot;
                            }
                        }
                    }
                }
                else
                {
                    // Older firmware falls back to ripple 1 and the iir prototype when nothing was
                    // derived.
                    if (tmp_data.eq.param.curr_eq == EQType.parametric11)
                    {
                        if (tmp_data.eq.param.peq5[0].prot == EQProt.undefined || tmp_data.eq.param.peq5[0].ripple == 0)
                        {
                            for (i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
                            {
                                tmp_data.eq.param.peq5[i].ripple = 1;
                                tmp_data.eq.param.peq5[i].prot = EQProt.iir;
                            }
                        }
                    }
                    else if (tmp_data.eq.param.curr_eq == EQType.parametric31 || tmp_data.eq.param.curr_eq == EQType.bewtween_pheq10_with_48band
                        || tmp_data.eq.param.curr_eq == EQType._32band_pheq_peq10)
                    {
                        if (tmp_data.eq.param.peq10[0].prot == EQProt.undefined || tmp_data.eq.param.peq10[0].ripple == 0)
                        {
                            for (i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                            {
                                tmp_data.eq.param.peq10[i].ripple = 1;
                                tmp_data.eq.param.peq10[i].prot = EQProt.iir;
                            }
                        }
                    }
                }
            }            
            
            // Mixer levels are one byte per source from 404 on, for every firmware type.
            int mmask_off = 404;

            // mixer
            tmp_data.mixer.bUse = true;

            // The number of sources in the reply grows with firmware: 8 before _16CHANNEL, 16
            // before _32CHANNEL, and 32 after.
            int max_num_from_fw = 32;
            if (rev < CommonDef.GetFWRevChange(RevChange._32CHANNEL)) max_num_from_fw = 16;
            if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) max_num_from_fw = 8;

            // Subtract flags use one bit per source, packed 8 per byte.
            int dsub_off = 482;
            if (fw_type == FWType.V15B) dsub_off = 550;
            else if (fw_type == FWType.LITE) dsub_off = 507;

            // The copy count is the smaller of the reply's source count and the mixer_val length.
            int copynum = Math.Min(max_num_from_fw, tmp_data.mixer.param.map.mixer_val.Length);
            for (i = 0; i < copynum; i++)
            {
                // A byte holds twice the level, so 200 gives 100 and the range is 0 to 127.5.
                tmp_data.mixer.param.map.mixer_val[i] = (double)ret_data[mmask_off + (int)i] / 2f;

                if (rev >= CommonDef.GetFWRevChange(RevChange.MIXER_SUBTRACT_andMORE))
                {
                    j = i / 8;
                    int k = i % 8;
                    tmp_data.mixer.param.map.mixer_sub[i] = ((ret_data[dsub_off + j] >> k) & 0x01) == 1 ? true : false;
                }

                // These per-source level checks do not feed bMinorError.
                CheckDoubleData(ref tmp_data.mixer.param.map.mixer_val[i], 0.0, DevOpcode.INMOD_GET_DATA);
            }

            // mixover
            if (rev >= CommonDef.GetFWRevChange(RevChange.MIXOVER))
            {
                // The mixover block starts with the map input bits (NUMCHDSP_MAX per byte).
                // xoinmap levels follow from +5 and xoinmap input bits from +37.
                int mixover_off = 436;
                if (fw_type == FWType.V15B) mixover_off = 504;
                else if (fw_type == FWType.LITE) mixover_off = 461;

                copynum = Math.Min(max_num_from_fw, tmp_data.mixer.param.map.input.Length);
                for (int _i = 0; _i < copynum; _i++)
                {
                    int _j = _i / CommonDef.NUMCHDSP_MAX;
                    int _k = _i % CommonDef.NUMCHDSP_MAX;
                    tmp_data.mixer.param.map.input[_i] = ((ret_data[mixover_off + _j] >> _k) & 0x01) == 1 ? true : false;
                }

                // xoinmap rows are capped the same way, by xoinmap.Length.
                copynum = Math.Min(max_num_from_fw, xoinmap.Length);
                for (int _i = 0; _i < copynum; _i++)
                {
                    int _j = _i / CommonDef.NUMCHDSP_MAX;
                    int _k = _i % CommonDef.NUMCHDSP_MAX;

                    // Each xoinmap row _i gets only column ch filled from this reply, so filling
                    // every column takes one call per channel.
                    xoinmap[_i].input[ch] = ((ret_data[mixover_off + 37 + _j] >> _k) & 0x01) == 1 ? true : false;
                    xoinmap[_i].mixer_val[ch] = (double)ret_data[mixover_off + 5 + _i] / 2f;

                    if (rev >= CommonDef.GetFWRevChange(RevChange.MIXER_SUBTRACT_andMORE))
                    {
                        // The xoinmap subtract bits sit 4 bytes after the mixer subtract bits and
                        // are indexed by NUMCHDSP_MAX rather than 8.
                        xoinmap[_i].mixer_sub[ch] = ((ret_data[dsub_off + 4 + _j] >> _k) & 0x01) == 1 ? true : false;
                    }

                    CheckDoubleData(ref xoinmap[_i].mixer_val[ch], 0.0, DevOpcode.INMOD_GET_DATA);
                }
            }
            else
            {
                // Without mixover data, the channel is routed only to itself at level 100; other
                // entries keep their previous values.
                xoinmap[ch].input[ch] = true;
                xoinmap[ch].mixer_val[ch] = 100;
            }


            if (fw_type == FWType.V15B)
            {
                // V15B extras start at 436 (405 + 31) with noise masking, whose flag byte is +22.
                int v15_off = 405 + 31;

                /* noise masking */
                tmp_data.nmask.bUse = true;

                // In byte +22, bit 0 set means active, bit 1 is the algorithm and bit 3 the ATH
                // enable.
                tmp_data.nmask.bBypass = ((ret_data[v15_off + 22] & 0x01) == 1 ? false : true);

                if (rev < CommonDef.GetFWRevChange(RevChange.NOISEMASKING_ADAPT))
                {
                    // Before NOISEMASKING_ADAPT, byte +23 marks which of 8 channels are present
                    // and byte +0 holds their states; absent channels become NA.
                    for (int _i = 0; _i < 8; _i++)
                    {
                        bool val2 = ((ret_data[v15_off + 23] >> _i) & 0x01) == 1 ? true : false;
                        if (val2)
                            tmp_data.nmask.param.enableCH_deprecated[_i] = (TriState)((ret_data[v15_off + 0] >> _i) & 0x01);
                        else
                            tmp_data.nmask.param.enableCH_deprecated[_i] = TriState.NA;
                    }
                }
                else
                {
                    // Later firmware stores a zone id in byte +23 instead, with 63 and above
                    // meaning none (-1).
                    tmp_data.nmask.param.zone_id = ret_data[v15_off + 23];
                    if (tmp_data.nmask.param.zone_id >= 63) tmp_data.nmask.param.zone_id = -1;
                }

                tmp_data.nmask.param.algo = (NoiseMaskingAlgo)((ret_data[v15_off + 22] >> 1) & 0x01);
                tmp_data.nmask.param.enableATH = ((ret_data[v15_off + 22] >> 3) & 0x01) == 1 ? true : false;

                // Floats run from +24 to +64, 4 bytes apart. Level-type fields are converted to
                // dB; times, frequencies and smoothing values stay linear.
                val = BitConverter.ToSingle(ret_data, v15_off + 24);
                tmp_data.nmask.param.rationMN = 20 * Math.Log10(val);

                val = BitConverter.ToSingle(ret_data, v15_off + 28);
                tmp_data.nmask.param.maxgain_banda = 20 * Math.Log10(val);

                val = BitConverter.ToSingle(ret_data, v15_off + 32);
                tmp_data.nmask.param.maxgain_oscura = 20 * Math.Log10(val);

                val = BitConverter.ToSingle(ret_data, v15_off + 36);
                tmp_data.nmask.param.timeavg = val;

                val = BitConverter.ToSingle(ret_data, v15_off + 40);
                tmp_data.nmask.param.musicTH = 20 * Math.Log10(val);

                val = BitConverter.ToSingle(ret_data, v15_off + 44);
                tmp_data.nmask.param.ATHval = 20 * Math.Log10(val);

                val = BitConverter.ToSingle(ret_data, v15_off + 48);
                tmp_data.nmask.param.freqrange_min = val;

                val = BitConverter.ToSingle(ret_data, v15_off + 52);
                tmp_data.nmask.param.freqrange_max = val;

                val = BitConverter.ToSingle(ret_data, v15_off + 56);
                tmp_data.nmask.param.smooth_attack = val;

                val = BitConverter.ToSingle(ret_data, v15_off + 60);
                tmp_data.nmask.param.smooth_release = val;

                val = BitConverter.ToSingle(ret_data, v15_off + 64);
                tmp_data.nmask.param.smooth_inc = val;

                CheckDoubleData(ref tmp_data.nmask.param.rationMN, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.nmask.param.maxgain_banda, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.nmask.param.maxgain_oscura, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.nmask.param.timeavg, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.nmask.param.musicTH, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.nmask.param.freqrange_min, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.nmask.param.freqrange_max, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.nmask.param.ATHval, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.nmask.param.smooth_attack, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.nmask.param.smooth_release, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.nmask.param.smooth_inc, 0, DevOpcode.INMOD_GET_DATA);

                /* Virtual Bass */
                int vbass_off = 405 + 32;
                // Virtual bass fields start at 437 (405 + 32). Its flag byte is +21, where bit 2
                // set means active.
                tmp_data.vbass.bUse = true;

                tmp_data.vbass.bBypass = ((ret_data[vbass_off + 21] >> 2) & 0x01) == 1 ? false : true;

                // Each slope nibble n gives (n + 1) * 6, so 0 to 15 map to 6 to 96; nibble 3 gives
                // 24.
                tmp_data.vbass.param.slopelow = (FilterSlope)((((ret_data[vbass_off + 0] >> 0) & 0x0F) + 1) * 6);
                tmp_data.vbass.param.slopehigh = (FilterSlope)((((ret_data[vbass_off + 0] >> 4) & 0x0F) + 1) * 6);

                val = BitConverter.ToSingle(ret_data, vbass_off + 1);
                tmp_data.vbass.param.alpha = val;

                val = BitConverter.ToSingle(ret_data, vbass_off + 5);
                tmp_data.vbass.param.beta = val;

                val = BitConverter.ToSingle(ret_data, vbass_off + 9);
                // Only the gain is converted to dB; alpha, beta and the frequencies stay linear.
                tmp_data.vbass.param.gain = 20 * Math.Log10(val);

                val = BitConverter.ToSingle(ret_data, vbass_off + 13);
                tmp_data.vbass.param.freqlow = val;

                val = BitConverter.ToSingle(ret_data, vbass_off + 17);
                tmp_data.vbass.param.freqhigh = val;

                // Bits 4-7 of byte +21 select the outputs: virtual bass, original, low signal and
                // high signal.
                tmp_data.vbass.param.bOut_VirtualBass = ((ret_data[vbass_off + 21] >> 4) & 0x01) == 1 ? true : false;
                tmp_data.vbass.param.bOut_Original = ((ret_data[vbass_off + 21] >> 5) & 0x01) == 1 ? true : false;
                tmp_data.vbass.param.bOut_LowSignal = ((ret_data[vbass_off + 21] >> 6) & 0x01) == 1 ? true : false;
                tmp_data.vbass.param.bOut_HighSignal = ((ret_data[vbass_off + 21] >> 7) & 0x01) == 1 ? true : false;

                CheckDoubleData(ref tmp_data.vbass.param.alpha, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.vbass.param.beta, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.vbass.param.gain, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.vbass.param.freqlow, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.vbass.param.freqhigh, 0, DevOpcode.INMOD_GET_DATA);
            }

            if (fw_type == FWType.LITE)
            {
                /* iir crossover */
                int iir_off = 405 + 31;

                // LITE extras start at 436 with a crossover. Its control byte +1 holds prot1 in
                // bits 0-2, prot2 in bits 3-5, active in bit 6 and phase inversion in bit 7.
                tmp_data.iir.bUse = true;
                tmp_data.iir.bBypass = ((ret_data[iir_off + 1] >> 6) & 0x01) == 1 ? false : true;
                tmp_data.iir.param.phase_inv = ((ret_data[iir_off + 1] >> 7) & 0x01) == 1 ? true : false;

                byte prot1 = (byte)(ret_data[iir_off + 1] & 0x07);
                byte prot2 = (byte)((ret_data[iir_off + 1] >> 3) & 0x07);

                // The prototype codes also give the shape: none set is LR, only the bits 3-5 code
                // set is HP, only the bits 0-2 code set is LP, and both set is Band. Single-sided
                // shapes copy the one code to both fields. Band stores them crossed: prot2 takes
                // the bits 0-2 code and prot1 the bits 3-5 code.
                if (prot1 == 0 && prot2 == 0)
                {
                    tmp_data.iir.param.shape = FilterShape.LR;
                    tmp_data.iir.param.prot1 = XoverProt.none;
                    tmp_data.iir.param.prot2 = XoverProt.none;
                }
                else if (prot1 == 0)
                {
                    tmp_data.iir.param.shape = FilterShape.HP;
                    tmp_data.iir.param.prot2 = (XoverProt)prot2;
                    tmp_data.iir.param.prot1 = (XoverProt)prot2;
                }
                else if (prot2 == 0)
                {
                    tmp_data.iir.param.shape = FilterShape.LP;
                    tmp_data.iir.param.prot2 = (XoverProt)prot1;
                    tmp_data.iir.param.prot1 = (XoverProt)prot1;
                }
                else
                {
                    tmp_data.iir.param.shape = FilterShape.Band;
                    tmp_data.iir.param.prot2 = (XoverProt)prot1;
                    tmp_data.iir.param.prot1 = (XoverProt)prot2;
                }

                // The slope nibbles use the same (n + 1) * 6 coding as virtual bass.
                byte slope1 = (byte)((ret_data[iir_off + 0] & 0x0F) + 1);
                byte slope2 = (byte)(((ret_data[iir_off + 0] >> 4) & 0x0F) + 1);
                tmp_data.iir.param.slope1 = (FilterSlope)(slope1 * 6);
                tmp_data.iir.param.slope2 = (FilterSlope)(slope2 * 6);

                val = BitConverter.ToSingle(ret_data, iir_off + 2);
                tmp_data.iir.param.freq1 = val;

                val = BitConverter.ToSingle(ret_data, iir_off + 6);
                tmp_data.iir.param.freq2 = val;

                // Out-of-range enum values are reset and reported, but unlike the EQ checks they
                // do not set bMinorError.
                if (tmp_data.iir.param.shape >= FilterShape._num)
                {
                    tmp_data.iir.param.shape = FilterShape.LP;
                    OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                }

                if (tmp_data.iir.param.prot1 >= XoverProt._num)
                {
                    tmp_data.iir.param.prot1 = XoverProt.none;
                    OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                }

                if (tmp_data.iir.param.prot2 >= XoverProt._num)
                {
                    tmp_data.iir.param.prot2 = XoverProt.none;
                    OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                }

                // Truncates to the lower multiple of 6, so 26 becomes 24.
                if ((int)tmp_data.iir.param.slope1 % 6 != 0)
                {
                    tmp_data.iir.param.slope1 = (FilterSlope)(6 * ((int)tmp_data.iir.param.slope1 / 6)); // invalid value cutting
                    OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                }

                if ((int)tmp_data.iir.param.slope2 % 6 != 0)
                {
                    tmp_data.iir.param.slope2 = (FilterSlope)(6 * ((int)tmp_data.iir.param.slope2 / 6)); // invalid value cutting
                    OutDebugInvalidData(DevOpcode.INMOD_GET_DATA);
                }

                CheckDoubleData(ref tmp_data.iir.param.freq1, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.iir.param.freq2, 0, DevOpcode.INMOD_GET_DATA);

                /* anc */
                int anc_off = 405 + 41;

                // ANC fields start at 446 (405 + 41). Byte +0 holds active (bit 0), mute 1 (bit
                // 1), feedback (bit 2), neutralization (bit 3) and the high bits of both lengths.
                tmp_data.anc.bUse = true;
                tmp_data.anc.bBypass = ((ret_data[anc_off + 0] >> 0) & 0x01) == 1 ? false : true;
                tmp_data.anc.param.bMute1 = ((ret_data[anc_off + 0] >> 1) & 0x01) == 1 ? true : false;
                // This flag is inverted: bit 2 clear means feedback mode.
                tmp_data.anc.param.bFeedBack = ((ret_data[anc_off + 0] >> 2) & 0x01) == 1 ? false : true;
                tmp_data.anc.param.bFBackNeutralization = ((ret_data[anc_off + 0] >> 3) & 0x01) == 1 ? true : false;

                // Each length is a 10-bit value plus 1: the low byte is at +5 or +6 and two high
                // bits come from byte +0. For example, byte +5 = 0xFF with high bits 3 gives 1 +
                // 255 + 768 = 1024.
                tmp_data.anc.param.FIRlen = 1 + (ret_data[anc_off + 5] + (((ret_data[anc_off + 0] >> 6) & 0x03) << 8));
                tmp_data.anc.param.IRlen = 1 + (ret_data[anc_off + 6] + (((ret_data[anc_off + 0] >> 4) & 0x03) << 8));
                // Bits 1-3 of byte +2 give the ANC count, 0-7.
                tmp_data.anc.param.numANC = (ret_data[anc_off + 2] >> 1) & 0x07;

                // Byte +1 holds the total input and output counts in its nibbles, divided per ANC
                // unit. With a count of 0 the division is skipped and numIN/numOUT keep their
                // values. For example, nibble 8 with numANC 2 gives 4.
                if (tmp_data.anc.param.numANC > 0)
                {
                    tmp_data.anc.param.numIN = ((ret_data[anc_off + 1] >> 0) & 0x0F) / tmp_data.anc.param.numANC;
                    tmp_data.anc.param.numOUT = ((ret_data[anc_off + 1] >> 4) & 0x0F) / tmp_data.anc.param.numANC;
                }

                // Bit 7 of byte +2 is a separate second mute from SPLITANCMUTE on; before that,
                // the second mute copies the first.
                if (rev >= CommonDef.GetFWRevChange(RevChange.SPLITANCMUTE))
                    tmp_data.anc.param.bMute2 = ((ret_data[anc_off + 2] >> 7) & 0x01) == 1 ? true : false;
                else
                    tmp_data.anc.param.bMute2 = tmp_data.anc.param.bMute1;

                // From ANC_XIR on, bit 4 of byte +2 means disable cross IR. Older firmware reads
                // the same bit as mixer-on-mute below.
                if (rev >= CommonDef.GetFWRevChange(RevChange.ANC_XIR))
                    tmp_data.anc.param.bDisableCrossIR = ((ret_data[anc_off + 2] >> 4) & 0x01) == 1 ? true : false;
                else
                    tmp_data.anc.param.bDisableCrossIR = false;

                tmp_data.anc.param.bEnableFN = ((ret_data[anc_off + 2] >> 0) & 0x01) == 1 ? true : false;
                tmp_data.anc.param.bLockUpdate = ((ret_data[anc_off + 2] >> 5) & 0x01) == 1 ? true : false;
                tmp_data.anc.param.bEvalWMode = ((ret_data[anc_off + 2] >> 6) & 0x01) == 1 ? true : false;

                if (rev < CommonDef.GetFWRevChange(RevChange.SPLITANCMUTE))
                {
                    tmp_data.anc.param.bMixerOnMute_deprecated = ((ret_data[anc_off + 2] >> 4) & 0x01) == 1 ? true : false;
                    // Old firmware also sends a four-entry mixer map as nibbles in bytes +3 and
                    // +4, low nibble first.
                    tmp_data.anc.param.mixer_map_deprecated[0] = (ANCMixerChannelType)((ret_data[anc_off + 3] >> 0) & 0x0F);
                    tmp_data.anc.param.mixer_map_deprecated[1] = (ANCMixerChannelType)((ret_data[anc_off + 3] >> 4) & 0x0F);
                    tmp_data.anc.param.mixer_map_deprecated[2] = (ANCMixerChannelType)((ret_data[anc_off + 4] >> 0) & 0x0F);
                    tmp_data.anc.param.mixer_map_deprecated[3] = (ANCMixerChannelType)((ret_data[anc_off + 4] >> 4) & 0x0F);
                }

                val = BitConverter.ToSingle(ret_data, anc_off + 7);
                tmp_data.anc.param.mu_anc = val;

                val = BitConverter.ToSingle(ret_data, anc_off + 11);
                // The input threshold is in dB with a 1e-15 floor, so 0 gives -300 dB.
                tmp_data.anc.param.input_th = 20 * Math.Log10(val + 1e-15);

                CheckDoubleData(ref tmp_data.anc.param.mu_anc, 0, DevOpcode.INMOD_GET_DATA);
                CheckDoubleData(ref tmp_data.anc.param.input_th, 0, DevOpcode.INMOD_GET_DATA);
                CheckSignedIntData(ref tmp_data.anc.param.numANC, DevOpcode.INMOD_GET_DATA);
                CheckSignedIntData(ref tmp_data.anc.param.numIN, DevOpcode.INMOD_GET_DATA);
                CheckSignedIntData(ref tmp_data.anc.param.numOUT, DevOpcode.INMOD_GET_DATA);
                CheckSignedIntData(ref tmp_data.anc.param.FIRlen, DevOpcode.INMOD_GET_DATA);
                CheckSignedIntData(ref tmp_data.anc.param.IRlen, DevOpcode.INMOD_GET_DATA);
            }

            if (rev >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
            {
                // The zone id is at 519 (+68 on V15B, +25 on LITE) as a signed 32-bit value. -1 is
                // stored as 4294967295, the uint maximum, and other values are reinterpreted as
                // uint.
                int zone_off = 519;
                if (fw_type == FWType.V15B) zone_off = 587;
                else if (fw_type == FWType.LITE) zone_off = 544;

                int id = BitConverter.ToInt32(ret_data, zone_off);
                    
                if(id == -1) tmp_data.module_param.param.zone_id = 4294967295;
                else tmp_data.module_param.param.zone_id = (uint)id;

                // The low 6 bits of the next byte give the zone side type.
                tmp_data.module_param.param.zone_type = (ZoneSideType)(ret_data[zone_off + 4] & 0x3F);
            }

            if(rev >= CommonDef.GetFWRevChange(RevChange.LINKBLOCK))
            {
                // link list
                int link_off = 524;
                if (fw_type == FWType.V15B) link_off = 592;
                else if (fw_type == FWType.LITE) link_off = 549;

                // Sixteen 4-bit link values are packed two per byte, low nibble first, so byte
                // 0x21 gives 1 then 2. They are appended to link_list.
                for (int _i = 0; _i < 16; _i++)
                {
                    int _j = _i / 2;
                    int _k = _i % 2;

                    byte n = (byte)((ret_data[link_off + _j] >> _k * 4) & 0x0F);
                    tmp_data.link_list.Add(n);
                }

                
                if(rev >= CommonDef.GetFWRevChange(RevChange.HIDDENBLOCKS))
                {
                    // Hidden flags follow the 8 link bytes as 16 bits in 2 bytes, appended to
                    // hidden_list.
                    link_off += 8;
                    for (int _i = 0; _i < 16; _i++)
                    {
                        int _j = _i / 8;
                        int _k = _i % 8;

                        bool is_hidden = ((ret_data[link_off + _j] >> _k) & 0x01) == 1 ? true : false;
                        tmp_data.hidden_list.Add(is_hidden);
                    }
                }
            }

            // Any flagged minor error turns Success into XML_Load_MinorError.
            if (bMinorError) e = ErrorLog.XML_Load_MinorError;
                return e;
            }
        }
    }
