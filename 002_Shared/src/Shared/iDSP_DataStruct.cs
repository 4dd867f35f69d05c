/*
 * Holds the settings for each DSP processing block: limiters, IIR and crossover filters, virtual
 * bass, spatializer, upmixer, noise masking, speaker blocks, and input and output pins. Each class
 * sets its defaults in its constructor and has a Copy method that takes values from another
 * instance of the same class. Copy calls Copy on nested objects rather than replacing them.
 * Classes that carry filter coefficients fill their taps arrays through DSPComponent.DSPWrapper
 * design calls, using the sample rate SR passed in. Most of their Copy methods redesign from the
 * copied settings instead of copying coefficients. SetLimits is empty in most classes. Container
 * classes forward SetLimits to their children, and SpeakerBlockChannelParams uses it to clamp
 * delay and gain.
 */
using System;
using CommonDefLibrary;

namespace Shared
{
    /// <summary>
    /// Settings for a single-band limiter. All three times are converted from milliseconds by
    /// Utility.ConvertDelay with 0 as the last argument, while the multiband classes pass SR there.
    /// </summary>
    public class LimiterChannelParams
    {
        public double thPeak;
        public double thRMS;
        public double release_time;
        public double attack_time;
        public double lookahead_time;
        /// <summary>
        /// Reset and Copy both set this equal to lookahead_time, so any other value has to be
        /// written from outside this class.
        /// </summary>
        public double dsp_lookahead;            // valore restituito dal modulo DSP e visualizzato in GUI

        //===========================================================================
        public LimiterChannelParams() { Reset(); }

        //===========================================================================
        public void Reset()
        {
            thPeak          = -1.0;
            thRMS           = -3.0;
            // The defaults are a 100 ms release, a 10 ms attack and a 0.5 ms lookahead, each
            // converted to the reference unit.
            release_time    = Utility.ConvertDelay(UMType.msec, (double)100.0, UMType.reference, 0);
            attack_time     = Utility.ConvertDelay(UMType.msec, (double)10.0, UMType.reference, 0);
            lookahead_time  = Utility.ConvertDelay(UMType.msec, (double)0.5, UMType.reference, 0);
            // Starts equal to the converted lookahead, before any value comes back from the DSP.
            dsp_lookahead   = lookahead_time;

        }

        //===========================================================================
        public void SetLimits()
        {
        }

        //===========================================================================
        public void Copy(LimiterChannelParams src)
        {
            thPeak          = src.thPeak;
            thRMS           = src.thRMS;
            release_time    = src.release_time;
            attack_time     = src.attack_time;
            lookahead_time  = src.lookahead_time;
            // Copy takes lookahead_time and ignores src.dsp_lookahead, so a DSP-reported value
            // held in src is not carried over.
            dsp_lookahead   = lookahead_time;
        }
    }


    /// <summary>
    /// One band of a multiband limiter. The constructor chooses the band's filter from four-entry
    /// tables indexed by the band number, then designs its coefficients.
    /// </summary>
    public class LimiterSingleBandParams
    {
        public bool bEnable;
        public double threshold;
        public double release_time;
        public double attack_time;
        public FilterShape shape;
        public double freq;
        public double Q;
        public double[] taps;

        //===========================================================================
        public LimiterSingleBandParams(int iBand, int SR)
        {
            // All three tables have four entries, so iBand must be 0 to 3, and any other value
            // throws IndexOutOfRangeException. For example, iBand 2 gives a band-pass filter at
            // 1500 Hz with Q 1, and iBand 3 gives a high-pass at 4000 Hz.
            double[] cornerFrequency = new double[]{ 100, 300, 1500, 4000 };
            double[] qualityFactory = new double[]{ 1, 1, 1, 1 };
            FilterShape[] filterShape = new FilterShape[]{ FilterShape.LowPass, FilterShape.BandPass, FilterShape.BandPass, FilterShape.HighPass };

            // Only band 0 starts enabled. The other bands still get designed coefficients.
            bEnable = (iBand == 0) ? true : false;
            threshold = -1.0;
            release_time = Utility.ConvertDelay(UMType.msec, (double)100.0, UMType.reference, SR);
            attack_time  = Utility.ConvertDelay(UMType.msec, (double)10.0, UMType.reference, SR);
            freq         = cornerFrequency[iBand];
            Q            = qualityFactory[iBand];
            shape        = filterShape[iBand];
            // Holds six coefficients, which the design call below fills.
            taps         = new double[6];  // band_coeffs

            // Must come after shape, freq and Q are set, because the design reads them. It writes
            // into the taps array just allocated.
            DSPComponent.DSPWrapper.DesignLimiterBand_Wrapper(shape, freq, Q, taps, SR);
        }

        //===========================================================================
        public void SetLimits()
        {
        }

        //===========================================================================
        public void Copy(LimiterSingleBandParams src)
        {
            bEnable        = src.bEnable;
            threshold      = src.threshold;
            release_time   = src.release_time;
            attack_time    = src.attack_time;
            freq           = src.freq;
            Q              = src.Q;
            shape          = src.shape;
            // Cloning gives this instance its own array, but it also replaces the taps reference.
            // Code that kept the old array will not see the copied coefficients. No redesign
            // happens here.
            taps           = (double[])src.taps.Clone();
        }
    }


    /// <summary>
    /// Holds CommonDef.NUMBAND_LIMITER limiter bands plus one lookahead time shared by all of them.
    /// </summary>
    public class LimiterMultibandChannelParams
    {
        public LimiterSingleBandParams[] band;
        public double lookahead_time;

