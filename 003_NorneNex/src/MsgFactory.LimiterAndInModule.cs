/*
 * Builds the byte command buffers sent to a DSP device for FIR, IIR, limiter, audio-settings and
 * input-module configuration. Each builder allocates a zero-filled send_data and puts an opcode in
 * byte 0. It packs flags into bit fields with +=, which acts as OR only while the added bits do
 * not overlap. Floats and integers are copied in BitConverter host byte order, and the send length
 * and expected acknowledge length come back through ref parameters. Firmware revision is compared
 * with CommonDef.GetFWRevChange thresholds to pick the buffer length and which fields are written;
 * the methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    //********************************************************************************************

    public partial class MsgFactory
    {
        /// <summary>
        /// Builds one packet of a custom FIR filter: a 16-byte header followed by up to FIRPKG_LEN
        /// taps as 4-byte floats. A filter with more taps than one packet holds needs several calls
        /// with iPkg counting up from 0 and bLast set on the final one. The header with channel,
        /// flags, decimation and tap count is repeated in every packet.
        /// </summary>
        public static ErrorLog Create_SendFIRCustom_HL(UInt32 rev, int idMsg, bool bPerceptBlock, int dir, int iCh, int iPg, int iPkg, bool bLast, FIRChannelParams param,
                                                      ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // num of taps
            int taps = (int)Math.Ceiling((double)param.custom.len / (double)(int)param.custom.decf) - 1;
            // ntaps is the decimated tap count, ceil(len / decf), and taps is one less. E.g. len
            // 1000 with a decf whose integer value is 4 gives ntaps 250 and taps 249.
            int ntaps = taps + 1;


            // packets of taps
            int len_pkg = Math.Min(CommonDef.FIRPKG_LEN, ntaps - iPkg * CommonDef.FIRPKG_LEN);

            // The last packet carries only the remaining taps: if FIRPKG_LEN were 64, ntaps 250
            // and iPkg 3 give len_pkg 250 - 192 = 58 and len_send 16 + 58 * 4 = 248.
            len_send = 16 + len_pkg * 4;
            // The acknowledge length is the high-level one regardless of protocol, unlike the
            // other builders here, which choose by protocol.
            len_rcvd = LenRcvd.MISC_SEND_ACKOK_HL;

            // prepare message
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IOMOD_SET_FIRCUSTOM;

            // message id
            byte[] id = BitConverter.GetBytes(idMsg);
            // Bytes 2-5 hold the message id; bytes 1 and 8-10 are never written and stay zero.
            Array.Copy(id, 0, send_data, 2, 4);

            // offset
            send_data[6] = (byte)(iPg);

            // mask of affected channels
            send_data[7] = (byte)(1 << iCh);


            // packet id
            send_data[11] = (byte)(iPkg & 31);
            // Byte 11 holds the packet index modulo 32 in bits 0-4, with bit 7 set when dir is 0,
            // so packet 33 encodes the same index as packet 1. Byte 12 then gets the last-packet
            // flag in bit 0 and, from PERCEPTBLOCKwFIR on, the perceptual block flag in bit 7.
            send_data[11] += (byte)((dir == 0) ? 128 : 0);

            // last packet flag
            send_data[12] += (byte)((bLast == true) ? 1 : 0);

            // perceptual block flag
            if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                send_data[12] += (byte)((bPerceptBlock == true) ? 128 : 0);

            // detection reset flag, enable flag, decimation
            send_data[13] += (byte)(((param.bUseCustom == true ? 2 : 1) & 3) << 3);


            // Bits 3-4 of byte 13 were just set to 2 for custom taps or 1 otherwise. Bit 5 is
            // added only for newer firmware and only when the file name equals that exact string.
            if (rev >= CommonDef.GetFWRevChange(RevChange.SWFLAGinFIRCUSTOM))
            {
                if (param.custom.file_name == "Percept Filter")
                    send_data[13] += 32;
            }

            // decimation
            var decimation = (param.custom.original_decf == FIRFilterDec._X1) ? param.custom.decf : param.custom.original_decf;
            // The decimation code goes into bits 0-2 of byte 13, with X1..X16 mapping to 0..4.
            // original_decf is used unless it is X1, in which case decf is used; any other value
            // adds nothing, which encodes the same as X1.
            switch (decimation)
            {
                case FIRFilterDec._X1: send_data[13] += (byte)0; break;
                case FIRFilterDec._X2: send_data[13] += (byte)1; break;
                case FIRFilterDec._X4: send_data[13] += (byte)2; break;
                case FIRFilterDec._X8: send_data[13] += (byte)3; break;
                case FIRFilterDec._X16: send_data[13] += (byte)4; break;
                default: break;
            }

            // length
            send_data[14] = (byte)((taps - 1 & 0x0F00) >> 8);
            // Bytes 14-15 carry taps - 1 as a 12-bit value, high nibble in byte 14 and low byte in
            // byte 15. Subtraction binds tighter than &, so the mask applies to taps - 1: with
            // taps 249, the value 248 gives 0x00 and 0xF8.
            send_data[15] = (byte)(taps - 1 & 0x0FF);

            // payload
            float tap;
            for (int lp = 0; lp < len_pkg; lp++)
            {
                // Taps are read from taps_dec at the packet's global offset, so taps_dec must hold
                // at least iPkg * FIRPKG_LEN + len_pkg entries. Entry lp lands at bytes 16 + 4 *
                // lp to 19 + 4 * lp.
                tap = param.custom.taps_dec[iPkg * CommonDef.FIRPKG_LEN + lp];
                id = BitConverter.GetBytes(tap);
                Array.Copy(id, 0, send_data, 16 + lp * 4, 4);
            }


            return ErrorLog.Success;
        }

                                                      

        /// <summary>
        /// Builds the global audio-data settings message, whose length grows with firmware. It is 3
        /// bytes before SOURCESnMORE, 15 bytes before STANDBY_PARAMS, and otherwise
        /// LenSend.DEVINFO_SET_AUDIODATA. Later fields are written only for revisions that include
        /// them, and thresholds given in dB are sent as linear gain.
        /// </summary>
        public static ErrorLog Create_SendAudioSettings(ProtocolTypeMan protocol, UInt32 rev, bool bUnderTest, AudioDataSettings info, bool bFIRAlign, bool bLIMAlign, bool bHWLIMAlign, SourceGeneralSettings source_settings,
                                                        ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVINFO_SET_AUDIODATA;
            // HL20 expects the high-level acknowledge length; any other protocol expects the short
            // one.
            len_rcvd = (protocol == ProtocolTypeMan.HL20) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if(rev < CommonDef.GetFWRevChange(RevChange.SOURCESnMORE))
                len_send = 3;
            else if (rev < CommonDef.GetFWRevChange(RevChange.STANDBY_PARAMS))
                len_send = 15;            


            send_data = new byte[len_send];
            send_data[0] = DevOpcode.DEVINFO_SET_AUDIODATA;

            // byte2
            send_data[1] = (byte)((int)info.SampleRate & 7);
            // Byte 1 holds the sample rate code in bits 0-2 and the frame size code in bits 3-7;
            // higher bits of either value are masked away.
            send_data[1] += (byte)(((int)info.FrameSize & 31) << 3);

            // byte3
            send_data[2] = (byte)((bLIMAlign ? 1 : 0) << 1);
            // Byte 2 bits 1, 2 and 3 are the limiter, FIR and hardware-limiter align flags; bits 0
            // and 4 are not set anywhere in this method.
            send_data[2] += (byte)((bFIRAlign ? 1 : 0) << 2);
            send_data[2] += (byte)((bHWLIMAlign ? 1 : 0) << 3);

            if (rev >= CommonDef.GetFWRevChange(RevChange.MICFRONTREAR))
            {
                // Bit 6 is mic front and bit 7 Dante sample rate. Byte 27 bit 0 carries the
                // under-test flag, and bit 1 of the same byte is added later for amplifier
                // standby.
                send_data[2] += (byte)((info.bMicFront ? 1 : 0) << 6);
                send_data[2] += (byte)((info.bSRDante ? 1 : 0) << 7);
                send_data[27] = (byte)(bUnderTest ? 1 : 0);
            }

            if (rev >= CommonDef.GetFWRevChange(RevChange.STANDBY_PARAMS))
            {
                // Bit 5 of byte 2 is the standby enable.
                send_data[2] += (byte)((info.standby.bEnable ? 1 : 0) << 5);
            }

            // source settings
            if (rev >= CommonDef.GetFWRevChange(RevChange.SOURCESnMORE) && source_settings != null)
            {
                // Attack and release are divided by 1000 before conversion, so 5 becomes 0.005f,
                // and stored at bytes 3-6 and 7-10. A null source_settings skips the block and
                // leaves these bytes zero.
                float flt_mS = (float)(source_settings.attack / 1000.0);
                byte[] flt_bytes = BitConverter.GetBytes(flt_mS);
                Array.Copy(flt_bytes, 0, send_data, 3, 4);

                flt_mS = (float)(source_settings.release / 1000.0);
                flt_bytes = BitConverter.GetBytes(flt_mS);
                Array.Copy(flt_bytes, 0, send_data, 7, 4);

                // Converts dB to linear amplitude as 10^(dB/20), so -20 dB becomes 0.1f and 0 dB
                // becomes 1.0f; stored at bytes 11-14.
                flt_mS = (float)Math.Pow(10, source_settings.threshold / 20.0);
                flt_bytes = BitConverter.GetBytes(flt_mS);
                Array.Copy(flt_bytes, 0, send_data, 11, 4);
            }

                        
            // standby
            if (rev >= CommonDef.GetFWRevChange(RevChange.STANDBY_PARAMS))
            {
                // Standby times are sent unscaled at bytes 15-18 and 19-22, and the standby
                // threshold is converted to linear at 23-26.
                float flt_mS = (float)info.standby.tostandby_time;
                byte[] flt_bytes = BitConverter.GetBytes(flt_mS);
                Array.Copy(flt_bytes, 0, send_data, 15, 4);

                flt_mS = (float)info.standby.wakeup_time;
                flt_bytes = BitConverter.GetBytes(flt_mS);
                Array.Copy(flt_bytes, 0, send_data, 19, 4);

                flt_mS = (float)Math.Pow(10, info.standby.threshold / 20.0);
                flt_bytes = BitConverter.GetBytes(flt_mS);
                Array.Copy(flt_bytes, 0, send_data, 23, 4);
            }

                                       
            // amplifier standby
            if (rev >= CommonDef.GetFWRevChange(RevChange.AMPLISTANDBY))
            {
                // Amplifier standby mirrors the standby block: enable in bit 1 of byte 27, times
                // at 28-31 and 32-35, and linear threshold at 36-39.
                send_data[27] += (byte)((info.amplistandby.bEnable ? 1 : 0) << 1);

                float flt_mS = (float)info.amplistandby.tostandby_time;
                byte[] flt_bytes = BitConverter.GetBytes(flt_mS);
                Array.Copy(flt_bytes, 0, send_data, 28, 4);

                flt_mS = (float)info.amplistandby.wakeup_time;
                flt_bytes = BitConverter.GetBytes(flt_mS);
                Array.Copy(flt_bytes, 0, send_data, 32, 4);

                flt_mS = (float)Math.Pow(10, info.amplistandby.threshold / 20.0);
                flt_bytes = BitConverter.GetBytes(flt_mS);
                Array.Copy(flt_bytes, 0, send_data, 36, 4);
            }

            // wake up threshold            
            if (rev >= CommonDef.GetFWRevChange(RevChange.WAKEUP_THRE))
            {
                // The cast keeps only the low 8 bits of the wake-up threshold.
                send_data[40] = (byte) info.standby.wakeup_thre;
            }            


            

            return ErrorLog.Success;
        }

        /// <summary>
        /// Builds the single-band limiter message for one channel. Peak threshold, release,
        /// lookahead and RMS threshold are sent as floats, plus attack time from the ATTACKTIME
        /// revision on. Older firmware gets an 18-byte message that ends after the RMS threshold.
        /// </summary>
        public static ErrorLog Create_SendSingleLimiter(ProtocolTypeMan protocol, UInt32 rev, int ch, LimiterChannelParams param,
                                                        ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.OUTMOD_SET_LIMITER;
            len_rcvd = (protocol == ProtocolTypeMan.HL20) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.ATTACKTIME))
                len_send = 18;
            
            

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.OUTMOD_SET_LIMITER;

            // channel
            send_data[1] = (byte)((ch & 15));

            // threshold
            float peak_thre = (float)Math.Pow(10, param.thPeak / 20.0);
            // The channel sits in bits 0-3 of byte 1, so channel 17 would be sent as 1. The peak
            // threshold is converted from dB to linear at bytes 2-5, e.g. -6 dB to about 0.501.
            byte[] id = BitConverter.GetBytes(peak_thre);
            Array.Copy(id, 0, send_data, 2, 4);

            // release time
            float release = (float)param.release_time;
            // Release (bytes 6-9) and lookahead (bytes 10-13) are sent as given, without unit
            // conversion.
            byte[] rls = BitConverter.GetBytes(release);
            Array.Copy(rls, 0, send_data, 6, 4);

            // lookahead time
            float lookahead = (float)param.lookahead_time;
            byte[] look = BitConverter.GetBytes(lookahead);
            Array.Copy(look, 0, send_data, 10, 4);

            // rms threshold
            float rms_thre = (float)Math.Pow(10, param.thRMS / 20.0);
            // The RMS threshold is also converted from dB to linear, at bytes 14-17.
            byte[] rms = BitConverter.GetBytes(rms_thre);
            Array.Copy(rms, 0, send_data, 14, 4);           

            // attack time
            if (rev >= CommonDef.GetFWRevChange(RevChange.ATTACKTIME))
            {
                // Bytes 18-21 exist only in the longer message, so the revision check guards the
                // write.
                float attack = (float)param.attack_time;
                byte[] atk = BitConverter.GetBytes(attack);
                Array.Copy(atk, 0, send_data, 18, 4);
            }


            return ErrorLog.Success;
        }

        /// <summary>
        /// Builds the settings for one band of a multiband limiter, applied to each channel whose
        /// vch flag is true. Only the band selected by iBand is sent. Lookahead is taken from param
        /// rather than from the band.
        /// </summary>
        public static ErrorLog Create_SendMultiLimiter(ProtocolTypeMan protocol,
                                                       bool[] vch, int lench,
                                                       int iBand,
                                                       LimiterMultibandChannelParams param,
                                                        ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.OUTMOD_SET_LIMITERMULTI ;
            len_rcvd = (protocol == ProtocolTypeMan.HL20) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.OUTMOD_SET_LIMITERMULTI;

            // channel
            send_data[1] = 0;
            // Byte 1 is a channel mask for at most the first 8 channels, and lench must not exceed
            // vch.Length; channels 0 and 2 selected give 0x05.
            int lp_len = Math.Min(lench, 8);
            for (int lp_ch = 0; lp_ch < lp_len; lp_ch++)
                send_data[1] += (byte)(((((vch[lp_ch]) ? 1 : 0) & 1) << lp_ch));

            // band
            send_data[2] = (byte)((iBand & 7));

            // band
            send_data[2] += (byte)(((param.band[iBand].bEnable ? 1 : 0) & 1) << 3);

            // shape
            switch (param.band[iBand].shape)
            {
                // Byte 2 holds the band index in bits 0-2, enable in bit 3 and shape in bits 4-5.
                // Shapes other than the four listed leave bits 4-5 at zero, encoded like lowpass.
                // param.band is indexed with the full iBand; only the byte field is masked.
                case FilterShape.LOWPASS: send_data[2] += (byte)(0); break;
                case FilterShape.HIGHPASS: send_data[2] += (byte)(1 << 4); break;
                case FilterShape.BANDPASS: send_data[2] += (byte)(2 << 4); break;                
                case FilterShape.BANDREJECT: send_data[2] += (byte)(3 << 4); break;
                default: send_data[2] += 0; break;
            }            

            // threshold
            float peak_thre = (float)Math.Pow(10, param.band[iBand].threshold / 20.0);
            // The threshold is converted from dB to linear at bytes 3-6; release, attack,
            // frequency and Q follow unscaled at 7, 11, 15 and 19.
            byte[] id = BitConverter.GetBytes(peak_thre);
            Array.Copy(id, 0, send_data, 3, 4);

            // release time
            float release = (float)param.band[iBand].release_time;
            byte[] rls = BitConverter.GetBytes(release);
            Array.Copy(rls, 0, send_data, 7, 4);

            // attack time
            float attack = (float)param.band[iBand].attack_time;
            byte[] atk = BitConverter.GetBytes(attack);
            Array.Copy(atk, 0, send_data, 11, 4);

            // freq
            float freq = (float)param.band[iBand].freq;
            byte[] fr = BitConverter.GetBytes(freq);
            Array.Copy(fr, 0, send_data, 15, 4);

            // Q
            float q = (float)param.band[iBand].Q;
            byte[] amp_q = BitConverter.GetBytes(q);
            Array.Copy(amp_q, 0, send_data, 19, 4);

            // lookahead time (5.0)
            float lookahead = (float)param.lookahead_time;
            // Lookahead closes the message at bytes 23-26.
            byte[] look = BitConverter.GetBytes(lookahead);
            Array.Copy(look, 0, send_data, 23, 4);          


            return ErrorLog.Success;
        }

        /// <summary>
        /// Builds the limiter bypass message as a secondary message: byte 0 is SECONDARY_MSG_SET
        /// and byte 1 the limiter bypass opcode. Firmware before HLMSG gets a 7-byte DEBUG payload
        /// without message id or offset. Newer firmware gets the HIGHLEVEL layout with message id
        /// and page offset, and msg_ver reports which kind was built.
        /// </summary>
        public static ErrorLog Create_SendLimiterBypass(ProtocolTypeMan protocol, UInt32 rev,
                                                        int idMsg, int iPg, bool[] vch, bool bBypass,
                                                        ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.HIGHLEVEL;
            len_send = LenSend.OUTMOD_SET_LIMITER_BYPASS;
            len_rcvd = (protocol == ProtocolTypeMan.HL20) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
          
            // <1.6
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                msg_ver = PayloadVerMan.DEBUG;
                len_send = 7;
            }

            


            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.OUTMOD_SET_LIMITER_BYPASS;

            // <1.6
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                
                // channel & bypass mask
                int len_blocks = vch.Length;
                // Up to 32 channel flags are packed eight per byte into bytes 2-5: channel lp goes
                // to byte 2 + lp / 8, bit lp % 8, so channel 10 sets bit 2 of byte 3. Flags beyond
                // 32 are ignored. Byte 6 then holds 0 to bypass and 1 otherwise.
                int len_loop = Math.Min(32, len_blocks);
                for (int lp = 0; lp < len_loop; lp++)
                {
                    int byte_idx = lp / 8;
                    int idx_inByte = lp % 8;
                    send_data[2 + byte_idx] += (byte)(((vch[lp] ? 1 : 0) & 1) << idx_inByte);
                }      

                // set/unset bypass
                send_data[6] = (byte)((bBypass == true) ? 0 : 1);
            }
            else // >= 1.6 (new HLMSG protocol)
            {
                // message id (4 bytes)
                byte[] id = BitConverter.GetBytes(idMsg);
                // The high-level layout puts the message id at bytes 2-5 and the page offset at
                // byte 6.
                Array.Copy(id, 0, send_data, 2, 4);

                // offset (1 byte)
                send_data[6] = (byte)(iPg);

                // channel & bypass mask (5 bytes)
                int len_blocks = vch.Length;
                // The same mask shifted behind the header to start at byte 7, so channel 10 sets
                // bit 2 of byte 8; byte 13 holds 0 to bypass and 1 otherwise.
                int len_loop = Math.Min(32, len_blocks);
                for (int lp = 0; lp < len_loop; lp++)
                {
                    int byte_idx = lp / 8;
                    int idx_inByte = lp % 8;
                    send_data[7 + byte_idx] += (byte)(((vch[lp] ? 1 : 0) & 1) << idx_inByte);
                }

                // set/unset bypass
                send_data[13] = (byte)((bBypass == true) ? 0 : 1);
            }


            return ErrorLog.Success;
        }

        /// <summary>
        /// Builds the IIR filter settings for each channel flagged in vch: slopes, per-corner
        /// protection values, enable, phase inversion and two corner frequencies.
        /// </summary>
        public static ErrorLog Create_SendIIRFilter(ProtocolTypeMan protocol, bool[] vch, int lench, IIRChannelParams param, bool bypass,
                                                    ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.INMOD_SET_IIRFILTER;
            len_rcvd = (protocol == ProtocolTypeMan.HL20) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.INMOD_SET_IIRFILTER;

            // channel mask
            int len = Math.Min(CommonDef.NUMCHDSP_MAX, lench);
            // The first NUMCHDSP_MAX flags of vch, or lench if that is smaller, become bits of
            // byte 1, channel lp_ch at bit lp_ch.
            for (int lp_ch = 0; lp_ch < len; lp_ch++)
                send_data[1] += (byte)(((((vch[lp_ch]) ? 1 : 0) & 1) << lp_ch));

            // slope and module settings
            send_data[2] = (byte)((((int)param.slope2 / 6 - 1 & 15)  << 4) + ((int)param.slope1 / 6 - 1 & 15));
            // Byte 2 packs each slope as slope / 6 - 1 in a nibble, slope1 low and slope2 high; a
            // slope whose integer value is 24 becomes 3. Byte 3 carries prot2 in bits 0-2 for
            // lowpass, prot1 in bits 3-5 for highpass, both for bandpass, and zero for any other
            // shape.
            if (param.shape == FilterShape.LOWPASS)                
                send_data[3] = (byte)((int)param.prot2 & 7);
            else if (param.shape == FilterShape.HIGHPASS)
                send_data[3] = (byte)(((int)param.prot1 & 7) << 3);
            else if (param.shape == FilterShape.BANDPASS)
                send_data[3] = (byte)((((int)param.prot1 & 7) << 3) + ((int)param.prot2 & 7));
            else
                send_data[3] = 0;
            // Bit 6 is an enable flag, so it is set when not bypassed; bit 7 is phase inversion.
            send_data[3] += (byte)(((bypass ? 0 : 1) & 1) << 6);
            send_data[3] += (byte)(((param.phase_inv ? 1 : 0) & 1) << 7);

            // corner frequencies
            float flt;
            byte[] flt_bytes;
            // freq1 goes to bytes 4-7 and freq2 to bytes 8-11, as floats without conversion.
            flt = (float)(param.freq1);
            flt_bytes = BitConverter.GetBytes(flt);
            Array.Copy(flt_bytes, 0, send_data, 4, 4);
            flt = (float)(param.freq2);
            flt_bytes = BitConverter.GetBytes(flt);
            Array.Copy(flt_bytes, 0, send_data, 8, 4);

            return ErrorLog.Success;
        }

        /// <summary>
        /// Builds the high-level input-module enable and configuration message for one channel:
        /// enable and mute flags, EQ states, zone id and type, and the link and hidden-block
        /// tables. This layout has no mixer gain bytes; those appear in
        /// Create_SendInModuleMixerXoMap. bypass needs at least five entries and eq_state at least
        /// four.
        /// </summary>
        public static ErrorLog Create_SendInModuleEnableAndConfig(ProtocolTypeMan protocol, UInt32 rev,
                                                                  int idMsg, int ch, MixerMap mixer, GenericModuleParam param, bool[] bypass, bool[] eq_state, List<int> link_list, List<bool>hidden_list,
                                                                  ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.HIGHLEVEL;
            len_send = LenSend.INMOD_SET_ENABLEANDCONFIG;
            len_rcvd = (protocol == ProtocolTypeMan.HL20) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            // Each bypass flag is inverted into an enable flag: index 0 EQ in, 1 EQ out, 2
            // crossover, 3 second EQ in, 4 dynamic EQ.
            bool bEqin = !bypass[0];
            bool bEqout = !bypass[1];
            bool bXover = !bypass[2];
            bool bEqin2 = !bypass[3];
            bool bEqdyn = !bypass[4];

            send_data = new byte[len_send];


            // check also if there are input links
            bool bInlink = false;
            // bInlink is true when any mixer input is set; a null mixer leaves it false.
            if (mixer != null)
                for(int lp=0; lp<mixer.input.Length; lp++)
                {
                    if(mixer.input[lp] == true)
                    {
                        bInlink = true;
                        break;
                    }                    
                }

            // common
            send_data[0] = DevOpcode.INMOD_SET_ENABLEANDCONFIG;

            // message id
            byte[] id = BitConverter.GetBytes(idMsg);
            // The message id goes to bytes 2-5 and the channel, as a 16-bit value, to bytes 7-8;
            // bytes 1, 6 and 9-12 stay zero.
            Array.Copy(id, 0, send_data, 2, 4);

            // id channel
            id = BitConverter.GetBytes((short) ch);
            Array.Copy(id, 0, send_data, 7, 2);

            // enable flags
            send_data[13] += (byte)(((bEqout ? 1 : 0) & 1) << 5);
            send_data[13] += (byte)(((bXover ? 1 : 0) & 1) << 6);
            send_data[13] += (byte)(((bEqin ? 1 : 0) & 1) << 7);

            // matrix pluss enable and mute flags
            send_data[14] += (byte) (((bInlink ? 1 : 0) & 1) + (((param.bMute ? 1 : 0) & 1) << 1));

            // peq disable flags
            send_data[14] += (byte) (((eq_state[1] ? 1 : 0) << 3) + ((eq_state[0] ? 1 : 0) << 2));

            // post eq in           
            send_data[14] += (byte)(((bEqin2 ? 1 : 0) & 1) << 4);

            // tuning out eq            
            send_data[14] += (byte)(((bEqdyn ? 1 : 0) & 1) << 5);

            // pre eq in
            send_data[14] += (byte)(((eq_state[3] ? 1 : 0) << 7) + ((eq_state[2] ? 1 : 0) << 6));         

            
            // zone_id
            id = BitConverter.GetBytes(param.zone_id);
            // Byte 14 has just collected input link in bit 0, mute in bit 1, eq_state[0] and [1]
            // in bits 2-3, second EQ in bit 4, dynamic EQ in bit 5, and eq_state[2] and [3] in
            // bits 6-7. Four bytes of the zone id encoding now fill bytes 15-18, and the low 6
            // bits of zone_type go to byte 19.
            Array.Copy(id, 0, send_data, 15, 4);
            
            // zone_type
            send_data[19] = (byte) ((int) param.zone_type & 0x3F);
                        

                        
            // link block offset            
            int of_link = 20;
            // Each link entry takes a nibble, two per byte in bytes 20-27, even index in the low
            // nibble: link_list[3] = 5 adds 0x50 to byte 21. At most 16 entries are sent, and
            // values above 15 keep only their low 4 bits.
            int len_blocks = Math.Min(16, link_list.Count);
            for (int lp = 0; lp < len_blocks; lp++)
            {
                int byte_idx = of_link + (lp / 2);
                int nibble_idx = lp % 2;
                send_data[byte_idx] += (byte) ((((int)link_list[lp] & 0x0F) << (nibble_idx * 4)));
            }

            // hidden block offset
            int of_hide = of_link + 8;
            // Hidden flags start right after the link table at byte 28, eight per byte, at most
            // 16, so only bytes 28-29 are used.
            len_blocks = Math.Min(16, hidden_list.Count);
            for (int lp = 0; lp < len_blocks; lp++)
            {
                int byte_idx = of_hide + (lp / 8);
                int idx_inByte = lp % 8;
                send_data[byte_idx] += (byte)(((hidden_list[lp] ? 1 : 0) & 1) << idx_inByte);
            }



            return ErrorLog.Success;
        }


#region INMODMIXMAP

        /// <summary>
        /// Builds the older single-message input-module layout, where mixer gains and input and
        /// subtract masks travel with the configuration. Length follows firmware: 10 bytes before
        /// _16CHANNEL, 34 before MIXOVER, 75 before MATRIX_MOD, otherwise 101. Each later block is
        /// written only when the revision includes it.
        /// </summary>
        public static ErrorLog Create_SendInModuleEnableAndConfig_deprecated(ProtocolTypeMan protocol, UInt32 rev,
                                                                  int iCh, MixerMap mixer, MixerMap xoverin, GenericModuleParam param, bool []bypass, bool[] eq_state, List<int> link_list, List<bool> hidden_list,
                                                                  ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {                        
            len_send = 101;
            len_rcvd = (protocol == ProtocolTypeMan.HL20) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            // <1.4
            if(rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                len_send = 10;
            
            // <1.8
            else if (rev < CommonDef.GetFWRevChange(RevChange.MIXOVER))
                len_send = 34;

            // <1.9
            else if (rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                len_send = 75;


            bool bEqin = !bypass[0];
            bool bEqout = !bypass[1];
            bool bXover = !bypass[2];
            bool bEqin2 = !bypass[3];
            bool bEqdyn = !bypass[4];

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.INMOD_SET_ENABLEANDCONFIG;

            // Byte 1 holds the channel in bits 0-3 and the EQ out, crossover and EQ in enables in
            // bits 5-7.
            send_data[1] = (byte)(iCh & 15);
            send_data[1] += (byte)(((bEqout ? 1 : 0) & 1) << 5);
            send_data[1] += (byte)(((bXover ? 1 : 0) & 1) << 6);
            send_data[1] += (byte)(((bEqin ? 1 : 0) & 1) << 7);

            // <1.7
            if (rev >= CommonDef.GetFWRevChange(RevChange.HWPRESET))
                send_data[38] += (byte)(((bEqin2 ? 1 : 0) & 1) << 4);


            // <1.4
            int len_enable_mute = 32;
            // Number of mixer entries sent: 8 before _16CHANNEL, 16 before _32CHANNEL, otherwise
            // 32. The same count caps the input, crossover and subtract loops.
            if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                len_enable_mute = 8;

            // <1.6
            else if (rev < CommonDef.GetFWRevChange(RevChange._32CHANNEL))
                len_enable_mute = 16;


            if (mixer != null)
                for (int lp = 0; lp < Math.Min(len_enable_mute, mixer.mixer_val.Length); lp++)
                {
                    // Gains are sent in half-unit steps as value * 2 truncated to int, then its
                    // low byte: -3.5 becomes -7, sent as 0xF9, and 2.25 becomes 4.
                    int val = (int)(mixer.mixer_val[lp] * 2);
                    send_data[2 + lp] = (byte)val;
                }


            if (rev >= CommonDef.GetFWRevChange(RevChange.MIXOVER))
            {
                bool bInlink = false;
                if (mixer != null)
                    for (int lp = 0; lp < Math.Min(len_enable_mute, mixer.input.Length); lp++)
                    {
                        // The input mask starts at byte 34; flag lp goes to byte 34 + lp /
                        // NUMCHDSP_MAX, bit lp % NUMCHDSP_MAX. bInlink records whether any flag in
                        // the sent range is true, and byte 38 then gets it in bit 0 with mute in
                        // bit 1.
                        int byte_idx = lp / CommonDef.NUMCHDSP_MAX;
                        int idx_inByte = lp % CommonDef.NUMCHDSP_MAX;
                        send_data[34 + byte_idx] += (byte)(((mixer.input[lp] ? 1 : 0) & 1) << idx_inByte);
                        if(mixer.input[lp] == true)
                            bInlink = true;

                    }

                // mute
                send_data[38] += (byte)(((bInlink ? 1 : 0) & 1) + (((param.bMute ? 1 : 0) & 1) << 1));

                // xover
                if (xoverin != null)
                {
                    // The crossover-input map mirrors the mixer, with gains from byte 39 and the
                    // input mask from byte 71; the block is skipped when xoverin is null.
                    for (int lp = 0; lp < Math.Min(len_enable_mute, xoverin.mixer_val.Length); lp++)
                    {
                        int val = (int)(xoverin.mixer_val[lp] * 2);
                        send_data[39 + lp] = (byte)val;
                    }

                    for (int lp = 0; lp < Math.Min(len_enable_mute, xoverin.input.Length); lp++)
                    {
                        int byte_idx = lp / CommonDef.NUMCHDSP_MAX;
                        int idx_inByte = lp % CommonDef.NUMCHDSP_MAX;
                        send_data[71 + byte_idx] += (byte)(((xoverin.input[lp] ? 1 : 0) & 1) << idx_inByte);
                    }
                }
            }

            if (rev >= CommonDef.GetFWRevChange(RevChange.BTAUDIO))
            {                
                // Byte 38 bits 2-3 carry eq_state[0] and [1].
                send_data[38] += (byte)(((eq_state[1] ? 1 : 0) << 3) + ((eq_state[0] ? 1 : 0) << 2));
            }          
            

            // source ID and source type
            if (rev >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
            {
                // The zone id goes to bytes 75-78 and the low 6 bits of the zone type to byte 79.
                byte[] source_id = BitConverter.GetBytes(param.zone_id);
                Array.Copy(source_id, 0, send_data, 75, 4);
                send_data[79] = (byte)((int)param.zone_type & 0x3F);
            }

            if (rev >= CommonDef.GetFWRevChange(RevChange.MIXER_SUBTRACT_andMORE))
            {
                if (mixer != null)
                for (int lp = 0; lp < Math.Min(len_enable_mute, mixer.mixer_sub.Length); lp++)
                {
                    // Subtract flags are packed eight per byte, for the mixer at bytes 80-83 and
                    // for the crossover map at 84-87.
                    int byte_idx = lp / 8;
                    int idx_inByte = lp % 8;
                    send_data[80 + byte_idx] += (byte)((mixer.mixer_sub[lp] ? 1 : 0) << idx_inByte);
                }

                if (xoverin != null)
                for (int lp = 0; lp < Math.Min(len_enable_mute, xoverin.mixer_sub.Length); lp++)
                {
                    int byte_idx = lp / 8;
                    int idx_inByte = lp % 8;
                    send_data[84 + byte_idx] += (byte)((xoverin.mixer_sub[lp] ? 1 : 0) << idx_inByte);
                }
            }

            if (rev >= CommonDef.GetFWRevChange(RevChange.EQIN2))
            {
                // Byte 38 bits 6-7 carry eq_state[2] and [3] and bit 5 dynamic EQ; bit 4 was set
                // by the HWPRESET check.
                send_data[38] += (byte)(((eq_state[3] ? 1 : 0) << 7) + ((eq_state[2] ? 1 : 0) << 6));
                send_data[38] += (byte)(((bEqdyn ? 1 : 0) & 1) << 5);
            }

            // link & hidden blocks
            if (rev >= CommonDef.GetFWRevChange(RevChange.LINKBLOCK))
            { 
                // link block offset            
                int of_link = 88;
                // Uses the same nibble link table as the high-level layout, here at bytes 88-95,
                // with hidden flags at bytes 96-97 from HIDDENBLOCKS on.
                int len_blocks = Math.Min(16, link_list.Count);
                for (int lp = 0; lp < len_blocks; lp++)
                {
                    int byte_idx = of_link + (lp / 2);
                    int nibble_idx = lp % 2;
                    send_data[byte_idx] += (byte)((((int)link_list[lp] & 0x0F) << (nibble_idx * 4)));
                }

                // hidden block offset
                if (rev >= CommonDef.GetFWRevChange(RevChange.HIDDENBLOCKS))
                {
                    int of_hide = of_link + 8;
                    len_blocks = Math.Min(16, hidden_list.Count);
                    for (int lp = 0; lp < len_blocks; lp++)
                    {
                        int byte_idx = of_hide + (lp / 8);
                        int idx_inByte = lp % 8;
                        send_data[byte_idx] += (byte)(((hidden_list[lp] ? 1 : 0) & 1) << idx_inByte);
                    }
                }
            }


            return ErrorLog.Success;
        }

        /// <summary>
        /// Sends a window of at most 32 lines of a mixer map, or of a crossover map when bXover is
        /// true, for one channel, starting at first_line. A map longer than 32 lines needs more
        /// than one call with first_line advanced. Each line contributes a half-step gain byte, an
        /// input flag and a subtract flag.
        /// </summary>
        public static ErrorLog Create_SendInModuleMixerXoMap(ProtocolTypeMan protocol, UInt32 rev,
                                                             int idMsg, int ch, int first_line, bool bXover, MixerMap map,
                                                             ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.HIGHLEVEL;
            len_send = LenSend.INMOD_SET_MIXERXOMAP;
            len_rcvd = (protocol == ProtocolTypeMan.HL20) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;            


            const int LEN_MAP = 32;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.INMOD_SET_MIXERXOMAP;

            // message id
            byte[] id = BitConverter.GetBytes(idMsg);
            Array.Copy(id, 0, send_data, 2, 4);

            // id channel
            id = BitConverter.GetBytes((short)ch);
            Array.Copy(id, 0, send_data, 7, 2);

            // first line
            id = BitConverter.GetBytes(first_line);
            // first_line is copied as four bytes into bytes 10-13. The flag and the first gain are
            // written afterwards, so byte 12 ends as the bXover flag and byte 13 as the first
            // gain.
            Array.Copy(id, 0, send_data, 10, 4);

            send_data[12] = (byte)((bXover == true) ? 1 : 0);                      
            
            // mixer map data
            int len_map = Math.Min(LEN_MAP, map.mixer_val.Length - first_line);
            // len_map is min(32, mixer_val.Length - first_line): 40 entries with first_line 32
            // give 8, and a first_line past the end gives a negative count and no lines. Gains go
            // to bytes 13-44 in half steps, as in the older layout.
            for (int lp = 0; lp < len_map; lp++)
            {
                int val = (int)(map.mixer_val[first_line + lp] * 2);
                send_data[13 + lp] = (byte)val;
            }

            // input data
            for (int lp = 0; lp < len_map; lp++)
            {
                // Input flags go to byte 45 + lp / NUMCHDSP_MAX. input and mixer_sub must be at
                // least as long as the gains read, since all three are indexed by first_line + lp.
                int byte_idx = lp / CommonDef.NUMCHDSP_MAX;
                int idx_inByte = lp % CommonDef.NUMCHDSP_MAX;
                send_data[45 + byte_idx] += (byte)(((map.input[first_line + lp] ? 1 : 0) & 1) << idx_inByte);                
            }

            // subtract data
            for (int lp = 0; lp < len_map; lp++)
            {
                // Subtract flags use the same packing, starting at byte 49.
                int byte_idx = lp / CommonDef.NUMCHDSP_MAX;
                int idx_inByte = lp % CommonDef.NUMCHDSP_MAX;
                send_data[49 + byte_idx] += (byte)(((map.mixer_sub[first_line + lp] ? 1 : 0) & 1) << idx_inByte);
            }



            return ErrorLog.Success;
        }


        #endregion



    }
}
