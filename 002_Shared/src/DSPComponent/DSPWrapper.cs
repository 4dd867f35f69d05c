/*
 * Designs filter coefficients for the device's processing blocks and turns raw device bytes into
 * usable values. For the IIR designs, a filter is written as an analog prototype in normalised s,
 * Bilinear turns it into a Biquad, and the Biquad is stored in one of two layouts. ToEQTaps stores
 * six doubles for EQ banks; ToXOTaps stores six-float crossover sections whose numerator is a gain
 * K times a monic polynomial, and XOToEQ converts those back to the EQ layout. The windowed FIR
 * design uses an ideal response times a window, while the equiripple, interpolated and eigenfilter
 * designs build small normal-equation systems that Solve handles. The class keeps no state between
 * calls, and the design methods write their results into arrays the caller supplies.
 */
using System;
using System.IO;
using CommonDefLibrary;
using Shared;

namespace DSPComponent
{
    // The DSP maths of the program: filter design (IIR biquad sections, crossovers, FIR) and the conversions
    // the device data needs. Biquad sections of an EQ bank are 6 doubles [b0 b1 b2 a0 a1 a2] (a0 = 1);
    // crossover/IIR sections are 6 floats [K B1 B2 A1 A2 -] (see FilterParams), b0 = K.
    public static class DSPWrapper
    {
        #region biquad sections

        private struct Biquad
        {
            public double b0, b1, b2, a1, a2;
            /// <summary>
            /// b0 = 1 with every other coefficient 0 gives y[n] = x[n], a pass-through section.
            /// Disabled, unknown or padding cases use it.
            /// </summary>
            public static readonly Biquad Flat = new Biquad { b0 = 1 };
        }

        // a digital section from an analog one (n2 s^2 + n1 s + n0) / (d2 s^2 + d1 s + d0) with s normalised to
        // the prewarped frequency w (the bilinear transform is exact at w)
        private static Biquad Bilinear(double n2, double n1, double n0, double d2, double d1, double d0, double freq, int SR)
        {
            // k = cot(pi f / SR) is the prewarp constant, and s = k(1 - z^-1)/(1 + z^-1) is
            // multiplied out; every term is divided by a0 so the stored a0 is 1. Example: LowPass2
            // at f = SR/4 with Q = 0.707 gives k = 1 and a0 = 3.414. That yields b0 = 0.293, b1 =
            // 0.586, b2 = 0.293, a1 = 0, a2 = 0.172, and a DC gain of 1.172 / 1.172 = 1.
            double k = 1.0 / Math.Tan(Math.PI * Clamp(freq, SR) / SR);
            double a0 = d2 * k * k + d1 * k + d0;
            return new Biquad
            {
                b0 = (n2 * k * k + n1 * k + n0) / a0,
                b1 = 2 * (n0 - n2 * k * k) / a0,
                b2 = (n2 * k * k - n1 * k + n0) / a0,
                a1 = 2 * (d0 - d2 * k * k) / a0,
                a2 = (d2 * k * k - d1 * k + d0) / a0
            };
        }

        private static double Clamp(double freq, int SR)
        {
            // Keeps the corner in [1 Hz, 0.49 SR] so tan stays finite and positive. For example,
            // at SR = 48000 a 30 kHz request becomes 23520 Hz, and 0 Hz becomes 1 Hz.
            return Math.Min(Math.Max(freq, 1.0), 0.49 * SR);
        }

        /// <summary>
        /// Each helper passes its prototype with s normalised to the corner, e.g. low pass 1/(s^2 +
        /// s/Q + 1). The first-order ones set d2 = 0, so the section carries a common (1 + z^-1)
        /// factor on top and bottom that cancels, leaving a first-order response.
        /// </summary>
        private static Biquad LowPass2(double f, double Q, int SR) { return Bilinear(0, 0, 1, 1, 1 / Q, 1, f, SR); }
        private static Biquad HighPass2(double f, double Q, int SR) { return Bilinear(1, 0, 0, 1, 1 / Q, 1, f, SR); }
        private static Biquad LowPass1(double f, int SR) { return Bilinear(0, 0, 1, 0, 1, 1, f, SR); }
        private static Biquad HighPass1(double f, int SR) { return Bilinear(0, 1, 0, 0, 1, 1, f, SR); }
        private static Biquad BandPass2(double f, double Q, int SR) { return Bilinear(0, 1 / Q, 0, 1, 1 / Q, 1, f, SR); }
        private static Biquad Notch2(double f, double Q, int SR) { return Bilinear(1, 0, 1, 1, 1 / Q, 1, f, SR); }
        private static Biquad AllPass2(double f, double Q, int SR) { return Bilinear(1, -1 / Q, 1, 1, 1 / Q, 1, f, SR); }
        private static Biquad AllPass1(double f, int SR) { return Bilinear(0, 1, -1, 0, 1, 1, f, SR); }

        private static Biquad Peak(double f, double gain, double Q, int SR)
        {
            // A = 10^(gain/40) is the square root of the linear gain. At the corner (s = j) the
            // ratio is (A/Q)/(1/(AQ)) = A^2. Example: gain = +6 dB gives A = 1.189 and about x2 at
            // f, with unity far away from f.
            double A = Math.Pow(10, gain / 40);
            return Bilinear(1, A / Q, 1, 1, 1 / (A * Q), 1, f, SR);
        }

        private static Biquad LowShelf2(double f, double gain, double Q, int SR)
        {
            double A = Math.Pow(10, gain / 40), r = Math.Sqrt(A);
            // At DC the ratio is A^2/1 and at high frequency A/A = 1, so only the lows get the
            // gain. Example: -12 dB gives A = 0.501, so DC gain is 0.251.
            return Bilinear(A, A * r / Q, A * A, A, r / Q, 1, f, SR);
        }

        private static Biquad HighShelf2(double f, double gain, double Q, int SR)
        {
            double A = Math.Pow(10, gain / 40), r = Math.Sqrt(A);
            // The mirror of LowShelf2: DC gives A/A = 1 and high frequency gives A^2, so the highs
            // carry the gain.
            return Bilinear(A * A, A * r / Q, A, 1, r / Q, A, f, SR);
        }

