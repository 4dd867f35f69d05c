/*
 * Decodes three device reply packets: a mixer crossover map block, an ANC identification path
 * result and an ANC adaptive filter. Each method checks the opcode in byte 0 and returns NUC303 on
 * mismatch. Otherwise it writes decoded values into caller-supplied arrays or ref parameters
 * rather than returning them. The mixer map parser also checks the echoed channel and level before
 * decoding.
 */
using CommonDefLibrary;
using Shared;
using System;
using System.Linq;

namespace veltaVik
{
    //PC통신모듈에서 수신한 디바이스 정보를 해석함
    public partial class MsgParser
    {
        /// <summary>
        /// Reads one block of up to 32 entries starting at the echoed index; bytes 7-8 must echo
        /// the requested channel and byte 9 the level.
        /// </summary>
        public static ErrorLog Parse_GetInModuleMixerXoMap(uint rev, FWType fw_type, int lv, int ch, byte[] ret_data, int len, ref ParseInMod_TmpData tmp_data, MixerMap[] xoinmap)
        {
            ErrorLog elog = ErrorLog.NONE;
            bool bDebugLog = false;
            if (ret_data[0] != DevOpcode.INMOD_ACK_MIXERXOMAP)
            {
                elog = ErrorLog.NUC303;
            }
            else
            {
                Int16 ch2 = BitConverter.ToInt16(ret_data, 7);
                if (ch2 != ch)
                {
                    elog = ErrorLog.NUC319;
                }
                else
                {
                    int lv2 = ret_data[9];
                    if (lv2 != lv)
                    {
                        elog = ErrorLog.NUC351;
                    }
                    else
                    {
                        Int16 index = BitConverter.ToInt16(ret_data, 10);
                        // Bit 0 of byte 12 selects the target: when set, it writes one channel's
                        // slot of each xoinmap entry; when clear, it fills the flat map in
                        // tmp_data.
                        bool bFrm2048 = ((ret_data[12] & 0x1) == 1);
                        if (bFrm2048)
                        {
                            // Clamps the count so index+i stays inside xoinmap; for example,
                            // length 40 and index 20 give 20 entries. A negative index, or one
                            // past the end, reads nothing.
                            int np = (index < 0) ? 0 : Math.Min(32, xoinmap.Length - index);
                            for (int i = 0; i < np; i++)
                            {
                                // Input and sub flags are bit-packed after the 32 gain bytes,
                                // input bits from byte 45 and sub bits from byte 49, one bit per
                                // entry.
                                int iLine = i / CommonDef.NUMCHDSP_MAX;
                                int iBitPos = i % CommonDef.NUMCHDSP_MAX;
                                // The gain byte is in half-units, so raw 7 gives 3.5.
                                xoinmap[index + i].mixer_val[ch] = ret_data[13 + i] / 2.0;
                                xoinmap[index + i].input[ch] = (((ret_data[45 + iLine] >> iBitPos) & 0x1) == 1) ? true : false;
                                xoinmap[index + i].mixer_sub[ch] = ((ret_data[49 + iLine] >> iBitPos) & 0x1) == 1;
                                CheckDoubleData(ref xoinmap[index + i].mixer_val[ch], 0.0, DevOpcode.INMOD_GET_DATA);
                            }

                        }
                        else
                        {
                            // Flags that the temporary mixer data has received values.
                            tmp_data.mixer.bUse = true;
                            int np = (index < 0) ? 0 : Math.Min(32, tmp_data.mixer.param.map.mixer_val.Length - index);
                            for (int i = 0; i < np; i++)
                            {
                                // Eight flags per byte: entry 10 reads bit 2 of byte 46 for input
                                // and byte 50 for sub.
                                int iLine = i / 8;
                                int iBitPos = i % 8;
                                tmp_data.mixer.param.map.mixer_val[index + i] = ret_data[13 + i] / 2.0;
                                tmp_data.mixer.param.map.input[index + i] = (((ret_data[45 + iLine] >> iBitPos) & 0x1) == 1);
                                tmp_data.mixer.param.map.mixer_sub[index + i] = (((ret_data[49 + iLine] >> iBitPos) & 0x1) == 1);
                                CheckDoubleData(ref tmp_data.mixer.param.map.mixer_val[index + i], 0.0, DevOpcode.INMOD_GET_DATA);
                            }
                        }
                    }
                }
            }
            if (bDebugLog) elog = ErrorLog.NUC027;
            return elog;
        }

        public static ErrorLog Parse_GetANCIdentPath(uint rev, byte[] ret_data, int len, double[] IR, ref int delay, ref double noise)
        {
            ErrorLog elog = ErrorLog.NONE;

            if (ret_data[0] != DevOpcode.IDENT_ACK_ANCPATH && ret_data[0] != DevOpcode.IDENT_ACK_IRWARNING)
            {
                elog = ErrorLog.NUC303;
            }
            else if (ret_data[0] == DevOpcode.IDENT_ACK_IRWARNING)
            {
                // Bit 0 of byte 1 reports NUC089 and bit 1 reports NUC085; bit 0 wins if both are
                // set.
                if ((ret_data[1] & 0x1) == 1)
                    elog = ErrorLog.NUC089;
                else if (((ret_data[1] >> 0x1) & 0x1) == 1)
                    elog = ErrorLog.NUC085;
                // Noise is read only on revisions at or after the IDENT_GETIRINFO change; raw 200
                // gives -55.
                if (rev >= CommonDef.GetFWRevChange(RevChange.IDENT_GETIRINFO))
                    noise = ret_data[2] - 255;
            }
            else
            {
                // Bytes 2-5 hold the delay, and impulse response floats follow from byte 6.
                delay = BitConverter.ToInt32(ret_data, 2);
                // Limited to 1024 samples, IR's length and the whole floats present; a 4102-byte
                // reply gives 1024.
                int nIR = Math.Min(1024, Math.Min(IR.Length, (ret_data.Length - 6) / 4));
                for (int i = 0; i < nIR; i++)
                {
                    float val = BitConverter.ToSingle(ret_data, 6 + (i * 4));
                    IR[i] = val;
                }
            }
            return elog;
        }

        public static ErrorLog Parse_GetANCAdaptFilter(byte[] ret_data, int len, ref int idxMic, ref int idxSpk,double[] filter)
        {
            ErrorLog elog = ErrorLog.NONE;
            if (ret_data[0] != DevOpcode.INMOD_ACK_ANCWFILTER)
            {
                elog = ErrorLog.NUC303;
            }
            else
            {
                // Byte 1 packs the mic index in the low nibble and the speaker index in the high
                // nibble: 0x23 gives mic 3, speaker 2.
                idxMic = ret_data[1] & 0xF;
                idxSpk = (ret_data[1] >> 0x4) & 0xF;
                // The tap count is capped by len, 512, the filter length and the complete floats
                // after the 2-byte header.
                int n = Math.Min(len, 512);
                n = Math.Min(n, Math.Min(filter.Length, (ret_data.Length - 2) / 4));
                for (int i = 0; i < n; ++i)
                {
                    float val = BitConverter.ToSingle(ret_data, 2 + (i * 4));
                    filter[i] = val;
                }
            }
            return elog;
        }
    }
}
