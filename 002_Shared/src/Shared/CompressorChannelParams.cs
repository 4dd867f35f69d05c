/*
 * Keeps a channel's compressor and expander settings: an on/off flag, ratio and threshold for each
 * stage, plus shared attack and release times. The defaults enable both stages, and Copy assigns
 * every field from another instance.
 */
using System;
using CommonDefLibrary;

namespace Shared
{
    [Serializable]
    public class CompressorChannelParams
    {
        public bool bCompressor;
        public double compRatio;
        public double compThreshold;

        public bool bExpander;
        public double expRatio;
        public double expThreshold;

        public double attack_time;
        public double release_time;

        public CompressorChannelParams()
        {
            bCompressor = true;
            compRatio = 2;
            compThreshold = -10;
            bExpander = true;
            expRatio = 1;
            expThreshold = -40;
            // Attack and release are converted from 10 ms and 100 ms into UMType.reference, with 0
            // passed as the sample rate argument.
            attack_time = Utility.ConvertDelay(UMType.msec, 10, UMType.reference, 0);
            release_time = Utility.ConvertDelay(UMType.msec, 100, UMType.reference, 0);
        }

        public void SetLimits()
        {
        }
        public void Copy(CompressorChannelParams src)
        {
            bCompressor = src.bCompressor;
            compRatio = src.compRatio;
            compThreshold = src.compThreshold;

            bExpander = src.bExpander;
            expRatio = src.expRatio;
            expThreshold = src.expThreshold;

            attack_time = src.attack_time;
            release_time = src.release_time;
        }
    }
}
