/*
 * Decodes reply frames from the DSP device into pin, module, group, Bluetooth, preset, source and
 * amplifier settings objects that the caller supplies. Each parser first checks the opcode in byte
 * 0, and for secondary messages the sub-opcode in byte 1. On a mismatch it returns
 * MESSAGE_DIFFERENT and leaves the outputs untouched; otherwise it reads bit flags, fixed-width
 * labels, floats and shorts at fixed byte offsets. Several parsers compare the firmware revision
 * with thresholds from CommonDef.GetFWRevChange to choose a frame layout and to skip fields that
 * older firmware does not send. Module and preset parsers take a page index, so successive calls
 * fill successive blocks of NUMCHDSP_MAX channels in shared arrays.
 */
using System;
using System.Windows;

using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    public partial class MsgParser
    {
        #region Get
        /// <summary>
        /// Fills pinin from a PININ_ACK_DATA frame. Each gain is converted from linear to dB unless
        /// the matching ADC or premic parameter has UMsec equal to 1, in which case the float is
        /// stored as sent.
        /// </summary>
        public static ErrorLog Parse_GetPinInputDataFromDSP(byte[] ret_data, int len, ref PinInInfo pinin, ref ADCChannelParams params_adc, ref PreMicChannelParams params_premic)
        {
            ErrorLog err = ErrorLog.SUCCESS;

            if (ret_data[0] != (byte)DevOpcode.PININ_ACK_DATA)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else
            {
                // Byte 13 holds the channel flags: bit 0 enable, bit 1 mute, bit 2 solo and bit 5
                // line boost.
                pinin.enable = (ret_data[13] & 1) == 1;
                pinin.mute = (ret_data[13] >> 1 & 1) == 1;
                pinin.codec.bLineBoost = (ret_data[13] >> 5 & 1) == 1;
                pinin.solo = (ret_data[13] >> 2 & 1) == 1;
                
                // Byte 14 holds the codec flags in bits 0 to 3.
                pinin.codec.bPhantom = (ret_data[14] & 1) == 1;
                pinin.codec.bPhReduction = (ret_data[14] >> 1 & 1) == 1;
                pinin.codec.bSPDIFtoslink = (ret_data[14] >> 2 & 1) == 1;
                pinin.codec.bBalanced = (ret_data[14] >> 3 & 1) == 1;

                // The extra slot stays '\0', so a label that fills all DSPNAME_MAXLEN bytes with
                // no terminator still converts. Reading stops at the first zero byte and Trim
                // drops the zero tail, so a label whose first byte is zero becomes empty.
                char[] tmpLabel = new char[CommonDef.DSPNAME_MAXLEN + 1]; 
                for (int i = 0; i < CommonDef.DSPNAME_MAXLEN; i++)
                {
                    tmpLabel[i] = (char)ret_data[15 + i];
                    if (tmpLabel[i] == '\0')
                    {
                        break;
                    }
                }
                pinin.label = new string(tmpLabel);
                pinin.label = pinin.label.Trim('\0');

                // A linear float of 10 gives 20 * log10(10) = 20 dB. A float of 0 gives negative
                // infinity, and that value is then passed to CheckDoubleData below.
                float fval = BitConverter.ToSingle(ret_data, 27);
                if (params_adc != null && params_adc.gain.UMsec == 1)
                    pinin.codec.gain = (double)fval;
                else
                    pinin.codec.gain = 20d * Math.Log10((double)fval);

                // The unit choice for phantom gain comes from the premic parameters when they are
                // given, otherwise from the deprecated ADC field. When neither is given, the value
                // is converted to dB.
                fval = BitConverter.ToSingle(ret_data, 31);
                if (params_premic == null)
                {
                    if (params_adc != null && params_adc.phgain_deprecated.UMsec == 1)
                        pinin.codec.phGain = (double)fval;
                    else
                        pinin.codec.phGain = 20d * Math.Log10((double)fval);
                }
                else
                {
                    if (params_premic.phgain.UMsec == 1)
                        pinin.codec.phGain = (double)fval;
                    else
                        pinin.codec.phGain = 20d * Math.Log10((double)fval);
                }

                // Only the low six bits of byte 36 carry the side. A 16-bit source index of 0xFFFF
                // means no source and is stored as -1.
                pinin.source_side = (ZoneSideType)(ret_data[36] & 63);
                ushort sid = BitConverter.ToUInt16(ret_data, 37);
                pinin.source_idx = (sid != (ushort)0xFFFF) ? (int)sid : (int)-1;


                // debug invalid data
                if ((ret_data[13] & 0xD8) != 0) OutDebugInvalidData(DevOpcode.PININ_GET_DATA);
                // Together with the previous check, the masks 0xD8 and 0xF0 cover exactly the bits
                // of bytes 13 and 14 that are not decoded above. Any such set bit is reported
                // through OutDebugInvalidData, and decoding continues regardless.
                if ((ret_data[14] & 0xF0) != 0) OutDebugInvalidData(DevOpcode.PININ_GET_DATA);


                // CheckDoubleData receives the gains by reference after conversion, so it sees the
                // dB or raw values, not the wire floats.
                CheckDoubleData(ref pinin.codec.gain, 0, DevOpcode.PININ_GET_DATA);
                CheckDoubleData(ref pinin.codec.phGain, 0, DevOpcode.PININ_GET_DATA);
            }

            return err;
        }
        
        /// <summary>
        /// Fills pinout and ampliinfo from a PINOUT_ACK_DATA frame. A MISC_RCVD_ACKDATAINVALID
        /// reply is reported as INVALID_VALUE rather than MESSAGE_DIFFERENT. The revision picks the
        /// layout, and fields that a revision lacks keep their previous value unless a default is
        /// set below.
        /// </summary>
        public static ErrorLog Parse_GetPinOutputDataFromDSP(uint rev, int ch, byte[] ret_data, int len, ref PinOutInfo pinout, ref PinAmpliConfig ampliinfo)
        {
            ErrorLog err = ErrorLog.SUCCESS;


            if (ret_data[0] == (byte)DevOpcode.MISC_RCVD_ACKDATAINVALID)
            {
                err = ErrorLog.INVALID_VALUE;
            }
            else if (ret_data[0] != (byte)DevOpcode.PINOUT_ACK_DATA)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else
            {
                float ftmp;
                // The flag byte sits at 13 in HLMSG-era frames and at 1 before that. Label,
                // limiter and gain offsets are relative to it, so the label starts at byte 15 in
                // the newer frame and at byte 3 in the older one.
                int offs = 13;
                if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG)) offs = 1;

                // Bits 4 to 7 of the flag byte are read for every revision; the meaning of bits 1
                // to 3 depends on the revision checks that follow.
                pinout.enable = (ret_data[offs] >> 4 & 1) == 1;
                ampliinfo.powermute = (ret_data[offs] >> 5 & 1) == 1;
                pinout.ampl.bLimiterEnable = (ret_data[offs] >> 6 & 1) == 1;
                ampliinfo.powerdown = (ret_data[offs] >> 7 & 1) == 1;
                
                // Before _16CHANNEL the amplifier enable bit is bit 3 of byte 2 instead of the
                // flag byte.
                if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                {
                    ampliinfo.enable = (ret_data[2] >> 3 & 1) == 1;
                }
                else
                {
                    ampliinfo.enable = (ret_data[offs] >> 3 & 1) == 1;
                }


                // The balanced flag is bit 6 of the byte after the flag byte, and it stays
                // unchanged on older firmware.
                if (rev >= CommonDef.GetFWRevChange(RevChange.CODEC_BALUNBAL))
                    pinout.codec.bBalanced = (ret_data[offs+1] >> 6 & 1) == 1;


                // Before MATRIX_MOD the output module is the channel number passed in. Up to HLMSG
                // it is the low six bits of byte 2, with 63 meaning none (-1). From HLMSG it is a
                // signed 16-bit value at byte 47, taken as sent.
                if (rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                {
                    pinout.outmod = ch;
                }
                else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                {
                    pinout.outmod = (int)(ret_data[2] & 63);
                    if (pinout.outmod == 63) pinout.outmod = -1;

                }
                else
                {
                    pinout.outmod = (int)BitConverter.ToInt16(ret_data, 47);
                }

                // Older firmware has no per-output mute or solo, so both are forced to false
                // rather than left with earlier values.
                if (rev >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                {
                    pinout.mute = (ret_data[offs] >> 1 & 1) == 1;
                    pinout.solo = (ret_data[offs] >> 2 & 1) == 1;
                }
                else
                {
                    pinout.mute = false;
                    pinout.solo = false;
                }

                char[] tmpLabel = new char[CommonDef.DSPNAME_MAXLEN + 1];
                for (int i = 0; i < CommonDef.DSPNAME_MAXLEN; i++)
                {
                    tmpLabel[i] = (char)ret_data[offs + 2 + i];
                    if (tmpLabel[i] == '\0')
                    {
                        break;
                    }
                }
                pinout.label = new string(tmpLabel);
                pinout.label = pinout.label.Trim('\0');

                //limiter
                ftmp = BitConverter.ToSingle(ret_data, offs+14);
                // The limiter peak threshold, release and lookahead are consecutive floats at
                // offs+14, +18 and +22. That is bytes 27, 31 and 35 when offs is 13.
                pinout.ampl.limiter.thPeak = ftmp;

                ftmp = BitConverter.ToSingle(ret_data, offs + 18);
                pinout.ampl.limiter.release_time = ftmp;

                ftmp = BitConverter.ToSingle(ret_data, offs + 22);
                pinout.ampl.limiter.lookahead_time = ftmp;

                // Before MOVEGAINAMPLI the amplifier gain comes from absolute byte 27. From
                // CODECGAINOUT the codec output gain comes from offs+26. For revisions in between,
                // neither gain is touched. Both are converted from linear to dB.
                if (rev < CommonDef.GetFWRevChange(RevChange.MOVEGAINAMPLI))
                {
                    ftmp = BitConverter.ToSingle(ret_data, 27);
                    ampliinfo.gain = 20d * Math.Log10((double)ftmp);
                }
                else if (rev >= CommonDef.GetFWRevChange(RevChange.CODECGAINOUT))
                {
                    ftmp = BitConverter.ToSingle(ret_data, offs+26);
                    pinout.codec.gain = 20d * Math.Log10((double)ftmp);
                }

                // Attack time exists only from ATTACKTIME onward; for older revisions
                // lookahead_time is copied into it at the end of this method.
                if (rev >= CommonDef.GetFWRevChange(RevChange.ATTACKTIME))
                {
                    ftmp = BitConverter.ToSingle(ret_data, offs + 30);
                    pinout.ampl.limiter.attack_time = ftmp;
                }

                // pt_index is -1 when unset. Between MATRIX_MOD and HLMSG, bit 1 of byte 41 says
                // whether bits 2 to 7 hold an index, and 63 there also means none. For example,
                // byte 41 = 0x16 has bit 1 set and gives index 5.
                if (rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                {
                    pinout.pt_index = -1;
                }
                else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                {
                    if ((ret_data[41] >> 1 & 1) == 1)
                    {
                        pinout.pt_index = (int)(ret_data[41] >> 2 & 63);
                        if (pinout.pt_index == 63) pinout.pt_index = -1;
                    }
                    else pinout.pt_index = -1;
                    
                    // In that middle layout the RMS threshold follows at byte 42.
                    ftmp = BitConverter.ToSingle(ret_data, 42);
                    pinout.ampl.limiter.thRMS = ftmp;
                }
                else
                {
                    // In the HLMSG layout, bit 7 of byte 14 gates a 16-bit index at byte 49. The
                    // RMS threshold at byte 51 is sent only from RMSTH_inHWLIM.
                    if ((ret_data[14] >> 7 & 1) == 1)
                        pinout.pt_index = (int)BitConverter.ToInt16(ret_data, 49);
                    else pinout.pt_index = -1;


                    if (rev >= CommonDef.GetFWRevChange(RevChange.RMSTH_inHWLIM))
                    {
                        ftmp = BitConverter.ToSingle(ret_data, 51);
                        pinout.ampl.limiter.thRMS = ftmp;
                    }
                }

                // thRMS and the gains are not passed to CheckDoubleData. attack_time is checked
                // only when the frame carried it.
                CheckDoubleData(ref pinout.ampl.limiter.thPeak, 0, DevOpcode.PINOUT_GET_DATA);
                CheckDoubleData(ref pinout.ampl.limiter.release_time, 0, DevOpcode.PINOUT_GET_DATA);
                CheckDoubleData(ref pinout.ampl.limiter.lookahead_time, 0, DevOpcode.PINOUT_GET_DATA);
                if (rev >= CommonDef.GetFWRevChange(RevChange.ATTACKTIME))
                    CheckDoubleData(ref pinout.ampl.limiter.attack_time, 0, DevOpcode.PINOUT_GET_DATA);
                else pinout.ampl.limiter.attack_time = pinout.ampl.limiter.lookahead_time;
            }

            return err;
        }

        /// <summary>
        /// Decodes one page of input-module configuration. For each local channel on page iPg it
        /// reads the mute bit, the mixer inputs feeding that channel and, from MIXOVER, the
        /// crossover inputs. The global channel is j = i + iPg * NUMCHDSP_MAX; if NUMCHDSP_MAX were
        /// 8, local channel 3 of page 1 would be channel 11.
        /// </summary>
        public static ErrorLog Parse_GetInModuleConfFromDSP(uint rev, int iPg, byte[] ret_data, int len, GenericModuleParam[] param, MixerMap[] mixermap, MixerMap[] xomap)
        {
            ErrorLog err = ErrorLog.SUCCESS;
            
            if (ret_data[0] != (byte)DevOpcode.INMOD_ACK_CONF)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else
            {
                for (int i = 0; i < CommonDef.NUMCHDSP_MAX; i++)
                {
                    int j = i + iPg * CommonDef.NUMCHDSP_MAX;
                    // Stops at the end of param, so the last page may hold fewer than NUMCHDSP_MAX
                    // channels.
                    if (j >= param.Length) break;

                    // Bit i of byte 2 is the mute flag of local channel i.
                    param[j].bMute = (ret_data[2] >> i & 1) == 1;

                    // The channel limit depends on revision: 8 before _16CHANNEL, 16 before
                    // _32CHANNEL and 32 from then on. It caps how many mixer and crossover bits
                    // are read.
                    int maxchnum = 32;
                    if (rev < CommonDef.GetFWRevChange(RevChange._32CHANNEL)) maxchnum = 16;
                    if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) maxchnum = 8;

                    // A null mixer map entry reads no bits. Bits are laid out in blocks of
                    // NUMCHDSP_MAX bytes from byte 3, with one byte per local channel and one bit
                    // per input. Input k of channel i is bit k % NUMCHDSP_MAX of byte 3 + (k /
                    // NUMCHDSP_MAX) * NUMCHDSP_MAX + i.
                    int sizemix = (mixermap[j] != null) ? Math.Min(maxchnum, mixermap[j].input.Length) : 0;
                    for (int k = 0; k < sizemix; k++)
                    {
                        int m = k / CommonDef.NUMCHDSP_MAX;
                        int n = k % CommonDef.NUMCHDSP_MAX;
                        mixermap[j].input[k] = ((ret_data[(3 + m * CommonDef.NUMCHDSP_MAX) + i] >> n) & 1) == 1;
                    }



                    // Crossover bits use the same block layout from byte 35 but are transposed
                    // into xomap[k].input[j]. Each call therefore updates column j of every
                    // crossover map, and null entries are skipped.
                    if (rev >= CommonDef.GetFWRevChange(RevChange.MIXOVER))
                    {
                        sizemix = Math.Min(maxchnum, xomap.Length);
                        for (int k = 0; k < sizemix; k++)
                        {
                            int m = k / CommonDef.NUMCHDSP_MAX;
                            int n = k % CommonDef.NUMCHDSP_MAX;
                            if (xomap[k] != null) xomap[k].input[j] = ((ret_data[(35 + m * CommonDef.NUMCHDSP_MAX) + i] >> n) & 1) == 1;
                        }
                    }
                }
            }
            
            return err;
        }

        /// <summary>
        /// Decodes one page of output-module configuration into mute flags, optional solo flags and
        /// two crossover outputs per channel. It uses the same page-to-channel mapping as the input
        /// parser, and each tmp_XOoutmap[j] needs at least two slots.
        /// </summary>
        public static ErrorLog Parse_GetOutModuleConfigFromDSP(uint rev, int iPg, byte[] ret_data, int len, GenericModuleParam[] param, bool[] bSolo, int[][] tmp_XOoutmap)
        {
            ErrorLog err = ErrorLog.SUCCESS;

            if (ret_data[0] != (byte)DevOpcode.OUTMOD_ACK_CONF)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else
            {
                for (int i = 0; i < CommonDef.NUMCHDSP_MAX; i++)
                {
                    int j = iPg * CommonDef.NUMCHDSP_MAX + i;
                    if (j >= param.Length) break;

                    param[j].bMute = (ret_data[2] >> i & 1) == 1;
                    // Solo bits in byte 19 are read only from CHANNELSOLO_ONDSP up to but not
                    // including MATRIX_MOD, and only when bSolo is supplied.
                    if (bSolo != null && rev >= CommonDef.GetFWRevChange(RevChange.CHANNELSOLO_ONDSP) && rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                    {
                        bSolo[j] = (ret_data[19] >> i & 1) == 1;
                    }

                    byte bVoid;
                    // Before _16CHANNEL both crossover outputs are packed as nibbles in byte 3+i,
                    // low nibble first, so 0x52 gives 2 and 5. Later revisions send six-bit values
                    // in bytes 3+i and 11+i.
                    if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                    {
                        tmp_XOoutmap[j][0] = (int)ret_data[3 + i] & 0xF;
                        tmp_XOoutmap[j][1] = (int)ret_data[3 + i] >> 4 & 0xF;
                        bVoid = 0xF; // <- meaning void
                    }
                    else
                    {
                        tmp_XOoutmap[j][0] = (int)ret_data[3 + i] & 0x3F;
                        tmp_XOoutmap[j][1] = (int)ret_data[11 + i] & 0x3F;
                        bVoid = 0x3F; // <- meaning void
                    }

                    // The all-ones code of the layout, 0xF or 0x3F, is turned into -1 for no
                    // output.
                    if (tmp_XOoutmap[j][0] == bVoid)
                    {
                        tmp_XOoutmap[j][0] = -1;
                    }
                    if (tmp_XOoutmap[j][1] == bVoid) tmp_XOoutmap[j][1] = -1;
                }
            }

            return err;
        }

        /// <summary>
        /// Reads NUMDEVGROUP_MAX group slots, so IDs and Labels must each hold at least that many
        /// entries. ID i is byte 1+i, with 0xff stored as -1. Label i is the DSPNAME_MAXLEN-byte
        /// field at 9 + i * DSPNAME_MAXLEN.
        /// </summary>
        public static ErrorLog Parse_GetGroupList(byte[] ret_data, int len, int[] IDs, string[] Labels)
        {
            ErrorLog err = ErrorLog.SUCCESS;

            if (ret_data[0] != (byte)DevOpcode.GROUP_ACK_DEVLIST)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else
            {
                for (int i = 0; i < CommonDef.NUMDEVGROUP_MAX; i++)
                {
                    IDs[i] = (int)ret_data[1 + i];
                    if (IDs[i] == 0xff) IDs[i] = -1;

                    // Applies the same zero-terminated label decoding as the pin parsers to each
                    // slot.
                    char[] tmpLabel = new char[CommonDef.DSPNAME_MAXLEN + 1];
                    for (int j = 0; j < CommonDef.DSPNAME_MAXLEN; j++)
                    {
                        tmpLabel[j] = (char)ret_data[9 + i * CommonDef.DSPNAME_MAXLEN + j];
                        if (tmpLabel[j] == '\0')
                        {
                            break;
                        }
                    }
                    Labels[i] = new string(tmpLabel);
                    Labels[i] = Labels[i].Trim('\0');
                }
            }

            return err;
        }

        /// <summary>
        /// Accepts only a secondary acknowledgement whose sub-opcode in byte 1 is
        /// SECURITY_ACK_BLUETOOTH. A null param still yields SUCCESS with nothing written.
        /// </summary>
        public static ErrorLog Parse_GetBluetoothParams(uint rev, byte[] ret_data, int len, ref BluetoothInfo param)
        {
            ErrorLog err = ErrorLog.SUCCESS;

            if (ret_data[0] != (byte)DevOpcode.SECONDARY_MSG_ACK)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else if (ret_data[1] != (byte)DevOpcode.SECURITY_ACK_BLUETOOTH)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else
            {
                if (param != null)
                {
                    // The PIN code is an unsigned 16-bit value, so it ranges from 0 to 65535.
                    ushort pin = BitConverter.ToUInt16(ret_data, 2);
                    param.pincode = (int)pin;

                    // The enable and auto-visible bits in byte 4 exist only from BLUETOOTHPARAMS;
                    // older revisions keep the previous values.
                    if (rev >= CommonDef.GetFWRevChange(RevChange.BLUETOOTHPARAMS))
                    {
                        param.bEnable = (ret_data[4] & 1) == 1;
                        param.bAutoVisible = (ret_data[4] >> 1 & 1) == 1;
                    }
                }
            }

            return err;
        }

        /// <summary>
        /// Decodes a preset entry: label, empty flag, id and wizard-valid flag for every revision.
        /// For pre-HLMSG firmware it also decodes the routing of page iPg into info.map, with n
        /// bounding every channel index used in info.map.
        /// </summary>
        public static ErrorLog Parse_GetPresetInfo(uint rev, int iPg, int n, byte[] ret_data, int len, ref PresetInfo info)
        {
            ErrorLog err = ErrorLog.SUCCESS;

            if (ret_data[0] != (byte)DevOpcode.PRESET_ACK_DATA)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else
            {
                char[] tmpLabel = new char[CommonDef.DSPNAME_MAXLEN + 1];
                for (int i = 0; i < CommonDef.DSPNAME_MAXLEN; i++)
                {
                    tmpLabel[i] = (char)ret_data[i + 1];
                    if (tmpLabel[i] == '\0')
                    {
                        break;
                    }
                }
                info.label = new string(tmpLabel);
                info.label = info.label.Trim('\0');

                // Bit 0 of byte 13 is the empty flag, and the id is a 32-bit value at byte 14.
                info.bEmpty = (ret_data[13] & 1) == 1;
                info.id = BitConverter.ToUInt32(ret_data, 14);

                // The wizard-valid bit is carried only between WIZARDVALIDFLAG and MATRIX_MOD;
                // outside that window the data is treated as valid.
                if (rev >= CommonDef.GetFWRevChange(RevChange.WIZARDVALIDFLAG) && rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                    info.IsWizardDataValid = (ret_data[13] >> 2 & 1) == 1;
                else
                    info.IsWizardDataValid = true;

                // From HLMSG the frame carries no routing, so info.map stays as it was.
                if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                {
                    for (int i = 0; i < CommonDef.NUMCHDSP_MAX; i++)
                    {
                        int j = i + iPg * CommonDef.NUMCHDSP_MAX;
                        
                        // In the pre-_16CHANNEL layout, the eight mixer inputs of channel j are
                        // the bits of byte 18+i. Its crossover source is the nibble at byte 26 +
                        // i/2, shifted by 4*(i%2); for i = 3 that is the high nibble of byte 27.
                        // 0xF means none.
                        if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                        {
                            if (j < n)
                            {
                                for (int k = 0; k < 8; k++) info.map[j].mixer.input[k] = ((ret_data[18 + i] >> k & 1) == 1);
                            }
                            int np = i / 2;
                            int qp = i % 2;
                            int chxo = (ret_data[26 + np] >> (4 * qp) & 0xF);
                            // The crossover named by the nibble gets output flag i set, indexed by
                            // the local channel in this layout. Flags are only set here, not
                            // cleared.
                            if (chxo >= 0 && chxo != 0xF && chxo < n) info.map[chxo].xo_out.output[i] = true;
                        }
                        else
                        {
                            if (j < n)
                            {
                                // The newer layout sends up to 16 mixer bits per channel in the
                                // block layout from byte 18. The crossover source is a six-bit
                                // value at byte 50+i, with 0x3F as none, and the output is flagged
                                // by global channel j.
                                int sizemix = Math.Min(16, info.map[j].mixer.input.Length);
                                for (int k = 0; k < sizemix; k++)
                                {
                                    int m = k / CommonDef.NUMCHDSP_MAX;
                                    int q = k % CommonDef.NUMCHDSP_MAX;
                                    info.map[j].mixer.input[k] = ((ret_data[(18 + m * CommonDef.NUMCHDSP_MAX) + i] >> q) & 1) == 1;
                                }
                                
                                int chxo = ret_data[(50 + i)] & 0x3F;
                                if (chxo >= 0 && chxo != 0x3F && chxo < n) info.map[chxo].xo_out.output[j] = true;

                                // From MIXOVER the crossover inputs are read transposed from byte
                                // 58, one bit per map entry k. Entries whose input array is too
                                // short for j are skipped.
                                if (rev >= CommonDef.GetFWRevChange(RevChange.MIXOVER))
                                {
                                    for (int k = 0; k < n; k++)
                                    {
                                        int m = k / CommonDef.NUMCHDSP_MAX;
                                        int q = k % CommonDef.NUMCHDSP_MAX;
                                        if (j < info.map[k].xo_in.input.Length)
                                            info.map[k].xo_in.input[j] = ((ret_data[(58 + m * CommonDef.NUMCHDSP_MAX) + i] >> q) & 1) == 1;
                                    }
                                }

                                // From MATRIX_MOD the split value is the low six bits of byte 90 +
                                // j.
                                if (rev >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                                {
                                    if (j < info.map.Length) info.map[j].pinout_split = ret_data[90 + j] & 0x3F;
                                }
                            }
                        }
                    }
                }
            }

            return err;
        }

        /// <summary>
        /// Reads up to 32 source flags and labels, so label needs at least as many entries as are
        /// read. Flag i is bit i % NUMCHDSP_MAX of byte 2 + i / NUMCHDSP_MAX. Label i is the
        /// DSPNAME_MAXLEN-byte field at 6 + i * DSPNAME_MAXLEN.
        /// </summary>
        public static ErrorLog Parse_GetSourcesSettings(byte[] ret_data, int len, bool[] flag, string[] label)
        {
            ErrorLog err = ErrorLog.SUCCESS;

            if (ret_data[0] != (byte)DevOpcode.SECONDARY_MSG_ACK)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else if (ret_data[1] != (byte)DevOpcode.SOURCE_ACK_PARAMS)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else
            {
                int n = Math.Min(flag.Length, 32);

                for (int i = 0; i < n; i++)
                {
                    int p = i / CommonDef.NUMCHDSP_MAX;
                    int q = i % CommonDef.NUMCHDSP_MAX;
                    flag[i] = ((ret_data[2 + p] >> q & 1) == 1);

                    char[] tmpName = new char[CommonDef.DSPNAME_MAXLEN+1];
                    for (int k = 0; k < CommonDef.DSPNAME_MAXLEN; k++)
                    {
                        tmpName[k] = (char)ret_data[6 + i * CommonDef.DSPNAME_MAXLEN + k];
                        if (tmpName[k] == '\0')
                        {
                            break;
                        }
                    }
                    label[i] = new string(tmpName);
                    label[i] = label[i].Trim('\0');
                }
            }

            return err;
        }

        /// <summary>
        /// Decodes an amplifier configuration frame in one of two layouts, chosen by HLMSG. The
        /// older layout adds fields step by step behind revision checks.
        /// </summary>
        public static ErrorLog Parse_GetPinAmpliConfig(uint rev, byte[] ret_data, int len, ref PinAmpliConfig param)
        {
            ErrorLog err = ErrorLog.SUCCESS;

            if (ret_data[0] != (byte)DevOpcode.PINOUT_ACK_AMPLICONFIG)
            {
                err = ErrorLog.MESSAGE_DIFFERENT;
            }
            else
            {
                float fv;
                short ch;

                if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                {
                    // Negative gain floats are clamped to 0, and 1e-10 is added before the log. A
                    // zero gain therefore becomes 20 * log10(1e-10) = -200 dB instead of negative
                    // infinity.
                    fv = Math.Max(0f, BitConverter.ToSingle(ret_data, 1));
                    param.gain = 20d * Math.Log10((double)fv + 1e-10);
                    if (rev >= CommonDef.GetFWRevChange(RevChange.AMPLAVAILABLELIST))
                    {
                        fv = BitConverter.ToSingle(ret_data, 5);
                        param.maxvolt = fv;
                    }

                    if (rev >= CommonDef.GetFWRevChange(RevChange.NEW_AMPLIMANAGER))
                    {
                        // In the older layout, mode and resistance use 0xFF for unset and the
                        // channel indices use 0x3F in the low six bits. Each of these is stored as
                        // -1.
                        param.mode = (int)ret_data[9];
                        if (param.mode == 0xFF) param.mode = -1;

                        param.resistance = (int)ret_data[10];
                        if (param.resistance == 0xFF) param.resistance = -1;

                        param.enable_ch = ret_data[11] & 0x3F;
                        if (param.enable_ch == 0x3F) param.enable_ch = -1;

                        param.powerdown_ch = ret_data[12] & 0x3F;
                        if (param.powerdown_ch == 0x3F) param.powerdown_ch = -1;

                        param.powermute_ch = ret_data[13] & 0x3F;
                        if (param.powermute_ch == 0x3F) param.powermute_ch = -1;

                        param.overcurr_ch = ret_data[14] & 0x3F;
                        if (param.overcurr_ch == 0x3F) param.overcurr_ch = -1;

                        param.overtemp_ch = ret_data[15] & 0x3F;
                        if (param.overtemp_ch == 0x3F) param.overtemp_ch = -1;

                        param.protection_ch = ret_data[16] & 0x3F;
                        if (param.protection_ch == 0x3F) param.protection_ch = -1;

                        param.clip_ch = ret_data[17] & 0x3F;
                        if (param.clip_ch == 0x3F) param.clip_ch = -1;

                        param.temp_ch = ret_data[18] & 0x3F;
                        if (param.temp_ch == 0x3F) param.temp_ch = -1;

                        // Byte 18 is shared: its low six bits hold temp_ch, and bits 6 and 7 hold
                        // bRealA and bRealV.
                        param.bRealA = (ret_data[18] >> 6 & 1) == 1;
                        param.bRealV = (ret_data[18] >> 7 & 1) == 1;

                        // The 49 unsigned shorts occupy bytes 19 to 116, ending just before the
                        // impedance value at byte 117.
                        Array.Clear(param.available_ampli.list, 0, 49);
                        for (int i = 0; i < 49; i++)
                        {
                            ushort tmpU = BitConverter.ToUInt16(ret_data, 19 + 2 * i);
                            param.available_ampli.list[i] = tmpU;
                        }

                        // bEmptyAmpli is inverted: it is true when bit 6 of byte 17 is clear. Byte
                        // 17 also carries clip_ch in its low six bits.
                        param.available_ampli.bEmptyAmpli = (ret_data[17] >> 6 & 1) == 0;
                        param.available_ampli.bFixedAmpli = (ret_data[17] >> 7 & 1) == 1;
                    }

                    // Bit 6 of bytes 11 to 13 carries the enable, powerdown and powermute flags,
                    // next to the channel indices in the low six bits of the same bytes.
                    if (rev >= CommonDef.GetFWRevChange(RevChange.AMPLIENABLE_osLV))
                    {
                        param.enable = (ret_data[11] >> 6 & 1) == 1;
                        param.powerdown = (ret_data[12] >> 6 & 1) == 1;
                        param.powermute = (ret_data[13] >> 6 & 1) == 1;
                    }

                    if (rev >= CommonDef.GetFWRevChange(RevChange.AMPLIENABLE_osLV))
                    {
                        // Impedance is sent in tenths, so 85 gives 8.5, and a zero value falls
                        // back to 20.0.
                        ch = BitConverter.ToInt16(ret_data, 117);
                        if (ch == 0)
                            param.impedance = 20.0;
                        else
                            param.impedance = ((double)ch) / 10;
                    }
                }
                else
                {
                    // In the HLMSG layout, byte 25 packs powermute, enable and powerdown in bits 0
                    // to 2, bRealA and bRealV in bits 4 and 5, and the available-amplifier flags
                    // in bits 6 and 7.
                    fv = Math.Max(0f, BitConverter.ToSingle(ret_data, 13));
                    param.gain = 20d * Math.Log10((double)fv + 1e-10);

                    fv = BitConverter.ToSingle(ret_data, 17);
                    param.maxvolt = fv;

                    param.mode = (int)ret_data[21];
                    if (param.mode == 0xFF) param.mode = -1;

                    param.resistance = (int)ret_data[22];
                    if (param.resistance == 0xFF) param.resistance = -1;

                    ch = BitConverter.ToInt16(ret_data, 23);
                    if (ch == 0)
                        param.impedance = 20.0;
                    else
                        param.impedance = ((double)ch) / 10;
                    
                    param.powermute = (ret_data[25] & 1) == 1;
                    param.enable = (ret_data[25] >> 1 & 1) == 1;
                    param.powerdown = (ret_data[25] >> 2 & 1) == 1;
                    param.available_ampli.bEmptyAmpli = (ret_data[25] >> 6 & 1) == 0;
                    param.available_ampli.bFixedAmpli = (ret_data[25] >> 7 & 1) == 1;

                    param.bRealA = (ret_data[25] >> 4 & 1) == 1;
                    param.bRealV = (ret_data[25] >> 5 & 1) == 1;

                    // Channel indices here are signed 16-bit values at bytes 26 to 41, stored as
                    // sent with no sentinel conversion.
                    param.enable_ch = BitConverter.ToInt16(ret_data, 26);
                    param.powerdown_ch = BitConverter.ToInt16(ret_data, 28);
                    param.powermute_ch = BitConverter.ToInt16(ret_data, 30);
                    param.overcurr_ch = BitConverter.ToInt16(ret_data, 32);
                    param.overtemp_ch = BitConverter.ToInt16(ret_data, 34);
                    param.protection_ch = BitConverter.ToInt16(ret_data, 36);
                    param.clip_ch = BitConverter.ToInt16(ret_data, 38);
                    param.temp_ch = BitConverter.ToInt16(ret_data, 40);

                    // The 49-entry list follows at bytes 42 to 139.
                    Array.Clear(param.available_ampli.list, 0, 49);
                    for (int i = 0; i < 49; i++)
                    {
                        ushort us = BitConverter.ToUInt16(ret_data, 42 + 2 * i);
                        param.available_ampli.list[i] = us;
                    }
                }
            }

            return err;
        }
    #endregion
    }
}
