/*
 * Decodes device reply buffers for group settings, power state, lock maps, log entries, codec
 * reference levels, speaker blocks, board status, master gain and zone lists. The results go into
 * objects, arrays and ref parameters that the caller supplies. Most parsers first check
 * ret_data[0] and, for secondary replies, a sub-opcode in ret_data[1], and leave their outputs
 * untouched when either does not match. Field layouts depend on the firmware revision rev,
 * compared against CommonDef.GetFWRevChange thresholds, so one byte position can hold different
 * fields across revisions. Linear gains arrive as floats and are stored in dB through 20·log10.
 */
using System;
using System.Linq;
using System.Windows;
using Shared;
using CommonDefLibrary;

// common def to all classes in 'veltaVik' namespace
using GAINTYPE = System.Double;                     // Gain [dB]

namespace veltaVik
{
    public partial class MsgParser
    {
        // ---------------------------------------------------

        public static ErrorLog Parse_GetGroupDataFromDSP(uint rev, byte[] ret_data, int len, ref GroupPresetParams param)
        {
            // Fills param from a GROUP_ACK_DATA reply: an enable byte at 1, a gain float at 2, a
            // delay float at 6, per-band PEQ fields from byte 10 on, and a flag byte at 75
            // followed by a ripple float at 76. A MISC_RCVD_ACKDATAINVALID reply gives
            // DEVICE_MESSAGE_NOT_READY and any other wrong opcode gives
            // DEVICE_RESPONSE_UNRECOGNIZABLE; in both cases param is left as it was.
            ErrorLog log = ErrorLog.NoError;
            if (ret_data[0] == DevOpcode.MISC_RCVD_ACKDATAINVALID)
            {
                // device not ready, data not valid now
                log = ErrorLog.DEVICE_MESSAGE_NOT_READY;
            }
            else if (ret_data[0] != DevOpcode.GROUP_ACK_DATA)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else
            {
                // Byte 75 (38 + 37) holds these bits: bit 0 means active (cleared means bypass),
                // bit 1 is mute, and bits 2-3 are the EQ prototype on newer firmware. Bits 4-7 are
                // expected to be zero.
                param.bBypass = ((ret_data[38 + 37] & 0x01) == 0x01 ? false : true);    // 'PEQGAIN' Byte
                param.bMute = ((ret_data[38 + 37] & 0x02) == 0x02 ? true : false);      // 'PEQGAIN' Byte

                // GAIN (Max +20dB, -INF) -----------------------------------------
                param.bEnableGAIN = ((ret_data[1] & 0x01) == 0x01 ? true : false);      // 'Enable' Byte
                param.group_gain = new GainChannelParams(1);
                float g = 0.0f;
                // The gain is a signed linear value: its magnitude becomes dB and its sign becomes
                // phase inversion. The 1e-10 offset keeps Log10 finite, so g = 0 gives -200 dB,
                // and g = -0.5 gives about -6.02 dB with bPhaseInv set.
                g = BitConverter.ToSingle(ret_data, 2);
                // Gain must be saved in dB units
                param.group_gain.gain = (GAINTYPE)(20 * Math.Log10(Math.Abs(g) + 0.0000000001)); // inverSqrt(Channel Gain)
                param.group_gain.bPhaseInv = (g < 0 ? true : false);

                // DELAY ----------------------------------------------------------
                param.bEnableDELAY = ((ret_data[1] & 0x02) == 0x02 ? true : false);      // 'Enable' Byte
                param.group_delay = new DelayChannelParams();
                g = BitConverter.ToSingle(ret_data, 6);
                // The delay float is stored without conversion.
                param.group_delay.delay_time = g;         // Delay in ms

                // PEQ ------------------------------------------------------------
                float tmp_ripple = 1.0f;
                // Ripple and prototype are shared by all bands. The ripple comes from the
                // shelf/notch bands, and the prototype from the first band whose type maps to a
                // non-FIXED prototype. Both are written to every band after the loop.
                EQProt tmp_prot = EQProt.FIXED;

                // GetData
                param.bEnableEQ = ((ret_data[1] & 0x04) == 0x04 ? true : false);        // 'Enable' Byte
                param.group_peq = new PEQFilterParams[CommonDef.NUMBAND_PEQGROUP];
                // For band i, the type byte is at 10 + i, and three float arrays start at 15, 35
                // and 55 with a 4-byte stride. So band 2 reads gain at 23, Q at 43 and freq at 63.
                for (int i = 0; i < CommonDef.NUMBAND_PEQGROUP; ++i)
                {
                    param.group_peq[i] = new PEQFilterParams(false, EQFilterType.PARAMETRIC, 1000);
                    
                    // Band enable flags start at bit 3 of the enable byte, after the gain, delay
                    // and EQ bits, so band 0 is bit 3.
                    param.group_peq[i].enable = (((ret_data[1] >> (3 + i)) & 0x01) == 0x01
                        ? true : false);
                    // Only the low 6 bits hold the filter type.
                    param.group_peq[i].type = (EQFilterType)(ret_data[10 + i] & 0x3F);

                    g = BitConverter.ToSingle(ret_data, 15 + i*4);
                    // For shelf and notch types the float is a ripple, not a gain. Each such band
                    // overwrites tmp_ripple, so the last one wins, and that band's gain keeps its
                    // constructor value.
                    if (param.group_peq[i].type == EQFilterType.LOWSHELF ||
                        param.group_peq[i].type == EQFilterType.LOWSHELF_timedomain ||
                        param.group_peq[i].type == EQFilterType.HIGHSHELF ||
                        param.group_peq[i].type == EQFilterType.HIGHSHELF_timedomain ||
                        param.group_peq[i].type == EQFilterType.NOTCH)
                    {
                        tmp_ripple = (float)(20 * (Math.Log10(g)));
                    }
                    else
                    {
                        param.group_peq[i].gain = (float)(20 * (Math.Log10(g)));    // Gain in dB
                    }

                    g = BitConverter.ToSingle(ret_data, 35 + i*4);
                    param.group_peq[i].Q = g;                                       // q-factor

                    g = BitConverter.ToSingle(ret_data, 55 + i*4);                  
                    param.group_peq[i].freq = g;                                    // Center Freq [Hz]

                    // Once a band yields a non-FIXED prototype, later bands cannot change it.
                    if (tmp_prot == EQProt.FIXED)
                        tmp_prot = Utility.GetPrototypeFromType(param.group_peq[i].type);
                }

                // Override with Extract Prot/Ripple
                for (int i = 0; i < CommonDef.NUMBAND_PEQGROUP; ++i)
                {
                    param.group_peq[i].prot = tmp_prot;
                    param.group_peq[i].ripple = tmp_ripple;
                }

                // Firmware at or past PROTnRIPPLE also reports a prototype and ripple explicitly.
                // They are used only as a fallback when the per-band derivation above found
                // nothing usable.
                if (rev >= CommonDef.GetFWRevChange(RevChange.PROTnRIPPLE))
                {
                    EQProt tmp_prot2 = (EQProt)((ret_data[38 + 37] >> 2) & 0x03);
                    g = BitConverter.ToSingle(ret_data, 38 + 37 + 1); ;
                    // The ripple is clamped to at least 0.1 dB, so g = 1.0 (0 dB) is stored as
                    // 0.1.
                    float tmp_ripple2 = (float)Math.Max(0.1f, 20 * Math.Log10(g + 0.0000000001));

                    // Band 0 stands for the whole group because the loop above gave every band the
                    // same values. Ripple 0 arises when a shelf band's float was exactly 1.0.
                    if (param.group_peq[0].prot == EQProt.FIXED || param.group_peq[0].ripple == 0.0f)
                    {
                        for (int i = 0; i < CommonDef.NUMBAND_PEQGROUP; ++i)
                        {
                            param.group_peq[i].ripple = tmp_ripple2;
                            param.group_peq[i].prot = tmp_prot2;
                        }
                    }
                }
                else
                {
                    if (param.group_peq[0].prot == EQProt.FIXED || param.group_peq[0].ripple == 0.0f)
                    {
                        for (int i = 0; i < CommonDef.NUMBAND_PEQGROUP; ++i)
                        {
                            // Older firmware gets fixed defaults for the fields it does not send.
                            param.group_peq[i].ripple = 1.0f;   // use as linear scale
                            param.group_peq[i].prot = EQProt.BUTTERWORTH;
                        }
                    }
                }

                if ((ret_data[38 + 37] & 0xF0) != 0)
                    OutDebugInvalidData(DevOpcode.GROUP_GET_DATA);

                // Each decoded number is passed to the check helpers with 0 as the fallback
                // argument, after all fields are set.
                CheckDoubleData(ref param.group_gain.gain, 0.0, DevOpcode.GROUP_GET_DATA);
                CheckDoubleData(ref param.group_delay.delay_time, 0.0, DevOpcode.GROUP_GET_DATA);
                for (int i = 0; i < CommonDef.NUMBAND_PEQGROUP; ++i)
                {
                    CheckFloatData(ref param.group_peq[i].gain, 0, DevOpcode.GROUP_GET_DATA);
                    CheckFloatData(ref param.group_peq[i].Q, 0, DevOpcode.GROUP_GET_DATA);
                    CheckFloatData(ref param.group_peq[i].freq, 0, DevOpcode.GROUP_GET_DATA);
                    CheckFloatData(ref param.group_peq[i].ripple, 0, DevOpcode.GROUP_GET_DATA);
                }
            }
            
            return log;
        }