        private static Biquad LowShelf1(double f, double gain, int SR)
        {
            double A = Math.Pow(10, gain / 40);
            // A first-order shelf, so Q is not used. DC gain is A^2 and the high-frequency gain is
            // 1.
            return Bilinear(0, A, A * A, 0, A, 1, f, SR);
        }

        private static Biquad HighShelf1(double f, double gain, int SR)
        {
            double A = Math.Pow(10, gain / 40);
            // DC gain is A/A = 1 and the high-frequency gain is A^2.
            return Bilinear(0, A * A, A, 0, 1, A, f, SR);
        }

        // Linkwitz transform: moves a speaker's (f0, Q0) low-frequency response to (fp, Qp)
        private static Biquad LinkwitzTransform(double f0, double Q0, double fp, double Qp, int SR)
        {
            // A non-positive speaker frequency or Q yields a flat section. This is also what
            // DesignEQDyn_Wrapper gets, since it passes 0 for the speaker data.
            if (f0 <= 0 || Q0 <= 0) return Biquad.Flat;
            // Prewarping is done here with tan instead of cot, so the formulas below use k = 1.
            // The numerator holds the speaker's poles (w0, Q0) and the denominator places the new
            // ones (wp, Qp). The DC gain is (w0/wp)^2, e.g. about 4 (+12 dB) for f0 = 50 Hz and fp
            // = 25 Hz.
            double w0 = Math.Tan(Math.PI * Clamp(f0, SR) / SR), wp = Math.Tan(Math.PI * Clamp(fp, SR) / SR);
            // analog section in s normalised to 1 (k = 1), frequencies prewarped
            double n2 = 1, n1 = w0 / Q0, n0 = w0 * w0, d2 = 1, d1 = wp / Qp, d0 = wp * wp;
            double a0 = d2 + d1 + d0;
            return new Biquad
            {
                b0 = (n2 + n1 + n0) / a0,
                b1 = 2 * (n0 - n2) / a0,
                b2 = (n2 - n1 + n0) / a0,
                a1 = 2 * (d0 - d2) / a0,
                a2 = (d2 - d1 + d0) / a0
            };
        }

        // Q of a 2nd order Chebyshev (type I) section with the given pass band ripple (dB), and its corner scaling
        private static double ChebyshevQ(double ripple, out double scale)
        {
            // Ripple is floored at 0.01 dB so eps stays above 0. a is asinh(1/eps)/2, and sigma,
            // omega are the real and imaginary parts of the order-2 pole. Example, 1 dB: eps =
            // 0.509, a = 0.714, sigma = 0.549, omega = 0.895, giving scale = 1.050 and Q = 0.956.
            double eps = Math.Sqrt(Math.Pow(10, Math.Max(ripple, 0.01) / 10) - 1);
            double a = Math.Log(1 / eps + Math.Sqrt(1 / (eps * eps) + 1)) / 2;
            double sigma = Math.Sinh(a) * Math.Sin(Math.PI / 4), omega = Math.Cosh(a) * Math.Cos(Math.PI / 4);
            scale = Math.Sqrt(sigma * sigma + omega * omega);
            return scale / (2 * sigma);
        }

        private static void ToEQTaps(Biquad s, double[] taps, int offset = 0)
        {
            // Layout [b0 b1 b2 a0 a1 a2] at offset, with a0 written as 1. The offset lets several
            // sections share one array.
            taps[offset + 0] = s.b0;
            taps[offset + 1] = s.b1;
            taps[offset + 2] = s.b2;
            taps[offset + 3] = 1.0;
            taps[offset + 4] = s.a1;
            taps[offset + 5] = s.a2;
        }

        private static void ToXOTaps(Biquad s, float[] taps, int sez)
        {
            // Sections are sezFactor floats apart. The numerator is stored as K = b0 with B1, B2
            // relative to it. For the SR/4 low pass above, K = 0.293, B1 = 2 and B2 = 1.
            int i = sez * IIRCrossover.sezFactor;
            taps[i + (int)FilterParams.K] = (float)s.b0;
            taps[i + (int)FilterParams.B1] = (float)(s.b1 / s.b0);
            taps[i + (int)FilterParams.B2] = (float)(s.b2 / s.b0);
            taps[i + (int)FilterParams.A1] = (float)s.a1;
            taps[i + (int)FilterParams.A2] = (float)s.a2;
        }

