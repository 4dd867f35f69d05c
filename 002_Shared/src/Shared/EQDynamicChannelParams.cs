/*
 * Describes a dynamic equaliser channel: per-band filter settings with coefficient buffers, a
 * threshold, a dynamics amount, attack, release and look-ahead times, detector and trigger modes,
 * and a side-chain source with its own filter shape. EQDynamicChannelParams builds NUMBAND_EQDYN
 * bands and one side chain, and its Copy and SetLimits fan out to them. Whenever a band is built
 * or copied, it passes itself twice to Utility.DesignEQDyn, once with the peq curve and once with
 * Cdyn, so its coefficient buffers are produced by those calls rather than copied.
 */
using System;
using CommonDefLibrary;

namespace Shared
{

    [Serializable]
    public class EQDynFilterParams
    {
        public bool enable;
        public EQFilterType type;
        public float freq;
        public float gain;
        public float Q;
        public float gain_target; // transient

        public double[] taps_peq;
        public double[] taps_target;	// transient
        public double[] taps_current;	// transient

        public EQDynFilterParams(int iBand, int SR)
        {
            float[] bndfreqPEQ5 = { 50, 100, 278.2f, 774.3f, 2154.4f, 5994.8f, 16681.0f };

            // Only band 1 starts enabled. Band 0 becomes a low-pass, band NUMBAND_EQDYN - 1 a
            // high-pass and the others peaking, with the frequency read from bndfreqPEQ5 by band
            // index.
            enable = (iBand == 1 ? true : false);
            if (iBand == 0)
            {
                type = EQFilterType.LPF;
            }
            else if (iBand == CommonDef.NUMBAND_EQDYN - 1)
            {
                type = EQFilterType.HPF;
            }
            else
            {
                type = EQFilterType.PK;
            }
            freq = bndfreqPEQ5[iBand];

            Q = 2.0f;
            gain = 0;
            gain_target = 0;

            // Each coefficient buffer has six entries, starting as zeros with 1.0 at index 3,
            // before DesignEQDyn is called.
            taps_peq = new double[6];
            taps_peq[3] = 1.0;
            taps_target = new double[6];
            taps_target[3] = 1.0;
            taps_current = new double[6];
            taps_current[3] = 1.0;

            Utility.DesignEQDyn(EQDynCurve.peq, this, SR, 0);
            Utility.DesignEQDyn(EQDynCurve.Cdyn, this, SR, 0);
        }

        public void SetLimits()
        {
        }
        /// <summary>
        /// The coefficient arrays are not copied. The two DesignEQDyn calls after the field copies
        /// produce them from the copied settings at the given rate.
        /// </summary>
        public void Copy(EQDynFilterParams src, int SR)
        {
            enable = src.enable;
            type = src.type;
            freq = src.freq;
            gain = src.gain;
            Q = src.Q;
            gain_target = src.gain_target;
            Utility.DesignEQDyn(EQDynCurve.peq, this, SR, 0);
            Utility.DesignEQDyn(EQDynCurve.Cdyn, this, SR, 0);
        }
    }


    [Serializable]
    public class EQDynSideChannel
    {
        public EQDynSideChType type;
        public int ch;

        public FilterShape shape;
        public double freq1;
        public double freq2;

        public FilterSlope slope1;
        public FilterSlope slope2;

        public EQDynSideChannel()
        {
            type = EQDynSideChType.ModOUT;
            ch = 0;
            shape = FilterShape.BPF;
            freq1 = 100.0;
            freq2 = 5000.0;
            slope1 = FilterSlope._6dBoct;
            slope2 = FilterSlope._6dBoct;
        }

        public void SetLimits()
        {
        }

        public void Copy(EQDynSideChannel src)
        {
            type = src.type;
            ch = src.ch;
            shape = src.shape;
            freq1 = src.freq1;
            freq2 = src.freq2;
            slope1 = src.slope1;
            slope2 = src.slope2;
        }
    }


    [Serializable]
    public class EQDynamicChannelParams
    {
        public EQDynFilterParams[] peq;
        public double threshold;
        public double dynamics;
        public double attack_time;
        public double release_time;
        public double lookahead_time;
        public EQDynDetect detect;
        public EQDynTrigger trigger;

        public EQDynSideChannel sidech;

        public EQDynamicChannelParams(int SR)
        {
            threshold = -20;
            dynamics = 10;
            // Unlike CompressorChannelParams, these times are converted with the actual sample
            // rate SR.
            attack_time = Utility.ConvertDelay(UMType.msec, 10, UMType.reference, SR);
            release_time = Utility.ConvertDelay(UMType.msec, 100, UMType.reference, SR);
            lookahead_time = Utility.ConvertDelay(UMType.msec, 0, UMType.reference, SR);
            detect = EQDynDetect.RMS;
            trigger = EQDynTrigger.Above;
            sidech = new EQDynSideChannel();
            peq = new EQDynFilterParams[CommonDef.NUMBAND_EQDYN];
            for (int b = 0; b < CommonDef.NUMBAND_EQDYN; b++)
            {
                peq[b] = new EQDynFilterParams(b, SR);
            }
        }

        public void SetLimits()
        {
            sidech.SetLimits();
            for (int b = 0; b < CommonDef.NUMBAND_EQDYN; b++)
            {
                peq[b].SetLimits();
            }
        }

        /// <summary>
        /// Sub-objects are copied in place, so sidech and every peq entry must already exist in
        /// both instances, as the constructor ensures.
        /// </summary>
        public void Copy(EQDynamicChannelParams src, int SR)
        {
            threshold = src.threshold;
            dynamics = src.dynamics;
            attack_time = src.attack_time;
            release_time = src.release_time;
            lookahead_time = src.lookahead_time;
            detect = src.detect;
            trigger = src.trigger;
            sidech.Copy(src.sidech);
            for (int b = 0; b < CommonDef.NUMBAND_EQDYN; b++)
            {
                peq[b].Copy(src.peq[b], SR);
            }
        }
    }
}
