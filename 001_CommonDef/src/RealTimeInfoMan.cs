/*
 * Live status record built from flags, counters, a name string, fixed-size arrays of meters and
 * bytes, and nested delay range warnings. Each class has a Copy method that overwrites its own
 * fields from a source in place, so the arrays and nested objects created by the constructor are
 * kept and refilled rather than swapped for the source's. RealTimeInfoMan.Copy assigns scalars
 * first, then hands the delay warnings down through WarningDelayFlagMan to DelayOutOfRangeFlagMan,
 * then copies each array.
 */
using System;

namespace CommonDefLibrary
{
    public class DelayOutOfRangeFlagMan
    {
        public bool bMinOutRange;
        public bool bMaxOutRange;

        public DelayOutOfRangeFlagMan()
        {
            bMinOutRange = false;
            bMaxOutRange = false;
        }
        /// <summary>
        /// Plain value copy of both flags; a null src throws NullReferenceException.
        /// </summary>
        public void Copy(DelayOutOfRangeFlagMan src)
        {
            bMinOutRange = src.bMinOutRange;
            bMaxOutRange = src.bMaxOutRange;
        }
    }
    public class WarningDelayFlagMan
    {
        public DelayOutOfRangeFlagMan delay_in;
        public DelayOutOfRangeFlagMan delay_out;

        public WarningDelayFlagMan()
        {
            delay_in = new DelayOutOfRangeFlagMan();
            delay_out = new DelayOutOfRangeFlagMan();
        }
        /// <summary>
        /// Fills the existing delay_in and delay_out from src instead of taking src's objects, so
        /// the two instances stay independent afterwards.
        /// </summary>
        public void Copy(WarningDelayFlagMan src)
        {
            delay_in.Copy(src.delay_in);
            delay_out.Copy(src.delay_out);
        }
    }

    /// <summary>
    /// The constructor fixes every array size, and Copy relies on those sizes when reading from its
    /// source.
    /// </summary>
    public class RealTimeInfoMan
    {
        public int hRef;
        public int err;
        public GetRTInfoMan info_type;
        public GetRTBlockInfoMan block_ref;
        public int ch_ref;
        public bool bStreaming;
        public bool bSPDIF_datapresent;
        public bool bIdentify;
        public byte curr_temp;
        public bool bExtChange;
        public bool bSourceChange;
        public bool bStandBy;
        public bool bHighPowerState;
        public bool bNeedRestart;
        /// <summary>
        /// Copy does not touch this counter, so each instance keeps its own value.
        /// </summary>
        public int count_standby_error;
        public bool bIdentEnd_DSPNotify;
        public bool bIdentEnd;
        public bool bBusyInfo;
        public bool bBTConnected;
        public bool bBTVisible;
        /// <summary>
        /// Starts as an empty string; Copy takes src's reference, and since strings are immutable
        /// no later change to src alters it here.
        /// </summary>
        public string BTname;
        public bool bRTInfo_LowPower;
        public bool bCPUOverload;
        public bool bExtConnected;
        public int cpu_load;
        public bool bWatchdogRestart;
        public int dante_sample_rate;
        public bool bSpeakerPhase;
        public bool bSpeakerPhase_Error;
        public bool bDeviceEvent;
        public double input_ref;
        public double output_ref;
        public bool bDiagnosticsRecEnd;
        public bool bRTA1_DCneg;
        public bool bRTA2_DCneg;
        /// <summary>
        /// Copy skips these four in-processing flags, so they stay local to each instance.
        /// </summary>
        public bool bSourceChange_inProcessing;
        public bool bExtChange_inProcessing;
        public bool bDeviceEvent_inProcessing;
        public bool bVoltRefChange_inProcessing;
        /// <summary>
        /// Created once in the constructor; Copy writes into this object rather than replacing it.
        /// </summary>
        public WarningDelayFlagMan warning_delay;
        public double[] vu1;
        public double[] vu2;
        public double[] vu3;
        public double[] vu4;
        public byte[] vu5;
        public byte[] vu6;
        public double[] vu7;
        public double[] vu8;
        public byte[] flag1;
        public byte[] flag2;
        public byte[] flag3;
        public byte[] flag4;
        public byte[] flag5;
        public byte[] flag6;
        public uint[] debugvar;