        //===========================================================================
        public LimiterMultibandChannelParams(int SR)
        {
            // Band i is built with index i, so a NUMBAND_LIMITER greater than 4 would make the
            // band constructor throw.
            band = new LimiterSingleBandParams[CommonDef.NUMBAND_LIMITER];
            for (int i = 0; i < CommonDef.NUMBAND_LIMITER; i++)
                band[i] = new LimiterSingleBandParams(i, SR);
            
            // Default lookahead is 0.5 ms, converted with SR, unlike LimiterChannelParams which
            // passes 0.
            lookahead_time = Utility.ConvertDelay(UMType.msec, (double)0.5, UMType.reference, SR);
        }

        //===========================================================================
        public void SetLimits()
        {
            // Each band's SetLimits is currently empty, so this does nothing beyond visiting every
            // band.
            for (int i = 0; i < CommonDef.NUMBAND_LIMITER; i++)
                band[i].SetLimits();
        }

        //===========================================================================
        public void Copy(LimiterMultibandChannelParams src)
        {
            // Expects src to have at least NUMBAND_LIMITER bands, which holds for any instance
            // built by this constructor.
            for (int i = 0; i < CommonDef.NUMBAND_LIMITER; i++)
                band[i].Copy(src.band[i]);

            lookahead_time = src.lookahead_time;
        }
    }


    /// <summary>
    /// IIR filter settings for one channel. The constructor picks a default corner-frequency pair
    /// by channel index and designs the filter.
    /// </summary>
    public class IIRChannelParams
    {
        public double       freq1;
        public double       freq2;
        public XoverProt    prot1;
        public XoverProt    prot2;
        public FilterShape  shape;
        public FilterSlope  slope1;
        public FilterSlope  slope2;
        public bool         phase_inv;
        public int          nSez;
        /// <summary>
        /// The existing comment is right only if IIRCrossover.sezFactor is 6, since the allocation
        /// below uses sezFactor.
        /// </summary>
        public float[]      taps;   // dimension is 6 * CommonDef.IIRFILTER_MAXSEZ

        //===========================================================================
        public IIRChannelParams(int ch, int SR)
        {
            double[] cornerFrequency = new double[] { 50.0, 100.0, 150.0, 200.0, 300.0, 400.0, 500.0, 600.0, 700.0, 800.0, 900.0, 10000.0, 11000.0, 12000.0, 13000.0, 14000.0, 15000.0 };
            // Clamps the index so that i + 1 stays inside the 17-entry table. Channel 0 gets 50
            // and 100 Hz, channel 3 gets 200 and 300 Hz, and channel 15 or higher gets 14000 and
            // 15000 Hz. A negative channel throws.
            int i = Math.Min(ch, cornerFrequency.Length - 2);
            freq1 = cornerFrequency[i];
            freq2 = cornerFrequency[i + 1];
            prot1 = IIRCrossover.defaultProtType;
            prot2 = IIRCrossover.defaultProtType;
            shape = FilterShape.LowPass;
            slope1 = IIRCrossover.defaultSlopeType;
            slope2 = IIRCrossover.defaultSlopeType;
            phase_inv = false;

            // Initial section count, taken from the slope2 value divided by sezFactor. The design
            // call may change it because nSez is passed by ref.
            nSez = (int)slope2 / IIRCrossover.sezFactor;
            // Allocates one block of sezFactor coefficients for each of IIRFILTER_MAXSEZ sections.
            taps = new float[IIRCrossover.sezFactor * CommonDef.IIRFILTER_MAXSEZ];
            // Before the design runs, every section has only its FilterParams.K slot at 1.0 and
            // the other slots at zero.
            for (int j = 0; j < CommonDef.IIRFILTER_MAXSEZ; j++)
                taps[j * IIRCrossover.sezFactor + (int)FilterParams.K] = 1.0f;

            // The design reads the fields set above and writes into taps. It may update nSez
            // through ref.
            DSPComponent.DSPWrapper.DesignIIRFilter_Wrapper(shape, (float)freq1, prot1, (int)slope1, (float)freq2, prot2, (int)slope2, phase_inv, ref nSez, taps, SR);
        }

        //===========================================================================
        public void SetLimits()
        {
        }

        //===========================================================================
        public void Copy(IIRChannelParams src, int SR)
        {
            freq1 = src.freq1;
            freq2 = src.freq2;
            prot1 = src.prot1;
            prot2 = src.prot2;
            shape = src.shape;
            slope1 = src.slope1;
            slope2 = src.slope2;
            phase_inv = src.phase_inv;
            // Neither src.nSez nor src.taps is copied. The filter is redesigned from the copied
            // fields into this instance's own taps, starting from its current nSez, so the result
            // depends on the SR passed to Copy.
            DSPComponent.DSPWrapper.DesignIIRFilter_Wrapper(shape, (float)freq1, prot1, (int)slope1, (float)freq2, prot2, (int)slope2, phase_inv, ref nSez, taps, SR);
        }
    }


    /// <summary>
    /// One band of a crossover: its filter settings, its section count and its coefficient array.
    /// </summary>
    public class XOVERBandParams
    {
        public bool         bUpdate;
        public double       freq1;
        public double       freq2;
        public bool         phase_inv;
        public FilterSlope  slope1;
        public FilterSlope  slope2;
        public XoverProt    prot1;
        public XoverProt    prot2;
        public bool         xolink;
        public FilterShape  shape;
        public int          nSez;
        /// <summary>
        /// The existing comment gives 6 per section. The real size is IIRCrossover.sezFactor times
        /// CommonDef.XOVER_MAXSEZ.
        /// </summary>
        public float[]      taps;   // dimension is 6 * MAXSEZ

