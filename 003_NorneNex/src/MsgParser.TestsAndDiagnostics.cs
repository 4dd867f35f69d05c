/*
 * Decodes reply frames from the device for test, diagnostics, statistics and lock-configuration
 * queries into objects and arrays that the caller supplies. Each Parse_ method first checks the
 * leading opcode, which is either a single ack byte or SECONDARY_MSG_ACK followed by a sub-opcode.
 * On a mismatch it returns ErrorLog.ByteInvalid and leaves its outputs untouched; otherwise it
 * reads fields at fixed byte offsets with BitConverter. Some fields depend on the firmware
 * revision rev, checked through CommonDef.GetFWRevChange. The two memory initialisers unpack 2-bit
 * lock fields, and the Check helpers replace out-of-range values with defaults and log the opcode
 * through OutDebugInvalidData.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    public partial class MsgParser
    {
        /// <summary>
        /// Uses a single-opcode frame: byte 1 holds two flag bits, followed by consecutive 4-byte
        /// floats from offset 2. BitConverter reads them in host byte order.
        /// </summary>
        public static ErrorLog Parse_GetTestReport(UInt32 rev, byte[] ret_data, int len, TestReport data)
        {
            ErrorLog ret = ErrorLog.None;


            if (ret_data[0] != DevOpcode.DEVICE_ACK_REPORTTEST) ret = ErrorLog.ByteInvalid;
            else
            {
                // The flag bits are inverted, so a set bit means false. For example, byte 1 = 0x02
                // gives bPhase true and bSPDIF_datapresent false.
                if ((ret_data[1] & 0x01) == 1) data.bPhase = false; else data.bPhase = true;

                if (((ret_data[1] >> 1) & 0x01) == 1) data.bSPDIF_datapresent = false;
                else data.bSPDIF_datapresent = true;


                // Converts a linear ratio to decibels. The 1e-10 term keeps a zero reading finite:
                // 0.5 gives about -6.02 dB, and 0 gives -200 dB instead of negative infinity.
                float tmp = BitConverter.ToSingle(ret_data, 2);
                data.gain = 20 * Math.Log10(tmp + 1e-10);

                tmp = BitConverter.ToSingle(ret_data, 6);
                data.dev = 20 * Math.Log10(tmp + 1e-10);

                tmp = BitConverter.ToSingle(ret_data, 10);
                data.SNR = 20 * Math.Log10(tmp + 1e-10);

                tmp = BitConverter.ToSingle(ret_data, 14);
                data.INnoise = 20 * Math.Log10(tmp + 1e-10);

                tmp = BitConverter.ToSingle(ret_data, 18);
                // Scales by 1000, so a raw 0.0025 becomes 2.5.
                data.delay = tmp * 1000.0; // in ms

                tmp = BitConverter.ToSingle(ret_data, 22);
                // Scales by 100, so a raw 0.01 becomes 1.0.
                data.thd = tmp * 100.0; // in %

                // Only frames from firmware at or after this revision carry the float at offset
                // 26; on older firmware out_level keeps whatever value it had.
                if (rev >= CommonDef.GetFWRevChange(RevChange.NEWTESTHEDD))
                {
                    tmp = BitConverter.ToSingle(ret_data, 26);
                    data.out_level = tmp;
                }
            }

            return ret;
        }

        /// <summary>
        /// Channel states are bit-packed from byte 2, least significant bit first: channel i sits
        /// in byte 2 + i/8, bit i%8. For example, channel 10 is byte 3, bit 2.
        /// </summary>
        public static ErrorLog Parse_GetGPIOTestResult(byte[] ret_data, int len, int[] state)
        {
            ErrorLog ret = ErrorLog.None;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) ret = ErrorLog.ByteInvalid;
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_GPIOTEST) ret = ErrorLog.ByteInvalid;
            else
            {

                // Caps the count at 32 channels, so at most bytes 2 to 5 are read, whatever the
                // array size.
                int ch_num = Math.Min(state.Length, 32);
                for (int i = 0; i < ch_num; i++)
                {
                    int iByte = i / 8;
                    int iBit = i % 8;
                    state[i] = ((ret_data[2 + iByte] >> iBit) & 1);
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses the same bit-packed layout and 32-channel cap as the GPIO result, but stores each
        /// bit as a pass flag.
        /// </summary>
        public static ErrorLog Parse_GetAmpliModeTestResul(byte[] ret_data, int len, bool[] bPassed)
        {
            ErrorLog ret = ErrorLog.None;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) ret = ErrorLog.ByteInvalid;
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_AMPLIMODETEST) ret = ErrorLog.ByteInvalid;
            else
            {

                int ch_num = Math.Min(32, bPassed.Length);
                for (int i = 0; i < ch_num; i++)
                {
                    int iByte = i / 8;
                    int iBit = i % 8;
                    bPassed[i] = (((ret_data[2 + iByte] >> iBit) & 1) == 1);
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses the same bit-packed layout and 32-channel cap as the GPIO result, with each bit
        /// stored as 0 or 1.
        /// </summary>
        public static ErrorLog Parse_GetAutoPowerOnResult(byte[] ret_data, int len, int[] state)
        {
            ErrorLog ret = ErrorLog.None;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) ret = ErrorLog.ByteInvalid;
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_AUTOPOWERONTEST) ret = ErrorLog.ByteInvalid;
            else
            {

                int ch_num = Math.Min(state.Length, 32);
                for (int i = 0; i < ch_num; i++)
                {
                    int iByte = i / 8;
                    int iBit = i % 8;
                    state[i] = ((ret_data[2 + iByte] >> iBit) & 1);
                }
            }

            return ret;
        }

        /// <summary>
        /// RMS values are 16-bit signed words starting at offset 2, and peak values start 64 bytes
        /// later, at offset 66. Each is stored negated in tenths, so a raw 123 becomes -12.3. A
        /// null array skips its section.
        /// </summary>
        public static ErrorLog Parse_GetPeakEval(byte[] ret_data, int len, double[] pinPeak, double[] pinRMS)
        {
            ErrorLog ret = ErrorLog.None;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) ret = ErrorLog.ByteInvalid;
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_PEAKEVALTEST) ret = ErrorLog.ByteInvalid;
            else
            {

                if (pinRMS != null)
                {
                    for (int i = 0; i < pinRMS.Length; i++)
                    {
                        short tmp = BitConverter.ToInt16(ret_data, 2 + i * 2);
                        pinRMS[i] = (-tmp) / 10.0;
                    }
                }

                if (pinPeak != null)
                {
                    for (int i = 0; i < pinPeak.Length; i++)
                    {
                        short tmp = BitConverter.ToInt16(ret_data, 2 + 64 + i * 2);
                        pinPeak[i] = (-tmp) / 10.0;
                    }
                }
            }

            return ret;
        }


        /// <summary>
        /// Reads 32 expanders of 4 bytes each (offsets 2 to 129), one bit per channel. The state
        /// array must therefore hold at least 1024 entries. Byte 130 bit 0 gives bPosError, and
        /// byte 131 gives the expander mask on newer firmware; on older firmware the mask is zero.
        /// </summary>
        public static ErrorLog Parse_GetPotentiometerState(UInt32 rev, byte[] ret_data, int len, bool[] state, ref bool bPosError, ref byte expander_errormask)
        {
            ErrorLog ret = ErrorLog.None;


            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) ret = ErrorLog.ByteInvalid;
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_POTENTIOMETERTEST) ret = ErrorLog.ByteInvalid;
            else
            {

                int idx = 0;

                for (int i = 0; i < 32; i++)
                {

                    // inizio dati Expander
                    idx = 2 + i * 4;

                    for (int chx = 0; chx < 32; chx++)
                    {
                        int iByte = chx / 8;
                        int iBit = chx % 8;
                        // Flattens expander i and channel chx into index i*32+chx. For example,
                        // expander 1, channel 9 reads byte 6+1=7, bit 1, into state[41].
                        state[i * 32 + chx] = (((ret_data[idx + iByte] >> iBit) & 1) == 1);
                    }
                }

                bPosError = (ret_data[130] & 1) == 1;
                if (rev >= CommonDef.GetFWRevChange(RevChange.TEST_DSPRESTART)) expander_errormask = ret_data[131];
                else expander_errormask = 0x00;
            }

            return ret;
        }

        /// <summary>
        /// Returns one chunk of a recording. Byte 2 bit 0 is the track and bit 1 the last-chunk
        /// flag, followed by the chunk index (int32 at 3), the chunk sample count (byte 7, 0 to
        /// 255), the total length (int32 at 8) and float samples from offset 12. The header outputs
        /// are set even when the sample check below fails.
        /// </summary>
        public static ErrorLog Parse_GetDiagnosticsRec(byte[] ret_data, int len, ref int track_idx, 
            ref int rec_idx, ref int rec_curr_len, ref int rec_tot_len, ref bool bLast, float[] data)
        {
            ErrorLog ret = ErrorLog.None;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) ret = ErrorLog.ByteInvalid;
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_DIAGNOSTICSREC) ret = ErrorLog.ByteInvalid;
            else
            {

                track_idx = ret_data[2] & 0x01;
                bLast = ((ret_data[2] >> 1) & 0x01) == 1;
                rec_idx = BitConverter.ToInt32(ret_data, 3);
                rec_curr_len = ret_data[7];
                rec_tot_len = BitConverter.ToInt32(ret_data, 8);
                // Rejects a chunk that would overflow either buffer. For example, 20 samples need
                // data.Length of at least 20 and a frame of at least 12 + 80 = 92 bytes.
                if (rec_curr_len > data.Length || 12 + rec_curr_len * 4 > ret_data.Length) ret = ErrorLog.ByteInvalid;
                else
                {
                    for (int i = 0; i < rec_curr_len; i++)
                    {
                        float val = BitConverter.ToSingle(ret_data, 12 + i * 4);
                        data[i] = val;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Counters are int32 values at offsets 2 to 29 and 32, temperatures are single bytes at 30
        /// and 31, and the session count is an int16 at 36. Session details arrive in windows of up
        /// to 10 entries per frame.
        /// </summary>
        public static ErrorLog Parse_GetStatistics(byte[] ret_data, int len, DevStatisticsInfo param, bool bCtrlBrd)
        {
            ErrorLog ret = ErrorLog.None;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) ret = ErrorLog.ByteInvalid;
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_STATISTICS) ret = ErrorLog.ByteInvalid;
            else
            {
                param.nPowerOn = BitConverter.ToInt32(ret_data, 2);
                param.timeTotOn = BitConverter.ToInt32(ret_data, 6);
                param.timeTotDspOn = BitConverter.ToInt32(ret_data, 10);
                param.timeCurrOn = BitConverter.ToInt32(ret_data, 14);
                param.timeCurrDspOn = BitConverter.ToInt32(ret_data, 18);
                param.timeMaxOn = BitConverter.ToInt32(ret_data, 22);
                param.timeMaxDspOn = BitConverter.ToInt32(ret_data, 26);
                // Each temperature is one unsigned byte widened to short, so only values 0 to 255
                // can appear.
                param.tempCurr = (short)ret_data[30];
                param.tempMax = (short)ret_data[31];
                param.nWakeUp = BitConverter.ToInt32(ret_data, 32);
                param.nSes = BitConverter.ToInt16(ret_data, 36);

                // The session array is reallocated only when it is missing or shorter than nSes. A
                // large enough existing array is reused, so entries outside this frame's window
                // keep their earlier values across calls.
                if (param.nSes > 0)
                {
                    if (param.session == null || param.session.Length < param.nSes)
                    {
                        param.session = new DevStatisticsSessionInfo[param.nSes];
                        for (int i = 0; i < param.nSes; i++) param.session[i] = new DevStatisticsSessionInfo();
                    }

                    // The window starts at session idx. Its timeOn int16 values sit at 40 to 59,
                    // followed by four 10-byte tables at 60, 70, 80 and 90. A negative idx moves
                    // the start past the end so nothing is written. For example, idx 5 with 8
                    // sessions fills sessions 5, 6 and 7.
                    int idx = BitConverter.ToInt16(ret_data, 38);
                    if (idx < 0) idx = param.session.Length;
                    for (int i = 0; i < 10 && idx + i < param.session.Length; i++)
                    {
                        param.session[idx + i].timeOn = BitConverter.ToInt16(ret_data, 40 + i * 2);
                        param.session[idx + i].tempMax = ret_data[60 + i];
                        param.session[idx + i].tempMin = ret_data[70 + i];
                        param.session[idx + i].powerOnTemp = ret_data[80 + i];
                        param.session[idx + i].powerOffTemp = ret_data[90 + i];
                    }
                }

                if (bCtrlBrd)
                {
                    // Only control-board frames carry these 9 bytes from offset 100, and
                    // solnerex_pot must already exist with at least 9 entries.
                    for (int i = 0; i < 9; i++) param.solnerex_pot[i] = ret_data[100 + i];
                }
            }

            return ret;
        }

        public static ErrorLog Parse_GetDebugData(byte[] ret_data, int len, byte[] data)
        {
            ErrorLog ret = ErrorLog.None;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) ret = ErrorLog.ByteInvalid;
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_DEBUGDATA) ret = ErrorLog.ByteInvalid;
            else
            {                
                // Copies exactly data.Length bytes from offset 2. Array.Copy throws if ret_data is
                // shorter than data.Length + 2.
                Array.Copy(ret_data, 2, data, 0, data.Length);
            }

            return ret;
        }

        /// <summary>
        /// Validates three things in order: the opcode, the channel in byte 1 against ch
        /// (PerceptChInvalid), and the level in bits 4 to 6 of byte 2 against lv
        /// (PerceptChECChInvalid). Only then does it decode the filter type, bypass, gain and
        /// delay.
        /// </summary>
        public static ErrorLog Parse_GetPerceptBlockParams(UInt32 rev, int lv, int ch, byte[] ret_data, int len, ref PerceptChannelParams param, ref bool bypass)
        {
            ErrorLog ret = ErrorLog.None;

            if (ret_data[0] != DevOpcode.OUTMOD_ACK_PERCEPTBLK) ret = ErrorLog.ByteInvalid;
            else
            {
                int c = ret_data[1];
                if (c != ch) ret = ErrorLog.PerceptChInvalid;
                else
                {
                    int iLv = (ret_data[2] >> 4) & 0x07;
                    if (iLv != lv) ret = ErrorLog.PerceptChECChInvalid;
                    else
                    {
                        // These are the defaults for firmware without FIR flags: high-pass FIR
                        // unavailable and low-pass FIR available. Newer firmware reads both flags
                        // from bits 0 and 1 of byte 2.
                        bool bFirAvailableHP = false;
                        bool bFirAvailableLP = true;

                        if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR))
                        {
                            bFirAvailableHP = ((ret_data[2] & 0x01) == 1) ? true : false;
                            bFirAvailableLP = (((ret_data[2] >> 1) & 0x01) == 1) ? true : false;
                        }                        

                        param.type = PerceptFilterTypeMan.PERCEPT_FILTERT_3RDFIR;
                        // The filter code is bits 1 to 3 of byte 6. Codes 2, 4 and 6, and code 0
                        // without an available high-pass FIR, keep the 3RDFIR default. For
                        // example, byte 6 = 0x07 gives code 3, which selects 2NDEQ, and bit 0
                        // being set leaves bypass false.
                        switch ((ret_data[6] >> 1) & 0x07)
                        {
                            case 0x00:
                                if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR) && bFirAvailableHP) param.type = PerceptFilterTypeMan.PERCEPT_FILTERT_3RDFIR_HP;
                                break;
                            case 0x01:
                                // The low-pass FIR type needs both flags on a newer revision;
                                // otherwise it falls back to plain 3RDFIR.
                                if (rev >= CommonDef.GetFWRevChange(RevChange.PERCEPTBLOCKwFIR) && bFirAvailableLP && bFirAvailableHP) param.type = PerceptFilterTypeMan.PERCEPT_FILTERT_3RDFIR_LP;
                                else param.type = PerceptFilterTypeMan.PERCEPT_FILTERT_3RDFIR;
                                break;
                            case 0x03:
                                param.type = PerceptFilterTypeMan.PERCEPT_FILTERT_2NDEQ;
                                break;
                            case 0x05:
                                param.type = PerceptFilterTypeMan.PERCEPT_FILTERT_1STSHELF;
                                break;
                            case 0x07:
                                param.type = PerceptFilterTypeMan.PERCEPT_FILTERT_1ST1ST;
                                break;
                        }
                        if ((ret_data[6] & 0x01) == 1) bypass = false; else bypass = true;

                        float tmp = BitConverter.ToSingle(ret_data, 7);
                        // The float's sign carries phase inversion and its magnitude carries the
                        // gain. For example, -0.5 gives about -6.02 dB with bPhaseInv true.
                        param.gain.gain = 20 * Math.Log10(Math.Abs(tmp) + 1e-10);
                        param.gain.bPhaseInv = (tmp < 0) ? true : false;

                        tmp = BitConverter.ToSingle(ret_data, 11);
                        param.delay.delay_time = tmp;
                    }
                }
            }

            return ret;
        }

        public static ErrorLog Parse_GetAnalogParamsTestReport(byte[] ret_data, int len, double[] retval)
        {
            ErrorLog ret = ErrorLog.None;

            if (ret_data[0] != DevOpcode.SECONDARY_MSG_ACK) ret = ErrorLog.ByteInvalid;
            else if (ret_data[1] != DevOpcode.DEVICE_ACK_ANALOGVALTEST) ret = ErrorLog.ByteInvalid;
            else
            {
                for (int i = 0; i < retval.Length; i++)
                {
                    // Values start at offset 13, so bytes 2 to 12 are skipped. Each float is
                    // widened to double unchanged, and retval.Length sets how many are read.
                    float tmp = BitConverter.ToSingle(ret_data, 13 + 4 * i);
                    retval[i] = tmp;
                }
            }

            return ret;
        }

        /// <summary>
        /// Unpacks consecutive 2-bit fields, four per byte and least significant pair first. Bytes
        /// offset to offset+4 hold four fields each and offset+5 holds two, giving 22 fields; the
        /// top four bits of that last byte are not read.
        /// </summary>
        public static void InitFeaturesFromMemory(LockFeatures features, byte[] data,  int offset)
        {
	        features.updateFW	        = (LockType)(data[offset] & 0x03);
            features.pinEnable          = (LockType)((data[offset] >> 2) & 0x03);
	        features.limiterHW	        = (LockType)((data[offset] >> 4) & 0x03);
	        features.samplerateChange	= (LockType)((data[offset] >> 6) & 0x03);
 	        features.mixerConnection	= (LockType)((data[offset+1]) & 0x03);
 	        features.xoOutConnection    = (LockType)((data[offset+1] >> 2) & 0x03);
 	        features.loadSavePreset     = (LockType)((data[offset+1] >> 4) & 0x03);
 	        features.saveFileSetup      = (LockType)((data[offset+1] >> 6) & 0x03);
	        features.finalizeDSP		= (LockType)((data[offset+2]) & 0x03);
	        features.factoryRestore 	= (LockType)((data[offset+2] >> 2) & 0x03);
	        features.muteCh				= (LockType)((data[offset+2] >> 4) & 0x03);
	        features.chanegLive			= (LockType)((data[offset+2] >> 6) & 0x03);

	        features.ampliConfig        = (LockType)((data[offset+3]) & 0x03);
	        features.bypassLocked       = (LockType)((data[offset+3] >> 2) & 0x03);
	        features.xoInConnection     = (LockType)((data[offset+3] >> 4) & 0x03);	 
	        features.sourcesMan_create  = (LockType)((data[offset+3] >> 6) & 0x03);
	        features.sourcesMan_pinassign = (LockType)((data[offset+4]) & 0x03);
	        features.speakerBlock       = (LockType)((data[offset+4] >> 2) & 0x03);
	        features.splitOutConnection = (LockType)((data[offset+4] >> 4) & 0x03);
            features.gpioConfig 		= (LockType)((data[offset+4] >> 6) & 0x03);
	        features.inCodec            = (LockType)((data[offset+5]) & 0x03);
	        features.outCodec           = (LockType)((data[offset+5] >> 2) & 0x03);
        }

        /// <summary>
        /// Uses the same 2-bit packing as the feature locks over seven bytes, giving 26 fields;
        /// only the low four bits of offset+6 are read. For example, a first byte of 0xE4 gives
        /// eqin1 0, xover 1, eqout1 2 and eqout2 3.
        /// </summary>
        public static void InitLockBlocksFromMemory(LockBlocks blocks, byte[] data,  int offset)
        {
	        blocks.eqin1		        = (LockType)(data[offset] & 0x03);
	        blocks.xover	            = (LockType)((data[offset] >> 2) & 0x03);
	        blocks.eqout1	            = (LockType)((data[offset] >> 4) & 0x03);			 
	        blocks.eqout2	            = (LockType)((data[offset] >> 6) & 0x03);
	        blocks.delayin		        = (LockType)((data[offset+1]) & 0x03);			 
	        blocks.gainin               = (LockType)((data[offset+1] >> 2) & 0x03);
	        blocks.delayout             = (LockType)((data[offset+1] >> 4) & 0x03);			 
	        blocks.gainout              = (LockType)((data[offset+1] >> 6) & 0x03);
	        blocks.limiter		        = (LockType)((data[offset+2]) & 0x03);
	        blocks.compressor	        = (LockType)((data[offset+2] >> 2) & 0x03);
	        blocks.firout		        = (LockType)((data[offset+2] >> 4) & 0x03);
	        blocks.mixer		        = (LockType)((data[offset+2] >> 6) & 0x03);
	        blocks.vbass		        = (LockType)((data[offset+3]) & 0x03);
	        blocks.nmasking             = (LockType)((data[offset+3] >> 2) & 0x03);
	        blocks.iir                  = (LockType)((data[offset+3] >> 4) & 0x03);
	        blocks.anc                  = (LockType)((data[offset+3] >> 6) & 0x03);
	        blocks.phaseinv             = (LockType)((data[offset+4]) & 0x03);
	        blocks.eqdyn                = (LockType)((data[offset+4] >> 2) & 0x03);
	        blocks.speakerblock         = (LockType)((data[offset+4] >> 4) & 0x03);
	        blocks.audio3D              = (LockType)((data[offset+4] >> 6) & 0x03);
	        blocks.delayoverlay         = (LockType)((data[offset+5]) & 0x03);
	        blocks.gainoverlay          = (LockType)((data[offset+5] >> 2) & 0x03);
	        blocks.multilim             = (LockType)((data[offset+5] >> 4) & 0x03);
	        blocks.firin                = (LockType)((data[offset+5] >> 6) & 0x03);
	        blocks.eqin2                = (LockType)((data[offset+6]) & 0x03);
            blocks.percept              = (LockType)((data[offset+6] >> 2) & 0x03);
        }

        
        /// <summary>
        /// Replaces a NaN or infinite value with def_val and logs the opcode. It returns true only
        /// when a replacement happened, so callers can tell that the value was not taken from the
        /// device.
        /// </summary>
        static bool CheckDoubleData(ref double val, double def_val, int opcode)
        {
            bool bRet = false;
            if (Double.IsNaN(val) || Double.IsInfinity(val) || Double.IsNegativeInfinity(val) || Double.IsPositiveInfinity(val))
            {                
                val = def_val;
                bRet = true;
                OutDebugInvalidData(opcode);
            }
            return bRet;
        }
        /// <summary>
        /// This is the single-precision form of CheckDoubleData, with the same rules and return
        /// value.
        /// </summary>
        static bool CheckFloatData(ref float val, float def_val, int opcode)
        {
            bool bRet = false;
            if (float.IsNaN(val) || float.IsInfinity(val) || float.IsNegativeInfinity(val) || float.IsPositiveInfinity(val))
            {                
                val = def_val;
                bRet = true;
                OutDebugInvalidData(opcode);
            }
            return bRet;
        }
        /// <summary>
        /// Clamps a negative value to zero and logs the opcode. Zero and positive values pass
        /// through unchanged, and the method then returns false.
        /// </summary>
        static bool CheckSignedIntData(ref int val, int opcode)
        {
            bool bRet = false;
            if (val < 0)
            {
                val = 0;
                bRet = true;
                OutDebugInvalidData(opcode);
            }
            return bRet;
        }

        /// <summary>
        /// Treats the all-ones values 65535 for IDtype and 255 for ch and idx as unset, and resets
        /// each to zero independently.
        /// </summary>
        static void CheckLibrary_NOTDEF_Val(ref LibraryElemInfo elem)
        {
            if (elem.IDtype == 65535) elem.IDtype = 0;
            if (elem.ch == Byte.MaxValue) elem.ch = 0;
            if (elem.idx == Byte.MaxValue) elem.idx = 0;
        }
        /// <summary>
        /// IDtype is reset before the channel test. With a mask, a ch of -1 is cleared only when
        /// IDtype is now zero, which includes an IDtype that was 255. Without a mask, a ch of 255
        /// is cleared regardless of IDtype.
        /// </summary>
        static void CheckLibrary_NOTDEF_Val(ref PinAuxInfo elem, bool bWithMask)
        {
            if (elem.IDtype == 255) elem.IDtype = 0;
            if (bWithMask == true)
            {
                if (elem.IDtype == 0 && elem.ch == -1) elem.ch = 0;
            }
            else
            {
                if (elem.ch == Byte.MaxValue) elem.ch = 0;
            }
        }

        /// <summary>
        /// Does nothing when no LogManager instance exists. The opcode is written in hex with at
        /// least two digits, so 10 appears as 0A.
        /// </summary>
        static void OutDebugInvalidData(int opcode)
        {
            LogManager log = LogManager.Instance;
            if (log == null) return;

            log.OutDebugString("\nWARNING: Ripristinato dato invalido in [0x" + opcode.ToString("X2") + "]", false);
        }
    }
}