        public RealTimeInfoMan()
        {
            // All eight meter arrays hold 32 entries; Copy reads exactly 32 from each source
            // array, so a shorter source array makes Array.Copy throw ArgumentException.
            vu1 = new double[32];
            vu2 = new double[32];
            vu3 = new double[32];
            vu4 = new double[32];
            vu5 = new byte[32];
            vu6 = new byte[32];
            vu7 = new double[32];
            vu8 = new double[32];
            // The flag arrays are four bytes each and debugvar holds two values, all zero on
            // construction.
            flag1 = new byte[4];
            flag2 = new byte[4];
            flag3 = new byte[4];
            flag4 = new byte[4];
            flag5 = new byte[4];
            flag6 = new byte[4];
            debugvar = new uint[2];
            BTname = string.Empty;
            warning_delay = new WarningDelayFlagMan();
        }
        /// <summary>
        /// A null src, or a null array inside it, throws before the remaining fields are written,
        /// leaving this instance partly updated from src.
        /// </summary>
        public void Copy(RealTimeInfoMan src)
        {
            hRef = src.hRef;
            err = src.err;
            info_type = src.info_type;
            block_ref = src.block_ref;
            ch_ref = src.ch_ref;
            bStreaming = src.bStreaming;
            bSPDIF_datapresent = src.bSPDIF_datapresent;
            bIdentify = src.bIdentify;
            curr_temp = src.curr_temp;
            bExtChange = src.bExtChange;
            bSourceChange = src.bSourceChange;
            bStandBy = src.bStandBy;
            bHighPowerState = src.bHighPowerState;
            bNeedRestart = src.bNeedRestart;
            bIdentEnd_DSPNotify = src.bIdentEnd_DSPNotify;
            bIdentEnd = src.bIdentEnd;
            bBusyInfo = src.bBusyInfo;
            bBTConnected = src.bBTConnected;
            bBTVisible = src.bBTVisible;
            BTname = src.BTname;
            bRTInfo_LowPower = src.bRTInfo_LowPower;
            bCPUOverload = src.bCPUOverload;
            bExtConnected = src.bExtConnected;
            cpu_load = src.cpu_load;
            bWatchdogRestart = src.bWatchdogRestart;
            dante_sample_rate = src.dante_sample_rate;
            bSpeakerPhase = src.bSpeakerPhase;
            bSpeakerPhase_Error = src.bSpeakerPhase_Error;
            bDeviceEvent = src.bDeviceEvent;
            input_ref = src.input_ref;
            output_ref = src.output_ref;
            bDiagnosticsRecEnd = src.bDiagnosticsRecEnd;
            bRTA1_DCneg = src.bRTA1_DCneg;
            bRTA2_DCneg = src.bRTA2_DCneg;
            warning_delay.Copy(src.warning_delay);

            // Each array is refilled in place using the destination length, so code holding a
            // reference to vu1 sees the new values; for example vu1 receives src.vu1[0] through
            // src.vu1[31].
            double[] _vu1 = vu1;
            Array.Copy(src.vu1, _vu1, _vu1.Length);
            double[] _vu2 = vu2;
            Array.Copy(src.vu2, _vu2, _vu2.Length);
            double[] _vu3 = vu3;
            Array.Copy(src.vu3, _vu3, _vu3.Length);
            double[] _vu4 = vu4;
            Array.Copy(src.vu4, _vu4, _vu4.Length);
            byte[] _vu5 = vu5;
            Array.Copy(src.vu5, _vu5, _vu5.Length);
            byte[] _vu6 = vu6;
            Array.Copy(src.vu6, _vu6, _vu6.Length);
            double[] _vu7 = vu7;
            Array.Copy(src.vu7, _vu7, _vu7.Length);
            double[] _vu8 = vu8;
            Array.Copy(src.vu8, _vu8, _vu8.Length);
            // The flag arrays follow the same pattern with four bytes each.
            byte[] _flag1 = flag1;
            Array.Copy(src.flag1, _flag1, _flag1.Length);
            byte[] _flag2 = flag2;
            Array.Copy(src.flag2, _flag2, _flag2.Length);
            byte[] _flag3 = flag3;
            Array.Copy(src.flag3, _flag3, _flag3.Length);
            byte[] _flag4 = flag4;
            Array.Copy(src.flag4, _flag4, _flag4.Length);
            byte[] _flag5 = flag5;
            Array.Copy(src.flag5, _flag5, _flag5.Length);
            byte[] _flag6 = flag6;
            Array.Copy(src.flag6, _flag6, _flag6.Length);
            // debugvar copies just its two entries, the last step of Copy.
            uint[] _debugvar = debugvar;
            Array.Copy(src.debugvar, _debugvar, _debugvar.Length);
        }
    }
}