        // ---------------------------------------------------

        public static ErrorLog Parse_GetDevicePowerStatus(uint rev, byte[] ret_data, int len, ref bool bDSPReady, ref bool bStandby, ref int dspclock, ref int dsp_restart)
        {
            // Reads a DEVICE_ACK_DSPREADY secondary reply into the ref outputs. On a bad opcode or
            // sub-opcode, every ref argument keeps its incoming value.
            ErrorLog log = ErrorLog.NoError;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_DSPREADY)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else
            {
                // Flag byte 2: bit 0 is DSP ready and bit 1 is standby.
                bDSPReady = ((ret_data[2] & 0x01) == 0x01 ? true : false);          // 'Enable' Byte
                bStandby = ((ret_data[2] & 0x02) == 0x02 ? true : false);           // 'Enable' Byte

                // The 16-bit signed DSP clock at bytes 3-4 exists only from CLOCKDSPwhenREADY on;
                // with older firmware, dspclock is left unchanged.
                if (rev >= CommonDef.GetFWRevChange(RevChange.CLOCKDSPwhenREADY))
                {
                    Int16 val = BitConverter.ToInt16(ret_data, 3);
                    dspclock = val;
                }
                if (rev >= CommonDef.GetFWRevChange(RevChange.TEST_DSPRESTART))
                {
                    // Only the low nibble of byte 5 is the restart value (0-15); older firmware
                    // reports 0.
                    dsp_restart = ret_data[5] & 0x0F;
                }
                else
                    dsp_restart = 0;
            }

