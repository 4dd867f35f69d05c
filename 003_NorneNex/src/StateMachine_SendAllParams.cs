/*
 * Pushes a full parameter set to a digital device as a chain of states that Process runs one at a
 * time. The chain covers an optional hardware-fix revision change, audio settings, pin mute pages,
 * per-output limiter setup, output codec and module gain compensation, hardware-preset FIR and
 * input-gain programming, and a finalize machine. Init fixes the model, clears the bass warning
 * flag, starts the wait bar and runs the first state; End stops the wait bar and refreshes the
 * main window. Each state either enqueues one message and breaks, or sends nothing and moves on at
 * once, through GoToNextStep or by setting state and calling Process again. The loops share the
 * inherited idx_ch, idx_lv and idx_pg with hwpreset_curr_sel and bNeedGainInc, so each loop's
 * first-entry state must run before its body.
 */
using System;
using System.Windows;
using Shared;
using CommonDefLibrary;

namespace veltaVik
{
    /// <summary>
    /// Values to send come from device.new_params, device.pin_output and the model tables in
    /// GetHWLimiterParams. Replies reach the parsing states through the rcvd and len arguments of
    /// Process.
    /// </summary>
    public class StateMachine_SendAllParams : veltaVik.DataManager.StateMachine.StateMachineManager
    {

        /// <summary>
        /// Members are declared in the order the states run. A loop goes back by assigning an
        /// earlier member to state, and a skipped group jumps to its LastEntry member. NumState
        /// closes the list and has no case in Process.
        /// </summary>
        enum SendAllParamsState : int
        {
            SetHWFix = 0,

            SendStandby,

            RestoreMutePin,
            RestoreMutePin_Endloop,
            MuteUnused_SetMute,
            
            SendLimiter_FirstEntry,
            SendLimiter_SWBypass,
            SendLimiter_HWBypass,
            SendLimiter_ReqAmpliUserInfo,
            SendLimiter_SetLoadVal,
            SendLimiter_HWParams,
            SendLimiter_EndLoop,
            SendLimiter_LastEntry,

            OutCodec_FirstEntry,
            OutCodec_SetCodecGain,
            OutCodec_EndLoopCodec,
            OutCodec_GetOutModuleGain,
            OutCodec_SetOutModuleGain,
            OutCodec_EndLoopModule,
            OutCodec_LastEntry,

            OutCodecSat_FirstEntry,
            OutCodecSat_GetOutModuleGain,
            OutCodecSat_SetOutModuleGain,
            OutCodecSat_EndLoopModule,
            OutCodecSat_LastEntry,

            HWPresetFIR_FirstEntry,
            HWPresetFIR_SendFIRIn,
            HWPresetFIR_SendFIRInCustom,
            HWPresetFIR_Preset_Save,
            HWPresetFIR_Preset_EndLoop,
            HWPresetFIR_LastEntry,

            HWPresetGainIn_FirstEntry,
            HWPresetGainIn_InitLiveMem,
            HWPresetGainIn_SetGainIn,
            HWPresetGainIn_Preset_Save,
            HWPresetGainIn_Preset_EndLoop,
            HWPresetGainIn_LastEntry,
            
            SendFinalize,
            EndSuccess,
            NumState
        }
        /// <summary>
        /// Set by Init. When true, the hardware-fix step never starts a revision change, and End
        /// also refreshes the device list and shows the limit warning box.
        /// </summary>
        private bool bFromUpdaFW;
        /// <summary>
        /// Holds one switch position per external hardware control, and only indices 0 to 2 are
        /// read. The preset loops count through these positions like an odometer, then replace the
        /// array with eight zeros when they finish.
        /// </summary>
        private int[] hwpreset_curr_sel;
        /// <summary>
        /// Fixed in Init from device.SetSOLNEREXModel. It selects the rows of GetHWLimiterParams
        /// and the Port1 branches of the codec, satellite and input-gain groups. MuteUnused_SetMute
        /// reads device.solnerex_model instead.
        /// </summary>
        SOLNEREXModel model;

        /// <summary>
        /// Holds one flag per module output and is sized NumModOut in Init. OutCodec_SetCodecGain
        /// raises a flag for each output whose codec gain it lowered, and OutCodec_GetOutModuleGain
        /// queries only the flagged outputs.
        /// </summary>
        private bool[] bNeedGainInc; // flag if gain inc are needed (temp) 
        
        /// <summary>
        /// Allocates eight selection slots up front, so hwpreset_curr_sel is not null before a
        /// preset loop reallocates it.
        /// </summary>
        public StateMachine_SendAllParams(NUCoreApp obj, DeviceParams dev, uint _opcode)
            : base(obj, dev, _opcode)
        {
            hwpreset_curr_sel = new int[8];

        }

        /// <summary>
        /// Returns 0 and starts nothing for analog and USB devices. Otherwise it runs the base
        /// Init, stores the return state and window, and prepares the per-run fields. It then
        /// starts the wait bar and runs the first state synchronously, and also returns 0.
        /// </summary>
        public CommonDefLibrary.ErrorLog Init(bool _bFromUpdaFW, System.Windows.Window hWnd, veltaVik.DataManager.StateMachine.StateMachineReturnState _state)
        {
            if (device.Gender == DeviceGender.ANALOG) return 0;
            if (device.Gender == DeviceGender.USB) return 0;

            Init(198000);
            retstate = _state;
            // Stored so that the hardware-fix and finalize sub-machines receive the same window.
            ref_hWnd = hWnd;
            // Allocated before Process runs, because OutCodec_SetCodecGain and
            // OutCodec_GetOutModuleGain bound their flag accesses by this length.
            bNeedGainInc = new bool[device.NumModOut];
            bFromUpdaFW = _bFromUpdaFW;

            model = device.SetSOLNEREXModel();

            // Cleared here so that only the codec and satellite gain steps of this run can raise
            // it. End clears it again whichever branch it takes.
            nucore.MainWin.NeedBassWarning = false;

            device.waitbar.StartWaitBar();

            // Only SetHWFix runs inside this call. Later states run on later calls to Process.
            Process();

            return 0;
        }