        //===========================================================================
        public XOVERBandParams()
        {
            // This constructor never calls the design, so nSez is 0 and taps is all zeros until
            // the caller designs the band. RaceChannelParams does that itself.
            bUpdate = false;
            freq1 = 500.0;
            freq2 = 1000.0;
            phase_inv = false;
            slope1 = IIRCrossover.defaultSlopeType;
            slope2 = IIRCrossover.defaultSlopeType;
            prot1 = IIRCrossover.defaultProtType;
            prot2 = IIRCrossover.defaultProtType;
            xolink = false;
            shape = FilterShape.BandPass;

            nSez = 0;
            // Unlike the other constructor, the K slots are not preset to 1.0 here.
            taps = new float[IIRCrossover.sezFactor * CommonDef.XOVER_MAXSEZ];
        }

        //===========================================================================
        public XOVERBandParams(int iBand, int nBand, int SR, bool bInitFreq)
        {
            // Every section's FilterParams.K slot is set to 1.0 before the design call below.
            taps = new float[IIRCrossover.sezFactor * CommonDef.XOVER_MAXSEZ];
            for (int i = 0; i < CommonDef.XOVER_MAXSEZ; i++)
                taps[i * IIRCrossover.sezFactor + (int)FilterParams.K] = 1.0f;
            // The table stores pairs of freq1 and freq2 per band. Band 0 gets 30 and 80 Hz, band 1
            // gets 110 and 800 Hz, band 2 gets 1000 and 5000 Hz, and band 3 gets 6000 and 20000
            // Hz.
            double[] cornerFrequency = new double[] { 30.0, 80.0, 110.0, 800.0, 1000.0, 5000.0, 6000.0, 20000.0, 7000.0, 20000.0, 8000.0, 20000.0, 8500.0, 20000.0, 9000.0, 20000.0, 10000.0, 20000.0, 11000.0, 20000.0, 12000.0, 20000.0, 13000.0, 20000.0, 14000.0, 20000.0, 15000.0, 20000.0, 16000.0, 20000.0, 17000.0, 20000.0 };
            int numSez;

            bUpdate = false;

            if (bInitFreq)
            {
                // The table has 16 pairs, so the index is clamped to 15. Every band from 15 upward
                // gets 17000 and 20000 Hz, and a negative iBand throws.
                int i = Math.Min(iBand, cornerFrequency.Length / 2 - 1);
                freq1 = cornerFrequency[i * 2];
                freq2 = cornerFrequency[i * 2 + 1];
            }
            else
            {
                // With bInitFreq false, both frequencies are zero. The design below still runs,
                // and Copy will later refuse to copy from a band whose frequencies are not both
                // positive.
                freq1 = 0.0;
                freq2 = 0.0;
            }

            phase_inv   = false;
            slope1      = IIRCrossover.defaultSlopeType;
            slope2      = IIRCrossover.defaultSlopeType;
            prot1       = IIRCrossover.defaultProtType;
            prot2       = IIRCrossover.defaultProtType;
            xolink      = false;

            // The first band is low-pass, the last is high-pass, and the ones between are
            // band-pass. When nBand is 1, band 0 is still low-pass because this test comes first.
            if (iBand == 0)
            {
                shape = FilterShape.LowPass;
                // A low-pass band takes its section count from slope2 only, a high-pass band from
                // slope1 only, and a band-pass band from the sum of both. Each slope value is
                // divided by sezFactor.
                numSez = (int)slope2 / IIRCrossover.sezFactor;
            }
            else if (iBand == nBand - 1)
            {
                shape = FilterShape.HighPass;
                numSez = (int)slope1 / IIRCrossover.sezFactor;
            }
            else
            {
                shape = FilterShape.BandPass;
                numSez = (int)slope1 / IIRCrossover.sezFactor + (int)slope2 / IIRCrossover.sezFactor;
            }

            // The design may change numSez, which is why it is stored into nSez only after the
            // call.
            DSPComponent.DSPWrapper.DesignXOVERFilter_Wrapper(shape, freq1, prot1, (int)slope1, freq2, prot2, (int)slope2, phase_inv, ref numSez, taps, SR);
            nSez = numSez;
        }

        //===========================================================================
        public void SetLimits()
        {
        }

        //===========================================================================
        public void Copy(XOVERBandParams src, int SR)
        {
            // The copy happens only when both source frequencies are positive. Otherwise every
            // field, including shape, stays as it was, and no redesign is done.
            if (src.freq1 > 0 && src.freq2 > 0)
            {
                bUpdate        = false;
                freq1          = src.freq1;
                freq2          = src.freq2;
                prot1          = src.prot1;
                prot2          = src.prot2;
                shape          = src.shape;
                slope1         = src.slope1;
                slope2         = src.slope2;
                phase_inv      = src.phase_inv;
                // The section count is taken from src but is then passed by ref to the design,
                // which may change it.
                nSez           = src.nSez;
                xolink         = src.xolink;
                DSPComponent.DSPWrapper.DesignXOVERFilter_Wrapper(shape, freq1, prot1, (int)slope1, freq2, prot2, (int)slope2, phase_inv, ref nSez, taps, SR);
            }
        }

        //===========================================================================
        public void CopyFromDefaultXo(XOVERBandParams src)
        {
            // Takes only the shape, frequencies and slopes. prot, phase_inv and nSez are kept, and
            // taps is not redesigned, so call DesignFilter afterwards.
            shape  = src.shape;
            if (shape == FilterShape.LowPass)
            {
                // A low-pass source becomes a narrow pair ending at its corner, with the slopes
                // swapped. For example, src.freq1 = 80 gives 79 and 80 Hz, and src.freq1 = 10.5
                // gives 10 and 10.5 Hz, because of the 10 Hz floor.
                freq1 = Math.Max(10.0, src.freq1 - 1.0);
                freq2 = src.freq1;
                slope1= src.slope2;
                slope2= src.slope1;
            }
            else
            {
                freq1  = src.freq1;
                freq2  = src.freq2;
                slope1 = src.slope1;
                slope2 = src.slope2;
            }
        }