        private static Biquad EQSection(EQFilterType type, double freq, double gain, double Q, double ripple, double spk_freq, double spk_q, int SR)
        {
            double scale;
            // A Q of zero or less is replaced by 0.707. Ripple and the speaker values are read
            // only by the PE_RIPPLE, PE_ORIPPLE and Linkwitz cases.
            if (Q <= 0) Q = 0.707;
            switch (type)
            {
                case EQFilterType.PARAMETRIC:
                case EQFilterType.BELLCQ:
                case EQFilterType.BELLRBJ:
                case EQFilterType.BELLRBJ2:
                case EQFilterType.PARAMETRIC_DRC:
                case EQFilterType.PE_SBELL:
                case EQFilterType.Single:
                case EQFilterType.band_shelf:
                    // Every bell-like type shares the same peaking design.
                    return Peak(freq, gain, Q, SR);
                case EQFilterType.LOWSHELF:
                case EQFilterType.LOSHELF12:
                case EQFilterType.LOSHELF2:
                case EQFilterType.LOWSHELF_timedomain:
                    return LowShelf2(freq, gain, Q, SR);
                case EQFilterType.LOSHELF6:
                case EQFilterType.tilt_shelf:
                    // First-order shelves ignore Q.
                    return LowShelf1(freq, gain, SR);
                case EQFilterType.HIGHSHELF:
                case EQFilterType.HISHELF12:
                case EQFilterType.HISHELF2:
                case EQFilterType.HIGHSHELF_timedomain:
                    return HighShelf2(freq, gain, Q, SR);
                case EQFilterType.HISHELF6:
                    return HighShelf1(freq, gain, SR);
                case EQFilterType.LOWPASS:
                case EQFilterType.LOPASS:
                case EQFilterType.LOPASS12:
                case EQFilterType.LOPASS12h:
                    return LowPass2(freq, Q, SR);
                case EQFilterType.LOPASS6:
                case EQFilterType.LOPASS6h:
                    return LowPass1(freq, SR);
                case EQFilterType.HIGHPASS:
                case EQFilterType.HIPASS:
                case EQFilterType.HIPASS12:
                case EQFilterType.HIPASS12h:
                case EQFilterType.HIPASSPHASE_2ND:
                    return HighPass2(freq, Q, SR);
                case EQFilterType.HIPASS6:
                case EQFilterType.HIPASS6h:
                    return HighPass1(freq, SR);
                case EQFilterType.PE_RIPPLE:
                    // Q is overridden by the Chebyshev one, and the corner moves by the pole
                    // radius. Example: 1 kHz with 1 dB ripple becomes a low pass at 1050 Hz with Q
                    // = 0.956.
                    Q = ChebyshevQ(ripple, out scale);
                    return LowPass2(freq * scale, Q, SR);
                case EQFilterType.PE_ORIPPLE:
                    Q = ChebyshevQ(ripple, out scale);
                    // The high-pass form divides by scale instead, e.g. 1 kHz becomes 952 Hz.
                    return HighPass2(freq / scale, Q, SR);
                case EQFilterType.BP:
                case EQFilterType.BPH:
                case EQFilterType.MIDPASS:
                case EQFilterType.PE_BPF_DAC:
                case EQFilterType.PE_BPF_FET:
                case EQFilterType.PE_BPF_VACTROL:
                    return BandPass2(freq, Q, SR);
                case EQFilterType.NOTCH:
                case EQFilterType.notch_shelf:
                    return Notch2(freq, Q, SR);
                case EQFilterType.ALLPASS:
                case EQFilterType.ALLPASS_PHASE:
                    return AllPass2(freq, Q, SR);
                case EQFilterType.ALLPASS_180:
                    return AllPass1(freq, SR);
                case EQFilterType.BLT:
                case EQFilterType.LINKWITZ_FREQ:
                case EQFilterType.LINKWITZ_D2:
                    // The speaker's resonance (spk_freq, spk_q) is moved to (freq, Q).
                    return LinkwitzTransform(spk_freq, spk_q, freq, Q, SR);
                default:
                    // Types not listed get a flat section.
                    return Biquad.Flat;
            }
        }

        // Butterworth sections of an order (Q of each 2nd order pair, 0 for the 1st order one)
        private static double[] ButterworthQ(int order)
        {
            // The array length is ceil(order/2), but only order/2 entries are filled. For an odd
            // order the last entry stays 0, which XOSide treats as a first-order section. Example:
            // order 4 gives [1.307, 0.541], and order 3 gives [1.0, 0].
            double[] q = new double[(order + 1) / 2];
            for (int k = 0; k < order / 2; k++)
                q[k] = 1.0 / (2 * Math.Sin((2 * k + 1) * Math.PI / (2 * order)));
            return q;
        }

        // the sections of one side of a crossover; returns how many it wrote from sez on
        private static int XOSide(bool bHigh, double freq, XoverProt prot, int slope, float[] taps, int sez, int maxsez, int SR)
        {
            // The slope is in dB per octave at 6 per order, so 24 gives order 4. Slopes below 6
            // give order 0, and PROT_NONE writes nothing.
            int order = slope / 6;
            if (prot == XoverProt.PROT_NONE || order <= 0)
                return 0;
            double[] q;
            // An even-order Linkwitz-Riley filter is two cascaded Butterworth filters of half the
            // order, so LR4 gives [0.707, 0.707]. An odd LR order falls through to a plain
            // Butterworth of the full order.
            if (prot == XoverProt.XOVER_PROT_LR && order % 2 == 0)
            {
                double[] half = ButterworthQ(order / 2);
                q = new double[half.Length * 2];
                half.CopyTo(q, 0);
                half.CopyTo(q, half.Length);
            }
            else
                q = ButterworthQ(order);
            int n = 0;
            foreach (double Q in q)
            {
                // Stops when the slots run out, so the returned count can be lower than the order
                // asks for.
                if (sez + n >= maxsez) break;
                Biquad s = Q > 0 ? (bHigh ? HighPass2(freq, Q, SR) : LowPass2(freq, Q, SR)) : (bHigh ? HighPass1(freq, SR) : LowPass1(freq, SR));
                ToXOTaps(s, taps, sez + n);
                n++;
            }
            return n;
        }

        #endregion

        #region EQ, IIR and crossover design

        public static void DesignParametric_Wrapper(EQFilterType type, double freq, double gain, double Q, double ripple,
            double spk_freq, double spk_q, double[] taps, int SR)
        {
            // Writes one section into taps[0..5].
            ToEQTaps(EQSection(type, freq, gain, Q, ripple, spk_freq, spk_q, SR), taps);
        }

        // one band of the 1/3 octave graphic EQ
        public static void DesignParametricBJ_Wrapper(double freq, double gain, double[] taps, int SR)
        {
            // third = 2^(1/3) = 1.26 is the 1/3-octave ratio, and Q = sqrt(1.26)/(1.26 - 1) =
            // 4.32.
            double third = Math.Pow(2, 1.0 / 3);
            ToEQTaps(Peak(freq, gain, Math.Sqrt(third) / (third - 1), SR), taps);
        }