        /// <summary>
        /// Dispatches on the inherited state. Only SendLimiter_SetLoadVal,
        /// OutCodec_SetOutModuleGain and OutCodecSat_SetOutModuleGain parse rcvd and len; every
        /// other state ignores them. Skip paths call Process recursively, so a run of skipped
        /// channels nests one call per channel.
        /// </summary>
        public override void Process(byte[] rcvd = null, int len = 0)
        {

            switch ((SendAllParamsState)state)
            {
                case SendAllParamsState.SetHWFix:
                    {
                        // Stays true unless a revision change is started. When one is started,
                        // this machine stops here and does not advance itself.
                        bool bSkipStep = true;

                        if (bFromUpdaFW)
                        {
                            //empty
                        }
                        else
                        {
                            // A pending value is applied only when it differs from the board's
                            // current revision. Clearing new_HWFixValue afterwards stops the same
                            // change from being started twice.
                            if ((device.new_HWFixValue != null) && (device.new_HWFixValue != device.devinfo.boardInfo.HWFix_Revision))
                            {
                                bSkipStep = false;
                                // Hands the sub-machine this run's opcode and window along with
                                // the device.
                                device.StateMachine_SetHWFixRevision_Init(device.new_HWFixValue, true, true, ref_hWnd, opcode, 1, device);
                                device.new_HWFixValue = null;
                            }
                        }

                        // if not going to restart, just continue with the next phase
                        if (bSkipStep)
                            GoToNextStep();
                        break; 
                    }


                case SendAllParamsState.SendStandby:
                    {
                        // Resets the page counter for the mute-pin loop even when standby is
                        // skipped, because RestoreMutePin_Endloop counts up from this value.
                        idx_pg = 0;
                        // Runs when a standby value is pending or standby defaults are requested.
                        // Otherwise the audio-settings message is skipped entirely.
                        if ((device.new_params.bStandby != null) || (device.new_params.bStandbyDefParams == true))
                        {
                            byte[] _msg = null;
                            int _len = 0;
                            int _len_payload = 0;

                            // send audio settings
                            MsgFactory.Create_SendAudioSettings(device.Protocol, device.FWRevision, false,
                                device.devinfo.audio_settings,
                                device.genparams.bFIRAlign,
                                device.genparams.bLimAlign,
                                device.genparams.bLimHWAlign,
                                device.genparams.source,
                                ref _msg, ref _len, ref _len_payload);

                            // Passes -1 for both the group and the live memory. The mute steps
                            // below pass nucore.CurrLiveMem instead.
                            nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE,
                                _msg, _len, _len_payload,
                                device.ID,
                                new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false),
                                -1, -1, Shared.DevicePauseStreaming.NONE);
                        }
                        else
                            GoToNextStep();
                        break;
                    }



                case SendAllParamsState.RestoreMutePin:
                    {
                        // Firmware older than the MUTEALLPIN change sends nothing here.
                        // GoToNextStep still reaches RestoreMutePin_Endloop, which cycles back to
                        // this state until idx_pg reaches NumPinOut.
                        if (device.FWRevision >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.MUTEALLPIN))
                        {
                            byte[] _msg = null;
                            int _len = 0;
                            int _len_payload = 0;
                            CommonDefLibrary.PayloadVerMan _payload_ver = CommonDefLibrary.PayloadVerMan.NONE;

                            // The page argument is idx_pg divided by 8 with integer division. For
                            // example, idx_pg 16 gives page 2.
                            MsgFactory.Create_SendAllPinMute(device.Protocol, device.FWRevision, device.count_msg, idx_pg/8, 1, false, out _msg, out _len, out _len_payload, out _payload_ver);
                            nucore.EnqueueMsg(device, (uint)opcode, _payload_ver, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, nucore.CurrLiveMem, Shared.DevicePauseStreaming.NONE);
                        }
                        else
                        {
                            GoToNextStep();
                        }
                    break;
                    }
                case SendAllParamsState.RestoreMutePin_Endloop:
                    {
                        // For example, if the step NUMCHDSP_MAX_HL were 8 and NumPinOut were 16,
                        // idx_pg would go 0, 8, 16. Two messages would be sent before the loop
                        // exits.
                        idx_pg += CommonDefLibrary.CommonDef.NUMCHDSP_MAX_HL;
                        if (idx_pg >= device.NumPinOut)
                        {
                            // Zeroed so that the steps after the mute loop start from channel 0.
                            idx_ch = 0;
                            GoToNextStep();
                        }
                        else
                        {
                            state = (uint)SendAllParamsState.RestoreMutePin;
                            Process();
                        }
                        break;
                    }

                case SendAllParamsState.MuteUnused_SetMute:
                    {
                        // Sized NumModOut, but the model branches write indices 2 and 3. Those
                        // models therefore need at least four module outputs.
                        bool[] bMute_pin = new bool[device.NumModOut];
                        // This firmware type skips the step and sends no mute message.
                        if (device.FWType == FWType.NAP485_2IN8OUT)
                        {
                            GoToNextStep();
                        }
                        else
                        {

                            // Port8 models mute outputs 2 and 3, and Port4 models mute output 3.
                            // Any other model sends an all-false mask.
                            if ((device.solnerex_model == SOLNEREXModel.Port8_0) || (device.solnerex_model == SOLNEREXModel.Port8_1))
                            {
                                bMute_pin[2] = true;
                                bMute_pin[3] = true;
                                device.pin_output[idx_lv][2].mute = true; // just change the stored value for further use (when going "live")
                                device.pin_output[idx_lv][3].mute = true; // just change the stored value for further use (when going "live")
                            }

                            else if ((device.solnerex_model == SOLNEREXModel.Port4) || (device.solnerex_model == SOLNEREXModel.Port4_XL))
                            {
                                bMute_pin[3] = true;
                                device.pin_output[idx_lv][3].mute = true; // just change the stored value for further use (when going "live")
                            }

                            byte[] _msg = null;
                            int _len = 0;
                            int _len_payload = 0;
                            CommonDefLibrary.PayloadVerMan _payload_ver = CommonDefLibrary.PayloadVerMan.NONE;

                            // The message is sent for every model except the skipped firmware
                            // type, even when the mask is all false.
                            MsgFactory.Create_SendPinMute(device.Protocol, device.FWRevision, device.count_msg, 0, 1, bMute_pin, out _msg, out _len, out _len_payload, out _payload_ver);
                            nucore.EnqueueMsg(device, (uint)opcode, _payload_ver, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, nucore.CurrLiveMem, Shared.DevicePauseStreaming.NONE);
                        }
                        break;
                    }