        //===========================================================================
        public void DesignFilter(int SR)
        {
            // Recomputes taps, and possibly nSez, from the current fields. This is needed after
            // fields are changed directly, for example by CopyFromDefaultXo.
            DSPComponent.DSPWrapper.DesignXOVERFilter_Wrapper(shape, freq1, prot1, (int)slope1, freq2, prot2, (int)slope2, phase_inv, ref nSez, taps, SR);
        }

        //===========================================================================
        public bool CompareWith(XOVERBandParams src)
        {
            // Frequencies match within 0.001 Hz, and which fields are compared depends on the
            // shape. For low-pass, src.freq2 is compared with this band's freq1, together with the
            // two slope1 values. For high-pass, the freq1 values and slope1 values are compared.
            // For band-pass, both frequencies and both slopes are compared. Any other shared shape
            // counts as equal.
            if (src.shape == shape)
            {
                if (src.shape == FilterShape.LowPass)
                {
                    if (Math.Abs(src.freq2 - freq1) <= 0.001)
                        if (src.slope1 == slope1)
                            return true;
                }
                else if (src.shape == FilterShape.HighPass)
                {
                    if (Math.Abs(src.freq1 - freq1) <= 0.001)
                        if (src.slope1 == slope1)
                            return true;    
                }
                else if (src.shape == FilterShape.BandPass)
                {
                    if (Math.Abs(src.freq1 - freq1) <= 0.001)
                        if (src.slope1 == slope1)
                            if (Math.Abs(src.freq2 - freq2) <= 0.001)
                                if (src.slope2 == slope2)
                                    return true;
                }
                else
                    return true;
            }
            // Reached when the shapes differ or any compared value differs.
            return false;
        }
    };

    /// <summary>
    /// A crossover channel: an input mixer map, an output map, and one band for each output.
    /// </summary>
    public class XOVERChannelParams
    {
        public MixerMap in_map;
        public XoverMap out_map;
        public XOVERBandParams[] bands;

        //===========================================================================
        public XOVERChannelParams(int SR, int num_modin, int num_modout, MixerMap _inmap = null, XoverMap _out_map = null, bool bInitFreq = true)
        {
            // Maps are sized from the module input and output counts. When given, the optional
            // maps are passed on to the map constructors.
            in_map = new MixerMap(num_modin, _inmap);
            out_map = new XoverMap(num_modout, _out_map);

            // Each band gets its own index and the total count, which decide whether it is
            // low-pass, high-pass or band-pass.
            bands = new XOVERBandParams[num_modout];
            for (int i = 0; i < num_modout; i++)
                bands[i] = new XOVERBandParams(i, num_modout, SR, bInitFreq);
        }

        //===========================================================================
        public void SetLimits()
        {
            in_map.SetLimits();
            out_map.SetLimits();
            // Uses bands.Length rather than a constant, because the band count depends on
            // num_modout.
            for (int i = 0; i < bands.Length; i++)
                bands[i].SetLimits();
        }

        //===========================================================================
        public void Copy(XOVERChannelParams src, bool bInMap, bool bOutMap, int iBand, int SR)
        {
            // The two flags let a caller copy the band settings without touching the routing maps.
            if (bInMap)
                in_map.Copy(src.in_map, false);
            if (bOutMap)
                out_map.Copy(src.out_map);

            int i = 0;
            // A negative iBand copies every band the two channels have in common. A non-negative
            // iBand copies only that band, for example iBand 2 runs j from 2 to 2, and it must be
            // below the length of both arrays.
            int n = Math.Min(src.bands.Length, bands.Length);
            if (iBand >= 0)
            {
                i = iBand;
                n = iBand + 1;
            }

            // Each band's Copy silently skips sources whose frequencies are not both positive.
            for (int j = i; j < n; j++)
                bands[j].Copy(src.bands[j], SR);
        }
    };

    /// <summary>
    /// Spatializer settings, with defaults of 0.05 for delay and 0.5 for both alpha and beta.
    /// </summary>
    public class SpatializerChannelParams
    {
        public double delay;
        public double alpha;
        public double beta;

        //===========================================================================
        public SpatializerChannelParams()
        {
            delay = 0.05;
            alpha = 0.5;
            beta = 0.5;
        }

        //===========================================================================
        public void Copy(SpatializerChannelParams src)
        {
            delay = src.delay;
            alpha = src.alpha;
            beta = src.beta;
        }
    };



    /// <summary>
    /// Settings for the RACE block, including an optional band-pass crossover xo that is designed
    /// when the object is built.
    /// </summary>
    public class RaceChannelParams
    {
        public double delay;
        public double angle;
        public double attenuation;
        public double headradius;
        public double gain;
        public double wet;
        public bool bEnableHeadShadow;
        public bool bEnableXo;
        public XOVERBandParams xo;

        //==========================================================================
        public RaceChannelParams(int SR)
        {
            delay               = 0.00007; // 7e-05
            angle               = 90.0;
            attenuation         = 2.0;
            headradius          = 0.0775;
            gain                = 0.0;
            wet                 = 1.0;
            bEnableHeadShadow   = true;
            bEnableXo           = true;
            // RACE XO -----------------------------------
            xo                  = new XOVERBandParams();
            // xo is built with the constructor that does not design, so its fields are set here
            // and the design is run explicitly below.
            xo.bUpdate          = true;
            xo.freq1            = 250.0;
            xo.freq2            = 5000.0;
            xo.shape            = FilterShape.BandPass;
            // A band-pass section count is the sum of both slope contributions, which matches the
            // middle-band case of the indexed XOVERBandParams constructor.
            xo.nSez             = (int)xo.slope1 / IIRCrossover.sezFactor + (int)xo.slope2 / IIRCrossover.sezFactor;
            // Replaces the array the XOVERBandParams constructor already allocated with a new one
            // of the same size.
            xo.taps             = new float[IIRCrossover.sezFactor * CommonDef.XOVER_MAXSEZ];
            // Designs a 250 to 5000 Hz band-pass and may update xo.nSez through ref.
            DSPComponent.DSPWrapper.DesignXOVERFilter_Wrapper(xo.shape, xo.freq1, xo.prot1, (int)xo.slope1, xo.freq2, xo.prot2, (int)xo.slope2, xo.phase_inv, ref xo.nSez, xo.taps, SR);
            // -------------------------------------------
        }

