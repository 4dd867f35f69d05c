/*
 * Holds perception-correction settings: an IR number, four 45-value EQ curves for front left,
 * front right, centre and sub, gain and frequency limits, per-channel FIR coefficient arrays and
 * post-filter settings. The constructor sizes the arrays, then calls LoadPreset. LoadPreset fills
 * the front-left curve for the chosen preset and copies it over the other three curves, so all
 * four curves are identical after each preset load.
 */
using CommonDefLibrary;
using System;

namespace Shared
{
    /// <summary>
    /// 傳送和保存在.fwp檔案中的參數集合結構
    /// </summary>
    public class PerceptParams
    {
        /// <summary>
        /// 要載入的IR編號
        /// </summary>
        public int irnum;
        /// <summary>
        /// 前左聲道EQ頻響參數
        /// </summary>
        public double[] eqcurve_frontleft;
        /// <summary>
        /// 前右聲道EQ頻響參數
        /// </summary>
        public double[] eqcurve_frontright;
        /// <summary>
        /// 中置聲道EQ頻響參數
        /// </summary>
        public double[] eqcurve_central;
        /// <summary>
        /// 重低頻聲道EQ頻響參數
        /// </summary>
        public double[] eqcurve_sub;
        /// <summary>
        /// 最大增益增幅
        /// </summary>
        public int gainmax;

        /// <summary>
        /// 幅度補償 低頻下限頻率(in Hz)
        /// </summary>
        public int mod_freq_low;
        /// <summary>
        /// 幅度補償 高頻上限頻率(in Hz)
        /// </summary>
        public int mod_freq_high;
        /// <summary>
        /// 群延遲補償 低頻下限頻率(in Hz)
        /// </summary>
        public int phase_freq_low;
        /// <summary>
        /// 群延遲補償 高頻上限頻率(in Hz)
        /// </summary>
        public int phase_freq_high;
        /// <summary>
        /// 人耳響度補償修正FIR濾波器的係數
        /// </summary>
        public double[][] FIR;
        /// <summary>
        /// 濾波器類型
        /// </summary>
        public FilterShape postfiltering_shape;
        /// <summary>
        /// 起點頻率
        /// </summary>
        public double postfiltering_freq_low;
        /// <summary>
        /// 終點頻率
        /// </summary>
        public double postfiltering_freq_high;
        /// <summary>
        /// 濾波增益
        /// </summary>
        public double postfiltering_gain;

