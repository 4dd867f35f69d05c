/*
 * Runs one manufacturing test on a device; SwitchTest picks it by ManTestType: finalize only, an
 * LED test, a standby and reconnect test, or a firmware update followed by a configuration import.
 * Many steps enqueue a message or start a device state machine with this opcode and the state to
 * resume at, then return without moving on. The LED and standby paths end on their own, while the
 * update and finalize-only paths both end through Finalize_Init. One DispatcherTimer serves both
 * the LED and standby waits. End reports the result to the main window, and while in
 * Standby_Connect it turns an end into another reconnect attempt.
 */
using System;
using System.Windows;
using Shared;
using CommonDefLibrary;
using NUCoreCommunication;

namespace veltaVik.DataManager.StateMachine
{
    internal class StateMachine_ManProductTest : StateMachineManager
    {
        private enum ManProductTest
        {
            SwitchTest,

            LED_Init,
            LED_Wait,
            LED_End,

            Finalize_Init,
            Finalzie_End,

            Standby_Init,
            Standby_Disconnect,
            Standby_WaitTarget,
            Standby_Connect,
            Standby_End,

            Update_Init,
            Update_SendAmpliConf,
            Update_UpdateFW,
            Update_UpdateFW_End,
            Update_SwitchToTarget,
            Update_ImportDevConf,
            Update_ReqPowerStatus,
            Update_SyncDev,
            Update_SendAllParams,
            Update_End,

            EndSuccess,

            NumState
        }

        // input vars
        private ManTestType test_type;

        // vars
        private Byte[] ip;
        /// <summary>
        /// Created once in the constructor and reused: LED_Wait and Standby_WaitTarget set its
        /// interval and start it, and Timer_Tick stops it before moving on, so each start gives one
        /// tick.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer_wait;
        /// <summary>
        /// Milliseconds to wait before reconnecting: 5000 for the first attempt, set in
        /// Standby_Init, then 1000 for each retry, set in End.
        /// </summary>
        private int standby_resume_time;
        private int STANDBY_RESUME_TIME_FIRST = 5000;
        private int STANDBY_RESUME_TIME_NEXT = 1000;
        /// <summary>
        /// Passed in the LED message and also used as the LED_Wait interval, so both use the same
        /// 3000 ms.
        /// </summary>
        private int LED_WAITBLINK_TIME = 3000;

        private ManProdTest_FileInfo file_info;

        private WaitingParamsInterface waitbar;
        private UpdateFWFunctionFlagInterface updfw_flag;
        
        public StateMachine_ManProductTest(NUCoreApp obj, DeviceParams dev, UInt32 _opcode)
            : base(obj, dev, _opcode)
        {
            test_type = default(ManTestType);

            //TIMERs - dialog
            timer_wait = new System.Windows.Threading.DispatcherTimer();
            timer_wait.Tick += new EventHandler(Timer_Tick);
            timer_wait.IsEnabled = false;

            ip = new Byte[4];
        }

        public ErrorLog Init(ManTestType _type, ManProdTest_FileInfo _file_info, WaitingParamsInterface _waitbar, Window hWnd, StateMachineReturnState _state)
        {
            ErrorLog err = ErrorLog.NO_ERROR;

            if (device.Gender == DeviceGender.WAITINGFORID)
                return err;

            if (device.Gender == DeviceGender.AUTODISCOVERY_TLR)
                return err;

            Init(44000);

            ref_hWnd    = hWnd;
            retstate    = _state;
            test_type   = _type;
            file_info   = _file_info;
            waitbar     = _waitbar;

            updfw_flag = null;

            // Keep-alive stays off for the whole test and is turned back on in End.
            device.DisableKeepAlive(true, opcode);

            Process();

            return err;
        }