            return log;
        }

        // ---------------------------------------------------

        public static ErrorLog Parse_GetLockMapFunctions(byte[] ret_data, int len, LockFeatures lockstr)
        {
            // No opcode check is made here. The lock feature table is read straight from byte 1
            // on, and NoError is returned in every case.
            ErrorLog log = ErrorLog.NoError;

            InitFeaturesFromMemory(lockstr, ret_data, 1); 

            return log;
        }

        // ---------------------------------------------------

        public static ErrorLog Parse_GetLockMapBlocks(uint rev, byte[] ret_data, int len, LockStruct lock_params, LockType[] lock_block_deprecated)
        {
            ErrorLog log = ErrorLog.NoError;

            // Before ARCHCUSTOM, bytes 1-3 each hold four lock flags on the even bits 0, 2, 4 and
            // 6, giving 12 entries; byte 1 + j fills entries 4j to 4j+3. For example, 0x41 in byte
            // 1 gives entries 0-3 as 1, 0, 0, 1.
            if (rev < CommonDef.GetFWRevChange(RevChange.ARCHCUSTOM))
            {
                for (int j = 0; j < 3; j++)
                {
                    lock_block_deprecated[4 * j + 0] = (LockType)(ret_data[1 + j] & 0x01);
                    lock_block_deprecated[4 * j + 1] = (LockType)((ret_data[1 + j] >> 2) & 0x01);
                    lock_block_deprecated[4 * j + 2] = (LockType)((ret_data[1 + j] >> 4) & 0x01);
                    lock_block_deprecated[4 * j + 3] = (LockType)((ret_data[1 + j] >> 6) & 0x01);
                }
            }
            else
            {   // REV 160622: Programmable DEVICE
                // Newer firmware uses the lock block table format, starting at byte 1.
                InitLockBlocksFromMemory(lock_params.blocks, ret_data, 1);
            }
            
            return log;
        }