        /// <summary>
        /// 初始化時指定要用到FIR的聲道數量nSide，以及FIR係數長度percept_firlen
        /// </summary>
        /// <param name="nSide"></param>
        /// <param name="percept_firlen"></param>
        public PerceptParams(int nSide, int percept_firlen)
        {
            // irnum starts at 1. The modification range defaults to 50 Hz to 16 kHz, and the phase
            // range is taken from it.
            irnum = 1;
            mod_freq_low = 50;
            mod_freq_high = 16000;
            phase_freq_low = mod_freq_low;
            phase_freq_high = mod_freq_high;
            // This gainmax of 10 is overwritten by the LoadPreset call below, which sets 6 for
            // preset A, so a fresh instance ends up with 6.
            gainmax = 10;
            // Every curve has 45 entries. LoadPreset copies the full front-left length into the
            // other three curves, so all four must keep the same length.
            eqcurve_frontleft = new double[45];
            eqcurve_frontright = new double[45];
            eqcurve_central = new double[45];
            eqcurve_sub = new double[45];
            
            // FIR is a jagged array of nSide channels, each percept_firlen values long and
            // zero-filled. An nSide of 0 gives an empty outer array.
            FIR = new double[nSide][];
            for (int ch = 0; ch < nSide; ch++)
            {
                FIR[ch] = new double[percept_firlen];
            }

            // Preset A is applied before the post-filter fields are set. The post-filter range
            // then takes the final mod_freq values, 50 and 16000, and the shape starts as
            // Undefined.
            LoadPreset(PerceptPreset.A);
            postfiltering_shape = FilterShape.Undefined;
            postfiltering_freq_low = mod_freq_low;
            postfiltering_freq_high = mod_freq_high;
            postfiltering_gain = 0.0;
        }
        /// <summary>
        /// 套用指定的預設
        /// </summary>
        /// <param name="pr">使用者選定的預設名稱</param>
        public void LoadPreset(PerceptPreset pr)
        {
            // Preset A zeroes all 45 front-left entries.
            if (pr == PerceptPreset.A)
            {
                gainmax = 6;
                Array.Clear(eqcurve_frontleft, 0, 45);
            }
            else if (pr == PerceptPreset.B)
            {
                // Presets B and C write only entries 0 to 38, so entries 39 to 44 keep whatever
                // they held before, for example zero on a fresh instance.
                gainmax = 6;
                // 預設主控揚聲器頻響特徵
                eqcurve_frontleft[0] = 0;
                eqcurve_frontleft[1] = 0;
                eqcurve_frontleft[2] = 0;
                eqcurve_frontleft[3] = 293;
                eqcurve_frontleft[4] = 7.69;
                eqcurve_frontleft[5] = 1.1;
                eqcurve_frontleft[6] = 503;
                eqcurve_frontleft[7] = 4.21;
                eqcurve_frontleft[8] = 1.5;
                eqcurve_frontleft[9] = 767.8;
                eqcurve_frontleft[10] = 3.17;
                eqcurve_frontleft[11] = 2;
                eqcurve_frontleft[12] = 0;
                eqcurve_frontleft[13] = 0;
                eqcurve_frontleft[14] = 0;
                eqcurve_frontleft[15] = 0;
                eqcurve_frontleft[16] = 0;
                eqcurve_frontleft[17] = 0;
                eqcurve_frontleft[18] = 0;
                eqcurve_frontleft[19] = 0;
                eqcurve_frontleft[20] = 0;
                eqcurve_frontleft[21] = 0;
                eqcurve_frontleft[22] = 0;
                eqcurve_frontleft[23] = 0;
                eqcurve_frontleft[24] = 0;
                eqcurve_frontleft[25] = 0;
                eqcurve_frontleft[26] = 0;
                eqcurve_frontleft[27] = 0;
                eqcurve_frontleft[28] = 0;
                eqcurve_frontleft[29] = 0;
                eqcurve_frontleft[30] = 0;
                eqcurve_frontleft[31] = 0;
                eqcurve_frontleft[32] = 0;
                eqcurve_frontleft[33] = 0;
                eqcurve_frontleft[34] = 0;
                eqcurve_frontleft[35] = 0;
                eqcurve_frontleft[36] = 0;
                eqcurve_frontleft[37] = 0;
                eqcurve_frontleft[38] = 0;
            }
            else if (pr == PerceptPreset.C)
            {
                // Preset C writes the same values as B in entries 0 to 11, and adds nonzero values
                // in entries 12 to 14 and 36 to 37.
                gainmax = 6;
                // 預設主控揚聲器頻響特徵
                eqcurve_frontleft[0] = 0;
                eqcurve_frontleft[1] = 0;
                eqcurve_frontleft[2] = 0;
                eqcurve_frontleft[3] = 293;
                eqcurve_frontleft[4] = 7.69;
                eqcurve_frontleft[5] = 1.1;
                eqcurve_frontleft[6] = 503;
                eqcurve_frontleft[7] = 4.21;
                eqcurve_frontleft[8] = 1.5;
                eqcurve_frontleft[9] = 767.8;
                eqcurve_frontleft[10] = 3.17;
                eqcurve_frontleft[11] = 2;
                eqcurve_frontleft[12] = 45.7;
                eqcurve_frontleft[13] = -5.65;
                eqcurve_frontleft[14] = 3;
                eqcurve_frontleft[15] = 0;
                eqcurve_frontleft[16] = 0;
                eqcurve_frontleft[17] = 0;
                eqcurve_frontleft[18] = 0;
                eqcurve_frontleft[19] = 0;
                eqcurve_frontleft[20] = 0;
                eqcurve_frontleft[21] = 0;
                eqcurve_frontleft[22] = 0;
                eqcurve_frontleft[23] = 0;
                eqcurve_frontleft[24] = 0;
                eqcurve_frontleft[25] = 0;
                eqcurve_frontleft[26] = 0;
                eqcurve_frontleft[27] = 0;
                eqcurve_frontleft[28] = 0;
                eqcurve_frontleft[29] = 0;
                eqcurve_frontleft[30] = 0;
                eqcurve_frontleft[31] = 0;
                eqcurve_frontleft[32] = 0;
                eqcurve_frontleft[33] = 0;
                eqcurve_frontleft[34] = 0;
                eqcurve_frontleft[35] = 0;
                eqcurve_frontleft[36] = 19500;
                eqcurve_frontleft[37] = -12;
                eqcurve_frontleft[38] = 0;
            }

            // 左右聲道模擬基本上依然完全一致
            Array.Copy(eqcurve_frontleft, eqcurve_frontright, eqcurve_frontleft.Length);
            // 中置和重低頻先隨主聲道設定
            Array.Copy(eqcurve_frontleft, eqcurve_central, eqcurve_frontleft.Length);
            // A preset value other than A, B or C leaves gainmax and front left unchanged but
            // still reaches these copies. Each LoadPreset call overwrites any separate edits to
            // front right, centre and sub with the front-left curve.
            Array.Copy(eqcurve_frontleft, eqcurve_sub, eqcurve_frontleft.Length);
        }
    }
}
