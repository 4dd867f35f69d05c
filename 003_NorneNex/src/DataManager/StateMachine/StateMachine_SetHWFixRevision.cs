/*
 * Writes a new hardware fix revision to a device. The device is switched to its bootloader,
 * advanced board info page PAGE_2 is rewritten from the device's own copy, and the device may be
 * switched back to target firmware. Init stores the revision in device.devinfo first, checks
 * preconditions, disables keep-alive and starts Process. Both firmware switches go through
 * device.StateMachine_SwitchFirmware_Init with this machine's opcode. End clears the production
 * test notification and refreshes the GUI.
 */
using CommonDefLibrary;
using NUCoreCommunication;
using Shared;
using System.Linq;
using System.Windows;

namespace veltaVik.DataManager.StateMachine
{
    /// <summary>
    /// Steps of the revision change; ReqAdvPage1 and SetAdvPage1 refer to
    /// AdvancedBoardInfoEnums.PAGE_2.
    /// </summary>
    enum SetHWFixRevision
    {
        SwitchBootloader,
        ReqAdvPage1,
        SetAdvPage1,
        SwitchTarget,
        EndSuccess,
        NumState
    }

    class StateMachine_SetHWFixRevision : StateMachineManager
    {
        /// <summary>
        /// Set by Init; bReconnect and switchToTarget decide whether SwitchTarget runs.
        /// </summary>
        bool bRestartKeepAlive, bReconnect, switchToTarget;

        public StateMachine_SetHWFixRevision(NUCoreApp obj, DeviceParams dev, uint _opcode)
            : base(obj, dev, _opcode)
        {    }
        #region INIT
        /// <summary>
        /// HWFix_Revision is written before any check, so it changes even for autonomous devices,
        /// admin devices, mock mode or a failed finalize check. The only error returned is
        /// FINALIZE_DSP, for a non-admin device started with retstate.opcode 0 whose targets fail
        /// CheckforFinalizeDSP. In that case there is no wait bar, no keep-alive change and no
        /// Process.
        /// </summary>
        public ErrorLog Init(uint? new_val, bool _bReconnect, bool _switchToTarget, Window hWnd, StateMachineReturnState _state)
        {
            // First assume it worked, if we don't have any problems later set this value
            if (new_val != null)
                device.devinfo.boardInfo.HWFix_Revision = (int)new_val;
            // Not relevant for autonomous device
            if (device.Gender == DeviceGender.autonomous)  
                return ErrorLog.NO_ERROR_TO_LOG;
            // initialize stuff 

            Init(180000);
            bReconnect = _bReconnect;
            switchToTarget = _switchToTarget;
            retstate = _state;
            bRestartKeepAlive = false;
            ref_hWnd = hWnd;
            ErrorLog ret = ErrorLog.NO_ERROR_TO_LOG;
            // in case that we initiated from SP2, we should check state
            if (device.IsAdminDevice == false && retstate.opcode == 0 && ret == ErrorLog.NO_ERROR_TO_LOG)
            {
                // verify if all targets are final revisions
                if (nucore.CheckforFinalizeDSP(device) == false)
                {
                    ret = (ErrorLog)ERR_CODE.FINALIZE_DSP;
                }
            }               
            // diable keep alive
            if (ret == ErrorLog.NO_ERROR_TO_LOG)
            {
                device.waitbar.StartWaitBar();                
                // Keep-alive is disabled before either branch, including the immediate End for
                // admin devices and mock mode.
                bRestartKeepAlive = device.DisableKeepAlive(true, opcode);
                // should end here, if I'm configuration device or if nucore is in mock mode (use for simulation)
                if (device.IsAdminDevice || nucore.mock.IsLoaded)
                    End(ErrorLog.NO_ERROR_TO_LOG);
                else
                {
                    // The notification set to true here is cleared in End.
                    nucore.MainWin.ManProdTestUI_NotifySetHWFix(device.SN, true);
                    // kick off state machine
                    Process();
                }                
            }               
            return ret;
        }
        #endregion
        #region PROCESS
        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((SetHWFixRevision)state)
            {
                case SetHWFixRevision.SwitchBootloader:
                    // Starts the bootloader switch as a separate state machine, passing this
                    // machine's opcode.
                    device.StateMachine_SwitchFirmware_Init(FWSwitch.TO_BOOTLOADER, ref_hWnd, true, true, false, true, true, opcode, 1);
                    break;
                case SetHWFixRevision.ReqAdvPage1:
                    // Below PREMIC_LIB the page is neither read nor rewritten.
                    if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.PREMIC_LIB))
                    {
                        byte[] payload = null;
                        int payload_len = 0;
                        int payload_max = 0;
                        MsgFactory.Create_GetDeviceAdvancedBoardInfo((byte)AdvancedBoardInfoEnums.PAGE_2, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetHWFixRevision.SetAdvPage1:
                    if (rcvd != null && len != 0)
                    {
                        byte[] payload = null;
                        int payload_len = 0;
                        int payload_max = 0;
                        // The write combines the page just read in rcvd with device.devinfo, which
                        // holds the HWFix_Revision assigned in Init.
                        MsgFactory.Create_SetDeviceAdvancedBoardInfo(device.Protocol, (uint)nucore.SWRevision, device.devinfo, rcvd, (byte)AdvancedBoardInfoEnums.PAGE_2, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_MANDATORY_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetHWFixRevision.SwitchTarget:
                    // Switches back when the caller asked for the target or for a reconnect;
                    // bReconnect fills two arguments of the switch.
                    if (switchToTarget || bReconnect)
                        device.StateMachine_SwitchFirmware_Init(FWSwitch.TO_TARGET, ref_hWnd, bReconnect, bReconnect, false, true, true, opcode, 4);
                    else
                        GoToNextStep();
                    break;
                case SetHWFixRevision.EndSuccess:
                    End(ErrorLog.NO_ERROR_TO_LOG);
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region END
        /// <summary>
        /// Runs on both success and error and returns NO_ERROR_TO_LOG either way.
        /// </summary>
        public override ErrorLog End(ErrorLog err)
        {
            base.End(err);
            // TO UPDATE GUI
            nucore.MainWin.ManProdTestUI_NotifySetHWFix(device.SN,false);
            nucore.MainWin.UpdateGUI_onHWFixRevisionChanged();
            return ErrorLog.NO_ERROR_TO_LOG;
        }
        #endregion
    }
}
