/*
 * Describes a channel's FIR stage as two alternatives: a filter built from design parameters
 * (FIRFilterSystem) and a loaded custom filter (FIRFilterCustom). FIRChannelParams joins them with
 * a nullable selector. It builds both parts and passes itself with the sample rate to
 * Utility.DesignFIRFilter, and its Copy copies both parts and then makes that call again.
 * FIRFilterSystem can also write its design settings to a BinaryWriter and read them back, with
 * the file revision deciding how many fields are present. FIRLimitVal derives length limits from a
 * device's maximum FIR order.
 */
using System;
using CommonDefLibrary;
using System.IO;

namespace Shared
{
    [Serializable]
    public class FIRLimitVal
    {
        public int MINLEN;
        public int MAXLEN_DEC;

        public int LENLIMIT_DEC1;
        public int LENLIMIT_DEC2;
        public int LENLIMIT_DEC4;
        public int LENLIMIT_DEC8;
        public int LENLIMIT_DEC16;

        public int CUSTOM_MAXLEN;

        public int CUSTOM_USERMAXLEN;
        public int CUSTOM_DEC_USERMAXLEN;

        /// <summary>
        /// All limits scale from dev_firordermax + 1. With 511, the decimated maximum is 512 and
        /// the limits for factors 1, 2, 4, 8 and 16 are 512, 1024, 2048, 4096 and 8192.
        /// CUSTOM_MAXLEN and CUSTOM_USERMAXLEN take 8192, while CUSTOM_DEC_USERMAXLEN takes 512.
        /// </summary>
        public FIRLimitVal(int dev_firordermax)
        {
            MINLEN = 4;
            MAXLEN_DEC = dev_firordermax + 1;

            LENLIMIT_DEC1 = dev_firordermax + 1;
            LENLIMIT_DEC2 = 2 * (dev_firordermax + 1);
            LENLIMIT_DEC4 = 4 * (dev_firordermax + 1);
            LENLIMIT_DEC8 = 8 * (dev_firordermax + 1);
            LENLIMIT_DEC16 = 16 * (dev_firordermax + 1);

            CUSTOM_MAXLEN = LENLIMIT_DEC16;

            CUSTOM_USERMAXLEN = LENLIMIT_DEC16;
            CUSTOM_DEC_USERMAXLEN = MAXLEN_DEC;
        }
    }

    [Serializable]
    public class FIRFilterCustom
    {
        public float[] taps_loaded;
        public float[] taps_dec;
        public float[] taps_display;
        public int len;
        public FIRFilterDec decf;
        public FIRFilterDec original_decf;
        public string file_name;
        public string filter_name;
        public bool bUpdate;

        public FIRFilterCustom()
        {
            // taps_loaded stays null with len 0 until a Copy with a positive length allocates it.
            taps_loaded = null;
            len = 0;
            taps_dec = new float[CommonDef.FIR_SWMAXLEN_DEC];
            taps_display = new float[CommonDef.FIR_SWMAXLEN_DEC];
            file_name = string.Empty;
            filter_name = string.Empty;
            decf = FIRFilterDec._1;
            original_decf = FIRFilterDec._1;
            bUpdate = false;
        }

        public void SetLimits()
        {
        }
        public void Copy(FIRFilterCustom src)
        {
            decf = src.decf;
            original_decf = src.original_decf;
            if (len != src.len)
            { // Copy them again because they can be cleared. 
                len = src.len;
                taps_loaded = null;
                file_name = string.Empty;
                filter_name = string.Empty;
            }
            // With a positive length, the taps array is always reallocated and bUpdate raised,
            // even when len did not change; if src.taps_loaded is null, the new array stays all
            // zeros. A zero length only clears bUpdate.
            if (len > 0)
            {
                bUpdate = true;
                taps_loaded = new float[len];
                if (src.taps_loaded != null)
                {
                    Array.Copy(src.taps_loaded, taps_loaded, len);
                }
                file_name = src.file_name;
                filter_name = src.filter_name;
            }
            else
            {
                bUpdate = false;
            }
        }
    }


    [Serializable]
    public class FIRFilterSystem
    {
        public FIRFilterDesign method;
        public double freq1;
        public double freq2;
        public double ripple_pass;				// passband ripple in dB
        public double ripple_stop;				// stopband attenuation in dB
        public double ripple_fixed;			// fixed, not adjustable
        public double tBand;					// transition bandwidth in Hz
        public double freq1_stop;
        public double freq2_stop;
        public int IFIR_firlen1;
        public int IFIR_firlen2;
        public int IFIR_Lfact;
        public FIRFilterWin win_type;			// enum {WIN_HAMMING;WIN_KAISER}
        public FIRFilterPM pm_type;			// enum {PM_PARKSMCCLELLAN; PM_REMEZ}
        public FilterShape shape;
        public FIRFilterLen len;
        public int len_accurate;			// used in PM & windowing design
        public FIRFilterDec decf;
        public float[] taps_dec;				// just copied from generic one
        public FIRFilterError error;				// used in PM design
        public int max_len;
        public FilterSlope slope_fixed;
        public double eigen_alpha;

