/*
 * Copies, compares and repairs a device's DSP parameters, and each operation works over
 * `block_list`, the device's `GenericBlockParams` objects, which are matched by their `my_tab`.
 * The tab value `(ApplicationTab)(-99)` acts as a wildcard. As a destination it keeps the loops
 * running over every block. As a source it is replaced by each block's own tab. `CopyParamsFrom`
 * copies a whole device, `CopyParams` copies one channel or tab and can push enable commands to
 * the DSP, and the HW-preset methods move data between live memories and presets. The remaining
 * methods resolve inconsistent states, compare device info, fill amplifier tables for model
 * families and set block locks.
 */
using System;
using System.Linq;
using CommonDefLibrary;
using veltaVik.DataBlocks;
using veltaVik.DataManager;
using System.Windows;
using System.ComponentModel;
using veltaVik.DataManager.StateMachine;

using Shared;

namespace veltaVik
{
    public partial class DeviceParams : INotifyPropertyChanged
    {
        /// <summary>
        /// Picks one recovery action from the current `Inconsistent` state and returns true when
        /// that state has a handler. For any other state it does nothing and returns false.
        /// </summary>
        public bool ResolveInconsistentDev()
        {
            // Class, outport, module and firmware-version mismatches share one path. It opens the
            // admin settings when the admin module is loaded, otherwise it starts a firmware
            // update for this device.
            if (Inconsistent == InconsistentState.INCONSISTENT_CLASS || Inconsistent == InconsistentState.INCONSISTENT_OUTPORT || Inconsistent == InconsistentState.INCONSISTENT_MODULE || Inconsistent == InconsistentState.INCONSISTENT_FW_VERSION_S)
            {
                if (nucore.admin.IsLoaded)
                {
                    nucore.MainWin.ShowAdminSettings(this);
                }
                else nucore.UpdateFirmware(nucore.MainWin, this);

                return true;
            }
            else if (Inconsistent == InconsistentState.INCONSISTENT_UNSET_FWVER)
            {
                // Starts the conflict-resolving state machine with no start argument.
                nucore.sm_ResolvesConflicts.Init(null, new StateMachineReturnState());
                return true;
            }
            else if (Inconsistent == InconsistentState.INCONSISTENT_CONFWIZ_NODATA)
            {
                // The editing flag is set before IP editing mode is entered, unlike the set-IP
                // failure case below, which only enters the mode.
                devinfo.EditingIP_Event = true;
                nucore.DeviceEditingIPMode(this, true);
                return true;
            }
            else if (Inconsistent == InconsistentState.INCONSISTENT_ENABLE_FAIL)
            {
                StateMachine_ReconnectDevice_Init(true, false);
                return true;
            }
            else if (Inconsistent == InconsistentState.INCONSISTENT_SET_IP_FAIL)
            {
                nucore.DeviceEditingIPMode(this, true);
                return true;
            }
            else if (Inconsistent == InconsistentState.INCONSISTENT_NEWDATA || Inconsistent == InconsistentState.INCONSISTENT_DISCONNECTED)
            {
                // New data and a disconnected device are both handled by a fast discovery.
                StateMachine_FastDiscovery_Init();
                return true;
            }
            else if (Inconsistent == InconsistentState.INCONSISTENT_CONFWIZ_ISENABLED || Inconsistent == InconsistentState.INCONSISTENT_CONFWIZ_NEEDINIT)
            {
                // The user is asked to confirm before the channel configuration is reverted. The
                // method returns true whether the answer is Yes or No, so the state counts as
                // handled in both cases.
                MessageBoxResult mbr = nucore.ShowMessageBox(MessageBoxType.Confirmation, MessageBoxButton.YesNo, nucore.lang.GetMsg(MsgID.WIZARD_REVERT_CONF), null, false, null);
                if (mbr == MessageBoxResult.Yes) nucore.DSPSendCommand(0, false, (ushort)DevOpcode.LIVE_SET_CHCONF_REVERT, 0, 0, 2, 0, this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the HW presets of source channel `srcch` on `srcdev` into channel `dstch` of the
        /// matching blocks. With the wildcard destination every block is visited. Otherwise only
        /// the first block whose tab equals `dsttab` is used.
        /// </summary>
        public void CopyHWPreset(DeviceParams srcdev, int srcch, ApplicationTab srctab, int dstch, ApplicationTab dsttab)
        {
            foreach (GenericBlockParams gbp in block_list)
            {
                if (gbp.my_tab == dsttab || dsttab == (ApplicationTab)(-99))
                {
                    ApplicationTab tab = srctab;
                    // A wildcard source tab means "same tab as the destination block". A concrete
                    // `srctab` is read for every visited block, including the wildcard-destination
                    // case.
                    if (tab == (ApplicationTab)(-99)) tab = gbp.my_tab;
                    gbp.CopyHWPreset(dstch, srcdev.GetAllHWPreset(srcch, tab));
                    // A concrete destination names one block, so the loop stops after the first
                    // match.
                    if (!(dsttab == (ApplicationTab)(-99))) break;
                }
            }
        }

        /// <summary>
        /// For each channel flagged in `vch`, copies live memory `lv` into the HW preset at the
        /// current external-control position (`extHWctr.curr_pos`). Only six tabs are handled:
        /// GAIN_INPUT, DELAY_OUTPUT, EQ_IN1, EQ_OUT1, FIR_IN and XOVER. Any other tab copies
        /// nothing and returns false. The wildcard copies all six.
        /// </summary>
        public bool CopyLiveOnHWPreset(ApplicationTab tab, int lv, bool[] vch)
        {
            bool bPresetChanged = false;

            // The length of `vch` sets how many channels are considered, e.g. {false, true} only
            // touches channel 1.
            for (int ch = 0; ch < vch.Length; ch++)
            {
                if (vch[ch])
                {
                    if (tab == ApplicationTab.GAIN_INPUT || tab == (ApplicationTab)(-99))
                    {
                        GainChannelParams source = GetCurrentParams(lv, ch, ApplicationTab.GAIN_INPUT) as GainChannelParams;
                        GainChannelParams dest = GetCurrentHWPreset(ch, extHWctr.curr_pos, ApplicationTab.GAIN_INPUT) as GainChannelParams;
                        // A missing source or preset, or one of a different type, makes the `as`
                        // cast null, and that tab is skipped for the channel without setting the
                        // changed flag.
                        if (dest != null && source != null)
                        {
                            dest.Copy(source);
                            bPresetChanged = true;
                        }
                    }
                    if (tab == ApplicationTab.DELAY_OUTPUT || tab == (ApplicationTab)(-99))
                    {
                        DelayChannelParams source = GetCurrentParams(lv, ch, ApplicationTab.DELAY_OUTPUT) as DelayChannelParams;
                        DelayChannelParams dest = GetCurrentHWPreset(ch, extHWctr.curr_pos, ApplicationTab.DELAY_OUTPUT) as DelayChannelParams;
                        if (dest != null && source != null)
                        {
                            // Only the user-facing delay time is copied. The preset keeps its own
                            // sample-based value.
                            dest.delay_time = source.delay_time; //ATTENTION! in this case no delay_samples but delay_time UI
                            bPresetChanged = true;
                        }
                    }
                    if (tab == ApplicationTab.EQ_IN1 || tab == (ApplicationTab)(-99))
                    {
                        EQChannelParams source = GetCurrentParams(lv, ch, ApplicationTab.EQ_IN1) as EQChannelParams;
                        EQChannelParams dest = GetCurrentHWPreset(ch, extHWctr.curr_pos, ApplicationTab.EQ_IN1) as EQChannelParams;
                        if (dest != null && source != null)
                        {
                            // EQ copies are converted with the live sample rate and with the EQ
                            // type that live memory `lv` uses for this channel and tab.
                            dest.Copy(source, GetSampleRate(FSSRGet.LIVE), GetEQType(lv, ch, ApplicationTab.EQ_IN1));
                            bPresetChanged = true;
                        }
                    }
                    if (tab == ApplicationTab.EQ_OUT1 || tab == (ApplicationTab)(-99))
                    {
                        EQChannelParams source = GetCurrentParams(lv, ch, ApplicationTab.EQ_OUT1) as EQChannelParams;
                        EQChannelParams dest = GetCurrentHWPreset(ch, extHWctr.curr_pos, ApplicationTab.EQ_OUT1) as EQChannelParams;
                        if (dest != null && source != null)
                        {
                            dest.Copy(source, GetSampleRate(FSSRGet.LIVE), GetEQType(lv, ch, ApplicationTab.EQ_OUT1));
                            bPresetChanged = true;
                        }
                    }
                    if (tab == ApplicationTab.FIR_IN || tab == (ApplicationTab)(-99))
                    {
                        FIRChannelParams source = GetCurrentParams(lv, ch, ApplicationTab.FIR_IN) as FIRChannelParams;
                        FIRChannelParams dest = GetCurrentHWPreset(ch, extHWctr.curr_pos, ApplicationTab.FIR_IN) as FIRChannelParams;
                        if (dest != null && source != null)
                        {
                            dest.Copy(source, GetSampleRate(FSSRGet.LIVE));
                            bPresetChanged = true;
                        }
                    }
                    if (tab == ApplicationTab.XOVER || tab == (ApplicationTab)(-99))
                    {
                        XOVERChannelParams source = GetCurrentParams(lv, ch, ApplicationTab.XOVER) as XOVERChannelParams;
                        XOVERChannelParams dest = GetCurrentHWPreset(ch, extHWctr.curr_pos, ApplicationTab.XOVER) as XOVERChannelParams;
                        if (dest != null && source != null)
                        {
                            // The crossover copy passes two false flags and -1 along with the live
                            // sample rate.
                            dest.Copy(source, false, false, -1, GetSampleRate(FSSRGet.LIVE));
                            bPresetChanged = true;
                        }
                    }
                }
            }
            // True if at least one tab on one flagged channel was copied.
            return bPresetChanged;
        }

        /// <summary>
        /// Copies a whole device's settings from `srcdev`. `lv` of -1 copies every live memory from
        /// 0 to `NumLiveMem`-1. Any other value copies only that memory, e.g. `lv`=2 runs `idx`
        /// from 2 to 2. The device-wide data (user DSP info, amplifiers, GPIO and external control)
        /// is copied once, before the per-memory loop.
        /// </summary>
        public void CopyParamsFrom(DeviceParams srcdev, int lv)
        {
            int min_idx = 0;
            int max_idx = NumLiveMem;
            if (lv != -1)
            {
                min_idx = lv;
                max_idx = lv + 1;
            }

            CopyUserDSPInfo(srcdev);

            // Both devices can have different pin counts, so only the common prefix is copied,
            // e.g. 4 destination and 6 source amplifier pins copies pins 0–3.
            int min_pin_amp = Math.Min(pin_amplifier.Length, srcdev.pin_amplifier.Length);
            for (int p = 0; p < min_pin_amp; p++)
            {
                pin_amplifier[p].Copy(srcdev.pin_amplifier[p]);
                // Amplifier features this device does not support are reset after the copy: power
                // mute and power down become false and enable becomes true, whatever the source
                // held.
                if (!nucore.IsCurrAmplParamsPresent(this, p, AmplParams.POWER_MUTE))
                    pin_amplifier[p].powermute = false;
                if (!nucore.IsCurrAmplParamsPresent(this, p, AmplParams.POWER_DOWN))
                    pin_amplifier[p].powerdown = false;
                if (!nucore.IsCurrAmplParamsPresent(this, p, AmplParams.ENABLE))
                    pin_amplifier[p].enable = true;
            }

            int min_gpio = Math.Min(gpio.pin.Length, srcdev.gpio.pin.Length);
            for (int p = 0; p < min_gpio; p++) gpio.pin[p].Copy(srcdev.gpio.pin[p]);

            // External hardware control is copied only when this device is virtual or admin.
            if(IsVirtual_or_Admin) extHWctr.Copy(srcdev.extHWctr);

            for (int idx = min_idx; idx < max_idx; idx++)
            {
                int min_pin_in = Math.Min(NumPinIn, srcdev.NumPinIn);
                for (int p = 0; p < min_pin_in; p++) pin_input[idx][p].Copy(srcdev.pin_input[idx][p]);
                int min_pin_out = Math.Min(NumPinOut, srcdev.NumPinOut);
                for (int p = 0; p < min_pin_out; p++)
                {
                    pin_output[idx][p].Copy(srcdev.pin_output[idx][p]);
                    // Output pins copied from a larger device can refer to modules or input pins
                    // this device lacks. Those references are set to -1, e.g. `outmod` 6 with
                    // `NumModOut` 4 becomes -1.
                    if (pin_output[idx][p].outmod >= NumModOut) pin_output[idx][p].outmod = -1;
                    if (pin_output[idx][p].pt_index >= NumPinIn) pin_output[idx][p].pt_index = -1;
                }
                int min_mod_in = Math.Min(NumModIn, srcdev.NumModIn);
                for (int m = 0; m < min_mod_in; m++) module_input[idx][m].CopyFrom(srcdev.module_input[idx][m]);
                int min_mod_out = Math.Min(NumModOut, srcdev.NumModOut);
                for (int m = 0; m < min_mod_out; m++) module_output[idx][m].CopyFrom(srcdev.module_output[idx][m]);

                int mixer_in = Math.Min(NumModIn, srcdev.NumModIn);
                for (int m = 0; m < mixer_in; m++)
                {
                    // Mixer maps and group lists are copied only when this device has a mixer. A
                    // source without a mixer yields a null group list, and that copy is skipped.
                    if (mixer != null)
                    {
                        MixerMap srcmap = srcdev.GetMixerMap(idx, m);
                        MixerMap dstmap = mixer.GetMap(idx, m);
                        if (srcmap != null && dstmap != null)
                            dstmap.Copy(srcmap, false);

                        int[] srclist = srcdev.mixer != null ? srcdev.mixer.GetGroupList(idx, m) : null;
                        int[] dstlist = mixer.GetGroupList(idx, m);

                        if (srclist != null && dstlist != null)
                            Array.Copy(srclist, dstlist, CommonDef.NUMDEVGROUP_MAX);
                    }
                }

                // The crossover module count is the smaller of the two devices' XOVER module
                // counts. Both the input map and the output band map are copied for each module.
                int xover_mod = Math.Min(GetNumModuleFromTab(ApplicationTab.XOVER), srcdev.GetNumModuleFromTab(ApplicationTab.XOVER));
                for (int m = 0; m < xover_mod; m++)
                {
                    if (xover != null)
                    {
                        MixerMap srcmap = srcdev.GetXoInMap(idx, m);
                        MixerMap dstmap = xover.GetInMap(idx, m);
                        if (srcmap != null && dstmap != null)
                            dstmap.Copy(srcmap, false);

                        XoverMap srcmapo = srcdev.GetXoOutMap(idx, m);
                        XoverMap dstmapo = xover.GetOutMap(idx, m);
                        if (srcmapo != null && dstmapo != null)
                            dstmapo.Copy(srcmapo);
                    }
                }

                // The wizard data of each copied memory is marked invalid after the copy.
                devinfo.live_info[idx].IsWizardDataValid = false;
                
                // The LCD password and the Bluetooth settings are inside the memory loop, so they
                // are assigned once per copied memory.
                devinfo.security.LCDpswd = srcdev.devinfo.security.LCDpswd;

                bluetooth.Copy(srcdev.bluetooth);

                foreach (GenericBlockParams gbp in block_list)
                {
                    // A block is copied only when its lock level on this device does not exceed
                    // the source's for the same tab, or when the source is an admin device.
                    if (GetBlockLock(gbp.my_tab, true) <= srcdev.GetBlockLock(gbp.my_tab, true) || srcdev.IsAdminDevice)
                    {
                        // `eqtype` is passed to `LoadParams` as a per-tab extra: -1 for XOVER, the
                        // source EQ type per module for the EQ tabs, 1 or 0 from the FIR or
                        // limiter alignment flags, and 0 for other tabs.
                        int eqtype = 0;
                        if (gbp.my_tab == ApplicationTab.XOVER) eqtype = -1;
                        // The block's own module count bounds this loop. The variable is reused
                        // here and keeps that value for the rest of the memory pass.
                        min_mod_in = gbp.NumMod;
                        for (int m = 0; m < min_mod_in; m++)
                        {
                            if (gbp.my_tab == ApplicationTab.EQ_IN1 || gbp.my_tab == ApplicationTab.EQ_IN2 || gbp.my_tab == ApplicationTab.EQ_OUT1 || gbp.my_tab == ApplicationTab.EQ_OUT2) eqtype = (int)srcdev.GetEQType(idx, m, gbp.my_tab);
                            if (gbp.my_tab == ApplicationTab.FIR_IN || gbp.my_tab == ApplicationTab.FIR_OUT) eqtype = (srcdev.GetFIRAlignment())?1:0;
                            if (gbp.my_tab == ApplicationTab.LIMITER) eqtype = (srcdev.GetLimiterAlignment())?1:0;
                            object p = srcdev.GetCurrentParams(idx, m, gbp.my_tab);
                            // A module without source parameters is skipped entirely, including
                            // its bypass, hidden flag and HW preset.
                            if (p == null) continue;
                            gbp.LoadParams(idx, m, eqtype, p, false);
                            gbp.SetBypass(idx, m, srcdev.GetBypass(gbp.my_tab, idx, m));
                            gbp.SetHidden(idx, m, srcdev.GetHiddenBlocks(gbp.my_tab, idx, m));

                            // The HW preset is fetched with the module index as the channel, and
                            // it is copied again on every memory pass.
                            p = srcdev.GetAllHWPreset(m, gbp.my_tab);
                            gbp.CopyHWPreset(m, p);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies only the name, master gain and audio settings, the same fields `DataCompare`
        /// checks first.
        /// </summary>
        public void CopyUserDSPInfo(DeviceParams srcdev)
        {
            devinfo.Name = srcdev.devinfo.Name;
            devinfo.master_gain = srcdev.devinfo.master_gain;
            devinfo.audio_settings.Copy(srcdev.devinfo.audio_settings);
        }

        /// <summary>
        /// Copies the manager-level lock functions. `SetBlockLock` writes the password-level set
        /// instead.
        /// </summary>
        public void CopySecurityInfo(DeviceParams srcdev)
        {
            devinfo.security.lock_functions_manlvl.CopyFrom(srcdev.devinfo.security.lock_functions_manlvl);
        }

        /// <summary>
        /// Compares this device with `srcdev` and stops at the first difference. The order is
        /// firmware info, name, master gain, audio settings, amplifiers, then GPIO. The outcome is
        /// shown in a message box, with `msg` naming the differing item, and `lv` is not read.
        /// </summary>
        public bool DataCompare(DeviceParams srcdev, int lv)
        {
            string msg = "";
            bool bOK = true;

            if (!devinfo.fwInfo.DataCompare(srcdev.devinfo.fwInfo, ref msg))
            { bOK = false; }
            else if (devinfo.Name != srcdev.devinfo.Name)
            {
                msg = "Device Name";
                bOK = false;
            }
            else if (devinfo.master_gain != srcdev.devinfo.master_gain)
            {
                msg = "Master Gain";
                bOK = false;
            }
            else
            {
                if (devinfo.audio_settings.DataCompare(srcdev.devinfo.audio_settings, ref msg))
                {
                    bool isFound = false;
                    // Loops up to this device's `NumPinOut` over both devices' amplifier arrays,
                    // so both need at least that many entries.
                    for (int p = 0; p < NumPinOut; p++)
                    {
                        if (!pin_amplifier[p].DataCompare(srcdev.pin_amplifier[p], ref msg))
                        { isFound = true; bOK = false; break; }
                    }
                    // GPIO is compared only if all amplifiers matched, so `msg` names a single
                    // difference.
                    if (!isFound && !gpio.DataCompare(srcdev.gpio, ref msg)) bOK = false;
                }
                else bOK = false;
            }

            if (!bOK) nucore.ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, "Differences!\n\n" + msg);
            else nucore.ShowMessageBox(MessageBoxType.OK, MessageBoxButton.OK, "NO Differences!");

            return true;
        }

        /// <summary>
        /// Replaces `ampli_idx_matrix` with a new three-entry array built with
        /// `AmpliConfigInfo(-1)`, then fills entries for the given model family. SOLNEREX36/49 fill
        /// three entries, SOLNEREX23/46 fill two, and SOLNEREX12 and HD4 fill one. Unfilled
        /// entries, and all three for any other model, keep their constructor values.
        /// </summary>
        public void InitSOLNEREXAmpliModel(SOLNEREXModel model, ref AmpliConfigInfo[] ampli_idx_matrix)
        {            
            ampli_idx_matrix = new AmpliConfigInfo[3];
            for (int i = 0; i < ampli_idx_matrix.Length; i++)
                ampli_idx_matrix[i] = new AmpliConfigInfo(-1);

            if (model == SOLNEREXModel.SOLNEREX36 || model == SOLNEREXModel.SOLNEREX49)
            {
                // First entry of the 36/49 family: output pin 0 with an enable aux output and no
                // power-mute aux output. Entries 1 and 2 map pins 1 and 2 to power-mute aux
                // outputs 1 and 2 instead.
                ampli_idx_matrix[0].model = 22; ampli_idx_matrix[0].idx = 0; ampli_idx_matrix[0].ch = 0; ampli_idx_matrix[0].pin_out = 0; ampli_idx_matrix[0].auxout_enable = 0; ampli_idx_matrix[0].auxout_ALenable = false;
                ampli_idx_matrix[1].model = 24; ampli_idx_matrix[1].idx = 0; ampli_idx_matrix[1].ch = 0; ampli_idx_matrix[1].pin_out = 1; ampli_idx_matrix[1].auxout_pmute = 1; ampli_idx_matrix[1].auxout_ALpmute = true;
                ampli_idx_matrix[2].model = 24; ampli_idx_matrix[2].idx = 1; ampli_idx_matrix[2].ch = 0; ampli_idx_matrix[2].pin_out = 2; ampli_idx_matrix[2].auxout_pmute = 2; ampli_idx_matrix[2].auxout_ALpmute = true;
            }
            else if (model == SOLNEREXModel.SOLNEREX23 || model == SOLNEREXModel.SOLNEREX46)
            {
                // In the 23/46 family both entries share one amplifier index with channels 0 and
                // 1, and they share enable aux 3 and power-mute aux 4.
                ampli_idx_matrix[0].model = 23; ampli_idx_matrix[0].idx = 0; ampli_idx_matrix[0].ch = 0; ampli_idx_matrix[0].pin_out = 0; ampli_idx_matrix[0].auxout_enable = 3; ampli_idx_matrix[0].auxout_ALenable = true; ampli_idx_matrix[0].auxout_pmute = 4; ampli_idx_matrix[0].auxout_ALpmute = false;
                ampli_idx_matrix[1].model = 23; ampli_idx_matrix[1].idx = 0; ampli_idx_matrix[1].ch = 1; ampli_idx_matrix[1].pin_out = 1; ampli_idx_matrix[1].auxout_enable = 3; ampli_idx_matrix[1].auxout_ALenable = true; ampli_idx_matrix[1].auxout_pmute = 4; ampli_idx_matrix[1].auxout_ALpmute = false;
            }
            else if (model == SOLNEREXModel.SOLNEREX12) 
            {
                ampli_idx_matrix[0].model = 22; ampli_idx_matrix[0].idx = 0; ampli_idx_matrix[0].ch = 0; ampli_idx_matrix[0].pin_out = 0; ampli_idx_matrix[0].auxout_enable = 0; ampli_idx_matrix[0].auxout_ALenable = false;
            }
            else if (model == SOLNEREXModel.HD4)
            {
                ampli_idx_matrix[0].model = 25; ampli_idx_matrix[0].idx = 0; ampli_idx_matrix[0].ch = 0; ampli_idx_matrix[0].pin_out = 0; ampli_idx_matrix[0].auxout_enable = 4; ampli_idx_matrix[0].auxout_ALenable = false; ampli_idx_matrix[0].auxout_pmute = 0; ampli_idx_matrix[0].auxout_ALpmute = true;
            }
        }

        /// <summary>
        /// Sets the password-level lock for the block behind `tab`. A tab not listed in the switch
        /// is ignored without error.
        /// </summary>
        public void SetBlockLock(ApplicationTab tab, Shared.LockType val)
        {
            switch (tab)
            {
                case ApplicationTab.EQ_IN1: devinfo.security.lock_functions_pswdlvl.blocks.eqin1 = val; break;
                case ApplicationTab.EQ_IN2: devinfo.security.lock_functions_pswdlvl.blocks.eqin2 = val; break;
                case ApplicationTab.XOVER: devinfo.security.lock_functions_pswdlvl.blocks.xover = val; break;
                case ApplicationTab.EQ_OUT1: devinfo.security.lock_functions_pswdlvl.blocks.eqout1 = val; break;
                case ApplicationTab.EQ_OUT2: devinfo.security.lock_functions_pswdlvl.blocks.eqout2 = val; break;
                case ApplicationTab.DELAY_INPUT: devinfo.security.lock_functions_pswdlvl.blocks.delayin = val; break;
                case ApplicationTab.GAIN_INPUT: devinfo.security.lock_functions_pswdlvl.blocks.gainin = val; break;
                case ApplicationTab.DELAY_OUTPUT: devinfo.security.lock_functions_pswdlvl.blocks.delayout = val; break;
                case ApplicationTab.GAIN_OUTPUT: devinfo.security.lock_functions_pswdlvl.blocks.gainout = val; break;
                case ApplicationTab.PHASE_INVERT: devinfo.security.lock_functions_pswdlvl.blocks.phaseinv = val; break;
                case ApplicationTab.LIMITER: devinfo.security.lock_functions_pswdlvl.blocks.limiter = val; break;
                case ApplicationTab.MULTILIMITER: devinfo.security.lock_functions_pswdlvl.blocks.multilim = val; break;
                case ApplicationTab.COMPRESSOR: devinfo.security.lock_functions_pswdlvl.blocks.compressor = val; break;
                case ApplicationTab.EQ_IN1_DYNAMIC: devinfo.security.lock_functions_pswdlvl.blocks.eqdyn = val; break;
                case ApplicationTab.FIR_IN: devinfo.security.lock_functions_pswdlvl.blocks.firin = val; break;
                case ApplicationTab.FIR_OUT: devinfo.security.lock_functions_pswdlvl.blocks.firout = val; break;
                case ApplicationTab.PERCEPT: devinfo.security.lock_functions_pswdlvl.blocks.percept = val; break;
                case ApplicationTab.MIXER: devinfo.security.lock_functions_pswdlvl.blocks.mixer = val; break;
                case ApplicationTab.VBASS: devinfo.security.lock_functions_pswdlvl.blocks.vbass = val; break;
                case ApplicationTab.NMASKING: devinfo.security.lock_functions_pswdlvl.blocks.nmasking = val; break;
                case ApplicationTab.IIR: devinfo.security.lock_functions_pswdlvl.blocks.iir = val; break;
                case ApplicationTab.ANC: devinfo.security.lock_functions_pswdlvl.blocks.anc = val; break;
                case ApplicationTab.AUDIO3D: devinfo.security.lock_functions_pswdlvl.blocks.audio3D = val; break;
                case ApplicationTab.DELAY_OVERLAY: devinfo.security.lock_functions_pswdlvl.blocks.delayoverlay = val; break;
                case ApplicationTab.GAIN_OVERLAY: devinfo.security.lock_functions_pswdlvl.blocks.gainoverlay = val; break;
                case ApplicationTab.SPEAKERBLOCK: devinfo.security.lock_functions_pswdlvl.blocks.speakerblock = val; break;
            }
        }

        /// <summary>
        /// Returns the EQ type of the first block for `tab`, or `(EQType)(-1)` when no block has
        /// that tab or the block is not an `EQFilterParams`.
        /// </summary>
        public EQType GetEQType(int pr, int ch, ApplicationTab tab)
        {
            foreach (GenericBlockParams gp in block_list)
                if (gp.my_tab == tab)
                {
                    EQFilterParams g = gp as EQFilterParams;
                    if (g != null) return g.GetEQType(pr, ch); else return (EQType)(-1);
                }
            return (EQType)(-1);
        }

        /// <summary>
        /// Sets the EQ type on every block whose tab matches, for memory `pr` and channel `ch`.
        /// </summary>
        public void SetEqType(int pr, int ch, EQType eqtype, ApplicationTab tab)
        {
            foreach (GenericBlockParams gp in block_list)
                if (gp.my_tab == tab)
                {
                    (gp as EQFilterParams).SetEQType(pr, ch, eqtype);
                }
        }

        /// <summary>
        /// Copies one channel's parameters from `srcdev` (memory `srclv`, channel `srcch`, tab
        /// `srctab`) to memory `dstlv`, channel `dstch` of the matching blocks here, with the same
        /// wildcard rules as `CopyHWPreset`. When `bSendDSP` is true it also sends enable commands
        /// to the DSP.
        /// </summary>
        public void CopyParams(DeviceParams srcdev, int srclv, int srcch, ApplicationTab srctab, int dstlv, int dstch, ApplicationTab dsttab, bool bSendDSP)
        {
            foreach (GenericBlockParams gbp in block_list)
            {
                if (gbp.my_tab == dsttab || dsttab == (ApplicationTab)(-99))
                {
                    // `p` carries tab-specific extra data into `gbp.CopyParams`: the EQ type, a
                    // crossover flag, or the limiter or FIR alignment. It stays the boxed 0 for
                    // other tabs.
                    object p = 0;
                    ApplicationTab tab = srctab;
                    if (tab == (ApplicationTab)(-99)) tab = gbp.my_tab;
                    if (gbp.my_tab == ApplicationTab.EQ_IN1 || gbp.my_tab == ApplicationTab.EQ_IN2 || gbp.my_tab == ApplicationTab.EQ_OUT1 || gbp.my_tab == ApplicationTab.EQ_OUT2)
                    {
                        p = srcdev.GetEQType(srclv, srcch, tab);
                    }
                    else if (gbp.my_tab == ApplicationTab.XOVER)
                    {
                        bool e = true;
                        // The crossover flag is false only when copying within this same device
                        // and the same memory, and true otherwise.
                        if (srcdev.ID == ID && srclv == dstlv) e = false;
                        p = e;
                    }
                    else if (gbp.my_tab == ApplicationTab.LIMITER) p = srcdev.GetLimiterAlignment();
                    else if (gbp.my_tab == ApplicationTab.FIR_OUT) p = srcdev.GetFIRAlignment();
                    gbp.CopyParams(dstlv, dstch, p, srcdev.GetCurrentParams(srclv, srcch, tab), bSendDSP);

                    // For an explicit XOVER destination, each band's output gain follows the
                    // crossover. For each band mapped to an output on both sides, GAIN_OUTPUT is
                    // copied from the source band's output channel to the destination band's
                    // output channel through a recursive call.
                    if (dsttab == ApplicationTab.XOVER)
                    {
                        XOVERChannelParams cp = srcdev.GetCurrentParams(srclv, srcch, tab) as XOVERChannelParams;
                        if (cp != null)
                        {
                            // `i` holds the number of source bands, and `b` walks them.
                            for (int i = cp.out_map.band_outch.Length, b = 0; b < i; b++)
                            {
                                if (cp.out_map.band_outch[b] >= 0)
                                {
                                    XoverMap xmap = GetXoOutMap(dstlv, dstch);
                                    if (xmap != null && xmap.band_outch[b] >= 0)
                                    {
                                        CopyParams(srcdev, srclv, cp.out_map.band_outch[b], ApplicationTab.GAIN_OUTPUT, dstlv, xmap.band_outch[b], ApplicationTab.GAIN_OUTPUT, bSendDSP);
                                    }
                                }
                            }
                        }
                    }

                    // Bypass is copied from the source memory, channel and tab after the
                    // parameters.
                    gbp.SetBypass(dstlv, dstch, srcdev.GetBypass(tab, srclv, srcch));

                    if (bSendDSP)
                    {
                        // Blocks with `direction` 0 pick their enable command from the destination
                        // tab. ANC, VBASS, NMASKING, IIR and AUDIO3D send their own opcode
                        // carrying this device's new bypass value. A wildcard destination matches
                        // none of these and falls to the generic `MODULE_SET_ENABLE`.
                        if (gbp.direction == 0)
                        {
                            if (dsttab == ApplicationTab.ANC) nucore.DSPSendCommand(ID, false, (ushort)DevOpcode.ANC_SET_ENABLE, dstlv, dstch, 0, gbp.GetBypass(dstlv, dstch));
                            else if (dsttab == ApplicationTab.VBASS) nucore.DSPSendCommand(ID, false, (ushort)DevOpcode.VIRTUALBASS_SET_ENABLE, dstlv, dstch, 0, gbp.GetBypass(dstlv, dstch));
                            else if (dsttab == ApplicationTab.NMASKING) nucore.DSPSendCommand(ID, false, (ushort)DevOpcode.NOISEMASKING_SET_ENABLE, dstlv, dstch, 0, gbp.GetBypass(dstlv, dstch));
                            else if (dsttab == ApplicationTab.IIR) nucore.DSPSendCommand(ID, false, (ushort)DevOpcode.IIR_SET_ENABLE, dstlv, dstch, 0, gbp.GetBypass(dstlv, dstch));
                            else if (dsttab == ApplicationTab.AUDIO3D) nucore.DSPSendCommand(ID, false, (ushort)DevOpcode.AUDIO3D_SET_ENABLE, dstlv, dstch, 0, gbp.GetBypass(dstlv, dstch));
                            else if (dsttab == ApplicationTab.XOVER)
                            {
                                // Crossover parameters are read back from this device after the
                                // copy, and each band mapped to an output channel (index >= 0)
                                // gets an output-module enable.
                                XOVERChannelParams cp = GetCurrentParams(dstlv, dstch, tab) as XOVERChannelParams;
                                if (cp != null)
                                {
                                    for (int i = cp.out_map.band_outch.Length, b = 0; b < i; b++)
                                    {
                                        int ch = cp.out_map.band_outch[b];
                                        if (ch >= 0)
                                            nucore.DSPSendCommand(ID, false, (ushort)DevOpcode.OUTMOD_SET_ENABLE, dstlv, ch, 0, 0);
                                    }
                                }
                            }
                            else nucore.DSPSendCommand(ID, false, (ushort)DevOpcode.MODULE_SET_ENABLE, dstlv, dstch, 0, 0);
                        }
                        else nucore.DSPSendCommand(ID, false, (ushort)DevOpcode.OUTMOD_SET_ENABLE, dstlv, dstch, 0, 0);
                    }

                    // A concrete destination tab handles only the first matching block.
                    if (!(dsttab == (ApplicationTab)(-99))) break;
                }
            }
        }
    }
}