        //==========================================================================
        public void Copy(RaceChannelParams src, int SR)
        {
            delay               = src.delay;
            angle               = src.angle;
            attenuation         = src.attenuation;
            headradius          = src.headradius;
            gain                = src.gain;
            wet                 = src.wet;
            bEnableHeadShadow   = src.bEnableHeadShadow;
            bEnableXo           = src.bEnableXo;
            // xover -------------------------------------
            xo.Copy(src.xo, SR);
            // -------------------------------------------
        }
    }


    /// <summary>
    /// Angle setting used by the fixed upmix mode, defaulting to 0.
    /// </summary>
    public class FixedUpmixParams
    {
        public double angle;

        //===========================================================================
        public FixedUpmixParams()
        {
            angle = 0.0;
        }

        //===========================================================================
        public void Copy(FixedUpmixParams src)
        {
            angle = src.angle;
        }
    }


    /// <summary>
    /// Circular upmix settings, with a default speed of 45 and clockwise direction.
    /// </summary>
    public class CircularUpmixParams
    {
        public double speed;
        public bool   bCounterClockwise;

        //===========================================================================
        public CircularUpmixParams()
        {
            speed = 45.0;
            bCounterClockwise = false;
        }

        //===========================================================================
        public void Copy(CircularUpmixParams src)
        {
            speed = src.speed;
            bCounterClockwise = src.bCounterClockwise;
        }
    }


    /// <summary>
    /// Random upmix settings, defaulting to speed 45, lock position 0 and 8 positions.
    /// </summary>
    public class RandomUpmixParams
    {
        public double speed;
        public double lockpos;
        public  int numpos;

        //===========================================================================
        public RandomUpmixParams()
        {
            speed = 45.0;
            lockpos = 0.0;
            numpos = 8;
        }

        //===========================================================================
        public void Copy(RandomUpmixParams src)
        {
            speed = src.speed;
            lockpos = src.lockpos;
            numpos = src.numpos;
        }
    }
    

    /// <summary>
    /// Surround settings, defaulting to disabled, with a -10 gain, a 0.015 delay, a 7000 frequency,
    /// and the rear output out of phase.
    /// </summary>
    public class SurroundParams
    {
        public double gain;
        public double delay;
        public double freq;
        public bool bEnable;
        public bool bRearOutOfPhase;

        //===========================================================================
        public SurroundParams()
        {
            gain = -10.0;
            delay = 0.015;
            freq = 7000.0;
            bEnable = false;
            bRearOutOfPhase = true;
        }

        //===========================================================================
        public void Copy(SurroundParams src)
        {
            gain            = src.gain;
            delay           = src.delay;
            freq            = src.freq;
            bEnable         = src.bEnable;
            bRearOutOfPhase = src.bRearOutOfPhase;
        }
    }
    

    /// <summary>
    /// Geometry defaults are a width and length of 2.0 with the FLFRRLRR speaker configuration.
    /// </summary>
    public class GeometryParams
    {
        public double width;
        public double length;
        public UpmixerSpkConfig config;

        //===========================================================================
        public GeometryParams()
        {
            width = 2.0;
            length = 2.0;
            config = UpmixerSpkConfig.FLFRRLRR;
        }

        //===========================================================================
        public void Copy(GeometryParams src)
        {
            width = src.width;
            length = src.length;
            config = src.config;
        }
    }


    /// <summary>
    /// The center channel has a single gain setting, defaulting to 3.0.
    /// </summary>
    public class CenterChannelParams
    {
        public double gain;

        //===========================================================================
        public CenterChannelParams()
        {
            gain = 3.0;
        }

        //===========================================================================
        public void Copy(CenterChannelParams src)
        {
            gain = src.gain;
        }

    }


    /// <summary>
    /// Settings for every upmix mode are kept together with type, and Copy copies all of them
    /// whatever type is.
    /// </summary>
    public class UpmixerChannelParams
    {
        public UpmixerType          type;
        public UpmixerMovingSignal  moving_signal;
        public FixedUpmixParams     fixedupmix;
        public CircularUpmixParams  circular;
        public RandomUpmixParams    random;
        public SurroundParams       surround;
        public GeometryParams       geometry;
        public CenterChannelParams  center;

        //===========================================================================
        public UpmixerChannelParams()
        {
            type = UpmixerType.Fixed;
            moving_signal = UpmixerMovingSignal.All;
            fixedupmix = new FixedUpmixParams();
            circular = new CircularUpmixParams();
            random = new RandomUpmixParams();
            surround = new SurroundParams();
            geometry = new GeometryParams();
            center = new CenterChannelParams();
        }

        //===========================================================================
        public void Copy(UpmixerChannelParams src)
        {
            type                = src.type;
            moving_signal       = src.moving_signal;
            // Copies into the existing child objects, so references held to them stay valid.
            fixedupmix.Copy(src.fixedupmix);
            circular.Copy(src.circular);
            random.Copy(src.random);
            surround.Copy(src.surround);
            geometry.Copy(src.geometry);
            center.Copy(src.center);
        }
    }