        // a crossover band: LowPass at freq2, HighPass at freq1, BandPass between them; AllPass is flat
        public static void DesignXOVERFilter_Wrapper(FilterShape shape, double freq1, XoverProt prot1, int slope1, double freq2,
            XoverProt prot2, int slope2, bool phase_inv, ref int nSez, float[] taps, int SR)
        {
            // The number of sections that fit in the caller's array.
            int maxsez = taps.Length / IIRCrossover.sezFactor;
            // Clearing first means unused slots start at zero before the padding below sets them
            // to pass through.
            Array.Clear(taps, 0, taps.Length);
            int n = 0;
            // High-pass sections come first and low-pass sections follow from n on. Example: a
            // BandPass with LR 24 at the low edge and BW 18 at the high edge writes sections Q
            // 0.707, 0.707 (high pass), then Q 1.0 and a first-order low pass, so nSez = 4.
            if (shape == FilterShape.HighPass || shape == FilterShape.BandPass)
                n += XOSide(true, freq1, prot1, slope1, taps, n, maxsez, SR);
            if (shape == FilterShape.LowPass || shape == FilterShape.BandPass)
                n += XOSide(false, freq2, prot2, slope2, taps, n, maxsez, SR);
            // Remaining slots get K = 1 and zeros elsewhere, so they pass the signal unchanged.
            // Shapes other than the three give n = 0, and every slot passes through.
            for (int i = n; i < maxsez; i++)
                taps[i * IIRCrossover.sezFactor + (int)FilterParams.K] = 1.0f;
            if (phase_inv)
                taps[(int)FilterParams.K] = -taps[(int)FilterParams.K];
            nSez = n;
        }

        public static void DesignIIRFilter_Wrapper(FilterShape shape, float freq1, XoverProt prot1, int slope1, float freq2,
            XoverProt prot2, int slope2, bool phase_inv, ref int nSez, float[] taps, int SR)
        {
            // The float frequencies widen to double, and the design is the same as the crossover.
            DesignXOVERFilter_Wrapper(shape, freq1, prot1, slope1, freq2, prot2, slope2, phase_inv, ref nSez, taps, SR);
        }

        // virtual bass: the loudspeaker's high pass at freqhigh and the harmonics' (timbre) low pass at freqlow;
        // taps_display shows the loudspeaker side
        public static void DesignVBFilter_Wrapper(double freqlow, int slopelow, double freqhigh, int slopehigh,
            ref int nsez_lspk, ref int nsez_timbr, double[] taps, double[] taps_display, int SR)
        {
            int maxsez = CommonDef.VBFILTER_MAXSEZ;
            // A scratch buffer in the 6-float crossover layout, converted to EQ doubles by XOToEQ.
            float[] side = new float[6 * maxsez];
            // Both sides are Butterworth. The loudspeaker high pass fills the first bank of taps
            // and is copied to taps_display.
            nsez_lspk = XOSide(true, freqhigh, XoverProt.XOVER_PROT_BW, slopehigh, side, 0, maxsez, SR);
            XOToEQ(side, nsez_lspk, taps, 0, maxsez);
            XOToEQ(side, nsez_lspk, taps_display, 0, maxsez);
            // The buffer is emptied before the low-pass side reuses it.
            Array.Clear(side, 0, side.Length);
            nsez_timbr = XOSide(false, freqlow, XoverProt.XOVER_PROT_BW, slopelow, side, 0, maxsez, SR);
            // The timbre bank starts after maxsez EQ sections, so taps holds [loudspeaker
            // bank][timbre bank].
            XOToEQ(side, nsez_timbr, taps, 6 * maxsez, maxsez);
        }

        private static void XOToEQ(float[] xo, int nsez, double[] taps, int offset, int maxsez)
        {
            // Bounded both by maxsez and by taps' length, so a short array receives fewer
            // sections. Slots from nsez on are written as flat.
            for (int i = 0; i < maxsez && offset + 6 * i + 5 < taps.Length; i++)
            {
                Biquad s = Biquad.Flat;
                if (i < nsez)
                {
                    double K = xo[6 * i + (int)FilterParams.K];
                    // Reverses ToXOTaps: b1 = K * B1 and b2 = K * B2.
                    s = new Biquad { b0 = K, b1 = K * xo[6 * i + (int)FilterParams.B1], b2 = K * xo[6 * i + (int)FilterParams.B2], a1 = xo[6 * i + (int)FilterParams.A1], a2 = xo[6 * i + (int)FilterParams.A2] };
                }
                ToEQTaps(s, taps, offset + 6 * i);
            }
        }

        // the band splitting filter of one multiband limiter band
        public static void DesignLimiterBand_Wrapper(FilterShape shape, double freq, double Q, double[] taps, int SR)
        {
            // Shapes other than low, high or band pass leave the section flat, and a Q of zero or
            // less becomes 0.707.
            Biquad s = Biquad.Flat;
            if (Q <= 0) Q = 0.707;
            if (shape == FilterShape.LowPass) s = LowPass2(freq, Q, SR);
            else if (shape == FilterShape.HighPass) s = HighPass2(freq, Q, SR);
            else if (shape == FilterShape.BandPass) s = BandPass2(freq, Q, SR);
            ToEQTaps(s, taps);
        }

        // dynamic EQ band: its static curve (peq: at gain, and the target at gain_target) or its current one (Cdyn: at currgain)
        public static void DesignEQDyn_Wrapper(EQDynCurve curve, bool enable, EQFilterType type, double freq, double gain, double gain_target,
            double currgain, double Q, double[] taps_peq, double[] taps_target, double[] taps_current, int SR)
        {
            // peq writes both the static curve at gain and the target at gain_target; any other
            // curve writes only taps_current. When disabled, each written array gets a flat
            // section. Zero ripple and speaker values mean PE_RIPPLE uses the 0.01 dB floor and
            // the Linkwitz types come out flat.
            if (curve == EQDynCurve.peq)
            {
                ToEQTaps(enable ? EQSection(type, freq, gain, Q, 0, 0, 0, SR) : Biquad.Flat, taps_peq);
                ToEQTaps(enable ? EQSection(type, freq, gain_target, Q, 0, 0, 0, SR) : Biquad.Flat, taps_target);
            }
            else
                ToEQTaps(enable ? EQSection(type, freq, currgain, Q, 0, 0, 0, SR) : Biquad.Flat, taps_current);
        }

        #endregion