        // ---------------------------------------------------

        public static ErrorLog Parse_GetLogEntry(byte[] ret_data, int len, DevLogEntryInfo[] param)
        {
            // Fills 12 log entries with no opcode check. Each data vector is DEVLOG_VECTDATALEN
            // bytes, packed from byte 1. Valid bits follow from byte 193, page bits from byte 195,
            // and 3-byte page ids from byte 197. Returns NoError in every case.
            ErrorLog log = ErrorLog.NoError;

            for (int j = 0; j < 12; ++j)
            {
                // Entry j maps to bit j % NUMCHDSP_MAX of byte (193 or 195) + j / NUMCHDSP_MAX, so
                // each flag byte holds NUMCHDSP_MAX entries.
                int ach = j / CommonDef.NUMCHDSP_MAX;
                int AOCFGch = j % CommonDef.NUMCHDSP_MAX;

                for (int k = 0; k < CommonDef.DEVLOG_VECTDATALEN; ++k)
                    param[j].data[k] = ret_data[1 + j * CommonDef.DEVLOG_VECTDATALEN + k];

                param[j].bValid = ((ret_data[193 + ach] >> AOCFGch) & 0x01) == 1 ? true : false;
                param[j].nPage = (byte)((ret_data[195 + ach] >> AOCFGch) & 0x01);

                // The page id is a 24-bit little-endian value: bytes 0x10, 0x20, 0x03 give
                // 0x032010 = 204816.
                int idx = 197 + 3 * j;
                param[j].idPage = 0;
                param[j].idPage = (UInt32)(ret_data[idx]);
                param[j].idPage += (UInt32)(ret_data[idx + 1] << 8);
                param[j].idPage += (UInt32)(ret_data[idx + 2] << 16);
            }

            return log;
        }

        // ---------------------------------------------------