        public override void Process(Byte[] rcvd = null, int len = 0)
        {
            ManProductTest currState = (ManProductTest)state;

            switch (currState)
            {
                #region

                case ManProductTest.SwitchTest:
                    idx_pg = 0;
                    idx_ch = 0;
                    // Each known test type jumps to its first state and runs it at once; any other
                    // value ends with E_PARAMETRI.
                    if (test_type == ManTestType.SWITCH_ONLY)
                    {
                        state = (int)ManProductTest.Finalize_Init;
                        Process();
                    }
                    else if (test_type == ManTestType.SWITCH_led)
                    {
                        state = (int)ManProductTest.LED_Init;
                        Process();
                    }
                    else if (test_type == ManTestType.SWITCH_sleep)
                    {
                        state = (int)ManProductTest.Standby_Init;
                        Process();
                    }
                    else if (test_type == ManTestType.SWITCH_update)
                    {
                        state = (int)ManProductTest.Update_Init;
                        Process();
                    }
                    else
                        End(ErrorLog.E_PARAMETRI);
                    break;

                case ManProductTest.LED_Init:
                    // Firmware below the SOLNEREX_MANTEST_LED revision gets a warning and ends
                    // with E_PARAMETRI.
                    if ((uint)device.FWRevision >= CommonDef.GetFWRevChange(RevChange.SOLNEREX_MANTEST_LED))
                    {
                        Byte[] temp = null; int tlen = 0; int maxsize = 0;
                        MsgFactory.Create_StartLEDwGPIOTest(LED_WAITBLINK_TIME, ref temp, ref tlen, ref maxsize);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, temp, tlen, maxsize, device.ID, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_OFF, 30000);
                    }
                    else
                    {
                        nucore.ShowMessageBox(ref_hWnd, MessageBoxType.Warning, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.MSGBOX_SOLNEREX_MANTEST_NOTSUPPORT));
                        End(ErrorLog.E_PARAMETRI);
                    }
                    break;

                case ManProductTest.LED_Wait:
                    timer_wait.Interval = new TimeSpan(0, 0, 0, 0, LED_WAITBLINK_TIME);
                    timer_wait.Start();
                    break;

                case ManProductTest.LED_End:
                    End();
                    break;

                case ManProductTest.Finalize_Init:
                    device.StateMachine_Finalize_Init(false, false, false, false, ref_hWnd, opcode, (int)ManProductTest.Finalzie_End);
                    break;

                case ManProductTest.Finalzie_End:
                    End();
                    break;

