/*
 * Runs a factory reset of one device as a chain of states, with Process reading the int state as
 * FactoryDefaultState. Init checks the device, stores the caller's flags and starts the chain at
 * SendQuest. Steps that enqueue a message return without changing state, so moving on is left to
 * later Process or End calls. A UI-started reset with memID not 0, on a device that is neither
 * virtual nor admin, goes on to remove the device, may ask the user, waits one second and
 * rediscovers the device by its saved serial number. End stops the wait bar, restores keep-alive
 * and reports errors only for UI-started runs.
 */
using System;
using System.Windows;
using Shared;
using CommonDefLibrary;
using NUCoreCommunication;

namespace veltaVik.DataManager.StateMachine
{
    public class StateMachine_FactoryDefault : StateMachineManager
    {
        private enum FactoryDefaultState
        {
            SendQuest,

            SendCmd,
            FactorySuccess,

            RemoveDevice,
            WaitRestart,
            NewDiscovery,

            EndSuccess,

            NumState
        }

        // input vars
        private bool bFromUI;
        /// <summary>
        /// When true, RemoveDevice asks the user before going on; when false no box is shown and
        /// the answer counts as OK.
        /// </summary>
        private bool bLast;
        /// <summary>
        /// -1 selects a whole-device reset, and any other value selects the memory reset; a value
        /// of 0 also skips the removal steps.
        /// </summary>
        private int memID;

        // vars
        private bool bRestartKeepAlive;
        /// <summary>
        /// Copied in RemoveDevice before the device is removed, so NewDiscovery can still search
        /// for it afterwards.
        /// </summary>
        private UInt64 SN;
        protected System.Windows.Threading.DispatcherTimer timer_restart;

        public StateMachine_FactoryDefault(NUCoreApp obj, DeviceParams dev, UInt32 _opcode) : base(obj, dev, _opcode)
        {
            bFromUI = false;
            bRestartKeepAlive = false;
            bLast = false;

            SN = 0;
            timer_restart = null;
        }

        public ErrorLog Init(bool _bFromUI, bool _bLast, int _memID, Window hWnd, StateMachineReturnState _state)
        {
            ErrorLog err = ErrorLog.NO_ERROR;

            // Devices waiting for an ID or found by TLR auto-discovery, and runs with the mock
            // loaded, return NO_ERROR without starting the machine.
            if (device.Gender == DeviceGender.WAITINGFORID)
                return err;

            if (device.Gender == DeviceGender.AUTODISCOVERY_TLR)
                return err;

            if (nucore.mock.IsLoaded)
                return ErrorLog.NO_ERROR;

            Init(74000);

            ref_hWnd = hWnd;
            retstate = _state;

            bFromUI = _bFromUI;
            bLast = _bLast;
            memID = _memID;

            SN = 0;

            // resta in attesa di risposta
            if (bFromUI)
            {
                // Only UI-started runs show the wait bar and pause keep-alive; the result of
                // DisableKeepAlive is kept, and End re-enables keep-alive only if it was true.
                device.waitbar.StartWaitBar();
                bRestartKeepAlive = device.DisableKeepAlive(true, opcode);
            }
            Process();


            return err;
        }

        public override void Process(Byte[] rcvd = null, int len = 0)
        {
            FactoryDefaultState currState = (FactoryDefaultState)state;

            switch (currState)
            {
                #region

                case FactoryDefaultState.SendQuest:
                    // The question is sent only for a whole-device reset on firmware at or above
                    // the DOUBLEFACTORYDEF revision; otherwise this step is skipped via
                    // GoToNextStep.
                    if (memID == -1 &&
                        (uint)device.FWRevision >= CommonDef.GetFWRevChange(RevChange.DOUBLEFACTORYDEF))
                    {
                        Byte[] temp = null; int tlen = 0; int maxsize = 0;
                        MsgFactory.Create_SendFanctoryResetQuest(device.Protocol, ref temp, ref tlen, ref maxsize);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, temp, tlen, maxsize, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_OFF, 5000);
                    }
                    else
                    {
                        GoToNextStep();
                    }
                    break;

                case FactoryDefaultState.SendCmd:
                    Byte[] temp2 = null; int tlen2 = 0; int maxsize2 = 0;
                    // Example: memID -1 builds the full reset, memID 1 the memory reset with true,
                    // memID 0 or 2 the memory reset with false.
                    if (memID == -1)
                        MsgFactory.Create_SendFanctoryReset(device.Protocol, ref temp2, ref tlen2, ref maxsize2);
                    else
                        MsgFactory.Create_SendMemDataFanctoryReset(device.Protocol, memID == 1, ref temp2, ref tlen2, ref maxsize2);
                    nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, temp2, tlen2, maxsize2, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_OFF, 60000);
                    break;