                case SendAllParamsState.SendLimiter_FirstEntry:
                    {
                        // Starts the limiter loop at channel 0 on the current live audio slot.
                        // idx_lv then selects the pin_output row that the later limiter and codec
                        // steps read and write.
                        idx_ch = 0;
                        idx_lv = nucore.CurrLiveAudio;
                        GoToNextStep();
                        break;
                    }
                case SendAllParamsState.SendLimiter_SWBypass:
                    {
                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        CommonDefLibrary.PayloadVerMan _payload_ver = CommonDefLibrary.PayloadVerMan.NONE;

                        // Records software limiter bypass in the new parameters before the bypass
                        // message is built.
                        device.new_params.bLimiterSWBypass = true;

                        // backward compatible
                        bool[] bThresh = new bool[device.NumModOut]; for (int i = 0; i < bThresh.Length; i++) bThresh[i] = true;
                        // Every module output is flagged, so this one message covers all channels.
                        // It is sent once, before the per-channel loop begins.
                        MsgFactory.Create_SendLimiterBypass(device.Protocol, device.FWRevision, device.count_msg, 0, bThresh, true, ref _msg, ref _len, ref _len_payload, ref _payload_ver);
                        nucore.EnqueueMsg(device, (uint)opcode, _payload_ver, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);

                        break;
                    }

                case SendAllParamsState.SendLimiter_HWBypass:
                    {
                        bool _bSkipStep = true;

                        // Only outputs whose amplifier type is above 0 take part. Other outputs
                        // jump straight to SendLimiter_EndLoop and skip the amplifier request, the
                        // load write and the hardware thresholds.
                        if (device.devinfo.boardInfo.pin_amplifier[idx_ch].IDtype > 0)
                        {
                            // Splits the flat index into a group and a channel within that group.
                            // With NUMCHDSP_MAX channels per group, idx_ch = NUMCHDSP_MAX + 1
                            // gives group 1, channel 1.
                            int _lv = idx_ch / CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                            int _ch = idx_ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                            byte[] _msg = null;
                            int _len = 0;
                            int _len_payload = 0;
                            CommonDefLibrary.PayloadVerMan _payload_ver = CommonDefLibrary.PayloadVerMan.NONE;

                            PinOutInfo _po = device.pin_output[idx_lv][idx_ch];
                            // Enables the limiter on _po before it is serialised with this
                            // channel's amplifier data.
                            _po.ampl.bLimiterEnable = true;
                            MsgFactory.Create_SendOutputPinSettings(device.Protocol, device.FWRevision, device.count_msg, idx_lv, _ch, idx_ch, _po, device.pin_amplifier[idx_ch], out _msg, out _len, out _len_payload, out _payload_ver);
                            _bSkipStep = false;
                            nucore.EnqueueMsg(device, (uint)opcode, _payload_ver, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), _lv, -1, Shared.DevicePauseStreaming.NONE);
                        }