        public static ErrorLog Parse_GetInputHWRefLevel(uint rev, byte[] ret_data, int len,
            double[] incodec_ref, ref int ch, CodecRefData param)
        {
            // Decodes an input codec reference reply. Before CODEC_REFfromDEVICE it fills the
            // shared incodec_ref array and sets ch to -1. From that revision on, the reply
            // describes one channel, returned in ch, through param.
            ErrorLog log = ErrorLog.NoError;
            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else if (ret_data[1] != DevOpcode.DEVINFO_ACK_INREFLVL)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else
            {
                if (rev < CommonDef.GetFWRevChange(RevChange.CODEC_REFfromDEVICE))
                {
                    ch = -1;
                    // At most 32 floats are read from byte 2, also limited by the array length.
                    // Non-positive levels are stored as -1.
                    int minCh = Math.Min(32, incodec_ref.Length);
                    for (int i = 0; i < minCh; i++)
                    {
                        float ref_level = BitConverter.ToSingle(ret_data, 2 + i * 4);
                        incodec_ref[i] = ref_level > 0 ? ref_level : -1;
                    }
                }
                else
                {
                    // The low 6 bits of byte 2 are the channel; bits 6 and 7 are the list flags
                    // read further down.
                    ch = ret_data[2] & 0x3F;

                    // Bit 0 set means the data is not valid.
                    param.bValidData = ((ret_data[3] & 0x01) == 0x01 ? false : true);
                    byte tmp;

                    // Each capability is a 2-bit code: 2 means not available (null), 1 means true,
                    // and 0 or 3 mean false. Byte 3 holds gain (bits 2-3), boost (4-5) and
                    // balanced/unbalanced (6-7). Byte 4 holds the phantom fields in the same bit
                    // positions.
                    tmp = (byte)((ret_data[3] >> 2) & 0x03);
                    if (tmp == 2)
                        param.bGain = null;
                    else
                        param.bGain = (tmp == 1);

                    tmp = (byte)((ret_data[3] >> 4) & 0x03);
                    if (tmp == 2)
                        param.bBoost = null;
                    else
                        param.bBoost = (tmp == 1);

                    tmp = (byte)((ret_data[3] >> 6) & 0x03);
                    if (tmp == 2)
                        param.bBalUnbal = null;
                    else
                        param.bBalUnbal = (tmp == 1);

                    tmp = (byte)((ret_data[4] >> 2) & 0x03);
                    if (tmp == 2)
                        param.bPhantom = null;
                    else
                        param.bPhantom = (tmp == 1);

                    tmp = (byte)((ret_data[4] >> 4) & 0x03);
                    if (tmp == 2)
                        param.bPadPhantom = null;
                    else
                        param.bPadPhantom = (tmp == 1);

                    tmp = (byte)((ret_data[4] >> 6) & 0x03);
                    if (tmp == 2)
                        param.bGainPhantom = null;
                    else
                        param.bGainPhantom = (tmp == 1);

                    // A non-positive reference voltage is stored as -1.
                    float fval = BitConverter.ToSingle(ret_data, 5);
                    param.volt_ref = fval > 0 ? fval : -1;

                    // Older firmware does not send the list flags, so the branches below follow
                    // whatever bGainUseList and bGainPhUseList already held in param.
                    if (rev >= CommonDef.GetFWRevChange(RevChange.LIBGAINLIST))
                    {
                        param.bGainPhUseList = ((ret_data[2] >> 6) & 0x01) == 1 ? true : false;
                        param.bGainUseList = ((ret_data[2] >> 7) & 0x01) == 1 ? true : false;
                    }

                    // GAIN
                    if (param.bGainUseList == true)
                    {
                        param.gain_list.Clear();
                        // Up to eight gain steps are read. The first three are at 9, 13 and 17,
                        // and the rest at 33-49, skipping the bytes used by the phantom section. A
                        // NaN ends the list early, so a two-value list needs a NaN at byte 17.
                        for (int i = 0; i < 8; i++)
                        {
                            int P = 0;
                            if (i < 3)
                                P = 9 + i * 4;
                            else
                                P = 33 + (i - 3) * 4;
                            fval = BitConverter.ToSingle(ret_data, P);
                            if (float.IsNaN(fval))
                                break;
                            param.gain_list.Add(fval);
                        }
                    }
                    else
                    {
                        // Range mode reuses bytes 9-17 as max, min and step; bit 0 of byte 4
                        // selects linear stepping.
                        fval = BitConverter.ToSingle(ret_data, 9);
                        param.gain_max = fval;
                        fval = BitConverter.ToSingle(ret_data, 13);
                        param.gain_min = fval;
                        fval = BitConverter.ToSingle(ret_data, 17);
                        param.gain_step = fval;

                        param.bGainLinStep = ((ret_data[4] & 0x01) == 0x01 ? true : false);
                    }

                    // GAIN PHANTOM
                    if (param.bGainPhUseList == true)
                    {
                        param.gainPh_list.Clear();
                        // The phantom list has its first three values at 21, 25 and 29 and the
                        // rest at 53-69, ending at the first NaN.
                        for (int i = 0; i < 8; i++)
                        {
                            int P = 0;
                            if (i < 3)
                                P = 21 + i * 4;
                            else
                                P = 53 + (i - 3) * 4;
                            fval = BitConverter.ToSingle(ret_data, P);
                            if (float.IsNaN(fval))
                                break;
                            param.gainPh_list.Add(fval);
                        }
                    }
                    else
                    {
                        // Phantom range mode reuses bytes 21-29; bit 1 of byte 4 selects linear
                        // stepping.
                        fval = BitConverter.ToSingle(ret_data, 21);
                        param.gainPh_max = fval;
                        fval = BitConverter.ToSingle(ret_data, 25);
                        param.gainPh_min = fval;
                        fval = BitConverter.ToSingle(ret_data, 29);
                        param.gainPh_step = fval;
                        param.bGainPhLinStep = ((ret_data[4] >> 1) & 0x01) == 0x01 ? true : false;
                    }
                    if (rev >= CommonDef.GetFWRevChange(RevChange.MICLEVELDEFAULT))
                    {
                        // The default mic level float at 73 sits after the phantom list slots and
                        // is read only from MICLEVELDEFAULT on.
                        fval = BitConverter.ToSingle(ret_data, 73);
                        param.miclvl_default = fval;
                    }
                }
            }

            return log;
        }