                case FactoryDefaultState.FactorySuccess:
                    // Example: bFromUI true, a real device and memID -1 go on to RemoveDevice,
                    // while memID 0, or any run not from the UI, jumps to EndSuccess.
                    if (!(bFromUI && !device.IsVirtual_or_Admin) ||
                        memID == 0)
                    {
                        state = (int)FactoryDefaultState.EndSuccess;
                        Process();
                    }
                    else
                    {
                        GoToNextStep();
                    }
                    break;

                case FactoryDefaultState.RemoveDevice:
                    SN = device.SN;
                    // A positive MCU model selects the MCU wording and is the only case that goes
                    // on to the restart wait.
                    bool bSOLNEREX = device.devinfo.boardInfo.MCUModel > 0;
                    nucore.DSPSendCommand(0, false, ObjectCode.Management_Remove_Device, 0, 1, 0, 0, device);

                    string msg = nucore.lang.GetMsg(MsgID.DEVICE_FACTORYDEFAULT_SILENT);
                    if (bSOLNEREX)
                    {
                        msg = nucore.lang.GetMsg(MsgID.MCU_DEVICE_FACTORYDEFAULT_SILENT);
                    }
                    MessageBoxResult result = MessageBoxResult.OK;
                    if (bLast)
                        result = nucore.ShowMessageBox(ref_hWnd, Shared.MessageBoxType.Question2, MessageBoxButton.OKCancel, msg);

                    // Cancel, or a device with MCU model 0, ends successfully here, leaving the
                    // device removed and not rediscovered.
                    if (bSOLNEREX && result == MessageBoxResult.OK)
                        GoToNextStep();
                    else
                    {
                        state = (int)FactoryDefaultState.EndSuccess;
                        Process();
                    }
                    break;

                case FactoryDefaultState.WaitRestart:
                    nucore.MainWin.SetWaitCursor();
                    // One-shot 1000 ms wait; the tick stops the timer and restores the cursor set
                    // above.
                    timer_restart = new System.Windows.Threading.DispatcherTimer();
                    timer_restart.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                    timer_restart.Tick += new EventHandler(TimerRestart_Tick);
                    timer_restart.Start();
                    break;

                case FactoryDefaultState.NewDiscovery:
                    // Searches only for the serial saved in RemoveDevice.
                    nucore.DiscoveryDevice(DiscoveryMode.SINGLE_SN, SN, false);
                    GoToNextStep();
                    break;

                case FactoryDefaultState.EndSuccess:
                    End();
                    break;

                    #endregion
            }
        }

        public override ErrorLog End(ErrorLog err = ErrorLog.NO_ERROR)
        {
            base.End(err);

            if (bFromUI)
            {
                if (err == ErrorLog.NO_ERROR)
                {
                    nucore.MainWin.UpdateMainGUI(true);
                }

                // Wait bar, keep-alive and the error box are handled only when retstate.opcode is
                // 0; End returns NO_ERROR whatever err was.
                if (retstate.opcode == 0)
                {
                    device.waitbar.StopWaitBar();
                    if (bRestartKeepAlive)
                        device.DisableKeepAlive(false, opcode);
                    if (err != ErrorLog.NO_ERROR)
                        nucore.ShowMessageBox(ref_hWnd, Shared.MessageBoxType.Error, MessageBoxButton.OK, Shared.Utility.GetGenericErrorString(device.ID, ObjectCode.Management_FactoryDefault, (int)err));
                }
            }

            return ErrorLog.NO_ERROR;
        }

        private void TimerRestart_Tick(object sender, EventArgs e)
        {
            timer_restart.Stop();
            timer_restart = null;
            nucore.MainWin.RestoreCursor();

            // If the state is no longer WaitRestart when the tick fires, the run ends with
            // E_MEM_FACTORYDEFAULT_ERROR instead of rediscovering.
            if (state == (int)FactoryDefaultState.WaitRestart)
                GoToNextStep();
            else
                End(ErrorLog.E_MEM_FACTORYDEFAULT_ERROR);
        }
    }
}
