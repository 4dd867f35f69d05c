using System;
using System.Numerics;

namespace NorneNex.Tests
{
    // magnitude (dB) of the filters the program designs, at a frequency
    static class Response
    {
        /// <summary>
        /// This is z^-n on the unit circle, e^(-j2πfn/SR). For example, f = SR/4 and n = 1 give -j.
        /// </summary>
        static Complex Z(double f, int SR, int n) { return Complex.FromPolarCoordinates(1, -2 * Math.PI * f / SR * n); }

        // EQ bank sections [b0 b1 b2 a0 a1 a2]
        public static Complex EQ(double[] taps, int nSez, double f, int SR)
        {
            // Each section is divided by its own a0, so the taps need not be normalised.
            Complex h = 1;
            for (int s = 0; s < nSez; s++)
                h *= (taps[6 * s] + taps[6 * s + 1] * Z(f, SR, 1) + taps[6 * s + 2] * Z(f, SR, 2))
                   / (taps[6 * s + 3] + taps[6 * s + 4] * Z(f, SR, 1) + taps[6 * s + 5] * Z(f, SR, 2));
            return h;
        }

        // crossover/IIR sections [K B1 B2 A1 A2 -]
        public static Complex XO(float[] taps, double f, int SR)
        {
            Complex h = 1;
            // a0 is taken as 1 and K scales the section. The sixth tap of each section is not
            // read, and a trailing partial section is ignored.
            for (int s = 0; s + 5 < taps.Length; s += 6)
                h *= taps[s] * (1 + taps[s + 1] * Z(f, SR, 1) + taps[s + 2] * Z(f, SR, 2)) / (1 + taps[s + 3] * Z(f, SR, 1) + taps[s + 4] * Z(f, SR, 2));
            return h;
        }

        public static Complex FIR(float[] taps, double f, int SR)
        {
            Complex h = 0;
            for (int n = 0; n < taps.Length; n++) h += taps[n] * Z(f, SR, n);
            return h;
        }

        /// <summary>
        /// The floor of 1e-12 keeps a zero magnitude at -240 dB instead of negative infinity.
        /// </summary>
        public static double dB(Complex h) { return 20 * Math.Log10(Math.Max(h.Magnitude, 1e-12)); }
    }
}
