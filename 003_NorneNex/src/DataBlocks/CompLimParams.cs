/*
 * Keeps compressor/limiter settings for one device block and pushes them to the DSP. It holds a
 * live array of presets, each with one CompLimChannelParams per channel, and an optional
 * hardware-preset table keyed by combinations of external-control positions. Edits come in through
 * SetDefaultParams, LoadParams, CopyParams, LoadCompLimParamDirect and the HW preset loaders.
 * These write into the live or hwpreset arrays and, when asked, send
 * nucore.DSPSendCommand/DSPSendCommandIO commands whose mix depends on my_tab and IsCompLimTyped.
 * SaveInFile and LoadFromFile share one binary record layout whose optional fields also depend on
 * IsCompLimTyped, so writer and reader must run under the same tab type. InitHWPreset has to run
 * before the HW preset methods that index hwpreset without a null check.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml; // for XML 

using CommonDefLibrary;
using Shared;

namespace veltaVik.DataBlocks
{
    //---------------------------------------------------------------------
    //	[CompLim]
    //---------------------------------------------------------------------
    public class CompLimParams : GenericBlockParams
    {
        /// <summary>
        /// One preset per live slot, indexed by lv, each with NumMod channel entries; the
        /// constructor fills every slot, and the methods below index channels without null checks.
        /// </summary>
        private CompLimPresetParams[] live;
        /// <summary>
        /// Null until InitHWPreset builds it; the getters treat null as "no presets", but
        /// SetDefaultHWPreset, CopyHWPreset and the per-entry LoadHWPreset index it directly and
        /// need it built.
        /// </summary>
        private CompLimHWPresetParams hwpreset;

        /// <summary>
        /// Allocates NUMBLOCKLIVE_CompLimLOW live slots and fills each with defaults at the
        /// device's current sample rate, with bSendDSP false so nothing is sent during
        /// construction.
        /// </summary>
        public CompLimParams(NUCoreApp obj, DeviceParams dev, ApplicationTab _my_tab, int _dir) : base(obj, dev, _my_tab, _dir)
        {
            hwpreset = null;
            live = new CompLimPresetParams[CommonDef.NUMBLOCKLIVE_CompLimLOW];
            for (int i = 0; i < CommonDef.NUMBLOCKLIVE_CompLimLOW; i++)
                SetDefaultParams(i, false);
        }
        /// <summary>
        /// Returns the stored channel object itself (a class reference), so a caller that edits it
        /// changes live state directly; an lv or ch past the upper bounds yields null.
        /// </summary>
        public override object GetParams(int lv, int ch)
        {
            if (lv >= ParamLibrary.NumLive(live, 0)) return null;
            if (ch >= NumMod) return null;
            return live[lv].channel[ch];
        }
        /// <summary>
        /// Replaces the whole slot lv with a freshly built preset, using the same per-channel
        /// default rules as the per-channel overload.
        /// </summary>
        public override void SetDefaultParams(int lv, bool bSendDSP)
        {
            // The bound comes from ParamLibrary.NumLive(live, 0), the same guard used by the other
            // live-slot methods in this class.
            if (lv >= ParamLibrary.NumLive(live, 0)) return;

            live[lv] = new CompLimPresetParams(NumMod, device.GetSampleRate(), device.FWType, my_tab);

            if (bSendDSP)
            {
                // Rebuilds each channel again through the per-channel overload, with its own
                // sending off, so that only the combined commands below reach the DSP.
                for (int ch = 0; ch < NumMod; ch++)
                    SetDefaultParams(lv, ch, false);

                // All channels were reset, so the mask is all true and one COMPCHANGE covers them,
                // with no single channel's parameter object attached.
                bool[] ch_mask = new bool[NumMod];
                for (int ch = 0; ch < NumMod; ch++) ch_mask[ch] = true;
                nucore.DSPSendCommand(device.ID, false, DSP_AudioFilter.COMPCHANGE, lv, ch_mask, (int)my_tab, null, null);
                // The second command depends on the tab: COMPCHANGE2 to this device for typed
                // tabs, a center-delay location update for OUTPUTSDELAY, otherwise COMPCHANGE2
                // with device id 0.
                if (device.IsCompLimTyped(my_tab))
                {
                    nucore.DSPSendCommandIO(device.ID, false, DSP_AudioFilter.COMPCHANGE2, lv, 0, (int)my_tab, null, null);
                }
                else if (my_tab == ApplicationTab.OUTPUTSDELAY)
                {
                    nucore.DSPSendCommandIO(device.ID, false, DSP_AudioFilter.CENTERDELAYLOCATIONCHANGE, 0, 0, (int)my_tab, null, null);
                }
                else
                {
                    nucore.DSPSendCommandIO(0, false, DSP_AudioFilter.COMPCHANGE2, lv, 0, (int)my_tab, null, null);
                }
            }
        }
        /// <summary>
        /// Resets one channel when ch &gt;= 0, or every channel in nucore.ChannelSelList when ch is
        /// negative, and optionally sends the result. In both paths only the LOUDNESS tab on
        /// firmware other than SOLNEREX5_2 can set bPerfectXL, and it does so for channels below
        /// NUMCH_LRONLY. Every other branch builds the same default with bPerfectXL false.
        /// </summary>
        public override void SetDefaultParams(int lv, int ch, bool bSendDSP)
        {
            if (lv >= ParamLibrary.NumLive(live, 0)) return;
            if (ch >= NumMod) return;

            // Starts all false; each path marks only the channels it reset, and COMPCHANGE applies
            // to exactly the marked channels.
            bool[] ch_mask = new bool[NumMod];

            if (ch >= 0)    // 1ch
            {
                // ディフォルト値を設定
                if (my_tab == ApplicationTab.LOUDNESS)
                {
                    if (device.FWType == FWType.SOLNEREX5_2)
                    {
                        live[lv].channel[ch] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    else
                    {
                        bool bPerfectXL = ch < CommonDef.NUMCH_LRONLY ? true : false;
                        live[lv].channel[ch] = new CompLimChannelParams(device.GetSampleRate(), bPerfectXL, device.FWType, my_tab);
                    }
                }
                else if (device.FWType == FWType.SOLNEREX5_2 && my_tab == ApplicationTab.INPUT)
                {
                    live[lv].channel[ch] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                }
                else if (device.FWType == FWType.X9500HX && my_tab == ApplicationTab.INPUT)
                {
                    live[lv].channel[ch] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                }
                else if (device.FWType == FWType.SOLNEREX7 && my_tab == ApplicationTab.INPUT)
                {
                    live[lv].channel[ch] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                }
                else if (device.FWType == FWType.XGIGA && my_tab == ApplicationTab.INPUT)
                {
                    live[lv].channel[ch] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                }
                else if (device.FWType == FWType.X9500HII && my_tab == ApplicationTab.INPUT)
                {
                    live[lv].channel[ch] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                }
                else
                {
                    live[lv].channel[ch] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                }

                // DSPへ送信
                if (bSendDSP)
                {
                    // Only channel ch is marked, and its new entry travels as the parameter
                    // object.
                    if (ch < NumMod) ch_mask[ch] = true;
                    nucore.DSPSendCommand(device.ID, false, DSP_AudioFilter.COMPCHANGE, lv, ch_mask, (int)my_tab, null, live[lv].channel[ch]);
                    if (device.IsCompLimTyped(my_tab))
                        nucore.DSPSendCommandIO(device.ID, false, DSP_AudioFilter.COMPCHANGE2, lv, ch, (int)my_tab, null, live[0].channel[ch]);
                    else if (my_tab== ApplicationTab.OUTPUTSDELAY)
                    {
                        // For OUTPUTSDELAY a second COMPCHANGE carries the center channel's entry
                        // with only the center bit set, and the center-delay location update
                        // follows it.
                        ch_mask = new bool[NumMod];
                        ch_mask[CommonDef.CHANNEL_ORDER.CENTER] = true;
                        nucore.DSPSendCommand(device.ID, false, DSP_AudioFilter.COMPCHANGE, lv, ch_mask, (int)my_tab, null, live[lv].channel[CommonDef.CHANNEL_ORDER.CENTER]);
                        nucore.DSPSendCommandIO(device.ID, false, DSP_AudioFilter.CENTERDELAYLOCATIONCHANGE, lv, 0, (int)my_tab, null, null);
                    }
                    else
                    {
                        nucore.DSPSendCommandIO(device.ID, false, DSP_AudioFilter.COMPCHANGE2, lv, 0, (int)my_tab, null, null);
                    }
                }
            }
            else // マルチ
            {
                // The UI's selection list decides which channels are reset; entries equal to -1
                // are skipped.
                List<int> selchannels = nucore.ChannelSelList;
                foreach (int mych in selchannels)
                {
                    if (mych == -1) continue;
                    // ディフォルト値を設定
                    if (my_tab == ApplicationTab.LOUDNESS)
                    {
                        if (device.FWType == FWType.SOLNEREX5_2)
                        {
                            live[lv].channel[mych] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                        }
                        else
                        {
                            bool bPerfectXL = mych < CommonDef.NUMCH_LRONLY ? true : false;
                            live[lv].channel[mych] = new CompLimChannelParams(device.GetSampleRate(), bPerfectXL, device.FWType, my_tab);
                        }
                    }
                    else if (device.FWType == FWType.SOLNEREX5_2 && my_tab == ApplicationTab.INPUT)
                    {
                        live[lv].channel[mych] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    else if (device.FWType == FWType.X9500HX && my_tab == ApplicationTab.INPUT)
                    {
                        live[lv].channel[mych] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    else if (device.FWType == FWType.SOLNEREX7 && my_tab == ApplicationTab.INPUT)
                    {
                        live[lv].channel[mych] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    else if (device.FWType == FWType.XGIGA && my_tab == ApplicationTab.INPUT)
                    {
                        live[lv].channel[mych] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    else if (device.FWType == FWType.X9500HII && my_tab == ApplicationTab.INPUT)
                    {
                        live[lv].channel[mych] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    else
                    {
                        live[lv].channel[mych] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    // Marks each reset channel so the single COMPCHANGE below covers the whole
                    // selection.
                    ch_mask[mych] = true;
                }
                // DSPへ送信
                if (bSendDSP)
                {
                    // The combined command carries the first selected channel's entry as its
                    // parameter object, so selchannels[0] must be a valid channel index when
                    // sending.
                    nucore.DSPSendCommand(device.ID, false, DSP_AudioFilter.COMPCHANGE, lv, ch_mask, (int)my_tab, null, live[lv].channel[selchannels[0]]);
                    if (device.IsCompLimTyped(my_tab))
                        nucore.DSPSendCommandIO(device.ID, false, DSP_AudioFilter.COMPCHANGE2, lv, 1, (int)my_tab, null, live[0].channel[selchannels[0]]);
                    else if (my_tab == ApplicationTab.OUTPUTSDELAY)
                    {
                        ch_mask = new bool[NumMod];
                        ch_mask[CommonDef.CHANNEL_ORDER.CENTER] = true;
                        nucore.DSPSendCommand(device.ID, false, DSP_AudioFilter.COMPCHANGE, lv, ch_mask, (int)my_tab, null, live[lv].channel[selchannels[0]]);
                        nucore.DSPSendCommandIO(0, false, DSP_AudioFilter.CENTERDELAYLOCATIONCHANGE, lv, 0, (int)my_tab, null, null);
                    }
                    else
                        nucore.DSPSendCommandIO(0, false, DSP_AudioFilter.COMPCHANGE2, lv, 1, (int)my_tab, null, null);
                }
            }
        }
        /// <summary>
        /// A copy is a LoadParams into the destination slot and channel with wParam 0, so it gets
        /// the same clamping, gain recomputation and optional DSP send.
        /// </summary>
        public override void CopyParams(int dstlv, int dstch, object lParam, object p, bool bSendDSP)
        {
            if (p == null) return;
            LoadParams(dstlv, dstch, 0, p, bSendDSP);
        }
        /// <summary>
        /// Clamps the source p, prepares the destination's fixed fields and gains, copies p into
        /// the destination and optionally sends it. SetLimits and the 48 kHz cap modify the
        /// caller's object p itself rather than a copy. A null p or an lv or ch past the upper
        /// bounds leaves everything unchanged.
        /// </summary>
        public override void LoadParams(int lv, int ch, int wParam, object p, bool bSendDSP)
        {
            if (p == null) return;
            if (lv >= ParamLibrary.NumLive(live, 0)) return;
            if (ch >= NumMod) return;

            bool bCompGain = false;
            bool bLimGain = false;

            ((CompLimChannelParams)p).SetLimits();

            // At 48 kHz both corner frequencies are capped: a comp_fc above
            // COMPPARAM_48KLIMIT.FC_MAX becomes exactly FC_MAX, while values at or below it pass
            // through unchanged; lim_fc is capped the same way.
            if (device.GetSampleRate() == (int)FSSRGet.SR_48k)
            {
                if (((CompLimChannelParams)p).comp_fc > CommonDef.COMPPARAM_48KLIMIT.FC_MAX)
                    ((CompLimChannelParams)p).comp_fc = CommonDef.COMPPARAM_48KLIMIT.FC_MAX;
                if (((CompLimChannelParams)p).lim_fc > CommonDef.LIMITPARAM_48KLIMIT.FC_MAX)
                    ((CompLimChannelParams)p).lim_fc = CommonDef.LIMITPARAM_48KLIMIT.FC_MAX;
            }
            // These fields are set on the destination before Copy. An IsHEDDV5 device on the
            // LOUDNESS tab at channel NUMCH_3_2 or above gets function type 1 and gain mask 3;
            // every other case gets 0 and 7, and the limit mask is set to 1 in all cases.
            live[lv].channel[ch].xl_ch_func_type = (device.IsHEDDV5 && ch >= CommonDef.NUMCH_3_2 && my_tab == ApplicationTab.LOUDNESS) ? 1 : 0;
            live[lv].channel[ch].xl_gain_class_mask = (device.IsHEDDV5 && ch >= CommonDef.NUMCH_3_2 && my_tab == ApplicationTab.LOUDNESS) ? 3 : 7;
            live[lv].channel[ch].xl_limit_class_mask = 1;

            // comp gain
            live[lv].channel[ch].comp_gain = (float)GetAppropriateCompGain(live[lv].channel[ch]);
            // limit gain
            live[lv].channel[ch].lim_gain = (float)GetAppropriateLimGain(live[lv].channel[ch]);

            // The gains were just derived from the destination's previous values and flags; Copy
            // then brings in p at the current sample rate with both gain flags false.
            live[lv].channel[ch].Copy((CompLimChannelParams)p, device.GetSampleRate(), bCompGain, bLimGain);

            // Nothing is sent unless bSendDSP is set and device.IsActiveIfLight reports this
            // channel active on this tab.
            if (bSendDSP && device.IsActiveIfLight(my_tab, ch))
            {
                bool[] ch_mask = new bool[NumMod];
                // Typed tabs send only COMPCHANGE for the one channel, without a follow-up IO
                // command.
                if (device.IsCompLimTyped(my_tab))
                {
                    ch_mask[ch] = true;
                    nucore.DSPSendCommand(device.ID, false, DSP_AudioFilter.COMPCHANGE, lv, ch_mask, (int)my_tab, null, live[lv].channel[ch]);
                }
                else if (my_tab == ApplicationTab.OUTPUTSDELAY)
                {
                    // On OUTPUTSDELAY the center channel is sent alone. Any other channel sends
                    // COMPCHANGE with an all-true mask that first goes through
                    // nucore.CreateMultiSelChannelList with ch. Channel 0 also sends the
                    // center-delay location update with its own entry.
                    if (ch == CommonDef.CHANNEL_ORDER.CENTER)
                    {
                        ch_mask[ch] = true;
                        nucore.DSPSendCommand(device.ID, false, DSP_AudioFilter.COMPCHANGE, lv, ch_mask, (int)my_tab, null, live[lv].channel[ch]);
                    }
                    else
                    {
                        for (int i = 0; i < NumMod; i++) ch_mask[i] = true;
                        nucore.CreateMultiSelChannelList(ch_mask, ch_mask.Length, ch);
                        nucore.DSPSendCommand(device.ID, false, DSP_AudioFilter.COMPCHANGE, lv, ch_mask, (int)my_tab, null, live[lv].channel[ch]);

                        if (ch == 0) // front
                            nucore.DSPSendCommandIO(device.ID, false, DSP_AudioFilter.CENTERDELAYLOCATIONCHANGE, lv, ch, (int)my_tab, null, live[lv].channel[ch]);
                    }
                }
                else
                {
                    // Remaining tabs send the channel's entry twice: through COMPCHANGE with a
                    // one-channel mask and through COMPCHANGE2 with ch as the IO index.
                    if (ch < NumMod) ch_mask[ch] = true;
                    nucore.DSPSendCommand(device.ID, false, DSP_AudioFilter.COMPCHANGE, lv, ch_mask, (int)my_tab, null, live[lv].channel[ch]);
                    nucore.DSPSendCommandIO(device.ID, false, DSP_AudioFilter.COMPCHANGE2, lv, ch, (int)my_tab, null, live[lv].channel[ch]);
                }
            }
        }
        /// <summary>
        /// Returns comp_gain lowered by TOT_ADD_COMP when bTOT is set and by HF_ADD_COMP when bHF
        /// is set; with both flags a stored gain G becomes G − TOT_ADD_COMP − HF_ADD_COMP. The
        /// argument is only read; callers store the result.
        /// </summary>
        public double GetAppropriateCompGain(CompLimChannelParams pCompLim)
        {
            double compgain = pCompLim.comp_gain;

            bool bTOT = pCompLim.bTOT;
            bool bHF = pCompLim.bHF;

            // ToT
            if (bTOT)
            {
                double val = compgain - CommonDef.TOT_ADD_COMP;
                compgain = val;
            }
            // HF
            if (bHF)
            {
                double val = compgain - CommonDef.HF_ADD_COMP;
                compgain = val;
            }
            return compgain;
        }
        /// <summary>
        /// The limiter version has three optional offsets, applied in order: G − TOT_ADD_LIM (bTOT)
        /// − HF_ADD_LIM (bHF) − INOUT_ADD_LIM (bInOut). With no flag set the stored lim_gain comes
        /// back unchanged.
        /// </summary>
        public double GetAppropriateLimGain(CompLimChannelParams pCompLim)
        {
            double limgain = pCompLim.lim_gain;

            bool bInOut = pCompLim.bInOut;
            bool bTOT = pCompLim.bTOT;
            bool bHF = pCompLim.bHF;

            // ToT
            if (bTOT)
            {
                double val = limgain - CommonDef.TOT_ADD_LIM;
                limgain = val;
            }
            // HF
            if (bHF)
            {
                double val = limgain - CommonDef.HF_ADD_LIM;
                limgain = val;
            }
            // IN/OUT
            if (bInOut)
            {
                double val = limgain - CommonDef.INOUT_ADD_LIM;
                limgain = val;
            }
            return limgain;
        }
        /// <summary>
        /// A shorter LoadParams. It still runs SetLimits on p, but skips the 48 kHz frequency cap,
        /// the xl_* fields and the gain recomputation. When it sends, it always emits COMPCHANGE
        /// and COMPCHANGE2 for the one channel, whatever the tab.
        /// </summary>
        public void LoadCompLimParamDirect(int lv, int ch, object p, bool bSendDSP)
        {
            if (p == null) return;
            if (lv >= ParamLibrary.NumLive(live, 0)) return;
            if (ch >= NumMod) return;

            bool bCompGain = false;
            bool bLimGain = false;

            ((CompLimChannelParams)p).SetLimits();

            live[lv].channel[ch].Copy((CompLimChannelParams)p, device.GetSampleRate(), bCompGain, bLimGain);

            if (bSendDSP && device.IsActiveIfLight(my_tab, ch))
            {
                bool[] ch_mask = new bool[NumMod];

                if (ch < NumMod) ch_mask[ch] = true;
                nucore.DSPSendCommand(device.ID, false, DSP_AudioFilter.COMPCHANGE, lv, ch_mask, (int)my_tab, null, live[lv].channel[ch]);
                nucore.DSPSendCommandIO(device.ID, false, DSP_AudioFilter.COMPCHANGE2, lv, ch, (int)my_tab, null, live[lv].channel[ch]);
            }
        }
        /// <summary>
        /// Writes one binary record: attack, release, frequency and ratio of the compressor; the
        /// three limiter values only on typed tabs; a gain pair (the *_gain_input fields on typed
        /// tabs, comp_gain and lim_gain otherwise); and on typed tabs bTOT, bInOut and bHF as
        /// 32-bit 0/1 integers. LoadFromFile reads this layout for revisions from EQPARAMS_MEMOPT
        /// on.
        /// </summary>
        private void SaveInFile(System.IO.BinaryWriter fp, CompLimChannelParams param)
        {
            int work = 0;

            fp.Write(param.comp_att);
            fp.Write(param.comp_rel);
            fp.Write(param.comp_fc);
            fp.Write(param.comp_ratio);
            // The same IsCompLimTyped test gates the limiter values, picks the gain pair and gates
            // the flags, so a typed record has 12 fields and an untyped one has 6.
            if (device.IsCompLimTyped(my_tab))
            {
                fp.Write(param.lim_att);
                fp.Write(param.lim_rel);
                fp.Write(param.lim_fc);
            }
            if (device.IsCompLimTyped(my_tab))
            {
                fp.Write(param.comp_gain_input);
                fp.Write(param.lim_gain_input);
            }
            else
            {
                fp.Write(param.comp_gain);
                fp.Write(param.lim_gain);
            }
            if (device.IsCompLimTyped(my_tab))
            {
                work = param.bTOT ? 1 : 0;
                fp.Write(work);
                work = param.bInOut ? 1 : 0;
                fp.Write(work);
                work = param.bHF ? 1 : 0;
                fp.Write(work);
            }
        }
        /// <summary>
        /// Appends one Block element with a CompressorLimiterNew2 header, a Compressor child and,
        /// for the listed firmware types only, a Limiter child. The gains are exported from the
        /// *_gain_input fields formatted "N1" (one decimal, current culture); the other values use
        /// plain ToString. The method always returns true.
        /// </summary>
        public override bool SaveLiveMemDataInXML(System.Xml.XmlDocument xml, System.Xml.XmlNode pMain, int lv, int ch)
        {
            System.Xml.XmlNode pNode = xml.CreateElement("Block");
            WriteXMLHeader(xml, pNode, "CompressorLimiterNew2", lv, ch);

            System.Xml.XmlNode pComp = xml.CreateElement("Compressor");
            if (pComp != null)
            {
                System.Xml.XmlAttribute attr;
                attr = xml.CreateAttribute("Attack");
                attr.Value = live[lv].channel[ch].comp_att.ToString();
                pComp.Attributes.Append(attr);
                attr = xml.CreateAttribute("Release");
                attr.Value = live[lv].channel[ch].comp_rel.ToString();
                pComp.Attributes.Append(attr);
                attr = xml.CreateAttribute("Freq");
                attr.Value = live[lv].channel[ch].comp_fc.ToString();
                pComp.Attributes.Append(attr);
                attr = xml.CreateAttribute("Ratio");
                attr.Value = live[lv].channel[ch].comp_ratio.ToString();
                pComp.Attributes.Append(attr);
                attr = xml.CreateAttribute("Gain");
                attr.Value = live[lv].channel[ch].comp_gain_input.ToString("N1");
                pComp.Attributes.Append(attr);
                pNode.AppendChild(pComp);
            }
            // Only these firmware types get a Limiter element; other devices export compressor
            // values alone.
            if (device.FWType == FWType.SOLNEREX5 || device.FWType == FWType.SOLNEREX5_2 ||
                device.FWType == FWType.SOLNEREX5_3 || device.FWType == FWType.EB4000Plus ||
                device.FWType == FWType.X9500HX|| device.FWType == FWType.SOLNEREX7)
            {
                XmlNode pLim = xml.CreateElement("Limiter");
                if (pLim != null)
                {
                    System.Xml.XmlAttribute attr;
                    attr = xml.CreateAttribute("Attack");
                    attr.Value = live[lv].channel[ch].lim_att.ToString();
                    pLim.Attributes.Append(attr);
                    attr = xml.CreateAttribute("Release");
                    attr.Value = live[lv].channel[ch].lim_rel.ToString();
                    pLim.Attributes.Append(attr);
                    attr = xml.CreateAttribute("Freq");
                    attr.Value = live[lv].channel[ch].lim_fc.ToString();
                    pLim.Attributes.Append(attr);
                    attr = xml.CreateAttribute("Gain");
                    attr.Value = live[lv].channel[ch].lim_gain_input.ToString("N1");
                    pLim.Attributes.Append(attr);

                    // The attribute records bInOut as "Out" when set and "In" when clear.
                    attr = xml.CreateAttribute("IsInput");
                    attr.Value = live[lv].channel[ch].bInOut ? "Out" : "In";
                    pLim.Attributes.Append(attr);
                    pNode.AppendChild(pLim);
                }
            }
            pMain.AppendChild(pNode);

            return true;
        }
        /// <summary>
        /// Fills tmp from one record in SaveInFile's layout. Files older than EQPARAMS_MEMOPT store
        /// each numeric field as a double, which is narrowed to float. Newer files store floats
        /// directly.
        /// </summary>
        private void LoadFromFile(int rev, System.IO.BinaryReader fp, CompLimChannelParams tmp)
        {
            int work = 0;

            if (rev < RevChange.EQPARAMS_MEMOPT)
            {
                double param;
                param = fp.ReadDouble(); tmp.comp_att = (float)param;
                param = fp.ReadDouble(); tmp.comp_rel = (float)param;
                param = fp.ReadDouble(); tmp.comp_fc = (float)param;
                param = fp.ReadDouble(); tmp.comp_ratio = (float)param;
                if (device.IsCompLimTyped(my_tab))
                {
                    param = fp.ReadDouble(); tmp.lim_att = (float)param;
                    param = fp.ReadDouble(); tmp.lim_rel = (float)param;
                    param = fp.ReadDouble(); tmp.lim_fc = (float)param;
                }
                if (device.IsCompLimTyped(my_tab))
                {
                    param = fp.ReadDouble(); tmp.comp_gain_input = (float)param;
                    param = fp.ReadDouble(); tmp.lim_gain_input = (float)param;
                }
                else
                {
                    param = fp.ReadDouble(); tmp.comp_gain = (float)param;
                    param = fp.ReadDouble(); tmp.lim_gain = (float)param;
                }
            }
            else
            {
                tmp.comp_att = fp.ReadSingle();
                tmp.comp_rel = fp.ReadSingle();
                tmp.comp_fc = fp.ReadSingle();
                tmp.comp_ratio = fp.ReadSingle();
                if (device.IsCompLimTyped(my_tab))
                {
                    tmp.lim_att = fp.ReadSingle();
                    tmp.lim_rel = fp.ReadSingle();
                    tmp.lim_fc = fp.ReadSingle();
                    tmp.comp_gain_input = fp.ReadSingle();
                    tmp.lim_gain_input = fp.ReadSingle();
                }
                else
                {
                    tmp.comp_gain = fp.ReadSingle();
                    tmp.lim_gain = fp.ReadSingle();
                }
            }

            // On typed tabs the three flag integers follow in every revision, and any nonzero
            // value reads as true.
            if (device.IsCompLimTyped(my_tab))
            {
                work = fp.ReadInt32();
                tmp.bTOT = work != 0 ? true : false;
                work = fp.ReadInt32();
                tmp.bInOut = work != 0 ? true : false;
                work = fp.ReadInt32();
                tmp.bHF = work != 0 ? true : false;
            }
        }
        /// <summary>
        /// Reads one record per channel in range and stores it through LoadParams without sending.
        /// ch −1 means all channels: NumMod of them, or NumChMax for files older than
        /// BLOCK_NUMCHMAX. Example: NumMod 8 and NumChMax 6 on a newer file reads 8 records, loads
        /// channels 0–5 and resets 6 and 7 to defaults. A record is read for every index, even when
        /// it is then dropped, so the stream stays aligned.
        /// </summary>
        public override bool LoadLiveMemDataFromFile_Binary(int rev, System.IO.BinaryReader fp, int lv, int ch, int NumChMax)
        {
            // For newer files, a live index past the local slot count returns true at once without
            // reading any bytes.
            if (rev >= RevChange.BLOCK_NUMCHMAX && lv >= ParamLibrary.NumLive(live, 0))
            {
                return true;
            }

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
                // The scratch entry gets bPerfectXL true only on the LOUDNESS tab for channels
                // below NUMCH_LRONLY, before the record's values overwrite what LoadFromFile
                // reads.
                bool bPerfectXL = (i < CommonDef.NUMCH_LRONLY && my_tab == ApplicationTab.LOUDNESS) ? true : false;
                CompLimChannelParams tmp = new CompLimChannelParams(device.GetSampleRate(), bPerfectXL, device.FWType, my_tab);
                LoadFromFile(rev, fp, tmp);
                if (i < NumChMax)
                {
                    // With a negative lv, or a channel past NumMod, the record is consumed but
                    // nothing is stored.
                    if (lv >= 0 && i < NumMod)
                        LoadParams(lv, i, 0, tmp, false);
                }
                else if (lv >= 0)
                {
                    SetDefaultParams(lv, i, false);
                }
            }
            return true;
        }

        /// <summary>
        /// For every live slot and channel, recomputes the gains from the channel's flags, then
        /// copies the entry onto itself with NewVal so that Copy's sample-rate handling runs at the
        /// new rate.
        /// </summary>
        public override void OnSampleRateChange(int NewVal)
        {
            for (int lv = 0; lv < ParamLibrary.NumLive(live, 0); lv++)
            {
                for (int ch = 0; ch < NumMod; ch++)
                {
                    live[lv].channel[ch].comp_gain = (float)GetAppropriateCompGain(live[lv].channel[ch]);
                    live[lv].channel[ch].lim_gain = (float)GetAppropriateLimGain(live[lv].channel[ch]);
                    live[lv].channel[ch].Copy((CompLimChannelParams)live[lv].channel[ch], NewVal, false, false);
                }
            }
        }

        /// <summary>
        /// Builds the preset table from prmask, one byte per channel where bit i includes
        /// extHWctr.num_pos[i] in that channel's combinations, then replaces every entry with this
        /// tab's defaults.
        /// </summary>
        public override void InitHWPreset(byte[] prmask)
        {
            hwpreset = new CompLimHWPresetParams(NumMod, prmask, device);
            SetDefaultHWPreset();
        }
        /// <summary>
        /// Turns the channel's used-bit list and the current control selection into a flat index
        /// through device.GetHWPresetIndex, then defers to the bounds-checked overload, so a
        /// negative or too-large index yields null.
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
        /// <summary>
        /// A channel whose prmask byte had no bits set has no array and reports zero presets.
        /// </summary>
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
        /// <summary>
        /// Returns the stored entry by reference; null when the table or the channel array is
        /// missing, or hwpr is negative or past the end.
        /// </summary>
        public override object GetHWPreset(int ch, int hwpr)
        {
            if (hwpreset == null) return null;
            if (hwpreset.channel[ch] == null) return null;
            if (hwpr < 0) return null;
            if (hwpr >= hwpreset.channel[ch].Length) return null;
            return hwpreset.channel[ch][hwpr];
        }
        /// <summary>
        /// Resets every entry of every channel that has an array and skips channels without one.
        /// </summary>
        public override void SetDefaultHWPreset()
        {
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
        /// Builds defaults for one preset entry, or for that entry in each selected channel when ch
        /// is negative, by the same rules as the live defaults. It sends nothing to the DSP. An
        /// hwpr at or past a channel's array length changes nothing, so surplus records seen by the
        /// binary loader have no effect.
        /// </summary>
        public override void SetDefaultHWPreset(int ch, int hwpr)
        {
            if (ch >= NumMod) return;
            // For a single channel the array is checked here; the multi path checks each selected
            // channel inside its loop.
            if (ch >= 0 && hwpreset.channel[ch] == null) return;

            bool[] ch_mask = new bool[NumMod];

            if (ch >= 0)    // 1ch
            {
                if (hwpr < hwpreset.channel[ch].Length)
                {
                    // ディフォルト値を設定
                    if (my_tab == ApplicationTab.LOUDNESS)
                    {
                        if (device.FWType == FWType.SOLNEREX5_2)
                        {
                            hwpreset.channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                        }
                        else
                        {
                            bool bPerfectXL = ch < CommonDef.NUMCH_LRONLY ? true : false;
                            hwpreset.channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), bPerfectXL, device.FWType, my_tab);
                        }
                    }
                    else if (device.FWType == FWType.SOLNEREX5_2 && my_tab == ApplicationTab.INPUT)
                    {
                        hwpreset.channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    else if (device.FWType == FWType.X9500HX && my_tab == ApplicationTab.INPUT)
                    {
                        hwpreset.channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    else if (device.FWType == FWType.XGIGA && my_tab == ApplicationTab.INPUT)
                    {
                        hwpreset.channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    else if (device.FWType == FWType.X9500HII && my_tab == ApplicationTab.INPUT)
                    {
                        hwpreset.channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
                    else
                    {
                        hwpreset.channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                    }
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
                        if (my_tab == ApplicationTab.LOUDNESS)
                        {
                            if (device.FWType == FWType.SOLNEREX5_2)
                            {
                                hwpreset.channel[mych][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                            }
                            else
                            {
                                bool bPerfectXL = mych < CommonDef.NUMCH_LRONLY ? true : false;
                                hwpreset.channel[mych][hwpr] = new CompLimChannelParams(device.GetSampleRate(), bPerfectXL, device.FWType, my_tab);
                            }
                        }
                        else if (device.FWType == FWType.SOLNEREX5_2 && my_tab == ApplicationTab.INPUT)
                        {
                            hwpreset.channel[mych][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                        }
                        else if (device.FWType == FWType.X9500HX && my_tab == ApplicationTab.INPUT)
                        {
                            hwpreset.channel[mych][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                        }
                        else
                        {
                            hwpreset.channel[mych][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, my_tab);
                        }
                        ch_mask[mych] = true;
                    }
                }
            }
        }
        /// <summary>
        /// p must be a CompLimChannelParams array, and only the overlapping count is loaded: a
        /// 12-entry destination and a 6-entry source load entries 0–5 and leave 6–11 as they were.
        /// </summary>
        public override void CopyHWPreset(int dstch, object p)
        {
            if (p == null) return;
            if (hwpreset.channel[dstch] == null) return;
            int cnt = Math.Min(hwpreset.channel[dstch].Length, ((CompLimChannelParams[])p).Length);
            for (int hwpr = 0; hwpr < cnt; hwpr++)
                LoadHWPreset(dstch, hwpr, 0, (object)((CompLimChannelParams[])p)[hwpr]);
        }
        /// <summary>
        /// Applies the same clamping, 48 kHz cap, xl_* setup, gain recomputation and Copy as
        /// LoadParams, but into the hardware preset table and without any DSP traffic.
        /// </summary>
        public override void LoadHWPreset(int ch, int hwpr, int wParam, object p)
        {
            if (p == null) return;
            if (ch >= NumMod) return;
            if (hwpreset.channel[ch] == null) return;
            if (hwpr >= hwpreset.channel[ch].Length) return;

            bool bCompGain = false;
            bool bLimGain = false;

            ((CompLimChannelParams)p).SetLimits();

            if (device.GetSampleRate() == (int)FSSRGet.SR_48k)
            {
                if (((CompLimChannelParams)p).comp_fc > CommonDef.COMPPARAM_48KLIMIT.FC_MAX)
                    ((CompLimChannelParams)p).comp_fc = CommonDef.COMPPARAM_48KLIMIT.FC_MAX;
                if (((CompLimChannelParams)p).lim_fc > CommonDef.LIMITPARAM_48KLIMIT.FC_MAX)
                    ((CompLimChannelParams)p).lim_fc = CommonDef.LIMITPARAM_48KLIMIT.FC_MAX;
            }
            hwpreset.channel[ch][hwpr].xl_ch_func_type = (device.IsHEDDV5 && ch >= CommonDef.NUMCH_3_2 && my_tab == ApplicationTab.LOUDNESS) ? 1 : 0;
            hwpreset.channel[ch][hwpr].xl_gain_class_mask = (device.IsHEDDV5 && ch >= CommonDef.NUMCH_3_2 && my_tab == ApplicationTab.LOUDNESS) ? 3 : 7;
            hwpreset.channel[ch][hwpr].xl_limit_class_mask = 1;

            // comp gain
            hwpreset.channel[ch][hwpr].comp_gain = (float)GetAppropriateCompGain(hwpreset.channel[ch][hwpr]);
            // limit gain
            hwpreset.channel[ch][hwpr].lim_gain = (float)GetAppropriateLimGain(hwpreset.channel[ch][hwpr]);

            hwpreset.channel[ch][hwpr].Copy((CompLimChannelParams)p, device.GetSampleRate(), bCompGain, bLimGain);
        }
        /// <summary>
        /// Copies the preset matching the current external selection into live slot lv, for one
        /// channel or, with ch −1, all NumMod channels. A channel with no matching preset keeps its
        /// live values, and nothing is sent here.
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
                CompLimChannelParams p = GetHWPreset(i, curr_sel) as CompLimChannelParams;
                if (p != null)
                {
                    live[lv].channel[i].Copy(p, device.GetSampleRate(), false, false);
                }
            }
        }
        /// <summary>
        /// For each channel writes a 32-bit count followed by that many records; a channel without
        /// a table writes count 0 so the reader stays in step.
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
        /// Reads each channel's count and all of its records even when there is no local table, so
        /// the stream is consumed in full. Records past the local array length go to
        /// SetDefaultHWPreset, which leaves the table unchanged for such an index. The method
        /// always returns true.
        /// </summary>
        public override bool LoadHWPresetDataFromFile_Binary(int rev, System.IO.BinaryReader fp, int ch)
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
                int cnt = fp.ReadInt32();
                for (int j = 0; j < cnt; j++)
                {
                    bool bPerfectXL = (i < CommonDef.NUMCH_LRONLY && my_tab == ApplicationTab.LOUDNESS) ? true : false;
                    CompLimChannelParams tmp = new CompLimChannelParams(device.GetSampleRate(), bPerfectXL, device.FWType, my_tab);
                    LoadFromFile(rev, fp, tmp);
                    if (hwpreset != null && hwpreset.channel[i] != null)
                    {
                        if (j < hwpreset.channel[i].Length)
                        {
                            LoadHWPreset(i, j, 0, (object)tmp);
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
        /// One live slot: a channel array of size numch, each entry built by the same default rules
        /// as SetDefaultParams.
        /// </summary>
        private class CompLimPresetParams
        {
            public CompLimChannelParams[] channel;
            public CompLimPresetParams(int numch, int SR, FWType fwtype, ApplicationTab mytab)
            {
                channel = new CompLimChannelParams[numch];
                for (int ch = 0; ch < numch; ch++)
                {
                    if (mytab == ApplicationTab.LOUDNESS)
                    {
                        if (fwtype == FWType.SOLNEREX5_2)
                        {
                            channel[ch] = new CompLimChannelParams(SR, false, fwtype, mytab);
                        }
                        else
                        {
                            bool bPerfectXL = ch < CommonDef.NUMCH_LRONLY ? true : false;
                            channel[ch] = new CompLimChannelParams(SR, bPerfectXL, fwtype, mytab);
                        }
                    }
                    else if (fwtype == FWType.SOLNEREX5_2 && mytab == ApplicationTab.INPUT)
                        channel[ch] = new CompLimChannelParams(SR, false, fwtype, mytab);
                    else if (fwtype == FWType.X9500HX && mytab == ApplicationTab.INPUT)
                        channel[ch] = new CompLimChannelParams(SR, false, fwtype, mytab);
                    else if (fwtype == FWType.SOLNEREX7 && mytab == ApplicationTab.INPUT)
                        channel[ch] = new CompLimChannelParams(SR, false, fwtype, mytab);
                    else if (fwtype == FWType.XGIGA && mytab == ApplicationTab.INPUT)
                        channel[ch] = new CompLimChannelParams(SR, false, fwtype, mytab);
                    else if (fwtype == FWType.X9500HII && mytab == ApplicationTab.INPUT)
                        channel[ch] = new CompLimChannelParams(SR, false, fwtype, mytab);
                    else
                        channel[ch] = new CompLimChannelParams(SR, false, fwtype, mytab);
                }
            }
        }
        /// <summary>
        /// For each channel, preset_used keeps prmask's eight bits and channel holds one entry per
        /// combination of positions of the used controls. The count is the product of
        /// device.extHWctr.num_pos over the set bits: with bits 0 and 2 set and num_pos values 3
        /// and 4, cnt is 12. A byte with no bits set leaves cnt at 0 and the channel array null.
        /// </summary>
        private class CompLimHWPresetParams
        {
            public CompLimChannelParams[][] channel;
            public bool[][] preset_used;
            public CompLimHWPresetParams(int numch, byte[] prmask, DeviceParams device)
            {
                channel = new CompLimChannelParams[numch][];
                preset_used = new bool[numch][];

                for (int ch = 0; ch < numch; ch++)
                {
                    preset_used[ch] = new bool[8];
                    //内部プリセットを除いて、すべての組み合わせの数を求める
                    int cnt = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        bool bUsed = ((prmask[ch] >> i) & 0x01) == 1 ? true : false;
                        preset_used[ch][i] = bUsed;
                        if (bUsed)
                        {
                            if (cnt == 0) cnt = 1;
                            cnt *= device.extHWctr.num_pos[i];
                        }
                    }
                    if (cnt > 0)
                    {
                        channel[ch] = new CompLimChannelParams[cnt];
                        for (int hwpr = 0; hwpr < cnt; hwpr++)
                        {
                            // These defaults follow device.pInfo.ApplicationTab rather than the
                            // owning block's my_tab; InitHWPreset replaces them right away through
                            // SetDefaultHWPreset.
                            if (device.pInfo.ApplicationTab == ApplicationTab.LOUDNESS)
                            {
                                if (device.FWType == FWType.SOLNEREX5_2)
                                {
                                    channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, device.pInfo.ApplicationTab);
                                }
                                else
                                {
                                    bool bPerfectXL = ch < CommonDef.NUMCH_LRONLY ? true : false;
                                    channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), bPerfectXL, device.FWType, device.pInfo.ApplicationTab);
                                }
                            }
                            else if (device.FWType == FWType.SOLNEREX5_2 && device.pInfo.ApplicationTab == ApplicationTab.INPUT)
                            {
                                channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, device.pInfo.ApplicationTab);
                            }
                            else if (device.FWType == FWType.X9500HX && device.pInfo.ApplicationTab == ApplicationTab.INPUT)
                            {
                                channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, device.pInfo.ApplicationTab);
                            }
                            else
                            {
                                channel[ch][hwpr] = new CompLimChannelParams(device.GetSampleRate(), false, device.FWType, device.pInfo.ApplicationTab);
                            }
                        }
                    }
                }
            }
        }
    }
}
