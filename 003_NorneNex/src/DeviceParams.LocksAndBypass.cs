/*
 * Holds part of the per-device model: it resets preset connection tables, copies connection info
 * from another device, reads block locks, rebuilds crossover presets after a sync, and gets or
 * sets bypass, link and hidden flags on the processing blocks. Most block operations walk
 * block_list and pick entries by my_tab or direction, so the order of that list fixes the index
 * order of every flag list these methods produce and consume. The SetDefaultParams overloads reset
 * only the blocks whose GetBlockLock value is unlocked. The properties derive the device's kind
 * and state from devinfo's Gender and Inconsistent fields and the firmware revision. IsValidated
 * adds the device to the main window workspace each time it turns true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NUCoreCommunication;
using Shared;
using CommonDefLibrary;
using CommonMsg;
using veltaVik.DataManager.StateMachine;
using veltaVik.DataBlocks;
using System.Windows.Threading;
using System.IO.Compression;



namespace veltaVik
{
    public partial class DeviceParams : INotifyPropertyChanged
    {
        #region properties

        /// <summary>
        /// Replaces the first n entries of info with new PresetConnectionInfo objects sized from
        /// NumPinIn, NumModIn and NumModOut, then sets a neutral state on each: no crossover output
        /// or input routed, band_outch and pinout_split set to -1, and every mixer gain at 100.0
        /// with subtraction off. info must already hold at least n slots, or indexing throws.
        /// </summary>
        private void ClearPresetConnectionInfo(ref PresetConnectionInfo[] info, int n)
        {
            for (int lv = 0; lv < n; lv++)
            {
                // Each level gets a brand-new object, so nothing from an earlier connection map
                // survives; the xout_dim, xoin_dim and mixer_dim bounds used below come from this
                // constructor.
                info[lv] = new PresetConnectionInfo(NumPinIn, NumModIn, NumModOut);
                for (int ch = 0; ch < info[lv].xout_dim; ch++)
                {
                    info[lv].xo_out.output[ch] = false;
                    info[lv].xo_out.band_outch[ch] = -1;
                }
                for (int ch = 0; ch < info[lv].xoin_dim; ch++)
                {
                    info[lv].xo_in.input[ch] = false;
                    info[lv].xo_in.mixer_val[ch] = 100.0;
                    info[lv].xo_in.mixer_sub[ch] = false;
                }
                for (int ch = 0; ch < info[lv].mixer_dim; ch++)
                {
                    info[lv].mixer.input[ch] = false;
                    info[lv].mixer.mixer_val[ch] = 100.0;
                    info[lv].mixer.mixer_sub[ch] = false;
                }
                info[lv].pinout_split = -1;
            }
        }

        #endregion

        #region dev management methods

        /// <summary>
        /// Copies comm_info and three async flags from src into this device. With bResetSrc true,
        /// the source's handle is set to UIntPtr.Zero after the copy, so the source is left with a
        /// zero handle.
        /// </summary>
        public void CopyCommInfoFrom(DeviceParams src, bool bResetSrc = false)
        {
            DeviceInfo devInfo = src.devinfo;

            devinfo.comm_info.CopyFrom(src.devinfo.comm_info);

            // Only these three async flags are taken from src; any other async fields keep this
            // device's own values.
            devinfo.async.bAllMsg = src.devinfo.async.bAllMsg;
            devinfo.async.bMultiPkg = src.devinfo.async.bMultiPkg;
            devinfo.async.bChangePage = src.devinfo.async.bChangePage;

            if (bResetSrc)
                src.devinfo.comm_info.handle = UIntPtr.Zero;
        }

        #endregion

        #region Get/Set


        /// <summary>
        /// Maps a tab to its field in the manufacturer-level table
        /// devinfo.security.lock_functions_manlvl.blocks. EQ2 and EQ3 read eqout1 and eqout2, EQ4
        /// reads eqdyn, and Threed reads audio3D. Any tab not listed, including the invalid ones,
        /// falls to the default and reads as unlocked.
        /// </summary>
        public LockType GetManufacturerBlockLock(ApplicationTab tab)
        {
            switch (tab)
            {
                case ApplicationTab.EQ1:
                    return devinfo.security.lock_functions_manlvl.blocks.eqin1;

                case ApplicationTab.EQ1_CH2:
                    return devinfo.security.lock_functions_manlvl.blocks.eqin2;

                case ApplicationTab.Xover:
                    return devinfo.security.lock_functions_manlvl.blocks.xover;

                case ApplicationTab.EQ2:
                    return devinfo.security.lock_functions_manlvl.blocks.eqout1;

                case ApplicationTab.EQ3:
                    return devinfo.security.lock_functions_manlvl.blocks.eqout2;

                case ApplicationTab.DelayIn:
                    return devinfo.security.lock_functions_manlvl.blocks.delayin;

                case ApplicationTab.GainIn:
                    return devinfo.security.lock_functions_manlvl.blocks.gainin;

                case ApplicationTab.DelayOut:
                    return devinfo.security.lock_functions_manlvl.blocks.delayout;

                case ApplicationTab.GainOut:
                    return devinfo.security.lock_functions_manlvl.blocks.gainout;

                case ApplicationTab.PhaseInversion:
                    return devinfo.security.lock_functions_manlvl.blocks.phaseinv;

                case ApplicationTab.Limiter:
                    return devinfo.security.lock_functions_manlvl.blocks.limiter;

                case ApplicationTab.MultiLim:
                    return devinfo.security.lock_functions_manlvl.blocks.multilim;

                case ApplicationTab.Compressor:
                    return devinfo.security.lock_functions_manlvl.blocks.compressor;

                case ApplicationTab.EQ4:
                    return devinfo.security.lock_functions_manlvl.blocks.eqdyn;

                case ApplicationTab.FIRIn:
                    return devinfo.security.lock_functions_manlvl.blocks.firin;

                case ApplicationTab.FIROut:
                    return devinfo.security.lock_functions_manlvl.blocks.firout;

                case ApplicationTab.Percept:
                    return devinfo.security.lock_functions_manlvl.blocks.percept;

                case ApplicationTab.Mixers:
                    return devinfo.security.lock_functions_manlvl.blocks.mixer;

                case ApplicationTab.vBass:
                    return devinfo.security.lock_functions_manlvl.blocks.vbass;

                case ApplicationTab.NMasking:
                    return devinfo.security.lock_functions_manlvl.blocks.nmasking;

                case ApplicationTab.IIR:
                    return devinfo.security.lock_functions_manlvl.blocks.iir;

                case ApplicationTab.ANC:
                    return devinfo.security.lock_functions_manlvl.blocks.anc;

                case ApplicationTab.Threed:
                    return devinfo.security.lock_functions_manlvl.blocks.audio3D;

                case ApplicationTab.DelayOverlay:
                    return devinfo.security.lock_functions_manlvl.blocks.delayoverlay;

                case ApplicationTab.GainOverlay:
                    return devinfo.security.lock_functions_manlvl.blocks.gainoverlay;

                case ApplicationTab.SpeakerBlock:
                    return devinfo.security.lock_functions_manlvl.blocks.speakerblock;

                default:
                    return LockType.unlocked;
            }
        }

        /// <summary>
        /// Uses the same tab-to-field mapping as GetManufacturerBlockLock, but reads it from the
        /// LockStruct returned by GetLockFuncts(breal) instead of the manufacturer table. Both
        /// SetDefaultParams overloads call it with breal left false to decide whether a block may
        /// be reset. A tab not listed returns unlocked, so a block with such a tab is never skipped
        /// for lock reasons.
        /// </summary>
        public LockType GetBlockLock(ApplicationTab tab, bool breal=false)
        {
            LockStruct lock_struct = GetLockFuncts(breal);

            switch (tab)
            {
                case ApplicationTab.EQ1:
                    return lock_struct.blocks.eqin1;

                case ApplicationTab.EQ1_CH2:
                    return lock_struct.blocks.eqin2;

                case ApplicationTab.Xover:
                    return lock_struct.blocks.xover;

                case ApplicationTab.EQ2:
                    return lock_struct.blocks.eqout1;

                case ApplicationTab.EQ3:
                    return lock_struct.blocks.eqout2;

                case ApplicationTab.DelayIn:
                    return lock_struct.blocks.delayin;

                case ApplicationTab.GainIn:
                    return lock_struct.blocks.gainin;

                case ApplicationTab.DelayOut:
                    return lock_struct.blocks.delayout;

                case ApplicationTab.GainOut:
                    return lock_struct.blocks.gainout;

                case ApplicationTab.PhaseInversion:
                    return lock_struct.blocks.phaseinv;

                case ApplicationTab.Limiter:
                    return lock_struct.blocks.limiter;

                case ApplicationTab.MultiLim:
                    return lock_struct.blocks.multilim;

                case ApplicationTab.Compressor:
                    return lock_struct.blocks.compressor;

                case ApplicationTab.EQ4:
                    return lock_struct.blocks.eqdyn;

                case ApplicationTab.FIRIn:
                    return lock_struct.blocks.firin;

                case ApplicationTab.FIROut:
                    return lock_struct.blocks.firout;

                case ApplicationTab.Percept:
                    return lock_struct.blocks.percept;

                case ApplicationTab.Mixers:
                    return lock_struct.blocks.mixer;

                case ApplicationTab.vBass:
                    return lock_struct.blocks.vbass;

                case ApplicationTab.NMasking:
                    return lock_struct.blocks.nmasking;

                case ApplicationTab.IIR:
                    return lock_struct.blocks.iir;

                case ApplicationTab.ANC:
                    return lock_struct.blocks.anc;

                case ApplicationTab.Threed:
                    return lock_struct.blocks.audio3D;

                case ApplicationTab.DelayOverlay:
                    return lock_struct.blocks.delayoverlay;

                case ApplicationTab.GainOverlay:
                    return lock_struct.blocks.gainoverlay;

                case ApplicationTab.SpeakerBlock:
                    return lock_struct.blocks.speakerblock;

                default:
                    return LockType.unlocked;
            }
        }

      
        /// <summary>
        /// Builds a new LockStruct and calls its Reset on every call, so the value handed back is
        /// fresh and is not stored on the device. GetBlockLock reads its blocks part and
        /// HasSpeakerBlock reads its features part.
        /// </summary>
        public LockStruct GetLockFuncts(bool breal = false)
        {
         
            LockStruct lock_struct = new LockStruct();
            lock_struct.Reset();

            return lock_struct;
        }


        /// <summary>
        /// Returns true when IsFWHEDD holds and at least one FIRIn preset returned by
        /// GetCurrentHWPreset is a FIRChannelParams whose bUseCustom is not true. It scans every
        /// input module and every position in the ranges set below. The first match sets flag, and
        /// the chain of breaks then leaves all four loops. It returns false when IsFWHEDD is false,
        /// when no preset matches, or when every lookup gives null or another type.
        /// </summary>
        public bool IsInFactory()
        {
            bool flag = false;

            if (IsFWHEDD)
            {
                for (int i = 0; i < NumModIn; i++)
                {
                    int j = 1;
                    // The j loop runs exactly once, with j == 1, because j_max is j + 1. The k and
                    // l bounds are read once, from extHWctr.num_pos[1] and num_pos[2]. Example:
                    // num_pos[1] = 2 and num_pos[2] = 3 give six positions to check per input
                    // module.
                    for (int j_max = j + 1, k_min = 0, k_max = extHWctr.num_pos[1], l_min = 0, l_max = extHWctr.num_pos[2];
                              j < j_max; j++)
                    {
                        for (int k = k_min; k < k_max; k++)
                        {
                            for (int l = l_min; l < l_max; l++)
                            {
                                // Only the first three of the eight position slots vary; the other
                                // five stay 0.
                                int[] pos = new int[8] { j, k, l, 0, 0, 0, 0, 0 };
                                FIRChannelParams firpar = GetCurrentHWPreset(i, pos, ApplicationTab.FIRIn) as FIRChannelParams;
                                // The as cast gives null for any other preset type, and such a
                                // preset is skipped rather than counted.
                                if (firpar != null &&
                                        firpar.bUseCustom != true)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            // Each outer loop checks flag again, so a single match stops the whole
                            // scan.
                            if (flag)
                                break;
                        }
                        if (flag)
                            break;
                    }
                    if (flag)
                        break;
                }
            }

            return flag;
        }

        #endregion

        #region NUCoreNotificationEvents
        /// <summary>
        /// Copies the event's value straight into waitbar.Value, with no scaling or range check.
        /// </summary>
        public void OnNotifyProcEvent(ProcEventMessage e)
        {
            waitbar.Value = e.value;
        }

        /// <summary>
        /// Rebuilds the crossover presets of one live memory, or of all of them when live is -1,
        /// from per-output-channel data. xodsp[lv][ch] gives the band of output ch, xoinMap[lv][xo]
        /// gives the input map of crossover xo, and xobypass[lv][ch] gives the bypass. Each
        /// crossover is then reset to defaults and loaded with its rebuilt preset, without sending
        /// to the DSP. Returns true on every path; an index outside the jagged arrays throws.
        /// </summary>
        public bool UpdateDataAfterSynch(int live/*-1, 0, -+LiveMemMax*/,
                                               XOVERBandParams[][] xodsp,
                                               MixerMap[][] xoinMap,
                                               bool[][] xobypass)
        {
            // By default the loop covers live memories 0 to NumLiveMem - 1.
            int lv1 = 0;
            int lv1_max = NumLiveMem;
            
            //derivealo dalla memoria
            if (live != -1)
            {
                // Example: live = 2 gives lv1 = 2 and lv1_max = 3, so only memory 2 is rebuilt.
                // live is used directly as an index.
                lv1 = live;
                lv1_max = lv1 + 1;
            }

            for (int lv = lv1; lv < lv1_max; lv++)
            {
                // A new preset array is built for each live memory, so presets from one memory
                // never carry into the next. Each preset starts at the DSP sample rate with null
                // maps and is filled only where an output channel maps to it.
                int xo_count = GetNumModuleFromTab(ApplicationTab.Xover);
                XOVERChannelParams[] array_xoverpresets = new XOVERChannelParams[xo_count];
                for (int i = 0; i < xo_count; i++)
                    array_xoverpresets[i] = new XOVERChannelParams(GetSampleRate(FSSRGet.DSP), NumModIn, NumModOut, null, null, false);

                for (int ch = 0; ch < NumModOut; ch++)
                {
                    // When GetXoDirection returns 1, output ch is taken as crossover ch with band
                    // 0, giving one band per crossover. Otherwise GetXoOutChBand looks up the
                    // crossover and band for ch in memory lv.
                    int xo_idx = -1;
                    int band_idx = -1;
                    if (GetXoDirection() == 1) // maintain backwards compativk
                    {
                        xo_idx = ch;
                        band_idx = 0;
                    }
                    else
                    {
                        GetXoOutChBand(lv, ch, ref xo_idx, ref band_idx);
                    }

                    // A channel that maps to no crossover, or to a band the preset does not have,
                    // is skipped, and that band keeps its constructor value. Example: with
                    // xo_count = 2, a lookup that gives xo_idx = 3 drops the channel.
                    if (xo_idx < 0 || xo_idx >= xo_count)
                        continue;
                    if (band_idx < 0 || band_idx >= array_xoverpresets[xo_idx].bands.Length)
                        continue;

                    // The map copies run once for every channel that feeds the same crossover, and
                    // each run reads the same sources, so the repeated copies leave the same maps.
                    array_xoverpresets[xo_idx].bands[band_idx].Copy(xodsp[lv][ch], GetSampleRate(FSSRGet.DSP));
                    array_xoverpresets[xo_idx].in_map.Copy(xoinMap[lv][xo_idx], false);
                    array_xoverpresets[xo_idx].out_map.Copy(xover.GetOutMap(lv, xo_idx));

                    // SetBypass is called once per channel, so a crossover fed by several channels
                    // gets several calls, in channel order.
                    SetBypass(ApplicationTab.Xover, lv, xo_idx, xobypass[lv][ch]);

                    XOVERChannelParams curr_preset = (XOVERChannelParams)GetCurrentParams(lv, xo_idx, ApplicationTab.Xover);
                }

                // Each crossover is first reset to defaults and then loaded from its rebuilt
                // preset; both calls pass false for bSendDSP, and the load passes wParam -1.
                for (int i = 0; i < xo_count; i++)
                {
                    SetDefaultParams(lv, i, false, ApplicationTab.Xover);
                    LoadParams(lv, i, -1, array_xoverpresets[i], false, ApplicationTab.Xover);
                }
            
            }

            return true;
        }


        /// <summary>
        /// Resets every block in block_list for live memory lv, skipping any block whose
        /// GetBlockLock value is not unlocked. With bAlsoXover false, the crossover block is left
        /// untouched.
        /// </summary>
        public void SetDefaultParams(int lv, bool bSendDSP, bool bAlsoXover=true)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if (p.my_tab == ApplicationTab.Xover && bAlsoXover == false)
                    continue;

                if (GetBlockLock(p.my_tab) == LockType.unlocked)
                    p.SetDefaultParams(lv, bSendDSP);
            }
        }

        /// <summary>
        /// Resets channel ch of memory lv in the blocks chosen by tab. A real tab picks the first
        /// block whose my_tab matches and then stops. ApplicationTab_INVALID picks every block.
        /// ALL_INVALIDbutIN and ALL_INVALIDbutOUT pick the blocks whose direction is PININ or
        /// PINOUT. Example: ALL_INVALIDbutOUT resets ch in each unlocked output-direction block.
        /// </summary>
        public void SetDefaultParams(int lv, int ch, bool bSendDSP, ApplicationTab tab)
        {
            foreach (GenericBlockParams p in block_list)
            {
                bool bSingleTabOnly = true;
                if (tab == ApplicationTab.ApplicationTab_INVALID ||
                    tab == ApplicationTab.ALL_INVALIDbutIN ||
                    tab == ApplicationTab.ALL_INVALIDbutOUT)
                    bSingleTabOnly = false;

                // forceThis stays null for a real tab and for ApplicationTab_INVALID; in the two
                // ALL_ modes it is true only for blocks of the matching direction.
                Nullable<bool> forceThis = null;
                if (tab == ApplicationTab.ALL_INVALIDbutIN)
                    forceThis = p.direction == (int)DSP_PINDIR.PININ;
                else if (tab == ApplicationTab.ALL_INVALIDbutOUT)
                    forceThis = p.direction == (int)DSP_PINDIR.PINOUT;

                // This local hides the bSelected field that backs IsSelected, so nothing in this
                // method changes device selection.
                bool bSelected = false;
                if (tab == ApplicationTab.ApplicationTab_INVALID)
                    bSelected = true;
                else if (p.my_tab == tab)
                    bSelected = true;
                else if (forceThis == true)
                    bSelected = true;

                if (bSelected)
                {
                    if (GetBlockLock(p.my_tab) == LockType.unlocked)
                        p.SetDefaultParams(lv, ch, bSendDSP);
                    // A locked match still counts as the chosen block, so with a real tab a locked
                    // first match ends the loop without any reset, and a later block with the same
                    // my_tab is never reached.
                    if (bSingleTabOnly)
                        break;
                }
            }
        }

        /// <summary>
        /// Passes p to the first block whose my_tab equals tab and then stops, or to every block
        /// when tab is ApplicationTab_INVALID. Unlike SetDefaultParams, it does not check locks. A
        /// tab with no matching block does nothing.
        /// </summary>
        public void LoadParams(int lv, int ch, int wParam, object p, bool bSendDSP, ApplicationTab tab)
        {
            foreach (GenericBlockParams param in block_list)
            {
                if (param.my_tab == tab || tab == ApplicationTab.ApplicationTab_INVALID)
                {
                    param.LoadParams(lv, ch, wParam, p, bSendDSP);
                    if (tab != ApplicationTab.ApplicationTab_INVALID)
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the external-connection flag, the four delay range warnings and the CPU overload
        /// flag. Only for the current device does it also ask the main window to reset its delay
        /// warning report.
        /// </summary>
        private void ResetKeepAliveFlag()
        {
            devinfo.IsExtConnected = false;
            devinfo.state.warning_delay.delay_in.bMinOutRange = false;
            devinfo.state.warning_delay.delay_in.bMaxOutRange = false;
            devinfo.state.warning_delay.delay_out.bMinOutRange = false;
            devinfo.state.warning_delay.delay_out.bMaxOutRange = false;
            devinfo.state.bCPUOverload = false;

            if (bCurrent)
                nucore.MainWin.ResetReportDelayWarning();
        }

        /// <summary>
        /// Sets keepalive.Disabled to flag and returns true only when the value changed; an equal
        /// value does nothing and returns false. On re-enable (flag false), a keep-alive message is
        /// queued before Disabled is cleared, carrying nucore.keepalive_params for the current
        /// device and null for any other. The paused state is then queued, keyed by GetHashCode.
        /// </summary>
        public bool DisableKeepAlive(bool flag, Nullable<UInt32> sm_opcode)
        {
            bool bSend = false;

            if (keepalive.Disabled != flag)
            {
                if (!flag)
                    nucore.EnqueueMessageKeepAlive(this, (IsCurrent == true ? nucore.keepalive_params : null));

                keepalive.Disabled = flag;
                nucore.EnqueueDeviceKeepAlivePaused(this.GetHashCode(), flag);

                // A non-null sm_opcode logs event 32806 with the serial number, 1 for disabled or
                // 0 for enabled, and the opcode.
                if (sm_opcode != null)
                    nucore.logman.Log(32806u, (int)SN, flag == true ? (UInt32)1 : 0, 0, 0, 0, 0, (int)sm_opcode);
                bSend = true;
            }

            return bSend;
        }
        #endregion

        #region blocks

        /// <summary>
        /// Replaces bypass with a new five-entry array for input channel ch of memory lv, in the
        /// fixed order GainIn, EQ1, DelayIn, FIRIn, EQ1_CH2. SetInModuleBlockBypass reads the same
        /// order, so the two must change together.
        /// </summary>
        public void GetInModuleBlockBypass(int lv, int ch, ref bool[] bypass)
        {
            bypass = new bool[5];
            bypass[0] = GetBypass(ApplicationTab.GainIn, lv, ch);
            bypass[1] = GetBypass(ApplicationTab.EQ1, lv, ch);
            bypass[2] = GetBypass(ApplicationTab.DelayIn, lv, ch);
            bypass[3] = GetBypass(ApplicationTab.FIRIn, lv, ch);
            bypass[4] = GetBypass(ApplicationTab.EQ1_CH2, lv, ch);
        }

        /// <summary>
        /// Applies the five flags in the order that GetInModuleBlockBypass produces. bypass needs
        /// at least five entries, or indexing throws.
        /// </summary>
        public void SetInModuleBlockBypass(int lv, int ch, bool[] bypass, bool bSendNow)
        {
            SetBypass(ApplicationTab.GainIn, lv, ch, bypass[0], bSendNow);
            SetBypass(ApplicationTab.EQ1, lv, ch, bypass[1], bSendNow);
            SetBypass(ApplicationTab.DelayIn, lv, ch, bypass[2], bSendNow);
            SetBypass(ApplicationTab.FIRIn, lv, ch, bypass[3], bSendNow);
            SetBypass(ApplicationTab.EQ1_CH2, lv, ch, bypass[4], bSendNow);
        }

        /// <summary>
        /// Appends one entry per block of direction dir, in block_list order, holding the link
        /// group index of channel ch in memory lv plus one. A result of -1 is stored as 0, and
        /// group 2 is stored as 3. The list is appended to, not cleared.
        /// </summary>
        public void GetLinkBlocks(int lv, int ch, int dir, ref List<int> link_blocks)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if (p.direction == dir)
                {
                    int linkman_group_idx = -1;
                    linkman_group_idx = p.linkman.GetIdxGroupForCh(lv, ch);

                    linkman_group_idx++;
                    link_blocks.Add(linkman_group_idx);
                }
            }
        }

        /// <summary>
        /// Reverses GetLinkBlocks: it walks the blocks of direction dir in the same order, takes
        /// the next list value and subtracts one. A result of 0 or more puts channel ch into that
        /// group; a stored 0 (result -1) calls RemoveFromGroup instead. Example: the list [0, 3]
        /// removes ch in the first block and puts it in group 2 of the second. Blocks past the end
        /// of the list are left unchanged.
        /// </summary>
        public void SetLinkBlocks(int lv, int ch, int dir, List<int> link_blocks)
        {
            int idx = 0;
            foreach (GenericBlockParams p in block_list)
            {
                if (p.direction == dir)
                {
                    if (idx < link_blocks.Count)
                    {
                        int linkman_group_idx = link_blocks[idx];
                        linkman_group_idx--;
                        if (linkman_group_idx >= 0)
                            p.linkman.InsertOnGroup(ch, lv, linkman_group_idx);
                        else
                            p.linkman.RemoveFromGroup(ch, lv);
                        idx++;
                    }
                }
            }
        }

        
        /// <summary>
        /// Returns the hidden flag of the first block whose my_tab is tab, read at memory 0 and
        /// channel 0; returns false when no block matches.
        /// </summary>
        public bool IsBlockHidden(ApplicationTab tab)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if (p.my_tab == tab)
                {
                    return p.GetHidden(0, 0);
                }
            }
            return false;
        }

        /// <summary>
        /// Does the same lookup as IsBlockHidden, but reads the flag at the given memory and
        /// channel; returns false when no block has this tab.
        /// </summary>
        public bool GetHiddenBlocks(ApplicationTab tab, int lv, int ch)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if (p.my_tab == tab)
                {
                    return p.GetHidden(lv, ch);
                }
            }
            return false;
        }

        /// <summary>
        /// Appends the hidden flag of each block of direction dir, read at memory 0 and channel 0,
        /// in block_list order. SetHiddenBlocks(int, List) consumes the same order.
        /// </summary>
        public void GetHiddenBlocks(int dir, ref List<bool> hidden_blocks)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if (p.direction == dir)
                {
                    bool bHidden = p.GetHidden(0, 0);
                    hidden_blocks.Add(bHidden);
                }
            }
        }

        /// <summary>
        /// Applies the listed flags to the blocks of direction dir in block_list order, passing -1
        /// for memory and channel. A short list leaves the remaining blocks unchanged, and extra
        /// entries are ignored.
        /// </summary>
        public void SetHiddenBlocks(int dir, List<bool> hidden_blocks)
        {
            int idx = 0;
            foreach (GenericBlockParams p in block_list)
            {
                if (p.direction == dir)
                {
                    if (idx < hidden_blocks.Count)
                    {
                        p.SetHidden(-1, -1, hidden_blocks[idx]);
                        idx++;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the hidden flag only on the first block whose my_tab is tab, passing -1 for memory
        /// and channel; when nothing matches, nothing changes.
        /// </summary>
        public void SetHiddenBlocks(ApplicationTab tab, bool bHide)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if (p.my_tab == tab)
                {
                    p.SetHidden(-1, -1, bHide);
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces bypass with a nine-entry array for output channel ch, in the fixed order Xover,
        /// EQ2, EQ3, DelayOut, GainOut, Limiter, MultiLim, Compressor, FIROut, which matches
        /// SetOutModuleBlockBypass. The Xover entry is read from the crossover that feeds ch
        /// according to GetXoOutChBand, not from ch itself, and stays false when ch maps to none.
        /// </summary>
        public void GetOutModuleBlockBypass(int lv, int ch, ref bool[] bypass)
        {
            bypass = new bool[9];
            int xo_idx = -1;
            int band_idx = -1;
            GetXoOutChBand(lv, ch, ref xo_idx, ref band_idx);
            if (xo_idx >= 0)
                bypass[0] = GetBypass(ApplicationTab.Xover, lv, xo_idx);

            bypass[1] = GetBypass(ApplicationTab.EQ2, lv, ch);
            bypass[2] = GetBypass(ApplicationTab.EQ3, lv, ch);
            bypass[3] = GetBypass(ApplicationTab.DelayOut, lv, ch);
            bypass[4] = GetBypass(ApplicationTab.GainOut, lv, ch);
            bypass[5] = GetBypass(ApplicationTab.Limiter, lv, ch);
            // Firmware older than the MULTILIMITER revision reports the multi-limiter as bypassed
            // without asking the block.
            bypass[6] = FWRevision >= CommonDef.GetFWRevChange(RevChange.MULTILIMITER) ? GetBypass(ApplicationTab.MultiLim, lv, ch) : true;
            bypass[7] = GetBypass(ApplicationTab.Compressor, lv, ch);
            bypass[8] = GetBypass(ApplicationTab.FIROut, lv, ch);
        }

        /// <summary>
        /// Applies the nine flags in GetOutModuleBlockBypass order. The Xover flag goes to the
        /// crossover that feeds ch and is dropped when ch maps to none, so setting it from one
        /// output changes the bypass of a crossover shared with other outputs. The multi-limiter
        /// flag is dropped on firmware below the MULTILIMITER revision.
        /// </summary>
        public void SetOutModuleBlockBypass(int lv, int ch, bool[] bypass, bool bSendNow)
        {
            int xo_idx = -1;
            int band_idx = -1;
            GetXoOutChBand(lv, ch, ref xo_idx, ref band_idx);
            if (xo_idx >= 0)
                SetBypass(ApplicationTab.Xover, lv, xo_idx, bypass[0], bSendNow);

            SetBypass(ApplicationTab.EQ2, lv, ch, bypass[1], bSendNow);
            SetBypass(ApplicationTab.EQ3, lv, ch, bypass[2], bSendNow);
            SetBypass(ApplicationTab.DelayOut, lv, ch, bypass[3], bSendNow);
            SetBypass(ApplicationTab.GainOut, lv, ch, bypass[4], bSendNow);
            SetBypass(ApplicationTab.Limiter, lv, ch, bypass[5], bSendNow);
            if (FWRevision >= CommonDef.GetFWRevChange(RevChange.MULTILIMITER))
                    SetBypass(ApplicationTab.MultiLim, lv, ch, bypass[6], bSendNow);
            SetBypass(ApplicationTab.Compressor, lv, ch, bypass[7], bSendNow);
            SetBypass(ApplicationTab.FIROut, lv, ch, bypass[8], bSendNow);
        }


        /// <summary>
        /// Copies the bMute flags of outputs offset to offset + len - 1 of memory lv into
        /// curr_mute[0] to curr_mute[len - 1]. Indexes past the end of module_output[lv] are
        /// skipped, and those entries of curr_mute are left as they were. Example: offset 6, len 4
        /// and eight outputs fill only curr_mute[0] and curr_mute[1].
        /// </summary>
        public void GetOutModuleMuteDueToSolo(int lv, bool[] curr_mute, int len, int offset)
        {
            for (int i = 0; i < len; i++)
            {
                int curr_out_index = (int)offset + i;
                if (curr_out_index < module_output[lv].Length)
                    curr_mute[i] = module_output[lv][curr_out_index].bMute;
            }
        }

        /// <summary>
        /// Firmware below the OUTCHLEVEL revision returns the single out_level_deprecated value,
        /// whatever ch is. Newer firmware returns maxvolt of output codec ch.
        /// </summary>
        public double GetChOutLevel(int ch)
        {
            if (devinfo.fwInfo.version.Revision < CommonDef.GetFWRevChange(RevChange.OUTCHLEVEL))
            {
                return devinfo.fwInfo.out_level_deprecated;
            }

            return devinfo.fwInfo.outcodec_ref[ch].maxvolt;
        }

        /// <summary>
        /// Returns -1.0 when the firmware predates CODEC_VOLTREF, when dir is neither PININ nor
        /// PINOUT, or when ch is not below NumPinIn or NumPinOut for that direction. Otherwise it
        /// returns the volt_ref of that input or output codec.
        /// </summary>
        public double GetCodecReferenceLevel(int ch, int dir)
        {
            if (devinfo.fwInfo.version.Revision < CommonDef.GetFWRevChange(RevChange.CODEC_VOLTREF))
            {
                return -1.0;
            } 
            else if (dir == (int)DSP_PINDIR.PININ && ch < NumPinIn)
            {
                return devinfo.fwInfo.incodec_ref[ch].volt_ref;
            }
            else if (dir == (int)DSP_PINDIR.PINOUT && ch < NumPinOut)
            {
                return devinfo.fwInfo.outcodec_ref[ch].volt_ref;
            }
            return -1.0;
        }
        #endregion

        #region Props
        public UInt64 SN
        {
            get { return devinfo.boardInfo.SN; }
        }

        /// <summary>
        /// Any BoardVer above 0 counts as having a daughter board.
        /// </summary>
        public bool HasDaughterBoard
        {
            get { return (devinfo.boardInfo.BoardVer>0); }
        }

        public UInt32 FWRevision
        {
            get {return devinfo.fwInfo.version.Revision;}
        }

        public int NumLiveMem
        {
            get { return devinfo.fwInfo.num_livemem; }
        }

        /// <summary>
        /// Raises PropertyChanged only on a real change. The same flag picks the current-device
        /// paths in ResetKeepAliveFlag and DisableKeepAlive.
        /// </summary>
        public bool IsCurrent
        {
            get { return bCurrent; }
            set { if (bCurrent != value) { bCurrent = value; OnPropertyChanged(new PropertyChangedEventArgs("IsCurrent")); } }
        }

        /// <summary>
        /// Each change to true sets a default workspace position if needed and adds the device to
        /// the main window workspace, saving afterwards. A change to false only raises the change
        /// notice.
        /// </summary>
        public bool IsValidated
        {
            get { return bValidated; }
            set
            {
                if (bValidated != value)
                {
                    this.bValidated = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("IsValidated"));
                    if (this.bValidated == true)
                    {
                        SetDefaultWorkspacePosition();
                        nucore.MainWin.AddWorkspaceItem(this, saveAfterAdd: true);
                    }
                }
            }
        }

        public bool IsStreaming
        {
            get { return devinfo.state.bStreaming; }
        }

        

        

        /// <summary>
        /// Needs both a nonzero BTModel and the bBluetooth interface flag.
        /// </summary>
        public bool HasBluetooth
        {
            get
            {
                if (devinfo.boardInfo.BTModel > 0 &&
                    devinfo.boardInfo.comm_interface.bBluetooth == true)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// True when any of the first 32 pin_gpio entries is neither GPIO_NON nor GPIO_NONE.
        /// pin_gpio must hold at least 32 entries, or indexing throws.
        /// </summary>
        public bool HasGPIO
        {
            get
            {
                for (int i = 0; i < 32; i++)
                {
                    if (devinfo.boardInfo.pin_gpio[i] != GPIOType.GPIO_NON && devinfo.boardInfo.pin_gpio[i] != GPIOType.GPIO_NONE)
                        return true;
                }
                return false;
            }
        }

        public bool HasThermalMonitor
        {
                get
                {
                    // The firmware's own flag is tried first; only when it is false is the
                    // revision and IsDMAT32 fallback below checked.
                    bool xbReturn = devinfo.fwInfo.available_thermalMonitor;

                    if (!xbReturn)
                    {
                        // backward compatibility was just that only I32 supports thermal monitoring. 
                        if (FWRevision < CommonDef.GetFWRevChange(RevChange.AVTHERMMALMONITOR))
                            if (devinfo.fwInfo.IsDMAT32)
                                xbReturn = true;
                    }

                    return xbReturn;
                }
        }

        /// <summary>
        /// With ch at -1, the answer comes from GetLockFuncts and is true when
        /// features.speakerBlock is locked. For any other channel, it asks the main window's
        /// speaker block view.
        /// </summary>
        public bool HasSpeakerBlock(int ch = -1)
        {
            if (ch == -1)
                return (GetLockFuncts().features.speakerBlock == LockType.locked);
            else
                return nucore.MainWin.GetSpeakerBlockView(ch);
        }


        public ProtocolTypeMan Protocol
        {
            // moip_new when the firmware reports available_HLProtocol, otherwise moip_deprecated.
            get { if (devinfo.fwInfo.available_HLProtocol) return ProtocolTypeMan.moip_new; else return ProtocolTypeMan.moip_deprecated; }
        }
        public DeviceGender Gender
        {
            get { return devinfo.Gender; }
        }
        public InconsistentState Inconsistent
        {
            get { return devinfo.Inconsistent; }
        }

        public bool IsReal
        {
            get { return (Gender == DeviceGender.Real); }
        }

        public bool IsVirtual
        {
            get { return (Gender == DeviceGender.Virtual); }
        }

        /// <summary>
        /// Fake means Gender holds the DeviceGender_INVALID value; the two are compared as ints.
        /// </summary>
        public bool IsFake
        {
            get { return ((int)Gender == (int)DeviceGender.DeviceGender_INVALID); }
        }
        public bool IsAdminDevice
        {
            get { return (Gender == DeviceGender.AdminView); }
        }

        public bool IsReal_or_Fast
        {
            get { return ((IsReal == true || IsFast == true) ? true : false); }
        }

        /// <summary>
        /// Fast is a sub-state of IncompatibleFW, so a device that IsReal_or_Fast accepts can also
        /// be reported by IsIncompatible.
        /// </summary>
        public bool IsFast
        {
            get { return ((Gender == DeviceGender.IncompatibleFW && Inconsistent == InconsistentState.IncompatibleFW_FAST) ? true : false); }
        }

        public bool IsReal_or_Virtual
        {
            get { return ((IsVirtual == true || IsReal == true) ? true : false); }
        }

        public bool IsReal_or_Admin
        {
            get { return ((IsAdminDevice == true || IsReal == true) ? true : false); }
        }

        public bool IsVirtual_or_Admin
        {
            get { return ((IsAdminDevice == true || IsVirtual == true) ? true : false); }
        }

        public bool IsIncompatible
        {
            get { return (Gender == DeviceGender.IncompatibleFW); }
        }

        /// <summary>
        /// Virtual and admin devices count as online without any sync; every other device counts
        /// only when devinfo.IsSync is true.
        /// </summary>
        public bool IsOnline
        {
            get { return (Gender == DeviceGender.Virtual || Gender == DeviceGender.AdminView || devinfo.IsSync == true); }
        }


        public bool IsSavable
        {
            // A lost connection still allows saving, unlike the other IncompatibleFW sub-states.
            get { return (IsReal == true || IsVirtual == true || IsConnectionLost == true); }
        }

    

        





        /// <summary>
        /// Rescue, standby, protection, lost connection and busy are all IncompatibleFW devices,
        /// told apart only by Inconsistent.
        /// </summary>
        public bool IsInRescueMode
        {
            get { return (Gender == DeviceGender.IncompatibleFW && Inconsistent == InconsistentState.IncompatibleFW_RESCUEMODE); }
        }

        public bool IsInStandBy
        {
            get { return (Gender == DeviceGender.IncompatibleFW && Inconsistent == InconsistentState.IncompatibleFW_STANDBY); }
        }

        public bool IsInProtection
        {
            get { return (Gender == DeviceGender.IncompatibleFW && Inconsistent == InconsistentState.IncompatibleFW_PROTECTION); }
        }

        public bool IsConnectionLost
        {
            get { return (Gender == DeviceGender.IncompatibleFW && Inconsistent == InconsistentState.CONNECTION_LOST); }
        }

        public bool HasZonesMan
        {
            // Only these four firmware types report zone management.
            get { return
                (FWType == FWType.FW_PLAIN ||
                 FWType == FWType.FW_HI ||
                 FWType == FWType.FW_CACHE ||
                 FWType == FWType.FW_HI_CACHE); }
        }

        public bool IsSelectable
        {
            // Covers real devices, devices in rescue mode or standby, and incompatible devices in
            // one of the five listed Inconsistent states. Virtual and admin devices are not
            // selectable.
            get { return (IsReal == true || IsInRescueMode == true || IsInStandBy == true
                 || (IsIncompatible == true && (Inconsistent == InconsistentState.IncompatibleFW_SSIMNOTFOUND || Inconsistent == InconsistentState.IncompatibleFW_MSIMNOTFOUND || Inconsistent == InconsistentState.IncompatibleFW_SMIMNOTFOUND || Inconsistent == InconsistentState.IncompatibleFW_MMIMNOTFOUND || Inconsistent == InconsistentState.IncompatibleFW_INTERNALERROR))); }
        }

        

        public bool IsSelected
        {
            get { return bSelected; }
            // Plain assignment, with no PropertyChanged, unlike IsCurrent and IsValidated.
            set
            {
                bSelected = value;
            }


        }

        public bool IsFinalized
        {
            // Virtual and admin devices always count as finalized; any other device needs
            // devinfo.bFinalized.
            get { return (IsVirtual_or_Admin == true || devinfo.bFinalized == true); }
        }

        public bool IsBusy
        {
            get { return (Gender == DeviceGender.IncompatibleFW && Inconsistent == InconsistentState.IncompatibleFW_BUSY); }
        }

        public int ID
        {
            get
            {
                return devinfo.ID;
            }

        }

        public bool ThereIsStateMachineON
        {
            // True when any state machine in sm_list has a nonzero opcode; an empty list gives
            // false.
            get
            {
                bool bYes = false;
                foreach (StateMachineManager ssm in this.sm_list)
                {
                    if (ssm.opcode != 0)
                    {
                        bYes = true;
                        break;
                    }
                }

                return bYes;
            }
        }

        public int PERCEPT_FIRLEN
        {
            get
            {
                // Example: fir_ordermax 511 gives a length of 512.
                int firlen = devinfo.fwInfo.fir_ordermax + 1;

                return firlen;

            }
        }
        #endregion properties

        #region workspace
        /// <summary>
        /// Keeps the current position only when both Left and Top are nonzero; a position with
        /// either coordinate at 0 is overwritten. The device is placed in a six-column grid by its
        /// index in nucore.devices_list, using 250 by 444 frames with a spacing of 10. Example:
        /// index 7 gives row 1 and column 1, so Left = 10 + 260 = 270 and Top = 10 + 454 = 464. A
        /// device not found in the list keeps its values.
        /// </summary>
        private void SetDefaultWorkspacePosition()
        {
            if (devinfo.PositionLeft != 0 && devinfo.PositionTop != 0)
                return;

            double FRAME_WIDTH  = 250;
            double FRAME_HEIGHT = 444;
            double OFFSET_X = 10;
            double OFFSET_Y = 10;

            int i = 0;
            foreach (DeviceParams p in nucore.devices_list)
            {
                if (p == this)
                {
                    int row = i / 6;
                    int col = i % 6;

                    devinfo.PositionLeft = OFFSET_X + (col * (FRAME_WIDTH + OFFSET_X));
                    devinfo.PositionTop  = OFFSET_Y + (row * (FRAME_HEIGHT + OFFSET_Y));
                    break;
                }

                i++;
            }
        }
        #endregion

        /// <summary>
        /// Any of the four inconsistent state icons leads to ResolveInconsistentDev. Otherwise,
        /// incompatible devices are ignored, and a device that is not online is sent command 65313
        /// with wParam 0 and lParam 1 through nucore.DSPSendCommand.
        /// </summary>
        public void DoubleClickStateManager()
        {
            if (devinfo.StateIcon == DeviceStateIcon.GoldenV_Inconsistent ||
                devinfo.StateIcon == DeviceStateIcon.Orange_Inconsistent ||
                devinfo.StateIcon == DeviceStateIcon.Red_Inconsistent ||
                devinfo.StateIcon == DeviceStateIcon.Yellow_Inconsistent)
            {
                ResolveInconsistentDev();
            }
            else
            {
                if (IsIncompatible)
                    return;

                if (IsOnline == false)
                {
                    nucore.DSPSendCommand(this.ID, true,
                            65313,
                            -1, 0/*wParam*/, 1/*lParam*/, 0/*p*/, null);
                }
            }
        }

    }
}