        // ---------------------------------------------------

        public static ErrorLog Parse_GetOutputHWRefLevel(uint rev, byte[] ret_data, int len,
            double[] out_level, double[] outcodec_ref, ref int ch, CodecRefData param)
        {
            // The output counterpart of the input reply, with a different layout: volt_ref at 9, a
            // maximum voltage at 5 converted to dB, and gain fields from byte 13.
            ErrorLog log = ErrorLog.NoError;
            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else if (ret_data[1] != DevOpcode.DEVINFO_ACK_OUTREFLVL)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else
            {
                if (rev < CommonDef.GetFWRevChange(RevChange.CODEC_REFfromDEVICE))
                {
                    ch = -1;
                    // Each float is converted with 20·log10(v / √2 / 0.7746). For example, v =
                    // 1.0954 gives about 0, and v = 2.191 gives about +6.02.
                    for (int i = 0; i < out_level.Length; i++)
                    {
                        float fval = BitConverter.ToSingle(ret_data, 2 + i * 4);
                        out_level[i] = 20 * Math.Log10(fval / Math.Sqrt(2) / 0.7746);
                    }

                    // From CODEC_VOLTREF on, the codec references follow at byte 130; older
                    // firmware marks every entry -1.
                    if (rev >= CommonDef.GetFWRevChange(RevChange.CODEC_VOLTREF))
                    {
                        for (int i = 0; i < outcodec_ref.Length; i++)
                        {
                            float ref_level = BitConverter.ToSingle(ret_data, 130 + i * 4);
                            outcodec_ref[i] = ref_level > 0 ? ref_level : -1;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < outcodec_ref.Length; i++)
                            outcodec_ref[i] = -1;
                    }
                }
                else
                {
                    ch = ret_data[2] & 0x3F;

                    param.bValidData = ((ret_data[3] & 0x01) == 0x01 ? false : true);

                    byte tmp;

                    tmp = (byte)((ret_data[3] >> 2) & 0x03);
                    if (tmp == 2)
                        param.bGain = null;
                    else
                        param.bGain = (tmp == 1);

                    tmp = (byte)((ret_data[3] >> 6) & 0x03);
                    if (tmp == 2)
                        param.bBalUnbal = null;
                    else
                        param.bBalUnbal = (tmp == 1);

                    float fval;
                    // Here the reference voltage is at 9 and the max voltage at 5, the reverse of
                    // the input reply, where volt_ref sits at 5.
                    fval = BitConverter.ToSingle(ret_data, 9);
                    param.volt_ref = fval > 0 ? fval : -1;

                    fval = BitConverter.ToSingle(ret_data, 5);
                    // A non-positive max voltage is stored as -1 without going through Log10.
                    if (fval > 0)
                        param.maxvolt = 20 * Math.Log10(fval / Math.Sqrt(2) / 0.7746);
                    else
                        param.maxvolt = -1;

                    if (rev >= CommonDef.GetFWRevChange(RevChange.LIBGAINLIST))
                    {
                        param.bGainUseList = ((ret_data[2] >> 7) & 0x01) == 1 ? true : false;
                    }

                    // GAIN
                    if (param.bGainUseList == true)
                    {
                        param.gain_list.Clear();
                        // The output gain list has its first three values at 13, 17 and 21 and the
                        // rest at 25-41, ending at the first NaN. Range mode reuses bytes 13-21.
                        for (int i = 0; i < 8; i++)
                        {
                            int P = 0;
                            if (i < 3)
                                P = 13 + i * 4;
                            else
                                P = 25 + (i - 3) * 4;
                            fval = BitConverter.ToSingle(ret_data, P);
                            if (float.IsNaN(fval))
                                break;
                            param.gain_list.Add(fval);
                        }
                    }
                    else
                    {
                        fval = BitConverter.ToSingle(ret_data, 13);
                        param.gain_max = fval;
                        fval = BitConverter.ToSingle(ret_data, 17);
                        param.gain_min = fval;
                        fval = BitConverter.ToSingle(ret_data, 21);
                        param.gain_step = fval;

                        param.bGainLinStep = ((ret_data[4] & 0x01) == 0x01 ? true : false);
                    }
                }
            }

            return log;
        }

