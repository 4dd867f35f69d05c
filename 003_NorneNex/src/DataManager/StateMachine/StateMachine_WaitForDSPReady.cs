/*
 * Polls a device until its power status reports it alive or in standby, then ends with success.
 * Init arms two DispatcherTimers and ends at once for devices the check does not apply to.
 * ReqPowerStatus sends a broadcast power status request, or for older firmware just waits on
 * timer_restart. ReturnPowerStatus parses the reply; if the device is neither alive nor in
 * standby, timer_sleep sets state back to ReqPowerStatus for another try. End sends a command
 * carrying the device's inconsistent state after a NOT_CONNECTED or INCONSISTENT result.
 */
using CommonDefLibrary;
using Shared;
using System;
using System.Windows.Threading;

namespace veltaVik.DataManager.StateMachine
{
    public class StateMachine_WaitForDSPReady : StateMachineManager
    {
        /// <summary>
        /// Holds the timeout passed to Init, used in milliseconds as timer_restart's interval.
        /// </summary>
        public class InitData
        {
            public uint timeout;
        }

        private enum WaitForDSPReady
        {
            ReqPowerStatus,
            ReturnPowerStatus,
            EndSuccess,
            NumState
        }

        private InitData init_data;

        /// <summary>
        /// Taken once in Init; the retry limit in ReturnPowerStatus is measured from this point,
        /// not from each request.
        /// </summary>
        private double tStart_powerstatus;

        protected DispatcherTimer timer_restart;

        protected DispatcherTimer timer_sleep;

        public StateMachine_WaitForDSPReady(NUCoreApp obj, DeviceParams dev, uint _opcode) : base(obj, dev, _opcode)
        {
            init_data = new InitData();
            tStart_powerstatus = 0.0;
            timer_restart = null;
            timer_sleep = null;
        }

        public new ErrorLog Init(uint timeout, StateMachineReturnState _state)
        {
            Init(126000u);
            retstate = _state;
            init_data = new InitData();
            init_data.timeout = timeout;
            timer_restart = new DispatcherTimer();
            timer_restart.Interval = new TimeSpan(0, 0, 0, 0, (int)init_data.timeout);
            timer_restart.Tick += TimerRestart_Tick;
            timer_sleep = new DispatcherTimer();
            timer_sleep.Interval = new TimeSpan(0, 0, 0, 0, 500);
            timer_sleep.Tick += TimerSleep_Tick;
            tStart_powerstatus = NativeUtility.GetMicroSec_Wrapper();
            // Polling starts only when Gender is nonzero and not DUT, no mock is loaded and board
            // info is done; any other device ends at once with NO_ERROR.
            if (!(device.Gender != 0 && device.Gender != DeviceGender.DUT && !nucore.mock.IsLoaded) || !device.devinfo.bBoardInfoDone)
            {
                End(ErrorLog.NO_ERROR);
            }
            else
            {
                Process();
            }
            return ErrorLog.NO_ERROR;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((WaitForDSPReady)state)
            {
                case WaitForDSPReady.ReqPowerStatus:
                    if (device.FWType == FWType.UNDEFINED)
                    {
                        GoToNextStep();
                    }
                    else if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.WAITDSPREADY))
                    {
                        timer_restart.Interval = new TimeSpan(0, 0, 0, 0, 5000);
                        timer_restart.Start();
                    }
                    else
                    {
                        byte[] pkgbuf = null;
                        int pkglen = 0;
                        int buflen_max = 0;
                        MsgFactory.Create_GetDevicePowerStatus(ref pkgbuf, ref pkglen, ref buflen_max);
                        // Sent to the broadcast address with all-message async mode turned off.
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.ZERO, pkgbuf, pkglen, buflen_max, CommonDef.DEV_BROADCAST_ADDRESS, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.NO, 30000u);
                    }
                    break;

                case WaitForDSPReady.ReturnPowerStatus:
                    {
                        bool bAlive = false;
                        bool bStandBy = false;
                        bool flag = true;
                        // An empty reply leaves flag true, so the machine moves on as if the
                        // device were ready.
                        if (rcvd != null && len != 0)
                        {
                            int iopower = 0;
                            // The parser writes the DSP clock straight into devinfo and returns
                            // the I/O power value, which is passed on to the I/O test.
                            MsgParser.Parse_GetDevicePowerStatus(device.FWRevision, rcvd, len, ref bAlive, ref bStandBy, ref device.devinfo.fwInfo.dspclock, ref iopower);
                            device.StateMachine_IOTest_SetValue(iopower);
                            if (bAlive || bStandBy)
                            {

                            }
                            else
                            {
                                double microSec_Wrapper = NativeUtility.GetMicroSec_Wrapper();
                                // The elapsed time since Init, divided by 1000, is checked against
                                // 120000: a difference of 120500000 gives 120500 and ends with
                                // NOT_CONNECTED, while a smaller one schedules another poll.
                                if ((microSec_Wrapper - tStart_powerstatus) / 1000.0 > 120000.0)
                                {
                                    End(ErrorLog.NOT_CONNECTED);
                                    return;
                                }
                                else
                                {
                                    flag = false;
                                }
                            }
                            // A standby reply for a device not yet marked standby takes it offline
                            // and records it as SPRING with OFFLINE inconsistency.
                            if (bStandBy && !device.IsInStandBy)
                            {
                                device.DevMsg_SetOffline();
                                device.devinfo.Gender = DeviceGender.SPRING;
                                device.devinfo.Inconsistent = InconsistentState.OFFLINE;
                            }
                        }
                        if (flag)
                        {
                            GoToNextStep();
                        }
                        else
                        {
                            // Retries after 500 ms: TimerSleep_Tick sets state back to
                            // ReqPowerStatus.
                            timer_sleep.Start();
                        }
                        break;
                    }
                case WaitForDSPReady.EndSuccess:
                    End(ErrorLog.NO_ERROR);
                    break;
            }
        }

        public override ErrorLog End(ErrorLog err)
        {
            base.End(err);
            if (err == ErrorLog.NO_ERROR)
            {
            }
            else if (err == ErrorLog.NOT_CONNECTED || err == ErrorLog.INCONSISTENT)
            {
                // Sent only when the caller gave no opcode and the production test view is hidden;
                // the device's Inconsistent value is passed as an argument.
                if (retstate.opcode == 0 && !nucore.MainWin.ProductionTestUI_IsVisible)
                {
                    nucore.DSPSendCommand(0, bAppl: true, 65319, 0, 0, (int)device.Inconsistent, null, device);
                }
            }
            return ErrorLog.NO_ERROR;
        }

        private void TimerRestart_Tick(object sender, EventArgs e)
        {
            if (timer_restart == null)
            {
                End(ErrorLog.NOT_CONNECTED);
            }
            else
            {
                timer_restart.Stop();
            }
            timer_restart = null;
            // In ReqPowerStatus the tick means the fixed wait is over, so state 2, EndSuccess,
            // ends with success; in any other state the tick ends with NOT_CONNECTED.
            if (state == 0)
            {
                state = 2;
                Process();
            }
            else
            {
                End(ErrorLog.NOT_CONNECTED);
            }
        }

        private void TimerSleep_Tick(object sender, EventArgs e)
        {
            if (timer_sleep == null)
            {
                End(ErrorLog.NOT_CONNECTED);
            }
            timer_sleep.Stop();
            // Returns to ReqPowerStatus so the next power status request is sent.
            state = 0;
            Process();
        }
    }
}