                        if (_bSkipStep)
                        {
                            state = (uint)SendAllParamsState.SendLimiter_EndLoop;
                            Process();
                        }
                        break;
                    }

                case SendAllParamsState.SendLimiter_ReqAmpliUserInfo:
                    {
                        int _lv = idx_ch / CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        int _ch = idx_ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;

                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        CommonDefLibrary.PayloadVerMan _payload_ver = CommonDefLibrary.PayloadVerMan.NONE;
                        MsgFactory.Create_GetPinAmpliConfig(device.FWRevision, device.count_msg, _ch, idx_ch, ref _msg, ref _len, ref _len_payload, ref _payload_ver);

                        // The group index is passed to EnqueueMsg only for channel 0 of a group,
                        // and the other channels pass -1. The FIR and input-gain preset sends
                        // follow the same rule.
                        if (_ch != 0) _lv = -1;
                        // Passes bAllMsg as false instead of the device setting. The other
                        // amplifier-config and module-data messages in this file do the same.
                        nucore.EnqueueMsg(device, (uint)opcode, _payload_ver, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(false, device.devinfo.async.bMultiPkg, false), _lv, -1, Shared.DevicePauseStreaming.NONE);

                        break;
                    }
                case SendAllParamsState.SendLimiter_SetLoadVal:
                    {
                        // Without reply data, the config write is skipped and the step advances.
                        if ((rcvd != null) && (len != 0))
                        {
                            int _lv = idx_ch / CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                            int _ch = idx_ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                            byte[] _msg = null;
                            int _len = 0;
                            int _len_payload = 0;
                            CommonDefLibrary.PayloadVerMan _payload_ver = CommonDefLibrary.PayloadVerMan.NONE;

                            PinAmpliConfig _pac = new PinAmpliConfig();
                            // Parses the reply into a fresh config, so only the resistance changes
                            // before the config is written back.
                            MsgParser.Parse_GetPinAmpliConfig(device.FWRevision, rcvd, len, ref _pac);

                            // always setup hw params
                            int _load = 0;
                            // Only the load is used here, and the threshold is computed again in
                            // SendLimiter_HWParams. For a model or channel without a table entry,
                            // the load is -1 and is written unchanged.
                            double _vlt = GetHWLimiterParams(model, idx_ch, out _load);
                            _pac.resistance = _load;
                            MsgFactory.Create_SendPinAmpliConfig(device.Protocol, device.FWRevision, device.count_msg, false, false, idx_ch, _ch, _pac, out _msg, out _len, out _len_payload, out _payload_ver);
                            nucore.EnqueueMsg(device, (uint)opcode, _payload_ver, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(false, device.devinfo.async.bMultiPkg, false), _lv, -1, Shared.DevicePauseStreaming.NONE, 30000);
                        }
                        else
                            GoToNextStep();
                        break;
                    }

                case SendAllParamsState.SendLimiter_HWParams:
                    {
                        int _lv = idx_ch / CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        int _ch = idx_ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        CommonDefLibrary.PayloadVerMan _payload_ver = CommonDefLibrary.PayloadVerMan.NONE;

                        LimiterChannelParams _lcp = device.pin_output[idx_lv][idx_ch].ampl.limiter;
                        // Lookahead, attack and release are the same fixed values for every
                        // channel. Only the thresholds depend on the model and channel.
                        _lcp.lookahead_time = 0.0005;
                        _lcp.attack_time = 0.02;
                        _lcp.release_time = 0.05;

                        int _load = 0;
                        double _vlt = GetHWLimiterParams(model, idx_ch, out _load);
                        // Peak and RMS thresholds both take the computed value. Channels without
                        // an entry get -1, send no hardware limiter and advance. For example,
                        // Port4 channel 1 gives sqrt(300 * 2 * 4) = sqrt(2400), about 48.99.
                        if (_vlt > 0)
                        {
                            _lcp.thPeak = _vlt;
                            _lcp.thRMS = _vlt;
                            MsgFactory.Create_SendOutputHWLimiter(device.Protocol, device.FWRevision, device.count_msg, idx_ch, _lcp, out _msg, out _len, out _len_payload, out _payload_ver);
                           nucore.EnqueueMsg(device, (uint)opcode, _payload_ver, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), _lv, -1, Shared.DevicePauseStreaming.NONE);
                        }
                        else GoToNextStep();
                        break;
                    }
                case SendAllParamsState.SendLimiter_EndLoop:
                    {
                        // Loops over the module outputs. Each pass restarts at
                        // SendLimiter_HWBypass, so the software bypass message is not repeated.
                        idx_ch++;
                        if (idx_ch < device.NumModOut)
                        {
                            state = (uint)SendAllParamsState.SendLimiter_HWBypass;
                            Process();
                        }
                        else
                        {
                            GoToNextStep();
                        }
                        break;
                    }
                case SendAllParamsState.SendLimiter_LastEntry:
                    GoToNextStep();
                    break;

                case SendAllParamsState.OutCodec_FirstEntry:
                    // The codec group runs only when the new parameters report that codec gain is
                    // not yet OK. Otherwise it jumps to OutCodec_LastEntry, which skips both codec
                    // loops.
                    if (!device.new_params.bOutCodecGainOK)
                    {
                        idx_ch = 0;
                        idx_lv = nucore.CurrLiveAudio;
                        GoToNextStep();
                    }
                    else
                    {
                        state = (uint)SendAllParamsState.OutCodec_LastEntry;
                        Process();
                    }
                    break;

                case SendAllParamsState.OutCodec_SetCodecGain:
                    {
                        bool _bSkipStep = true;
                        // The codec message needs the channel within its group. The DAC lookup,
                        // the codec arrays and the flags use the flat index.
                        int _ch = idx_ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        int _lv = idx_lv;

                        // get id without lv info
                        int _idx = idx_ch;
                        // Outputs without DAC parameters are skipped without a message.
                        DACChannelParams _dac = nucore.GetDeviceDACParams(device, _idx);

                        if (_dac != null)
                        {
                            byte[] _msg = null;
                            int _len = 0;
                            int _len_payload = 0;
                            // Only a codec gain that is not already -6 (within 0.0001) is changed,
                            // so a later run finds -6 and sends nothing for that output. For
                            // example, a gain of 0 differs by 6, so it is set to -6 and its module
                            // gain is raised by 6 later.
                            if (Math.Abs(device.new_params.outcodec_onDevice[_idx].gain + 6.0f) > 0.0001)
                            {
                                device.new_params.outcodec_onDevice[_idx].gain = -6.0f;
                                // Copies the new codec values into the pin_output row for idx_lv,
                                // so the row holds the data that is sent below.
                                device.pin_output[_lv][_idx].codec.Copy(device.new_params.outcodec_onDevice[_idx]);

                                // The codec loop runs up to NumPinOut, but flags exist only for
                                // the NumModOut outputs. An output with a higher index still gets
                                // its codec change, but no flag.
                                if (_idx < bNeedGainInc.Length)
                                {
                                    bNeedGainInc[_idx] = true;
                                    // On Port1 models, any changed output raises the bass warning.
                                    // An output whose amplifier type is 0 loses its flag, gets no
                                    // +6 in the module loop, and is handled by the OutCodecSat
                                    // group instead.
                                    if ((model == SOLNEREXModel.Port1) || (model == SOLNEREXModel.Port1_XL))
                                    {
                                        nucore.MainWin.NeedBassWarning = true;
                                        if (device.devinfo.boardInfo.pin_amplifier[idx_ch].IDtype == 0)
                                            bNeedGainInc[_idx] = false;

                                    }

                                }

                                _bSkipStep = false;
                                MsgFactory.Create_SendOutputCodecData(device.Protocol, device.FWRevision, _lv, _ch,
                                    device.pin_output[_lv][_idx].codec, out _msg, out _len, out _len_payload);
                                nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                            }
                        }

                        if (_bSkipStep)
                            GoToNextStep();
                        break;
                    }
                case SendAllParamsState.OutCodec_EndLoopCodec:
                    {
                        idx_ch++;
                        // The codec loop is bounded by NumPinOut. The module loop that follows is
                        // bounded by NumModOut and restarts from channel 0.
                        if (idx_ch < device.NumPinOut)
                        {
                            state = (uint)SendAllParamsState.OutCodec_SetCodecGain;
                            Process();
                        }
                        else
                        {
                            idx_ch = 0;
                            GoToNextStep();
                        }
                        break;
                    }

                case SendAllParamsState.OutCodec_GetOutModuleGain:
                    // Only flagged outputs request module data. The others jump to
                    // OutCodec_EndLoopModule without sending a message.
                    if ((idx_ch < bNeedGainInc.Length) && (bNeedGainInc[idx_ch]))
                    {
                        int _lv = idx_ch / CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        int _ch = idx_ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        CommonDefLibrary.PayloadVerMan _payload_ver = CommonDefLibrary.PayloadVerMan.NONE;

                        MsgFactory.Create_GetOutModuleDataFromDSP(device.FWRevision, device.count_msg, idx_lv, idx_ch, _ch, device.FWType, out _msg, out _len, out _len_payload, out _payload_ver);
                        nucore.EnqueueMsg(device, (uint)opcode, _payload_ver, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(false, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                    }
                    else
                    {
                        state = (uint)SendAllParamsState.OutCodec_EndLoopModule;
                        Process();
                    }
                    break;
                case SendAllParamsState.OutCodec_SetOutModuleGain:
                    {
                        // The parser and GainParams receive the whole idx_ch as the channel, while
                        // the request that produced this reply split it into a group and a
                        // channel.
                        int _lv = idx_lv;
                        int _ch = idx_ch;
                        ParseOutMod_TmpData _tmp = new ParseOutMod_TmpData(device.GetSampleRate(FSSRGet.LIVE));
                        XOVERBandParams _xtmp = new XOVERBandParams();
                        bool _bHasXOVER2or3buses = false;

                        // Firmware below the HLMSG change uses the deprecated reply layout.
                        if (device.FWRevision < CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.HLMSG))
                            MsgParser.Parse_GetOutModuleDataFromDSP_deprecated(device.FWRevision, device.FWType, _lv, _ch, rcvd, len, ref _tmp, ref _xtmp, ref _bHasXOVER2or3buses);
                        else
                            MsgParser.Parse_GetOutModuleDataFromDSP(device.FWRevision, device.FWType, _lv, _ch, rcvd, len, ref _tmp, ref _xtmp, ref _bHasXOVER2or3buses);

                        // add 6dB for the compensation
                        _tmp.gain.param.gain += 6.0f;

                        // The parsed gain is loaded into the DIGITAL block only when the reply
                        // marks it in use. The value sent below is read back from that block, so
                        // an unused gain sends the stored value instead of the raised one.
                        DataBlocks.GainParams _gp = (DataBlocks.GainParams)device.GetBlock(CommonDefLibrary.ApplicationTab.DIGITAL);
                        if ((_gp != null) && (_tmp.gain.bUse))
                        {
                            _gp.LoadParams(_lv, _ch, 0, _tmp.gain.param, false);
                        }

                        bool[] _bMute = new bool[CommonDefLibrary.CommonDef.NUMCHDSP_MAX];
                        // Only this channel is flagged in the gain/delay mask.
                        _bMute[_ch] = true;

                        // send gain/delay
                        GainChannelParams _gcp = (GainChannelParams)_gp.GetParams(_lv, _ch);

                        // Converts dB to a linear factor with 10^(dB/20). For example, 6 dB gives
                        // about 1.995, and phase inversion flips it to about -1.995.
                        double _gain = Math.Pow(10.0f, _gcp.gain / 20.0f);
                        if (_gcp.bPhaseInv) _gain *= -1.0f;
                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        MsgFactory.Create_SendGainDelay(device.Protocol, _bMute, CommonDefLibrary.CommonDef.NUMCHDSP_MAX, _gain, true, _gp.direction,
                            ref _msg, ref _len, ref _len_payload);
                        nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                        break;
                    }
                case SendAllParamsState.OutCodec_EndLoopModule:
                    {
                        idx_ch++;
                        if (idx_ch < device.NumModOut)
                        {
                            state = (uint)SendAllParamsState.OutCodec_GetOutModuleGain;
                            Process();
                        }
                        else
                        {
                            idx_ch = 0;
                            GoToNextStep();
                        }
                        break;
                    }
                case SendAllParamsState.OutCodec_LastEntry:
                    GoToNextStep();
                    break;

                case SendAllParamsState.OutCodecSat_FirstEntry:
                    // The satellite group runs only for Port1 models. Other models jump to
                    // OutCodecSat_LastEntry.
                    if ((model == SOLNEREXModel.Port1) || (model == SOLNEREXModel.Port1_XL))
                    {
                        idx_ch = 0;
                        idx_lv = nucore.CurrLiveAudio;
                        GoToNextStep();
                    }
                    else
                    {
                        state = (uint)SendAllParamsState.OutCodecSat_LastEntry;
                        Process();
                    }
                    break;

                case SendAllParamsState.OutCodecSat_GetOutModuleGain:
                    // Reads only outputs whose amplifier type is 0. These are the outputs that
                    // OutCodec_SetCodecGain left without a +6 flag on these models.
                    if (device.devinfo.boardInfo.pin_amplifier[idx_ch].IDtype == 0)
                    {
                        int _lv = idx_ch / CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        int _ch = idx_ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        CommonDefLibrary.PayloadVerMan _payload_ver = CommonDefLibrary.PayloadVerMan.NONE;
                        MsgFactory.Create_GetOutModuleDataFromDSP(device.FWRevision, device.count_msg, idx_lv, idx_ch, _ch, device.FWType, out _msg, out _len, out _len_payload, out _payload_ver);
                        nucore.EnqueueMsg(device, (uint)opcode, _payload_ver, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(false, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                    }
                    else
                    {
                        state = (uint)SendAllParamsState.OutCodecSat_EndLoopModule;
                        Process();
                    }
                    break;

                case SendAllParamsState.OutCodecSat_SetOutModuleGain:
                    {
                        int _lv = idx_lv;
                        int _ch = idx_ch;
                        // The module gain target, in dB, for these outputs.
                        double _gain = 7;
                        ParseOutMod_TmpData _tmp = new ParseOutMod_TmpData(device.GetSampleRate(FSSRGet.LIVE));
                        XOVERBandParams _xtmp = new XOVERBandParams();
                        bool _bHasXOVER2or3buses = false;

                        if (device.FWRevision < CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.HLMSG))
                            MsgParser.Parse_GetOutModuleDataFromDSP_deprecated(device.FWRevision, device.FWType, _lv, _ch, rcvd, len, ref _tmp, ref _xtmp, ref _bHasXOVER2or3buses);
                        else
                            MsgParser.Parse_GetOutModuleDataFromDSP(device.FWRevision, device.FWType, _lv, _ch, rcvd, len, ref _tmp, ref _xtmp, ref _bHasXOVER2or3buses);

                        // A gain already within 0.001 of 7 sends nothing and advances. Otherwise
                        // the gain is set to 7 and the bass warning is raised; 7 dB is about 2.239
                        // as a linear factor.
                        if (Math.Abs(_tmp.gain.param.gain - _gain) > 0.001)
                        {
                            _tmp.gain.param.gain = _gain;
                            nucore.MainWin.NeedBassWarning = true;

                            // As in OutCodec_SetOutModuleGain, the value sent is read back from
                            // the DIGITAL block. It equals 7 dB only when the reply marks the gain
                            // in use.
                            DataBlocks.GainParams _gp = (DataBlocks.GainParams)device.GetBlock(CommonDefLibrary.ApplicationTab.DIGITAL);
                            if ((_gp != null) && (_tmp.gain.bUse))
                            {
                                _gp.LoadParams(_lv, _ch, 0, _tmp.gain.param, false);
                            }

                            bool[] _bMute = new bool[CommonDefLibrary.CommonDef.NUMCHDSP_MAX];
                            _bMute[_ch] = true;

                            // send gain/delay
                            GainChannelParams _gcp = (GainChannelParams)_gp.GetParams(_lv, _ch);

                            double _gain0 = Math.Pow(10.0f, _gcp.gain / 20.0f);
                            if (_gcp.bPhaseInv) _gain0 *= -1.0f;
                            byte[] _msg = null;
                            int _len = 0;
                            int _len_payload = 0;
                            MsgFactory.Create_SendGainDelay(device.Protocol, _bMute, CommonDefLibrary.CommonDef.NUMCHDSP_MAX, _gain0, true, _gp.direction,
                                ref _msg, ref _len, ref _len_payload);
                            nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                        }
                        else
                        {
                            GoToNextStep();
                        }
                        break;
                    }
                case SendAllParamsState.OutCodecSat_EndLoopModule:
                    {
                        idx_ch++;
                        // Loops over the module outputs and leaves idx_ch at 0 for the preset
                        // groups.
                        if (idx_ch < device.NumModOut)
                        {
                            state = (uint)SendAllParamsState.OutCodecSat_GetOutModuleGain;
                            Process();
                        }
                        else
                        {
                            idx_ch = 0;
                            GoToNextStep();
                        }
                        break;
                    }
                case SendAllParamsState.OutCodecSat_LastEntry:
                    GoToNextStep();
                    break;

                case SendAllParamsState.HWPresetFIR_FirstEntry:
                    // FIR presets are written only when all four conditions hold: a FIR setting is
                    // pending, the firmware has the HWPRESET change, live-data presets are
                    // supported, and the external hardware control is valid. Otherwise the group
                    // jumps to HWPresetFIR_LastEntry.
                    if ((device.new_params.bFIR != null) &&
                        (device.FWRevision >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.HWPRESET)) &&
                        (device.devinfo.fwInfo.bLiveDataPreset) && (device.extHWctr.IsValid))
                    {
                        idx_ch = 0;
                        // Position 0 stays at 1 for the whole FIR loop. Positions 1 and 2 start at
                        // 0 and are counted by HWPresetFIR_Preset_EndLoop.
                        hwpreset_curr_sel = new int[8];
                        hwpreset_curr_sel[0] = 1;
                        hwpreset_curr_sel[1] = 0;
                        hwpreset_curr_sel[2] = 0;

                        // set first mem as live mem
                        idx_lv = device.NumLiveMem;
                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        CommonMsgManager.MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision, nucore.CurrLiveAudio, idx_lv, ref _msg, ref _len, ref _len_payload);
                        nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                    }
                    else
                    {
                        state = (uint)SendAllParamsState.HWPresetFIR_LastEntry;
                        Process();
                    }
                    break;

                case SendAllParamsState.HWPresetFIR_SendFIRIn:      // if in preset mode, send fir settings of different presets
                    {
                        int _idx = idx_ch;
                        int _lv = idx_lv;
                        int _lvs = idx_ch / CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        int _ch = idx_ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        bool[] _bMute = new bool[CommonDefLibrary.CommonDef.NUMCHDSP_MAX];
                        _bMute[_ch] = true;

                        // Builds the same FIR from the pending bFIR value for every switch
                        // position.
                        FIRChannelParams _fcp = device.GetNoDelayFIR(device.new_params.bFIR.Value);

                        if (_fcp != null)
                        {
                            byte[] _msg = null;
                            int _len = 0;
                            int _len_payload = 0;
                            MsgFactory.Create_SendFIRFilter(device.Protocol, device.FWRevision, 0, _bMute, CommonDefLibrary.CommonDef.NUMCHDSP_MAX, _fcp, ref _msg, ref _len, ref _len_payload);
                            if (_ch != 0) _lvs = -1;
                            nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), _lvs, -1, Shared.DevicePauseStreaming.NONE);
                        }
                        else
                            GoToNextStep();
                        break;
                    }

                case SendAllParamsState.HWPresetFIR_SendFIRInCustom:      // if in preset mode, send fir settings of different presets
                    {
                        int _idx = idx_ch;
                        int _lv = idx_lv;
                        int _lvs = idx_ch / CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                        int _ch = idx_ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;

                        FIRChannelParams _fcp = device.GetNoDelayFIR(device.new_params.bFIR.Value);

                        // The custom part is sent only when the FIR has custom use set and a
                        // non-empty custom block. Otherwise the step advances to the save.
                        if ((_fcp != null) && (_fcp.bUseCustom != null) && (_fcp.custom.len > 0))
                        {
                            //active seq 0 for live mem (while send, the pid is hwpresetsetall)
                            // for offline mem send to offline mem the active seq is not importante (default will be 2)
                            byte[] _msg = null;
                            int _len = 0;
                            int _len_payload = 0;
                            MsgFactory.Create_SendFIRCustom(device.FWRevision, 0, _ch, _fcp, ref _msg, ref _len, ref _len_payload);
                            if (_ch != 0) _lvs = -1;
                            nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), _lvs, -1, Shared.DevicePauseStreaming.NONE);
                        }
                        else
                            GoToNextStep();
                        break;
                    }

                case SendAllParamsState.HWPresetFIR_Preset_Save:    // if in preset mode save current values
                    {
                        // Sized NUMCHSW_MAX with only idx_ch set. idx_ch stays 0 through this
                        // loop, so channel 0 is saved at each position, and only the FIR slot of
                        // the save message is filled.
                        bool[] _bFIR = new bool[CommonDefLibrary.CommonDef.NUMCHSW_MAX];
                        _bFIR[idx_ch] = true;
                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        MsgFactory.Create_SendSaveHWPreset(device.Protocol, device.FWRevision, hwpreset_curr_sel, _bFIR, null, null, null, null, null, ref _msg, ref _len, ref _len_payload);
                        nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                        break;
                    }
                case SendAllParamsState.HWPresetFIR_Preset_EndLoop:
                    {
                        // loop for HW switches
                        bool _bGoToNextEntry = false;
                        // Holds position 0 at 1 while position 1 counts up and carries into
                        // position 2. For example, num_pos[1] = 3 and num_pos[2] = 2 visit (1,0,0)
                        // through (1,2,1), six saves in all.
                        hwpreset_curr_sel[0] = 1;
                        hwpreset_curr_sel[1]++;
                        if (hwpreset_curr_sel[1] < device.extHWctr.num_pos[1])
                        {
                            _bGoToNextEntry = true;
                        }
                        else
                        {
                            hwpreset_curr_sel[1] = 0;
                            hwpreset_curr_sel[2]++;
                            if (hwpreset_curr_sel[2] < device.extHWctr.num_pos[2])
                            {
                                _bGoToNextEntry = true;
                            }
                            else
                            {
                                _bGoToNextEntry = false;
                            }
                        }

                        if (_bGoToNextEntry)
                        {
                            state = (uint)SendAllParamsState.HWPresetFIR_SendFIRIn;
                            Process();
                        }
                        else
                        {
                            idx_ch = 0;
                            // Replaces the selection with zeros before the next group runs.
                            hwpreset_curr_sel = new int[8];
                            GoToNextStep();
                        }
                        break;
                    }
                case SendAllParamsState.HWPresetFIR_LastEntry:
                    // Older firmware never switched memories and just advances. Newer firmware
                    // restores nucore.CurrLiveMem here even when the FIR group was skipped.
                    if (device.FWRevision < CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.HWPRESET))
                    {
                        GoToNextStep();
                    }
                    else
                    {
                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        CommonMsgManager.MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision, nucore.CurrLiveAudio, nucore.CurrLiveMem, ref _msg, ref _len, ref _len_payload);
                        nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                    }
                    break;

                case SendAllParamsState.HWPresetGainIn_FirstEntry:
                    // Input-gain presets are skipped for Port1 models, and also under the FIR
                    // group's firmware, preset and control conditions. There is no pending-value
                    // check here.
                    if ((model != SOLNEREXModel.Port1) && (model != SOLNEREXModel.Port1_XL) && (device.FWRevision >= CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.HWPRESET)) &&
                        (device.devinfo.fwInfo.bLiveDataPreset) && (device.extHWctr.IsValid))
                    {
                        idx_ch = 0;
                        hwpreset_curr_sel = new int[8];
                        // All three positions start at 0, so this loop visits every combination of
                        // switch positions.
                        hwpreset_curr_sel[0] = 0;
                        hwpreset_curr_sel[1] = 0;
                        hwpreset_curr_sel[2] = 0;

                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        // backward compatible for USB
                        MsgFactory.Create_SendGainInBypass(device.Protocol, device.FWRevision, idx_ch, false, ref _msg, ref _len, ref _len_payload);
                        nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                    }
                    else
                    {
                        state = (uint)SendAllParamsState.HWPresetGainIn_LastEntry;
                        Process();
                    }
                    break;

                case SendAllParamsState.HWPresetGainIn_InitLiveMem:     // if in preset mode
                    // Sends NumLiveMem as the memory to use, as the FIR group does. This step has
                    // no skip path.
                    idx_lv = device.NumLiveMem;
                    byte[] _msg1 = null;
                    int _len1 = 0;
                    int _len_payload1 = 0;
                    CommonMsgManager.MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision, nucore.CurrLiveAudio, idx_lv, ref _msg1, ref _len1, ref _len_payload1);
                    nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg1, _len1, _len_payload1, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                    break;

                case SendAllParamsState.HWPresetGainIn_SetGainIn:       // +6 for AMP, 0 otherwise
                    {
                        bool _bSkipStep = true;
                        // The gain depends only on position 2: value 2 gives 6 dB, and any other
                        // value gives 0 dB.
                        double _gain = 0; 
				        if (hwpreset_curr_sel[2] == 2) _gain = 6;       // amplify
                        // Gets the parameters of the preset at the current selection. If it
                        // returns null, both the send and the save are skipped and the step goes
                        // to the loop end.
                        GainChannelParams _gcp = device.GetCurrentHWPreset(idx_ch, hwpreset_curr_sel, CommonDefLibrary.ApplicationTab.ANALOG_1) as GainChannelParams;
                        if (_gcp != null)
                        {
                            _gcp.gain = _gain;
                            // Phase inversion is cleared, so the sign step never negates. 6 dB
                            // becomes about 1.995 and 0 dB becomes 1.
                            _gcp.bPhaseInv = false;

                            int _lvs = idx_ch / CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                            int _ch = idx_ch % CommonDefLibrary.CommonDef.NUMCHDSP_MAX;
                            bool[] _bMute = new bool[CommonDefLibrary.CommonDef.NUMCHDSP_MAX];
                            _bMute[_ch] = true;

                            // send gain/delay
                            double _gain0 = Math.Pow(10.0f, _gcp.gain / 20.0f);
                            if (_gcp.bPhaseInv) _gain0 *= -1.0f;
                            byte[] _msg = null;
                            int _len = 0;
                            int _len_payload = 0;
                            // Direction 0 is passed directly, while the output gain steps pass
                            // _gp.direction.
                            MsgFactory.Create_SendGainDelay(device.Protocol, _bMute, CommonDefLibrary.CommonDef.NUMCHDSP_MAX, _gain0, 
                                true, // attenuation in hw
                                0, ref _msg, ref _len, ref _len_payload);
                            _bSkipStep = false;
                            if (_ch != 0) _lvs = -1;
                            nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), _lvs, -1, Shared.DevicePauseStreaming.NONE);
                        }

                        if (_bSkipStep)
                        {
                            state = (uint)SendAllParamsState.HWPresetGainIn_Preset_EndLoop;
                            Process();
                        }

                        break;
                    }

                case SendAllParamsState.HWPresetGainIn_Preset_Save:    // if in preset mode save current values
                    {
                        bool[] _bGainIn = new bool[CommonDefLibrary.CommonDef.NUMCHSW_MAX];
                        // Only the input-gain slot of the save message is filled, for channel
                        // idx_ch.
                        _bGainIn[idx_ch] = true;
                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        MsgFactory.Create_SendSaveHWPreset(device.Protocol, device.FWRevision, hwpreset_curr_sel, null, null, null, null, _bGainIn, null, ref _msg, ref _len, ref _len_payload);
                        nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                        break;
                    }
                case SendAllParamsState.HWPresetGainIn_Preset_EndLoop:
                    {
                        bool _bGoToNextEntry = false;
                        // Counts the three positions like an odometer: position 0 counts fastest
                        // and carries into position 1, which carries into position 2. For example,
                        // num_pos = {2, 2, 3} gives 12 combinations, and 6 dB is sent for the four
                        // where position 2 equals 2.
                        hwpreset_curr_sel[0]++;
                        if (hwpreset_curr_sel[0] < device.extHWctr.num_pos[0])
                        {
                            _bGoToNextEntry = true;
                        }
                        else
                        {
                            hwpreset_curr_sel[0] = 0;
                            hwpreset_curr_sel[1]++;
                            if (hwpreset_curr_sel[1] < device.extHWctr.num_pos[1])
                            {
                                _bGoToNextEntry = true;
                            }
                            else
                            {
                                hwpreset_curr_sel[1] = 0;
                                hwpreset_curr_sel[2]++;
                                if (hwpreset_curr_sel[2] < device.extHWctr.num_pos[2])
                                {
                                    _bGoToNextEntry = true;
                                }
                                else
                                {
                                    _bGoToNextEntry = false;
                                }
                            }
                        }
                        if (_bGoToNextEntry)
                        {
                            state = (uint)SendAllParamsState.HWPresetGainIn_SetGainIn;
                            Process();
                        }
                        else
                        {
                            idx_ch = 0;
                            // Replaces the selection with zeros and leaves idx_ch at 0 after the
                            // last combination.
                            hwpreset_curr_sel = new int[8];
                            GoToNextStep();
                        }
                        break;
                    }
                case SendAllParamsState.HWPresetGainIn_LastEntry:
                    // Like HWPresetFIR_LastEntry, this restores nucore.CurrLiveMem on newer
                    // firmware even when the group was skipped.
                    if (device.FWRevision < CommonDefLibrary.CommonDef.GetFWRevChange(CommonDefLibrary.RevChange.HWPRESET))
                    {
                        GoToNextStep();
                    }
                    else
                    {
                        byte[] _msg = null;
                        int _len = 0;
                        int _len_payload = 0;
                        CommonMsgManager.MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision, nucore.CurrLiveAudio, nucore.CurrLiveMem, ref _msg, ref _len, ref _len_payload);
                        nucore.EnqueueMsg(device, (uint)opcode, CommonDefLibrary.PayloadVerMan.NONE, _msg, _len, _len_payload, device.ID, new CommonDefLibrary.AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, Shared.DevicePauseStreaming.NONE);
                    }
                    break;

                case SendAllParamsState.SendFinalize:
                    // Starts the finalize machine with this run's opcode, window and the index of
                    // EndSuccess. This machine does not advance itself here.
                    device.StateMachine_Finalize_Init(false, false, false, false, ref_hWnd, opcode, (int)SendAllParamsState.EndSuccess, device);

                    break;

                case SendAllParamsState.EndSuccess:
                    End(CommonDefLibrary.ErrorLog.SUCCESS);
                    break;
            }

        }
        /// <summary>
        /// Calls the base End first, then stops the wait bar started in Init and refreshes the
        /// device panel. After a firmware update it also refreshes the device list and, unless the
        /// board swap wizard is showing, shows the limit-warning message. In both branches the bass
        /// warning flag is cleared if set, and the return is SUCCESS whatever err was.
        /// </summary>
        public override CommonDefLibrary.ErrorLog End(CommonDefLibrary.ErrorLog err)
        {
            base.End(err);

            device.waitbar.StopWaitBar();

            nucore.MainWin.UpdateDevicePanel();

            if (bFromUpdaFW)
            {
                nucore.MainWin.UpdateDeviceList();
                if (!nucore.MainWin.WizardBoardSwapUI_IsVisible)
                {
                    string _msg = nucore.lang.GetMsg(MsgID.LIMIT_WARNING_ACTIVE);
                    if (nucore.MainWin.NeedBassWarning)
                    {
                        nucore.MainWin.NeedBassWarning = false;
                    }
                    nucore.ShowMessageBox(MessageBoxType.INFORMATION, MessageBoxButton.OK, _msg);
                }
            }
            else
            {
                nucore.MainWin.UpdateDevicePanel();
                if (nucore.MainWin.NeedBassWarning)
                {
                    nucore.MainWin.NeedBassWarning = false;
                }

            }


            return CommonDefLibrary.ErrorLog.SUCCESS;
        }

        /// <summary>
        /// Looks up a fixed pair of values by model and channel index and returns sqrt(volt * 2 *
        /// load), with load in the out parameter. Port8 models have entries for channels 0 and 1,
        /// Port4 models for 0 to 2, and Port1 models only for 0. Any other case returns -1 with
        /// load -1.
        /// </summary>
        double GetHWLimiterParams(Shared.SOLNEREXModel model, int idx_ch, out int load)
        {
            double volt = -1;
            load = -1;
            if (model == SOLNEREXModel.Port8_0)
            {
                if (idx_ch == 0)
                {
                    volt = 100;
                    load = 4;
                }
                else if (idx_ch == 1)
                {
                    volt = 90;
                    load = 9;
                }
            }
            else if (model == SOLNEREXModel.Port8_1)
            {
                if (idx_ch == 0)
                {
                    volt = 170;
                    load = 4;
                }
                else if (idx_ch == 1)
                {
                    volt = 90;
                    load = 9;
                }
            }
            else if (model == SOLNEREXModel.Port4)
            {
                if (idx_ch == 0)
                {
                    volt = 200;
                    load = 8;
                }
                else if (idx_ch == 1)
                {
                    volt = 300;
                    load = 4;
                }
                else if (idx_ch == 2)
                {
                    volt = 50;
                    load = 22;
                }
            }

            else if (model == SOLNEREXModel.Port4_XL)
            {
                if (idx_ch == 0)
                {
                    volt = 450;
                    load = 4;
                }
                else if (idx_ch == 1)
                {
                    volt = 300;
                    load = 4;
                }
                else if (idx_ch == 2)
                {
                    volt = 50;
                    load = 22;
                }
            }

            else if (model == SOLNEREXModel.Port1)
            {
                if (idx_ch == 0)
                {
                    volt = 300;
                    load = 6;
                }
            }

            else if (model == SOLNEREXModel.Port1_XL)
            {
                if (idx_ch == 0)
                {
                    volt = 1000;
                    load = 6;
                }
            }

            // Both values must be set to get a result. For example, Port8_0 channel 0 gives
            // sqrt(100 * 2 * 4) = sqrt(800), about 28.28, and Port1_XL channel 0 gives
            // sqrt(12000), about 109.54.
            if ((volt > 0) && (load >= 0))
                return Math.Sqrt(volt * 2 * load);
            else return -1;
        }

    }

}
