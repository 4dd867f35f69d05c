/*
 * Switches a device to another firmware image and brings it back online. Init checks the firmware
 * revision against the mode, may ask about finalizing, and runs Process, which handles one state
 * per call: read the firmware info, send the switch command, disconnect, reconnect after a 500 ms
 * timer (with bReconnect), read firmware and board info again, wait for the DSP, end. Replies come
 * back into Process in the Return states. End either sends the switch command again while the
 * state is SwicthMode, or closes the run, sets the device offline and, by how the run was started,
 * updates its keep-alive, current-device and discovery state.
 */
using System;
using System.Collections.Generic;

using System.Windows.Threading;
using System.Windows;

using CommonDefLibrary;
using Shared;

namespace veltaVik.DataManager.StateMachine
{
    public class StateMachine_SwitchFirmware : StateMachineManager
    {
        /// <summary>
        /// Options copied from Init for one run; SN is the serial number read at Init and, when it
        /// is not 0, it must match the board info read after the reconnect.
        /// </summary>
        public class InitData
        {
            public FWSwitch mode;
            public bool bUpdateFWInfo;
            public bool bReconnect;
            public bool bStreamOff;
            public bool bDoInitDevConf;
            public UInt64 SN;
        }
        /// <summary>
        /// The states in the order the switch runs them; Init starts at ReqFWInfo unless the user
        /// chose to finalize first, and End counts retries only while the state is SwicthMode.
        /// </summary>
        private enum SwicthFWState : int
        {
            SendFinalize,
            ReqFWInfo,
            ReturnFWInfo,
            SwicthMode,
            Disonnect,
            Reconnect,
            ReqAgainFWInfo,
            ReturnAgainFWInfo,
            ReqBoardInfo,
            ReturnBoardInfo,
            ReqPowerStatus,
            ReturnPowerStatus,
            EndSuccess,
            NumState
        };

        private InitData init_data;

        /// <summary>
        /// Counts the End calls made while in SwicthMode; it is reset to 0 in Init, and the sixth
        /// such call ends the run with an error instead of sending the command again.
        /// </summary>
        private int attempt;
        /// <summary>
        /// Chooses the error End reports after too many retries: true gives
        /// SOLNEREX_UI_NOT_UT3_OR_HASH2_ERROR, false gives SOLNEREX_UI_CONNECTION_FAILED_ERROR.
        /// </summary>
        private bool bConnected;
        /// <summary>
        /// Time in microseconds, taken when the board info checks pass and just before the DSP
        /// ready wait.
        /// </summary>
        private double tStart_powerstatus;
        /// <summary>
        /// Set when Init starts the wait bar, so End stops the wait bar only for runs that started
        /// it.
        /// </summary>
        private bool bStopWaitBar;
        /// <summary>
        /// Created in the Disonnect step; its tick stops it, drops it and moves the state on.
        /// </summary>
        protected DispatcherTimer timer_restart;
        public StateMachine_SwitchFirmware(NUCoreApp obj, DeviceParams dev, uint _opcode)
            : base(obj, dev, _opcode)
        {
            init_data = new InitData();
            attempt = 0;
            tStart_powerstatus = 0;
            bConnected = false;

            timer_restart = null;
        }
        /// <summary>
        /// Returns SOLNEREX_NOERROR without starting anything for devices with an inconsistent
        /// gender or when the mock is loaded. It returns an error after showing a message when the
        /// firmware is too old for the requested mode, and it also returns an error when the
        /// finalize question is cancelled.
        /// </summary>
        public ErrorLog Init(FWSwitch mode, bool bUpdateFWInfo, bool bReconnect, bool bStreamOff, bool bDoInitDevConf, bool bFromRMA, Window hWnd, StateMachineReturnState _state)
        {
            if (device.Gender == DeviceGender.GENDER_INCONSISTENT_ALL_INPUTS) return ErrorLog.SOLNEREX_NOERROR;
            else if (device.Gender == DeviceGender.GENDER_INCONSISTENT_HAS_MORE_NUMMODIN) return ErrorLog.SOLNEREX_NOERROR;
            else if (nucore.mock.IsLoaded) return ErrorLog.SOLNEREX_NOERROR;

            ref_hWnd = hWnd;
            if (mode == FWSwitch.MODE_HASH2 && device.FWRevision < CommonDef.GetFWRevChange(RevChange.RESTARTDEVICE))
            {
                nucore.ShowMessageBox(ref_hWnd, MessageBoxType.Information, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.eFW_FWSW_HASH2_NOT_SUP));
                return ErrorLog.SOLNEREX_UI_SWICHTFW_TO_MODE2_WRONG_FWREV_ERROR;
            }
            if ((mode == FWSwitch.MODE_MULTIFW_PRIMARY || mode == FWSwitch.MODE_MULTIFW_BACKUP || mode == FWSwitch.MODE_MULTIFW_SWITCH)
                && device.FWRevision < CommonDef.GetFWRevChange(RevChange.MULTIFW)) 
            {
                nucore.ShowMessageBox(ref_hWnd, MessageBoxType.Information, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.eFW_FWSW_HASH2_NOT_SUP));
                return ErrorLog.SOLNEREX_UI_SWICHTFW_TO_MODE2_WRONG_FWREV_ERROR;
            }

