/*
 * Builds the outgoing request frames for a device protocol: each Create_ method allocates
 * send_data, puts a device opcode in byte 0 and packs its arguments behind it at fixed byte
 * offsets. Each method also reports the frame length to send and the reply length to expect, both
 * taken from the LenSend and LenRcvd tables. When a protocol or firmware revision is passed in, it
 * can change the expected reply length and decide which fields are written or which layout is
 * used. Multi-byte values go through BitConverter in the host byte order, and floats are single
 * precision. Level values in dB are turned into linear amplitude as 10^(dB/20) before they are
 * written.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Windows;

using Shared;

using CommonDefLibrary;


namespace veltaVik
{
    public partial class MsgFactory
    {
        /// <summary>
        /// message: master live params
        /// </summary>
        public static ErrorLog Create_SendMasterParams(ProtocolTypeMan protocol, MasterLiveParams p, bool bSlowlyUpdate, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // Frame layout: byte 0 is the opcode, bytes 1-4 hold the linear gain as a float, and
            // byte 5 holds the slow-update flag.
            len_send = LenSend.MISC_SET_LIVEMASTERGAIN;
            // The HL protocol acknowledges with a different reply length, so callers must pass the
            // protocol in use to read the reply correctly.
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.MISC_SET_LIVEMASTERGAIN;

            // Converts dB to linear amplitude. For example, a gain of -20 gives 10^-1 = 0.1.
            float g = (float)Math.Pow(10, p.gain / 20);
            // A muted channel, or any gain at or below -72, sends 10^-5 (the linear value of -100
            // dB) instead of the computed value.
            if (p.bMute || (p.gain <= -72))
                g = (float)Math.Pow(10, -5);
            byte[] b = BitConverter.GetBytes(g);
            Array.Copy(b, 0, send_data, 1, 4);
            send_data[5] = Convert.ToByte(bSlowlyUpdate);

            return ErrorLog.None;
        }

        /// <summary>
        /// Rejects a serial number of zero before any output is touched, so on BadArgs send_data
        /// and the lengths keep whatever the caller passed in.
        /// </summary>
        public static ErrorLog Create_SendNewIP(ulong SN, byte[] IP, byte[] submask, byte[] gateway, bool bDHCP, bool bResetTCPSocket, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            if (SN == 0)
                return ErrorLog.BadArgs;

            len_send = LenSend.BROADCAST_SET_ETHINFO;
            len_rcvd = LenRcvd.BROADCAST_ACK_ETHINFO;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.BROADCAST_SET_ETHINFO;

            // The 8-byte serial number fills bytes 1-8, IP bytes 9-12, subnet mask bytes 13-16 and
            // gateway bytes 17-20. IP, submask and gateway must each hold at least four entries.
            byte[] b = BitConverter.GetBytes(SN);
            Array.Copy(b, 0, send_data, 1, 8);

            send_data[9] = IP[0];
            send_data[10] = IP[1];
            send_data[11] = IP[2];
            send_data[12] = IP[3];

            send_data[13] = submask[0];
            send_data[14] = submask[1];
            send_data[15] = submask[2];
            send_data[16] = submask[3];

            if ((gateway[0] == 0 && gateway[1] == 0 && gateway[2] == 0 && gateway[3] == 0)
                || (gateway[0] == 255 && gateway[1] == 255 && gateway[2] == 255 && gateway[3] == 255)
                  || (gateway[0] == 127 && gateway[1] == 0 && gateway[2] == 0 && gateway[3] == 1))
            {
                send_data[17] = 10;
                send_data[18] = 1;
                send_data[19] = 1;
                send_data[20] = 1;
            }
            else
            {
                send_data[17] = gateway[0];
                send_data[18] = gateway[1];
                send_data[19] = gateway[2];
                send_data[20] = gateway[3];
            }

            // Byte 21 is a flag field: bit 0 holds DHCP and bit 1 the TCP socket reset. For
            // example, both set gives 3.
            send_data[21] = Convert.ToByte((bDHCP ? 1 : 0) & 1);
            send_data[21] += Convert.ToByte(((bResetTCPSocket ? 1 : 0) & 1) << 1);

            // Bytes 22-25 are always written with these fixed values, whatever the arguments.
            send_data[22] = 255;
            send_data[23] = 0;
            send_data[24] = 0;
            send_data[25] = 0;

            // The discovery port from CommonDef goes as a 2-byte value into bytes 26-27.
            ushort port = (ushort)CommonDef.DEFAULT_SWPORT_DISC;
            b = BitConverter.GetBytes(port);
            Array.Copy(b, 0, send_data, 26, 2);

            return ErrorLog.None;
        }


        /// <summary>
        /// Query frame with only the opcode byte set. The remaining bytes of the LenSend length
        /// stay zero.
        /// </summary>
        public static ErrorLog Create_GetDeviceFWInfo(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVINFO_GET_FWINFO;
            len_rcvd = LenRcvd.DEVINFO_ACK_FWINFO;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.DEVINFO_GET_FWINFO;

            return ErrorLog.None;
        }

        public static ErrorLog Create_GetDeviceBoardInfo(uint rev, int SWrev, int manID, ulong ts, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVINFO_GET_BOARDINFO;
            len_rcvd = LenRcvd.DEVINFO_ACK_BOARDINFO;

            // Firmware older than the SOURCESnMORE revision gets a one-byte frame holding just the
            // opcode. Newer firmware receives software revision, manufacturer ID and timestamp
            // after it.
            if (rev < CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.SOURCESnMORE))
                len_send = 1;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.DEVINFO_GET_BOARDINFO;

            if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.SOURCESnMORE))
            {
                // SWrev and manID are cut to 16 bits, so values above 65535 lose their high bits.
                // They go into bytes 1-2 and 3-4.
                ushort sw = (ushort)SWrev;
                byte[] b = BitConverter.GetBytes(sw);
                Array.Copy(b, 0, send_data, 1, 2);

                ushort man = (ushort)manID;
                b = BitConverter.GetBytes(man);
                Array.Copy(b, 0, send_data, 3, 2);

                // The timestamp is shifted right by 16 bits and its 8 bytes are copied into bytes
                // 5-12.
                ts >>= 16;
                b = BitConverter.GetBytes(ts);
                Array.Copy(b, 0, send_data, 5, 8);      // ts is very shot, 48bit, ok to take lower bits
            }

            // From the HWPRESET revision on, byte 11 carries the infinite-timeout admin setting.
            // It is written after the timestamp copy, so it replaces that byte of the copied
            // value.
            if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.HWPRESET))
            {
                send_data[11] = Convert.ToByte(AdminSettingsManager.Instance.InfiniteDeviceTimeout ? 1 : 0);
            }

            return ErrorLog.None;
        }

        public static ErrorLog Create_GetDeviceIOInfo(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVINFO_GET_IOINFO;
            len_rcvd = LenRcvd.DEVINFO_ACK_IOINFO;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.DEVINFO_GET_IOINFO;

            return ErrorLog.None;
        }

        /// <summary>
        /// HL variant of the IO info query. It uses the same opcode as the plain query but a longer
        /// frame: byte 1 stays zero, the message ID fills bytes 2-5, and byte 6 holds the page
        /// number cut to 8 bits.
        /// </summary>
        public static ErrorLog Create_GetDeviceIOInfo_HL(int idMsg, int iPg, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVINFO_GET_IOINFO_HL;
            len_rcvd = LenRcvd.DEVINFO_ACK_IOINFO_HL;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.DEVINFO_GET_IOINFO;

            byte[] b = BitConverter.GetBytes(idMsg);
            Array.Copy(b, 0, send_data, 2, 4);

            send_data[6] = (byte)iPg;

            return ErrorLog.None;
        }

        public static ErrorLog Create_GetDeviceNameAndID(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVINFO_GET_IDNAME;
            len_rcvd = LenRcvd.DEVINFO_ACK_IDNAME;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.DEVINFO_GET_IDNAME;

            return ErrorLog.None;
        }

        /// <summary>
        /// The page number is masked to its low three bits, so only pages 0-7 can be asked for. For
        /// example, a page_info of 9 is sent as 1.
        /// </summary>
        public static ErrorLog Create_GetDeviceAdvancedBoardInfo(int page_info, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVINFO_GET_ADVBOARDINFO;
            len_rcvd = LenRcvd.DEVINFO_ACK_ADVBOARDINFO;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.DEVINFO_GET_ADVBOARDINFO;
            send_data[1] = (byte)(page_info & 7);

            return ErrorLog.None;
        }

        /// <summary>
        /// Same opcode and lengths as the advanced board info query, but byte 1 is 0x80. Its top
        /// bit can never come out of the three-bit page mask, so the device can tell the two
        /// requests apart.
        /// </summary>
        public static ErrorLog Create_GetDaughterBoardInfo(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.DEVINFO_GET_ADVBOARDINFO;
            len_rcvd = LenRcvd.DEVINFO_ACK_ADVBOARDINFO;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.DEVINFO_GET_ADVBOARDINFO;
            send_data[1] = (byte)0x80;

            return ErrorLog.None;
        }

        public static ErrorLog Create_GetPassword(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.SECURITY_GET_PASSWORD;
            len_rcvd = LenRcvd.SECURITY_ACK_PASSWORD;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECURITY_GET_PASSWORD;

            return ErrorLog.None;
        }

        public static ErrorLog Create_GetLCDPassword(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.SECURITY_GET_LCDPASSWORD;
            len_rcvd = LenRcvd.SECURITY_ACK_LCDPASSWORD;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.SECURITY_GET_LCDPASSWORD;

            return ErrorLog.None;
        }

        public static ErrorLog Create_GetLicenceArray(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.LICENCE_GET_ARRAY;
            len_rcvd = LenRcvd.LICENCE_ACK_ARRAY;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.LICENCE_GET_ARRAY;

            return ErrorLog.None;
        }

        public static ErrorLog Create_GetEthernetInfo(ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.MISC_GET_ETHINFO;
            len_rcvd = LenRcvd.MISC_ACK_ETHINFO;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.MISC_GET_ETHINFO;

            return ErrorLog.None;
        }

        /// <summary>
        /// message: ANC
        /// </summary>
        public static ErrorLog Create_SendANCParams(ProtocolTypeMan protocol, uint rev, ANCChannelParams param, bool bReset, bool bypass, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            // For firmware older than the SPLITANCMUTE revision, the acknowledgement length is
            // fixed at 16 whatever the protocol.
            len_send = LenSend.INMOD_SET_ANC;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.SPLITANCMUTE))
                len_rcvd = 16;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.INMOD_SET_ANC;

            // Byte 1 packs the flags. Bit 0 is set when not bypassed, bit 1 is mute 1, bit 2 is
            // set for feedforward (bFeedBack false), bit 3 is feedback neutralization, and bits
            // 4-5 and 6-7 take bits 8-9 of IRlen-1 and FIRlen-1.
            send_data[1] = (byte)((bypass ? 0 : 1) & 1);
            send_data[1] += (byte)(((param.bMute1 ? 1 : 0) & 1) << 1);
            send_data[1] += (byte)(((param.bFeedBack ? 0 : 1) & 1) << 2);       // feedforward = true at beginning
            send_data[1] += (byte)(((param.bFBackNeutralization ? 1 : 0) & 1) << 3);
            // The lengths are sent minus one as 10-bit values split over two bytes. For example,
            // IRlen 1024 gives 1023: (1023 & 768) >> 8 = 3 goes into bits 4-5 here, and 1023 & 255
            // = 255 goes into byte 7.
            send_data[1] += (byte)((((param.IRlen - 1) & 768) >> 8) << 4);
            send_data[1] += (byte)((((param.FIRlen - 1) & 768) >> 8) << 6);

            // The low nibble is numANC*numIN and the high nibble numANC*numOUT, each cut to four
            // bits. For example, 2 ANC blocks with 2 inputs and 3 outputs give 4 + (6 << 4) = 100.
            send_data[2] = (byte)((param.numANC * param.numIN & 15) + ((param.numANC * param.numOUT & 15) << 4));
            send_data[3] = (byte)((param.bEnableFN ? 1 : 0) & 1);
            // Byte 3 holds enable FN in bit 0, numANC masked to 0-7 in bits 1-3, the deprecated
            // mixer-on-mute flag in bit 4 only for old firmware, reset in bit 5 and lock update in
            // bit 6. Bit 7 carries eval W mode only from the ANCEVALWMODE revision on.
            send_data[3] += (byte)((param.numANC & 7) << 1);
            if (rev < CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.SPLITANCMUTE))
                send_data[3] += (byte)(((param.bMixerOnMute_deprecated ? 1 : 0) & 1) << 4);
            send_data[3] += (byte)((bReset ? 1 : 0) << 5);
            send_data[3] += (byte)((param.bLockUpdate ? 1 : 0) << 6);
            if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.ANCEVALWMODE))
                send_data[3] += (byte)((param.bEvalWMode ? 1 : 0) << 7);

            // Only firmware before the SPLITANCMUTE revision gets the deprecated mixer map, four
            // 4-bit entries in bytes 4-5. Newer firmware gets zeros there.
            if (rev < CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.SPLITANCMUTE))
            {
                send_data[4] = (byte)(((int)param.mixer_map_deprecated[0] & 15) + (((int)param.mixer_map_deprecated[1] & 15) << 4));
                send_data[5] = (byte)(((int)param.mixer_map_deprecated[2] & 15) + (((int)param.mixer_map_deprecated[3] & 15) << 4));
            }
            send_data[6] = (byte)(param.FIRlen - 1 & 255);
            send_data[7] = (byte)(param.IRlen - 1 & 255);

            // The adaptation step goes as a raw float in bytes 8-11. The input threshold is
            // converted from dB to linear and goes in bytes 12-15.
            float f = (float)param.mu_anc;      // convert to single float
            byte[] b = BitConverter.GetBytes(f);
            Array.Copy(b, 0, send_data, 8, 4);

            f = (float)Math.Pow(10, param.input_th / 20);
            b = BitConverter.GetBytes(f);
            Array.Copy(b, 0, send_data, 12, 4);

            // Byte 16 is only filled on newer firmware: mute 2 in bit 0 from SPLITANCMUTE on, and
            // disable cross IR in bit 1 from ANC_XIR on. Otherwise it stays zero.
            if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.SPLITANCMUTE))
                send_data[16] += (byte)((param.bMute2 ? 1 : 0) & 1);

            if (rev >= CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.ANC_XIR))
                send_data[16] += (byte)(((param.bDisableCrossIR ? 1 : 0) & 1) << 1);

            return ErrorLog.None;
        }

        public static ErrorLog Create_SetANCIdentPath(uint rev, int idxMic, int idxSpk, double[] IR, int delay, int side, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.IDENT_SET_ANCPATH;
            len_rcvd = LenRcvd.IDENT_ACK_SETANCPATH;
            // Firmware older than the IDENT_GETIRINFO revision answers with a 3-byte reply instead
            // of the table length.
            if (rev < CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.IDENT_GETIRINFO))
                len_rcvd = 3;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.IDENT_SET_ANCPATH;
            // Microphone index in the low nibble and speaker index in the high nibble, each masked
            // to 0-15. For example, mic 2 and speaker 3 give 0x32.
            send_data[1] = (byte)((idxMic & 15) + ((idxSpk & 15) << 4));

            // A null IR sends the short form: byte 2 carries the side in its low nibble, and
            // len_send is reduced to the minimum length so only the header goes out.
            if (IR == null)
            {
                send_data[2] = (byte)(side & 15);
                len_send = LenSend.IDENT_ACK_SETANCPATH_MIN;    // shorten the msg
            }
            else
            {
                // With an IR, byte 2 is 15 and the delay fills bytes 3-6. Then exactly 1024
                // coefficients follow as floats from byte 7, so IR must have at least 1024
                // entries.
                send_data[2] = (byte)15;      // maintain 0 value for 4 remaining bits

                byte[] b = BitConverter.GetBytes(delay);
                Array.Copy(b, 0, send_data, 3, 4);

                for (int i = 0; i < 1024; i++)
                {
                    float f = (float)IR[i];
                    b = BitConverter.GetBytes(f);
                    Array.Copy(b, 0, send_data, 7 + i * 4, 4);
                }
            }

            return ErrorLog.None;
        }

        public static ErrorLog Create_SendANCAdaptFilter(ProtocolTypeMan protocol, int mic_idx, int spk_idx, double[] filter, int len, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.INMOD_SET_ANCWFILTER;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.INMOD_SET_ANCWFILTER;
            // Same mic/speaker nibble packing as the identification path message.
            send_data[1] = (byte)((mic_idx & 15) + ((spk_idx & 15) << 4));

            // At most 512 coefficients are copied as floats from byte 2. A shorter len leaves the
            // remaining coefficient bytes zero, and filter must hold at least min(len, 512)
            // entries.
            int len_copy = Math.Min(len, 512);
            for (int i = 0; i < len_copy; i++)
            {
                float f = (float)filter[i];
                byte[] b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 2 + i * 4, 4);
            }

            return ErrorLog.None;
        }

        /// <summary>
        /// messages: Compressor
        /// </summary>

        public static ErrorLog Create_SendCompressor(ProtocolTypeMan protocol, bool[] vch, int lench, CompressorChannelParams param, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.OUTMOD_SET_COMPRESSOR;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.OUTMOD_SET_COMPRESSOR;

            send_data[1] = 0;
            // The channel mask puts channel i in bit i of byte 1, and only the first eight
            // channels are used. For example, {true, false, true} gives 5. vch must have at least
            // min(lench, 8) entries.
            int len_copy = Math.Min(lench, 8);
            for (int i = 0; i < len_copy; i++)
                send_data[1] += (byte)(((vch[i] ? 1 : 0) & 1) << i);
            // Byte 2 holds the compressor enable in bit 0 and the expander enable in bit 1.
            send_data[2] = (byte)((param.bExpander ? 1 : 0) << 1);
            send_data[2] += (byte)((param.bCompressor ? 1 : 0) & 1);

            // Both thresholds are converted from dB to linear amplitude. Ratios and the release
            // and attack times are sent as given, in bytes 11-26.
            float f = (float)Math.Pow(10, param.compThreshold / 20);
            byte[] b = BitConverter.GetBytes(f);
            Array.Copy(b, 0, send_data, 3, 4);

            f = (float)Math.Pow(10, param.expThreshold / 20);
            b = BitConverter.GetBytes(f);
            Array.Copy(b, 0, send_data, 7, 4);

            f = (float)param.compRatio;
            b = BitConverter.GetBytes(f);
            Array.Copy(b, 0, send_data, 11, 4);

            f = (float)param.expRatio;
            b = BitConverter.GetBytes(f);
            Array.Copy(b, 0, send_data, 15, 4);

            f = (float)param.release_time;
            b = BitConverter.GetBytes(f);
            Array.Copy(b, 0, send_data, 19, 4);

            f = (float)param.attack_time;
            b = BitConverter.GetBytes(f);
            Array.Copy(b, 0, send_data, 23, 4);

            return ErrorLog.None;
        }

        /// <summary>
        /// messages: EQ + Dynamics
        /// </summary>

        public static ErrorLog Create_SendEQDynamic(ProtocolTypeMan protocol, uint rev, int idMsg, int iPg, bool[] vch, bool bBypass, EQDynamicChannelParams param, ref byte[] send_data, ref int len_send, ref int len_rcvd, ref PayloadVerMan msg_ver)
        {
            // Two layouts exist. Firmware before the HLMSG revision gets the 149-byte payload
            // version 0, and newer firmware gets version 1 with a message ID and page header.
            // msg_ver tells the caller which layout was built.
            msg_ver = PayloadVerMan._PLV1;
            len_send = LenSend.OUTMOD_SET_EQDYNAMIC;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;
            if (rev < CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                len_send = 149;     // original length of the message
                msg_ver = PayloadVerMan._PLV0;
            }

            send_data = new byte[len_send];
            send_data[0] = DevOpcode.OUTMOD_SET_EQDYNAMIC;

            if (rev < CommonDefLibrary.CommonDef.GetFWRevChange(RevChange.HLMSG))
            {
                // Channel i sets a bit in byte 1 + i / NUMCHDSP_MAX, at bit position i %
                // NUMCHDSP_MAX. The old layout takes at most 16 channels.
                int max_ch = Math.Min(16, vch.Length);
                for (int i = 0; i < max_ch; i++)
                {
                    int idxByte = i / CommonDef.NUMCHDSP_MAX;
                    int offset = i % CommonDef.NUMCHDSP_MAX;
                    send_data[1 + idxByte] += (byte)(((vch[i] ? 1 : 0) & 1) << offset);
                }
                // The old layout carries the sidechain channel in six bits here. The new layout
                // sends it as a 16-bit value at the end of the frame.
                send_data[5] = (byte)((param.sidech.ch & 63));
                // Flag byte: bit 0 is set when not bypassed, bit 1 is detect and bit 2 is trigger.
                // Bits 3-4 code the filter shape (ORDER2 = 1, ORDER3 = 2, ORDER4 = 3, any other
                // shape 0), and bits 5-7 hold the sidechain filter type.
                send_data[6] = (byte)((bBypass ? 0 : 1) & 1);
                send_data[6] += (byte)(((int)param.detect & 1) << 1);
                send_data[6] += (byte)(((int)param.trigger & 1) << 2);

                if (param.sidech.shape == FilterShape.ORDER4)
                    send_data[6] += (byte)24;
                else if (param.sidech.shape == FilterShape.ORDER3)
                    send_data[6] += (byte)16;
                else if (param.sidech.shape == FilterShape.ORDER2)
                    send_data[6] += (byte)8;
                send_data[6] += (byte)(((int)param.sidech.type & 7) << 5);

                // One enable bit per EQ band, band i in bit i.
                for (int i = 0; i < CommonDef.NUMBAND_EQDYN; i++)
                    send_data[7] += (byte)(((param.peq[i].enable ? 1 : 0) & 1) << i);

                // Each slope is stored as slope/6 - 1 in a nibble, slope 2 high and slope 1 low.
                // For example, 24 and 12 give (3 << 4) + 1 = 49.
                send_data[8] = (byte)(((int)param.sidech.slope2 / 6 - 1 & 15) << 4);
                send_data[8] += (byte)(((int)param.sidech.slope1 / 6 - 1 & 15));
                float f = (float)param.sidech.freq1;
                byte[] b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 9, 4);

                f = (float)param.sidech.freq2;
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 13, 4);

                // Threshold and dynamics are converted from dB to linear. Lookahead, attack and
                // release are sent as raw floats.
                f = (float)Math.Pow(10, param.threshold / 20);
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 17, 4);

                f = (float)Math.Pow(10, param.dynamics / 20);
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 21, 4);

                f = (float)param.lookahead_time;
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 25, 4);

                f = (float)param.attack_time;
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 29, 4);

                f = (float)param.release_time;
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 33, 4);

                // Per-band values go into four blocks of floats, in order gain, Q, frequency and
                // target gain. The blocks start at 37, 65, 93 and 121, which leaves 28 bytes, or
                // seven floats, per block. Band i sits at block start + 4*i.
                int offset2 = 0;
                for (int i = 0; i < CommonDef.NUMBAND_EQDYN; i++)
                {
                    f = (float)Math.Pow(10, param.peq[i].gain / 20);
                    b = BitConverter.GetBytes(f);
                    Array.Copy(b, 0, send_data, 37 + offset2, 4);

                    f = (float)param.peq[i].Q;
                    b = BitConverter.GetBytes(f);
                    Array.Copy(b, 0, send_data, 65 + offset2, 4);

                    f = (float)param.peq[i].freq;
                    b = BitConverter.GetBytes(f);
                    Array.Copy(b, 0, send_data, 93 + offset2, 4);

                    f = (float)Math.Pow(10, param.peq[i].gain_target / 20);
                    b = BitConverter.GetBytes(f);
                    Array.Copy(b, 0, send_data, 121 + offset2, 4);

                    offset2 += 4;
                }
            }
            else
            {
                // The version 1 header puts the message ID in bytes 2-5 and the page in byte 6,
                // with byte 1 left zero. It uses the same layout as the HL IO info query.
                byte[] b = BitConverter.GetBytes(idMsg);
                Array.Copy(b, 0, send_data, 2, 4);

                send_data[6] = (byte)iPg;

                // Up to 32 channels, with the mask starting at byte 7. The fields that follow sit
                // 8 bytes later than in the old layout, except the sidechain channel.
                int max_ch = Math.Min(32, vch.Length);
                for (int i = 0; i < max_ch; i++)
                {
                    int idxByte = i / CommonDef.NUMCHDSP_MAX;
                    int offset = i % CommonDef.NUMCHDSP_MAX;
                    send_data[7 + idxByte] += (byte)(((vch[i] ? 1 : 0) & 1) << offset);
                }
                send_data[14] = (byte)(((bBypass ? 0 : 1) & 1));
                send_data[14] += (byte)(((int)param.detect & 1) << 1);
                send_data[14] += (byte)(((int)param.trigger & 1) << 2);

                if (param.sidech.shape == FilterShape.ORDER4)
                    send_data[14] += (byte)24;
                else if (param.sidech.shape == FilterShape.ORDER3)
                    send_data[14] += (byte)16;
                else if (param.sidech.shape == FilterShape.ORDER2)
                    send_data[14] += (byte)8;
                send_data[14] += (byte)(((int)param.sidech.type & 7) << 5);

                for (int i = 0; i < CommonDef.NUMBAND_EQDYN; i++)
                    send_data[15] += (byte)(((param.peq[i].enable ? 1 : 0) & 1) << i);

                send_data[16] = (byte)(((int)param.sidech.slope2 / 6 - 1 & 15) << 4);
                send_data[16] += (byte)(((int)param.sidech.slope1 / 6 - 1 & 15));
                float f = (float)param.sidech.freq1;
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 17, 4);

                f = (float)param.sidech.freq2;
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 21, 4);

                f = (float)Math.Pow(10, param.threshold / 20);
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 25, 4);

                f = (float)Math.Pow(10, param.dynamics / 20);
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 29, 4);

                f = (float)param.lookahead_time;
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 33, 4);

                f = (float)param.attack_time;
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 37, 4);

                f = (float)param.release_time;
                b = BitConverter.GetBytes(f);
                Array.Copy(b, 0, send_data, 41, 4);

                int offset2 = 0;
                for (int i = 0; i < CommonDef.NUMBAND_EQDYN; i++)
                {
                    f = (float)Math.Pow(10, param.peq[i].gain / 20);
                    b = BitConverter.GetBytes(f);
                    Array.Copy(b, 0, send_data, 45 + offset2, 4);

                    f = (float)param.peq[i].Q;
                    b = BitConverter.GetBytes(f);
                    Array.Copy(b, 0, send_data, 73 + offset2, 4);

                    f = (float)param.peq[i].freq;
                    b = BitConverter.GetBytes(f);
                    Array.Copy(b, 0, send_data, 101 + offset2, 4);

                    f = (float)Math.Pow(10, param.peq[i].gain_target / 20);
                    b = BitConverter.GetBytes(f);
                    Array.Copy(b, 0, send_data, 129 + offset2, 4);

                    offset2 += 4;
                }

                // The sidechain channel goes in last as an unsigned 16-bit value in bytes 157-158,
                // so it is no longer limited to six bits.
                b = BitConverter.GetBytes((ushort)param.sidech.ch);
                Array.Copy(b, 0, send_data, 157, 2);
            }
            
            return ErrorLog.None;
        }

        public static ErrorLog Create_SendGainDelay(ProtocolTypeMan protocol, bool[] vch, int lench, double val, bool bGain, int direction, ref byte[] send_data, ref int len_send, ref int len_rcvd)
        {
            len_send = LenSend.IOMOD_SET_GAINDELAY;
            len_rcvd = (protocol == ProtocolTypeMan.HL) ? LenRcvd.MISC_SEND_ACKOK_HL : LenRcvd.MISC_SEND_ACKOK;

            send_data = new byte[len_send];
            // Direction 0 selects the input-module opcode, and any other value selects the output
            // module. Both share one frame layout.
            if (direction == 0)
                send_data[0] = DevOpcode.INMOD_SET_GAINDELAY;
            else
                send_data[0] = DevOpcode.OUTMOD_SET_GAINDELAY;

            send_data[1] = 0;
            int len_copy = Math.Min(lench, 8);
            for (int i = 0; i < len_copy; i++)
                send_data[1] += (byte)(((vch[i] ? 1 : 0) & 1) << i);
            // Bit 0 of byte 2 marks the value as gain when set and as delay when clear.
            send_data[2] = (byte)((bGain ? 1 : 0) & 1);

            // The value is sent as given with no dB conversion, unlike the other level fields
            // here.
            float f = (float)val;
            byte[] b = BitConverter.GetBytes(f);
            Array.Copy(b, 0, send_data, 3, 4);

            return ErrorLog.None;
        }
    }
}
