/*
 * Sends FIR filter settings for a set of channels to a device as a chain of queued messages, one
 * channel at a time. Init copies the channel flags, may copy live data onto a hardware preset,
 * starts the wait bar for top-level runs and then drives Process. For each channel, Process
 * chooses a path from the firmware revision: custom taps go as one message below the HLMSG
 * revision, or as several numbered packages from it on, and the standard filter parameters follow.
 * The fields idx_ch, idx_pkg, nPkg and old_iPg carry the loop position between Process calls. End
 * stops the wait bar, flags unsaved hardware-preset data and clears the unfinalized mark.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using NUCoreCommunication;
using Shared;
using DSPComponent;
using CommonDefLibrary;
using CommonMsg;

namespace veltaVik.DataManager.StateMachine
{
    public class StateMachine_SendFIRCustom : StateMachineManager
    {
        private CommonDefLibrary.ApplicationTab tab;
        /// <summary>
        /// Filter parameters read on every pass of the channel loop, so all flagged channels
        /// receive the same settings.
        /// </summary>
        private FIRChannelParams param = null;
        /// <summary>
        /// True when Init copied live data onto a hardware preset; End then marks extHWctr as
        /// unsaved.
        /// </summary>
        private bool bCopyRet;
        /// <summary>
        /// Per-channel flags: only channels whose flag is true get messages, and the array length
        /// bounds the channel loop in EndLoop.
        /// </summary>
        private bool[] vch;
        /// <summary>
        /// Sub-device index of the last enqueued message, -1 before the first one; a message for
        /// the same sub-device passes -1 to EnqueueMsg instead of the index.
        /// </summary>
        private int old_iPg = -1;
        // only CUSTOM
        private bool bOnlyCustom;
        /// <summary>
        /// Package being sent on the HL path; it is reset to 0 after a channel's last package and
        /// again in SendStandardParams.
        /// </summary>
        private int idx_pkg = 0;
        /// <summary>
        /// Package count for the current channel's custom taps on the HL path, recomputed on each
        /// SendCustomParams_HL pass.
        /// </summary>
        private int nPkg = 0;
        
        private CommonDefLibrary.ProtocolTypeMan protocol;

        /// <summary>
        /// The declaration order matters: sending states and GoToNextStep calls set no successor
        /// here, and each _Return state is declared straight after the state that sends its
        /// message.
        /// </summary>
        private enum SendFIRCustom : int
        {
            SwitchProtocol,
            SendCustomParams,
            SendCustomParams_Return,
            SendCustomParams_HL,
            SendCustomParams_HL_Return,
            SendStandardParams,
            EndLoop,
            EndSuccess,
            NumState,
        }
        public StateMachine_SendFIRCustom(NUCoreApp obj, DeviceParams dev, uint _opcode) : base(obj, dev, _opcode) { }

        public CommonDefLibrary.ErrorLog Init(ProtocolTypeMan _protocol, CommonDefLibrary.ApplicationTab _tab, int lv, bool[] _vch, bool _bOnlyCustom, FIRChannelParams _param, StateMachineReturnState _state)
        {
            CommonDefLibrary.ErrorLog e = ErrorLog.NO_ERROR;
            Init(16000);
            tab = _tab;
            param = _param;                 // ptr
            bOnlyCustom = _bOnlyCustom;
            protocol = _protocol;

            idx_lv = lv;
            idx_ch = 0;
            idx_pkg = 0;
            nPkg = 0;
            old_iPg = -1;
            // Copying the flags keeps the loop independent of later changes to the caller's array.
            vch = new bool[_vch.Length];    // copy    
            Array.Copy(_vch, vch, vch.Length);
            bCopyRet = false;
            // The preset copy is tried only with hardware preset auto-save on and a non-negative
            // lv; otherwise bCopyRet stays false.
            if (nucore.MainWin.IsHWPresetAutoSave &&
                (lv >= 0))
                bCopyRet = device.CopyLiveOnHWPreset(tab, lv, vch);
            retstate = _state; // copy return state
            // The wait bar starts only for a top-level run (retstate.opcode of 0), and End stops
            // it under the same test, so a nested run neither starts nor stops it.
            if (retstate.opcode == 0) device.waitbar.StartWaitBar();

            // GENERIC and MICRO devices finish at once with NO_ERROR and get no messages; Init
            // returns NO_ERROR in every case.
            if (device.Gender == DeviceGender.GENERIC ||
                device.Gender == DeviceGender.MICRO)
                End(ErrorLog.NO_ERROR);
            else Process();
            return e;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((SendFIRCustom)state)
            {
                case SendFIRCustom.SwitchProtocol:
                    // This choice is made again for each channel, because EndLoop returns to
                    // SwitchProtocol.
                    if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.HLMSG))  // AL/OS
                        state = (int)SendFIRCustom.SendCustomParams;
                    else                                // HL
                        state = (int)SendFIRCustom.SendCustomParams_HL;
                    Process();
                    break;
                case SendFIRCustom.SendCustomParams:
                    // An unflagged channel goes to EndLoop and skips both the custom and the
                    // standard parameters.
                    if (vch[idx_ch])
                    {
                        // Custom taps are sent only when enabled, present and non-empty; otherwise
                        // the channel goes straight to the standard parameters.
                        if (param.bUseCustom == true &&
                            param.custom.taps_dec != null &&
                            param.custom.len > 0)   // use custom
                        {
                            byte[] sfffmsg = null;
                            int len1 = 0, stuffingBytes = 0;
                            // Example: if NUMCHDSP_MAX is 8, idx_ch 10 gives sub-device 1 and
                            // channel 2 within it.
                            int idx_indev = idx_ch / CommonDef.NUMCHDSP_MAX;
                            int idx_inch = idx_ch % CommonDef.NUMCHDSP_MAX;

                            DevicePauseStreaming bPauseStream = DevicePauseStreaming.RESTART;
                            // Firmware below the RESTARTSTREAMING_DSPOPT revision gets NO_RESTART;
                            // later firmware keeps RESTART.
                            if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.RESTARTSTREAMING_DSPOPT)) bPauseStream = DevicePauseStreaming.NO_RESTART;

                            MsgFactory.Create_SendFIRCustom(device.FWRevision, device.GetDirectionFromTab(tab), idx_inch, param, ref sfffmsg, ref len1, ref stuffingBytes);
                            // The sub-device index goes with the message only when it differs from
                            // the previous message's; repeated messages to the same sub-device
                            // pass -1.
                            nucore.EnqueueMsg(device, this.opcode, CommonDefLibrary.PayloadVerMan.V2, sfffmsg, len1, stuffingBytes, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), (idx_indev == old_iPg ? -1 : idx_indev), idx_lv, bPauseStream,
                                5000);
                            old_iPg = idx_indev;
                        }
                        else
                        {   // not custom -> skip to Standard Params
                            state = (int)SendFIRCustom.SendStandardParams;
                            Process();
                        }
                    }
                    else
                    {   // skip to next channel
                        state = (int)SendFIRCustom.EndLoop;
                        Process();
                    }
                    break;
                case SendFIRCustom.SendCustomParams_Return:
                    // Follows the single custom message and moves on to the standard parameters of
                    // the same channel.
                    state = (int)SendFIRCustom.SendStandardParams;
                    Process();
                    break;
                case SendFIRCustom.SendCustomParams_HL:
                    if (vch[idx_ch])
                    {
                        if (param.bUseCustom == true &&
                            param.custom.taps_dec != null &&
                            param.custom.len > 0)   // use custom
                        {
                            byte[] sfffmsg = null;
                            int len1 = 0, stuffingBytes = 0;
                            int idx_indev = idx_ch / CommonDef.NUMCHDSP_MAX;
                            int idx_inch = idx_ch % CommonDef.NUMCHDSP_MAX;

                            // Example: len 100 and decf 2 give ceil(50) - 1 = 49, so nTot is 50
                            // with the dummy; if FIRPKG_LEN is 16, 50 / 16 is 3 with remainder 2,
                            // so nPkg becomes 4 (packages 0 to 3).
                            int nTap64 = ((int)Math.Ceiling((double)(param.custom.len) / (int)(param.custom.decf))) 
                                                       - 1;
                            int nTot = nTap64 + 1; // nTap64 + dummy 
                            nPkg = (int)(nTot / CommonDef.FIRPKG_LEN);
                            if ((nTot % CommonDef.FIRPKG_LEN) > 0) nPkg++;

                            // The last-package flag is true only when idx_pkg equals nPkg - 1.
                            MsgFactory.Create_SendFIRCustom_HL(device.FWRevision,
                                            device.count_msg, (tab == ApplicationTab.PH_PEAKREQ),
                                        device.GetDirectionFromTab(tab), idx_inch, idx_indev, idx_pkg, (idx_pkg == (nPkg - 1)), 
                                        param, ref sfffmsg, ref len1, ref stuffingBytes);

                            // Unlike the older path, this passes -1 for the sub-device and always
                            // RESTART; the sub-device index is handed to Create_SendFIRCustom_HL
                            // instead.
                            nucore.EnqueueMsg(device, this.opcode, CommonDefLibrary.PayloadVerMan.V4_5, sfffmsg, len1, stuffingBytes, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, idx_lv, DevicePauseStreaming.RESTART,
                                5000);
                             old_iPg = idx_indev;
                        }
                        else
                        {   // not custom -> skip to Standard Params
                            state = (int)SendFIRCustom.SendStandardParams;
                            Process();
                        }
                    }
                    else
                    {   // skip to next channel
                        state = (int)SendFIRCustom.EndLoop;
                        Process();
                    }
                    break;
                case SendFIRCustom.SendCustomParams_HL_Return:
                    // Loops back for each further package of the same channel; after the last one,
                    // idx_pkg returns to 0 so the next channel starts at package 0.
                    idx_pkg++;
                    if (idx_pkg < nPkg)
                    {
                        state = (int)SendFIRCustom.SendCustomParams_HL;
                        Process();
                    }
                    else
                    {
                        idx_pkg = 0;
                        GoToNextStep();
                    }
                    break;
                case SendFIRCustom.SendStandardParams:
                    // Clearing idx_pkg here as well means every path into the next channel starts
                    // from package 0.
                    idx_pkg = 0;    // INIT
                    // bOnlyCustom suppresses this message, so only the custom taps are sent for
                    // each channel.
                    if (vch[idx_ch] && !bOnlyCustom)
                    {
                        byte[] sfffmsg = null;
                        int len1 = 0, stuffingBytes = 0;

                        int idx_indev = idx_ch / CommonDef.NUMCHDSP_MAX;
                        int idx_inch = idx_ch % CommonDef.NUMCHDSP_MAX;

                        // Only the current channel's slot is true, so the filter message selects
                        // this one channel within its sub-device.
                        bool[] bchusefir = new bool[CommonDef.NUMCHDSP_MAX];
                        for (int j = 0; j < bchusefir.Length; j++) bchusefir[j] = false;
                        bchusefir[idx_inch] = true;

                        MsgFactory.Create_SendFIRFilter(device.Protocol, device.FWRevision, device.GetDirectionFromTab(tab), bchusefir, CommonDef.NUMCHDSP_MAX, param, ref sfffmsg, ref len1, ref stuffingBytes);
                        nucore.EnqueueMsg(device, this.opcode, CommonDefLibrary.PayloadVerMan.V2, sfffmsg, len1, stuffingBytes, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), (idx_indev == old_iPg ? -1 : idx_indev), idx_lv, DevicePauseStreaming.RESTART,
                                5000);
                        old_iPg = idx_indev;
                    }
                    else GoToNextStep();
                    break;
                case SendFIRCustom.EndLoop:
                    // Advances to the next channel; after the last one the machine leaves the
                    // loop.
                    idx_ch++;
                    if (idx_ch < vch.Length) // check all channels
                    {
                        state = (int)SendFIRCustom.SwitchProtocol;
                        Process();
                    }
                    else GoToNextStep();
                    break;
                case SendFIRCustom.EndSuccess:
                    End(ErrorLog.NO_ERROR);
                    break;
            }
        }

        public override CommonDefLibrary.ErrorLog End(CommonDefLibrary.ErrorLog err)
        {
            // base.End runs first, then the wait bar, unsaved flag and unfinalized mark are
            // handled; the return value is NO_ERROR whatever err was.
            base.End(err);
            if (retstate.opcode == 0) device.waitbar.StopWaitBar();
            if (bCopyRet) device.extHWctr.bUnsaved = true;
            device.SetUnfinalized(false);
            return ErrorLog.NO_ERROR;
        }
    }
}
