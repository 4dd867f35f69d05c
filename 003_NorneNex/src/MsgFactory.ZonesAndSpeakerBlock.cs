/*
 * Builds the byte payloads for device commands: speaker blocks, the spatializer, race and upmixer
 * settings, zones, board status, master gain and output reference levels. Each static method
 * allocates send_data, writes a two-byte header (SECONDARY_MSG_SET, then the command opcode) and
 * puts fields at fixed offsets. It reports through ref parameters how many bytes to send and how
 * many reply bytes to expect. Several methods compare the firmware revision `rev` against
 * CommonDef.GetFWRevChange thresholds and switch to shorter legacy lengths or layouts. Multi-byte
 * values go through BitConverter, so their byte order follows the host.
 */
using System;
using System.Linq;
using System.Text;
using Shared;

namespace veltaVik
{
    using CommonDefLibrary;

    public partial class MsgFactory
    {
        /// <summary>
        /// Chooses one of three request layouts by firmware revision. The first matching branch
        /// wins, so a revision below both thresholds gets a 2-byte request and a 162-byte reply. A
        /// revision between the two thresholds gets a 2-byte request and a 321-byte reply. Only the
        /// newest firmware keeps the LenSend/LenRcvd defaults and a channel byte.
        /// </summary>
        static public ErrorLog Create_GetOutputHWRefLevel(uint rev, int ch, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // default command message (changed after FW ver.
            len_send = LenSend.DEVINFO_GET_OUTREFLVL;
            len_rcvd = LenRcvd.DEVINFO_ACK_OUTREFLVL;

            if (rev < CommonDef.GetFWRevChange(RevChange.CODEC_VOLTREF))
            {
                len_send = 2; len_rcvd = 162;
            }
            else if (rev < CommonDef.GetFWRevChange(RevChange.CODEC_REFfromDEVICE))
            {
                len_send = 2; len_rcvd = 321;
            }
                        
            // Create payload
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET; 
            send_data[1] = DevOpcode.DEVINFO_GET_OUTREFLVL;            
            // The channel byte exists only in the newest layout; the legacy buffers are 2 bytes
            // long, so writing index 2 there would throw. The channel is masked to 6 bits, so ch
            // 65 is sent as 1.
            if (rev >= CommonDef.GetFWRevChange(RevChange.CODEC_REFfromDEVICE))
                send_data[2] = (byte)(ch & 0x3f);

            return ErrorLog.NONE;
        }


        /// <summary>
        /// Encodes one speaker block's gain, delay, ID and optionally its speaker way, and applies
        /// it to every channel flagged in vch. Set commands like this one expect a longer
        /// acknowledgement when protocol is HEARING_LOOP.
        /// </summary>
        static public ErrorLog Create_SendSpeakerBlockParams(ProtocolTypeMan protocol, uint rev, bool[] vch, int lench, SpeakerBlockChannelParams param, ref byte[] send_data,
            ref int len_send, ref int len_rcvd)
        {
            // Create payload containing multiple parameter blocks
            len_send = LenSend.OUTMOD_SET_SPKBLOCK;
            len_rcvd = (protocol == ProtocolTypeMan.HEARING_LOOP) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];

            byte[] BArray;

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.OUTMOD_SET_SPKBLOCK;

            int i_limit = Math.Min(lench, 32);
            // Packs one bit per channel into a mask starting at byte 2. Channel ich goes to byte 2
            // + ich / NUMCHDSP_MAX, bit ich % NUMCHDSP_MAX, so byte 2 fills first and then byte 3.
            // The += acts as a bitwise OR because each bit is added once into a fresh zeroed
            // array. vch must hold at least lench entries, and the mask must end before byte 6.
            for (int ich = 0; ich < lench; ich++)
            {
                int iPair = ich / CommonDef.NUMCHDSP_MAX;
                int offsetch = ich % CommonDef.NUMCHDSP_MAX;
                send_data[2 + iPair] += (byte)(((vch[ich] == true ? 1 : 0) & 0x1) << offsetch);
            }

