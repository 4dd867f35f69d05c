/*
 * Holds the tunable state of an ANC channel as serializable plain fields: adaptation step, input
 * threshold, mute and mode flags, channel counts, a 6 by 4 grid of identified path responses and a
 * 4 by 4 grid of adaptive filter slots. The constructor runs ResetParams for the scalar defaults
 * and then allocates both grids, so pathIR is fully populated while adaptFilter holds only null
 * inner entries. Copy fills an existing instance in place from another. It relies on both having
 * been built by this constructor, since it writes into the arrays it already owns.
 */
using System;
using CommonDefLibrary;

namespace Shared
{
    [Serializable]
    public class ANCPathIdentData
    {
        public int delay;
        public double[] IR;

        /// <summary>
        /// Every instance starts with zero delay and a 1024-entry response, the same length that
        /// ANCChannelParams.Copy copies for each path.
        /// </summary>
        public ANCPathIdentData()
        {
            delay = 0;
            IR = new double[1024];
        }
    }

    [Serializable]
    public class ANCChannelParams
    {
        public int FIRlen;
        public int IRlen;
        public double mu_anc;
        public bool bMute1;
        public bool bMute2;
        public bool bFeedBack;
        public bool bFBackNeutralization;
        public bool bLockUpdate;
        public bool bEvalWMode;
        public bool bDisableCrossIR;
        public double input_th;
        public bool bMixerOnMute_deprecated;

        public ANCMixerChannelType[] mixer_map_deprecated;
        public ANCPathIdentData[][] pathIR;
        public double[][][] adaptFilter;

        public double dsp_mu_anc;
        public double dsp_input_th;
        public int numANC;
        public int numIN;
        public int numOUT;
        public bool bEnableFN;

        public ANCChannelParams()
        {
            // ResetParams runs first and sets neither the channel counts nor the grids, so those
            // are assigned here after it.
            ResetParams();
            numANC = 1;
            numIN = 2;
            numOUT = 2;
            bEnableFN = true;
            pathIR = new ANCPathIdentData[6][];
            for (int b = 0; b < 6; b++)
            {
                pathIR[b] = new ANCPathIdentData[4];
                for (int b2 = 0; b2 < 4; b2++)
                {
                    pathIR[b][b2] = new ANCPathIdentData();
                }
            }
            // Only the outer 4 by 4 shape is built here; each adaptFilter[b][b2] stays null until
            // Copy fills it.
            adaptFilter = new double[4][][];
            for (int b = 0; b < 4; b++)
            {
                adaptFilter[b] = new double[4][];
            }
        }

        /// <summary>
        /// Restores the scalar defaults and a fresh four-entry mixer map set to None. pathIR,
        /// adaptFilter, numANC, numIN, numOUT and bEnableFN are left as they are.
        /// </summary>
        public void ResetParams()
        {
            FIRlen = 128;
            IRlen = 128;
            mu_anc = 1;
            input_th = -100;
            bMute1 = true;
            bMute2 = true;
            bFeedBack = true;
            bFBackNeutralization = false;
            bLockUpdate = false;
            bEvalWMode = false;
            bMixerOnMute_deprecated = false;
            bDisableCrossIR = false;
            mixer_map_deprecated = new ANCMixerChannelType[4];
            for (int b = 0; b < 4; b++)
            {
                mixer_map_deprecated[b] = ANCMixerChannelType.None;
            }
            dsp_mu_anc = 0;
            dsp_input_th = 0;
        }

        public void SetLimits()
        {
        }

        public void Copy(ANCChannelParams src)
        {
            FIRlen = src.FIRlen;
            IRlen = src.IRlen;
            mu_anc = src.mu_anc;
            bMute1 = src.bMute1;
            bMute2 = src.bMute2;
            bFeedBack = src.bFeedBack;
            bFBackNeutralization = src.bFBackNeutralization;
            bLockUpdate = src.bLockUpdate;
            bEvalWMode = src.bEvalWMode;
            input_th = src.input_th;
            // The dsp_ values are taken from src.mu_anc and src.input_th, not from the source's
            // own dsp_ fields.
            dsp_mu_anc = src.mu_anc;
            dsp_input_th = src.input_th;
            bMixerOnMute_deprecated = src.bMixerOnMute_deprecated;
            Array.Copy(src.mixer_map_deprecated, mixer_map_deprecated, 4);
            numANC = src.numANC;
            numIN = src.numIN;
            numOUT = src.numOUT;
            bEnableFN = src.bEnableFN;
            bDisableCrossIR = src.bDisableCrossIR;
            for (int b = 0; b < 6; b++)
            {
                for (int b2 = 0; b2 < 4; b2++)
                {
                    pathIR[b][b2].delay = src.pathIR[b][b2].delay;
                    // A null source response is skipped, leaving this entry's previous 1024 values
                    // in place, while its delay is still copied.
                    if (src.pathIR[b][b2].IR != null)
                    {
                        Array.Copy(src.pathIR[b][b2].IR, pathIR[b][b2].IR, 1024);
                    }
                }
            }
            // All adaptive filters are dropped first, so after Copy they are non-null only when
            // the source had bLockUpdate set; for example, with src.bLockUpdate false every slot
            // ends up null.
            for (int b = 0; b < 4; b++)
            {
                for (int b2 = 0; b2 < 4; b2++)
                {
                    adaptFilter[b][b2] = null;
                }
            }
            if (bLockUpdate)
            {
                for (int b = 0; b < 4; b++)
                {
                    for (int b2 = 0; b2 < 4; b2++)
                    {
                        if (src.adaptFilter[b][b2] != null)
                        {
                            // Each copied filter gets its own new 512-entry array, so later
                            // changes to the source arrays do not reach this instance.
                            adaptFilter[b][b2] = new double[512];
                            Array.Copy(src.adaptFilter[b][b2], adaptFilter[b][b2], 512);
                        }
                    }
                }
            }
        }
    }
}