        // ---------------------------------------------------

        public static ErrorLog Parse_GetSpeakerBlockParams(uint rev, byte[] ret_data, int len, SpeakerBlockChannelParams param)
        {
            // Decodes a speaker block reply. The gain and delay members of param are replaced with
            // new objects.
            ErrorLog log = ErrorLog.NoError;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else if (ret_data[1] != DevOpcode.OUTMOD_ACK_SPKBLOCK)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else
            {
                param.bEnableGAIN = ((ret_data[2] & 0x01) == 0x01 ? true : false);          // 'Enable' Byte
                param.bEnableDELAY = ((ret_data[2] & 0x02) == 0x02 ? true : false);         // 'Enable' Byte
                param.speakerID = BitConverter.ToUInt32(ret_data, 3);
                // An id of 0 is stored as uint.MaxValue.
                if (param.speakerID == 0) param.speakerID = uint.MaxValue;

                // GAIN
                param.gain = new GainChannelParams(1);
                float g;
                g = BitConverter.ToSingle(ret_data, 7);
                // bPhaseInv is set only for negative gains; otherwise it keeps the value from the
                // GainChannelParams constructor. The magnitude is stored in dB as in the group
                // parser, with 0 giving -200 dB.
                if (g < 0) param.gain.bPhaseInv = true;
                // Gain must be saved in dB units
                param.gain.gain = (GAINTYPE)(20 * Math.Log10(Math.Abs(g) + 0.0000000001));         // inverSqrt(Channel Gain)

                // DELAY
                param.delay = new DelayChannelParams();
                g = BitConverter.ToSingle(ret_data, 11);
                param.delay.delay_time = g;         // Delay in ms
                // dsp_value mirrors the delay time in ms.
                param.delay.dsp_value = param.delay.delay_time;

                // Byte 15 holds the speaker way from SPEAKERBLOCK_UPD on; older replies give 0.
                if (rev >= CommonDef.GetFWRevChange(RevChange.SPEAKERBLOCK_UPD))
                    param.speakerWay = ret_data[15];
                else
                    param.speakerWay = 0;
            }

            return log;
        }