            // Bit 0 enables gain and bit 1 enables delay. For example, gain on and delay off gives
            // 0x01, and the next line makes it 0x05.
            send_data[6] = (byte)((((param.bEnableGAIN == true) ? 1 : 0) & 0x1) + ((((param.bEnableDELAY == true) ? 1 : 0) & 0x1) << 1));
            send_data[6] += 4; // Set enable

            // speaker ID
            BArray = BitConverter.GetBytes(param.speakerID);
            // The ID takes BArray.Length bytes, so its width follows the type of speakerID; gain
            // starts at byte 11, leaving room for four bytes.
            Array.Copy(BArray, 0, send_data, 7, BArray.Length);

            // gain
            float val_f = (float)Math.Pow(10.0, param.gain.gain / 20.0);
            // Phase inversion is carried only as the sign of the linear gain, so -6 dB inverted is
            // sent as about -0.501.
            if (param.gain.bPhaseInv == true) val_f *= -1.0f;
            BArray = BitConverter.GetBytes(val_f);
            Array.Copy(BArray, 0, send_data, 11, BArray.Length);

            // delay (ms)
            val_f = (float)param.delay.delay_time;
            BArray = BitConverter.GetBytes(val_f);
            Array.Copy(BArray, 0, send_data, 15, BArray.Length);

            // Older firmware leaves byte 19 at zero, so the speaker way is only sent from
            // SPEAKERBLOCK_UPD on.
            if (rev >= CommonDef.GetFWRevChange(RevChange.SPEAKERBLOCK_UPD))
            {
                send_data[19] = (byte)param.speakerWay; // speaker way
            }

            return ErrorLog.NONE;
        }

        /// <summary>
        /// Requests one channel's speaker block. The channel is masked to 6 bits in byte 2, and lv
        /// is masked to 3 bits and placed in the upper nibble of byte 3: lv 5 gives 0x50, and lv 9
        /// wraps to 0x10.
        /// </summary>
        static public ErrorLog Create_GetSpeakerBlockParams(int lv, int ch, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // Create payload
            len_send = LenSend.OUTMOD_GET_SPKBLOCK;
            len_rcvd = LenRcvd.OUTMOD_ACK_SPKBLOCK;
            send_data = new byte[len_send];
            
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.OUTMOD_GET_SPKBLOCK;
            send_data[2] = (byte)(ch & 0x3f);
            send_data[3] = (byte)((lv & 0x07) << 4);

            return ErrorLog.NONE;
        }


        /// <summary>
        /// Byte 2 is a one-hot pair mask: iPair 2 gives 0x04, and iPair 8 or above shifts out of
        /// the byte and gives 0. In byte 3, bit 0 is set when bypass is false, so it means
        /// "processing active", and bit 1 carries bEnable. For example, bypass false and bEnable
        /// true give 0x03.
        /// </summary>
        static public ErrorLog Create_SendSpatializerParams(ProtocolTypeMan protocol, int iPair, SpatializerChannelParams params_left, SpatializerChannelParams params_right, bool bEnable, bool bypass,
        ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // Create payload containing multiple parameter blocks
            len_send = LenSend.INMOD_SET_SPATIALIZER;
            len_rcvd = (protocol == ProtocolTypeMan.HEARING_LOOP) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.INMOD_SET_SPATIALIZER;
            send_data[2] = (byte)(1 << iPair);
            send_data[3] = (byte)((((bypass == true) ? 0 : 1) & 0x01) + ((((bEnable == true) ? 1 : 0) & 0x01) << 1));

            float val = 0;
            byte[] BArray;

            // The six floats interleave left and right: delays at 4 and 8, alpha at 12 and 16,
            // beta at 20 and 24.
            val = (float)params_left.delay;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 4, BArray.Length);

