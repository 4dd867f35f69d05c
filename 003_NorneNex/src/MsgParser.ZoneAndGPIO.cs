/*
 * Decodes device reply frames into zone, source-selection, GPIO, identification and
 * external-change objects. Each parser first checks the opcode in byte 0, and for secondary
 * messages also the sub-opcode in byte 1, returning ERROR_WITH_MSG_STRING on a mismatch. Otherwise
 * it reads fixed byte offsets into the objects, ref arguments or manager lists the caller passed
 * in. Several parsers pick one of two layouts by comparing the firmware revision with
 * CommonDef.GetFWRevChange thresholds. The HLMSG layout carries 16-bit indices plus a lowest-index
 * base, so one reply covers a window of channels. Parsers only update entries the caller already
 * created and keep no state between calls.
 */
using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    /// <summary>
    /// Parse response of Get command.
    /// </summary>
    public partial class MsgParser
    {
        /// <summary>
        /// Fills an existing ZoneParams from a zone-params reply. If the enable bit is clear it
        /// returns ERROR_ZONE_UNAVAILABLE and leaves param untouched. The pre-HLMSG layout has gain
        /// at byte 10, flags at 11, label at 12 and the extended block at 24. The HLMSG layout
        /// moves these to 25, 26, 27 and 39, and stores indices as 16-bit values.
        /// </summary>
        public static ErrorLog Parse_GetZoneParam(uint rev, byte[] ret_data, int len, ref ZoneParams param)
        {
            ErrorLog e = 0;
            //check ack
            if (ret_data[0] != (byte)DevOpcode.SECONDARY_MSG_ACK)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else if (ret_data[1] != (byte)DevOpcode.ZONE_ACK_PARAMS)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else
            {
                bool b_enable = false;
                // The enable flag sits in bit 0 of byte 2 in the old layout and bit 0 of byte 17
                // in the HLMSG layout.
                if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                    b_enable = (ret_data[2] & 1) == 1;
                else
                    b_enable = (ret_data[17] & 1) == 1;

                if (!b_enable)
                    e = ErrorLog.ERROR_ZONE_UNAVAILABLE;
                else
                {
                    
                    if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                    {
                        // Old layout carries the DSP index as a single byte, so only indices
                        // 0..255 can be reported.
                        param.data.idx_dsp = ret_data[3];

                    {
                        // Gain byte is halved and offset by 96, e.g. raw 192 gives 0.0, raw 150
                        // gives -21.0 and raw 0 gives -96.0.
                        param.data.zone_gain.gain = (ret_data[10] / 2.0) - 96.0;

                        // Bit 0 of the flag byte is mute and bit 1 is left/right link.
                        param.data.bMute = (ret_data[11] & 1) == 1;
                        param.data.bLinkLR = ((ret_data[11] >> 1) & 1) == 1;

                        // The array is zero-filled, so slots after the copied text stay '\0'.
                        // Copying stops at the first zero byte and casts each byte directly to a
                        // char.
                        char[] ch = new char[CommonDef.DSPNAME_MAXLEN + 1];
                        for (int i = 0; i < CommonDef.DSPNAME_MAXLEN; ++i)
                        {
                            ch[i] = (char)ret_data[12 + i];
                            if (ch[i] == 0)
                                break;
                        }
                        param.label = new String(ch);
                        // Trimming removes the unused '\0' slots, so the label length equals the
                        // number of copied bytes. A label with no zero byte keeps all
                        // DSPNAME_MAXLEN characters.
                        param.label = param.label.Trim(new char[] { (char)0x00, });
                        
                        // The extended block starts at byte 24 and is only applied when its 32-bit
                        // color word is nonzero. With a zero color, the existing color, position,
                        // flags, levels, mode and size values are kept as they were.
                        int pos = 24;
                        uint color = BitConverter.ToUInt32(ret_data, pos);
                        if (color != 0)
                        {
                            param.data.color = BitConverter.ToUInt32(ret_data, pos);
                            // Position values are signed 16-bit, read in BitConverter's host byte
                            // order like the other multi-byte fields.
                            short val = BitConverter.ToInt16(ret_data, pos + 4); param.data.posx = val;
                            val = BitConverter.ToInt16(ret_data, pos + 6); param.data.posy = val;
                            // Byte pos+8 packs seven flags, bits 0 to 6 in the order assigned
                            // below.
                            param.data.bCheckMic = (ret_data[pos + 8] & 1) == 1;
                            param.data.bCheckNoisyEnv = ((ret_data[pos + 8] >> 1) & 1) == 1;
                            param.data.isMinimized = ((ret_data[pos + 8] >> 2) & 1) == 1;
                            param.data.bSrcMultiSel = ((ret_data[pos + 8] >> 3) & 1) == 1;
                            param.data.bSrcAutoSel = ((ret_data[pos + 8] >> 4) & 1) == 1;
                            param.data.bManualOutLvl = ((ret_data[pos + 8] >> 5) & 1) == 1;
                            param.data.bUseLight = ((ret_data[pos + 8] >> 6) & 1) == 1;
                            // Byte pos+9 is shared. In manual mode it is a negated output level
                            // (raw 12 gives -12); otherwise it is the mic threshold. Whichever
                            // field is not chosen keeps its previous value.
                            if (param.data.bManualOutLvl)
                                param.data.outLvl = -ret_data[pos + 9];
                            else
                                param.data.thMic = ret_data[pos + 9];
                            param.data.gainmax = ret_data[pos + 10];
                            // Low nibble is the preset and high nibble the range, e.g. 0x32 gives
                            // preset 2 and range 3.
                            param.data.percept_preset = (PerceptPreset)(ret_data[pos + 11] & 0x0F);
                            param.data.percept_range = (PerceptRange)((ret_data[pos + 11] >> 4) & 0x0F);
                            param.data.mic_idx = ret_data[pos + 12];
                            param.data.percept_mode = (PerceptModeEnum)(ret_data[pos + 13] & 0x0F);
                            val = BitConverter.ToInt16(ret_data, pos + 14);
                            // A zero width or height in the reply is replaced by the
                            // ZonePresetParams default instead of being stored as 0.
                            param.data.width = (val == 0 ? ZonePresetParams.DEFAULT_WIDTH : val);
                            val = BitConverter.ToInt16(ret_data, pos + 16);
                            param.data.height = (val == 0 ? ZonePresetParams.DEFAULT_HEIGHT : val);

                            param.data.micLvl = (int)ret_data[pos + 18];

                            
                        }

                        // The old layout only carries per-source state from the
                        // SOURCEPARAMS_onZONE revision onward. It updates entries already in
                        // source_list and never adds any.
                        if (rev >= CommonDef.GetFWRevChange(RevChange.SOURCEPARAMS_onZONE))
                        {
                            if (param.data.source_list != null)
                            {
                                
                                foreach (SourceZonePresetParams p in param.data.source_list)
                                {
                                    int chdsp = p.id;
                                    // The source id is split as id = apt * NUMCHDSP_MAX + bit. The
                                    // on flag is that bit of byte 68 + apt, and the priority is
                                    // the single byte at 73 + id.
                                    int apt = chdsp / CommonDef.NUMCHDSP_MAX;
                                    int bit = chdsp % CommonDef.NUMCHDSP_MAX;
                                    p.bON = ((ret_data[68 + apt] >> bit) & 1) == 1;
                                    p.priority = ret_data[73 + chdsp];
                                }
                            }

                            // Bit 0 of byte 72 overwrites the bSrcAutoSel value read from the flag
                            // byte, even when the extended block was not applied.
                            param.data.bSrcAutoSel = ((ret_data[72] & 1) == 1);
                        }

                    }
                        
                    }
                    else
                    {
                        // 16-bit source-index and source-structure
                        
                        int src_idxdsp = BitConverter.ToInt16(ret_data, 10);
                        // In this layout byte 10 holds the lowest source index covered by the
                        // reply, and byte 18 holds the zone's DSP index.
                        param.data.idx_dsp = BitConverter.ToInt16(ret_data, 18);


                        {
                            // Same gain encoding as the old layout, moved to byte 25.
                            param.data.zone_gain.gain = (ret_data[25] / 2.0) - 96.0;

                            param.data.bMute = (ret_data[26] & 1) == 1;
                            param.data.bLinkLR = ((ret_data[26] >> 1) & 1) == 1;

                            char[] ch = new char[CommonDef.DSPNAME_MAXLEN + 1];
                            for (int i = 0; i < CommonDef.DSPNAME_MAXLEN; ++i)
                            {
                                ch[i] = (char)ret_data[27 + i];
                                if (ch[i] == 0)
                                    break;
                            }
                            param.label = new String(ch);
                            param.label = param.label.Trim(new char[] { (char)0x00, });

                            
                            // Extended block starts at 39 here. It uses the same field order and
                            // the same zero-color skip as the old layout at 24.
                            int pos = 39;
                            uint color = BitConverter.ToUInt32(ret_data, pos);
                            if (color != 0)
                            {
                                param.data.color = BitConverter.ToUInt32(ret_data, pos);
                                short val = BitConverter.ToInt16(ret_data, pos + 4); param.data.posx = val;
                                val = BitConverter.ToInt16(ret_data, pos + 6); param.data.posy = val;
                                param.data.bCheckMic = (ret_data[pos + 8] & 1) == 1;
                                param.data.bCheckNoisyEnv = ((ret_data[pos + 8] >> 1) & 1) == 1;
                                param.data.isMinimized = ((ret_data[pos + 8] >> 2) & 1) == 1;
                                param.data.bSrcMultiSel = ((ret_data[pos + 8] >> 3) & 1) == 1;
                                param.data.bSrcAutoSel = ((ret_data[pos + 8] >> 4) & 1) == 1;
                                param.data.bManualOutLvl = ((ret_data[pos + 8] >> 5) & 1) == 1;
                                param.data.bUseLight = ((ret_data[pos + 8] >> 6) & 1) == 1;
                                if (param.data.bManualOutLvl)
                                    param.data.outLvl = -ret_data[pos + 9];
                                else
                                    param.data.thMic = ret_data[pos + 9];
                                param.data.gainmax = ret_data[pos + 10];
                                param.data.percept_preset = (PerceptPreset)(ret_data[pos + 11] & 0x0F);
                                param.data.percept_range = (PerceptRange)((ret_data[pos + 11] >> 4) & 0x0F);
                                param.data.mic_idx = ret_data[pos + 12];
                                param.data.percept_mode = (PerceptModeEnum)(ret_data[pos + 13] & 0x0F);

                                val = BitConverter.ToInt16(ret_data, pos + 14);
                                param.data.width = (val == 0 ? ZonePresetParams.DEFAULT_WIDTH : val);
                                val = BitConverter.ToInt16(ret_data, pos + 16);
                                param.data.height = (val == 0 ? ZonePresetParams.DEFAULT_HEIGHT : val);

                                param.data.micLvl = (int)ret_data[pos + 18];
                            }

                            if (param.data.source_list != null)
                            {
                                // get active matrix id
                                
                                foreach (SourceZonePresetParams p in param.data.source_list)
                                {
                                    // Source ids are made relative to the reply's lowest source
                                    // index, e.g. base 64 and id 70 give position 6. Sources
                                    // outside 0..NUMCHDSP_MAX_HL-1 are skipped and keep their
                                    // values.
                                    int id_mat = p.id - src_idxdsp;
                                    if (id_mat < 0 || id_mat >= CommonDef.NUMCHDSP_MAX_HL)
                                        continue;

                                    int apt = id_mat / CommonDef.NUMCHDSP_MAX;
                                    int bit = id_mat % CommonDef.NUMCHDSP_MAX;
                                    // On flags come from the bitmask starting at byte 83;
                                    // priorities are 16-bit values from byte 88, two bytes per
                                    // position.
                                    p.bON = ((ret_data[83 + apt] >> bit) & 1) == 1;
                                    p.priority = BitConverter.ToInt16(ret_data, 88 + 2 * id_mat);
                                }
                            }

                            // Bit 0 of byte 87 overrides the bSrcAutoSel flag decoded earlier.
                            param.data.bSrcAutoSel = ((ret_data[87] & 1) == 1);
                        }
                    }

                    bool debug = false;
                }
            }

            return e;
        }

        /// <summary>
        /// Decodes one packet of 1024 float samples into IR at index ipkg*1024, so IR must hold at
        /// least (ipkg+1)*1024 values. A warning reply sets the error from its flag bits and may
        /// set noise_lvl, but does not touch IR. When neither flag bit is set, a warning reply
        /// returns NOERROR with IR untouched.
        /// </summary>
        public static ErrorLog Parse_GetAEqIdentIR(uint rev, byte[] ret_data, int len, double[] IR, int ipkg, ref double SNR, ref double noise_lvl,
                                                   ref int latency, ref int outlev, ref int irlen)
        {
            ErrorLog e = 0;
            //check ack
            if (ret_data[0] == (byte)DevOpcode.IDENT_ACK_IRWARNING)
            {
                // Bit 0 means too quiet and is checked before bit 1, too noisy, so only the first
                // set bit is reported.
                if ((ret_data[1] & 1) == 1)
                    e = ErrorLog.ERROR_IDENT_TOO_QUIET;
                else if (((ret_data[1] >> 1) & 1) == 1)
                    e = ErrorLog.ERROR_IDENT_TOO_NOISY;
                else
                    e = ErrorLog.NOERROR;

                if (rev >= CommonDef.GetFWRevChange(RevChange.IDENT_GETIRINFO))
                {
                    // Noise byte is offset by 255, e.g. raw 255 gives 0 and raw 200 gives -55.
                    noise_lvl = (double)ret_data[2] - 255.0;
                }
            }
            else if (ret_data[0] != (byte)DevOpcode.IDENT_ACK_IR)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else
            {
                // The older layout carries only the SNR before the samples, which start at byte 2.
                SNR = ret_data[1];
                int ioffset = 2;

                if (rev >= CommonDef.GetFWRevChange(RevChange.IDENT_GETIRINFO))
                {
                    noise_lvl = (double)ret_data[2] - 255.0;
                    latency = ret_data[3];
                    // Output level uses the same 255 offset as the noise byte.
                    outlev = (int)ret_data[4] - 255;
                    irlen = 0;
                    if (rev >= CommonDef.GetFWRevChange(RevChange.IDENT_GETIRLEN))
                    {
                        short len2 = BitConverter.ToInt16(ret_data, 5);
                        // The stored length is one less than the IR length, e.g. 1023 gives irlen
                        // 1024. Before IDENT_GETIRLEN, irlen stays 0.
                        irlen = 1 + len2;
                    }

                    // With the info header present, samples start at byte 16 instead of 2.
                    ioffset = 16;
                }

                for (int i = 0; i < 1024; ++i)
                {
                    // Each sample is a 4-byte float, so the reply must hold ioffset + 4096 bytes.
                    float fval = BitConverter.ToSingle(ret_data, ioffset + i * 4);
                    IR[ipkg * 1024 + i] = fval;

                }

                bool debug = false;
            }

            return e;
        }

        /// <summary>
        /// HLMSG variant of the IR decode: 256 samples per packet. Header fields are at bytes 13 to
        /// 18 and samples start at byte 28. Unlike the older variant, noise, latency and output
        /// level are read without a revision check.
        /// </summary>
        public static ErrorLog Parse_GetAEqIdentIR_HL(uint rev, byte[] ret_data, int len, double[] IR, int iPkg, ref double SNR, ref double noise_lvl,
                                                  ref int latency, ref int outlev, ref int irlen)
        {
            ErrorLog e = 0;
            //check ack
            if (ret_data[0] == (byte)DevOpcode.IDENT_ACK_IRWARNING)
            {
                int iCh = (ret_data[10] & 0x0F);
                int n_pkg = (int)ret_data[11];
                if ((ret_data[13] & 1) == 1)
                    e = ErrorLog.ERROR_IDENT_TOO_QUIET;
                else if (((ret_data[13] >> 1) & 1) == 1)
                    e = ErrorLog.ERROR_IDENT_TOO_NOISY;
                else
                    e = ErrorLog.NOERROR;

                // Same 255 offset as the other noise readings, here at byte 14.
                noise_lvl = (double)ret_data[14] - 255.0;
            }
            else if (ret_data[0] != (byte)DevOpcode.IDENT_ACK_IR)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else
            {
                int iCh = (ret_data[10] & 0x0F);
                int n_pkg = (int)ret_data[11];
                SNR = ret_data[13];
                noise_lvl = (double)ret_data[14] - 255.0;
                latency = ret_data[15];
                outlev = (int)ret_data[16] - 255;
                irlen = 0;
                if (rev >= CommonDef.GetFWRevChange(RevChange.IDENT_GETIRLEN))
                {
                    // Length field at byte 17 stores irlen minus one; before IDENT_GETIRLEN, irlen
                    // stays 0.
                    short len2 = BitConverter.ToInt16(ret_data, 17);
                    irlen = 1 + len2;
                }
                
                const int opt_PACKET_SIZE = 256;

                int ioffset = 28;

                for (int i = 0; i < opt_PACKET_SIZE; ++i)
                {
                    float fval = BitConverter.ToSingle(ret_data, ioffset + i * 4);
                    // Packet iPkg fills IR[iPkg*256 .. iPkg*256+255], e.g. iPkg 3 fills 768..1023.
                    IR[iPkg * opt_PACKET_SIZE + i] = fval;

                }

                bool debug = false;
            }

            return e;
        }


        /// <summary>
        /// Fills WizardData from an identification-info reply. The layout is chosen by the device
        /// revision in bytes 4..7 of the reply, not by rev. A zero revision returns after setting
        /// only mic_idx. A 0xff zone count returns after copying rawdata, leaving the remaining
        /// fields and bDefault unchanged.
        /// </summary>
        public static ErrorLog Parse_GetWizardIdentParams(uint rev, DeviceParams dev, byte[] ret_data, int len, WizardData param)
        {
            ErrorLog e = 0;
            //check ack
            if (ret_data[0] != (byte)DevOpcode.DEPRECATED_ACK_IDENTINFO)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else
            {
                // Clamps the mic index to the last input pin, e.g. raw 9 with 4 inputs gives 3.
                param.mic_idx = Math.Min((int)ret_data[3], dev.NumPinIn - 1);
                uint dev_rev = BitConverter.ToUInt32(ret_data, 4);
                if (dev_rev == 0)
                    return e;

                // Copies only as many bytes as the shorter of the two arrays holds.
                Array.Copy(ret_data, param.rawdata, Math.Min(param.rawdata.Length, ret_data.Length));

                if (ret_data[8] == 0xff)
                    return e;

                param.bDefault = false;
                // A zone count of 0 is raised to 1.
                param.nzone = Math.Max(1, (int)ret_data[8]);
                param.SNR = BitConverter.ToSingle(ret_data, 9);
                // gainmax is stored as a float and truncated toward zero, e.g. 11.8 gives 11.
                param.gainmax = (int)BitConverter.ToSingle(ret_data, 17);

                // Current layouts describe 16 zones and 16 sides; revisions before
                // IDENT_GENERICMIC describe 6 and 8.
                int numColZone = 16;
                int numColSide = 16;
                if (dev_rev < RevChange.IDENT_GENERICMIC)
                {
                    numColZone = 6;
                    numColSide = 8;
                }

                // The zone pin table starts at byte 21, with two signed bytes per zone, so values
                // above 127 become negative.
                int idxraw = 21;
                int idiff = 0;
                for (int i = 0; i < numColZone; ++i)
                {
                    param.pinin_idx[i][0] = (sbyte)(ret_data[idxraw + idiff]); idiff++;
                    param.pinin_idx[i][1] = (sbyte)(ret_data[idxraw + idiff]); idiff++;
                }
                // After the pin pairs, idxraw is 53 for the current layout or 33 for the older
                // one.
                idxraw += 2 * numColZone;

                //select output
                for (int i = 0; i < numColSide; ++i)
                    param.pinout_idx[i] = (sbyte)(ret_data[idxraw + i]);
                // Output and noise tables each take one signed byte per side; idxraw reaches 85
                // (current) or 49 (older) after both.
                idxraw += numColSide;

                //check noise
                for (int i = 0; i < numColSide; ++i)
                    param.inmod_info_zone[i] = (sbyte)(ret_data[idxraw + i]);
                idxraw += numColSide;

                //zone preset
                if (dev_rev < RevChange.IDENT_GENERICMIC)
                {
                    // Older layout reads three 6-byte rows at fixed offsets 49, 55 and 61, which
                    // begin where idxraw already points. It then advances idxraw by 24, reaching
                    // 73.
                    for (int i = 0; i < 6; ++i)
                    {
                        param.zone[i] [0] = ret_data[49+i];
                        param.zone[i] [1] = ret_data[55+i];
                        param.zone[i] [2] = ret_data[61+i];
                    }
                    idxraw += 24;
                }
                else
                {
                    for (int i = 0; i < 16; ++i)
                    {
                        // Low nibble goes to column 0 and high nibble to column 1, e.g. 0x52 gives
                        // 2 and 5. Column 2 comes from the next 16 bytes, and idxraw advances by
                        // 48, reaching 133.
                        param.zone[i][0] = ret_data[idxraw+i] & 0x0F;
                        param.zone[i][1] = ret_data[idxraw + i] >> 4;
                        param.zone[i][2] = ret_data[idxraw + 16 + i];
                    }
                    idxraw += 48;
                }

                //NM zone
                param.nm_id_zone = ret_data[idxraw]; idxraw ++;

                //check noise+mic
                param.bCheckNoisyEnv = (ret_data[idxraw] & 1) == 1;
                // Revisions before WIZARD_MICCHECK carry no mic-check bit, so the check is assumed
                // on.
                if (dev_rev >= RevChange.WIZARD_MICCHECK)
                    param.bCheckMic = (ret_data[idxraw] >> 1 & 1) == 1;
                else
                    param.bCheckMic = true;
                idxraw ++;

                //mic choice
                if (dev_rev >= RevChange.IDENT_CHOICECHANNEL)
                {
                    // Two 4-bit values per byte, with even sides in the low nibble. Sixteen sides
                    // take 8 bytes.
                    for (int i = 0; i < numColSide; ++i)
                    {
                        int idx = i / 2;
                        int idx2 = i % 2;
                        param.inmod_info_side[i] = (ret_data[idxraw+idx] >> 4*idx2) & 0x0F;
                    }
                    idxraw += numColSide/2;
                }
                else
                {
                    // Without stored choices, side values are numbered within runs of equal, non
                    // -1 zone info. For example, [3,3,3,-1,5] gives [0,1,2,0,0].
                    int ich = 0;
                    for (int i = 0; i < numColSide; ++i)
                    {
                        if (i > 0)
                        {
                            if (param.inmod_info_zone[i] != -1 && param.inmod_info_zone[i] == param.inmod_info_zone[i-1])
                                ich ++;
                            else
                                ich = 0;
                        }

                        param.inmod_info_side[i] = ich;
                    }

                }

                bool debug = false;
            }

            return e;
        }

        /// <summary>
        /// Updates the bON flag of each source in zones whose live value equals lv. Other zones and
        /// all other fields are left alone. Each zone row in the reply is four bytes of source
        /// bitmask.
        /// </summary>
        public static ErrorLog Parse_GetSelSources(uint rev, int lv, byte[] ret_data, int len, ZonesManager zones)
        {
            ErrorLog e = 0;
            //check ack
            if (ret_data[0] != (byte)DevOpcode.SECONDARY_MSG_ACK)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else if (ret_data[1] != (byte)DevOpcode.SOURCE_ACK_SELSOURCE)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else
            {
                if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                {
                    

                    foreach (ZoneParams zone in zones.ZonesList)
                    {
                        if (zone.live != lv) continue;
                        int idx_zn = zone.data.idx_dsp;
                        {
                            foreach (SourceZonePresetParams src_zn in zone.data.source_list)
                            {
                                int chdsp = src_zn.id;
                                int apt = chdsp / CommonDef.NUMCHDSP_MAX;
                                int ch = chdsp % CommonDef.NUMCHDSP_MAX;
                                // Old layout indexes rows directly by DSP index from byte 2, e.g.
                                // zone 2 reads bytes 10..13.
                                src_zn.bON = ((ret_data[2 + idx_zn*4 + apt] >> ch) & 1) == 1;
                            }
                        }
                    }
                }
                else
                {
                    // The HLMSG reply carries the lowest zone and source indices it covers. Rows
                    // and bits are positioned relative to these bases.
                    short idxzone_lowest = BitConverter.ToInt16(ret_data, 7);
                    short idxsrc_lowest = BitConverter.ToInt16(ret_data, 10);

                    foreach (ZoneParams zone in zones.ZonesList)
                    {
                        if (zone.live != lv) continue;

                        // Zone index is made relative, e.g. base 32 and idx_dsp 35 give row 3 at
                        // bytes 25..28. Zones outside the window are skipped.
                        int id_zone = zone.data.idx_dsp - idxzone_lowest;
                        if (id_zone < 0 || id_zone >= CommonDef.NUMCHDSP_MAX_HL)
                            continue;
                        {
                            foreach (SourceZonePresetParams src_zn in zone.data.source_list)
                            {
                                // Sources outside the window reported by the reply keep their
                                // current bON.
                                int id_src = src_zn.id - idxsrc_lowest;
                                if (id_src < 0 || id_src >= CommonDef.NUMCHDSP_MAX_HL)
                                    continue;


                                int apt = id_src / CommonDef.NUMCHDSP_MAX;
                                int ch = id_src % CommonDef.NUMCHDSP_MAX;
                                src_zn.bON = ((ret_data[13 + id_zone*4 + apt] >> ch) & 1) == 1;
                            }
                        }
                    }

                    

                }
                bool debug = false;
            }

            return e;
        }

        /// <summary>
        /// After a zone-create reply, stores the assigned DSP index from byte 6 on the first zone
        /// whose ID and live both match. If none matches, nothing changes and the result is still
        /// 0.
        /// </summary>
        public static ErrorLog Parse_SendZoneParam(int lv, byte[] ret_data, int len, ZonesManager zones)
        {
            ErrorLog e = 0;
            //check ack
            if (ret_data[0] != (byte)DevOpcode.SECONDARY_MSG_ACK)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else if (ret_data[1] != (byte)DevOpcode.ZONE_ACK_CREATE)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else
            {
                // The ID is a 32-bit value at bytes 2..5, compared with each zone's ID.
                uint ID = BitConverter.ToUInt32(ret_data, 2);
                int idx_zn = ret_data[2 + 4];
                foreach (ZoneParams zone in zones.ZonesList)
                {
                    if (zone.ID == ID && zone.live == lv)
                    {
                        zone.data.idx_dsp = idx_zn;
                        break;
                    }
                }
                bool debug = false;
            }

            return e;
        }

        /// <summary>
        /// Decodes an ANC path identification reply. Status bits are tested in the order too quiet,
        /// too noisy, unstable, and only the first set bit becomes the result. SNR is set whatever
        /// the status bits say.
        /// </summary>
        public static ErrorLog Parse_SetANCIdentPath(uint rev, byte[] ret_data, int len, ref double SNR, ref double noise)
        {
            ErrorLog e = 0;
            //check ack
            if (ret_data[0] != (byte)DevOpcode.IDENT_ACK_SETANCPATH)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else
            {
                if ((ret_data[1] & 1) == 1)
                    e = ErrorLog.ERROR_IDENT_TOO_QUIET;
                else if (((ret_data[1] >> 1) & 1) == 1)
                    e = ErrorLog.ERROR_IDENT_TOO_NOISY;
                else if (((ret_data[1] >> 2) & 1) == 1)
                    e = ErrorLog.ERROR_IDENT_UNSTABLE;

                SNR = ret_data[2];

                if (rev >= CommonDef.GetFWRevChange(RevChange.IDENT_GETIRINFO))
                {
                    // Noise uses the same 255 offset as the IR replies and is only present from
                    // IDENT_GETIRINFO onward.
                    noise = (double)ret_data[3] - 255.0;
                }

            }

            return e;
        }

        /// <summary>
        /// Fills PinGPIOInfo from a GPIO-params reply. The old layout has flags at byte 3, type at
        /// 4, channel mask at 7..10 and parameters from 11. The HLMSG layout has a 16-bit channel
        /// base at 9, flags at 13, type at 14, mask at 17..20 and parameters from 21.
        /// </summary>
        public static ErrorLog Parse_GetGPIOParams(uint rev, byte[] ret_data, int len, PinGPIOInfo param)
        {
            ErrorLog e = 0;
            //check ack
            if (ret_data[0] != (byte)DevOpcode.SECONDARY_MSG_ACK)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else if (ret_data[1] != (byte)DevOpcode.DEVICE_ACK_GPIOPARAMS)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else
            {
                if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                {
                    
                    // Bit 0 selects the GPIOType value: clear gives 1, set gives 2.
                    param.gpio_type = (GPIOType)(1 + ((ret_data[3] & 1) == 1 ? 1 : 0));
                    param.bLow = ((ret_data[3] >> 1) & 1) == 1;
                    param.bRuleOR = ((ret_data[3] >> 2) & 1) == 1;
                    byte type = ret_data[4];

                    // The type byte fills in_type or out_type depending on the direction; the
                    // other field keeps its previous value.
                    if (param.gpio_type == GPIOType.INPUT)
                        param.in_type = (GPInType)type;
                    else
                        param.out_type = (GPOutType)type;

                    bool boolean = false;
                    int num_ch = Utility.GetGPIONumChannels((int)param.gpio_type, (int)type, 1, 1, 1, 1, ref boolean);

                    // At most 32 channels, taken from four mask bytes, eight per byte.
                    int max = Math.Min(param.ch_list.Length, 32);

                    for (int i = 0; i < max; i++)
                    {
                        int idx = i / 8;
                        int ch = i % 8;
                        param.ch_list[i] = (((ret_data[7 + idx] >> ch) & 1) == 1);
                    }

                    // Copies exactly vect_params.Length bytes, so the reply must extend that far
                    // past byte 11.
                    Array.Copy(ret_data, 11, param.vect_params, 0, param.vect_params.Length);
                }
                else
                {
                    param.gpio_type = (GPIOType)(1 + ((ret_data[13] & 1) == 1 ? 1 : 0));
                    param.bLow = ((ret_data[13] >> 1) & 1) == 1;
                    param.bRuleOR = ((ret_data[13] >> 2) & 1) == 1;
                    byte type = ret_data[14];

                    if (param.gpio_type == GPIOType.INPUT)
                        param.in_type = (GPInType)type;
                    else
                        param.out_type = (GPOutType)type;
                    
                    // The mask covers 32 channels starting at this base. For example, base 32 with
                    // a 48-entry ch_list fills entries 32..47.
                    int num_ch_lowest = BitConverter.ToInt16(ret_data,9);
                    int max = Math.Min(param.ch_list.Length - num_ch_lowest, 32);

                    for (int i = 0; i < max; i++)
                    {
                        int idx = i / 8;
                        int ch = i % 8;
                        param.ch_list[i + num_ch_lowest] = (((ret_data[17 + idx] >> ch) & 1) == 1);
                    }

                    // Same parameter copy as the old layout, starting at byte 21.
                    Array.Copy(ret_data, 21, param.vect_params, 0, param.vect_params.Length);
                }
                
                bool debug = false;
            }

            return e;
        }


        /// <summary>
        /// Reads availability flags into GPIOManager: 256 input types from 32 bytes at byte 2, and
        /// 128 output types from 16 bytes at byte 34. Both arrays must hold at least those counts.
        /// </summary>
        public static ErrorLog Parse_GetAvailableGPIO(byte[] ret_data, int len, GPIOManager gpio)
        {
            ErrorLog e = 0;
            //check ack
            if (ret_data[0] != (byte)DevOpcode.SECONDARY_MSG_ACK)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else if (ret_data[1] != (byte)DevOpcode.DEVICE_ACK_AVAILABLEGPIO)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else
            {
                //input
                for (int i = 0; i < 256; ++i)
                {
                    int idx = i / 8;
                    int ch = i % 8;
                    // Type i maps to bit i%8 of byte 2 + i/8, e.g. type 10 is bit 2 of byte 3.
                    gpio.in_type_available[i] = (((ret_data[2 + idx] >> ch) & 1) == 1);
                }

                //output
                for (int i = 0; i < 128; ++i)
                {
                    int idx = i / 8;
                    int ch = i % 8;
                    gpio.out_type_available[i] = (((ret_data[2 + 32 + idx] >> ch) & 1) == 1);
                }

                bool debug = false;
            }

            return e;
        }


        /// <summary>
        /// Decodes one page of an external change table. Page iPg covers entries from
        /// iPg*NUMCHDSP_MAX onward in each array. Four 4-byte masks at bytes 1, 5, 9 and 13 cover
        /// input pins, input modules, output modules and output pins. Each count is clipped to the
        /// space left in its array.
        /// </summary>
        public static ErrorLog Parse_GetExternalChangeTab(uint rev, int iPg, byte[] ret_data, int len, ExternalChangeTab param)
        {
            ErrorLog e = 0;
            //check ack
            if (ret_data[0] != (byte)DevOpcode.EXTSERVER_ACK_CHANGETAB)
                e = ErrorLog.ERROR_WITH_MSG_STRING;
            else
            {
                // If the page starts past the end of the array, num is zero or negative and the
                // loop does not run.
                int num = Math.Min(32, param.bPinIn.Length - iPg * CommonDef.NUMCHDSP_MAX);
                for (int i = 0; i < num; i++)
                {
                    int idx = i / CommonDef.NUMCHDSP_MAX;
                    int ch = i % CommonDef.NUMCHDSP_MAX;
                    param.bPinIn[iPg * CommonDef.NUMCHDSP_MAX + i] = (((ret_data[1 + idx] >> ch) & 1) == 1);
                }

                num = Math.Min(32, param.bModIn.Length - iPg * CommonDef.NUMCHDSP_MAX);
                for (int i = 0; i < num; i++)
                {
                    int idx = i / CommonDef.NUMCHDSP_MAX;
                    int ch = i % CommonDef.NUMCHDSP_MAX;
                    param.bModIn[iPg * CommonDef.NUMCHDSP_MAX + i] = (((ret_data[5 + idx] >> ch) & 1) == 1);
                }

                num = Math.Min(32, param.bModOut.Length - iPg * CommonDef.NUMCHDSP_MAX);
                for (int i = 0; i < num; i++)
                {
                    int idx = i / CommonDef.NUMCHDSP_MAX;
                    int ch = i % CommonDef.NUMCHDSP_MAX;
                    param.bModOut[iPg * CommonDef.NUMCHDSP_MAX + i] = (((ret_data[9 + idx] >> ch) & 1) == 1);
                }

                num = Math.Min(32, param.bPinOut.Length - iPg * CommonDef.NUMCHDSP_MAX);
                for (int i = 0; i < num; i++)
                {
                    int idx = i / CommonDef.NUMCHDSP_MAX;
                    int ch = i % CommonDef.NUMCHDSP_MAX;
                    param.bPinOut[iPg * CommonDef.NUMCHDSP_MAX + i] = (((ret_data[13 + idx] >> ch) & 1) == 1);
                }

                // Byte 17 holds noise masking (bit 0) and ANC (bit 1); byte 18 holds Bluetooth and
                // master gain.
                param.bNoiseMasking = (ret_data[17] & 1) == 1;
                param.bANC = ((ret_data[17] >> 1) & 1) == 1;
                param.bBluetooth = (ret_data[18] & 1) == 1;
                param.bMasterGain = ((ret_data[18] >> 1) & 1) == 1;

                for (int i = 0; i < 5; i++)
                {
                    // Shift binds looser than addition, so this reads bit 2+i: the five 3D flags
                    // are bits 2..6 of byte 17.
                    param.bAudio3D[i] = (((ret_data[17] >> 2 + i) & 1) == 1);
                }

                if (rev >= CommonDef.GetFWRevChange(RevChange.SOURCEPARAMS_onZONE))
                {
                    // The zone mask from byte 19 is only present from SOURCEPARAMS_onZONE onward.
                    // It uses a fixed eight bits per byte, unlike the masks above.
                    num = Math.Min(32, param.bZone.Length - iPg * CommonDef.NUMCHDSP_MAX);
                    for (int i = 0; i < num; i++)
                    {
                        int idx = i / 8;
                        int ch = i % 8;
                        param.bZone[iPg * CommonDef.NUMCHDSP_MAX + i] = (((ret_data[19 + idx] >> ch) & 1) == 1);
                    }
                }

                bool debug = false;
            }

            return e;
        }
    }
}