    /// <summary>
    /// Groups the 3D audio blocks: left and right virtual bass, left and right spatializer, RACE
    /// and upmixer, each with its own enable flag.
    /// </summary>
    public class Audio3DChannelParams
    {
        public VBassChannelParams           VBleft;
        public VBassChannelParams           VBright;
        public bool                         bLinkVB;
        public SpatializerChannelParams     spatLeft;
        public SpatializerChannelParams     spatRight;
        public RaceChannelParams            race;
        public UpmixerChannelParams         upmixer;

        public bool bRace;
        public bool bSpat;
        public bool bVBLeft;
        public bool bVBRight;
        public bool bUPMIXER;

        //===========================================================================
        public Audio3DChannelParams(int SR)
        {
            bLinkVB = false;

            // Each VBassChannelParams designs its filters in its constructor, so building this
            // object runs several design calls.
            bVBLeft = true;
            VBleft = new VBassChannelParams(SR);

            bVBRight = true;
            VBright = new VBassChannelParams(SR);

            bSpat = true;
            spatLeft = new SpatializerChannelParams();
            spatRight = new SpatializerChannelParams();

            bRace = true;
            race = new RaceChannelParams(SR);

            // The upmixer is the only block that starts disabled.
            bUPMIXER = false;
            upmixer = new UpmixerChannelParams();
        }

        //===========================================================================
        public void SetLimits()
        {
        }

        //===========================================================================
        public void Copy(Audio3DChannelParams src, int SR)
        {
            // Virtual Bass
            bLinkVB = src.bLinkVB;
            bVBLeft = src.bVBLeft;
            // Virtual bass Copy redesigns its filters using the SR given here.
            VBleft.Copy(src.VBleft, SR);
            bVBRight = src.bVBRight;
            VBright.Copy(src.VBright, SR);

            // Spatializer
            bSpat = src.bSpat;
            spatLeft.Copy(src.spatLeft);
            spatRight.Copy(src.spatRight);

            // Race
            bRace = src.bRace;
            // The RACE copy may leave xo unchanged, as described in XOVERBandParams.Copy.
            race.Copy(src.race, SR);

            // Upmixer
            bUPMIXER = src.bUPMIXER;
            upmixer.Copy(src.upmixer);
        }
    }


    /// <summary>
    /// Noise masking settings. The per-channel path arrays are sized by the channel count given to
    /// the constructor.
    /// </summary>
    public class NMaskingChannelParams
    {
        // GUI
        public NoiseMaskingAlgo algo;
        public bool enableATH;
        public double ATHval;
        public double timeavg;
        public double rationMN;
        public double musicTH;
        public double maxgain_banda;
        public double maxgain_oscura;
        public double freqrange_min;
        public double freqrange_max;
        public double smooth_attack;
        public double smooth_release;
        public double smooth_inc;

        // GUI & DSP
        public double[][] path_IR;    // Short-term deprecated
        public double[] path_delay;   // Short-term deprecated
        public double[] out_curve_bark;
        public int zone_id;

        // GUI
        public TriState[] enableCH_deprecated; // Short-term deprecated

        //===========================================================================
        public NMaskingChannelParams(int numch)
        {
            algo = NoiseMaskingAlgo.masking;
            enableATH = true;
            ATHval = -65.0;
            timeavg = 0.9995;
            rationMN = 0.0;
            musicTH = -60.0;
            maxgain_banda = 15.0;
            maxgain_oscura = 3.0;
            freqrange_min = 200;
            freqrange_max = 10000;
            smooth_attack = 3.0;
            smooth_release = -12.0;
            smooth_inc = 1.0;

            // Zero-filled curve of CommonDef.BARKCURVE_LEN values.
            out_curve_bark = new double[CommonDef.BARKCURVE_LEN];

            // One row of BARKCURVE_LEN values for each of the numch channels.
            path_IR = new double[numch][];
            for (int ch = 0; ch < numch; ch++)
                path_IR[ch] = new double[CommonDef.BARKCURVE_LEN];

            // One delay value for each channel, starting at zero.
            path_delay = new double[numch];
            // The default zone_id is -1.
            zone_id = -1;
            // Always has 8 entries, whatever numch is.
            enableCH_deprecated = new TriState[8];
            for (int ch = 0; ch < 8; ch++)
                enableCH_deprecated[ch] = TriState.Disable;
        }

        //===========================================================================
        public void SetLimits()
        {
        }

        //===========================================================================
        public void Copy(NMaskingChannelParams src)
        {
            algo = src.algo;
            enableATH = src.enableATH;
            ATHval = src.ATHval;
            timeavg = src.timeavg;
            rationMN = src.rationMN;
            musicTH = src.musicTH;
            maxgain_banda = src.maxgain_banda;
            maxgain_oscura = src.maxgain_oscura;
            freqrange_min = src.freqrange_min;
            freqrange_max = src.freqrange_max;
            smooth_attack = src.smooth_attack;
            smooth_release = src.smooth_release;
            smooth_inc = src.smooth_inc;
            zone_id = src.zone_id;

            // Expects src's curve to hold at least BARKCURVE_LEN values and its flag array at
            // least 8, which holds for instances built by this constructor.
            Array.Copy(src.out_curve_bark, out_curve_bark, CommonDef.BARKCURVE_LEN);
            Array.Copy(src.enableCH_deprecated, enableCH_deprecated, 8);

            // Path
            int n = Math.Min(src.path_delay.Length, path_delay.Length);
            // When channel counts differ, only the shared channels are copied. For example, from a
            // 4-channel source into a 6-channel instance, channels 0 to 3 are copied and channels
            // 4 and 5 keep their old values.
            Array.Copy(src.path_delay, path_delay, n);

            // Each copied row must have at least BARKCURVE_LEN values on both sides.
            n = Math.Min(src.path_IR.Length, path_IR.Length);
            for (int ch = 0; ch < n; ch++)
                Array.Copy(src.path_IR[ch], path_IR[ch], CommonDef.BARKCURVE_LEN);
        }
    }