            val = (float)params_right.delay;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 8, BArray.Length);

            val = (float)params_left.alpha;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 12, BArray.Length);

            val = (float)params_right.alpha;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 16, BArray.Length);

            val = (float)params_left.beta;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 20, BArray.Length);

            val = (float)params_right.beta;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 24, BArray.Length);

            return ErrorLog.NONE;
        }

        /// <summary>
        /// Firmware older than AUDIO3D_RACEXO gets a 40-byte payload with no crossover fields. Its
        /// bytes 28 onward stay zero, and byte 3 carries only bits 0 to 2: active (not bypassed),
        /// enable and head shadow.
        /// </summary>
        static public ErrorLog Create_SendRaceParams(ProtocolTypeMan protocol, uint rev, int iPair, RaceChannelParams param, bool bEnable, bool bypass,
        ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // Create payload containing multiple parameter blocks
            len_send = LenSend.INMOD_SET_RACE;

            len_rcvd = (protocol == ProtocolTypeMan.HEARING_LOOP) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDef.GetFWRevChange(RevChange.AUDIO3D_RACEXO))
                len_send = 40;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.INMOD_SET_RACE;
            send_data[2] = (byte)(1 << iPair);
            send_data[3] = (byte)((((bypass == true) ? 0 : 1) & 0x01));
            send_data[3] += (byte)((((bEnable == true) ? 1 : 0) & 0x01) << 1);
            send_data[3] += (byte)((((param.bEnableHeadShadow == true) ? 1 : 0) & 0x01) << 2);
            // Newer firmware adds the crossover enable as bit 3 and a filter shape code in bits 4
            // and 5: Butterworth 1, Linkwitz 2, Bessel 3. Any other shape leaves the code at 0.
            if (rev >= CommonDef.GetFWRevChange(RevChange.AUDIO3D_RACEXO))
            {
                send_data[3] += (byte)((((param.bEnableXo == true) ? 1 : 0) & 0x01) << 3);
                if (param.xo.shape == FilterShape.LINKwitz)
                    send_data[3] += (byte)(2 << 4);
                else if (param.xo.shape == FilterShape.BUTTERworth)
                    send_data[3] += (byte)(1 << 4);
                else if (param.xo.shape == FilterShape.BESSEL)
                    send_data[3] += (byte)(3 << 4);
            }

            float val = 0;
            byte[] BArray;

            val = (float)param.delay;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 4, BArray.Length);

            val = (float)param.angle;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 8, BArray.Length);

            // Attenuation and, further down, gain are both sent as linear factors: an attenuation
            // of -20 dB becomes 0.1.
            val = (float)Math.Pow(10.0, param.attenuation / 20.0);
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 12, BArray.Length);

            val = (float)param.headradius;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 16, BArray.Length);

            val = (float)Math.Pow(10.0, param.gain / 20.0);
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 20, BArray.Length);

            val = (float)param.wet;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 24, BArray.Length);

            if (rev >= CommonDef.GetFWRevChange(RevChange.AUDIO3D_RACEXO))
            {
                // Each slope is sent as slope / 6 - 1 in a nibble, slope1 low and slope2 high.
                // slope1 24 and slope2 12 give 3 and 1, so the byte is 0x13. A slope of 0 becomes
                // -1, which the mask turns into 0x0F.
                send_data[28] = (byte)(((((int)(param.xo.slope2) / 6 - 1) & 0x0f) << 4) + (((int)(param.xo.slope1) / 6 - 1) & 0x0f));

                val = (float)param.xo.freq1;
                BArray = BitConverter.GetBytes(val);
                Array.Copy(BArray, 0, send_data, 29, BArray.Length);

                val = (float)param.xo.freq2;
                BArray = BitConverter.GetBytes(val);
                Array.Copy(BArray, 0, send_data, 33, BArray.Length);
            }

            return ErrorLog.NONE;
        }

        /// <summary>
        /// Encodes the upmixer for one channel pair, using the same pair mask and active/enable
        /// bits as the spatializer. Byte 3 also carries surround enable in bit 2, rear out-of-phase
        /// in bit 3, and the upmix type in the upper nibble, masked to 4 bits.
        /// </summary>
        static public ErrorLog Create_SendUpmixerParams(ProtocolTypeMan protocol, int iPair, UpmixerChannelParams param, bool bEnable, bool bypass, 
            ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // Create payload containing multiple parameter blocks
            len_send = LenSend.INMOD_SET_UPMIXER;
            len_rcvd = (protocol == ProtocolTypeMan.HEARING_LOOP) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.INMOD_SET_UPMIXER;
            send_data[2] = (byte)(1 << iPair);
            send_data[3] = (byte)((((bypass == true) ? 0 : 1) & 0x01));
            send_data[3] += (byte)((((bEnable == true) ? 1 : 0) & 0x01) << 1);
            send_data[3] += (byte)((((param.surround.bEnable == true) ? 1 : 0) & 0x01) << 2);
            send_data[3] += (byte)((((param.surround.bRearOutOfPhase == true) ? 1 : 0) & 0x01) << 3);
            send_data[3] += (byte)(((int)(param.type) & 0x0f) << 4);

            float val = 0;
            byte[] BArray;

            // surround gain
            val = (float)Math.Pow(10.0, param.surround.gain / 20.0);
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 4, 4);

            // surround delay
            val = (float)param.surround.delay;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 8, 4);

            // surround LPF freq
            val = (float)param.surround.freq;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 12, 4);

            // fixed angle
            val = (float)param.fixedupmix.angle;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 16, 4);

            // circular speed
            val = (float)param.circular.speed;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 20, 4);

            // moving signal and others
            send_data[24] = (byte)((((param.circular.bCounterClockwise == true) ? 1 : 0) & 0x01));
            send_data[24] += (byte)(((int)(param.moving_signal) & 0x03) << 6);
            byte num_pos_b = 0;
            // The count is encoded as log2(n) - 1: 8 positions give code 2, which becomes 0x04
            // after the shift. A count not listed leaves code 0, the same as 2 positions.
            switch (param.random.numpos)
            {
                case 2: num_pos_b = 0x00; break;
                case 4: num_pos_b = 0x01; break;
                case 8: num_pos_b = 0x02; break;
                case 16: num_pos_b = 0x03; break;
                case 32: num_pos_b = 0x04; break;
            }
            send_data[24] += (byte)(num_pos_b << 1);

            // geometry params
            val = (float)param.geometry.width;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 25, 4);

            val = (float)param.geometry.length;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 29, 4);

            // center gain
            val = (float)Math.Pow(10.0, param.center.gain / 20.0);
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 33, 4);

            val = (float)param.random.lockpos;
            BArray = BitConverter.GetBytes(val);
            Array.Copy(BArray, 0, send_data, 37, 4);

            // geometry mode
            send_data[41] = (byte)((int)(param.geometry.config) & 0x07);

            return ErrorLog.NONE;
        }

        /// <summary>
        /// Requests board status. Firmware older than HLMSG uses a bare 2-byte request, expects a
        /// 242-byte reply and marks the payload SIMPLE. Newer firmware sends idMsg in bytes 2 to 5
        /// and a page index in byte 6, keeping only its low 8 bits, and marks the payload COMPLEX.
        /// </summary>
        static public ErrorLog Create_GetBoardStatus(uint rev, int idMsg, int iPg, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            // Create payload
            msg_ver = PayloadVerMan.COMPLEX;
            len_send = LenSend.DEVICE_GET_BOARDCURRSTATUS;
            len_rcvd = LenRcvd.DEVICE_ACK_BOARDCURRSTATUS;

            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                msg_ver = PayloadVerMan.SIMPLE;
                len_send = 2; len_rcvd = 242;
            }

            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.DEVICE_GET_BOARDCURRSTATUS;
            if (rev >= CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                byte[] BArray;
                BArray = BitConverter.GetBytes(idMsg);
                Array.Copy(BArray, 0, send_data, 2, 4);
                send_data[6] = (byte)(iPg);
            }

            return ErrorLog.NONE;
        }

        static public ErrorLog Create_GetMasterParams(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.MISC_GET_LIVEMASTERGAIN;
            len_rcvd = LenRcvd.MISC_ACK_LIVEMASTERGAIN;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.MISC_GET_LIVEMASTERGAIN;
            return ErrorLog.NONE;
        }

        /// <summary>
        /// Carries no arguments beyond the header; only the expected acknowledgement length depends
        /// on protocol.
        /// </summary>
        static public ErrorLog Create_SendRemoveAllZones(ProtocolTypeMan protocol, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.ZONE_SEND_REMOVEALL;
            len_rcvd = (protocol == ProtocolTypeMan.HEARING_LOOP) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.ZONE_SEND_REMOVEALL;

            return ErrorLog.NONE;
        }

        /// <summary>
        /// The zone ID goes to bytes 6 to 9 for a new zone and bytes 2 to 5 for an existing one;
        /// the other slot stays zero.
        /// </summary>
        static public ErrorLog Create_SendZoneParam(uint ID, bool bNew, bool bRemove, int lv, ZoneParams param, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.ZONE_SET_PARAMS;
            len_rcvd = LenRcvd.ZONE_SET_PARAMS;
            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.ZONE_SET_PARAMS;
            if (bNew == true)
            {
                byte[] BArray;
                BArray = BitConverter.GetBytes(ID);
                Array.Copy(BArray, 0, send_data, 6, 4);
            }
            else
            {
                byte[] BArray;
                BArray = BitConverter.GetBytes(ID);
                Array.Copy(BArray, 0, send_data, 2, 4);
            }

            // A removal sets only flag 0x80 in byte 11 and leaves every parameter byte zero.
            if (bRemove == true)
            {
                send_data[11] = 0x80;
            }
            else
            {
                // Gain is clamped to the range -96 to 0 dB and sent in half-dB steps as gain * 2 +
                // 192. 0 dB gives 192, -96 dB gives 0 and -10.5 dB gives 171. The cast truncates
                // remainders, so -10.3 dB gives 171.4, which is sent as 171.
                double dummy_gain = param.data.zone_gain.gain;
                if (dummy_gain > 0) { dummy_gain = 0; }
                if (dummy_gain < -96) { dummy_gain = -96; }
                send_data[10] = (byte)((dummy_gain * 2) + 192);
                send_data[11] = (byte)((((param.data.bMute == true) ? 1 : 0) & 0x01));
                send_data[11] += (byte)((((param.data.bLinkLR == true) ? 1 : 0) & 0x01) << 1);

                // Writes at most DSPNAME_MAXLEN characters from byte 12, one byte each. Each char
                // keeps only its low 8 bits, and shorter labels leave the remaining bytes zero.
                int ilen = Math.Min(CommonDef.DSPNAME_MAXLEN, param.label.Length);
                byte[] BArray;

                for (int ic = 0; ic < ilen; ic++)
                    send_data[12 + ic] = (byte)(param.label[ic]);

                BArray = BitConverter.GetBytes(param.data.color);
                Array.Copy(BArray, 0, send_data, 24, 4);

                short val_short;
                // Positions are truncated to 16-bit shorts and written as two bytes each; width
                // and height use the same encoding at bytes 38 and 40.
                val_short = (short)param.data.posx;
                BArray = BitConverter.GetBytes(val_short);
                Array.Copy(BArray, 0, send_data, 28, 2);

                val_short = (short)param.data.posy;
                BArray = BitConverter.GetBytes(val_short);
                Array.Copy(BArray, 0, send_data, 30, 2);

                // Byte 32 packs seven flags into bits 0 to 6, in the order they are written.
                send_data[32] = (byte)((param.data.bCheckMic == true) ? 1 : 0);
                send_data[32] += (byte)(((param.data.bCheckNoisyEnv == true) ? 1 : 0) << 1);
                send_data[32] += (byte)(((param.data.isMinimized == true) ? 1 : 0) << 2);
                send_data[32] += (byte)(((param.data.bSrcMultiSel == true) ? 1 : 0) << 3);
                send_data[32] += (byte)(((param.data.bSrcAutoSel == true) ? 1 : 0) << 4);
                send_data[32] += (byte)(((param.data.bManualOutLvl == true) ? 1 : 0) << 5);
                send_data[32] += (byte)(((param.data.bUseLight == true) ? 1 : 0) << 6);
                // Byte 33 is shared. With manual output level it holds the negated level, so -20
                // becomes 20; otherwise it holds the mic threshold.
                if (param.data.bManualOutLvl == true)
                    send_data[33] = (byte)(-param.data.outLvl);
                else
                    send_data[33] = (byte)(param.data.thMic);
                send_data[34] = (byte)(param.data.gainmax);
                // The perceptual preset takes the low nibble and the range the high nibble, each
                // masked to 4 bits.
                send_data[35] = (byte)(((int)(param.data.percept_preset) & 0x0f));
                send_data[35] += (byte)(((int)(param.data.percept_range) & 0x0f) << 4);
                int idx_mic = param.data.mic_idx;
                send_data[36] = (byte)(idx_mic);
                send_data[37] = (byte)(((int)(param.data.percept_mode) & 0x0f));

                val_short = (short)param.data.width;
                BArray = BitConverter.GetBytes(val_short);
                Array.Copy(BArray, 0, send_data, 38, 2);
                val_short = (short)param.data.height;
                BArray = BitConverter.GetBytes(val_short);
                Array.Copy(BArray, 0, send_data, 40, 2);

                send_data[42] = (byte)(param.data.micLvl);
            }

            return ErrorLog.NONE;
        }

        /// <summary>
        /// Firmware older than HLMSG gets a 3-byte request carrying only lv, masked to 3 bits.
        /// Newer firmware gets idMsg in bytes 2 to 5, first_idx as a 16-bit value in bytes 7 and 8,
        /// and an unmasked lv in byte 9, leaving byte 6 zero. A first_idx above 32767 wraps when
        /// cast to short.
        /// </summary>
        static public ErrorLog Create_GetZoneList(uint rev, int idMsg, int first_idx, int lv, ref byte[] send_data, ref int len_send, ref int len_rcvd,
    ref PayloadVerMan msg_ver)
        {
            len_send = LenSend.ZONE_GET_IDLIST;
            len_rcvd = LenRcvd.ZONE_ACK_IDLIST;

            msg_ver = PayloadVerMan.COMPLEX;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 3; len_rcvd = 130; msg_ver = PayloadVerMan.SIMPLE;
            }

            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.ZONE_GET_IDLIST;

            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                send_data[2] = (byte)(lv & 0x07);
            }
            else
            {
                byte[] BArray;

                BArray = BitConverter.GetBytes(idMsg);
                Array.Copy(BArray, 0, send_data, 2, 4);

                BArray = BitConverter.GetBytes((short)first_idx);
                Array.Copy(BArray, 0, send_data, 7, 2);
                send_data[9] = (byte)(lv);
            }

            return ErrorLog.NONE;
        }


        /// <summary>
        /// The legacy layout is 7 bytes: lv, masked to 3 bits, then the zone ID in bytes 3 to 6.
        /// The newer layout puts idMsg at 2 to 5, first_idx at 10 and 11, lv at 12 and the ID at 13
        /// to 16, with bytes 6 to 9 left zero.
        /// </summary>
        static public ErrorLog Create_GetZoneParam(uint rev, int idMsg, uint ID, int lv, int first_idx, ref byte[] send_data, ref int len_send, ref int len_rcvd,
    ref PayloadVerMan msg_ver)
        {
            // Create payload
            len_send = LenSend.ZONE_GET_PARAMS;
            len_rcvd = LenRcvd.ZONE_ACK_PARAMS;

            msg_ver = PayloadVerMan.COMPLEX;
            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 7; len_rcvd = 121; msg_ver = PayloadVerMan.SIMPLE;
            }

            send_data = new byte[len_send];

            send_data[0] = DevOpcode.SECONDARY_MSG_SET;
            send_data[1] = DevOpcode.ZONE_GET_PARAMS;

            if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                send_data[2] = (byte)(lv & 0x07);
                byte[] BArray;
                BArray = BitConverter.GetBytes(ID);
                Array.Copy(BArray, 0, send_data, 3, 4);
            }
            else
            {
                byte[] BArray;

                BArray = BitConverter.GetBytes(idMsg);
                Array.Copy(BArray, 0, send_data, 2, 4);

                BArray = BitConverter.GetBytes((short)first_idx);
                Array.Copy(BArray, 0, send_data, 10, 2);
                send_data[12] = (byte)(lv);

                BArray = BitConverter.GetBytes(ID);
                Array.Copy(BArray, 0, send_data, 13, 4);
            }

            return ErrorLog.NONE;
        }
    }
}