        #region FIR design

        // ideal (linear phase) impulse response of a shape, centred on (len-1)/2, cut-offs in cycles/sample
        private static double Ideal(FilterShape shape, double n, double fc1, double fc2)
        {
            // lp is the sinc low pass with cutoff fc in cycles per sample, whose value at the
            // centre is 2fc. Example fc = 0.25: n = 0 gives 0.5, n = 1 gives 0.318 and n = 2 gives
            // 0. For an even length n is a half-integer and never 0.
            Func<double, double> lp = fc => n == 0 ? 2 * fc : Math.Sin(2 * Math.PI * fc * n) / (Math.PI * n);
            // A unit impulse at the centre; subtracting a low pass from it gives the complementary
            // response.
            double delta = n == 0 ? 1 : 0;
            switch (shape)
            {
                case FilterShape.LowPass: return lp(fc2);
                case FilterShape.HighPass: return delta - lp(fc1);
                case FilterShape.BandPass: return lp(fc2) - lp(fc1);
                case FilterShape.BANDSTOP: return delta - lp(fc2) + lp(fc1);
                // Other shapes return only the impulse, i.e. a pass-through.
                default: return delta;
            }
        }

        private static double Window(FIRFilterWin win, int i, int len)
        {
            // A length of 0 or 1 returns 1, which also avoids dividing by len - 1 = 0.
            if (len <= 1) return 1;
            double x = 2 * Math.PI * i / (len - 1);
            // Blackman, which is 0 at both ends. Every other window type gets Hamming, which is
            // 0.08 at the ends.
            if (win == FIRFilterWin.BLACKMANN)
                return 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x);
            return 0.54 - 0.46 * Math.Cos(x);
        }

        public static void DesignWindowingFIRFilter_Wrapper(FilterShape shape, FIRFilterWin win_type, int decf, int len,
            double freq1, double freq2, float[] taps, int SR)
        {
            // The rate after decimation, with decf below 1 treated as 1. Example: SR 48000 and
            // decf 4 give 12000, so a 3000 Hz edge is 0.25 cycles per sample.
            double fs = (double)SR / Math.Max(decf, 1);
            // Taps beyond len or the array stay zero after the clear.
            len = Math.Min(len, taps.Length);
            Array.Clear(taps, 0, taps.Length);
            for (int i = 0; i < len; i++)
                taps[i] = (float)(Ideal(shape, i - (len - 1) / 2.0, freq1 / fs, freq2 / fs) * Window(win_type, i, len));
        }

        // length a linear phase filter needs for ripples dp, ds (linear) and a transition df (cycles/sample): Kaiser's estimate
        private static int EstimateLength(double dp, double ds, double df)
        {
            // The transition df is floored at 1e-4, and ORing with 1 makes the length odd, raising
            // an even value by one. Example: dp = 0.01, ds = 0.001, df = 0.05 gives 37 / 0.73 + 1
            // = 51.7, so 52 rounds to 53.
            double n = (-20 * Math.Log10(Math.Sqrt(dp * ds)) - 13) / (14.6 * Math.Max(df, 1e-4)) + 1;
            return (int)Math.Ceiling(n) | 1;
        }

        // longest equiripple design computed (its cost grows with the cube of the length)
        private const int EQUIRIPPLE_MAXLEN = 1023;

        // equiripple linear phase design (odd length) by Lawson's iteratively reweighted least squares on a dense grid
        private static double[] Equiripple(int len, Func<double, double> desired, Func<double, double> weight)
        {
            // M is the half-order, and the result has 2M + 1 taps. An even len therefore gives one
            // tap less (52 gives 51). G puts 16 grid points per coefficient on 0 to 0.5 cycles per
            // sample.
            int M = (Math.Min(len, EQUIRIPPLE_MAXLEN) - 1) / 2;
            int G = 16 * (M + 1);
            var w = new System.Collections.Generic.List<double>();
            var d = new System.Collections.Generic.List<double>();
            var wt = new System.Collections.Generic.List<double>();
            for (int g = 0; g <= G; g++)
            {
                double f = 0.5 * g / G;
                double wg = weight(f);
                // Zero-weight points, i.e. transition bands, are left out of the fit entirely.
                if (wg <= 0) continue;
                w.Add(2 * Math.PI * f); d.Add(desired(f)); wt.Add(wg);
            }
            double[] lw = new double[w.Count];
            // The Lawson weights start uniform and sum to 1.
            for (int i = 0; i < lw.Length; i++) lw[i] = 1.0 / lw.Length;
            double[] b = new double[M + 1];
            // A fixed 30 reweighting rounds, with no convergence test.
            for (int it = 0; it < 30; it++)
            {
                // A[p,q] = sum ww cos(pw) cos(qw) = (S[|p-q|] + S[p+q]) / 2
                double[] S = new double[2 * M + 1];
                double[] r = new double[M + 1];
                for (int i = 0; i < w.Count; i++)
                {
                    // Each grid point contributes wt^2 * lw to the least-squares normal equations
                    // A b = r. The amplitude is the cosine series a(w) = sum b_p cos(pw). With the
                    // product-to-sum identity, only 2M + 1 sums S are needed instead of (M+1)^2.
                    double ww = wt[i] * wt[i] * lw[i];
                    for (int k = 0; k <= 2 * M; k++) S[k] += ww * Math.Cos(k * w[i]);
                    for (int p = 0; p <= M; p++) r[p] += ww * Math.Cos(p * w[i]) * d[i];
                }
                double[,] A = new double[M + 1, M + 1];
                for (int p = 0; p <= M; p++)
                    for (int q = 0; q <= M; q++)
                        A[p, q] = (S[Math.Abs(p - q)] + S[p + q]) / 2;
                b = Solve(A, r);
                double sum = 0;
                for (int i = 0; i < w.Count; i++)
                {
                    double a = 0;
                    for (int p = 0; p <= M; p++) a += b[p] * Math.Cos(p * w[i]);
                    // The Lawson step scales each weight by its weighted error, so the worst
                    // points gain weight and the error evens out. The 1e-12 term keeps every
                    // weight above zero.
                    lw[i] *= Math.Abs(wt[i] * (a - d[i])) + 1e-12;
                    sum += lw[i];
                }
                // Weights are renormalised to sum 1.
                for (int i = 0; i < lw.Length; i++) lw[i] /= sum;
            }
            // b_p cos(pw) splits into two taps of b_p/2 at distance p from the centre, giving a
            // symmetric, linear-phase response.
            double[] h = new double[2 * M + 1];
            h[M] = b[0];
            for (int p = 1; p <= M; p++) h[M + p] = h[M - p] = b[p] / 2;
            return h;
        }