        public FIRFilterSystem(int ch)
        {
            double[] fix_freqtable = { 50, 100, 150, 200, 300, 400, 500, 600, 700, 800, 900, 10000, 11000, 12000, 13000, 14000, 15000 };
            int i;

            method = FIRFilterDesign.PulseWindow;

            taps_dec = new float[CommonDef.FIR_SWMAXLEN_DEC];

            // The channel index picks two adjacent table entries as the default band edges,
            // clamped so that i + 1 stays inside the table: channel 0 gives 50 and 100, and any
            // channel of 15 or more gives 14000 and 15000.
            i = Math.Min(ch, fix_freqtable.Length - 2);
            freq1 = fix_freqtable[i + 0];
            freq2 = fix_freqtable[i + 1];
            ripple_pass = 1.0e-2;
            ripple_stop = 60;
            ripple_fixed = 60;
            slope_fixed = FilterSlope._24dBoct;
            tBand = 2400;

            len = FIRFilterLen._512;
            len_accurate = (int)len;
            shape = FilterShape.BPF;
            decf = FIRFilterDec._1;
            max_len = CommonDef.FIR_SWMAXLEN_DEC;

            // Stop edges sit 100 outside the band, with the lower one floored at 10, so for freq1
            // = 50 it becomes 10 rather than -50.
            freq1_stop = Math.Max(10, freq1 - 100);
            freq2_stop = freq2 + 100;
            eigen_alpha = 0.2;

            IFIR_firlen1 = 0;
            IFIR_firlen2 = 0;
            IFIR_Lfact = 0;
            win_type = FIRFilterWin.WIN_HAMMING;
            pm_type = FIRFilterPM.PM_PARKSMCCLELLAN;
            error = FIRFilterError.ERROR_NOERROR;
        }

        public void SetLimits()
        {
        }
        public void Copy(FIRFilterSystem src)
        {
            method = src.method;
            freq1 = src.freq1;
            freq2 = src.freq2;
            ripple_pass = src.ripple_pass;
            ripple_stop = src.ripple_stop;
            ripple_fixed = src.ripple_fixed;

            slope_fixed = src.slope_fixed;
            tBand = src.tBand;
            freq1_stop = src.freq1_stop;
            freq2_stop = src.freq2_stop;
            eigen_alpha = src.eigen_alpha;

            IFIR_firlen1 = src.IFIR_firlen1;
            IFIR_firlen2 = src.IFIR_firlen2;
            IFIR_Lfact = src.IFIR_Lfact;
            len = src.len;
            len_accurate = src.len_accurate;
            win_type = src.win_type;
            pm_type = src.pm_type;
            shape = src.shape;
            decf = src.decf;

            error = src.error;
            max_len = src.max_len;
            // taps_dec is copied into this instance's own array using this array's length, so
            // src.taps_dec must be at least as long.
            Array.Copy(src.taps_dec, taps_dec, taps_dec.Length);
        }

        /// <summary>
        /// The order of writes here is the file layout. LoadFromFile must read the same types in
        /// the same order.
        /// </summary>
        public void SaveInFile(BinaryWriter fp)
        {
            fp.Write(freq1);
            fp.Write(freq2);
            fp.Write((int)win_type);
            fp.Write((int)shape);
            fp.Write((int)len);
            fp.Write((int)decf);

            fp.Write((int)method);
            fp.Write(ripple_pass);
            fp.Write(ripple_stop);
            fp.Write(ripple_fixed);
            fp.Write((int)slope_fixed);
            fp.Write(tBand);
            fp.Write((int)pm_type);
            fp.Write(len_accurate);
            fp.Write(freq1_stop);
            fp.Write(freq2_stop);
            fp.Write(IFIR_firlen1);
            fp.Write(IFIR_firlen2);
            fp.Write(IFIR_Lfact);
            fp.Write(eigen_alpha);
        }

        public void LoadFromFile(int rev, BinaryReader fp)
        {
            freq1 = fp.ReadDouble();
            freq2 = fp.ReadDouble();
            win_type = (FIRFilterWin)fp.ReadInt32();
            shape = (FilterShape)fp.ReadInt32();
            len = (FIRFilterLen)fp.ReadInt32();
            decf = (FIRFilterDec)fp.ReadInt32();
            // Files older than FIR_UPDATING hold only the first six values, and files older than
            // IFIR stop after len_accurate; any field not read keeps its current value.
            if (rev >= RevChange.FIR_UPDATING)
            {
                method = (FIRFilterDesign)fp.ReadInt32();
                ripple_pass = fp.ReadDouble();
                ripple_stop = fp.ReadDouble();
                ripple_fixed = fp.ReadDouble();
                slope_fixed = (FilterSlope)fp.ReadInt32();
                tBand = fp.ReadDouble();
                pm_type = (FIRFilterPM)fp.ReadInt32();
                len_accurate = fp.ReadInt32();
                if (rev >= RevChange.IFIR)
                {
                    freq1_stop = fp.ReadDouble();
                    freq2_stop = fp.ReadDouble();
                    // The three IFIR lengths are read to keep the stream aligned but are
                    // discarded, so IFIR_firlen1, IFIR_firlen2 and IFIR_Lfact keep their current
                    // values.
                    fp.ReadInt32();
                    fp.ReadInt32();
                    fp.ReadInt32();
                    eigen_alpha = fp.ReadDouble();
                }
            }
        }
    }

    [Serializable]
    public class FIRChannelParams
    {
        // this has to be shared
        public bool? bUseCustom;

        public FIRFilterSystem system;

        // and one custom filter
        public FIRFilterCustom custom;


        /// <summary>
        /// Both parts are built before DesignFIRFilter is called, since that call receives the
        /// whole object.
        /// </summary>
        public FIRChannelParams(int ch, int SR)
        {
            bUseCustom = null;

            system = new FIRFilterSystem(ch);
            custom = new FIRFilterCustom();
            Utility.DesignFIRFilter(this, SR);
        }

        public void SetLimits()
        {
            system.SetLimits();
            custom.SetLimits();
        }

        /// <summary>
        /// system and custom are copied in place rather than replaced, and then the design call
        /// runs on the copied settings.
        /// </summary>
        public void Copy(FIRChannelParams src, int SR)
        {
            bUseCustom = src.bUseCustom;
            system.Copy(src.system);
            custom.Copy(src.custom);
            Utility.DesignFIRFilter(this, SR);
        }
    }
}
