/*
 * Holds one channel's compressor and limiter settings. The constructor sets the defaults and then
 * SetLimits pulls times, frequencies and the ratio into fixed ranges. Copy moves every setting
 * across but the two output gains, which it takes only when the caller's flags ask for them.
 */
using System;
using CommonDefLibrary;

namespace Shared
{
    // compressor and limiter of one channel (times in ms, frequencies in Hz, gains in dB); the xl_ masks tell the
    // device which loudness functions the channel takes part in
    public class CompLimChannelParams
    {
        public float comp_att;
        public float comp_rel;
        public float comp_fc;
        public float comp_ratio;
        public float comp_gain;
        public float comp_gain_input;
        public float lim_att;
        public float lim_rel;
        public float lim_fc;
        public float lim_gain;
        public float lim_gain_input;
        public bool bTOT;
        public bool bInOut;
        public bool bHF;
        public int xl_ch_func_type;
        public int xl_gain_class_mask;
        public int xl_limit_class_mask;

        /// <summary>
        /// The corner frequencies start at 80 Hz when bPerfectXL is set and at 1000 Hz otherwise;
        /// the gains and flags keep their zero and false defaults, and SetLimits runs last, so
        /// every default is already in range.
        /// </summary>
        public CompLimChannelParams(int SR, bool bPerfectXL, FWType fw_type, ApplicationTab tab)
        {
            comp_att = 10;
            comp_rel = 100;
            comp_fc = bPerfectXL ? 80 : 1000;
            comp_ratio = 2;
            lim_att = 1;
            lim_rel = 50;
            lim_fc = bPerfectXL ? 80 : 1000;
            xl_gain_class_mask = 7;
            xl_limit_class_mask = 1;
            SetLimits();
        }

        /// <summary>
        /// Clamps each value into its range, for example comp_att 0.05 becomes 0.1 and comp_rel
        /// 6000 becomes 5000; the gains, flags and xl_ masks are not limited here.
        /// </summary>
        public void SetLimits()
        {
            comp_att = Math.Clamp(comp_att, 0.1f, 1000f);
            comp_rel = Math.Clamp(comp_rel, 1f, 5000f);
            comp_fc = Math.Clamp(comp_fc, 20f, 20000f);
            comp_ratio = Math.Clamp(comp_ratio, 1f, 100f);
            lim_att = Math.Clamp(lim_att, 0.1f, 1000f);
            lim_rel = Math.Clamp(lim_rel, 1f, 5000f);
            lim_fc = Math.Clamp(lim_fc, 20f, 20000f);
        }

        // copies the parameters; the gains only where asked (the block works them out itself otherwise)
        public void Copy(CompLimChannelParams src, int SR, bool bCompGain, bool bLimGain)
        {
            // Copy does not call SetLimits, so a value out of range in src is taken as it is.
            comp_att = src.comp_att; comp_rel = src.comp_rel; comp_fc = src.comp_fc; comp_ratio = src.comp_ratio;
            comp_gain_input = src.comp_gain_input;
            lim_att = src.lim_att; lim_rel = src.lim_rel; lim_fc = src.lim_fc;
            lim_gain_input = src.lim_gain_input;
            bTOT = src.bTOT; bInOut = src.bInOut; bHF = src.bHF;
            xl_ch_func_type = src.xl_ch_func_type; xl_gain_class_mask = src.xl_gain_class_mask; xl_limit_class_mask = src.xl_limit_class_mask;
            // When a flag is false, that gain keeps this object's current value instead of src's.
            if (bCompGain) comp_gain = src.comp_gain;
            if (bLimGain) lim_gain = src.lim_gain;
        }
    }
}
