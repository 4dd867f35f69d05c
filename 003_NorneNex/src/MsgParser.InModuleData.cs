/*
 * Checks a DSP input-module acknowledgement packet against the requested channel and level, then
 * decodes it into tmp_data. It fills bypass flags, gain in dB with a phase-invert flag, delay,
 * zone id and type, 16 four-bit link values and 16 hidden flags. Packets that fail the opcode,
 * channel or level check return an error at once. Otherwise the result is SUCCESS, or
 * NEED_RANGE_CONVERT when either CheckDoubleData call sets the conversion flag.
 */
using System;
using System.Windows;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    public partial class MsgParser
    {
        #region receive parsing tab InModule
        /// <summary>
        /// get InModule single
        /// </summary>
        /// <param name="rev">revision</param>
        /// <param name="lv">level</param>
        /// <param name="ch">channel number, 1base</param>
        /// <param name="ret_data">raw data received from DSP</param>
        /// <param name="len">raw data byte size</param>
        /// <param name="tmp_data">parsed data return</param>
        public static CommonDefLibrary.ErrorLog Parse_GetInModuleDataFromDSP(uint rev, int lv, int ch, byte[] ret_data, int len, ref ParseInMod_TmpData tmp_data)
        {
            ErrorLog err = ErrorLog.SUCCESS;
            bool bConv = false;

            //parse packet
            if (ret_data[0] != DevOpcode.INMOD_ACK_DATA)
            {
                err = ErrorLog.NOT_VALID_PACKET;
                return err;
            }

            // 채널 비교
            Int16 channel = BitConverter.ToInt16(ret_data, 7);
            // The channel is the 16-bit value at offset 7.
            int ch_r = (int)channel;
            if (ch_r != ch)
            {
                err = ErrorLog.DSP_WRONG_RETURN_CH;
                return err;
            }

            // 레벨 비교
            int level = ret_data[9];
            if (level != lv)
            {
                err = ErrorLog.DSP_WRONG_RETURN_LV;
                return err;
            }


            float val;

            // Bits 3 and 4 of byte 13 are enable bits, so a set bit means not bypassed.
            tmp_data.gain.bBypass = (ret_data[13] >> 3 & 0x1) == 0x1 ? false : true;
            tmp_data.delay.bBypass = (ret_data[13] >> 4 & 0x1) == 0x1 ? false : true;

            tmp_data.gain.bUse = true;
            tmp_data.delay.bUse = true;

            // gain  20 * Math.Log10(val)
            val = BitConverter.ToSingle(ret_data, 14);
            // The float at offset 14 is linear. Its magnitude becomes dB, and 1e-10 keeps Log10
            // finite at zero; for example, -0.5 gives about -6.02 dB and sets bPhaseInv.
            tmp_data.gain.param.gain = 20 * Math.Log10(Math.Abs(val) + 1e-10);
            tmp_data.gain.param.bPhaseInv = val >= 0f ? false : true;

            // delay
            val = BitConverter.ToSingle(ret_data, 18);
            tmp_data.delay.param.delay_time = val;

            // The non-short-circuit |= runs both checks and keeps the flag if either one sets it.
            bConv |= CheckDoubleData(ref tmp_data.gain.param.gain, 0.0, DevOpcode.INMOD_GET_DATA);
            bConv |= CheckDoubleData(ref tmp_data.delay.param.delay_time, 0.0, DevOpcode.INMOD_GET_DATA);

            int unit = BitConverter.ToInt32(ret_data, 22);
            // A raw value of -1 maps to uint.MaxValue.
            if (unit == -1)
                tmp_data.module_param.param.zone_id = uint.MaxValue;
            else
                tmp_data.module_param.param.zone_id = (uint)unit;


            // Only the low 6 bits of byte 26 form the zone type.
            tmp_data.module_param.param.zone_type = (ZoneSideType)(ret_data[26] & 0x3F);

            // link array
            int b = 27;
            for (int i = 0; i < 16; ++i)
            {
                // Each of bytes 27-34 holds two link values, low nibble first; for example, i=3
                // reads bits 4-7 of byte 28.
                int r = i / 2;
                int w = i % 2;
                int val_i = ret_data[b + r] >> w * 4 & 0xF;
                tmp_data.link_list.Add(val_i);
            }

            // hidden array
            b += 8;
            // Bytes 35-36 hold one flag per bit, bit 0 first; for example, i=9 reads bit 1 of byte
            // 36.
            for (int i = 0; i < 16; ++i)
            {
                int r = i / 8;
                int w = i % 8;
                bool val_i = (ret_data[b + r] >> w & 0x1) == 0x1;
                tmp_data.hidden_list.Add(val_i);
            }

            if (bConv)
                err = ErrorLog.NEED_RANGE_CONVERT;
            return err;
        }
        #endregion
    }
}