        private static double[] Solve(double[,] A, double[] r)
        {
            int n = r.Length;
            // Works on copies, so A and r are left unchanged. DesignEigenFIRFilter_Wrapper depends
            // on this, because it solves with the same P thirty times.
            double[,] m = (double[,])A.Clone();
            double[] x = (double[])r.Clone();
            for (int c = 0; c < n; c++)
            {
                int p = c;
                // Partial pivoting: the row with the largest magnitude in column c, at or below c,
                // is swapped up.
                for (int i = c + 1; i < n; i++) if (Math.Abs(m[i, c]) > Math.Abs(m[p, c])) p = i;
                for (int j = 0; j < n; j++) { double t = m[c, j]; m[c, j] = m[p, j]; m[p, j] = t; }
                { double t = x[c]; x[c] = x[p]; x[p] = t; }
                // Pivots under 1e-300 in magnitude are replaced by 1e-300 so the divisions stay
                // finite.
                double piv = Math.Abs(m[c, c]) < 1e-300 ? 1e-300 : m[c, c];
                for (int i = c + 1; i < n; i++)
                {
                    double f = m[i, c] / piv;
                    if (f == 0) continue;
                    for (int j = c; j < n; j++) m[i, j] -= f * m[c, j];
                    x[i] -= f * x[c];
                }
            }
            // Back substitution on the upper-triangular result.
            for (int c = n - 1; c >= 0; c--)
            {
                double s = x[c];
                for (int j = c + 1; j < n; j++) s -= m[c, j] * x[j];
                x[c] = s / (Math.Abs(m[c, c]) < 1e-300 ? 1e-300 : m[c, c]);
            }
            return x;
        }

        // pass and stop bands of a shape with a transition tb (all in cycles/sample): desired amplitude and weight
        private static void Bands(FilterShape shape, double f1, double f2, double tb, double wpass, double wstop,
            out Func<double, double> desired, out Func<double, double> weight)
        {
            Func<double, bool> pass, stop;
            switch (shape)
            {
                // The transition tb lies outside the pass edges. Example LowPass with f2 = 0.2 and
                // tb = 0.05: the pass band is up to 0.2, the stop band is from 0.25, and points
                // between them get weight 0.
                case FilterShape.LowPass: pass = f => f <= f2; stop = f => f >= f2 + tb; break;
                case FilterShape.HighPass: pass = f => f >= f1; stop = f => f <= f1 - tb; break;
                case FilterShape.BANDSTOP: pass = f => f <= f1 - tb || f >= f2 + tb; stop = f => f >= f1 && f <= f2; break;
                // BandPass and any other shape use the band-pass layout.
                default: pass = f => f >= f1 && f <= f2; stop = f => f <= f1 - tb || f >= f2 + tb; break;
            }
            desired = f => pass(f) ? 1 : 0;
            // Weights 1/dp and 1/ds make errors count relative to each band's allowed ripple. With
            // dp = 0.01 and ds = 0.001, stop-band error counts ten times more.
            weight = f => pass(f) ? wpass : stop(f) ? wstop : 0;
        }

        public static FIRFilterError DesignParksMcClellanFIRFilter_Wrapper(FilterShape shape, FIRFilterPM pm_type, ref int decf, ref int len,
            int max_len, double freq1, double freq2, double tBand, double ripple_pass, double ripple_stop, double ripple_fixed, int slope_fixed,
            float[] taps, int SR)
        {
            double fs = (double)SR / Math.Max(decf, 1);
            // ripple_pass is linear and floored at 1e-4.
            double dp = Math.Max(ripple_pass, 1e-4);
            // Stop attenuation is given in dB: RIPPLE uses ripple_stop and other types use
            // ripple_fixed. For example, 60 dB gives 0.001. slope_fixed is not read.
            double ds = Math.Pow(10, -(pm_type == FIRFilterPM.RIPPLE ? ripple_stop : ripple_fixed) / 20);
            // The smallest of the estimate, max_len, the array size and 1023.
            len = Math.Min(EstimateLength(dp, ds, tBand / fs), Math.Min(Math.Min(max_len, taps.Length), EQUIRIPPLE_MAXLEN));
            // The length is made odd so Equiripple returns exactly len taps, which the copy below
            // reads.
            if (len % 2 == 0) len--;
            Func<double, double> desired, weight;
            Bands(shape, freq1 / fs, freq2 / fs, tBand / fs, 1 / dp, 1 / ds, out desired, out weight);
            double[] h = Equiripple(len, desired, weight);
            Array.Clear(taps, 0, taps.Length);
            for (int i = 0; i < len; i++) taps[i] = (float)h[i];
            return FIRFilterError.FIRFILTERERR_OK;
        }