    /// <summary>
    /// Virtual bass settings for one side: crossover frequencies and slopes, processing constants,
    /// output selection flags, and the designed coefficients.
    /// </summary>
    public class VBassChannelParams
    {
        public double       gain;
        public double       freqlow;
        public double       freqhigh;
        public FilterSlope  slopelow;
        public FilterSlope  slopehigh;
        public double       alpha;
        public double       beta;
        /// <summary>
        /// Sized for CommonDef.NUMBAND_VBASS blocks of 6 × VBFILTER_MAXSEZ coefficients, while
        /// taps_display holds one such block.
        /// </summary>
        public double[]     taps;
        public double[]     taps_display;

        /// <summary>
        /// Both counts start at 0 and are set by the design call through ref.
        /// </summary>
        public int nsez_lspk;
        public int nsez_timbr;

        public bool         bOut_VirtualBass;
        public bool         bOut_LowSignal;
        public bool         bOut_HighSignal;
        public bool         bOut_Original;

        //===========================================================================
        public VBassChannelParams(int SR)
        {
            gain                = 0.0;
            freqlow             = 100.0;
            freqhigh            = 250.0;
            slopelow            = FilterSlope._18dBoct;
            slopehigh           = FilterSlope._18dBoct;
            alpha               = 0.7344;
            beta                = 0.3125;
            bOut_VirtualBass    = true;
            bOut_LowSignal      = false;
            bOut_HighSignal     = false;
            bOut_Original       = true;
            taps                = new double[CommonDef.NUMBAND_VBASS * 6 * CommonDef.VBFILTER_MAXSEZ];
            taps_display        = new double[6 * CommonDef.VBFILTER_MAXSEZ];
            nsez_lspk           = 0;
            nsez_timbr          = 0;
            // Fills both coefficient arrays and both section counts from the frequency and slope
            // fields.
            DSPComponent.DSPWrapper.DesignVBFilter_Wrapper(freqlow, (int)slopelow, freqhigh, (int)slopehigh, ref nsez_lspk, ref nsez_timbr, taps, taps_display, SR);
        }

        //===========================================================================
        public void SetLimits()
        {
        }

        //===========================================================================
        public void Copy(VBassChannelParams src, int SR)
        {
            gain                = src.gain;
            freqlow             = src.freqlow;
            freqhigh            = src.freqhigh;
            slopelow            = src.slopelow;
            slopehigh           = src.slopehigh;
            alpha               = src.alpha;
            beta                = src.beta;
            bOut_VirtualBass    = src.bOut_VirtualBass;
            bOut_LowSignal      = src.bOut_LowSignal;
            bOut_HighSignal     = src.bOut_HighSignal;
            bOut_Original       = src.bOut_Original;
            // src.taps, src.taps_display and the section counts are not copied. They are
            // recomputed into this instance's own arrays from the copied frequencies and slopes
            // with the given SR.
            DSPComponent.DSPWrapper.DesignVBFilter_Wrapper(freqlow, (int)slopelow, freqhigh, (int)slopehigh, ref nsez_lspk, ref nsez_timbr, taps, taps_display, SR);
        }
    }


    /// <summary>
    /// Per-speaker output block: gain and delay overlays, their enable flags, and the speaker
    /// identity fields.
    /// </summary>
    public class SpeakerBlockChannelParams
    {
        public GainChannelParams  gain;
        public DelayChannelParams delay;
        public uint               speakerID;
        public int                speakerWay;
        public string             name;

        public bool bEnableDELAY;
        public bool bEnableGAIN;

        //===========================================================================
        public SpeakerBlockChannelParams()
        {
            ResetAll();
        }

        //===========================================================================
        public void ResetAll()
        {
            // ResetAll clears the identity fields and then calls ResetOverlay, whereas
            // ResetOverlay alone keeps speakerID, speakerWay and name.
            speakerID   = uint.MaxValue;
            speakerWay  = 0;
            name        = string.Empty;
            ResetOverlay();
        }

        //===========================================================================
        public void ResetOverlay()
        {
            // Creates new gain and delay objects, so references taken to the previous ones no
            // longer follow this block.
            gain            = new GainChannelParams(1);
            delay           = new DelayChannelParams();
            bEnableDELAY    = false;
            bEnableGAIN     = false;
        }

        //===========================================================================
        public void SetLimits()
        {
            // Clamps the delay to [-100, 100] and the gain to [-72, 12]. For example, gain 15
            // becomes 12 and delay -150 becomes -100. NaN passes unchanged, because every
            // comparison with it is false.
            if (delay.delay_time < -100.0)
                delay.delay_time = -100.0;

            if (delay.delay_time > 100.0)
                delay.delay_time = 100.0;

            if (gain.gain < -72.0)
                gain.gain = -72.0;

            if (gain.gain > 12.0)
                gain.gain = 12.0;
        }

        //===========================================================================
        public void Copy(SpeakerBlockChannelParams src)
        {
            // Copies into the existing gain and delay objects instead of replacing them.
            gain.Copy(src.gain);
            delay.Copy(src.delay);
            speakerID = src.speakerID;
            speakerWay = src.speakerWay;
            name = src.name;
            bEnableDELAY = src.bEnableDELAY;
            bEnableGAIN  = src.bEnableGAIN;
        }
    }

