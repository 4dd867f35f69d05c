/*
 * Keeps the crossover settings of a DSP block. For each live memory slot it holds one
 * XOVERChannelParams per crossover channel: per-band filter parameters, input mixer routing and
 * band-to-output routing. It can also hold a second store of per-channel presets that external
 * hardware selectors pick from. The set-default, copy and load methods rewrite an in-memory
 * channel, mark adjacent bands that meet at one frequency as linked and, when asked, push each
 * routed band to the device with an OUTMOD_SET_XOVER command. The same state goes to XML and to a
 * revision-gated binary layout whose field order must match between the save and load methods. The
 * hardware preset store exists only after InitHWPreset, and SetDefaultHWPreset, CopyHWPreset and
 * the per-slot LoadHWPreset assume it does.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using DSPComponent;
using CommonDefLibrary;

namespace veltaVik.DataBlocks
{
    public class XoverFilterParams : GenericBlockParams
    {
        /// <summary>
        /// One live memory slot: an array with one XOVERChannelParams per crossover channel, each
        /// built at the given sample rate with no existing maps passed in.
        /// </summary>
        class XOVERPresetParams
        {
            public XOVERChannelParams[] channel;

            public XOVERPresetParams(int num_xo, int num_modin, int num_modout, int SR)
            {
                channel = new XOVERChannelParams[num_xo];
                for (int ii = 0; ii < num_xo; ii++)
                    channel[ii] = new XOVERChannelParams(SR, num_modin, num_modout, null, null, true);
            }
        }

        /// <summary>
        /// Hardware preset store: for each crossover channel, the presets reachable through the
        /// external selectors, plus which of the eight selector bits that channel responds to.
        /// </summary>
        class XOVERHWPresetParams
        {
            public XOVERChannelParams[][] channel;
            public bool[][] preset_used;

            public XOVERHWPresetParams(int num_xo, int num_modin, int num_modout, byte[] prmask, ExternalHWControl hwctrl, int SR)
            {
                channel = new XOVERChannelParams[num_xo][];
                preset_used = new bool[num_xo][];
                for (int ii = 0; ii < num_xo; ii++)
                {
                    // Only channels that have a mask byte get entries; at or beyond prmask.Length
                    // both channel[ii] and preset_used[ii] stay null. A zero byte gives an
                    // all-false preset_used[ii] and leaves channel[ii] null.
                    if (ii < prmask.Length)
                    {
                        preset_used[ii] = new bool[8];
                        int? hwpr = null;
                        for (int k = 0; k < 8; k++)
                        {
                            // Bit k of the channel's mask byte says whether selector k affects
                            // this channel.
                            bool u_flag = (prmask[ii] >> k & 1) == 1;
                            preset_used[ii][k] = u_flag;
                            if (u_flag)
                            {
                                // The preset count is the product of the position counts of every
                                // used selector, so every combination of positions gets its own
                                // slot. Example: mask 0b00000101 with num_pos[0]=2 and
                                // num_pos[2]=3 gives hwpr=1*2*3=6.
                                if (hwpr == null)
                                    hwpr = 1;
                                hwpr *= hwctrl.num_pos[k];
                            }
                        }
                        if (hwpr != null)
                        {
                            channel[ii] = new XOVERChannelParams[(int)hwpr];
                            for (int k = 0; k < (int)hwpr; k++)
                                channel[ii][k] = new XOVERChannelParams(SR, num_modin, num_modout, null, null, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Live memory slots indexed by lv, each with NumMod channels; SetDefaultParams(lv, ...)
        /// replaces a slot wholesale.
        /// </summary>
        XOVERPresetParams[]     live;
        /// <summary>
        /// Null until InitHWPreset builds it; its channel array then has NumMod entries, because
        /// NumMod is passed as the channel count.
        /// </summary>
        XOVERHWPresetParams  hwpreset;

        public XoverFilterParams(NUCoreApp obj, DeviceParams dev, CommonDefLibrary.ApplicationTab _my_tab, int _dir) : base(obj, dev, _my_tab, _dir)
        {
            linkman.IsEnabled = false;
            // The crossover channel count follows the input module count when IsFWHEDD is set and
            // the output module count otherwise; every per-channel bound check below compares
            // against NumMod.
            if (device.IsFWHEDD)
                NumMod = device.NumModIn;
            else
                NumMod = device.NumModOut;

            hwpreset = null;
            live = new XOVERPresetParams[NumLive];
            for (int ii = 0; ii < NumLive; ii++)
            {
                // Each slot gets default parameters without any device traffic, then the diagonal
                // input routing.
                SetDefaultParams(ii, false);
                InitAllXoverMaps(ii);
            }
        }
        void InitAllXoverMaps(int lv)
        {
            // IO084 firmware gets no default routing; its input maps stay as the channel
            // constructor built them.
            if (device.FWType == CommonDefLibrary.FWType.IO084)
                return;
            if (live[lv].channel.Length == 0)
                return;
            // Routes input ii to channel ii only along the diagonal, bounded by the smaller of
            // channel count and input count. For example, 4 channels and 8 inputs enable input 0
            // on channel 0 through input 3 on channel 3.
            int minMax = Math.Min(live[lv].channel.Length, live[lv].channel[0].in_map.input.Length);
            for (int ii = 0; ii < minMax; ii++)
                live[lv].channel[ii].in_map.input[ii] = true;
        }
        /// <summary>
        /// Both steps are needed because SetDefaultParams(lv, false) rebuilds the slot without
        /// passing the old maps; without the second call the diagonal routing would be lost.
        /// </summary>
        public void ResetAllXoverMaps(int lv)
        {
            SetDefaultParams(lv, false);
            InitAllXoverMaps(lv);
        }
        public override bool GetBypass(int lv, int ch)
        {
            // Out-of-range slots or channels report bypassed instead of indexing past the arrays.
            if (lv >= NumLive) return true;
            if (ch >= NumMod) return true;
            // A channel whose output flags sum to zero through the wrapper has no band routed
            // anywhere, so it counts as bypassed whatever the base class says.
            int sum = DSPWrapper.SumVect_Wrapper(live[lv].channel[ch].out_map.output, live[lv].channel[ch].out_map.output.Length);
            if (sum == 0)
                return true;
            return base.GetBypass(lv, ch);
        }
        /// <summary>
        /// Reverse lookup from a physical output channel to the crossover channel and band feeding
        /// it. It scans channels and then bands in ascending order and stops at the first match,
        /// leaving both results at -1 when nothing matches. Unrouted bands hold negative entries,
        /// so a negative out_ch matches the first unrouted band.
        /// </summary>
        public void GetXoOutChBand(int lv, int out_ch, ref int xo_ch, ref int xo_band)
        {
            xo_ch = -1;
            xo_band = -1;

            for (int ii = 0; ii < NumMod; ii++)
            {
                for (int jj = 0; jj < live[lv].channel[ii].out_map.band_outch.Length; jj++)
                {
                    if (live[lv].channel[ii].out_map.band_outch[jj] == out_ch)
                    {
                        xo_ch = ii;
                        xo_band = jj;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Reports the lowest-numbered channel whose input map enables in_ch, or -1; when several
        /// channels share one input only the first is returned.
        /// </summary>
        public void GetXoInChBand(int lv, int in_ch, ref int inmod_ch)
        {
            inmod_ch = -1;
            for (int ii = 0; ii < NumMod; ii++)
            {
                if (live[lv].channel[ii].in_map.input[in_ch])
                {
                    inmod_ch = ii;
                    return;
                }
            }
        }
        /// <summary>
        /// Returns the slot's own map object, so changes made by the caller alter live state
        /// directly; null for an out-of-range slot or channel.
        /// </summary>
        public MixerMap GetInMap(int lv, int ch)
        {
            if (lv >= NumLive) return null;
            if (ch >= NumMod) return null;
            if (ch < 0) return null;
            return live[lv].channel[ch].in_map;
        }
        /// <summary>
        /// Like GetInMap, the returned object is the live output map itself, not a copy.
        /// </summary>
        public Shared.XoverMap GetOutMap(int lv, int ch)
        {
            if (lv >= NumLive) return null;
            if (ch >= NumMod) return null;
            if (ch < 0) return null;
            return live[lv].channel[ch].out_map;
        }
        /// <summary>
        /// Returns the live channel object; it is the kind of value CopyParams and LoadParams
        /// expect as their source p.
        /// </summary>
        public override object GetParams(int lv, int ch)
        {
            if (lv >= NumLive) return null;
            if (ch >= NumMod) return null;
            if (ch < 0) return null;
            return live[lv].channel[ch];
        }
        /// <summary>
        /// Replaces the whole slot with a fresh one of NumMod channels and drops the old maps;
        /// routing must then be restored through InitAllXoverMaps, as ResetAllXoverMaps does.
        /// </summary>
        public override void SetDefaultParams(int lv, bool bSendDSP)
        {
            if (lv >= NumLive) return;
            live[lv] = new XOVERPresetParams(NumMod, device.NumModIn, device.NumModOut, device.GetSampleRate(FSSRGet.CURRENT));

            // With device traffic requested, each channel is rebuilt again through the per-channel
            // overload, which keeps the new maps and sends every routed band.
            if (bSendDSP)
            {
                for (int ii = 0; ii < NumMod; ii++)
                    SetDefaultParams(lv, ii, bSendDSP);
            }
        }
        public override void SetDefaultParams(int lv, int ch, bool bSendDSP)
        {
            if (lv >= NumLive) return;
            if (ch >= NumMod) return;

            // The replacement channel is built around the channel's current in_map and out_map, so
            // band parameters return to defaults while routing survives.
            live[lv].channel[ch] = new XOVERChannelParams(device.GetSampleRate(FSSRGet.CURRENT), device.NumModIn, device.NumModOut, live[lv].channel[ch].in_map, live[lv].channel[ch].out_map, true);

            // One command goes out per band that has an output channel; the payload is the band
            // index followed by the band's parameter object, and bands with a negative output
            // channel are skipped.
            if (bSendDSP)
            {
                int num = live[lv].channel[ch].out_map.band_outch.Length;
                for (int ii = 0; ii < num; ii++)
                {
                    int ch_out = live[lv].channel[ch].out_map.band_outch[ii];
                    if (ch_out < 0)
                        continue;
                    object[] pArrayData = new object[] { ii, live[lv].channel[ch].bands[ii] };
                    nucore.DSPSendCommand(device.ID, false, DevOpcode.OUTMOD_SET_XOVER, lv, ch, ch_out, pArrayData, null);
                }
            }
        }
        /// <summary>
        /// lParam must hold a boxed bool or the cast throws; that one value drives both boolean
        /// arguments of Copy. Unlike LoadParams, this method neither runs SetLimits nor rebuilds
        /// xolink flags.
        /// </summary>
        public override void CopyParams(int dstlv, int dstch, object lParam, object p, bool bSendDSP)
        {
            if (p == null) return;
            bool bXover = (bool)lParam;
            live[dstlv].channel[dstch].Copy(p as XOVERChannelParams, bXover, bXover, -1, device.GetSampleRate(FSSRGet.CURRENT));

            // The in-memory copy always happens; device commands go out only when IsActiveIfLight
            // reports the destination channel active for this block's tab.
            if (bSendDSP && device.IsActiveIfLight(my_tab, dstch))
            {
                int num = live[dstlv].channel[dstch].out_map.band_outch.Length;
                for (int ii = 0; ii < num; ii++)
                {
                    int ch_out = live[dstlv].channel[dstch].out_map.band_outch[ii];
                    if (ch_out < 0)
                        continue;
                    object[] pArrayData = new object[] { ii, live[dstlv].channel[dstch].bands[ii] };
                    nucore.DSPSendCommand(device.ID, false, DevOpcode.OUTMOD_SET_XOVER, dstlv, dstch, ch_out, pArrayData, null);
                }
            }
        }
        /// <summary>
        /// The binary loader calls this with wParam -1 and bSendDSP false, after parsing a channel
        /// into a scratch object.
        /// </summary>
        public override void LoadParams(int lv, int ch, int wParam, object p, bool bSendDSP)
        {
            if (p == null) return;
            if (lv >= NumLive) return;
            if (ch >= NumMod) return;
            bool bShared = false;
            // Band 0 counts as defined when both of its frequencies are positive, and that choice
            // becomes the first boolean passed to Copy.
            if ((p as XOVERChannelParams).bands[0].freq1 > 0.0 && (p as XOVERChannelParams).bands[0].freq2 > 0.0)
                bShared = true;             // se le bande sono definite muovo come shared.

            (p as XOVERChannelParams).SetLimits();
            live[lv].channel[ch].Copy(p as XOVERChannelParams, bShared, true, wParam, device.GetSampleRate(FSSRGet.CURRENT));

            // Link pass over adjacent bands ii and ii+1. Band ii gets xolink set when both bands
            // are routed, band ii's freq2 exactly equals band ii+1's freq1, band ii is low-pass or
            // band-pass and band ii+1 is high-pass or band-pass. Example: routed band 0 LP with
            // freq2 200 and routed band 1 HP with freq1 200 mark band 0. The pass only sets flags
            // and never clears one brought in by Copy.
            for (int ii = 0; ii < live[lv].channel[ch].out_map.band_outch.Length - 1; ii++)
            {
                if (live[lv].channel[ch].out_map.band_outch[ii] < 0)
                    continue;
                if (live[lv].channel[ch].out_map.band_outch[ii + 1] < 0)
                    continue;
                if (live[lv].channel[ch].bands[ii].freq2 != live[lv].channel[ch].bands[ii + 1].freq1)
                    continue;
                if (live[lv].channel[ch].bands[ii].shape != FilterShape.LowPass && live[lv].channel[ch].bands[ii].shape != FilterShape.BandPass)
                    continue;
                if (live[lv].channel[ch].bands[ii + 1].shape != FilterShape.HighPass && live[lv].channel[ch].bands[ii + 1].shape != FilterShape.BandPass)
                    continue;
                live[lv].channel[ch].bands[ii].xolink = true;
            }

            if (bSendDSP)
            {
                int num = live[lv].channel[ch].out_map.band_outch.Length;
                for (int ii = 0; ii < num; ii++)
                {
                    int ch_out = live[lv].channel[ch].out_map.band_outch[ii];
                    if (ch_out < 0)
                        continue;
                    object[] pArrayData = new object[] { ii, live[lv].channel[ch].bands[ii] };
                    nucore.DSPSendCommand(device.ID, false, DevOpcode.OUTMOD_SET_XOVER, lv, ch, ch_out, pArrayData, null);
                }
            }
        }
        /// <summary>
        /// Writes one Block element per call, a header followed by an Input element for each
        /// enabled input and a Band element for each enabled output band; disabled entries are left
        /// out entirely.
        /// </summary>
        public override bool SaveLiveMemDataInXML(XmlDocument xml, XmlNode pMain, int lv, int ch)
        {
            XmlNode pNode = xml.CreateElement("Block");

            WriteXMLHeader(xml, pNode, "Xover", lv, ch);

            for (int ii = 0; ii < live[lv].channel[ch].in_map.input.Length; ii++)
                WriteXMLXoverInput(xml, pNode, live[lv].channel[ch].in_map.input[ii], ii, live[lv].channel[ch].in_map.mixer_val[ii], live[lv].channel[ch].in_map.mixer_sub[ii]);
            for (int ii = 0; ii < live[lv].channel[ch].out_map.output.Length; ii++)
                WriteXMLXoverParams(xml, pNode, live[lv].channel[ch].out_map.output[ii], live[lv].channel[ch].out_map.band_outch[ii], live[lv].channel[ch].bands[ii]);

            pMain.AppendChild(pNode);
            return true;
        }
        void WriteXMLXoverParams(XmlDocument xml, XmlNode pNode, bool bEnable, int idx_band, Shared.XOVERBandParams xo)
        {
            if (!bEnable) return;

            XmlNode pSelNode = xml.CreateElement("Band");
            XmlAttribute attr = xml.CreateAttribute("Idx");
            // Idx is therefore the band's output channel plus one.
            attr.Value = (idx_band + 1).ToString();
            pSelNode.Attributes.Append(attr);

            attr = xml.CreateAttribute("Shape");
            // A shape other than these four leaves the Shape attribute's value unset, though the
            // attribute is still appended.
            switch (xo.shape)
            {
                case FilterShape.HighPass: attr.Value = "HP"; break;
                case FilterShape.LowPass: attr.Value = "LP"; break;
                case FilterShape.BandPass: attr.Value = "BP"; break;
                case FilterShape.AllPass: attr.Value = "AP"; break;
            }
            pSelNode.Attributes.Append(attr);

            attr = xml.CreateAttribute("Freq1");
            // The "N2" format follows the current culture and adds group separators, so 1200.5
            // becomes "1,200.50" under en-US.
            attr.Value = xo.freq1.ToString("N2");                 // fo1
            pSelNode.Attributes.Append(attr);

            attr = xml.CreateAttribute("Freq2");
            attr.Value = xo.freq2.ToString("N2");                 // fo2
            pSelNode.Attributes.Append(attr);

            attr = xml.CreateAttribute("Slope1");
            // Slopes are written as their underlying enum integers.
            attr.Value = ((int)xo.slope1).ToString();          // slope1
            pSelNode.Attributes.Append(attr);

            attr = xml.CreateAttribute("Slope2");
            attr.Value = ((int)xo.slope2).ToString();          // slope2
            pSelNode.Attributes.Append(attr);

            attr = xml.CreateAttribute("PhaseInv");
            attr.Value = xo.phase_inv ? "ON" : "OFF";
            pSelNode.Attributes.Append(attr);

            attr = xml.CreateAttribute("XoverLink");
            attr.Value = xo.xolink ? "ON" : "OFF";
            pSelNode.Attributes.Append(attr);

            pNode.AppendChild(pSelNode);
        }
        void WriteXMLXoverInput(XmlDocument xml, XmlNode pNode, bool bEnable, int ch, double val, bool bSub)
        {
            if (!bEnable) return;

            XmlNode pSelNode = xml.CreateElement("Input");
            XmlAttribute attr = xml.CreateAttribute("Ch");
            attr.Value = (ch + 1).ToString();
            pSelNode.Attributes.Append(attr);
            attr = xml.CreateAttribute("MixerVal");
            // The subtract flag is folded into the sign, so 0.5 with bSub set is written as
            // "-0.500".
            if (bSub) val *= (-1);
            attr.Value = val.ToString("N3");
            pSelNode.Attributes.Append(attr);

            pNode.AppendChild(pSelNode);
        }
        /// <summary>
        /// Binary layout: the input map count and the output map count once each, then per channel
        /// the input flags as Int32, the mixer values as Double, the subtract flags as one-byte
        /// Booleans, the output flags as Int32, the band output channels as Int32 and one band
        /// record per output entry. LoadLiveMemDataFromFile_Binary reads the same order.
        /// </summary>
        public override void SaveLiveMemDataInFile_Binary(BinaryWriter fp, int lv, int ch)
        {
            if (lv < 0) return;
            if (lv >= NumLive) return;

            // A ch of -1 saves channels 0 to NumMod-1; any other value saves that one channel.
            int ch1 = ch, ch2 = ch + 1;
            if (ch == -1)
            {
                ch1 = 0;
                ch2 = NumMod;
            }
            // Both counts come from the first channel in range and are reused for every channel,
            // so every channel in range must have maps at least that long.
            int in_map_num = live[lv].channel[ch1].in_map.input.Length;
            fp.Write((Int32)in_map_num);
            int out_map_num = live[lv].channel[ch1].out_map.output.Length;
            fp.Write((Int32)out_map_num);

            for (int jj = ch1; jj < ch2; jj++)
            {
                for (int ii = 0; ii < in_map_num; ii++)
                {
                    int flag = live[lv].channel[jj].in_map.input[ii] ? (int)1 : (int)0;
                    fp.Write((Int32)flag);
                }
                for (int ii = 0; ii < in_map_num; ii++)
                    fp.Write((Double)live[lv].channel[jj].in_map.mixer_val[ii]);
                for (int ii = 0; ii < in_map_num; ii++)
                    fp.Write((Boolean)live[lv].channel[jj].in_map.mixer_sub[ii]);

                for (int ii = 0; ii < out_map_num; ii++)
                {
                    int flag = live[lv].channel[jj].out_map.output[ii] ? (int)1 : (int)0;
                    fp.Write((Int32)flag);
                }
                for (int ii = 0; ii < out_map_num; ii++)
                    fp.Write((Int32)live[lv].channel[jj].out_map.band_outch[ii]);
                for (int ii = 0; ii < out_map_num; ii++)
                    SaveBandInFile(fp, live[lv].channel[jj].bands[ii]);
            }
        }
        /// <summary>
        /// Band record: two Doubles then seven Int32 values, 44 bytes, in the exact order
        /// LoadBandFromFile reads them.
        /// </summary>
        public void SaveBandInFile(BinaryWriter fp, Shared.XOVERBandParams band)
        {
            fp.Write((Double)band.freq1);
            fp.Write((Double)band.freq2);
            fp.Write((Int32)band.prot1);
            fp.Write((Int32)band.prot2);
            fp.Write((Int32)band.shape);
            fp.Write((Int32)band.slope1);
            fp.Write((Int32)band.slope2);
            int flag = band.phase_inv ? (int)1 : (int)0;
            fp.Write((Int32)flag);
            flag = band.xolink ? (int)1 : (int)0;
            fp.Write((Int32)flag);
        }
        /// <summary>
        /// Returns false when a band has a negative slope, leaving the reader partway through that
        /// channel. A negative lv parses the data without storing it.
        /// </summary>
        public override bool LoadLiveMemDataFromFile_Binary(int rev, BinaryReader fp, int lv, int ch, int NumChMax)
        {
            // For files at or past BLOCK_NUMCHMAX, a slot beyond NumLive returns success without
            // reading anything.
            if (rev >= RevChange.BLOCK_NUMCHMAX && (lv >= NumLive))
                return true;

            int ch1 = ch, ch2 = ch + 1;
            if (ch == -1)
            {
                ch1 = 0;
                ch1 = 0;
                ch2 = NumMod;
                // Files before BLOCK_NUMCHMAX stored NumChMax channels. Files before NUMXO_RED on
                // non-HEDD devices stored the larger of the input and output module counts.
                if (rev < RevChange.BLOCK_NUMCHMAX)
                    ch2 = NumChMax;         // at that time NumMod = NumChMax
                else if(rev < RevChange.NUMXO_RED)
                {
                    if (!device.IsFWHEDD)
                        ch2 = Math.Max(device.NumModIn, device.NumModOut);   // earlier file reduced again
                }
            }

            // Files before NUMCHSW_MAX_OPT carry no map counts, so NumChMax is assumed for both.
            int num = NumChMax;
            if (rev >= RevChange.NUMCHSW_MAX_OPT)
                num = fp.ReadInt32();
            int num_out = NumChMax;
            if (rev >= RevChange.NUMCHSW_MAX_OPT)
                num_out = fp.ReadInt32(); 
         
            for (int kk = ch1; kk < ch2; kk++)
            {
                // Each channel is parsed into a scratch object, so the live slot changes only
                // after the whole channel has been read and its slopes checked.
                XOVERChannelParams par = new XOVERChannelParams(device.GetSampleRate(FSSRGet.CURRENT), device.NumModIn, device.NumModOut, null, null, true);

                // Channels at or beyond NumChMax have no data in the file and go to the else
                // branch.
                if (kk < NumChMax)      // per assorbire i file esistenti con NumCh=16 (64in, 64out)
                {
                    if (rev >= RevChange.MIXOVER)
                    {
                        // Reads as many flags as both the file and the map can hold and discards
                        // the rest to keep the stream aligned. For example, num 64 with 32 inputs
                        // reads 32 and skips 32; when num is smaller, the remaining entries keep
                        // their constructor values.
                        int minMax = Math.Min(num, par.in_map.input.Length);
                        for (int ii = 0; ii < minMax; ii++)
                        {
                            int enabled = fp.ReadInt32();
                            par.in_map.input[ii] = enabled == 1 ? true : false;
                        }
                        for (int ii = minMax; ii < num; ii++)
                            fp.ReadInt32();

                        minMax = Math.Min(num, par.in_map.mixer_val.Length);
                        for (int ii = 0; ii < minMax; ii++)
                            par.in_map.mixer_val[ii] = fp.ReadDouble();
                        for (int ii = minMax; ii < num; ii++)
                            fp.ReadDouble();

                        // Subtract flags exist only in files from MIXER_SUBTRACT_andMORE on.
                        if (rev >= RevChange.MIXER_SUBTRACT_andMORE)
                        {
                            minMax = Math.Min(num, par.in_map.mixer_sub.Length);
                            for (int ii = 0; ii < minMax; ii++)
                                par.in_map.mixer_sub[ii] = (Boolean)fp.ReadBoolean();
                            for (int ii = minMax; ii < num; ii++)
                                fp.ReadBoolean();
                        }
                    }
                    else
                    {
                        // Files before MIXOVER have no input map; channel kk gets input kk
                        // enabled, which matches the diagonal default.
                        if(kk < par.in_map.input.Length)
                            par.in_map.input[kk] = true;
                    }

                    // Output flags, band output channels and band records all use num_out,
                    // mirroring the single out_map_num count the saver writes.
                    int minMax2 = Math.Min(num_out, par.out_map.output.Length);
                    for (int ii = 0; ii < minMax2; ii++)
                    {
                        int enabled = fp.ReadInt32();
                        par.out_map.output[ii] = enabled == 1 ? true : false;
                    }
                    for (int ii = minMax2; ii < num_out; ii++)
                        fp.ReadInt32();

                    minMax2 = Math.Min(num_out, par.out_map.band_outch.Length);
                    for (int ii = 0; ii < minMax2; ii++)
                        par.out_map.band_outch[ii] = fp.ReadInt32();
                    for (int ii = minMax2; ii < num_out; ii++)
                        fp.ReadInt32();
                    minMax2 = Math.Min(num_out, par.bands.Length);
                    for (int ii = 0; ii < minMax2; ii++)
                    {
                        LoadBandFromFile(rev, fp, par.bands[ii]);
                        // A negative slope value ends the load with failure before anything from
                        // this channel reaches the live slot.
                        if ((int)(par.bands[ii].slope1) < 0)
                            return false;
                        if ((int)(par.bands[ii].slope2) < 0)
                            return false;
                    }
                    // Bands beyond those the channel can hold are read into a throwaway object
                    // only to advance the stream.
                    for (int ii = minMax2; ii < num_out; ii++)
                    {
                        XOVERBandParams xb = new XOVERBandParams();
                        LoadBandFromFile(rev, fp, xb);
                    }
                    // LoadParams applies limits and rebuilds xolink flags without sending to the
                    // device; channels past NumMod or a negative lv are parsed and dropped.
                    if(lv >= 0 && kk < NumMod)
                        LoadParams(lv, kk, -1, par, false);
                }
                else if (lv >= 0)
                {
                    // A channel without file data returns to default band parameters and keeps its
                    // existing maps.
                    SetDefaultParams(lv, kk, false);
                }
            }
            return true;
        }
        public void LoadBandFromFile(int rev, BinaryReader fp, Shared.XOVERBandParams band)
        {
            band.freq1 = fp.ReadDouble();
            band.freq2 = fp.ReadDouble();
            band.prot1 = (XoverProt)fp.ReadInt32();
            // The second protection value exists only from BTAUDIO on; older files reuse prot1 for
            // both edges.
            if (rev >= RevChange.BTAUDIO)
                band.prot2 = (XoverProt)fp.ReadInt32();
            else
                band.prot2 = band.prot1;

            band.shape = (FilterShape)fp.ReadInt32();
            band.slope1 = (FilterSlope)fp.ReadInt32();
            band.slope2 = (FilterSlope)fp.ReadInt32();
            int flag = fp.ReadInt32();
            // Any stored value other than 1 reads as false.
            band.phase_inv = flag == 1 ? true : false;
            flag = fp.ReadInt32();
            band.xolink = flag == 1 ? true : false;
        }
        /// <summary>
        /// Redesigns the filter of every band in every live slot at the rate the device currently
        /// reports; the wrapper updates nSez by reference and receives the taps array. Hardware
        /// presets are not redesigned here.
        /// </summary>
        public override void OnSampleRateChange(int NewVal)
        {
            for (int lv = 0; lv < NumLive; lv++)
            {
                for (int ch = 0; ch < NumMod; ch++)
                {
                    int num = live[lv].channel[ch].bands.Length;
                    for (int ii = 0; ii < num; ii++)
                    {
                        DSPWrapper.DesignXOVERFilter_Wrapper(live[lv].channel[ch].bands[ii].shape, live[lv].channel[ch].bands[ii].freq1,
                            live[lv].channel[ch].bands[ii].prot1, (int)live[lv].channel[ch].bands[ii].slope1,
                            live[lv].channel[ch].bands[ii].freq2, live[lv].channel[ch].bands[ii].prot2, 
                            (int)live[lv].channel[ch].bands[ii].slope2, live[lv].channel[ch].bands[ii].phase_inv,
                            ref live[lv].channel[ch].bands[ii].nSez, live[lv].channel[ch].bands[ii].taps, 
                            device.GetSampleRate(FSSRGet.CURRENT));
                    }
                }
            }
        }
        public override void InitHWPreset(byte[] prmask)
        {
            // Replaces any previous store with one built from the mask, then resets every preset
            // slot to defaults.
            hwpreset = new XOVERHWPresetParams(NumMod, device.NumModIn, device.NumModOut, prmask, device.extHWctr, device.GetSampleRate(FSSRGet.CURRENT));
            SetDefaultHWPreset();
        }
        public override object GetHWPreset(int ch, int[] curr_sel)
        {
            if (hwpreset == null) return null; 
            if (ch >= hwpreset.channel.Length) return null;
            // GetHWPresetIndex turns the channel's used-selector flags and the current selector
            // positions into a preset index; an index outside the channel's range yields null
            // through the overload.
            int hwpr = device.GetHWPresetIndex(hwpreset.preset_used[ch], curr_sel);
            return GetHWPreset(ch, hwpr);
        }
        public override object GetAllHWPreset(int ch)
        {
            if (hwpreset == null) return null;
            if (ch >= hwpreset.channel.Length) return null;
            return hwpreset.channel[ch];
        }
        public override int GetNumHWPreset(int ch)
        {
            if (hwpreset == null) return 0; 
            // An unused channel, whose mask byte had no bit set, reports zero presets.
            if (hwpreset.channel[ch] == null) return 0; 
            return hwpreset.channel[ch].Length;
        }
        public override bool[] GetHWPresetUsedList(int ch)
        {
            if (hwpreset == null) return null;
            return hwpreset.preset_used[ch];
        }
        public override object GetHWPreset(int ch, int hwpr)
        {
            if (hwpreset == null) return null;
            if (hwpreset.channel[ch] == null) return null;
            if (hwpr < 0) return null;
            if (hwpr >= hwpreset.channel[ch].Length) return null;
            return hwpreset.channel[ch][hwpr];
        }
        public override void SetDefaultHWPreset()
        {
            // Requires InitHWPreset to have run; resets every slot of every channel that has
            // presets.
            for (int ch = 0; ch < NumMod; ch++)
            {
                if (hwpreset.channel[ch] != null)
                {
                    for (int hwpr = 0; hwpr < hwpreset.channel[ch].Length; hwpr++)
                    {
                        SetDefaultHWPreset(ch, hwpr);
                    }
                }
            }
        }
        public override void SetDefaultHWPreset(int ch, int hwpr)
        {
            if (ch >= NumMod) return;
            // A ch of -1 resets slot hwpr on each channel in nucore.ChannelSelList, skipping -1
            // entries and unused channels. An hwpr at or beyond a channel's preset count changes
            // nothing.
            if (ch >= 0 && hwpreset.channel[ch] == null) return;

            if (ch >= 0)
            {
                if (hwpr < hwpreset.channel[ch].Length)
                {
                    hwpreset.channel[ch][hwpr] = new XOVERChannelParams(device.GetSampleRate(FSSRGet.CURRENT), device.NumModIn, device.NumModOut, null, null, true);
                }
            }
            else
            {
                List<int> chlist = nucore.ChannelSelList;
                foreach (int ch1 in chlist)
                {
                    if (ch1 == -1) continue;
                    if (hwpreset.channel[ch1] == null) continue;
                    if (hwpr < hwpreset.channel[ch1].Length)
                    {
                        hwpreset.channel[ch1][hwpr] = new XOVERChannelParams(device.GetSampleRate(FSSRGet.CURRENT), device.NumModIn, device.NumModOut, null, null, true);
                    }
                }

            }

        }
        public override void CopyHWPreset(int dstch, object p)
        {
            if (p == null) return;
            if (hwpreset.channel[dstch] == null) return;

            // p is a whole preset array, as GetAllHWPreset returns; only as many slots as both
            // arrays hold are copied, each through LoadHWPreset with wParam -1.
            int minMax = Math.Min(hwpreset.channel[dstch].Length, (p as XOVERChannelParams[]).Length);
            for (int ii = 0; ii < minMax; ii++)
                LoadHWPreset(dstch, ii, -1, (p as XOVERChannelParams[])[ii]);
        }
        public override void LoadHWPreset(int ch, int hwpr, int wParam, object p)
        {
            if (p == null) return;
            if (ch >= NumMod) return;
            if (hwpreset.channel[ch] == null) return;
            if (hwpr >= hwpreset.channel[ch].Length) return;

            (p as XOVERChannelParams).SetLimits();
            // Both Copy flags are false here, unlike the live load; the link pass after it follows
            // the same pairing rules as LoadParams.
            hwpreset.channel[ch][hwpr].Copy(p as XOVERChannelParams, false, false, wParam, device.GetSampleRate(FSSRGet.CURRENT));

            int num = hwpreset.channel[ch][hwpr].out_map.band_outch.Length;
            for (int ii = 0; ii < num - 1; ii++)
            {
                if (hwpreset.channel[ch][hwpr].out_map.band_outch[ii] < 0)
                    continue;
                if (hwpreset.channel[ch][hwpr].out_map.band_outch[ii + 1] < 0)
                    continue;
                if (hwpreset.channel[ch][hwpr].bands[ii].freq2 != hwpreset.channel[ch][hwpr].bands[ii + 1].freq1)
                    continue;
                if (hwpreset.channel[ch][hwpr].bands[ii].shape != FilterShape.LowPass && hwpreset.channel[ch][hwpr].bands[ii].shape != FilterShape.BandPass)
                    continue;
                if (hwpreset.channel[ch][hwpr].bands[ii + 1].shape != FilterShape.HighPass && hwpreset.channel[ch][hwpr].bands[ii + 1].shape != FilterShape.BandPass)
                    continue;
                hwpreset.channel[ch][hwpr].bands[ii].xolink = true;
            }

        }
        /// <summary>
        /// Applies the preset selected by curr_sel to live slot lv for channel ch, or for every
        /// channel when ch is -1; a channel without a matching preset keeps its current settings.
        /// </summary>
        public override void LoadHWPreset(int lv, int ch, int[] curr_sel)
        {
            int ch1 = ch, ch2 = ch + 1;
            if (ch == -1)
            {
                ch1 = 0;
                ch2 = NumMod;
            }
            for (int ii = ch1; ii < ch2; ii++)
            {
                XOVERChannelParams par = GetHWPreset(ii, curr_sel) as XOVERChannelParams;
                if (par != null)
                {
                    int num = live[lv].channel[ii].bands.Length;
                    // The slot's own upper band frequencies are saved before Copy overwrites them.
                    double[] fo = new double[num];
                    for (int k = 0; k < num; k++)
                        fo[k] = live[lv].channel[ii].bands[k].freq2;
                    live[lv].channel[ii].Copy(par, false, false, -1, device.GetSampleRate(FSSRGet.CURRENT));
                    // On IS084 and IP084 firmware the preset does not move crossover points: each
                    // band gets its previous freq2 back and is redesigned at the current sample
                    // rate.
                    if (device.FWType == CommonDefLibrary.FWType.IS084 || device.FWType == CommonDefLibrary.FWType.IP084)
                    {
                        for (int jj = 0; jj < num; jj++)
                        {
                            live[lv].channel[ii].bands[jj].freq2 = fo[jj];
                            live[lv].channel[ii].bands[jj].DesignFilter(device.GetSampleRate(FSSRGet.CURRENT));
                        }
                    }
                    // The same link pass as LoadParams, rebuilt from the values now in the live
                    // channel.
                    for (int jj = 0; jj < num - 1; jj++)
                    {
                        if (live[lv].channel[ii].out_map.band_outch[jj] < 0)
                           continue;
                        if (live[lv].channel[ii].out_map.band_outch[jj + 1] < 0)
                           continue;
                        if (live[lv].channel[ii].bands[jj].freq2 != live[lv].channel[ii].bands[jj + 1].freq1)
                           continue;
                        if (live[lv].channel[ii].bands[jj].shape != FilterShape.LowPass && live[lv].channel[ii].bands[jj].shape != FilterShape.BandPass)
                            continue;
                        if (live[lv].channel[ii].bands[jj + 1].shape != FilterShape.HighPass && live[lv].channel[ii].bands[jj + 1].shape != FilterShape.BandPass)
                            continue;
                        live[lv].channel[ii].bands[jj].xolink = true;
                    }
                }
            }
        }
        /// <summary>
        /// Per channel it writes the preset count, or 0 when there is no store or the channel is
        /// unused, then each preset's band count and band records. Only band parameters go into
        /// this section; maps are not written.
        /// </summary>
        public override void SaveHWPresetDataInFile_Binary(BinaryWriter fp, int ch)
        {
            int ch1 = ch, ch2 = ch + 1;
            if (ch == -1)
            {
                ch1 = 0;
                ch2 = NumMod;
            }
            for (int ii = ch1; ii < ch2; ii++)
            {
                int num = 0;
                if (hwpreset != null && hwpreset.channel[ii] != null)               // puo' essere null se non usato
                {
                    num = hwpreset.channel[ii].Length;
                    fp.Write((Int32)num);
                    for (int jj = 0; jj < num; jj++)
                    {
                        int num_band = hwpreset.channel[ii][jj].bands.Length;
                        fp.Write((Int32)num_band);
                        for (int kk = 0; kk < num_band; kk++)
                        {
                            SaveBandInFile(fp, hwpreset.channel[ii][jj].bands[kk]);
                        }
                    }
                }
                else
                {
                    fp.Write((Int32)num);
                }
            }
        }
        public override bool LoadHWPresetDataFromFile_Binary(int rev, BinaryReader fp, int ch)
        {
            // Files older than the revision CommonDef.GetFWRevChange returns for XOVER_HWPRESET
            // have no preset section, so nothing is read.
            if (rev < CommonDef.GetFWRevChange(RevChange.XOVER_HWPRESET))
                return true;

            int ch1 = ch, ch2 = ch + 1;
            if (ch == -1)
            {
                ch1 = 0;
                // The channel range follows the same revision rules as the live memory loader.
                ch2 = NumMod;
                if (rev < RevChange.NUMXO_RED)
                {
                    if (!device.IsFWHEDD)
                        ch2 = Math.Max(device.NumModIn, device.NumModOut);   // earlier file reduced again
                }
            }

            for (int ii = ch1; ii < ch2; ii++)
            {
                int num = fp.ReadInt32();
                for (int jj = 0; jj < num; jj++)
                {
                    XOVERChannelParams par = new XOVERChannelParams(device.GetSampleRate(FSSRGet.CURRENT), device.NumModIn, device.NumModOut, null, null, true);
                    // Files before NUMCHSW_MAX_OPT carry no band count, so 32 bands per preset are
                    // assumed.
                    int num_band = 32;
                    if (rev >= RevChange.NUMCHSW_MAX_OPT)
                        num_band = fp.ReadInt32();
                    int minMax2 = Math.Min(num_band, par.bands.Length);
                    for (int ll = 0; ll < minMax2; ll++)
                    {
                        LoadBandFromFile(rev, fp, par.bands[ll]);
                    }
                    for (int ll = minMax2; ll < num_band; ll++)
                    {
                        XOVERBandParams xb = new XOVERBandParams();
                        LoadBandFromFile(rev, fp, xb);
                    }
                    // Presets that the current store has no place for are still fully read and
                    // then not stored, keeping the stream aligned for the next channel.
                    if (hwpreset != null && ii < hwpreset.channel.Length && hwpreset.channel[ii] != null)
                    {
                        if(jj < hwpreset.channel[ii].Length)
                            LoadHWPreset(ii, jj, -1, par);
                        else
                            SetDefaultHWPreset(ii, jj);
                    }
                }
            }
            return true;
        }

    }
}