                case ManProductTest.Standby_Init:
                    // Same gate as the LED test, using the standby revision.
                    if ((uint)device.FWRevision >= CommonDef.GetFWRevChange(RevChange.SOLNEREX_MANTEST_STANDBY))
                    {
                        device.DisableKeepAlive(true, opcode);

                        // Each standby run starts with the 5000 ms wait; the 4-byte address is
                        // copied next so Standby_Connect can reconnect to it after the disconnect.
                        standby_resume_time = STANDBY_RESUME_TIME_FIRST; //init

                        // save IP
                        Array.Copy(device.devinfo.comm_info.Address, ip, 4);

                        // standby
                        Byte[] temp = null; int tlen = 0; int maxsize = 0;
                        MsgFactory.Create_StartAutoPowerOn(true, false, ref temp, ref tlen, ref maxsize);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, temp, tlen, maxsize, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_OFF, 5000);
                    }
                    else
                    {
                        nucore.ShowMessageBox(ref_hWnd, MessageBoxType.Warning, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.MSGBOX_SOLNEREX_MANTEST_NOTSUPPORT));
                        End(ErrorLog.E_PARAMETRI);
                    }
                    break;

                case ManProductTest.Standby_Disconnect:
                    // Moves on right after the disconnect call, without waiting for a reply.
                    device.DevMsg_Disconnect(false, false);
                    GoToNextStep();
                    break;

                case ManProductTest.Standby_WaitTarget:
                    timer_wait.Interval = new TimeSpan(0, 0, 0, 0, standby_resume_time);
                    timer_wait.Start();
                    break;

                case ManProductTest.Standby_Connect:
                    // Connects to the saved address on the default port; if End is called while
                    // still in this state, it schedules another attempt instead of finishing.
                    nucore.DevMsg_ConnectDevice(0, ip, CommonDef.DEFAULT_DEVPORT_COMM, device.devinfo.Name, 1, device, opcode, false, false, true);
                    break;

                case ManProductTest.Standby_End:
                    device.DisableKeepAlive(false, opcode);
                    End();
                    break;

                case ManProductTest.Update_Init:
                    // Without a firmware file the ampli config, the firmware update and the
                    // firmware switch are skipped, and the run goes straight to the configuration
                    // import.
                    if (file_info.path_fw == string.Empty)
                    {
                        state = (int)ManProductTest.Update_ImportDevConf;
                        Process();
                    }
                    else
                        GoToNextStep();
                    break;

                case ManProductTest.Update_SendAmpliConf:
                    Shared.SOLNEREXModel model_dev = device.SetSOLNEREXModel();
                    // Ampli config is rewritten only when the file names a model that differs from
                    // the one the device reports; that machine resumes at Update_UpdateFW.
                    if (file_info.model != Shared.SOLNEREXModel.SLA_none && file_info.model != model_dev)
                    {
                        Shared.AmpliConfigInfo[] new_conf_ampli = null;
                        device.InitSOLNEREXAmpliModel(file_info.model, ref new_conf_ampli);
                        device.StateMachine_SetAmpliConfig_Init(new_conf_ampli, ref_hWnd, opcode, (int)ManProductTest.Update_UpdateFW, device);
                    }
                    else
                        GoToNextStep();
                    break;

                case ManProductTest.Update_UpdateFW:
                    updfw_flag = new UpdateFWFunctionFlagInterface();
                    updfw_flag.bShowWaitBar = true;
                    updfw_flag.bManualReset = false;
                    updfw_flag.bRestorOnTarget = true;
                    updfw_flag.bReconnect = true;
                    updfw_flag.bFromAutoInit = false;
                    updfw_flag.bRemoveDevice = false;
                    updfw_flag.bShowWarning = false;
                    updfw_flag.man_info = null;
                    updfw_flag.CheckHWFix = UpdateFW_CheckHWFixEnum.CHECKHWFIX_MPDSP_QUEST;
                    // A change of firmware type stops the update unless the manufacturing admin
                    // mode is on.
                    updfw_flag.bExit_ifChangeFWType = !nucore.admin.IsManAdminON;
                    updfw_flag.hWaitBar = waitbar;
                    // With no model in the file, the device's own model is the reference and the
                    // plain type rule applies; otherwise the file's model is used with the HW sync
                    // rule.
                    if(file_info.model == Shared.SOLNEREXModel.SLA_none)
                    {
                        updfw_flag.bOnlyUpgrade = UpdateFW_UpgradeRuleEnum.UPGRADE_DOWNGRADE_FWTYPE;
                        updfw_flag.model_ref = device.SetSOLNEREXModel();
                    }
                    else
                    {
                        updfw_flag.bOnlyUpgrade = UpdateFW_UpgradeRuleEnum.UPGRADE_DOWNGRADE_FWTYPE_WITH_HWSYNCTO;
                        updfw_flag.model_ref = file_info.model;
                    }
                    // NO_ERROR leaves the update running, to resume at Update_UpdateFW_End;
                    // E_OBJ_OPTION_OK moves on here, and any other code ends the test with that
                    // code.
                    ErrorLog retVal = device.StateMachine_UpdateFirmware_Init(updfw_flag, file_info.path_fw, null, opcode, (int)ManProductTest.Update_UpdateFW_End, device);
                    if (retVal == ErrorLog.E_OBJ_OPTION_OK) // se e' gia' aggiornato ed ho quindi ritornato ok non arriva la notifica di fine aggiornamento!
                        GoToNextStep();
                    else if (retVal != ErrorLog.NO_ERROR)
                        End(retVal);
                    break;

                case ManProductTest.Update_UpdateFW_End:
                    // The end of the manual test is logged on the HEDDFW server only in
                    // manufacturing admin mode, with a configuration file set and the server check
                    // passed; the log carries the serial string, MANUALTEST_END and an empty note.
                    if (nucore.admin.IsManAdminON && file_info.path_conf != string.Empty)
                    {
                        App app = (Application.Current as App);
                        bool bdbserver = app.nucore.CheckServerConnection(DatabaseEnum.HEDDFW, ref_hWnd);
                        if (bdbserver)
                        {
                            string serialnum = string.Empty;
                            string xmlReceived = string.Empty;
                            byte[] attacchment = null;

                            Utility.CreateSNString(device.SN, ref serialnum, true);
                            string note = string.Empty;
                            object[] args = new object[3] { serialnum, (int)FW_EndStatus.MANUALTEST_END, note };

                            app.nucore.PostServer(ref_hWnd, bdbserver, ServerMsgType.FWLOG_UPDATE, args, ref xmlReceived, ref attacchment);
                        }
                    }

                    if (waitbar != null)
                        waitbar.StopWaitBar();
                    GoToNextStep();
                    break;

                case ManProductTest.Update_SwitchToTarget:
                    // The wait bar, stopped in the previous step, is restarted in marquee mode for
                    // the rest of the update path.
                    if (waitbar != null)
                    {
                        waitbar.IsMarquee = true;
                        waitbar.StartWaitBar();
                    }
                    // The switch to target firmware runs only when the firmware type reads as -1;
                    // that machine resumes at Update_ImportDevConf.
                    if(device.FWType == (FWType)(-1))
                        device.StateMachine_SwitchFirmware_Init(FWSwitch.SWP_SWITCH_TO_TARGET_ALWAYS, ref_hWnd, true, true, false, false, false, opcode, (int)ManProductTest.Update_ImportDevConf, device);
                    else
                        GoToNextStep();
                    break;

                case ManProductTest.Update_ImportDevConf:
                    // Without a configuration file, the DSP wait, the sync and the parameter send
                    // are all skipped.
                    if (file_info.path_conf != string.Empty)
                    {
                        // per il caricamento in ram del dispositivo
                        // indico di salvare la lista nella new list e nella old list
                        device.devinfo.IsSync = true;
                        nucore.LoadDeviceFromFile(file_info.path_conf, device.ID);
                        GoToNextStep();
                    }
                    else
                    {
                        state = (int)ManProductTest.Update_End;
                        Process();
                    }
                    break;

                case ManProductTest.Update_ReqPowerStatus:
                    device.StateMachine_WaitForDSPReady_Init(120000, opcode, (int)ManProductTest.Update_SyncDev);
                    break;

                case ManProductTest.Update_SyncDev:
                    // init sync dev
                    int next_state = (int)ManProductTest.Update_SendAllParams;

                    // The unfinalized flag is cleared before the device is read back into the
                    // current live memory.
                    device.SetUnfinalized(false);
                    device.StateMachine_SyncPCDev_Init(SyncDevPCMode.DEV_TO_PC, nucore.CurrLiveMem, nucore.CurrLiveMem, -1, -1, null, false, opcode, next_state, null);
                    break;

                case ManProductTest.Update_SendAllParams:
                    // The copy comes before the send; the send machine resumes at Update_End.
                    nucore.CopyNewParamsFromCurrent(device);
                    device.StateMachine_SendAllParams_Init(true, opcode, (int)ManProductTest.Update_End, device);
                    break;

                case ManProductTest.Update_End:
                    if (waitbar != null)
                        waitbar.StopWaitBar();
                    // The external FW info update needs the XML database check to pass; either way
                    // the test then goes on to finalize.
                    bool bdb = nucore.CheckServerConnection(Shared.DatabaseEnum.XML, ref_hWnd);
                    if (bdb)
                    {
                        nucore.UpdateFWInfo_onExtDataBase(ref_hWnd, device);
                    }
                    state = (int)ManProductTest.Finalize_Init;
                    Process();
                    break;

                case ManProductTest.EndSuccess:
                    End(ErrorLog.NO_ERROR);
                    break;

                    #endregion
            }
        }

        public override ErrorLog End(ErrorLog err = ErrorLog.NO_ERROR)
        {
            // An End call while in Standby_Connect, with any error code, becomes another 1000 ms
            // wait and reconnect instead of ending the test.
            if (state == (int)ManProductTest.Standby_Connect)
            {
                standby_resume_time = STANDBY_RESUME_TIME_NEXT;
                state = (int)ManProductTest.Standby_WaitTarget;
                Process();

                return ErrorLog.NO_ERROR;
            }
            else
            {
                string path = string.Empty;
                // The configuration path goes to the UI only for failures at Update_Init or later
                // in enum order; e.g. a failure in Update_SyncDev passes it, while one in
                // Finalize_Init, which comes earlier, passes an empty string.
                if (err != ErrorLog.NO_ERROR && state >= (int)ManProductTest.Update_Init)
                    path = file_info.path_conf;

                // base.End runs before keep-alive is restored and the UI and firmware end handling
                // get the result; NO_ERROR is returned whatever err was.
                base.End(err);
                // end operations; resume discovery
                device.DisableKeepAlive(false, opcode);
                nucore.MainWin.ManProdTestUI_SendEndTest(device, test_type, err, path);

                nucore.UpdateFirmware_EndOperations(device, err);

                return ErrorLog.NO_ERROR;
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the shared timer does not tick again while the next step runs.
            timer_wait.Stop();
            GoToNextStep();
        }
    }
}