    /// <summary>
    /// There is no constructor, so fields hold their default values (0 and false) until Reset is
    /// called, which PinInInfo does.
    /// </summary>
    public class CodecInInfo   // 04xx_02C7
    {
        public double gain;     // represent a gain on the DAC input, not a ADC input control
        public bool   bLineBoost; // In Line (HP) input +20 dB applied inside ADC module. Line-in, !mic
        public double phGain;   // represent a gain on the ADC input, not a DAC input control, N.B. overall gain range is [-49, -40.5] stored in a byte [15, 24]
        public bool   bPhantom; // In Line (HP) input phantom power 48 V. Line-in, mic
        public bool   bPhReduction; // In Microphone (MIC3) and Line In (HP) input phantom power 48 V -6 dB. Line-in, mic
        public bool   bSPDIFtoslink;// hardware converter SPDIF to slink. SPDIF, non-slink
        public bool   bBalanced;// select INP/INN input line. mono
        
        //===========================================================================
        public void Reset()
        {
            gain = 0.0;
            bLineBoost = false;
            phGain = 0.0;
            bPhantom = false;
            bPhReduction = false;
            bSPDIFtoslink = false;
            bBalanced = false;
        }
        
        //===========================================================================
        public void Copy(CodecInInfo src)
        {
            gain = src.gain;
            bLineBoost = src.bLineBoost;
            phGain = src.phGain;
            bPhantom = src.bPhantom;
            bPhReduction = src.bPhReduction;
            bSPDIFtoslink = src.bSPDIFtoslink;
            bBalanced = src.bBalanced;
        }
    }

    /// <summary>
    /// Input pin state: enable, mute and solo flags, label, source binding and codec settings.
    /// </summary>
    public class PinInInfo
    {
        public bool     enable;
        public bool     mute;
        public bool     solo;
        public string   label;
        public int      source_idx; // index ouput module
        public ZoneSideType source_side;
        public CodecInInfo codec;

        //===========================================================================
        public PinInInfo(int ch)
        {
            // codec must exist before Reset, because Reset calls codec.Reset().
            codec = new CodecInInfo();
            Reset(ch);
        }

        //===========================================================================
        public void Reset(int ch)
        {
            enable      = false;
            mute        = false;
            solo        = false;
            // The label is one-based, so channel 0 is labeled "IN 1".
            label       = "IN " + (ch + 1);
            // Starts with no source: index -1 and side Unknown.
            source_idx  = -1;       
            source_side = ZoneSideType.Unknown;
            codec.Reset();
        }

        //===========================================================================
        public void Copy(PinInInfo src)
        {
            enable      = src.enable;
            mute        = src.mute;
            solo        = src.solo;
            label       = src.label;
            source_idx  = src.source_idx;
            source_side = src.source_side;
            codec.Copy(src.codec);
        }
    }

    /// <summary>
    /// The constructor calls Reset, so the fields start at gain 0 with both flags false.
    /// </summary>
    public class CodecOutInfo     // 04xx_04C7
    {
        public double gain;    // gain output
        public bool bSPDIFtoslink;// hardware converter SPDIF to slink.
        public bool bBalanced;// select OUTP/OUTN output line.
        
        //===========================================================================
        public CodecOutInfo()
        {
            Reset();
        }
        
        //===========================================================================
        public void Reset()
        {
            gain = 0.0;
            bSPDIFtoslink = false;
            bBalanced = false;
        }
                
        //===========================================================================
        public void Copy(CodecOutInfo src)
        {
            gain = src.gain;
            bSPDIFtoslink = src.bSPDIFtoslink;
            bBalanced = src.bBalanced;
        }
    }

    /// <summary>
    /// Amplifier limiter settings for an output pin.
    /// </summary>
    public class PinAmpliParams
    {
        public LimiterChannelParams limiter;
        public bool bLimiterEnable;

        public PinAmpliParams()
        {
            limiter = new LimiterChannelParams();
            Reset();
        }

        /// <summary>
        /// Restores the limiter defaults and then sets higher thresholds. bLimiterEnable is not
        /// touched, so it stays false from construction until changed.
        /// </summary>
        public void Reset()
        {
            limiter.Reset();
            // These override the -1.0 and -3.0 thresholds set by limiter.Reset().
            limiter.thPeak = 7.0;
            limiter.thRMS  = 3.5;
        }

        public void Copy(PinAmpliParams src)
        {
            limiter.Copy(src.limiter);
            // As in LimiterChannelParams.Copy, dsp_lookahead is recomputed rather than copied.
            bLimiterEnable = src.bLimiterEnable;
        }
    }

    /// <summary>
    /// Output pin state: enable, mute and solo flags, label, output stage index, pt_index, codec
    /// and amplifier settings.
    /// </summary>
    public class  PinOutInfo
    {
        public bool    enable;
        public bool    mute;
        public bool    solo;
        public string  label;
        public int     outmod;          // final output stage H7xx, it differs from enumerator index when output matrix is in place
        public int     pt_index;        // subwoofer foot switch
        public CodecOutInfo codec;
        public PinAmpliParams ampl;

        //===========================================================================
        public PinOutInfo(int ch)
        {
            codec = new CodecOutInfo();
            ampl = new PinAmpliParams();
            // Reset sets outmod to ch, but the lines after it overwrite it to -1. A new pin
            // therefore has outmod -1, while a later Reset(ch) sets it to ch.
            Reset(ch);
            outmod = -1;
            pt_index = -1;
        }
        
        //===========================================================================
        public void Reset(int ch)
        {
            enable      = false;
            mute        = false;
            solo        = false;
            // The label is one-based, so channel 0 is labeled "OUT 1".
            label       = "OUT " + (ch + 1);
            codec.Reset();
            ampl.Reset();
            outmod      = ch;
            pt_index    = -1;
        }

        //===========================================================================        
        public void Copy(PinOutInfo src)
        {
            enable      = src.enable;
            mute        = src.mute;
            solo        = src.solo;
            label       = src.label;
            // Copies into the existing codec and amplifier objects, so references to them stay
            // valid.
            codec.Copy(src.codec);
            ampl.Copy(src.ampl);
            outmod      = src.outmod;
            pt_index    = src.pt_index;
        }
    }
}