        // interpolated FIR: a model filter stretched by Lfact, followed by an image suppressor (low and high pass)
        public static FIRFilterError DesignIFIRFilter_Wrapper(FilterShape shape, ref int decf, ref int len, int max_len,
            double freq1, double freq2, double freq1_stop, double freq2_stop, double ripple_pass, double ripple_stop,
            ref int firlen1, ref int firlen2, ref int Lfact, float[] taps, int SR)
        {
            double fs = (double)SR / Math.Max(decf, 1);
            // Only HighPass is designed as high; every other shape is designed as a low pass.
            bool bHigh = shape == FilterShape.HighPass;
            // A high pass is designed as the complementary low pass, with pass edge freq1_stop and
            // stop edge freq1, and is inverted at the end.
            double fp = (bHigh ? freq1_stop : freq2) / fs, fst = (bHigh ? freq1 : freq2_stop) / fs;
            // Guarantees a positive transition width.
            if (fst <= fp) fst = fp + 0.01;
            // L keeps the stretched stop edge fst * L at or below 0.5 and is clamped to 1..8.
            // Example: SR 48000 with edges 1000 and 1200 Hz gives fp = 0.0208 and fst = 0.025, so
            // 0.5 / 0.025 = 20, clamped to 8.
            int L = Math.Max(1, Math.Min(8, (int)Math.Floor(0.5 / fst)));
            // The pass ripple is halved because model and suppressor each get dp and their
            // pass-band errors add.
            double dp = Math.Max(ripple_pass, 1e-4) / 2, ds = Math.Pow(10, -ripple_stop / 20);
            Func<double, double> desired, weight;
            // The model is designed at L times the frequencies, so its transition is L times wider
            // and its estimated length shorter. In the example, 0.0333 instead of 0.0042.
            firlen1 = Math.Min(EstimateLength(dp, ds, (fst - fp) * L), EQUIRIPPLE_MAXLEN);
            Bands(FilterShape.LowPass, 0, fp * L, (fst - fp) * L, 1 / dp, 1 / ds, out desired, out weight);
            double[] g = Equiripple(firlen1, desired, weight);
            // Stretching creates images of the model's pass band near multiples of 1/L. The
            // suppressor must pass up to fp and stop from 1/L - fst, e.g. 0.125 - 0.025 = 0.1.
            double img = 1.0 / L - fst;
            // With L = 1 there are no images, and the suppressor is the single tap 1.
            firlen2 = L > 1 ? Math.Min(EstimateLength(dp, ds, img - fp), EQUIRIPPLE_MAXLEN) : 1;
            double[] s = L > 1 ? Equiripple(firlen2, f => f <= fp ? 1 : 0, f => f <= fp ? 1 / dp : f >= img ? 1 / ds : 0) : new double[] { 1 };
            Lfact = L;
            // The stretched model has tap i at i * L with zeros between. Convolving it with the
            // suppressor gives (firlen1 - 1)L + firlen2 taps, an odd count because both lengths
            // are odd.
            int n = (firlen1 - 1) * L + firlen2;
            double[] h = new double[n];
            for (int i = 0; i < firlen1; i++)
                for (int j = 0; j < firlen2; j++)
                    h[i * L + j] += g[i] * s[j];
            if (bHigh)
                for (int i = 0; i < n; i++) h[i] = (i == (n - 1) / 2 ? 1 : 0) - h[i];
            // Truncation keeps the first len taps.
            len = Math.Min(n, Math.Min(max_len, taps.Length));
            Array.Clear(taps, 0, taps.Length);
            for (int i = 0; i < len; i++) taps[i] = (float)h[i];
            return FIRFilterError.FIRFILTERERR_OK;
        }

        // eigenfilter low pass: minimises alpha * stop band energy + (1-alpha) * pass band deviation from DC
        public static FIRFilterError DesignEigenFIRFilter_Wrapper(FilterShape shape, ref int decf, ref int len, int max_len,
            double freq_pass, double freq_stop, double alpha, float[] taps, int SR)
        {
            double fs = (double)SR / Math.Max(decf, 1);
            // The length is clipped like the equiripple design and made odd.
            len = Math.Min(len, Math.Min(Math.Min(max_len, taps.Length), EQUIRIPPLE_MAXLEN));
            if (len % 2 == 0) len--;
            // G places 8 grid points per coefficient on 0 to pi.
            int M = (len - 1) / 2, G = 8 * (M + 1);
            double wp = 2 * Math.PI * freq_pass / fs, ws = 2 * Math.PI * freq_stop / fs;
            // stop band: sum cos(pw) cos(qw); pass band: sum (1 - cos(pw)) (1 - cos(qw)), both from sums of cos(kw)
            double[] S = new double[2 * M + 1], T = new double[2 * M + 1];
            int npass = 0;
            for (int g = 0; g <= G; g++)
            {
                double w = Math.PI * g / G;
                if (w <= wp) npass++;
                for (int k = 0; k <= 2 * M; k++)
                {
                    // Points at or above ws add to the stop sums S, and points at or below wp add
                    // to the pass sums T; points in between add to neither.
                    if (w >= ws) S[k] += Math.Cos(k * w);
                    else if (w <= wp) T[k] += Math.Cos(k * w);
                }
            }
            // The pass deviation a(w) - a(0) is -sum b_p (1 - cos pw). Expanding (1 - cos pw)(1 -
            // cos qw) gives npass - T[p] - T[q] + (T[|p-q|] + T[p+q])/2.
            double[,] P = new double[M + 1, M + 1];
            for (int p = 0; p <= M; p++)
                for (int q = 0; q <= M; q++)
                    P[p, q] = alpha * (S[Math.Abs(p - q)] + S[p + q]) / 2
                        + (1 - alpha) * (npass - T[p] - T[q] + (T[Math.Abs(p - q)] + T[p + q]) / 2);
            // A tiny diagonal term keeps P invertible.
            for (int p = 0; p <= M; p++) P[p, p] += 1e-9;
            double[] b = new double[M + 1];
            for (int p = 0; p <= M; p++) b[p] = 1;
            // Inverse power iteration: repeatedly solving P x = b and normalising drifts toward
            // the eigenvector of P's smallest eigenvalue. That vector minimises the quadratic form
            // over unit-norm b.
            for (int it = 0; it < 30; it++)
            {
                b = Solve(P, b);
                double norm = 0;
                foreach (double v in b) norm += v * v;
                norm = Math.Sqrt(norm);
                for (int p = 0; p <= M; p++) b[p] /= norm;
            }
            // dc = sum b_p = a(0). Dividing by it makes the taps sum to 1, i.e. unity DC gain.
            double dc = 0;
            foreach (double v in b) dc += v;
            double[] h = new double[len];
            h[M] = b[0] / dc;
            for (int p = 1; p <= M; p++) h[M + p] = h[M - p] = b[p] / (2 * dc);
            // High pass by spectral inversion; any other shape stays low pass.
            if (shape == FilterShape.HighPass)
                for (int i = 0; i < len; i++) h[i] = (i == M ? 1 : 0) - h[i];
            Array.Clear(taps, 0, taps.Length);
            for (int i = 0; i < len; i++) taps[i] = (float)h[i];
            return FIRFilterError.FIRFILTERERR_OK;
        }

