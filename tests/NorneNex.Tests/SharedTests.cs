/*
 * Tests for the shared audio library: loading of the admin file, EQ bank design, crossover bands,
 * FIR design and copying of firmware info. Most tests fill parameter objects, call a design
 * routine on Utility (or a Copy method that designs), then evaluate the resulting taps with
 * Response at chosen frequencies and compare dB values. The Band and Fir helpers fix the common
 * design values so each test varies only shape, prototype, slope or design method. The admin test
 * writes a real folder beside the entry assembly and removes it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CommonDefLibrary;
using Shared;
using Xunit;

namespace NorneNex.Tests
{
    public class SharedTests
    {
        /// <summary>
        /// Every design and every response probe uses this rate, so the expected dB figures hold
        /// only at 48 kHz.
        /// </summary>
        const int SR = 48000;

        [Fact]
        public void AdminFileWithoutTheEngineersKeyIsRefused()
        {
            // The folder is removed in the finally block even when an assertion fails, so a
            // leftover file cannot affect later runs.
            string admin = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Admin");
            Directory.CreateDirectory(admin);
            // The file sets CheckPercept to 1 but carries no usable key, so both asserts together
            // show the whole file is rejected, not just the key.
            File.WriteAllText(Path.Combine(admin, "NUCore_admin.info"),
                "<NUCoreAdmin><MyKey val=\"\" /><AdminFlag CheckPercept=\"1\" /></NUCoreAdmin>");
            try
            {
                AdminSettingsManager settings = new AdminSettingsManager();
                Assert.False(settings.IsLoaded);
                Assert.False(settings.CheckPercept);
            }
            finally { Directory.Delete(admin, true); }
        }

        [Theory]
        [InlineData(EQFilterType.PARAMETRIC, 1000, 6, 1, 1000, 6.0)]
        [InlineData(EQFilterType.LOWSHELF, 200, -6, 0.707, 20, -6.0)]
        [InlineData(EQFilterType.HIGHSHELF, 5000, 6, 0.707, 20000, 6.0)]
        [InlineData(EQFilterType.LOWPASS, 1000, 0, 0.707, 1000, -3.01)]
        [InlineData(EQFilterType.HIPASS6, 100, 0, 0.707, 100, -3.01)]
        [InlineData(EQFilterType.BP, 2000, 0, 2, 2000, 0.0)]
        [InlineData(EQFilterType.ALLPASS, 2000, 0, 1, 700, 0.0)]
        public void EqBankHasTheResponseOfItsFilters(EQFilterType type, float freq, float gain, float Q, double at, double expected_dB)
        {
            EQChannelParams eq = new EQChannelParams(SR, EQType.PEQ10);
            eq.peq10[0] = new PEQFilterParams(true, type, freq) { gain = gain, Q = Q };

            Utility.DesignEqBank(EQType.PEQ10, eq, SR);

            // The count shows the full PEQ10 cascade is built and probed, not only band 0.
            Assert.Equal(CommonDef.NUMBAND_PEQ10, eq.nSez);
            Assert.Equal(expected_dB, Response.dB(Response.EQ(eq.taps, eq.nSez, at, SR)), 1);
        }

        [Fact]
        public void NotchAndGraphicBandsCutAndBoostAtTheirFrequency()
        {
            EQChannelParams eq = new EQChannelParams(SR, EQType.PEQ10);
            eq.peq10[0] = new PEQFilterParams(true, EQFilterType.NOTCH, 3000) { Q = 4 };
            Utility.DesignEqBank(EQType.PEQ10, eq, SR);
            // At its centre the notch is a deep null below -60 dB rather than a finite cut.
            Assert.True(Response.dB(Response.EQ(eq.taps, eq.nSez, 3000, SR)) < -60);

            eq.geq30[12].gain = 6;
            // Redesigning the same object as GEQ replaces taps and nSez with the graphic bank, so
            // the PEQ notch no longer counts.
            Utility.DesignEqBank(EQType.GEQ, eq, SR);
            Assert.Equal(6.0, Response.dB(Response.EQ(eq.taps, eq.nSez, Defines.freqC[12], SR)), 1);
            // Band 2 lies far from band 12, so the 6 dB boost must not leak there.
            Assert.Equal(0.0, Response.dB(Response.EQ(eq.taps, eq.nSez, Defines.freqC[2], SR)), 1);
        }

        static XOVERBandParams Band(FilterShape shape, XoverProt prot, FilterSlope slope, bool phase_inv = false)
        {
            XOVERBandParams band = new XOVERBandParams();
            // Copying with the sample rate is what fills taps and nSez; both edges sit at 1000 Hz
            // so each shape crosses there.
            band.Copy(new XOVERBandParams { shape = shape, freq1 = 1000, freq2 = 1000, prot1 = prot, prot2 = prot, slope1 = slope, slope2 = slope, phase_inv = phase_inv }, SR);
            return band;
        }

        [Fact]
        public void LinkwitzRileyBandsSumFlatAndButterworthIsDownThreeDecibels()
        {
            XOVERBandParams low = Band(FilterShape.LowPass, XoverProt.XOVER_PROT_LR, FilterSlope._24dBoct);
            XOVERBandParams high = Band(FilterShape.HighPass, XoverProt.XOVER_PROT_LR, FilterSlope._24dBoct);
            Assert.Equal(2, low.nSez);
            foreach (double f in new[] { 50.0, 500, 1000, 2000, 15000 })
                Assert.Equal(0.0, Response.dB(Response.XO(low.taps, f, SR) + Response.XO(high.taps, f, SR)), 1);
            Assert.Equal(-6.02, Response.dB(Response.XO(low.taps, 1000, SR)), 1);

            XOVERBandParams bw = Band(FilterShape.LowPass, XoverProt.XOVER_PROT_BW, FilterSlope._18dBoct);
            Assert.Equal(2, bw.nSez);
            Assert.Equal(-3.01, Response.dB(Response.XO(bw.taps, 1000, SR)), 1);
            // 8000 Hz is three octaves above cutoff: 3 × 18 = 54 dB down.
            Assert.True(Response.dB(Response.XO(bw.taps, 8000, SR)) < -54);

            XOVERBandParams inverted = Band(FilterShape.BandPass, XoverProt.XOVER_PROT_BW, FilterSlope._12dBoct, true);
            // phase_inv flips the sign, giving a negative real part at the band centre.
            Assert.True(Response.XO(inverted.taps, 1000, SR).Real < 0);
        }

        static FIRChannelParams Fir(FIRFilterDesign method, FilterShape shape)
        {
            FIRChannelParams fir = new FIRChannelParams(0, SR);
            fir.system.method = method;
            fir.system.shape = shape;
            fir.system.freq1 = 1000;
            fir.system.freq2 = 2000;
            fir.system.freq1_stop = 500;
            fir.system.freq2_stop = 3000;
            fir.system.tBand = 1000;
            fir.system.len = FIRFilterLen._256;
            Utility.DesignFIRFilter(fir, SR);
            return fir;
        }

        [Fact]
        public void FirDesignsPassTheirBandAndStopTheRest()
        {
            FIRChannelParams win = Fir(FIRFilterDesign.FIRFILTDESIGN_WINDOWING, FilterShape.BandPass);
            // 1500 Hz is mid-passband; precision 0 compares whole decibels.
            Assert.Equal(0.0, Response.dB(Response.FIR(win.system.taps_dec, 1500, SR)), 0);
            Assert.True(Response.dB(Response.FIR(win.system.taps_dec, 6000, SR)) < -40);

            FIRChannelParams pm = Fir(FIRFilterDesign.FIRFILTDESIGN_PARKSMC, FilterShape.LowPass);
            Assert.Equal(FIRFilterError.FIRFILTERERR_OK, pm.system.error);
            Assert.True(pm.system.len_accurate > 1 && pm.system.len_accurate % 2 == 1);
            foreach (double f in new[] { 100.0, 1000, 1900 })
                Assert.InRange(Response.dB(Response.FIR(pm.system.taps_dec, f, SR)), -0.2, 0.2);
            foreach (double f in new[] { 3100.0, 5000, 20000 })
                Assert.True(Response.dB(Response.FIR(pm.system.taps_dec, f, SR)) < -55);

            FIRChannelParams ifir = Fir(FIRFilterDesign.FIRFILTDESIGN_IFIR, FilterShape.LowPass);
            Assert.True(ifir.system.IFIR_Lfact > 1);
            // IFIR results are checked in custom.taps_dec, not in system.
            Assert.InRange(Response.dB(Response.FIR(ifir.custom.taps_dec, 1000, SR)), -0.5, 0.5);
            Assert.True(Response.dB(Response.FIR(ifir.custom.taps_dec, 6000, SR)) < -50);

            FIRChannelParams eigen = Fir(FIRFilterDesign.FIRFILTDESIGN_EIGEN, FilterShape.LowPass);
            // The eigenfilter gain is normalised to 0 dB at DC to three decimals.
            Assert.Equal(0.0, Response.dB(Response.FIR(eigen.system.taps_dec, 0, SR)), 3);
            Assert.True(Response.dB(Response.FIR(eigen.system.taps_dec, 8000, SR)) < -40);
        }

        [Fact]
        public void CopiedFirmwareInfoKeepsItsOwnTargets()
        {
            FirmwareInfo src = new FirmwareInfo();
            src.target[0].rev = 1139;
            FirmwareInfo copy = new FirmwareInfo();
            copy.Copy(src);
            copy.target[0].rev = 1140;
            // Copy must duplicate the target array; shared targets would make src read 1140.
            Assert.Equal(1139u, src.target[0].rev);
        }
    }
}
