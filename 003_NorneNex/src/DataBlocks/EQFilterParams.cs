/*
 * Keeps equalizer settings for one device block and sends them to the DSP. It holds live presets
 * indexed by lv with one EQChannelParams per channel, and an optional hardware-preset table keyed
 * by combinations of external-control positions. Each channel carries its own EQ type (curr_eq).
 * LoadParams, SetEQType, the HW preset loaders and OnSampleRateChange rerun Utility.DesignEqBank
 * so the bank matches that type and the sample rate. GetDefaultEQType picks the type for every
 * default from firmware type and tab. Binary records hold a per-channel type only from SPLITEQTYPE
 * on, so the loaders pass one eqtype variable through LoadFromFile across records.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using CommonDefLibrary;
using Shared;

namespace veltaVik.DataBlocks
{
    //---------------------------------------------------------------------
    //	[EQパラメータ]
    //---------------------------------------------------------------------
    public class EQFilterParams : GenericBlockParams
    {
        /// <summary>
        /// Command code passed to nucore.DSPSendCommand for every EQ update this class sends.
        /// </summary>
        private const int EQCHANGE = 65291;

        /// <summary>
        /// One preset per live slot, sized by the base NumLive; the constructor fills every slot
        /// before any other use.
        /// </summary>
        private EQPresetParams[] live;
        /// <summary>
        /// Null until InitHWPreset; the getters allow that, while SetDefaultHWPreset, CopyHWPreset
        /// and the per-entry LoadHWPreset need it built.
        /// </summary>
        private EQHWPresetParams hwpreset;

        /// <summary>
        /// Fills every live slot with default EQ settings for this firmware and tab, without
        /// sending anything.
        /// </summary>
        public EQFilterParams(NUCoreApp obj, DeviceParams dev, ApplicationTab _my_tab, int _dir) : base(obj, dev, _my_tab, _dir)
        {
            hwpreset = null;
            live = new EQPresetParams[NumLive];
            for (int i = 0; i < NumLive; i++)
                SetDefaultParams(i, false);
        }
        /// <summary>
        /// Returns the stored channel object by reference, so edits by the caller change live
        /// state; an lv or ch past the upper bounds yields null.
        /// </summary>
        public override object GetParams(int lv, int ch)
        {
            if (lv >= NumLive) return null;
            if (ch >= NumMod) return null;
            return live[lv].channel[ch];
        }

        /// <summary>
        /// Reports a channel's current EQ type, or UNKNOWN when ch is past NumMod.
        /// </summary>
        public EQType GetEQType(int lv, int ch)
        {
            if (ch >= NumMod) return EQType.UNKNOWN;
            return live[lv].channel[ch].curr_eq;
        }

        /// <summary>
        /// Rebuilds slot lv with the default type on every channel. When sending, channels are
        /// rebuilt once more per channel. One EQCHANGE then covers all channels, taking its band
        /// mask and parameter object from channel 0, which holds the same default type as the
        /// others.
        /// </summary>
        public override void SetDefaultParams(int lv, bool bSendDSP)
        {
            if (lv >= NumLive) return;

            EQType eqtype_def = GetDefaultEQType(device.FWType);
            live[lv] = new EQPresetParams(NumMod, device.GetSampleRate(), eqtype_def);

            if (bSendDSP)
            {
                for (int ch = 0; ch < NumMod; ch++)
                    SetDefaultParams(lv, ch, false);

                bool[] ch_mask = new bool[NumMod];
                for (int ch = 0; ch < NumMod; ch++) ch_mask[ch] = true;

                bool[] ch_band = new bool[CommonDef.NUMBAND_EQDSP];
                Utility.EnableBandVector(live[lv].channel[0].curr_eq, ref ch_band);

                object[] param = new object[2] { ch_band, live[lv].channel[0] };
                nucore.DSPSendCommand(device.ID, false, EQCHANGE, lv, ch_mask, (int)my_tab, param, null);
            }
        }

        /// <summary>
        /// Firmware type is checked first. EB4000 always gets V15I. SOLNEREX5_2 and X9500HX get
        /// V15F on INPUT and V15H elsewhere. SOLNEREX5_3 and EB4000Plus get V15G on INPUT and V15H
        /// elsewhere. Any other firmware goes by tab: INPUT and HWOUT give V15F, HWOUTL gives V15H,
        /// IEM gives V15G, and all remaining tabs give V15F. For example, an EB4000Plus block on
        /// INPUT defaults to V15G.
        /// </summary>
        public EQType GetDefaultEQType(FWType fw_type)
        {
            if (fw_type == FWType.EB4000)
            {
                return EQType.V15I;
            }
            else if (fw_type == FWType.SOLNEREX5_2 || fw_type == FWType.X9500HX)
            {
                if (my_tab == ApplicationTab.INPUT) return EQType.V15F;
                return EQType.V15H;
            }
            else if (fw_type == FWType.SOLNEREX5_3|| fw_type == FWType.EB4000Plus)
            {
                if (my_tab == ApplicationTab.INPUT) return EQType.V15G;
                return EQType.V15H;
            }
            else
            {
                if (my_tab == ApplicationTab.INPUT)
                {
                    return EQType.V15F;
                }
                if (my_tab == ApplicationTab.HWOUTL)
                {
                    return EQType.V15H;
                }
                if (my_tab == ApplicationTab.HWOUT)
                {
                    return EQType.V15F;
                }
                if (my_tab == ApplicationTab.IEM)
                {
                    return EQType.V15G;
                }
                return EQType.V15F;
            }
        }

        /// <summary>
        /// Resets one channel when ch &gt;= 0, or each channel in nucore.ChannelSelList (skipping
        /// -1) when ch is negative, to the default type at the current sample rate, and optionally
        /// sends an EQCHANGE covering the marked channels.
        /// </summary>
        public override void SetDefaultParams(int lv, int ch, bool bSendDSP)
        {
            if (lv >= NumLive) return;
            if (ch >= NumMod) return;

            bool[] ch_mask = new bool[NumMod];

            if (ch >= 0)    // 1ch
            {
                // ディフォルト値を設定
                live[lv].channel[ch] = new EQChannelParams(device.GetSampleRate(), GetDefaultEQType(device.FWType));
                if (bSendDSP)
                {
                    if (ch < NumMod) ch_mask[ch] = true;
                    bool[] ch_band = new bool[CommonDef.NUMBAND_EQDSP];
                    // The band mask is built from channel 0's type even though only ch is marked;
                    // after a default reset, both hold the default type.
                    Utility.EnableBandVector(live[lv].channel[0].curr_eq, ref ch_band);
                    object[] param = new object[2] { ch_band, live[lv].channel[0] };
                    nucore.DSPSendCommand(device.ID, false, EQCHANGE, lv, ch_mask, (int)my_tab, param, null);
                }
            }
            else // マルチ
            {
                List<int> selchannels = nucore.ChannelSelList;
                foreach (int mych in selchannels)
                {
                    if (mych == -1) continue;
                    // ディフォルト値を設定
                    live[lv].channel[mych] = new EQChannelParams(device.GetSampleRate(), GetDefaultEQType(device.FWType));
                    ch_mask[mych] = true;
                }

                // In the multi path the band mask still comes from channel 0, while the parameter
                // object is the first selected channel's entry, so selchannels[0] must be a valid
                // index.
                if (bSendDSP)
                {
                    bool[] ch_band = new bool[CommonDef.NUMBAND_EQDSP];
                    Utility.EnableBandVector(live[lv].channel[0].curr_eq, ref ch_band);
                    object[] param = new object[2] { ch_band, live[lv].channel[selchannels[0]] };
                    nucore.DSPSendCommand(device.ID, false, EQCHANGE, lv, ch_mask, (int)my_tab, param, null);
                }
            }
        }
        /// <summary>
        /// lParam carries the EQ type. SetEQType applies it first, to ch alone or to every channel
        /// on older firmware, and the resulting curr_eq is then passed as wParam so LoadParams
        /// keeps that type.
        /// </summary>
        public override void CopyParams(int dstlv, int dstch, object lParam, object p, bool bSendDSP)
        {
            if (p == null) return;
            SetEQType(dstlv, dstch, (EQType)lParam);
            LoadParams(dstlv, dstch, (int)live[dstlv].channel[dstch].curr_eq, p, bSendDSP);
        }
        /// <summary>
        /// wParam is the EQ type to apply. SetLimits range-limits p in place; then the
        /// destination's type is set, Copy brings in p's values for that type at the current sample
        /// rate, and DesignEqBank rebuilds the channel's bank. A null p or an lv or ch past the
        /// upper bounds changes nothing.
        /// </summary>
        public override void LoadParams(int lv, int ch, int wParam, object p, bool bSendDSP)
        {
            if (p == null) return;
            if (lv >= NumLive) return;
            if (ch >= NumMod) return;

            bool bforce = false;

            ((EQChannelParams)p).SetLimits();

            live[lv].channel[ch].curr_eq = (EQType)wParam;
            int sr = device.GetSampleRate();
            // bforce stays false in this method, so etype2 always equals the newly set curr_eq
            // when Copy runs.
            EQType etype2 = EQType.UNKNOWN;
            if (!bforce) etype2 = live[lv].channel[ch].curr_eq;
            live[lv].channel[ch].Copy((EQChannelParams)p, sr, etype2);
            Utility.DesignEqBank(live[lv].channel[ch].curr_eq, live[lv].channel[ch], sr);

            // Sends only when requested and the channel is active on this tab. The all-true mask
            // goes through nucore.CreateMultiSelChannelList with ch, and every band is flagged.
            if (bSendDSP && device.IsActiveIfLight(my_tab, ch))
            {
                bool[] ch_mask = new bool[NumMod];
                for (int c = 0; c < NumMod; c++) ch_mask[c] = true;
                nucore.CreateMultiSelChannelList(ch_mask, ch_mask.Length, ch);

                bool[] ch_band = new bool[CommonDef.NUMBAND_EQDSP];
                for (int i = 0; i < CommonDef.NUMBAND_EQDSP; i++) ch_band[i] = true;
                object[] param = new object[2] { ch_band, live[lv].channel[0] }; // ch=0 is dummy
                nucore.DSPSendCommand(device.ID, false, EQCHANGE, lv, ch_mask, (int)my_tab, param, null);
            }
        }
        /// <summary>
        /// Writes one record: the type as int32, all GEQ30 gains, then each PEQ5 and PEQ10 band as
        /// type, enable (0/1), freq, gain, Q, ripple and prototype, then each phase band as type,
        /// enable, freq, angle and Q, then the two enable flags and the speaker freq and Q. This is
        /// the full layout LoadFromFile reads at the newest revisions, so a field added here must
        /// be read back at the same position.
        /// </summary>
        private void SaveInFile(System.IO.BinaryWriter fp, EQChannelParams param)
        {
            fp.Write((int)param.curr_eq);

            for (int i = 0; i < CommonDef.NUMBAND_GEQ30; i++)
                fp.Write(param.geq30[i].gain);

            for (int i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
            {
                fp.Write((int)param.peq5[i].type);
                int iEnable = param.peq5[i].enable ? 1 : 0;
                fp.Write(iEnable);
                fp.Write(param.peq5[i].freq);
                fp.Write(param.peq5[i].gain);
                fp.Write(param.peq5[i].Q);
                fp.Write(param.peq5[i].ripple);
                fp.Write((int)param.peq5[i].prot);
            }
            for (int i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
            {
                fp.Write((int)param.peq10[i].type);
                int iEnable = param.peq10[i].enable ? 1 : 0;
                fp.Write(iEnable);
                fp.Write(param.peq10[i].freq);
                fp.Write(param.peq10[i].gain);
                fp.Write(param.peq10[i].Q);
                fp.Write(param.peq10[i].ripple);
                fp.Write((int)param.peq10[i].prot);
            }
            for (int i = 0; i < CommonDef.NUMBAND_PhEQ; i++)
            {
                fp.Write((int)param.pheq[i].type);
                int iEnable = param.pheq[i].enable ? 1 : 0;
                fp.Write(iEnable);
                fp.Write(param.pheq[i].freq);
                fp.Write(param.pheq[i].angle);
                fp.Write(param.pheq[i].Q);
            }
            int iEnable2 = param.bEnable_peq10_v15b ? 1 : 0;
            fp.Write(iEnable2);
            iEnable2 = param.bEnable_pheq_v15b ? 1 : 0;
            fp.Write(iEnable2);

            // LFxEQのWarpingパラメータ
            fp.Write(param.speaker_freq);
            fp.Write(param.speaker_q);
        }
        /// <summary>
        /// Writes one record per channel with no count prefix; ch −1 writes all NumMod channels,
        /// and an lv outside 0..NumLive−1 writes nothing.
        /// </summary>
        public override void SaveLiveMemDataInFile_Binary(System.IO.BinaryWriter fp, int lv, int ch)
        {
            if (lv < 0) return;
            if (lv >= NumLive) return;

            int s = ch;
            int e = ch + 1;
            if (ch == -1)
            {
                s = 0;
                e = NumMod;
            }
            for (int i = s; i < e; i++)
            {
                SaveInFile(fp, live[lv].channel[i]);
            }
        }
        /// <summary>
        /// Writes only the sections the channel's type uses: V15E gives GEQ30; V15F gives PEQ5_2;
        /// V15H, V15I and V15H3 give PEQ10; V15G, V15I and V15H3 give PhaseEQ. A V15I channel
        /// therefore exports both PEQ10 and PhaseEQ, and other types export only the header. Always
        /// returns true.
        /// </summary>
        public override bool SaveLiveMemDataInXML(System.Xml.XmlDocument xml, XmlNode pMain, int lv, int ch)
        {
            XmlNode pNode = xml.CreateElement("Block");
            WriteXMLHeader(xml, pNode, "Equalizer", lv, ch);
            if (live[lv].channel[ch].curr_eq == EQType.V15E)
            {
                XmlNode pGEQ30 = xml.CreateElement("GEQ30");
                if (pGEQ30 != null) // GEQ30
                {
                    for (int i = 0; i < CommonDef.NUMBAND_GEQ30; i++)
                    {
                        XmlNode pBand = xml.CreateElement("Band");
                        XmlAttribute attr = xml.CreateAttribute("Gain");
                        attr.Value = live[lv].channel[ch].geq30[i].gain.ToString("N1");
                        pBand.Attributes.Append(attr);
                        pGEQ30.AppendChild(pBand);
                    }
                    pNode.AppendChild(pGEQ30);
                }
            }
            if (live[lv].channel[ch].curr_eq == EQType.V15F)
            {
                XmlNode pPEQ5_2 = xml.CreateElement("PEQ5_2");
                if (pPEQ5_2 != null) // PEQ5_2
                {
                    for (int i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
                        WriteXMLPEQFilterParams(xml, pPEQ5_2, live[lv].channel[ch].peq5[i]);
                    pNode.AppendChild(pPEQ5_2);
                }
            }
            if ((live[lv].channel[ch].curr_eq == EQType.V15H) ||
                (live[lv].channel[ch].curr_eq == EQType.V15I) ||
                (live[lv].channel[ch].curr_eq == EQType.V15H3))
            {
                XmlNode pPEQ10 = xml.CreateElement("PEQ10");
                if (pPEQ10 != null) // PEQ10
                {
                    for (int i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
                        WriteXMLPEQFilterParams(xml, pPEQ10, live[lv].channel[ch].peq10[i]);
                    pNode.AppendChild(pPEQ10);
                }
            }
            if ((live[lv].channel[ch].curr_eq == EQType.V15G)   ||
                (live[lv].channel[ch].curr_eq == EQType.V15I)   ||
                (live[lv].channel[ch].curr_eq == EQType.V15H3))
            {
                XmlNode pPhaseEQ = xml.CreateElement("PhaseEQ");
                if (pPhaseEQ != null) // Phase EQ
                {
                    for (int i = 0; i < CommonDef.NUMBAND_PhEQ; i++)
                        WriteXMLPEQFilterParams(xml, pPhaseEQ, live[lv].channel[ch].pheq[i]);
                    pNode.AppendChild(pPhaseEQ);
                }
            }

            pMain.AppendChild(pNode);

            return true;
        }
        /// <summary>
        /// Emits one Band element with on/off, prototype and filter-type names, and freq, gain, Q
        /// and ripple formatted "N1". Several internal types share an exported name, for example
        /// BELLCQ and BELLRBJ both become "Bell", so the exported name does not identify the exact
        /// type.
        /// </summary>
        private void WriteXMLPEQFilterParams(System.Xml.XmlDocument xml, XmlNode pNode, PEQFilterParams peq)
        {
            XmlNode pBand = xml.CreateElement("Band");
            if (pBand == null) return;

            XmlAttribute attr = xml.CreateAttribute("Value");
            attr.Value = peq.enable ? "ON" : "OFF";
            pBand.Attributes.Append(attr);

            attr = xml.CreateAttribute("Prototype");
            switch (peq.prot)
            {
                case EQProt.BUTTER: attr.Value = "Butterworth"; break;
                case EQProt.CHEBY: attr.Value = "Chebyshev"; break;
            }
            pBand.Attributes.Append(attr);

            attr = xml.CreateAttribute("Type");
            switch (peq.type)
            {
                case EQFilterType.BELLCQ: attr.Value = "Bell"; break;
                case EQFilterType.BELLRBJ: attr.Value = "Bell"; break;
                case EQFilterType.LOSHELF6: attr.Value = "ShelvingLP 6dB"; break;
                case EQFilterType.HISHELF6: attr.Value = "ShelvingHP 6dB"; break;
                case EQFilterType.LOSHELF12: attr.Value = "ShelvingLP 12dB"; break;
                case EQFilterType.HISHELF12: attr.Value = "ShelvingHP 12dB"; break;
                case EQFilterType.LOPASS6: attr.Value = "LowPass 6dB"; break;
                case EQFilterType.LOPASS6h: attr.Value = "LowPass 6dB"; break;
                case EQFilterType.HIPASS6: attr.Value = "HighPass 6dB"; break;
                case EQFilterType.HIPASS6h: attr.Value = "HighPass 6dB"; break;
                case EQFilterType.LOPASS12: attr.Value = "LowPass 12dB"; break;
                case EQFilterType.LOPASS12h: attr.Value = "LowPass 12dB"; break;
                case EQFilterType.HIPASS12: attr.Value = "HighPass 12dB"; break;
                case EQFilterType.HIPASS12h: attr.Value = "HighPass 12dB"; break;
                case EQFilterType.BP: attr.Value = "BandPass"; break;
                case EQFilterType.BPH: attr.Value = "BandPass"; break;
                case EQFilterType.LOPASS: attr.Value = "Resonant LP"; break;
                case EQFilterType.HIPASS: attr.Value = "Resonant HP"; break;
                case EQFilterType.NOTCH: attr.Value = "Notch"; break;
                case EQFilterType.ALLPASS_PHASE: attr.Value = "AllPass angle"; break;
                case EQFilterType.ALLPASS_180: attr.Value = "AllPass 180°"; break;
                case EQFilterType.BELLRBJ2: attr.Value = "BristowJohnson"; break;
                case EQFilterType.LOSHELF2: attr.Value = "ShelvingLP VariQ"; break;
                case EQFilterType.HISHELF2: attr.Value = "ShelvingHP VariQ"; break;
                case EQFilterType.BLT: attr.Value = "Linkwitz Transform"; break;
            }
            pBand.Attributes.Append(attr);

            attr = xml.CreateAttribute("Freq");
            attr.Value = peq.freq.ToString("N1");
            pBand.Attributes.Append(attr);

            attr = xml.CreateAttribute("Gain");
            attr.Value = peq.gain.ToString("N1");
            pBand.Attributes.Append(attr);

            attr = xml.CreateAttribute("Q");
            attr.Value = peq.Q.ToString("N1");
            pBand.Attributes.Append(attr);

            attr = xml.CreateAttribute("Ripple");
            attr.Value = peq.ripple.ToString("N1");
            pBand.Attributes.Append(attr);

            pNode.AppendChild(pBand);
        }
        /// <summary>
        /// Same Band format for a phase-EQ band, without prototype or ripple and with Angle where
        /// the other overload writes Gain.
        /// </summary>
        private void WriteXMLPEQFilterParams(System.Xml.XmlDocument xml, XmlNode pNode, PhaseEQParams pheq)
        {
            XmlNode pBand = xml.CreateElement("Band");
            if (pBand == null) return;

            XmlAttribute attr = xml.CreateAttribute("Value");
            attr.Value = pheq.enable ? "ON" : "OFF";
            pBand.Attributes.Append(attr);

            attr = xml.CreateAttribute("Type");
            switch (pheq.type)
            {
                case EQFilterType.BELLCQ: attr.Value = "Bell"; break;
                case EQFilterType.BELLRBJ: attr.Value = "Bell"; break;
                case EQFilterType.LOSHELF6: attr.Value = "ShelvingLP 6dB"; break;
                case EQFilterType.HISHELF6: attr.Value = "ShelvingHP 6dB"; break;
                case EQFilterType.LOSHELF12: attr.Value = "ShelvingLP 12dB"; break;
                case EQFilterType.HISHELF12: attr.Value = "ShelvingHP 12dB"; break;
                case EQFilterType.LOPASS6: attr.Value = "LowPass 6dB"; break;
                case EQFilterType.LOPASS6h: attr.Value = "LowPass 6dB"; break;
                case EQFilterType.HIPASS6: attr.Value = "HighPass 6dB"; break;
                case EQFilterType.HIPASS6h: attr.Value = "HighPass 6dB"; break;
                case EQFilterType.LOPASS12: attr.Value = "LowPass 12dB"; break;
                case EQFilterType.LOPASS12h: attr.Value = "LowPass 12dB"; break;
                case EQFilterType.HIPASS12: attr.Value = "HighPass 12dB"; break;
                case EQFilterType.HIPASS12h: attr.Value = "HighPass 12dB"; break;
                case EQFilterType.BP: attr.Value = "BandPass"; break;
                case EQFilterType.BPH: attr.Value = "BandPass"; break;
                case EQFilterType.LOPASS: attr.Value = "Resonant LP"; break;
                case EQFilterType.HIPASS: attr.Value = "Resonant HP"; break;
                case EQFilterType.NOTCH: attr.Value = "Notch"; break;
                case EQFilterType.ALLPASS_PHASE: attr.Value = "AllPass angle"; break;
                case EQFilterType.ALLPASS_180: attr.Value = "AllPass 180°"; break;
                case EQFilterType.BELLRBJ2: attr.Value = "BristowJohnson"; break;
                case EQFilterType.LOSHELF2: attr.Value = "ShelvingLP VariQ"; break;
                case EQFilterType.HISHELF2: attr.Value = "ShelvingHP VariQ"; break;
                case EQFilterType.BLT: attr.Value = "Linkwitz Transform"; break;
            }
            pBand.Attributes.Append(attr);

            attr = xml.CreateAttribute("Freq");
            attr.Value = pheq.freq.ToString("N1");
            pBand.Attributes.Append(attr);

            attr = xml.CreateAttribute("Angle");
            attr.Value = pheq.angle.ToString("N1");
            pBand.Attributes.Append(attr);

            attr = xml.CreateAttribute("Q");
            attr.Value = pheq.Q.ToString("N1");
            pBand.Attributes.Append(attr);

            pNode.AppendChild(pBand);
        }

        /// <summary>
        /// Reads one record into tmp in SaveInFile's order, adjusted by revision. HWOUTL blocks
        /// before EQIN2 read nothing. The type int exists only from SPLITEQTYPE, so otherwise
        /// eqtype keeps the caller's value. Numeric fields are doubles before EQPARAMS_MEMOPT.
        /// Prototypes exist from PROTnRIPPLE, the two enable flags from BTAUDIO, and the speaker
        /// freq and Q from LINKWITZTRANSFORM.
        /// </summary>
        private void LoadFromFile(int rev, System.IO.BinaryReader fp, EQChannelParams tmp, ref EQType eqtype)
        {
            if (my_tab == ApplicationTab.HWOUTL && rev < RevChange.EQIN2)
                return;

            if (rev >= RevChange.SPLITEQTYPE)
                eqtype = (EQType)fp.ReadInt32(); // used type

            if (rev < RevChange.EQPARAMS_MEMOPT)
            {
                double gain;
                for (int i = 0; i < CommonDef.NUMBAND_GEQ30; i++)
                {
                    gain = fp.ReadDouble();
                    tmp.geq30[i].gain = (float)gain;
                }
            }
            else
            {
                for (int i = 0; i < CommonDef.NUMBAND_GEQ30; i++)
                    tmp.geq30[i].gain = fp.ReadSingle();
            }

            for (int i = 0; i < CommonDef.NUMBAND_PEQ5; i++)
            {
                tmp.peq5[i].type = (EQFilterType)fp.ReadInt32();
                int iEnable = fp.ReadInt32();
                // Only a stored value of exactly 1 reads as enabled; any other integer gives
                // false.
                tmp.peq5[i].enable = iEnable == 1 ? true : false;
                if (rev < RevChange.EQPARAMS_MEMOPT)
                {
                    double param;
                    param = fp.ReadDouble();
                    tmp.peq5[i].freq = (float)param;
                    param = fp.ReadDouble();
                    tmp.peq5[i].gain = (float)param;
                    param = fp.ReadDouble();
                    tmp.peq5[i].Q = (float)param;
                    param = fp.ReadDouble();
                    tmp.peq5[i].ripple = (float)param;
                }
                else
                {
                    tmp.peq5[i].freq = fp.ReadSingle();
                    tmp.peq5[i].gain = fp.ReadSingle();
                    tmp.peq5[i].Q = fp.ReadSingle();
                    tmp.peq5[i].ripple = fp.ReadSingle();
                }
                if (rev >= RevChange.PROTnRIPPLE)
                    tmp.peq5[i].prot = (EQProt)fp.ReadInt32();
                else
                {
                    // Files before PROTnRIPPLE have no prototype, so it is derived from the filter
                    // type, falling back to BUTTER when the type yields NOTSET.
                    tmp.peq5[i].prot = Utility.GetPrototypeFromType(tmp.peq5[i].type);
                    if (tmp.peq5[i].prot == EQProt.NOTSET)
                        tmp.peq5[i].prot = EQProt.BUTTER;
                }
            }
            for (int i = 0; i < CommonDef.NUMBAND_PEQ10; i++)
            {
                tmp.peq10[i].type = (EQFilterType)fp.ReadInt32();
                int iEnable = fp.ReadInt32();
                tmp.peq10[i].enable = iEnable == 1 ? true : false;
                if (rev < RevChange.EQPARAMS_MEMOPT)
                {
                    double param;
                    param = fp.ReadDouble();
                    tmp.peq10[i].freq = (float)param;
                    param = fp.ReadDouble();
                    tmp.peq10[i].gain = (float)param;
                    param = fp.ReadDouble();
                    tmp.peq10[i].Q = (float)param;
                    param = fp.ReadDouble();
                    tmp.peq10[i].ripple = (float)param;
                }
                else
                {
                    tmp.peq10[i].freq = fp.ReadSingle();
                    tmp.peq10[i].gain = fp.ReadSingle();
                    tmp.peq10[i].Q = fp.ReadSingle();
                    tmp.peq10[i].ripple = fp.ReadSingle();
                }
                if (rev >= RevChange.PROTnRIPPLE)
                    tmp.peq10[i].prot = (EQProt)fp.ReadInt32();
                else
                {
                    tmp.peq10[i].prot = Utility.GetPrototypeFromType(tmp.peq10[i].type);
                    if (tmp.peq10[i].prot == EQProt.NOTSET)
                        tmp.peq10[i].prot = EQProt.BUTTER;
                }
            }
            for (int i = 0; i < CommonDef.NUMBAND_PhEQ; i++)
            {
                tmp.pheq[i].type = (EQFilterType)fp.ReadInt32();
                int iEnable = fp.ReadInt32();
                tmp.pheq[i].enable = iEnable == 1 ? true : false;
                if (rev < RevChange.EQPARAMS_MEMOPT)
                {
                    double param;
                    param = fp.ReadDouble();
                    tmp.pheq[i].freq = (float)param;
                    param = fp.ReadDouble();
                    tmp.pheq[i].angle = (float)param;
                    param = fp.ReadDouble();
                    tmp.pheq[i].Q = (float)param;
                }
                else
                {
                    tmp.pheq[i].freq = fp.ReadSingle();
                    tmp.pheq[i].angle = fp.ReadSingle();
                    tmp.pheq[i].Q = fp.ReadSingle();
                }

            }
            if (rev >= RevChange.BTAUDIO)
            {
                int iEnable = fp.ReadInt32();
                tmp.bEnable_peq10_v15b = iEnable == 1 ? true : false;
                iEnable = fp.ReadInt32();
                tmp.bEnable_pheq_v15b = iEnable == 1 ? true : false;
            }

            if (rev >= RevChange.LINKWITZTRANSFORM)
            {
                // LFxEQのWarpingパラメータ
                tmp.speaker_freq = fp.ReadSingle();
                tmp.speaker_q = fp.ReadSingle();
            }
        }
        /// <summary>
        /// Loads one record per channel through LoadParams without sending, using the same range
        /// rules as the compressor block: ch −1 covers NumMod channels, or NumChMax for files
        /// before BLOCK_NUMCHMAX. Indices from NumChMax up are reset to defaults, and every index
        /// still consumes a record.
        /// </summary>
        public override bool LoadLiveMemDataFromFile_Binary(int rev, System.IO.BinaryReader fp, int lv, int ch, int NumChMax)
        {
            if (rev >= RevChange.BLOCK_NUMCHMAX && lv >= NumLive)
            {
                return true;
            }

            // HWOUTL blocks in files before EQIN2 hold no EQ data, so the block keeps its current
            // values and nothing is read.
            if (my_tab == ApplicationTab.HWOUTL && rev < RevChange.EQIN2)
                return true;

            EQType eqtype = EQType.V15E;

            // Before SPLITEQTYPE one type int precedes all channel records and applies to all of
            // them; from that revision each record carries its own.
            if (rev < RevChange.SPLITEQTYPE)
                eqtype = (EQType)fp.ReadInt32(); // used type

            int s = ch;
            int e = ch + 1;
            if (ch == -1)
            {
                s = 0;
                e = NumMod;
                if (rev < RevChange.BLOCK_NUMCHMAX) e = NumChMax;
            }

            for (int i = s; i < e; i++)
            {
                EQChannelParams tmp = new EQChannelParams(device.GetSampleRate(), GetDefaultEQType(device.FWType));
                LoadFromFile(rev, fp, tmp, ref eqtype);

                // For files before LINKWITZTRANSFORM, on IsFWHEDD devices at the HWOUT tab, V15F
                // is loaded as V15H. Because eqtype carries over between iterations, a block-level
                // V15F stays mapped for every channel of an old-format block.
                if (rev < RevChange.LINKWITZTRANSFORM)
                {
                    if (device.IsFWHEDD)
                    {
                        if (my_tab == ApplicationTab.HWOUT)
                        {
                            if (eqtype == EQType.V15F)
                                eqtype = EQType.V15H;
                        }
                    }
                }

                if (i < NumChMax)
                {
                    if (lv >= 0 && i < NumMod)
                        LoadParams(lv, i, (int)eqtype, tmp, false);
                }
                else if (lv >= 0)
                {
                    SetDefaultParams(lv, i, false);
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the type, the band count nSez returned by Utility.EnableBandVector, and a
        /// redesigned bank. When the device firmware revision is below the SPLITEQTYPE change,
        /// every channel of slot lv gets the type; otherwise only ch does. A negative ch changes
        /// nothing.
        /// </summary>
        public void SetEQType(int lv, int ch, EQType type)
        {
            if (ch < 0) return;
            if (ch >= NumMod) return;

            bool[] ch_band = null;
            int nSez = Utility.EnableBandVector(type, ref ch_band);

            int s = ch;
            int e = ch + 1;
            if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.SPLITEQTYPE))
            {
                s = 0;
                e = NumMod;
            }
            for (int c = s; c < e; c++)
            {
                live[lv].channel[c].curr_eq = type;
                live[lv].channel[c].nSez = nSez;
                Utility.DesignEqBank(type, live[lv].channel[c], device.GetSampleRate());
            }
        }

        /// <summary>
        /// Redesigns every channel's bank in every live slot for the new rate, keeping each
        /// channel's type and settings.
        /// </summary>
        public override void OnSampleRateChange(int NewVal)
        {
            for (int lv = 0; lv < NumLive; lv++)
            {
                for (int ch = 0; ch < NumMod; ch++)
                {
                    Utility.DesignEqBank(live[lv].channel[ch].curr_eq, live[lv].channel[ch], NewVal);
                }
            }
        }

        /// <summary>
        /// Builds the preset table from prmask, with every entry at this firmware's default type,
        /// then resets each entry through SetDefaultHWPreset.
        /// </summary>
        public override void InitHWPreset(byte[] prmask)
        {
            EQType eqtype = GetDefaultEQType(device.FWType);
            hwpreset = new EQHWPresetParams(NumMod, prmask, device.extHWctr, device.GetSampleRate(), eqtype);
            SetDefaultHWPreset();
        }
        /// <summary>
        /// Maps the used-bit list and current selection to a flat index with
        /// device.GetHWPresetIndex; a negative or too-large index yields null from the
        /// bounds-checked overload.
        /// </summary>
        public override object GetHWPreset(int ch, int[] curr_sel)
        {
            if (hwpreset == null) return null;
            if (ch >= hwpreset.channel.Length) return null;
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
        /// <summary>
        /// Resets every entry of every channel that has an array to the default EQ for this
        /// firmware and tab.
        /// </summary>
        public override void SetDefaultHWPreset()
        {
            EQType eqtype = GetDefaultEQType(device.FWType);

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
        /// <summary>
        /// Defaults one entry, or that entry in each selected channel when ch is negative. An hwpr
        /// at or past the array length changes nothing, so surplus records from the binary loader
        /// have no effect. Nothing is sent to the DSP.
        /// </summary>
        public override void SetDefaultHWPreset(int ch, int hwpr)
        {
            if (ch >= NumMod) return;
            if (ch >= 0 && hwpreset.channel[ch] == null) return;

            bool[] ch_mask = new bool[NumMod];

            if (ch >= 0)    // 1ch
            {
                if (hwpr < hwpreset.channel[ch].Length)
                {
                    // ディフォルト値を設定
                    hwpreset.channel[ch][hwpr] = new EQChannelParams(device.GetSampleRate(), GetDefaultEQType(device.FWType));
                }
            }
            else // マルチ
            {
                List<int> selchannels = nucore.ChannelSelList;
                foreach (int mych in selchannels)
                {
                    if (mych == -1) continue;
                    if (hwpreset.channel[mych] != null && hwpr < hwpreset.channel[mych].Length)
                    {
                        // ディフォルト値を設定
                        hwpreset.channel[mych][hwpr] = new EQChannelParams(device.GetSampleRate(), GetDefaultEQType(device.FWType));
                        ch_mask[mych] = true;
                    }
                }
            }
        }
        /// <summary>
        /// p must be an EQChannelParams array. Each destination entry passes its own current type
        /// as wParam, so only values come from the source. Only the overlapping count is loaded,
        /// and later destination entries stay as they were.
        /// </summary>
        public override void CopyHWPreset(int dstch, object p)
        {
            if (p == null) return;
            if (hwpreset.channel[dstch] == null) return;
            int cnt = Math.Min(hwpreset.channel[dstch].Length, (p as EQChannelParams[]).Length);
            for (int hwpr = 0; hwpr < cnt; hwpr++)
                LoadHWPreset(dstch, hwpr, (int)hwpreset.channel[dstch][hwpr].curr_eq, (object)(p as EQChannelParams[])[hwpr]);
        }
        /// <summary>
        /// Same steps as LoadParams, with wParam as the type and SetLimits applied to p in place,
        /// but the target is the hardware preset table and nothing is sent to the DSP.
        /// </summary>
        public override void LoadHWPreset(int ch, int hwpr, int wParam, object p)
        {
            if (p == null) return;
            if (ch >= NumMod) return;
            if (hwpreset.channel[ch] == null) return;
            if (hwpr >= hwpreset.channel[ch].Length) return;

            bool bforce = false;

            ((EQChannelParams)p).SetLimits();

            hwpreset.channel[ch][hwpr].curr_eq = (EQType)wParam;
            int sr = device.GetSampleRate();
            EQType etype2 = EQType.UNKNOWN;
            if (!bforce) etype2 = hwpreset.channel[ch][hwpr].curr_eq;
            hwpreset.channel[ch][hwpr].Copy((EQChannelParams)p, sr, etype2);
            Utility.DesignEqBank(hwpreset.channel[ch][hwpr].curr_eq, hwpreset.channel[ch][hwpr], sr);
        }
        /// <summary>
        /// Copies the preset matching the current selection into live slot lv, keeping each live
        /// channel's current type. A channel without a match keeps its values.
        /// </summary>
        public override void LoadHWPreset(int lv, int ch, int[] curr_sel)
        {
            int s = ch;
            int e = ch + 1;
            if (ch == -1)
            {
                s = 0;
                e = NumMod;
            }
            for (int i = s; i < e; i++)
            {
                EQChannelParams p = GetHWPreset(i, curr_sel) as EQChannelParams;
                if (p != null)
                {
                    // For SOLNEREX5_2 and X9500HX on the INPUT tab, the enable, gain and freq of
                    // the first and last PEQ5 bands survive the preset copy. They are saved here,
                    // restored after Copy, and the bank is redesigned so the restored values take
                    // effect.
                    bool bEnable_low_l = live[lv].channel[i].peq5[0].enable;
                    bool bEnable_hi_l = live[lv].channel[i].peq5[CommonDef.NUMBAND_PEQ5-1].enable;
                    float gain_low_l = live[lv].channel[i].peq5[0].gain;
                    float gain_hi_l = live[lv].channel[i].peq5[CommonDef.NUMBAND_PEQ5-1].gain;
                    float freq_low_l = live[lv].channel[i].peq5[0].freq;
                    float freq_hi_l = live[lv].channel[i].peq5[CommonDef.NUMBAND_PEQ5-1].freq;

                    live[lv].channel[i].Copy(p, device.GetSampleRate(), GetEQType(lv, i));
                    if ((device.FWType == FWType.SOLNEREX5_2 || device.FWType == FWType.X9500HX) && my_tab == ApplicationTab.INPUT)
                    {
                        live[lv].channel[i].peq5[0].enable = bEnable_low_l;
                        live[lv].channel[i].peq5[CommonDef.NUMBAND_PEQ5-1].enable = bEnable_hi_l;
                        live[lv].channel[i].peq5[0].gain = gain_low_l;
                        live[lv].channel[i].peq5[CommonDef.NUMBAND_PEQ5-1].gain = gain_hi_l;
                        live[lv].channel[i].peq5[0].freq = freq_low_l;
                        live[lv].channel[i].peq5[CommonDef.NUMBAND_PEQ5-1].freq = freq_hi_l;
                        Utility.DesignEqBank(GetEQType(lv, i), live[lv].channel[i], device.GetSampleRate());
                    }
                }
            }
        }
        /// <summary>
        /// For each channel writes a 32-bit count and that many records; a channel without a table
        /// writes count 0 so the reader stays in step.
        /// </summary>
        public override void SaveHWPresetDataInFile_Binary(System.IO.BinaryWriter fp, int ch)
        {
            int s = ch;
            int e = ch + 1;
            if (ch == -1)
            {
                s = 0;
                e = NumMod;
            }
            for (int i = s; i < e; i++)
            {
                int cnt = 0;
                if (hwpreset != null && hwpreset.channel[i] != null)
                {
                    cnt = hwpreset.channel[i].Length;
                    fp.Write(cnt);
                    for (int j = 0; j < cnt; j++)
                        SaveInFile(fp, hwpreset.channel[i][j]);
                }
                else
                {
                    fp.Write(cnt);
                }
            }
        }
        /// <summary>
        /// Reads each channel's count and all of its records even without a local table, so the
        /// stream is fully consumed. HWOUTL blocks before EQIN2 read nothing and return true.
        /// </summary>
        public override bool LoadHWPresetDataFromFile_Binary(int rev, System.IO.BinaryReader fp, int ch)
        {
            if (my_tab == ApplicationTab.HWOUTL && rev < RevChange.EQIN2)
                return true;

            // Records before SPLITEQTYPE carry no type, so every preset loaded from such a file
            // takes V15E; newer records overwrite eqtype each time.
            EQType eqtype = EQType.V15E;

            int s = ch;
            int e = ch + 1;
            if (ch == -1)
            {
                s = 0;
                e = NumMod;
            }
            for (int i = s; i < e; i++)
            {
                int cnt = fp.ReadInt32();
                for (int j = 0; j < cnt; j++)
                {
                    EQChannelParams tmp = new EQChannelParams(device.GetSampleRate(), GetDefaultEQType(device.FWType));
                    LoadFromFile(rev, fp, tmp, ref eqtype);
                    if (hwpreset != null && hwpreset.channel[i] != null)
                    {
                        if (j < hwpreset.channel[i].Length)
                        {
                            LoadHWPreset(i, j, (int)eqtype, (object)tmp);
                        }
                        else
                        {
                            SetDefaultHWPreset(i, j);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// One live slot: numch channels, each built at sample rate SR with the same EQ type.
        /// </summary>
        private class EQPresetParams
        {
            public EQChannelParams[] channel;
            public EQPresetParams(int numch, int SR, EQType eqtype)
            {
                channel = new EQChannelParams[numch];
                for (int ch = 0; ch < numch; ch++)
                    channel[ch] = new EQChannelParams(SR, eqtype);
            }
        }
        /// <summary>
        /// For each channel, preset_used keeps prmask's eight bits and channel holds one entry per
        /// combination of positions of the used controls. The count is the product of
        /// hwctrl.num_pos over the set bits: bits 0 and 1 with num_pos 2 and 5 give 10 entries. cnt
        /// starts unset, so a byte with no bits set leaves the channel array null.
        /// </summary>
        private class EQHWPresetParams
        {
            public EQChannelParams[][] channel;
            public bool[][] preset_used;
            public EQHWPresetParams(int numch, byte[] prmask, ExternalHWControl hwctrl, int SR, EQType eqtype)
            {
                channel = new EQChannelParams[numch][];
                preset_used = new bool[numch][];

                for (int ch = 0; ch < numch; ch++)
                {
                    preset_used[ch] = new bool[8];
                    //内部プリセットを除いて、すべての組み合わせの数を求める
                    int? cnt = null;
                    for (int i = 0; i < 8; i++)
                    {
                        bool bUsed = ((prmask[ch] >> i) & 0x01) == 1 ? true : false;
                        preset_used[ch][i] = bUsed;
                        if (bUsed)
                        {
                            if (!cnt.HasValue) cnt = 1;
                            cnt *= hwctrl.num_pos[i];
                        }
                    }
                    if (cnt.HasValue)
                    {
                        channel[ch] = new EQChannelParams[cnt.Value];
                        for (int hwpr = 0; hwpr < cnt.Value; hwpr++)
                            channel[ch][hwpr] = new EQChannelParams(SR, eqtype);
                    }
                }
            }
        }
    }
}