        // a loaded impulse response (made at SR/original_decf) brought to the rate SR/decf, keeping its DC gain
        public static void DesignCustomFIRFilter_Wrapper(int original_decf, int decf, int len, ref bool bUpdate, float[] taps_dec,
            float[] taps_loaded, int SR)
        {
            // The output is cleared first. With no loaded response it stays all zero, and bUpdate
            // keeps its value.
            Array.Clear(taps_dec, 0, taps_dec.Length);
            if (taps_loaded == null) return;
            len = Math.Min(len, taps_loaded.Length);
            // r is the new rate over the old one, (SR/decf) / (SR/original_decf).
            double r = (double)Math.Max(original_decf, 1) / Math.Max(decf, 1);
            if (r >= 1)
            {
                // For a higher rate, the loaded response is sampled at i/r by linear
                // interpolation, toward 0 past its end, and divided by r so the taps' sum is kept.
                // Example r = 2: out[1] = ((t0 + t1)/2) / 2.
                for (int i = 0; i < taps_dec.Length; i++)
                {
                    double x = i / r;
                    int k = (int)x;
                    if (k >= len) break;
                    double next = k + 1 < len ? taps_loaded[k + 1] : 0;
                    taps_dec[i] = (float)((taps_loaded[k] + (x - k) * (next - taps_loaded[k])) / r);
                }
            }
            else
            {
                // For a lower rate, every q = round(1/r) consecutive taps are summed into one.
                // Example: original 1 and decf 4 give q = 4, so taps 0–3 go to out[0].
                int q = (int)Math.Round(1 / r);
                for (int i = 0; i < len; i++)
                    if (i / q < taps_dec.Length) taps_dec[i / q] += taps_loaded[i];
            }
            // bUpdate is true when the two rates differ.
            bUpdate = original_decf != decf;
        }

        // centred moving average over n points
        public static void SmoothIR_Wrapper(float[] taps, int len, int n)
        {
            // The average reads a copy, so already smoothed values are not fed back in.
            float[] src = (float[])taps.Clone();
            for (int i = 0; i < len; i++)
            {
                double sum = 0;
                int cnt = 0;
                // The span i - n/2 .. i + n/2 holds n + 1 points for even n (4 gives 5) and n
                // points for odd n. Near the ends only in-range points count, e.g. i = 0 with n =
                // 4 averages 3. Taps from len on are left unchanged.
                for (int j = i - n / 2; j <= i + n / 2; j++)
                    if (j >= 0 && j < len) { sum += src[j]; cnt++; }
                taps[i] = (float)(sum / cnt);
            }
        }

        #endregion

        #region conversions

        public static int SumVect_Wrapper(bool[] v, int n)
        {
            int sum = 0;
            // Counts the true entries among the first n.
            for (int i = 0; i < n; i++)
                if (v[i]) sum++;
            return sum;
        }

        // value of the first n hexadecimal digits
        public static int HEX2INT_Wrapper(char[] s, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++)
                v = v * 16 + Convert.ToInt32(s[i].ToString(), 16);
            return v;
        }

        // a device time stamp: seconds since 1900 (UTC, 4 bytes LE) then milliseconds (2 bytes LE)
        public static void ParseTimeStamp_Wrapper(byte[] data, int offset, NtpTimeMan t)
        {
            // The 1900 epoch is the NTP one. BitConverter reads in the machine's byte order, which
            // matches the LE layout on little-endian hosts.
            DateTime dt = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(BitConverter.ToUInt32(data, offset));
            t.year = (uint)dt.Year; t.month = (uint)dt.Month; t.day = (uint)dt.Day;
            t.hour = (uint)dt.Hour; t.min = (uint)dt.Minute; t.sec = (uint)dt.Second;
            // The millisecond field is capped at 999.
            t.mSec = (uint)Math.Min(BitConverter.ToUInt16(data, offset + 4), (ushort)999);
        }

        // a device log entry: its ID (2 bytes LE), its time stamp (6 bytes), then its data; returns the data length
        public static void ParseLogData_Wrapper(byte[] data, ref int id, ref int len_data, NtpTimeMan t)
        {
            // Needs at least 8 bytes: ID at 0, time stamp at 2, and data from 8 on. For example, a
            // 20-byte entry has 12 data bytes.
            id = BitConverter.ToUInt16(data, 0);
            ParseTimeStamp_Wrapper(data, 2, t);
            len_data = data.Length - 8;
        }

        // the removable drives, a bit per drive letter (bit 0 = A:)
        public static uint GetUSBStorageDevices_Wrapper()
        {
            uint mask = 0;
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                // A drive name starts with its letter. Only removable drives A–Z set a bit, e.g.
                // E: sets bit 4 (0x10).
                char c = char.ToUpperInvariant(d.Name[0]);
                if (d.DriveType == DriveType.Removable && c >= 'A' && c <= 'Z')
                    mask |= 1u << (c - 'A');
            }
            return mask;
        }

        // the upmixer's angle byte (full circle in 256 steps) in degrees, and its speed byte in degrees per second
        public static double ConvertUpmixerAngle_Wrapper(byte val)
        {
            // 256 steps make a full circle, so 64 gives 90 degrees and 255 gives 358.6.
            return val * 360.0 / 256.0;
        }

        public static double ConvertUpmixerSpeed_Wrapper(byte val)
        {
            // The byte is returned unchanged as degrees per second.
            return val;
        }

        #endregion
    }
}