            Init(146000);
            retstate = _state;

            init_data = new InitData();
            init_data.mode = mode;
            init_data.bUpdateFWInfo = bUpdateFWInfo;
            init_data.bReconnect = bReconnect;
            init_data.bStreamOff = bStreamOff;
            init_data.bDoInitDevConf = bDoInitDevConf;
            // The serial number is kept so that ReturnBoardInfo can check that the reconnected
            // device is the same one.
            init_data.SN = device.SN;

            attempt = 0;
            bConnected = false;

            bool bForce = false;
            // The finalize question is asked only for an unfinalized, online device whose lock
            // features have finalizeDSP 0, and only while the production test UI is hidden. Yes
            // keeps the state from being set to ReqFWInfo, No switches without finalizing, and any
            // other answer aborts the run.
            if (!device.IsFinalized && !nucore.MainWin.ManProdTestUI_IsVisible)
            {
                if (device.GetLockFuncts().features.finalizeDSP == 0
                    && device.IsOnline)
                {
                    MessageBoxResult res = MessageBoxResult.Cancel;
                    res = nucore.ShowMessageBox(ref_hWnd, MessageBoxType.Information, MessageBoxButton.YesNoCancel, nucore.lang.GetMsg(MsgID.eFW_FINALIZE_Q));
                    if (res == MessageBoxResult.Yes)
                    {
                        bForce = true;
                    }
                    else if (res == MessageBoxResult.No)
                    {
                        //nop
                    }
                    else return ErrorLog.SOLNEREX_UI_SWICHTFW_TO_MODE2_WRONG_FWREV_ERROR;
                }
            }

            // Only runs with a return opcode of 0 start the wait bar here, and bStopWaitBar lets
            // End stop it.
            if (retstate.opcode == 0)
            {
                device.waitbar.StartWaitBar();
                bStopWaitBar = true;
            }

