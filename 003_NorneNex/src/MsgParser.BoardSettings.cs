/*
 * Decodes reply buffers from the device into the caller's board, security, licence, network,
 * audio, amplifier and pin objects. Every parser first checks the leading opcode byte (two bytes
 * for the master gain). On a mismatch it jumps to MSGRET with MSGERR_UNKNOWN_RESPONSE, or
 * MSGERR_MALFORMED_PARAMETER for the invalid-data ack. Otherwise it reads fields at fixed byte
 * offsets, mostly through BitConverter, and returns the MSGERR_DEVICE_NEEDS_UPDATE value it
 * started with. Paged replies are merged into arrays that persist across calls, so each call only
 * writes the slice its page covers. Later fields are read only when a firmware revision or
 * page_max passes a RevChange threshold.
 */
using System;
using System.Linq;

using CommonDefLibrary;
using Shared;

namespace veltaVik
{ 
    public partial class MsgParser
    {

        #region Device level

        /// <summary>
        /// Fills one page of the amplifier, ADC and DAC pin arrays, starting at iPg * NUMCHDSP_MAX.
        /// The IDtype words sit at 1, 25 and 49 and the low nibbles at 17, 41 and 65. The high
        /// nibbles sit at 73, 81 and 89, so each block leaves room for eight entries.
        /// </summary>
        public static ErrorLog Parse_GetDeviceIOInfo( Byte[] ret_data, int len, int iPg, ref BoardInfo info)
        {
            // The initial value is what the method returns once the opcode matches; only the
            // opcode check replaces it.
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            if (ret_data[0] != DevOpcode.DEVINFO_ACK_IOINFO)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }
            UInt16 u;
            int start_idx = iPg * CommonDef.NUMCHDSP_MAX;
            // The last page may be only partly used, so the count is clipped to what remains of
            // the array; if start_idx is already past the end the count is zero or negative and
            // the loop does nothing.
            int end_idx_ampli = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_amplifier.Length - start_idx);
            for (int i = 0; i < end_idx_ampli; i++)
            {
                u = BitConverter.ToUInt16(ret_data, 1 + i * 2);
                info.pin_amplifier[start_idx + i].IDtype = u;
                // idx and ch are each split over two bytes, high nibble from the 73+ row and low
                // nibble from the 17+ row; e.g. byte17=0x35 and byte73=0x12 give idx=(1<<4)+3=19
                // and ch=(2<<4)+5=37.
                info.pin_amplifier[start_idx + i].idx = (((ret_data[73 + i] >> 4) & 0x0F) << 4) + ((ret_data[17 + i] >> 4) & 0x0F);
                info.pin_amplifier[start_idx + i].ch = (((ret_data[73 + i] & 0x0F)) << 4) + ((ret_data[17 + i]) & 0x0F);
                CheckLibrary_NOTDEF_Val(ref info.pin_amplifier[start_idx + i]);
            }
            int end_idx_adc = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_adc.Length - start_idx);
            for (int i = 0; i < end_idx_adc; i++)
            {
                u = BitConverter.ToUInt16(ret_data, 25 + i*2);
                info.pin_adc[start_idx + i].IDtype = u;
                info.pin_adc[start_idx + i].idx = (((ret_data[81 + i] >> 4) & 0x0F) << 4) + ((ret_data[41+i] >> 4) & 0x0F);
                info.pin_adc[start_idx + i].ch = (((ret_data[81 + i] & 0x0F))<<4) + ((ret_data[41+i]) & 0x0F);
                CheckLibrary_NOTDEF_Val(ref info.pin_adc[start_idx + i]);
            }
            int end_idx_dac = Math.Min(CommonDef.NUMCHDSP_MAX, info.pin_dac.Length - start_idx);
            for (int i = 0; i < end_idx_dac; i++)
            {
                u = BitConverter.ToUInt16(ret_data, 49 + i*2);
                info.pin_dac[start_idx + i].IDtype = u;
                info.pin_dac[start_idx + i].idx = (((ret_data[89 + i] >> 4) & 0x0F) << 4) + ((ret_data[65+i] >> 4) & 0x0F);
                info.pin_dac[start_idx + i].ch = (((ret_data[89 + i] & 0x0F))<<4) + ((ret_data[65+i]) & 0x0F);
                CheckLibrary_NOTDEF_Val(ref info.pin_dac[start_idx + i]);
            }

            // The signed-value checks run as a second pass, after all three arrays for this page
            // are written, and use the same clipped counts so they touch only this page's entries.
            for( int i = 0; i < end_idx_adc; i++ )
            {
                CheckSignedIntData(ref info.pin_adc[start_idx + i].IDtype, DevOpcode.DEVINFO_GET_IOINFO);
                CheckSignedIntData(ref info.pin_adc[start_idx + i].idx, DevOpcode.DEVINFO_GET_IOINFO);
                CheckSignedIntData(ref info.pin_adc[start_idx + i].ch, DevOpcode.DEVINFO_GET_IOINFO);
            }
            for (int i = 0; i < end_idx_ampli; i++)
            {
                CheckSignedIntData(ref info.pin_amplifier[start_idx + i].IDtype, DevOpcode.DEVINFO_GET_IOINFO);
                CheckSignedIntData(ref info.pin_amplifier[start_idx + i].idx, DevOpcode.DEVINFO_GET_IOINFO);
                CheckSignedIntData(ref info.pin_amplifier[start_idx + i].ch, DevOpcode.DEVINFO_GET_IOINFO);
            }
            for( int i = 0; i < end_idx_dac; i++ )
            {
                CheckSignedIntData(ref info.pin_dac[start_idx + i].IDtype, DevOpcode.DEVINFO_GET_IOINFO);
                CheckSignedIntData(ref info.pin_dac[start_idx + i].idx, DevOpcode.DEVINFO_GET_IOINFO);
                CheckSignedIntData(ref info.pin_dac[start_idx + i].ch, DevOpcode.DEVINFO_GET_IOINFO);
            }
        MSGRET:
            return e;
        }
        /// <summary>
        /// Page-in-reply variant: the page number comes from byte 6 and each channel is a 10-byte
        /// record from offset 13. Bytes 0-1 are premic, 2-3 ADC, 4-5 DAC, 6-7 amplifier and the low
        /// nibble of 8 is the amplifier mode.
        /// </summary>
        public static ErrorLog Parse_GetDeviceIOInfo_HL(Byte[] ret_data, int len, ref BoardInfo info)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            if (ret_data[0] != DevOpcode.DEVINFO_ACK_IOINFO)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }

            int pg = ret_data[6];
            for (int i = 0; i < CommonDef.NUMCHDSP_MAX; i++)
            {
                // For channel i the record starts at 13 + 10*i; channel 2, for example, starts at
                // byte 33.
                int st = 13 + i * 10;
                int idx = pg * CommonDef.NUMCHDSP_MAX + i;
                // Each array is checked for null and length separately, so a board without premic
                // pins, or with fewer DAC than ADC pins, just skips those writes for this index.
                if (info.pin_premic != null && idx < info.pin_premic.Length)
                {
                    // Packed pair: the low 6 bits of the first byte are IDtype. idx takes its low
                    // 2 bits from the first byte's top bits and its high 3 bits from the second
                    // byte's low bits, and ch is the second byte's top 5 bits. E.g. 0xC5,0x2B
                    // gives IDtype 5, idx 3+(3<<2)=15 and ch 5.
                    info.pin_premic[idx].IDtype = (ret_data[st + 0] & (byte)0x3F);
                    info.pin_premic[idx].idx = ((ret_data[st + 0] >> 6) & (byte)0x03) + (Int32)((ret_data[st + 1] & (byte)0x07) << 2);
                    info.pin_premic[idx].ch = (ret_data[st + 1] >> 3) & (byte)0x1F;
                    CheckLibrary_NOTDEF_Val(ref info.pin_premic[idx]);

                    CheckSignedIntData(ref info.pin_premic[idx].IDtype, DevOpcode.DEVINFO_GET_IOINFO);
                    CheckSignedIntData(ref info.pin_premic[idx].idx, DevOpcode.DEVINFO_GET_IOINFO);
                    CheckSignedIntData(ref info.pin_premic[idx].ch, DevOpcode.DEVINFO_GET_IOINFO);
                }

                if (info.pin_adc != null && idx < info.pin_adc.Length)
                {
                    info.pin_adc[idx].IDtype = (ret_data[st + 2] & (byte)0x3F);
                    info.pin_adc[idx].idx = ((ret_data[st + 2] >> 6) & (byte)0x03) + (Int32)((ret_data[st + 3] & (byte)0x07) << 2);
                    info.pin_adc[idx].ch = (ret_data[st + 3] >> 3) & (byte)0x1F;
                    CheckLibrary_NOTDEF_Val(ref info.pin_adc[idx]);

                    CheckSignedIntData(ref info.pin_adc[idx].IDtype, DevOpcode.DEVINFO_GET_IOINFO);
                    CheckSignedIntData(ref info.pin_adc[idx].idx, DevOpcode.DEVINFO_GET_IOINFO);
                    CheckSignedIntData(ref info.pin_adc[idx].ch, DevOpcode.DEVINFO_GET_IOINFO);
                }

                if (info.pin_dac != null && idx < info.pin_dac.Length)
                {
                    info.pin_dac[idx].IDtype = (ret_data[st + 4] & (byte)0x3F);
                    info.pin_dac[idx].idx = ((ret_data[st + 4] >> 6) & (byte)0x03) + (Int32)((ret_data[st + 5] & (byte)0x07) << 2);
                    info.pin_dac[idx].ch = (ret_data[st + 5] >> 3) & (byte)0x1F;
                    CheckLibrary_NOTDEF_Val(ref info.pin_dac[idx]);

                    CheckSignedIntData(ref info.pin_dac[idx].IDtype, DevOpcode.DEVINFO_GET_IOINFO);
                    CheckSignedIntData(ref info.pin_dac[idx].idx, DevOpcode.DEVINFO_GET_IOINFO);
                    CheckSignedIntData(ref info.pin_dac[idx].ch, DevOpcode.DEVINFO_GET_IOINFO);
                }

                if (info.pin_amplifier != null && idx < info.pin_amplifier.Length)
                {
                    info.pin_amplifier[idx].IDtype = (ret_data[st + 6] & (byte)0x3F);
                    info.pin_amplifier[idx].idx = ((ret_data[st + 6] >> 6) & (byte)0x03) + (Int32)((ret_data[st + 7] & (byte)0x07) << 2);
                    info.pin_amplifier[idx].ch = (ret_data[st + 7] >> 3) & (byte)0x1F;
                    // Only amplifier records carry a mode, taken from the low nibble of the
                    // record's ninth byte.
                    info.pin_amplifier[idx].mode = (ret_data[st + 8] & (byte)0x0F);
                    CheckLibrary_NOTDEF_Val(ref info.pin_amplifier[idx]);

                    CheckSignedIntData(ref info.pin_amplifier[idx].IDtype, DevOpcode.DEVINFO_GET_IOINFO);
                    CheckSignedIntData(ref info.pin_amplifier[idx].idx, DevOpcode.DEVINFO_GET_IOINFO);
                    CheckSignedIntData(ref info.pin_amplifier[idx].ch, DevOpcode.DEVINFO_GET_IOINFO);
                    CheckSignedIntData(ref info.pin_amplifier[idx].mode, DevOpcode.DEVINFO_GET_IOINFO);
                }
            }
        MSGRET:
            return e;
        }
        /// <summary>
        /// Decodes one page of the advanced board info, chosen by the caller through page_info (0,
        /// 1, 2 or 4; any other page writes nothing). A page_max of UInt16.MaxValue in the reply
        /// skips all decoding, but the opcode result is still returned.
        /// </summary>
        public static ErrorLog Parse_GetDeviceAdvancedBoardInfo(UInt32 rev, Byte[] ret_data, int len, int page_info, DeviceInfo info)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            if (ret_data[0] != DevOpcode.DEVINFO_ACK_ADVBOARDINFO)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }

            UInt16 page_max = 0;
            // page_max is taken from the last two bytes before len, so len must be the reply's
            // real length and not the buffer size.
            page_max = BitConverter.ToUInt16(ret_data, len - 2);
            if (page_info == 0 && page_max != UInt16.MaxValue)
            {
                info.boardInfo.num_aux_in = ret_data[2];
                // A count byte of 0xFF is stored as zero aux pins of that kind.
                if (info.boardInfo.num_aux_in == 0xFF) info.boardInfo.num_aux_in = 0;
                info.boardInfo.num_aux_ad = ret_data[3];
                if (info.boardInfo.num_aux_ad == 0xFF) info.boardInfo.num_aux_ad = 0;
                info.boardInfo.num_aux_out = ret_data[4];
                if (info.boardInfo.num_aux_out == 0xFF) info.boardInfo.num_aux_out = 0;

                // The counts are set before this call, and the pin_aux arrays are indexed only
                // after it. Their lengths, capped at 16, bound the loops below.
                info.boardInfo.InitAllocAUXVect();

                // Page 0 layout: aux_in IDtype at 6 and ch at 22, aux_ad IDtype at 38 and ch at
                // 54, aux_out IDtype at 70 with 4-byte ch values from 86, and the daughter serial
                // at 150.
                int end_idx_adin = Math.Min(16, info.boardInfo.pin_aux_ad.Length);
                for (int i = 0; i < end_idx_adin; i++)
                {
                    info.boardInfo.pin_aux_ad[i].IDtype = ret_data[38 + i];
                    info.boardInfo.pin_aux_ad[i].ch = ret_data[54 + i];

                    CheckLibrary_NOTDEF_Val(ref info.boardInfo.pin_aux_ad[i], false);
                }
                int end_idx_adc = Math.Min(16, info.boardInfo.pin_aux_in.Length);
                for (int i = 0; i < end_idx_adc; i++)
                {
                    info.boardInfo.pin_aux_in[i].IDtype = ret_data[6 + i];
                    info.boardInfo.pin_aux_in[i].ch = ret_data[22 + i];

                    CheckLibrary_NOTDEF_Val(ref info.boardInfo.pin_aux_in[i], false);
                }
                int end_idx_dac = Math.Min(16, info.boardInfo.pin_aux_out.Length);
                for (int i = 0; i < end_idx_dac; i++)
                {
                    info.boardInfo.pin_aux_out[i].IDtype = ret_data[70 + i];
                    // Output channels are full Int32 values four bytes apart, e.g. output 3 is
                    // read from bytes 98 to 101.
                    int u = BitConverter.ToInt32(ret_data, 86 + 4 * i);
                    info.boardInfo.pin_aux_out[i].ch = u;

                    CheckLibrary_NOTDEF_Val(ref info.boardInfo.pin_aux_out[i], true);
                }

                UInt64 t = BitConverter.ToUInt64(ret_data, 150);
                // A zero serial is stored as UInt64.MaxValue, the same rule
                // Parse_GetDaughterBoardInfo applies to its SN.
                if (t == 0) t = UInt64.MaxValue;
                info.boardInfo.daughterSN = t;

                // On this page only the counts and IDtype values go through the signed check; the
                // ch values are left as read.
                CheckSignedIntData(ref info.boardInfo.num_aux_ad, DevOpcode.DEVINFO_GET_ADVBOARDINFO);
                CheckSignedIntData(ref info.boardInfo.num_aux_in, DevOpcode.DEVINFO_GET_ADVBOARDINFO);
                CheckSignedIntData(ref info.boardInfo.num_aux_out, DevOpcode.DEVINFO_GET_ADVBOARDINFO);
                for (int i = 0; i < end_idx_adin; i++) CheckSignedIntData(ref info.boardInfo.pin_aux_ad[i].IDtype, DevOpcode.DEVINFO_GET_ADVBOARDINFO);
                for (int i = 0; i < end_idx_adc; i++) CheckSignedIntData(ref info.boardInfo.pin_aux_in[i].IDtype, DevOpcode.DEVINFO_GET_ADVBOARDINFO);
                for (int i = 0; i < end_idx_dac; i++) CheckSignedIntData(ref info.boardInfo.pin_aux_out[i].IDtype, DevOpcode.DEVINFO_GET_ADVBOARDINFO);
            }
            else if (page_info == 1 && page_max != UInt16.MaxValue)
            {
                // Page 1 layout: MAC in bytes 2-7, premic IDtype, idx and ch in rows starting at
                // 8, 40 and 72. Lock blocks start at 104, features at 124 and the hardware fix
                // revision at 154.
                info.comm_info.macaddress[0] = ret_data[2];
                info.comm_info.macaddress[1] = ret_data[3];
                info.comm_info.macaddress[2] = ret_data[4];
                info.comm_info.macaddress[3] = ret_data[5];
                info.comm_info.macaddress[4] = ret_data[6];
                info.comm_info.macaddress[5] = ret_data[7];

                // Stays zero when there is no premic array, so the check loop at the end of this
                // page does nothing.
                int end_idx_premic = 0;
                if( info.boardInfo.pin_premic != null )
                {
                    end_idx_premic = Math.Min(16, info.boardInfo.pin_premic.Length);
                    for (int i = 0; i < end_idx_premic; i++)
                    {
                        info.boardInfo.pin_premic[i].IDtype = ret_data[8 + i];
                        info.boardInfo.pin_premic[i].idx = ret_data[40 + i];
                        info.boardInfo.pin_premic[i].ch = ret_data[72 + i];

                        CheckLibrary_NOTDEF_Val(ref info.boardInfo.pin_premic[i]);
                    }
                }

                // Here page_max acts as the device's revision and is compared straight with
                // RevChange constants, not through GetFWRevChange as the audio and pin parsers do.
                if (page_max >= RevChange.ARCHCUSTOM)
                {
                    InitLockBlocksFromMemory(info.security.lock_functions_manlvl.blocks, ret_data, 104);
                    InitFeaturesFromMemory(info.security.lock_functions_manlvl.features, ret_data, 124);
                }
                Int32 t = 0;
                if (page_max >= RevChange.FIXHWREVISION)
                {
                    t = BitConverter.ToInt32(ret_data, 154);
                    // A stored -1 means unset and becomes 0. Older replies also give 0, because
                    // HWFix_Revision is assigned on every page-1 reply.
                    if (t == -1) t = 0;
                }
                info.boardInfo.HWFix_Revision = t;

                for (int i = 0; i < end_idx_premic; i++)
                {
                    CheckSignedIntData(ref info.boardInfo.pin_premic[i].IDtype, DevOpcode.DEVINFO_GET_ADVBOARDINFO);
                    CheckSignedIntData(ref info.boardInfo.pin_premic[i].idx, DevOpcode.DEVINFO_GET_ADVBOARDINFO);
                    CheckSignedIntData(ref info.boardInfo.pin_premic[i].ch, DevOpcode.DEVINFO_GET_ADVBOARDINFO);
                }
            }
            else if (page_info == 2 && page_max != UInt16.MaxValue)
            {
                // Page 2 holds up to 32 amplifier mode bytes from offset 2 and up to 32 GPIO type
                // bytes from offset 34. The modes are read only from the AMPLIMODEonBRDINFO
                // revision on.
                if (page_max >= RevChange.AMPLIMODEonBRDINFO)
                {
                    if( info.boardInfo.pin_amplifier != null )
                    {
                        int end_idx = Math.Min(32, info.boardInfo.pin_amplifier.Length);
                        for (int i = 0; i < end_idx; i++) info.boardInfo.pin_amplifier[i].mode = ret_data[2 + i];
                    }
                }
                if (info.boardInfo.pin_gpio != null)
                {
                    int end_idx = Math.Min(32, info.boardInfo.pin_gpio.Length);
                    for (int i = 0; i < end_idx; i++) info.boardInfo.pin_gpio[i] = (GPIOType)ret_data[34 + i];
                }
            }
            // Page 4 refreshes only the 4-byte aux output channels, starting at offset 2 instead
            // of 86. IDtype and the counts are left as page 0 set them.
            if (page_info == 4 && page_max != UInt16.MaxValue)
            {
                int end_idx_dac = Math.Min(16, info.boardInfo.pin_aux_out.Length);
                for (int i = 0; i < end_idx_dac; i++)
                {
                    int u = BitConverter.ToInt32(ret_data, 2 + 4 * i);
                    info.boardInfo.pin_aux_out[i].ch = u;
                    CheckLibrary_NOTDEF_Val(ref info.boardInfo.pin_aux_out[i], true);
                }
            }
        MSGRET:
            return e;
        }
        /// <summary>
        /// The daughter board reply carries its page_max at the fixed offset 94, not at the end of
        /// the buffer. The valid flag, version, manufacturer id and serial are written only when it
        /// is not UInt16.MaxValue.
        /// </summary>
        public static ErrorLog Parse_GetDaughterBoardInfo(UInt32 rev, Byte[] ret_data, int len, DaughterBoardInfo info)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            if (ret_data[0] != DevOpcode.DEVINFO_ACK_ADVBOARDINFO)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }

            UInt16 page_max = 0;
            page_max = BitConverter.ToUInt16(ret_data, 94);
            if (page_max != UInt16.MaxValue)
            {
                // Shift binds tighter than &, so this tests bit 6 of byte 1; the board counts as
                // valid when that bit is clear.
                info.bValid     = (ret_data[1] >> 6 & 1) == 0;
                UInt64 u        = BitConverter.ToUInt64(ret_data, 6);
                if ( u == 0 ) u = UInt64.MaxValue;
                info.SN         = u;
                info.BoardVer   = ret_data[2];
                info.manufacturer_id = BitConverter.ToUInt16(ret_data, 4);
            }
        MSGRET:

            return e;

        }
        #endregion

        #region Security
        /// <summary>
        /// Copies the 32 bytes after the opcode into pswd, which must hold at least 32 bytes; a
        /// null pswd just skips the copy.
        /// </summary>
        public static ErrorLog Parse_GetPassword(Byte[] ret_data, int len, Byte[] pswd)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            if (ret_data[0] != DevOpcode.SECURITY_ACK_PASSWORD)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }

            if (pswd != null) Array.Copy(ret_data, 1, pswd, 0, 32); // 32bytes

        MSGRET:
            return e;
        }
        public static ErrorLog Parse_GetLCDPassword(Byte[] ret_data, int len, ref int pswd)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            if (ret_data[0] != DevOpcode.SECURITY_ACK_LCDPASSWORD)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }

            // The LCD password is the Int32 in bytes 1 to 4.
            pswd = BitConverter.ToInt32(ret_data, 1);

        MSGRET:
            return e;
        }
        #endregion

        #region License
        /// <summary>
        /// Reads up to 12 licence words of 8 bytes each from offset 1 and decrypts each with the
        /// device serial SN. Entries of lic_array past 12 are left untouched.
        /// </summary>
        public static ErrorLog Parse_GetLicenceArray(Byte[] ret_data, int len, UInt64 SN, UInt64[] lic_array, int len_array)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            if (ret_data[0] != DevOpcode.LICENCE_ACK_ARRAY)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }

            // len_array limits the count too, so lic_array must have at least min(len_array, 12)
            // entries.
            int max_length  = Math.Min(len_array, 12);
            for (int i = 0; i < max_length; i++)
            {
                UInt64 u = BitConverter.ToUInt64(ret_data, 1 + i * 8);
                lic_array[i] = LicenceManager.DeCryptLicence(SN, u);
            }
        MSGRET:
            return e;
        }
        #endregion

        #region Communication
        public static ErrorLog Parse_GetEthernetInfo(Byte[] ret_data, int len, DeviceCommInfo info)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            if (ret_data[0] != DevOpcode.MISC_ACK_ETHINFO)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }

            // The address goes into a new 4-byte array that replaces info.Address. The subnet
            // mask, gateway and MAC are written into the arrays info already holds.
            Byte[] u = new Byte[4];
            u[0] = ret_data[1]; u[1] = ret_data[2]; u[2] = ret_data[3]; u[3] = ret_data[4];
            info.Address = u;
            info.subnetmask[0] = ret_data[5]; info.subnetmask[1] = ret_data[6]; info.subnetmask[2] = ret_data[7]; info.subnetmask[3] = ret_data[8];
            info.gateway[0] = ret_data[9]; info.gateway[1] = ret_data[10]; info.gateway[2] = ret_data[11]; info.gateway[3] = ret_data[12];
            info.macaddress[0] = ret_data[13]; info.macaddress[1] = ret_data[14]; info.macaddress[2] = ret_data[15]; info.macaddress[3] = ret_data[16]; info.macaddress[4] = ret_data[17]; info.macaddress[5] = ret_data[18];
            UInt16 w = BitConverter.ToUInt16(ret_data, 19);
            // DHCP use is bit 0 of byte 21.
            info.bUseDHCP = ((ret_data[21] & 1) == 1) ? true : false;

        MSGRET:
            return e;

        }
        #endregion

        #region Audio
        /// <summary>
        /// Byte 1 packs the sample rate in bits 0-2 and the frame size in bits 3-7. Byte 2 holds
        /// single-bit flags, and later blocks of floats are read only when rev passes each
        /// RevChange threshold.
        /// </summary>
        public static ErrorLog Parse_GetAudioDataInfo(UInt32 rev, Byte[] ret_data, int len, AudioDataSettings info, ref bool bFIRAlign, ref bool bLimAlign, ref bool bLimHWAlign, SourceGeneralSettings src)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            // An invalid-data ack is checked before the general opcode test so it returns the more
            // specific MSGERR_MALFORMED_PARAMETER.
            if (ret_data[0] == DevOpcode.MISC_RCVD_ACKDATAINVALID)
            {
                e = ErrorLog.MSGERR_MALFORMED_PARAMETER;
                goto MSGRET;
            }
            if (ret_data[0] != DevOpcode.DEVINFO_ACK_AUDIODATA)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }

            info.SampleRate = (SampleRateEnum)(ret_data[1] & 7);
            bFIRAlign = ((ret_data[2] >> 2 & 0x01)==1)?true:false;
            bLimAlign = ((ret_data[2] >> 1 & 0x01)==1)?true:false;
            bLimHWAlign = ((ret_data[2] >> 3 & 0x01)==1)?true:false;
            // E.g. byte 1 = 0x2A gives sample rate value 2 (0x2A & 7) and frame size value 5 (0x2A
            // >> 3).
            info.FrameSize = (FrameSizeEnum)((ret_data[1]>>3) & 31);
            float f;
            if (rev >= CommonDef.GetFWRevChange(RevChange.SOURCESnMORE) && src != null)
            {
                f = BitConverter.ToSingle(ret_data, 3);
                // The attack and release floats are multiplied by 1000 before being stored.
                src.attack    = f * 1000.0;
                f = BitConverter.ToSingle(ret_data, 7);
                src.release   = f * 1000.0;
                f = BitConverter.ToSingle(ret_data, 11);
                // The level is converted to dB as 20*log10. The 1e-10 offset keeps zero finite, so
                // 0 becomes -200 dB and 1.0 becomes about 0 dB.
                src.threshold = 20.0 * Math.Log10(f + 1.0E-10);
            }
            if( rev >= CommonDef.GetFWRevChange(RevChange.MICFRONTREAR))
            {
                info.bMicFront = ((ret_data[2] >> 6 & 0x01) == 1) ? true : false;
                info.bSRDante  = ((ret_data[2] >> 7 & 0x01) == 1) ? true : false;
            }
            if (rev >= CommonDef.GetFWRevChange(RevChange.STANDBY_PARAMS))
            {
                info.standby.bEnable = ((ret_data[2] >> 5 & 0x01) == 1) ? true : false;
                f = BitConverter.ToSingle(ret_data, 15);
                info.standby.tostandby_time = f;
                f = BitConverter.ToSingle(ret_data, 19);
                info.standby.wakeup_time = f;
                f = BitConverter.ToSingle(ret_data, 23);
                info.standby.threshold = 20.0 * Math.Log10(f + 1E-10); //linear to db
            }
            if (rev >= CommonDef.GetFWRevChange(RevChange.AMPLISTANDBY))
            {
                info.amplistandby.bEnable = ((ret_data[27] >> 1 & 0x01) == 1) ? true : false;
                f = BitConverter.ToSingle(ret_data, 28);
                info.amplistandby.tostandby_time = f;
                f = BitConverter.ToSingle(ret_data, 32);
                info.amplistandby.wakeup_time = f;
                f = BitConverter.ToSingle(ret_data, 36);
                info.amplistandby.threshold = 20.0 * Math.Log10(f + 1E-10); //linear to db
            }

            if (rev >= CommonDef.GetFWRevChange(RevChange.LOGDEVICEEVENT))
            {
                // This bit is inverted: a set bit 7 of byte 27 means wake-up is not available.
                // Firmware before LOGDEVICEEVENT is treated as always having it.
                info.standby.wakeup_available = ((ret_data[27] >> 7 & 0x01) == 1) ? false : true;
            }
            else
            {
                info.standby.wakeup_available = true;
            }
            if (rev >= CommonDef.GetFWRevChange(RevChange.WAKEUP_THRE))
            {
                // The wake-up threshold is stored as the raw byte, with no dB conversion.
                info.standby.wakeup_thre = ret_data[40];
            }
        MSGRET:
            return e;
        }
        #endregion

        #region Amplifier
        /// <summary>
        /// Reads 49 unsigned 16-bit amplifier entries from offset 1 (bytes 1 to 98), then two flags
        /// from byte 99. ampli.list must hold at least 49 entries.
        /// </summary>
        public static ErrorLog Parse_GetAmplifierListInfo(Byte[] ret_data, int len, AvailableAmpliList ampli)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            if (ret_data[0] != DevOpcode.AMPLI_ACK_AVAILABLE)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }

            Array.Clear(ampli.list, 0, 49);
            for (int i = 0; i < 49; i++)
            {
                ushort u = BitConverter.ToUInt16(ret_data, 1 + 2 * i);
                ampli.list[i] = u;
            }
            // bEmptyAmpli is the inverse of bit 0: it is true when that bit is clear.
            ampli.bEmptyAmpli = ((ret_data[99] & 1) == 1) ? false : true;
            ampli.bFixedAmpli = ((ret_data[99] >> 1 & 1) == 1) ? true : false;

        MSGRET:
            return e;
        }
        #endregion

        #region Device
        public static ErrorLog Parse_GetDeviceMasterGain(Byte[] ret_data, int len, ref float gain)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            // Gain replies come wrapped in a secondary message, so both the outer and the inner
            // opcode must match.
            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }
            if (ret_data[1] != DevOpcode.DEVICE_ACK_BOARDGAIN)
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }
            // The byte is in half steps around 0xC0: 0xC0 gives 0, 0xB6 (182) gives (182-192)/2 =
            // -5, and 0xFF gives 31.5.
            gain = (float)((ret_data[2] - 0xC0) / 2f);

        MSGRET:

            return e;
        }
        #endregion

        #region PINs
        /// <summary>
        /// Byte 1 holds enable (bit 0), mute (bit 1), solo (bit 2) and line boost (bit 5). Byte 2
        /// holds phantom, phantom reduction, SPDIF-toslink and balanced in bits 0-3. Then come a
        /// label from offset 3, gain and phantom-gain floats at 15 and 19, the source index at 23
        /// and the source side at 24.
        /// </summary>
        public static ErrorLog Parse_GetPinInputDataFromDSP_deprecated(UInt32 rev, Byte[] ret_data, int len, ref PinInInfo pinin, ref ADCChannelParams params_adc, ref PreMicChannelParams params_premic)
        {
            ErrorLog e = ErrorLog.MSGERR_DEVICE_NEEDS_UPDATE;
            if( ret_data[0] != DevOpcode.PININ_ACK_DATA )
            {
                e = ErrorLog.MSGERR_UNKNOWN_RESPONSE;
                goto MSGRET;
            }

            pinin.enable = ((ret_data[1] >> 0 & 1) == 1) ? true : false;
            pinin.mute   = ((ret_data[1] >> 1 & 1) == 1) ? true : false;
            pinin.codec.bLineBoost = ((ret_data[1] >> 5 & 1) == 1) ? true : false;
            
            if (rev >= CommonDef.GetFWRevChange(RevChange.CHANNELSOLO_ONDSP))
            {
                pinin.solo   = ((ret_data[1] >> 2 & 1) == 1) ? true : false;
            }
            pinin.codec.bPhantom = ((ret_data[2] >> 0 & 1) == 1) ? true : false;
            pinin.codec.bPhReduction = ((ret_data[2] >> 1 & 1) == 1) ? true : false;
            pinin.codec.bSPDIFtoslink = ((ret_data[2] >> 2 & 1) == 1) ? true : false;
            if (rev >= CommonDef.GetFWRevChange(RevChange.CODEC_BALUNBAL))
            {
                pinin.codec.bBalanced = ((ret_data[2] >> 3 & 1) == 1) ? true : false;
            }

            // The buffer is one longer than the label field, and new char arrays start zeroed.
            // Stopping at the first NUL leaves the rest as NUL, which the Trim then removes.
            char[] char_t = new char[CommonDef.DSPNAME_MAXLEN + 1];
            for (int i = 0; i < CommonDef.DSPNAME_MAXLEN; i++)
            {
                char_t[i] = (char)ret_data[3+i];
                if (char_t[i] == 0)
                {
                    break;
                }
            }

            pinin.label = new string(char_t);
            pinin.label = pinin.label.Trim('\0');

            double tmpgain = (double)BitConverter.ToSingle(ret_data, 15);
            // When the ADC gain parameter has UMsec 1 the float is kept as read; otherwise, and
            // when params_adc is null, it is converted to dB as 20*log10.
            if (params_adc!=null && params_adc.gain.UMsec==1)
                pinin.codec.gain = tmpgain;
            else
                pinin.codec.gain = 20.0 * Math.Log10(tmpgain);
            tmpgain = (double)BitConverter.ToSingle(ret_data, 19);
            // The unit for the phantom gain comes from the premic parameters when they are given,
            // and otherwise from the ADC's phgain_deprecated.
            if (params_premic == null)
            {
                if (params_adc!=null && params_adc.phgain_deprecated.UMsec == 1)
                    pinin.codec.phGain = tmpgain;
                else
                    pinin.codec.phGain = 20.0 * Math.Log10(tmpgain);
            }
            else
            {
                if (params_premic.phgain.UMsec == 1)
                    pinin.codec.phGain = tmpgain;
                else
                    pinin.codec.phGain = 20.0 * Math.Log10(tmpgain);
            }
            if (rev >= CommonDef.GetFWRevChange(RevChange.SOURCESnMORE))
            {
                // 0x3F in byte 23 means no source and is stored as -1, which is also what firmware
                // before SOURCESnMORE gets.
                if (ret_data[23] == (Byte)0x3F) pinin.source_idx = -1;
                else pinin.source_idx = (int)ret_data[23];
            }
            else pinin.source_idx = -1;
            if (rev >= CommonDef.GetFWRevChange(RevChange.MATRIX_MOD))
            {
                // Only the low 6 bits of byte 24 form the side; firmware before MATRIX_MOD
                // defaults to MON0.
                pinin.source_side = (ZoneSideType)(ret_data[24] & 0x3F);
            }
            else pinin.source_side = ZoneSideType.MON0;
            
            // 0xD8 covers bits 3, 4, 6 and 7 of byte 1 and 0xF0 the upper nibble of byte 2, the
            // bits this parser does not decode. A set bit is only passed to OutDebugInvalidData
            // and does not change the returned value.
            if ((ret_data[1] & 0xD8)!=0x00) OutDebugInvalidData(DevOpcode.PININ_GET_DATA);
            if ((ret_data[2] & 0xF0)!=0x00) OutDebugInvalidData(DevOpcode.PININ_GET_DATA);
            CheckDoubleData(ref pinin.codec.gain, 0.0, DevOpcode.PININ_GET_DATA);
            CheckDoubleData(ref pinin.codec.phGain, 0.0, DevOpcode.PININ_GET_DATA);
        MSGRET:

            return e;
        }
        #endregion

    }
}