        // ---------------------------------------------------

        public static ErrorLog Parse_GetBoardStatus(uint rev, byte[] ret_data, int len, ref String bt_devname)
        {
            ErrorLog log = ErrorLog.NoError;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_BOARDCURRSTATUS)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else
            {
                // The name starts at byte 47, or at byte 36 before HLMSG.
                int idx = 47;
                if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                    idx = 36;

                // The buffer has 33 slots for at most 32 bytes, so it always ends with a NUL. Each
                // byte becomes the char with the same code, and copying stops at the first zero
                // byte.
                char[] tmpchar = new char[33];
                for (int i = 0; i < 32; i++)
                {
                    tmpchar[i] = (char)ret_data[idx + i];
                    if (tmpchar[i] == 0)
                        break;
                }
                bt_devname = new string(tmpchar);
                // Trim drops the trailing NULs, so the bytes 'A', 'B', 0 give "AB".
                bt_devname = bt_devname.Trim('\x00');
            }

            return log;
        }


        // ---------------------------------------------------

        public static ErrorLog Parse_GetMasterParams(byte[] ret_data, int len, MasterLiveParams param)
        {
            // The master gain is one float at byte 2, stored in dB with no offset.
            ErrorLog log = ErrorLog.NoError;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else if (ret_data[1] != DevOpcode.MISC_ACK_LIVEMASTERGAIN)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else
            {
                float g;
                g = BitConverter.ToSingle(ret_data, 2);
                // Gain must be saved in dB units
                param.gain = 20 * Math.Log10((double)g);
                // -100 dB and below count as muted. g = 1e-5 gives exactly -100, and g = 0 gives
                // negative infinity; both are muted.
                if (param.gain <= -100)
                    param.bMute = true;
                else
                    param.bMute = false;
            }

            return log;
        }

        // ---------------------------------------------------

        public static ErrorLog Parse_GetZoneList(uint rev, byte[] ret_data, int len, uint[] id_list)
        {
            // Fills id_list with zone ids. Before HLMSG, up to 32 uint ids are read from byte 2
            // into the start of the array. Later firmware sends a page with a start index at byte
            // 7 and ids from byte 13.
            ErrorLog log = ErrorLog.NoError;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else if (ret_data[1] != DevOpcode.ZONE_ACK_IDLIST)
            {
                log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
            }
            else
            {
                if (rev < CommonDef.GetFWRevChange(RevChange.HLMSG))
                {
                    int r = Math.Min(id_list.Length, 32);
                    for (int i = 0; i < r; i++)
                    {
                        id_list[i] = BitConverter.ToUInt32(ret_data, 2 + i * 4);
                    }
                }
                else
                {   // New format
                    Int16 starting_from = BitConverter.ToInt16(ret_data, 7);
                    // A start index outside 0..id_list.Length rejects the reply and writes
                    // nothing. A start equal to the length is accepted but also writes nothing.
                    if (starting_from < 0 || starting_from > id_list.Length)
                    {
                        log = ErrorLog.DEVICE_RESPONSE_UNRECOGNIZABLE;
                    }
                    else
                    {
                        // The count is capped by the room left in id_list, by 32, and by the bytes
                        // actually received after offset 13. With 40 slots, start 32 and a
                        // 141-byte reply, min(8, 32, 32) = 8 ids go to slots 32-39.
                        int len_to_write = Math.Min(id_list.Length - starting_from, 32);
                        len_to_write = Math.Min(len_to_write, (ret_data.Length - 13) / 4);
                        for (int i = 0; i < len_to_write; i++)
                        {
                            id_list[starting_from + i] = BitConverter.ToUInt32(ret_data, 13 + i * 4);
                        }
                    }
                }
            }

            return log;
        }

    }
}