            if (!bForce) state = (int)SwicthFWState.ReqFWInfo;
            nucore.MainWin.CloseAllChild(device, bFromRMA);
            // Process runs the first step at once; the later steps run when replies, the timer or
            // End call Process again.
            Process(null, 0);
            return ErrorLog.SOLNEREX_NOERROR;
        }
        #region Public Methods
        /// <summary>
        /// Runs the step named by state. Req steps build a message and enqueue it, Return steps
        /// read the reply in rcvd and len and pick the next step, and every path that finishes the
        /// run goes through End.
        /// </summary>
        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((SwicthFWState)state)
            {
                case SwicthFWState.SendFinalize:
                    {
                        // Starts the finalize machine for the device, passing this machine's
                        // opcode and ref_hWnd.
                        device.StateMachine_Finalize_Init(false, false, false, false, ref_hWnd, opcode, 1, device);
                    }
                    break;
                case SwicthFWState.ReqFWInfo:
                    {
                        byte[] buf_in = null;
                        int pos_in = 0, len_in = 0;
                        // The firmware info request goes to the broadcast address and keeps
                        // streaming; its reply is read in ReturnFWInfo.
                        MsgFactory.Create_GetDeviceFWInfo(ref buf_in, ref pos_in, ref len_in);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.PAYLOADVER_DEFAULT, buf_in, pos_in, len_in,
                            CommonDef.DEV_BROADCAST_ADDRESS,
                            new AsyncModeMan(false, device.devinfo.async.bMultiPkg),
                            -1, -1, DevicePauseStreaming.KEEP_STREAMING, 10*1000);  //10sec timeout
                    }
                    break;
                case SwicthFWState.ReturnFWInfo:
                    {
                        FirmwareInfo chkfw = new FirmwareInfo();
                        // The reply is parsed into a local copy, so the device's own firmware info
                        // is left unchanged before the switch.
                        MsgParser.Parse_GetDeviceFWInfo(rcvd, len, ref chkfw);
                        // The run ends at once with no error and no switch when MODE_MAIN meets a
                        // backup firmware, MODE_BACKUP meets a non-backup one,
                        // MODE_MULTIFW_PRIMARY meets fw_current 0, or MODE_MULTIFW_BACKUP meets
                        // fw_current 1.
                        if (init_data.mode == FWSwitch.MODE_MAIN && chkfw.type == FWType.FW_BACKUP)
                        {
                            End(ErrorLog.SOLNEREX_NOERROR);
                        }
                        else if (init_data.mode == FWSwitch.MODE_BACKUP && chkfw.type != FWType.FW_BACKUP)
                        {
                            End(ErrorLog.SOLNEREX_NOERROR);
                        }
                        else if (init_data.mode == FWSwitch.MODE_MULTIFW_PRIMARY && chkfw.multifw.fw_current == 0)
                        {
                            End(ErrorLog.SOLNEREX_NOERROR);
                        }
                        else if (init_data.mode == FWSwitch.MODE_MULTIFW_BACKUP && chkfw.multifw.fw_current == 1)
                        {
                            End(ErrorLog.SOLNEREX_NOERROR);
                        }
                        else
                        {
                            // Keep-alive is turned off for the switch and the reboot; End turns it
                            // on again unless the return opcode is SYNCUIINITCONFIG.
                            device.DisableKeepAlive(true, opcode);
                            GoToNextStep();
                        }
                    }
                    break;
                case SwicthFWState.SwicthMode:
                    {
                        byte[] buf_in = null;
                        int pos_in = 0, len_in = 0;
                        // The switch command carries the protocol, the firmware revision, the mode
                        // and bStreamOff; when End is called while the state is still SwicthMode,
                        // the command is sent again.
                        MsgFactory.Create_SendSwitchFWMode(device.Protocol, device.FWRevision, init_data.mode, 0, init_data.bStreamOff, ref buf_in, ref pos_in, ref len_in);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.PAYLOADVER_DEFAULT, buf_in, pos_in, len_in,
                            CommonDef.DEV_BROADCAST_ADDRESS,
                            new AsyncModeMan(false, device.devinfo.async.bMultiPkg),
                            -1, -1, DevicePauseStreaming.KEEP_STREAMING, 5 * 1000 /*expecting reboot within a few seconds*/);
                    }
                    break;
                case SwicthFWState.Disonnect:
                    {
                        // Without bReconnect the run ends here, before any disconnect.
                        if (init_data.bReconnect)
                        {
                            device.DevMsg_Disconnect(false, false);
                            timer_restart = new DispatcherTimer();
                            // This 500 ms wait is what separates the disconnect from the reconnect
                            // that TimerRestart_Tick starts.
                            timer_restart.Interval = new TimeSpan(0, 0, 0, 0, 500);  // make sure its a little.
                            timer_restart.Tick += new EventHandler(TimerRestart_Tick);
                            timer_restart.Start();
                        }
                        else
                        {
                            End(ErrorLog.SOLNEREX_NOERROR);
                        }
                    }
                    break;
                case SwicthFWState.Reconnect:
                    {
                        // Reconnects with the serial number, address, port and name stored before
                        // the switch, passing CONNECTSOCKET_MAXATTEMPT.
                        nucore.DevMsg_ConnectDevice(device.SN, device.devinfo.comm_info.Address, device.devinfo.comm_info.port, device.devinfo.Name,      
                            CommonDef.CONNECTSOCKET_MAXATTEMPT, device, opcode, false, true, true);
                    }
                    break;
                case SwicthFWState.ReqAgainFWInfo:
                    {
                        byte[] buf_in = null;
                        int pos_in = 0, len_in = 0;
                        // The firmware info is read again after the reconnect to see which image
                        // is now running.
                        MsgFactory.Create_GetDeviceFWInfo(ref buf_in, ref pos_in, ref len_in);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.PAYLOADVER_DEFAULT, buf_in, pos_in, len_in,
                            CommonDef.DEV_BROADCAST_ADDRESS,
                            new AsyncModeMan(false, device.devinfo.async.bMultiPkg),
                            -1, -1, DevicePauseStreaming.KEEP_STREAMING, 10 * 1000);   //10sec timeout
                    }
                    break;
                case SwicthFWState.ReturnAgainFWInfo:
                    {
                        FirmwareInfo chkfw = new FirmwareInfo();
                        // With bUpdateFWInfo, the reply replaces the device's firmware info and
                        // everything sized from it is allocated again; without it, the reply goes
                        // to a local copy and only available_HLProtocol is taken over.
                        if (init_data.bUpdateFWInfo)
                        {
                            MsgParser.Parse_GetDeviceFWInfo(rcvd, len, ref device.devinfo.fwInfo);
                            // Pin counts of 0 are filled from the board's hardware input and
                            // output counts.
                            if (device.NumPinIn == 0) device.devinfo.fwInfo.num_pinin = device.devinfo.boardInfo.num_HW_in;
                            if (device.NumPinOut == 0) device.devinfo.fwInfo.num_pinout = device.devinfo.boardInfo.num_HW_out;
                            chkfw.Copy(device.devinfo.fwInfo);
                            if (chkfw.IsDMAT32) device.devinfo.SetDeviceLogo();
                            device.InitAlloc_NUMCHSW_MAX_Depending();
                            device.devinfo.fwInfo.InitAllocVect();
                            device.InitAllocPresetInfo();
                            if (init_data.mode != FWSwitch.MODE_MAIN) device.CreateBlockList(device.FWType, false);
                        }
                        else
                        {
                            MsgParser.Parse_GetDeviceFWInfo(rcvd, len, ref chkfw);
                            device.devinfo.fwInfo.available_HLProtocol = chkfw.available_HLProtocol;
                        }
                        bool bchk1 = false;
                        // MODE_MAIN expects a backup firmware at this point and every other mode
                        // expects a non-backup one. For example, MODE_BACKUP with a reported
                        // FW_BACKUP gives bchk1 false and bchk2 true, so the check fails.
                        if (init_data.mode == FWSwitch.MODE_MAIN) bchk1 = true;
                        bool bchk2 = false;
                        if (chkfw.type == FWType.FW_BACKUP) bchk2 = true;
                        if (bchk2 == bchk1)
                        {
                            GoToNextStep();
                        }
                        else
                        {
                            // Setting the state back to SwicthMode makes End count an attempt and
                            // send the switch command again; End then either retries or replaces
                            // this error with its own.
                            state = (int)SwicthFWState.SwicthMode;
                            End(ErrorLog.SOLNEREX_UI_NOT_UT3_OR_HASH2_ERROR);
                        }
                    }
                    break;
                case SwicthFWState.ReqBoardInfo:
                    {
                        byte[] buf_in = null;
                        int pos_in = 0, len_in = 0;
                        // The board info request carries the firmware and software revisions, the
                        // manufacturer ID and an NTP time stamp.
                        MsgFactory.Create_GetDeviceBoardInfo(device.FWRevision, nucore.SWRevision, nucore.man.ID, NativeUtility.GetNTPTimeStamp_Wrapper(), ref buf_in, ref pos_in, ref len_in);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.PAYLOADVER_DEFAULT, buf_in, pos_in, len_in,
                            CommonDef.DEV_BROADCAST_ADDRESS,
                            new AsyncModeMan(false, device.devinfo.async.bMultiPkg),
                            -1, -1, DevicePauseStreaming.KEEP_STREAMING, 10 * 1000);    //10sec timeout
                    }
                    break;
                case SwicthFWState.ReturnBoardInfo:
                    {
                        // This step parses no reply itself; it works on device.devinfo.boardInfo
                        // as it stands and marks the board info as done.
                        device.devinfo.bBoardInfoDone = true;
                        if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.FRAMESIZE))
                        {
                            if (device.devinfo.boardInfo.clock == 2) device.devinfo.fwInfo.availableSR[1] = true;
                        }
                        if (device.NumPinIn == 0) device.devinfo.fwInfo.num_pinin = device.devinfo.boardInfo.num_HW_in;
                        if (device.NumPinOut == 0) device.devinfo.fwInfo.num_pinout = device.devinfo.boardInfo.num_HW_out;
                        // When IsDeviceIDCompatible rejects the board's manufacturer ID, the run
                        // ends with SOLNEREX_UI_MFG_ID_ERROR before the serial number is checked.
                        bool bchk = Utility.IsDeviceIDCompatible(device.FWType,
                                device.devinfo.boardInfo.manufacturer_id, nucore.man.ID, false);
                        if (!bchk) End(ErrorLog.SOLNEREX_UI_MFG_ID_ERROR);
                        else
                        {
                            // An SN of 0 skips this check; otherwise a different board serial ends
                            // the run, and the break leaves the switch so no power status step
                            // follows.
                            if (init_data.SN != 0)
                            {
                                if (init_data.SN != device.devinfo.boardInfo.SN)
                                {
                                    End(ErrorLog.SOLNEREX_UI_WRONG_SERIAL_NUMBER);
                                    break;
                                }
                            }
                            tStart_powerstatus = NativeUtility.GetMicroSec_Wrapper();
                            GoToNextStep();
                        }
                    }
                    break;
                case SwicthFWState.ReqPowerStatus:
                    {
                        // The DSP ready wait runs as a separate machine; it is given
                        // ReturnPowerStatus as the state to come back to, with 8000 as its first
                        // argument.
                        device.StateMachine_WaitForDSPReady_Init(8000, opcode, (int)SwicthFWState.ReturnPowerStatus, null);
                    }
                    break;
                case SwicthFWState.ReturnPowerStatus:
                    {
                        GoToNextStep();
                    }
                    break;
                case SwicthFWState.EndSuccess:
                    {
                        End(ErrorLog.SOLNEREX_NOERROR);
                    }
                    break;
            }
        }
        /// <summary>
        /// Decides between retrying and finishing. In SwicthMode it sends the switch command again
        /// up to five times; past that, or in any other state, it passes err to the base End and
        /// then updates the device according to how the run was started. It always returns
        /// SOLNEREX_NOERROR, and the result travels in err.
        /// </summary>
        public override ErrorLog End(ErrorLog err)
        {
            bool bRestart = false;
            if (state == (int)SwicthFWState.SwicthMode)
            {
                // Worked count: attempt goes from 1 to 5 with a resend each time, and the sixth
                // call (6 > 5) ends the run with the error that bConnected chooses.
                int max = 5;
                attempt++;
                if (attempt > max)
                {
                    if (bConnected) err = ErrorLog.SOLNEREX_UI_NOT_UT3_OR_HASH2_ERROR;
                    else err = ErrorLog.SOLNEREX_UI_CONNECTION_FAILED_ERROR;
                }
                else
                {
                    bRestart = true;
                }
            }

            if (bRestart)
            {
                // The state is still SwicthMode, so Process sends the switch command again and
                // base.End is not called.
                Process();
            }
            else
            {
                base.End(err);
                // Runs started for SYNCUIINITCONFIG only set the device offline and clear its
                // state; keep-alive, the device config and the discovery list are left alone.
                if (retstate.opcode == (uint)StateMachineFunctions.SYNCUIINITCONFIG)
                {
                    device.DevMsg_SetOffline();
                    // && binds tighter than ||, so a device in standby has its gender and
                    // inconsistent state reset whatever its gender is.
                    if (device.Gender == DeviceGender.GENDER_INCONSISTENT_HAS_MORE_NUMMODIN && device.Inconsistent == InconsistentState.INCONSISTENT_MULTIMODIN_DEVSTATEINTEGRITY_ERROR
                        || device.IsInStandBy == true)
                    {
                        device.devinfo.Gender = DeviceGender.GENDER_UNKNOWN;
                        device.devinfo.Inconsistent = InconsistentState.INCONSISTENT_NOERROR;
                    }
                    nucore.FindConflictInDevice(device.devinfo);
                    if (init_data.mode == FWSwitch.MODE_MAIN)
                    {
                        if (device.IsCurrent) nucore.SetCurrentDevice(null, true);
                    }
                }
                else
                {
                    device.DisableKeepAlive(false, opcode);
                    device.DevMsg_SetOffline();
                    if (device.Gender == DeviceGender.GENDER_INCONSISTENT_HAS_MORE_NUMMODIN && device.Inconsistent == InconsistentState.INCONSISTENT_MULTIMODIN_DEVSTATEINTEGRITY_ERROR
                        || device.IsInStandBy == true)
                    {
                        device.devinfo.Gender = DeviceGender.GENDER_UNKNOWN;
                        device.devinfo.Inconsistent = InconsistentState.INCONSISTENT_NOERROR;
                    }
                    nucore.FindConflictInDevice(device.devinfo);
                    if (init_data.mode == FWSwitch.MODE_MAIN)
                    {
                        if (device.IsCurrent) nucore.SetCurrentDevice(null, true);
                    }
                    else
                    {
                        // For modes other than MODE_MAIN with bDoInitDevConf set, the device
                        // config is set up again and the device waits for its first sync; it is
                        // made current only when it is selectable.
                        if (init_data.bDoInitDevConf)
                        {
                            device.DevMsg_InitAsyncMessage();
                            nucore.InitDevicesConfig(device.ID);
                            device.devinfo.bWaitFirstSync = true;
                            if (device.IsCurrent) nucore.SetCurrentDevice(null, false);
                            if (device.IsSelectable) nucore.SetCurrentDevice(device, true);
                        }
                    }
                    // The device leaves the discovery serial list; once that list is empty and no
                    // caller waits on this run, the discovery list is refreshed.
                    nucore.DiscoveryParams_SNList.Remove(device.SN);
                    if (nucore.DiscoveryParams_SNList.Count == 0 && retstate.opcode == 0)
                    {
                        nucore.DiscoveryDevice_UpdateList();
                    }
                }
                // The wait bar is stopped only when Init started it.
                if (bStopWaitBar) device.waitbar.StopWaitBar();
            }
            return ErrorLog.SOLNEREX_NOERROR;
        }
        #endregion

        /// <summary>
        /// The timer is stopped and dropped first so that it fires once; the next step depends on
        /// the state the machine is in when it fires.
        /// </summary>
        private void TimerRestart_Tick(object sender, EventArgs e)
        {
            timer_restart.Stop();
            timer_restart = null;

            if (state == (int)SwicthFWState.Disonnect)
            {
                state = (int)SwicthFWState.Reconnect;
                Process(null, 0);
            }
            else if (state == (int)SwicthFWState.ReqPowerStatus)
            {
                state = (int)SwicthFWState.EndSuccess;
                Process(null, 0);
            }
            else
            {
                // Any other state at tick time ends the run with SOLNEREX_UI_INVALID_STATE.
                End(ErrorLog.SOLNEREX_UI_INVALID_STATE);
            }
        }
    }
}
