/*
 * Builds the outgoing byte payloads for device commands: input and output pin mute, codec
 * settings, output module routing, output pin data, hardware limiter, amplifier config, master
 * gain, LCD password, Bluetooth, live memory and source labels. Each static method picks the send
 * length from the firmware revision, compared against CommonDef.GetFWRevChange thresholds, and
 * picks the expected reply length from the protocol (HA_LE gets its own ack length). It then
 * allocates a zeroed buffer, writes the opcode, or SECONDARY_MSG_SET plus a sub-opcode, and fills
 * fields whose offsets and widths depend on the revision. Multi-byte values come from BitConverter
 * and so are in host byte order; each method returns 0.
 */
using System;
using System.Linq;
using System.Text;
using CommonDefLibrary;
using Shared;


namespace veltaVik
{
    public partial class MsgFactory
    {
        static public ErrorLog Create_SendAllPinMute(ProtocolTypeMan protocol, uint rev, int idMsg, int iPg, int direction, bool bMute, out byte[] send_data, out int len_send, out int len_rcvd, out PayloadVerMan msg_ver)
        {
            // Messages that carry a message id report HAS_IDMSG; firmware older than HLMSG falls
            // back to a 6-byte layout without the id, and msg_ver tells the caller which one was
            // built.
            msg_ver = PayloadVerMan.HAS_IDMSG;
            if (direction == 0)
                len_send = LenSend.PININ_SET_MUTE;
            else
                len_send = LenSend.PINOUT_SET_MUTE;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 6;
                msg_ver = PayloadVerMan.NO_IDMSG;
            }

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            if (direction == 0)
                send_data[1] = DevOpcode.PININ_SET_MUTE;
            else
                send_data[1] = DevOpcode.PINOUT_SET_MUTE;

            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                // The legacy layout is opcode, sub-opcode and four mask bytes; every mask bit is
                // set (0xff) to mute all pins or cleared to unmute them.
                for (int i = 0; i < 4; i++)
                    send_data[2 + i] = (byte)(bMute ? 0xff : 0x00);
            }
            else
            {
                // In the HLMSG layout the id fills bytes 2..5 and the page byte 6, and the mute
                // mask starts at byte 13; bytes 7..12 stay zero.
                byte[] buf = BitConverter.GetBytes(idMsg);
                Array.Copy(buf, 0, send_data, 2, 4);

                send_data[6] = (byte)iPg;
                
                for (int i = 0; i < 4; i++)
                    send_data[13 + i] = (byte)(bMute ? 0xff : 0x00);
            }            

