/*
 * Holds one channel's equaliser state: a graphic bank, two parametric banks, a phase bank, a
 * speaker frequency and Q, and a taps buffer with a section count. The constructor builds every
 * bank with default bands and then passes the object, the sample rate and the EQ type to
 * Utility.DesignEqBank. Copy follows the same path, copying only the banks that the chosen type
 * selects before making the same call again. SetLimits forwards to each band in all four banks.
 */
using System;
using CommonDefLibrary;

namespace Shared
{
    [Serializable]
    public class EQChannelParams
    {
        public EQType curr_eq;
        public GEQFilterParams[] geq30;
        public PEQFilterParams[] peq5;
        public PEQFilterParams[] peq10;
        public PhaseEQParams[] pheq;
        public bool bEnable_peq10_v15b;
        public bool bEnable_pheq_v15b;
        public float speaker_freq;
        public float speaker_q;

        public double[] taps;
        public int nSez;
        public bool bFlat;
        public float[] gain_restore;

        public EQChannelParams(int SR, EQType eqtype)
        {
            // taps holds six values per graphic band. Both the constructor and Copy allocate it
            // anew before DesignEqBank is called.
            taps = new double[CommonDef.NUMBAND_GEQ30 * 6];
            nSez = 0;
            bFlat = false;
            curr_eq = eqtype;
            gain_restore = new float[CommonDef.NUMBAND_GEQ30];
            bEnable_peq10_v15b = true;
            bEnable_pheq_v15b = true;
            speaker_freq = 50;
            speaker_q = 2.0f;
            float[] bndfreqPEQ5 = { 50, 100, 278.2f, 774.3f, 2154.4f, 5994.8f, 16681.0f };
            float[] bndfreqPEQ10 = { 31.25f, 62.5f, 125, 250, 500, 1000, 2000, 4000, 8000, 16000 };

            geq30 = new GEQFilterParams[CommonDef.NUMBAND_GEQ30];
            for (int i = 0; i < CommonDef.NUMBAND_GEQ30; i++)
            {
                geq30[i] = new GEQFilterParams();
            }
            peq5 = new PEQFilterParams[CommonDef.NUMBAND_PEQ5];
            for (int i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
            {
                // Only band 1 starts enabled. Band 0 is a low-pass and the last band a high-pass,
                // with the peaking type in between, and each band takes its entry of bndfreqPEQ5.
                bool b_enable = (i == 1);
                EQFilterType type = EQFilterType.PK;
                if (i == 0)
                {
                    type = EQFilterType.LPF;
                }
                else if (i == CommonDef.NUMBAND_PEQ5 - 1)
                {
                    type = EQFilterType.HPF;
                }
                peq5[i] = new PEQFilterParams(b_enable, type, bndfreqPEQ5[i]);
            }
            peq10 = new PEQFilterParams[CommonDef.NUMBAND_PEQ10];
            for (int i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
            {
                bool b_enable = (i == 0) ? true : false;
                EQFilterType type = EQFilterType.PK;
                peq10[i] = new PEQFilterParams(b_enable, type, bndfreqPEQ10[i]);
            }
            pheq = new PhaseEQParams[CommonDef.NUMBAND_PhEQ];
            for (int i = 0; i < CommonDef.NUMBAND_PhEQ; i++)
            {
                bool b_enable = (i == 0) ? true : false;
                // Phase bands take their frequency one entry further along bndfreqPEQ5, so phase
                // band 0 starts at 100 rather than 50.
                pheq[i] = new PhaseEQParams(b_enable, bndfreqPEQ5[i + 1]);
            }
            Utility.DesignEqBank(eqtype, this, SR);
        }

        public void SetLimits()
        {
            for (int b = 0; b < CommonDef.NUMBAND_GEQ30; b++)
            {
                geq30[b].SetLimits();
            }
            for (int b = 0; b < CommonDef.NUMBAND_PEQ5; b++)
            {
                peq5[b].SetLimits();
            }
            for (int b = 0; b < CommonDef.NUMBAND_PEQ10; b++)
            {
                peq10[b].SetLimits();
            }
            for (int b = 0; b < CommonDef.NUMBAND_PhEQ; b++)
            {
                pheq[b].SetLimits();
            }
        }
        /// <summary>
        /// curr_eq is not assigned and the band arrays are not replaced. Bands are copied in place
        /// through their own Copy, so both objects must already hold full arrays.
        /// </summary>
        public void Copy(EQChannelParams src, int SR, EQType eqtype)
        {
            taps = new double[CommonDef.NUMBAND_GEQ30 * 6];
            nSez = src.nSez;
            bFlat = src.bFlat;
            Array.Copy(src.gain_restore, gain_restore, CommonDef.NUMBAND_GEQ30);
            bEnable_peq10_v15b = src.bEnable_peq10_v15b;
            bEnable_pheq_v15b = src.bEnable_pheq_v15b;
            speaker_freq = src.speaker_freq;
            speaker_q = src.speaker_q;
            // EQType.NONE copies every bank. PEQ10_LP2 and PEQ10_LC copy both peq10 and pheq, so
            // PEQ10_LC, for example, leaves geq30 and peq5 as they were.
            if (eqtype == EQType.GEQ30 || eqtype == EQType.NONE)
            {
                for (int b = 0; b < CommonDef.NUMBAND_GEQ30; b++)
                {
                    geq30[b].Copy(src.geq30[b]);
                }
            }
            if (eqtype == EQType.PEQ5 || eqtype == EQType.NONE)
            {
                for (int b = 0; b < CommonDef.NUMBAND_PEQ5; b++)
                {
                    peq5[b].Copy(src.peq5[b]);
                }
            }
            if (eqtype == EQType.PEQ10 || eqtype == EQType.PEQ10_LP2 || eqtype == EQType.PEQ10_LC || eqtype == EQType.NONE)
            {
                for (int b = 0; b < CommonDef.NUMBAND_PEQ10; b++)
                {
                    peq10[b].Copy(src.peq10[b]);
                }
            }
            if (eqtype == EQType.PhEQ || eqtype == EQType.PEQ10_LP2 || eqtype == EQType.PEQ10_LC || eqtype == EQType.NONE)
            {
                for (int b = 0; b < CommonDef.NUMBAND_PhEQ; b++)
                {
                    pheq[b].Copy(src.pheq[b]);
                }
            }
            Utility.DesignEqBank(eqtype, this, SR);
        }
    }
}
