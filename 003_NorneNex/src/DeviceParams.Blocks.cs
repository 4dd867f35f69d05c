/*
 * Builds and queries the device's list of processing blocks, one object per application tab that
 * the firmware type supports. CreateBlockList chooses a tab set from the firmware type, resets the
 * typed block fields, clears block_list and then creates a block for each tab that has a case in
 * its switch, storing it both in its named field and in block_list. Most other methods search
 * block_list by my_tab and delegate to the first match, returning null, 0 or false when nothing
 * matches, so they depend on CreateBlockList having run first. The rest covers sample rate and
 * frame size changes passed on to every block, bypass handling with DSP commands, mixed-radix
 * hardware preset indexes and preset info allocation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.ComponentModel;
using CommonDefLibrary;
using veltaVik.DataBlocks;

namespace veltaVik
{
    public partial class DeviceParams : INotifyPropertyChanged 
    {
        /*Functions*/
        public void CreateBlockList(FWType fwtype, bool bFromLoadDevice = false)
        {
            // The order of this list sets the order of block_list, which is the order GetBlock,
            // SetSampleRate and the other loops visit blocks in.
            List<ApplicationTab> tabs = new List<ApplicationTab>();

            // Each firmware type gets its own fixed tab set. Only tabs with a case in the switch
            // below produce a block; tabs such as TAB_GEQ, TAB_NM or TAB_TRIANGULAR are listed but
            // add nothing to block_list.
            if (fwtype == FWType.SP2)
            {
                tabs.Add(ApplicationTab.TAB_GAIN_IN);
                tabs.Add(ApplicationTab.TAB_GAIN_OUT);
                tabs.Add(ApplicationTab.TAB_DELAY_IN);
                tabs.Add(ApplicationTab.TAB_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIMITER_OUT);
                tabs.Add(ApplicationTab.TAB_GEQ);
                tabs.Add(ApplicationTab.TAB_FIR_OUT);
                tabs.Add(ApplicationTab.TAB_EQ_IN);
                tabs.Add(ApplicationTab.TAB_EQ_OUT);
                tabs.Add(ApplicationTab.TAB_XOFF);
                tabs.Add(ApplicationTab.TAB_ROUTING);
                tabs.Add(ApplicationTab.TAB_HP);
                tabs.Add(ApplicationTab.TAB_NM);
                tabs.Add(ApplicationTab.TAB_LIGHT_ROUTING);
            }
            else if (fwtype == FWType.SP2_NM)
            {
                tabs.Add(ApplicationTab.TAB_GAIN_IN);
                tabs.Add(ApplicationTab.TAB_GAIN_OUT);
                tabs.Add(ApplicationTab.TAB_DELAY_IN);
                tabs.Add(ApplicationTab.TAB_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIMITER_OUT);
                tabs.Add(ApplicationTab.TAB_GEQ);
                tabs.Add(ApplicationTab.TAB_EQ_IN);
                tabs.Add(ApplicationTab.TAB_EQ_OUT);
                tabs.Add(ApplicationTab.TAB_XOFF);
                tabs.Add(ApplicationTab.TAB_ROUTING);
                tabs.Add(ApplicationTab.TAB_INPLATE);
                tabs.Add(ApplicationTab.TAB_NM_DEFAULTS);
                tabs.Add(ApplicationTab.TAB_LIGHT_ROUTING);
            }
            else if (fwtype == FWType.SP8S1)
            {
                tabs.Add(ApplicationTab.TAB_GAIN_IN);
                tabs.Add(ApplicationTab.TAB_GAIN_OUT);
                tabs.Add(ApplicationTab.TAB_DELAY_IN);
                tabs.Add(ApplicationTab.TAB_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIGHT_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIMITER_OUT);
                tabs.Add(ApplicationTab.TAB_GEQ);
                tabs.Add(ApplicationTab.TAB_FIR_OUT);
                tabs.Add(ApplicationTab.TAB_EQ_IN);
                tabs.Add(ApplicationTab.TAB_EQ_OUT);
                tabs.Add(ApplicationTab.TAB_XOFF);
                tabs.Add(ApplicationTab.TAB_ROUTING);
                tabs.Add(ApplicationTab.TAB_SPECTRUM);
                tabs.Add(ApplicationTab.TAB_LIGHT_LIMITER);
                tabs.Add(ApplicationTab.TAB_LIGHT_ROUTING);
            }
            else if (fwtype == FWType.SP4)
            {
                tabs.Add(ApplicationTab.TAB_GAIN_IN);
                tabs.Add(ApplicationTab.TAB_GAIN_OUT);
                tabs.Add(ApplicationTab.TAB_DELAY_IN);
                tabs.Add(ApplicationTab.TAB_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIGHT_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIMITER_OUT);
                tabs.Add(ApplicationTab.TAB_GEQ);
                tabs.Add(ApplicationTab.TAB_FIR_OUT);
                tabs.Add(ApplicationTab.TAB_EQ_IN);
                tabs.Add(ApplicationTab.TAB_EQ_OUT);
                tabs.Add(ApplicationTab.TAB_MIXER);
                tabs.Add(ApplicationTab.TAB_XOFF);
                tabs.Add(ApplicationTab.TAB_ROUTING);
                tabs.Add(ApplicationTab.TAB_LIGHT_LIMITER);
                tabs.Add(ApplicationTab.TAB_LIGHT_ROUTING);
            }
            else if (fwtype == FWType.SP4S2)
            {
                tabs.Add(ApplicationTab.TAB_GAIN_IN);
                tabs.Add(ApplicationTab.TAB_GAIN_OUT);
                tabs.Add(ApplicationTab.TAB_DELAY_IN);
                tabs.Add(ApplicationTab.TAB_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIGHT_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIMITER_OUT);
                tabs.Add(ApplicationTab.TAB_GEQ);
                tabs.Add(ApplicationTab.TAB_FIR_OUT);
                tabs.Add(ApplicationTab.TAB_EQ_IN);
                tabs.Add(ApplicationTab.TAB_EQ_OUT);
                tabs.Add(ApplicationTab.TAB_EQ_OUT2);
                tabs.Add(ApplicationTab.TAB_XOFF);
                tabs.Add(ApplicationTab.TAB_ROUTING);
                tabs.Add(ApplicationTab.TAB_LIGHT_LIMITER);
                tabs.Add(ApplicationTab.TAB_XO_ALIGN);
                tabs.Add(ApplicationTab.TAB_TRIANGULAR);
                tabs.Add(ApplicationTab.TAB_LIGHT_ROUTING);
            }
            else if (fwtype == FWType.BEOSP || fwtype == FWType.BEOSP2650 || fwtype == FWType.BEOSP_MIE || fwtype == FWType.BEOSP_MINI)
            {
                // BEOSP, BEOSP2650, BEOSP_MIE and BEOSP_MINI share this base set and differ only
                // in the optional tabs added below. These are the same four types that IsFWHEDD
                // reports.
                tabs.Add(ApplicationTab.TAB_GAIN_IN);
                tabs.Add(ApplicationTab.TAB_GAIN_OUT);
                tabs.Add(ApplicationTab.TAB_DELAY_IN);
                tabs.Add(ApplicationTab.TAB_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIMITER_OUT);
                tabs.Add(ApplicationTab.TAB_FIR_IN);
                tabs.Add(ApplicationTab.TAB_EQ_IN);
                // A second input EQ is added only for BEOSP and BEOSP2650.
                if (fwtype == FWType.BEOSP || fwtype == FWType.BEOSP2650) tabs.Add(ApplicationTab.TAB_EQ_IN2);
                tabs.Add(ApplicationTab.TAB_EQ_OUT);
                tabs.Add(ApplicationTab.TAB_XOFF);
                tabs.Add(ApplicationTab.TAB_ROUTING);
                tabs.Add(ApplicationTab.TAB_LIGHT_ROUTING);
                // Only BEOSP2650 and BEOSP_MINI get the light limiter and GEQ tabs.
                if (fwtype == FWType.BEOSP2650 || fwtype == FWType.BEOSP_MINI)
                {
                    tabs.Add(ApplicationTab.TAB_LIGHT_LIMITER);
                    tabs.Add(ApplicationTab.TAB_GEQ);
                }
            }
            else if (fwtype == FWType.SP8)
            {
                tabs.Add(ApplicationTab.TAB_GAIN_IN);
                tabs.Add(ApplicationTab.TAB_GAIN_OUT);
                tabs.Add(ApplicationTab.TAB_DELAY_IN);
                tabs.Add(ApplicationTab.TAB_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIGHT_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIMITER_OUT);
                tabs.Add(ApplicationTab.TAB_GEQ);
                tabs.Add(ApplicationTab.TAB_FIR_IN);
                tabs.Add(ApplicationTab.TAB_EQ_IN);
                tabs.Add(ApplicationTab.TAB_EQ_OUT);
                tabs.Add(ApplicationTab.TAB_EQ_OUT2);
                tabs.Add(ApplicationTab.TAB_XOFF);
                tabs.Add(ApplicationTab.TAB_ROUTING);
                tabs.Add(ApplicationTab.TAB_LIGHT_LIMITER);
                tabs.Add(ApplicationTab.TAB_LIGHT_ROUTING);
                tabs.Add(ApplicationTab.TAB_TRIANGULAR);
            }
            else if (fwtype != FWType.INVALID && fwtype != FWType.UNKNOWN)
            {
                // Every other known type gets this default set. INVALID and UNKNOWN match no
                // branch, so tabs stays empty and block_list ends up empty.
                tabs.Add(ApplicationTab.TAB_GAIN_IN);
                tabs.Add(ApplicationTab.TAB_GAIN_OUT);
                tabs.Add(ApplicationTab.TAB_DELAY_IN);
                tabs.Add(ApplicationTab.TAB_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIGHT_DELAY_OUT);
                tabs.Add(ApplicationTab.TAB_LIMITER_OUT);
                tabs.Add(ApplicationTab.TAB_GEQ);
                tabs.Add(ApplicationTab.TAB_FIR_OUT);
                tabs.Add(ApplicationTab.TAB_EQ_IN);
                tabs.Add(ApplicationTab.TAB_EQ_OUT);
                tabs.Add(ApplicationTab.TAB_EQ_OUT2);
                tabs.Add(ApplicationTab.TAB_XOFF);
                tabs.Add(ApplicationTab.TAB_ROUTING);
                tabs.Add(ApplicationTab.TAB_LIGHT_LIMITER);
                tabs.Add(ApplicationTab.TAB_LIGHT_ROUTING);
                tabs.Add(ApplicationTab.TAB_AFS_ADAPTIVE);
                tabs.Add(ApplicationTab.TAB_TRIANGULAR);
            }

            //////////////////All unused TABS should be set to null////////////////////
            delayin = null;
            // The typed fields are reset before the rebuild so a block made for a previous
            // firmware type can't stay reachable through a field. Accessors such as
            // GetFIRAlignment and GetXoInMap test these fields for null to decide whether the
            // block exists.
            delayout = null;
            eqin1   = null;
            eqin2   = null;
            eqout1  = null;
            eqout2  = null;
            firin   = null;
            firout  = null;
            gainin  = null;
            gainout = null;
            limiter = null;
            mixer   = null;
            xover   = null;
            outmodule = null;


            // The list is cleared before refilling, so calling this again replaces the blocks
            // instead of adding duplicates.
            block_list.Clear();

            foreach (var curtab in tabs)
            {
                // The last constructor argument marks the side: 0 for input blocks, 1 for output
                // blocks. SetBypass reads it as block.direction to pick the channel count and the
                // opcode.
                switch (curtab)
                {
                    case ApplicationTab.TAB_GAIN_IN:  
                        gainin = new GainParams(nucore, this, curtab, 0); 
                        block_list.Add(gainin);
                        break;
                    case ApplicationTab.TAB_GAIN_OUT: 
                        gainout = new GainParams(nucore, this, curtab, 1); 
                        block_list.Add(gainout);
                        break;
                    case ApplicationTab.TAB_DELAY_IN: 
                        delayin = new DelayParams(nucore, this, curtab, 0); 
                        block_list.Add(delayin);
                        break;
                    case ApplicationTab.TAB_DELAY_OUT: 
                        delayout = new DelayParams(nucore, this, curtab, 1); 
                        block_list.Add(delayout);
                        break;
                    case ApplicationTab.TAB_LIMITER_OUT:
                        limiter = new LimiterParams(nucore, this, curtab, 1); 
                        block_list.Add(limiter);
                        break;
                    case ApplicationTab.TAB_FIR_OUT: 
                        firout = new FIRFilterParams(nucore, this, curtab, 1); 
                        block_list.Add(firout);
                        break;
                    case ApplicationTab.TAB_FIR_IN: 
                        firin = new FIRFilterParams(nucore, this, curtab, 0); 
                        block_list.Add(firin);
                        break;
                    case ApplicationTab.TAB_EQ_IN: 
                        eqin1 = new EQFilterParams(nucore, this, curtab, 0); 
                        block_list.Add(eqin1);
                        break;
                    case ApplicationTab.TAB_EQ_IN2: 
                        // The second input EQ is also built with side 0, so SetBypass with ch ==
                        // -1 sizes it by the input module counts.
                        eqin2 = new EQFilterParams(nucore, this, curtab, 0); 
                        block_list.Add(eqin2);
                        break;
                    case ApplicationTab.TAB_EQ_OUT: 
                        eqout1 = new EQFilterParams(nucore, this, curtab, 1); 
                        block_list.Add(eqout1);
                        break;
                    case ApplicationTab.TAB_EQ_OUT2: 
                        eqout2 = new EQFilterParams(nucore, this, curtab, 1); 
                        block_list.Add(eqout2);
                        break;
                    case ApplicationTab.TAB_XOFF: 						    
                        int direction = 0;
                        // The crossover counts as an output-side block only on SP8S1 and SP4S2. On
                        // every other type it is input-side, and GetXoDirection reports that
                        // value.
                        if (fwtype == FWType.SP8S1 || fwtype == FWType.SP4S2) direction = 1;
                        xover = new XoverFilterParams(nucore, this, curtab, direction); 
                        block_list.Add(xover);
                        break;
                    case ApplicationTab.TAB_ROUTING:  
                        // The TAB_ROUTING tab's block is held in the mixer field, which is what
                        // GetMixerMap uses.
                        mixer = new MixerParams(nucore, this, curtab, 0); 
                        block_list.Add(mixer);
                        break;
                    case ApplicationTab.TAB_LIGHT_ROUTING:
                        outmodule = new OutputModuleParams(nucore, this, curtab, 1);
                        block_list.Add(outmodule);
                        break;
                }
            }

            // The lock list comes from the FWType property (devinfo.fwInfo.type), not from the
            // fwtype argument.
            devinfo.security.lock_functions_advlvl.CopyFrom(nucore.man.GetAdvLevelLockFuncts(FWType));

            //init ext hw control section
            if (fwtype == FWType.BEOSP || fwtype == FWType.BEOSP2650 || fwtype == FWType.BEOSP_MIE || fwtype == FWType.BEOSP_MINI)
            {
                // When a device is being loaded, DefaultParams is skipped so the loaded values are
                // not overwritten. InitHWPreset runs in both cases and must come after block_list
                // is filled, because it walks the list.
                if(!bFromLoadDevice) DefaultParams();
                InitHWPreset();
            }
        }

        /// <summary>
        /// Returns the module count of the first block for the tab, or 0 when that tab produced no
        /// block.
        /// </summary>
        public int GetBlockNumCh(ApplicationTab tab)
        {
            foreach (var block in block_list)
            {
                if (block.my_tab == tab)
                    return block.NumMod;
            }

            return 0;
        }

        public bool GetFIRAlignment()
        {
            // The output FIR's setting takes priority when both FIR blocks exist. With neither
            // block the result is false.
            bool enable = false;
            if (firout != null) enable = firout.Alignment;
            else if (firin != null) enable = firin.Alignment;
            
            return enable;
        }

        public void SetFIRAlignment(bool enable, bool bSendDSP)
        {
            // The setting is applied to whichever FIR blocks exist, so both stay in step.
            if (firin != null)  firin.SetFIRAlignment(enable, bSendDSP);
            if (firout != null) firout.SetFIRAlignment(enable, bSendDSP);
        }

        public void SetLimiterAlignment(bool enable, bool bSendDSP)
        {
            if (limiter != null) limiter.SetLimiterAlignment(enable, bSendDSP);
        }

        public void SetHWLimiterAlignment(bool enable, bool bSendDSP)
        {
            // Nothing happens when the value is unchanged. When bSendDSP is false the flag is only
            // stored and no command is sent.
            if (enable != bHWLimiterAlignment)
            {
                bHWLimiterAlignment = enable;
                if (bSendDSP)
                {
                    nucore.DSPSendCommand(ID, false, CommonDefLibrary.DevOpcode.DEVINFO_SET_AUDIODATA, 0, 0, 0, 0);
                }
            }
        }

        public Shared.MixerMap GetXoInMap(int lv, int xo_ch)
        {
            // The map and crossover getters return null, and GetXoDirection returns 0, when the
            // firmware has no crossover block.
            return (xover != null) ? xover.GetInMap(lv, xo_ch) : null;
        }

        public Shared.MixerMap GetMixerMap(int lv, int mod_ch)
        {
            return (mixer != null) ? mixer.GetMap(lv, mod_ch) : null;
        }

        public Shared.XoverMap GetXoOutMap(int lv, int xo_ch)
        {
            return (xover != null) ? xover.GetOutMap(lv, xo_ch) : null;
        }

        public int GetXoDirection()
        {
           return (xover != null) ? xover.direction : 0;
        }

        public void GetXoOutChBand(int lv, int out_ch, ref int xo_ch, ref int xo_band)
        {
            // When there is no crossover block, xo_ch and xo_band keep the values the caller
            // passed in.
            if (xover != null) xover.GetXoOutChBand(lv, out_ch, ref xo_ch, ref xo_band); 
        }

        public bool GetHWLimiterAlignment()
        {
            return bHWLimiterAlignment;
        }

        public bool GetLimiterAlignment()
        {
            return (limiter != null) ? limiter.Alignment : false;
        }

        public string GetTmpExportFileName()
        {
            // X16 formats the serial as 16 upper-case hex digits with leading zeros, e.g. SN 0x1A
            // gives "tmpexp_000000000000001A.dat" in the app data folder.
            string fn = "tmpexp_" + SN.ToString("X16") + ".dat";
            fn = Path.Combine(nucore.logman.AppDataFolder, fn);
            return fn;
        }

        public string GetTmpBinaryFWFileName()
        {
            string fn = "FW_" + SN.ToString("X16") + ".bin";
            fn = Path.Combine(nucore.logman.AppDataFolder, fn);
            return fn;
        }

        /// <summary>
        /// Packs the selected position of each used hardware control into one mixed-radix number.
        /// Each used control's position is scaled by the product of num_pos of the earlier used
        /// controls, and unused controls neither add to the total nor grow the multiplier. Example:
        /// controls 0 and 2 used, num_pos 3 and 4, positions 2 and 1, gives 2*1 + 1*3 = 5. Both
        /// arrays must hold at least 8 entries.
        /// </summary>
        public int GetHWPresetIndex(bool[] bUsed, int[] pos)
        {
            int retidx = 0;
            int mult = 1;
            for (int i = 0; i < 8; i++)
            {
                if (bUsed[i])
                {
                    retidx += (pos[i] * mult);
                    mult *= extHWctr.num_pos[i];
                }
            }

            return retidx;
        }

        /// <summary>
        /// The inverse of GetHWPresetIndex. Example: idx 5 with controls 0 and 2 used (num_pos 3
        /// and 4) gives pos[0] = 5 % 3 = 2, then idx 1, then pos[2] = 1 % 4 = 1. Controls that are
        /// unused, or whose num_pos is not positive, are skipped, which also avoids a modulo by
        /// zero, and they keep the 0 from Array.Clear.
        /// </summary>
        public void GetHWPresetPos(int idx, bool[] bUsed, int[] pos)
        {
            Array.Clear(pos, 0, 8);

            for (int hc = 0; hc < 8; hc++)
            {
                if (bUsed[hc] && extHWctr.num_pos[hc] > 0)
                {
                    pos[hc] = idx % extHWctr.num_pos[hc];
                    idx /= extHWctr.num_pos[hc];
                }
            }
        }

        public int[] GetGroupList(int lv, int ch)
        {
            return null;
        }

        public Shared.SourceGeneralSettings GetSourcesGeneralSettings()
        {
            return sources.GeneralSettings;
        }

        public double XOVER_FREQ_MAXVAL
        {
            get
            {
                // The limit is 20000 Hz unless admin settings are loaded and MaxFreqwSR is set. In
                // that case it is half the internal sample rate, e.g. 48000 Hz gives 24000 Hz.
                if (!nucore.admin.IsLoaded) return 20000.0;
                if (nucore.admin.MaxFreqwSR) return ((double)this.GetSampleRate(Shared.FSSRGet.FSSR_INTERNAL) / 2.0);
                return 20000.0; 
            }
        }

        public double GENERATE_FREQ_MAXVAL
        {
            get
            {
                // Follows the same rule as XOVER_FREQ_MAXVAL, but for the signal generator's
                // frequency limit.
                if (!nucore.admin.IsLoaded) return 20000.0;
                if (nucore.admin.MaxFreqwSR) return ((double)this.GetSampleRate(Shared.FSSRGet.FSSR_INTERNAL) / 2.0);
                return 20000.0; 
            }
        }

        public bool IsFWHEDD
        {
            get { return (devinfo.fwInfo.type == FWType.BEOSP || devinfo.fwInfo.type == FWType.BEOSP2650 || devinfo.fwInfo.type == FWType.BEOSP_MIE || devinfo.fwInfo.type == FWType.BEOSP_MINI); }
        }
        public FWType FWType    { get { return devinfo.fwInfo.type; } }
        public int NumPinIn     { get { return devinfo.fwInfo.num_pinin; } }
        public int NumPinOut    { get { return devinfo.fwInfo.num_pinout; } }
        public int NumModIn     { get { return devinfo.fwInfo.num_inmod; } }
        public int NumModOut    { get { return devinfo.fwInfo.num_outmod; } }
        /// <summary>
        /// Classic counts are the totals minus the light modules, e.g. 8 output modules with 2
        /// light ones gives 6 classic.
        /// </summary>
        public int NumModInClassic  { get { return devinfo.fwInfo.num_inmod - devinfo.fwInfo.num_inmod_light; } }
        public int NumModOutClassic { get { return devinfo.fwInfo.num_outmod - devinfo.fwInfo.num_outmod_light; } }
        public int NumModInLight    { get { return devinfo.fwInfo.num_inmod_light; } }
        public int NumModOutLight   { get { return devinfo.fwInfo.num_outmod_light; } }
        public int NumPinModMax 
        { 
            get 
            {
                // The largest of the pin and module counts on both sides, for callers that size
                // one array for any of them.
                int max = Math.Max(NumPinIn, NumPinOut);
                max = Math.Max(NumModIn, max);
                max = Math.Max(NumModOut, max);
                return max;
            } 
        }

        public int NumPinMax
        {
            get
            {
                return Math.Max(this.NumPinIn, this.NumPinOut);
            }
        }

        public int NumModMax
        {
            get
            {
                return Math.Max(this.NumModIn, this.NumModOut);
            }
        }

        /// <summary>
        /// A device counts as connected while its communication handle is non-zero.
        /// </summary>
        public bool IsConnected { get{ return (devinfo.comm_info.handle != UIntPtr.Zero) ? true : false; } }

        public int GetSampleRate(Shared.FSSRGet type = Shared.FSSRGet.CURRENT)
        {
            // FSSR_INTERNAL returns a value in Hz, taken from the Dante state when bSRDante is set
            // and converted from the enum otherwise. Any other request returns the enum's raw
            // integer value.
            if (type == Shared.FSSRGet.FSSR_INTERNAL)
            {
                if(devinfo.audio_settings.bSRDante) return devinfo.state.dante_sample_rate;
                else return Shared.Utility.SRenum2SRval(devinfo.audio_settings.SampleRate);
            } 
            else return (int)devinfo.audio_settings.SampleRate;
        }

        public int GetFrameSize(Shared.FSSRGet type)
        {
            // Works like GetSampleRate without the Dante case: FSSR_INTERNAL converts the enum to
            // a frame size, and other requests return the enum value cast to int.
            if (type == Shared.FSSRGet.FSSR_INTERNAL) return Shared.Utility.FSenum2FSval(devinfo.audio_settings.FrameSize);
            else return (int)devinfo.audio_settings.FrameSize;
                
        }

        public void SetSampleRate(Shared.SampleRateEnum SR)
        {
            // The enum is stored first, then each block receives the converted numeric rate, so
            // blocks see the new value even if they read device settings while handling the
            // change.
            devinfo.audio_settings.SampleRate = SR;
            int rate = Shared.Utility.SRenum2SRval(SR);
            foreach (var block in block_list)
            {
                block.OnSampleRateChange(rate);
            }
        }

        public void SetFrameSize(Shared.FrameSizeEnum FS)
        {
            // Stores the enum and then notifies every block with the converted frame size, in the
            // same order as SetSampleRate.
            devinfo.audio_settings.FrameSize = FS;
            int framesize = Shared.Utility.FSenum2FSval(FS);
            foreach (var block in block_list)
            {
                block.OnFrameSizeChange(framesize);
            }
        }

        public bool GetBypass(ApplicationTab tab, int lv, int ch)
        {
            // Returns the first matching block's bypass state, or false when the tab has no block.
            foreach (var block in block_list)
            {
                if (block.my_tab == tab)
                {
                    return block.GetBypass(lv, ch);
                }
            }

            return false;
        }

        public bool SetBypass(ApplicationTab tab,
                                int lv, int ch, bool bypass, bool bSendDSP = true, bool bUpdateUI = true)
        {
            bool rev_changed = false;

            // The triangular delay and limiter tabs set an enable flag, the inverse of bypass, on
            // the TAB_TRIANGULAR channel parameters before the generic path runs. The call returns
            // false when those parameters are not found.
            if (tab == ApplicationTab.TAB_TRIANGULAR_DELAY || tab == ApplicationTab.TAB_TRIANGULAR_LIMITER)
            {
                Shared.SpeakerBlockChannelParams stbx = GetCurrentParams(lv, ch, ApplicationTab.TAB_TRIANGULAR) as Shared.SpeakerBlockChannelParams;
                if (stbx == null) return false;

                if (tab == ApplicationTab.TAB_TRIANGULAR_DELAY) stbx.bEnableDELAY = !bypass;
                else stbx.bEnableGAIN = !bypass;
            }

            if (IsFWHEDD)
            {
                // On the BEOSP family, input FIR and input EQ bypass is accepted only for channel
                // 0 or for all channels (ch == -1).
                if (ch > 0 && (tab == ApplicationTab.TAB_FIR_IN || tab == ApplicationTab.TAB_EQ_IN || tab == ApplicationTab.TAB_EQ_IN2)) return false;
            }

            // GEQ and light limiter bypass need firmware at or above the MULTILIMITER revision.
            // The error box is shown only when bUpdateUI is set, so silent callers just get false.
            if ((tab == ApplicationTab.TAB_GEQ || tab == ApplicationTab.TAB_LIGHT_LIMITER) 
                && FWRevision < CommonDef.GetFWRevChange(RevChange.MULTILIMITER))
            {
                if(bUpdateUI) nucore.ShowMessageBox(Shared.MessageBoxType.MB_ERROR, MessageBoxButton.OK, nucore.lang.GetMsg(Shared.MsgID.msgNotSupport), (string)null);
                return false;
            }

            if (tab == ApplicationTab.TAB_NM && bypass == false)
            {
                // A noise masking block can't be enabled while channel 0 of that level has no zone
                // (zone_id == -1). Disabling skips this check.
                Shared.NMaskingChannelParams p = GetCurrentParams(lv, 0, tab) as Shared.NMaskingChannelParams;
                if (p != null && p.zone_id == -1)
                {
                    if(bUpdateUI) nucore.ShowMessageBox(Shared.MessageBoxType.MB_ERROR, MessageBoxButton.OK,
                        nucore.lang.GetMsg(Shared.MsgID.msgZoneNotAvailable), (string)null);
                    return false;
                }
            }

            foreach (var block in block_list)
            {
                if (block.my_tab == tab)
                {
                    // A specific channel gives a range of one. ch == -1 means every module on the
                    // block's side: the full count for light-list tabs and the classic count
                    // otherwise. Example: 8 outputs with 2 light and a non-light output tab gives
                    // channels 0 to 5.
                    int sch = ch, ech = ch + 1;
                    if (ch == -1)
                    {
                        int max_ch = 0;
                        if (block.direction == 1)
                        {
                            max_ch = NumModOut;
                            if (!IsBlockTabInLightList(tab)) max_ch = NumModOutClassic;
                        }
                        else
                        {
                            max_ch = NumModIn;
                            if (!IsBlockTabInLightList(tab)) max_ch = NumModInClassic;
                        }

                        sch = 0;
                        ech = max_ch;
                    }

                    for (int mod = sch; mod < ech; mod++)
                    {

                        // The local model is updated for each channel before any command is sent,
                        // so the DSP command and the UI refresh read the new state.
                        block.SetBypass(lv, mod, bypass);

                        if (bSendDSP)
                        {
                            // Special tabs send their own opcode with the bypass flag, or the
                            // triangular parameter object. Only the final generic branch sets
                            // rev_changed, so the return value is true only if at least one enable
                            // command went out through that branch.
                            if (tab == ApplicationTab.TAB_TRIANGULAR_DELAY || tab == ApplicationTab.TAB_TRIANGULAR_LIMITER)
                            {
                                Shared.SpeakerBlockChannelParams stbx = GetCurrentParams(lv, ch, ApplicationTab.TAB_TRIANGULAR) as Shared.SpeakerBlockChannelParams;
                                nucore.DSPSendCommand(ID, false, 65365, lv, mod, 0, stbx);
                            }
                            else if (tab == ApplicationTab.TAB_XOFF)
                            {
                                nucore.DSPSendCommand(ID, false, 65289, lv, mod, 0, bypass);
                            }		
                            else if (tab == ApplicationTab.TAB_INPLATE)
                            {
                                nucore.DSPSendCommand(ID, false, 65342, lv, mod, 0, bypass);
                            }                      
                            else if (tab == ApplicationTab.TAB_HP)
                            {
                                nucore.DSPSendCommand(ID, false, 65339, lv, mod, 0, bypass);
                            }
                            else if (tab == ApplicationTab.TAB_MIXER)
                            {
                                nucore.DSPSendCommand(ID, false, 65369, lv, mod, 0, bypass);
                            }
                            else if (tab == ApplicationTab.TAB_NM)
                            {
                                nucore.DSPSendCommand(ID, false, 65340, lv, mod, 0, bypass);
                            }
                            else if (tab == ApplicationTab.TAB_NM_DEFAULTS)
                            {
                                nucore.DSPSendCommand(ID, false, 65343, lv, mod, 0, bypass);
                            }
                            else if (tab == ApplicationTab.TAB_LIGHT_LIMITER)
                            {
                                nucore.DSPSendCommand(ID, false, 65376, lv, mod, 0, bypass);
                            }
                            else if (tab == ApplicationTab.TAB_AFS_ADAPTIVE)
                            {
                                nucore.DSPSendCommand(ID, false, 65377, lv, mod, 0, bypass);
                            }
                            else
                            {
                                rev_changed = true;
                                // Output-side blocks use OUTMOD_SET_ENABLE and input-side blocks
                                // use 65288. No value argument is passed, unlike the other
                                // branches.
                                nucore.DSPSendCommand(ID, false, ((block.direction != 0) ? 
                                     CommonDefLibrary.DevOpcode.OUTMOD_SET_ENABLE : 65288u),
                                      lv, mod, 0, 0);
                            }
                            
                        }

                       // Each channel gets a mute refresh, and the whole block view is redrawn
                       // once after the loop. Only the first block with a matching tab is handled,
                       // because of the break below.
                       if(bUpdateUI) nucore.MainWin.UpdateGUI_onModuleMuteChange(nucore.CurrTab, block.direction, mod);

                    }

                    if(bUpdateUI) nucore.MainWin.Update_BlockUI_and_Display();
                    break;
                }
            }

            return rev_changed;
        }

        public GenericBlockParams GetBlock(ApplicationTab tab)
        {
            // The second input EQ is hidden on firmware below RevChange.EQIN2, even when the block
            // exists.
            if (tab == ApplicationTab.TAB_EQ_IN2 && FWRevision < RevChange.EQIN2) return null;

            foreach (var block in block_list)
            {
                if (block.my_tab == tab)
                {
                    return block;
                }
            }

            return null;
        }


        public object GetCurrentParams(int lv, int ch, ApplicationTab tab)
        {
            foreach (var block in block_list)
            {
                if (block.my_tab == tab)
                {
                    // Returns the first matching block's parameters for that level and channel, or
                    // null when the tab has no block. Callers cast the result to the parameter
                    // type they expect.
                    return block.GetParams(lv, ch);
                }
            }

            return null;
        }


        public object GetCurrentHWPreset(int ch, int[] cur_sel, ApplicationTab tab)
        {
            foreach (var block in block_list)
            {
                if (block.my_tab == tab)
                {
                    return block.GetHWPreset(ch, cur_sel);
                }
            }

            return null;
        }

        public bool HasHWPreset()
        {
            // Checks every channel of every block and returns true at the first channel that has a
            // hardware preset.
            foreach (var block in block_list)
            {
                for (int mod = 0; mod < block.NumMod; mod++)
                {
                    if (block.GetNumHWPreset(mod) > 0) return true;
                }
            }

            return false;

        }

        public object GetAllHWPreset(int ch, ApplicationTab tab)
        {
            foreach (var block in block_list)
            {
                if (block.my_tab == tab)
                {
                    return block.GetAllHWPreset(ch);
                }
            }

            return null;
        }

        public int GetNumHWPreset(int ch, ApplicationTab tab)
        {
            foreach (var block in block_list)
            {
                if (block.my_tab == tab)
                {
                    return block.GetNumHWPreset(ch);
                }
            }

            return 0;
        }

        public bool[] GetHWPresetUsedList(int ch, ApplicationTab tab)
        {
            foreach (var block in block_list)
            {
                if (block.my_tab == tab)
                {
                    return block.GetHWPresetUsedList(ch);
                }
            }

            return null;
        }

        public void InitHWPreset()
        {
            // Only six tab types receive a used mask from the external hardware control settings.
            // Other blocks are left untouched, and a block whose tab is absent simply gets no
            // mask.
            foreach (var block in block_list)
            {
                if(block.my_tab == ApplicationTab.TAB_FIR_IN) block.InitHWPreset(extHWctr.used_mask.firin);
                else if(block.my_tab == ApplicationTab.TAB_EQ_IN) block.InitHWPreset(extHWctr.used_mask.eqin);
                else if(block.my_tab == ApplicationTab.TAB_EQ_OUT) block.InitHWPreset(extHWctr.used_mask.eqout1);
                else if(block.my_tab == ApplicationTab.TAB_DELAY_OUT) block.InitHWPreset(extHWctr.used_mask.delayout);
                else if (block.my_tab == ApplicationTab.TAB_GAIN_IN) block.InitHWPreset(extHWctr.used_mask.gainin);
                else if (block.my_tab == ApplicationTab.TAB_XOFF) block.InitHWPreset(extHWctr.used_mask.xover);
            }
        }

        public void InitAllocPresetInfo()
        {
            // The array is reset to null first, so firmware that reports zero or a negative preset
            // count ends with no preset array rather than one left over from before.
            devinfo.preset_info = null;

            if(devinfo.fwInfo.num_preset <= 0) return;
            devinfo.preset_info = new Shared.PresetInfo[devinfo.fwInfo.num_preset];

            // Every slot is filled with a fresh empty record, so no entry stays null after
            // allocation.
            for (int pr = 0; pr < devinfo.fwInfo.num_preset; pr++) ClearPresetInfo(pr);
        }

        private void ClearPresetInfo(int pr)
        {
            // Indexes past the firmware's preset count are ignored. Negative indexes are not
            // checked.
            if (pr >= devinfo.fwInfo.num_preset) return;

            devinfo.preset_info[pr] = new Shared.PresetInfo();
            // An id of UInt32.MaxValue together with bEmpty marks the slot as holding no preset.
            devinfo.preset_info[pr].id = UInt32.MaxValue;
            devinfo.preset_info[pr].bEmpty = true;

            devinfo.preset_info[pr].IsWizardDataValid = false;

            // The connection map needs one entry for every module on the larger side, e.g. 4
            // inputs and 8 outputs gives 8 entries. It must be allocated before
            // ClearPresetConnectionInfo is called with the same size.
            int max_ch = Math.Max(NumModIn, NumModOut);
            devinfo.preset_info[pr].map_size = max_ch;
            devinfo.preset_info[pr].map = new Shared.PresetConnectionInfo[devinfo.preset_info[pr].map_size];

            ClearPresetConnectionInfo(ref devinfo.preset_info[pr].map, devinfo.preset_info[pr].map_size);

        }
    }
}