            return 0;
        }

        /// <summary>
        /// Packs a per-pin mute array into bit masks, with the same two layouts and the same length
        /// and version rules as the all-pins variant.
        /// </summary>
        static public ErrorLog Create_SendPinMute(ProtocolTypeMan protocol, uint rev, int idMsg, int iPg, int direction, bool[] bMute, out byte[] send_data, out int len_send, out int len_rcvd, out PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.HAS_IDMSG;
            if (direction == 0)
                len_send = LenSend.PININ_SET_MUTE;
            else
                len_send = LenSend.PINOUT_SET_MUTE;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 6;
                msg_ver = PayloadVerMan.NO_IDMSG;
            }

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            
            if (direction == 0)
                send_data[1] = DevOpcode.PININ_SET_MUTE;                                
            else
                send_data[1] = DevOpcode.PINOUT_SET_MUTE;

            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                // At most 32 entries are used, which fit in the four mask bytes. Pin i goes to
                // byte i / NUMCHDSP_MAX, bit i % NUMCHDSP_MAX. If NUMCHDSP_MAX were 8, pin 10
                // would set bit 2 of byte 3.
                for (int i = 0; i < Math.Min(bMute.Length, 32); i++)
                {
                    int i1 = i / CommonDef.NUMCHDSP_MAX;
                    int i2 = i % CommonDef.NUMCHDSP_MAX;
                    // += works as a bitwise OR here only because the buffer starts zeroed and each
                    // index sets its own distinct bit.
                    if (bMute[i])
                        send_data[2 + i1] += (byte)(1 << i2);
                }
            }
            else
            {
                byte[] buf = BitConverter.GetBytes(idMsg);
                Array.Copy(buf, 0, send_data, 2, 4);

                send_data[6] = (byte)iPg;

                // Same packing as the legacy branch, shifted so the mask starts at byte 13 after
                // the id and page fields.
                for (int i = 0; i < Math.Min(bMute.Length, 32); i++)
                {
                    int i1 = i / CommonDef.NUMCHDSP_MAX;
                    int i2 = i % CommonDef.NUMCHDSP_MAX;
                    if (bMute[i])
                        send_data[13 + i1] += (byte)(1 << i2);
                }
            }

            return 0;
        }
        
        /// <summary>
        /// Byte 1 packs the channel in its low nibble with line boost, phantom, phantom reduction
        /// and S/PDIF-toslink flags in bits 4..7; two floats and an optional balanced byte follow.
        /// </summary>
        static public ErrorLog Create_SendInputCodecData(ProtocolTypeMan protocol, uint rev, int lv, int ch, CodecInInfo info, bool bGainUMVolt, bool bPhGainUMVolt, out byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.PININ_SET_CODECDATA;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            // Firmware before CODEC_BALUNBAL expects 10 bytes, with no trailing balanced byte.
            if (rev < CommonDef.GetFWRevChange(RevChange.CODEC_BALUNBAL))
                len_send = 10;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.PININ_SET_CODECDATA;
            send_data[1] = (byte)(ch & 0x0f);
            send_data[1] += (byte)(((info.bLineBoost ? 1 : 0) & 1) << 4);
            send_data[1] += (byte)(((info.bPhantom ? 1 : 0) & 1) << 5);
            send_data[1] += (byte)(((info.bPhReduction ? 1 : 0) & 1) << 6);
            send_data[1] += (byte)(((info.bSPDIFtoslink ? 1 : 0) & 1) << 7);
            float v = (float)info.gain;
            // Unless the caller flags the gain as already linear, it is taken as dB and turned
            // into a linear factor, 10^(dB/20). For example, 6 dB becomes about 1.995 and 0 dB
            // becomes 1.0.
            if (!bGainUMVolt) v = (float)Math.Pow(10.0, v/20.0);
            byte[] buf = BitConverter.GetBytes(v);
            Array.Copy(buf, 0, send_data, 2, 4);
            v = (float)info.phGain;
            // The phantom gain goes through the same dB-to-linear step, controlled by its own
            // flag, and is written at bytes 6..9.
            if (!bPhGainUMVolt) v = (float)Math.Pow(10.0, v/20.0);
            buf = BitConverter.GetBytes(v);
            Array.Copy(buf, 0, send_data, 6, 4);
            if (rev >= CommonDef.GetFWRevChange(RevChange.CODEC_BALUNBAL))
            {
                send_data[10] = (byte)((info.bBalanced ? 1 : 0) & 1);
            }

            return 0;
        }

        /// <summary>
        /// For each local output channel of page iPg, finds which crossover map entry and band feed
        /// it. Byte 1 gets a found-mask, byte 2 a mute mask, and the following bytes the channel
        /// and band index in a revision-dependent width.
        /// </summary>
        static public ErrorLog Create_SendOutModuleSettings(ProtocolTypeMan protocol, uint rev, XoverMap[] map, bool[] mute, int iPg, out byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.OUTMOD_SET_CONFIG;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                len_send = 11;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.OUTMOD_SET_CONFIG;
            
            for (int i = 0; i < CommonDef.NUMCHDSP_MAX; i++)
            {
                bool bFound = false;
                // Marker values used when no map entry feeds this output. They are 0xff by
                // default, replaced by 0x3f on firmware before _32CHANNEL or HLMSG, and masked to
                // the field width further down.
                byte bch = 0xff;
                byte bband = 0xff;
                if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                {
                    bch = 0x0f;
                    bband = 0x0f;
                }
                if (rev < CommonDef.GetFWRevChange(RevChange._32CHANNEL))
                {
                    bch = 0x3f;
                    bband = 0x3f;
                }
                if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                {
                    bch = 0x3f;
                    bband = 0x3f;
                }
                // The search targets the global output number i + iPg * NUMCHDSP_MAX, so page 1,
                // local channel 2 matches band_outch values of NUMCHDSP_MAX + 2. The first match
                // in j, then k, order wins.
                for (int j = 0; j < map.Length; j++)
                {
                    // k runs up to map[0]'s band count for every entry, so each map entry needs at
                    // least that many bands.
                    for (int k = 0; k < map[0].band_outch.Length; k++)
                    {
                        if (map[j].band_outch[k] == i + iPg * CommonDef.NUMCHDSP_MAX)
                        {
                            bch = (byte)j;
                            bband = (byte)k;
                            bFound = true;
                            break;
                        }
                    }
                    if (bFound)
                        break;
                }
                send_data[1] += (byte)(((bFound ? 1 : 0) & 1) << i);
                // mute is indexed by local channel, so it must hold at least NUMCHDSP_MAX entries.
                send_data[2] += (byte)(((mute[i] ? 1 : 0) & 1) << i);
                // Before _16CHANNEL, one byte per channel holds the map index in its low nibble
                // and the band in its high nibble. Later revisions use separate channel (3+i) and
                // band (11+i) bytes, 6-bit wide until HLMSG and full bytes after.
                if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                {
                    send_data[3+i] = (byte)(bch & 0x0f);
                    send_data[3+i]+= (byte)((bband & 0x0f) << 4);
                }
                else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                {
                    send_data[3+i] = (byte)(bch & 0x3f);
                    send_data[11+i] = (byte)(bband & 0x3f);
                }
                else
                {
                    send_data[3+i] = (byte)bch;
                    send_data[11+i] = (byte)bband;
                }
            }            
            return 0;
        }

        /// <summary>
        /// Encodes one output pin's enable, limiter, mute, solo, output module and passthrough
        /// settings. On older firmware it also encodes amplifier power flags and gain. There are
        /// three lengths: 7 before MATRIX_MOD, 41 before HLMSG, and the full length with message id
        /// after that.
        /// </summary>
        static public ErrorLog Create_SendOutputPinSettings(ProtocolTypeMan protocol, uint rev, int idMsg, int lv, int iCh, int ch, PinOutInfo pinout, PinAmpliConfig ampli_info, out byte[] send_data, out int len_send, out int len_rcvd, out PayloadVerMan msg_ver)
        {
            len_send = LenSend.PINOUT_SET_DATA;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            msg_ver = PayloadVerMan.HAS_IDMSG;
            if (rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
            {
                len_send = 7;
                msg_ver = PayloadVerMan.NO_IDMSG;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 41;
                msg_ver = PayloadVerMan.NO_IDMSG;
            }

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.PINOUT_SET_DATA;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                int outmod = pinout.outmod;
                // Firmware before MATRIX_MOD has no "no module" value, so an unassigned module
                // (-1) is sent as the pin's own channel with the pin disabled.
                if (rev < CommonDef.GetFWRevChange(RevChange.MATRIX_MOD) && outmod == -1)
                {
                    outmod = ch;
                    pinout.enable = false;
                }
                // Byte 1 holds the limiter flag in bit 5, enable in bit 4 and the channel in the
                // low nibble. On older firmware the amplifier power flags take bits 7 and 6 below.
                send_data[1] = (byte)((((pinout.ampl.bLimiterEnable ? 1 : 0) & 1) << 5) + 
                                      (((pinout.enable ? 1 : 0) & 1) << 4) + (iCh & 0x0f));
                if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                    send_data[2] = (byte)(outmod & 0x0f);
                else
                    send_data[2] = (byte)(outmod & 0x3f);

                // Amplifier enable lives in byte 2 above the module field, at bit 4 when the
                // module uses 4 bits and at bit 6 when it uses 6 bits.
                if (rev < CommonDef.GetFWRevChange(RevChange.AMPLIENABLE_osLV))
                {
                    send_data[1] += (byte)((((ampli_info.powerdown ? 1 : 0) & 1) << 7) +
                                            (((ampli_info.powermute ? 1 : 0) & 1) << 6));
                    if (rev < CommonDef.GetFWRevChange(RevChange._16CHANNEL))
                        send_data[2] += (byte)(((ampli_info.enable ? 1 : 0) & 1) << 4);
                    else
                        send_data[2] += (byte)(((ampli_info.enable ? 1 : 0) & 1) << 6);
                }

                // The amplifier gain is sent here as a linear float converted from dB, only for
                // firmware before MOVEGAINAMPLI.
                if (rev < CommonDef.GetFWRevChange(RevChange.MOVEGAINAMPLI))
                {
                    float gain = (float)Math.Pow(10.0, ampli_info.gain/20.0);
                    byte[] buf = BitConverter.GetBytes(gain);
                    Array.Copy(buf, 0, send_data, 3, 4);
                }

                if (rev >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                {
                    send_data[2] += (byte)(((pinout.mute ? 1 : 0) & 1) << 7);
                    send_data[3] += (byte)((pinout.solo ? 1 : 0) & 1);
                }
                if (rev >= CommonDef.GetFWRevChange(RevChange.PIN_PASSTHROUGH))
                {
                    // Passthrough uses bit 1 of byte 3 as the in-use flag and bits 2..7 for the
                    // index, so pt_index 3 adds 14 (0x0E). No passthrough adds 252 (0xFC): all
                    // index bits set and the flag clear.
                    if (pinout.pt_index >= 0)
                    {
                        send_data[3] += (byte)((pinout.pt_index << 2) + 2);
                    }
                    else
                    {
                        send_data[3] += 252;
                    }
                }
            }
            else
            {
                // HLMSG layout: the id is at 2..5 and the full channel number as a 16-bit value at
                // 7..8. Flags are in byte 13 (mute bit 7, limiter bit 5, enable bit 4,
                // passthrough-present bit 1, solo bit 0).
                byte[] buf = BitConverter.GetBytes(idMsg);
                Array.Copy(buf, 0, send_data, 2, 4);
                byte[] buf2 = BitConverter.GetBytes((short)ch);
                Array.Copy(buf2, 0, send_data, 7, 2);

                send_data[13] = (byte)(((pinout.ampl.bLimiterEnable ? 1 : 0) << 5) + 
                                       ((pinout.enable ? 1 : 0) << 4));
                send_data[13] += (byte)((pinout.mute ? 1 : 0) << 7);
                send_data[13] += (byte)((pinout.solo ? 1 : 0));
                send_data[13] += (byte)((pinout.pt_index < 0 ? 0 : 1) << 1);

                int outmod = pinout.outmod;

                buf = BitConverter.GetBytes((short)outmod);
                Array.Copy(buf, 0, send_data, 14, 2);

                // A negative pt_index goes out as its two's-complement 16-bit value (-1 becomes
                // 0xFFFF), next to the cleared passthrough flag in byte 13.
                buf = BitConverter.GetBytes((short)pinout.pt_index);
                Array.Copy(buf, 0, send_data, 16, 2);
            }
            return 0;
        }
        
        /// <summary>
        /// Byte 1 carries the channel nibble, the toslink flag in bit 4 and, from CODEC_BALUNBAL,
        /// balanced in bit 7. The gain is always taken as dB and sent as a linear float at bytes
        /// 2..5.
        /// </summary>
        static public ErrorLog Create_SendOutputCodecData(ProtocolTypeMan protocol, uint rev, int lv, int ch, CodecOutInfo info, out byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.PINOUT_SET_CODECDATA;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.PINOUT_SET_CODECDATA;
            send_data[1] = (byte)(ch & 0x0f);
            send_data[1] += (byte)(((info.bSPDIFtoslink ? 1 : 0) & 1) << 4);
            if (rev >= CommonDef.GetFWRevChange(RevChange.CODEC_BALUNBAL))
                send_data[1] += (byte)(((info.bBalanced ? 1 : 0) & 1) << 7);
            float v = (float)Math.Pow(10.0, info.gain/20.0);
            byte[] buf = BitConverter.GetBytes(v); 
            Array.Copy(buf, 0, send_data, 2, 4);
            return 0;
        }

        /// <summary>
        /// Limiter values are sent as floats exactly as given, with no dB conversion. The field set
        /// grows with the revision: 14 bytes without attack time, 18 bytes with it, and the HLMSG
        /// layout adding the message id and RMS threshold.
        /// </summary>
        static public ErrorLog Create_SendOutputHWLimiter(ProtocolTypeMan protocol, uint rev, int idMsg, int ch, LimiterChannelParams param, out byte[] send_data, out int len_send, out int len_rcvd, out PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.HAS_IDMSG;
            len_send = LenSend.PINOUT_SET_LIMITERHW;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.ATTACKTIME))
            {
                msg_ver = PayloadVerMan.NO_IDMSG;
                len_send = 14;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.RMSTH_inHWLIM))
            {
                msg_ver = PayloadVerMan.NO_IDMSG;
                len_send = 18;
            }

            send_data = new byte[len_send];

            send_data[0] = DevOpcode.PINOUT_SET_LIMITERHW;

            if (rev < CommonDef.GetFWRevChange(RevChange.RMSTH_inHWLIM))
            {
                // The legacy layout only carries the channel within its DSP, reduced modulo
                // NUMCHDSP_MAX and kept to 4 bits.
                int ch_low = ch % CommonDef.NUMCHDSP_MAX;
                send_data[1] = (byte)(ch_low & 0x0f);

                float v = (float)param.thPeak;
                byte[] buf = BitConverter.GetBytes(v);
                Array.Copy(buf, 0, send_data, 2, 4);
                v = (float)param.release_time;
                buf = BitConverter.GetBytes(v);
                Array.Copy(buf, 0, send_data, 6, 4);
                v = (float)param.lookahead_time;
                buf = BitConverter.GetBytes(v);
                Array.Copy(buf, 0, send_data, 10, 4);
                if (rev >= CommonDef.GetFWRevChange(RevChange.ATTACKTIME))
                {
                    v = (float)param.attack_time;
                    buf = BitConverter.GetBytes(v);
                    Array.Copy(buf, 0, send_data, 14, 4);
                }
            }
            else
            {
                // The newer layout sends the whole channel number as 16 bits at 7..8, then the
                // five floats at 13, 17, 21, 25 and 29.
                byte[] buf = BitConverter.GetBytes(idMsg);
                Array.Copy(buf, 0, send_data, 2, 4);
                short ch_low = (short)ch;
                buf = BitConverter.GetBytes(ch_low);
                Array.Copy(buf, 0, send_data, 7, 2);

                float v = (float)param.thPeak;
                buf = BitConverter.GetBytes(v);
                Array.Copy(buf, 0, send_data, 13, 4);
                v = (float)param.release_time;
                buf = BitConverter.GetBytes(v);
                Array.Copy(buf, 0, send_data, 17, 4);
                v = (float)param.lookahead_time;
                buf = BitConverter.GetBytes(v);
                Array.Copy(buf, 0, send_data, 21, 4);
                v = (float)param.attack_time;
                buf = BitConverter.GetBytes(v);
                Array.Copy(buf, 0, send_data, 25, 4);

                v = (float)param.thRMS;
                buf = BitConverter.GetBytes(v);
                Array.Copy(buf, 0, send_data, 29, 4);
            }
            return 0;
        }
        
        /// <summary>
        /// Encodes amplifier gain, maximum voltage, mode, resistance, power flags and impedance.
        /// The layout grows through 6, 10 and 21 bytes with firmware revision, then moves to the
        /// HLMSG layout with the message id. bOnlyRT and bUnderTest set flag bits 7 and 5.
        /// </summary>
        static public ErrorLog Create_SendPinAmpliConfig(ProtocolTypeMan protocol, uint rev, int idMsg, bool bOnlyRT, bool bUnderTest, int ch, int iCh, PinAmpliConfig param, out byte[] send_data, out int len_send, out int len_rcvd, out PayloadVerMan msg_ver)
        {
            msg_ver = PayloadVerMan.HAS_IDMSG;
            len_send = LenSend.PINOUT_SET_AMPLICONFIG;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.AMPLAVAILABLELIST))
                len_send = 6;
            else if (rev < CommonDef.GetFWRevChange(RevChange.NEW_AMPLIMANAGER))
                len_send = 10;
            else if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                len_send = 21;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.PINOUT_SET_AMPLICONFIG;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                // Legacy layouts have no message id, so msg_ver is downgraded before any field is
                // written.
                msg_ver = PayloadVerMan.NO_IDMSG;
                send_data[1] = (byte)(iCh & 0x0f);
                if (rev >= CommonDef.GetFWRevChange(RevChange.GENERATE_SWEEP))
                {
                    send_data[1] += (byte)(bOnlyRT ? 0x80 : 0x00);
                    send_data[1] += (byte)(bUnderTest ? 0x20 : 0x00);
                }
                // Gain is taken as dB and sent as a linear factor; maximum voltage is sent
                // unchanged.
                float gain = (float)Math.Pow(10.0, param.gain/20.0);
                byte[] buf = BitConverter.GetBytes(gain);
                Array.Copy(buf, 0, send_data, 2, 4);
                if (rev >= CommonDef.GetFWRevChange(RevChange.AMPLAVAILABLELIST))
                {
                    gain = (float)param.maxvolt;
                    buf = BitConverter.GetBytes(gain);
                    Array.Copy(buf, 0, send_data, 6, 4);
                }
                if (rev >= CommonDef.GetFWRevChange(RevChange.NEW_AMPLIMANAGER))
                {
                    send_data[10] = (byte)param.mode;
                    send_data[11] =  (byte)param.resistance;
                }
                if (rev >= CommonDef.GetFWRevChange(RevChange.AMPLIENABLE_osLV))
                {
                    // Power flags share one byte: powerdown in bit 2, enable in bit 1, powermute
                    // in bit 0.
                    send_data[13] |= (byte)((((param.powerdown ? 1 : 0) & 1) << 2) + 
                                            (((param.enable ? 1 : 0) & 1) << 1) +
                                            (((param.powermute ? 1 : 0) & 1)));
                }
                if (rev >= CommonDef.GetFWRevChange(RevChange.AMPLI_InIMPEDENCE))
                {
                    // Impedance is sent as a 16-bit count of tenths, rounded half up for positive
                    // values; 8.0 becomes 80 and 3.96 becomes 40.
                    short impedance = (short)(int)(0.5 + param.impedance * 10.0);
                    buf = BitConverter.GetBytes(impedance);
                    Array.Copy(buf, 0, send_data, 14, 2);
                }
            }
            else
            {
                byte[] buf = BitConverter.GetBytes(idMsg);
                Array.Copy(buf, 0, send_data, 2, 4);
                byte[] buf2 = BitConverter.GetBytes((short)ch);
                Array.Copy(buf2, 0, send_data, 7, 2);

                // In the HLMSG layout the RT and test flags move to byte 12, and the other fields
                // shift to 14 (gain), 18 (max voltage), 22/23 (mode, resistance), 24 (power flags)
                // and 25 (impedance).
                send_data[12] += (byte)(bOnlyRT ? 0x80 : 0x00);
                send_data[12] += (byte)(bUnderTest ? 0x20 : 0x00);
                float gain = (float)Math.Pow(10.0, param.gain/20.0);
                buf = BitConverter.GetBytes(gain);
                Array.Copy(buf, 0, send_data, 14, 4);
                gain = (float)param.maxvolt;
                buf = BitConverter.GetBytes(gain);
                Array.Copy(buf, 0, send_data, 18, 4);
                
                send_data[22] = (byte)param.mode;
                send_data[23] = (byte)param.resistance;

                send_data[24] |= (byte)((((param.powerdown ? 1 : 0) & 1) << 2) +
                                        (((param.enable ? 1 : 0) & 1) << 1) +
                                        (((param.powermute ? 1 : 0) & 1)));
            
                short impedance = (short)(int)(0.5 + param.impedance * 10.0);
                buf = BitConverter.GetBytes(impedance);
                Array.Copy(buf, 0, send_data, 25, 2);
            }
            return 0;
        }
        
        /// <summary>
        /// Sends the board gain as one byte in half-dB steps offset by 192, after clamping to
        /// -96..0 dB. 0 dB gives 192, -96 dB gives 0 and -10.5 dB gives 171.
        /// </summary>
        static public ErrorLog Create_SendDeviceMasterGain(ProtocolTypeMan protocol, float gain, out byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.DEVICE_SET_BOARDGAIN;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_SET_BOARDGAIN;
            if (gain > 0.0f)
                gain = 0.0f;
            if (gain < -96.0f)
                gain = -96.0f;
            // The float-to-byte cast truncates toward zero, so -10.3 dB gives 171.4 and is sent as
            // 171. The clamp keeps the result within 0..192.
            send_data[2] = (byte)(gain * 2.0f + 192.0f);

            return 0;
        }
        static public ErrorLog Create_SendLCDPassword(ProtocolTypeMan protocol, int pswd, out byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.SECURITY_SEND_LCDPASSWORD;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECURITY_SEND_LCDPASSWORD;
            // The password integer goes into bytes 1..4 in host byte order, right after the
            // opcode.
            byte[] buf = BitConverter.GetBytes(pswd);
            Array.Copy(buf, 0, send_data, 1, 4);
            return 0;
        }       
        /// <summary>
        /// Writes the PIN code as 16 bits. From BLUETOOTHPARAMS on, it adds a flags byte; earlier
        /// firmware gets only the 4-byte opcode-plus-PIN message.
        /// </summary>
        static public ErrorLog Create_SendBluetothParams(ProtocolTypeMan protocol, uint rev, BluetoothInfo param, bool? bVisible, out byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.SECURITY_SEND_BLUETOOTH;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.BLUETOOTHPARAMS))
                len_send = 4;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.SECURITY_SEND_BLUETOOTH;
            // The cast keeps only the low 16 bits of the pincode.
            short pincode = (short)param.pincode;
            byte[] buf = BitConverter.GetBytes(pincode);
            Array.Copy(buf, 0, send_data, 2, 2);
            if (rev >= CommonDef.GetFWRevChange(RevChange.BLUETOOTHPARAMS))
            {
                send_data[4] = (byte)(param.bEnable ? 1 : 0);
                send_data[4] += (byte)(((param.bAutoVisible ? 1 : 0) & 1) << 1);
                // bVisible is tri-state: true sets bit 2, false sets bit 3, and null sets neither,
                // leaving visibility unchanged in the message.
                if (bVisible == true)
                    send_data[4] += (byte)((1) << 2);
                else if (bVisible == false)
                    send_data[4] += (byte)((1) << 3);
            }

            return 0;
        }
        static public ErrorLog Create_SendCurrentLiveMemInfo(ProtocolTypeMan protocol, uint rev, int lv, LiveInfo info, out byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.LIVEMEM_SET_DATA;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.LIVEMEM_SET_DATA;
            // Byte 1 holds the live memory index in its low 3 bits (0..7) and the modified flag in
            // bit 3.
            send_data[1] = (byte)((((info.bModified ? 1 : 0) & 1) << 3) + (lv & 0x07));
            // The wizard-valid bit is only sent for revisions from WIZARDVALIDFLAG up to, but not
            // including, MATRIX_MOD.
            if(rev >= CommonDef.GetFWRevChange(RevChange.WIZARDVALIDFLAG) &&
               rev <  CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
                send_data[1] += (byte)(((info.IsWizardDataValid ? 1 : 0) & 1) << 4);

            send_data[2] = (byte)info.preset;

            return 0;
        }
        /// <summary>
        /// Defines or removes a source. Byte 2 holds the 5-bit ID (0..31) and an in-use flag in bit
        /// 7, followed by the label.
        /// </summary>
        static public ErrorLog Create_SendSourceSettings(ProtocolTypeMan protocol, int ID, SourceParams param, bool bRemove, out byte[] send_data, out int len_send, out int len_rcvd)
        {
            len_send = LenSend.SOURCE_SET_PARAMS;
            len_rcvd = (protocol == ProtocolTypeMan.HA_LE) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.SOURCE_SET_PARAMS;
            bool bUse = true;
            // A null param is treated like a removal, so only the ID goes out with the in-use bit
            // clear and an all-zero label.
            if(param == null || bRemove)
                bUse = false;
            send_data[2] = (byte)((ID & 0x1f) + (((bUse ? 1 : 0) & 1) << 7));
            if(bUse)
            {
                // The label is cut to DSPNAME_MAXLEN characters, each reduced to its low 8 bits;
                // unused label bytes stay zero.
                char[] buf = param.label.ToCharArray();
                for(int i=0; i<Math.Min(CommonDef.DSPNAME_MAXLEN, buf.Length); i++)
                    send_data[3 + i] = (byte)buf[i];
            }

            return 0;
        }
    }
}
