/*
 * Imports a device configuration from a file into the selected device, then brings the device and
 * the PC copy into agreement. It works as a chain of states, and each state either acts directly
 * or starts a child state machine that resumes this one at the named next state. When the first
 * import succeeds, the run jumps straight to Sync. Only a busy device goes through the amplifier
 * setup, the switch to target firmware, the DSP wait and a second import. After syncing and
 * finalizing, DHCP is switched on if needed.
 */
using CommonDefLibrary;
using Microsoft.Win32;
using Shared;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace veltaVik.DataManager.StateMachine
{
    class StateMachine_ImportAndSync : StateMachineManager
    {
        enum ImportAndSync
        {
            FirstImport = 0,
            SendAmpliConf,
            SwitchToTarget,
            ReqPowerStatus,
            SecondImport,
            Sync,
            Finalize,
            SetDHCP,
            EndSuccess,
            NumState
        }

        /// <summary>
        /// Path of the device file; both import states read it, so it must stay set until
        /// SecondImport has run.
        /// </summary>
        public string filename;

        public StateMachine_ImportAndSync(NUCoreApp obj, DeviceParams dev, UInt32 _opcode)
            : base(obj, dev, _opcode)
        {	 
        }

        /// <summary>
        /// Stores the file and window, starts the wait bar and runs the first state at once; it
        /// always returns 0, so import failures reach the caller only through End.
        /// </summary>
        public ErrorLog Init(string _filename, System.Windows.Window hWnd, StateMachineReturnState _state)
        {
            filename = _filename;

            this.Init(18000);
            retstate = _state;
            ref_hWnd = hWnd;
            device.waitbar.StartWaitBar();
            Process();
            return 0;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((ImportAndSync)state)
            {
                case ImportAndSync.FirstImport:
                    {
                        ErrorLog err = 0;

                        // For a device that is not real, err stays 0, so the import is skipped and
                        // the run goes straight to Sync.
                        if (device.IsReal)
                        {
                            err = nucore.LoadDeviceFromFile(filename, device.ID, null, null, null, 0, true);
                        }

                        // A successful first import jumps past SendAmpliConf through SecondImport;
                        // a busy device takes that longer path instead, and any other error ends
                        // the run with its code.
                        if (err == 0)
                        {
                            state = (int)ImportAndSync.Sync;
                            Process();
                        }
                        else if (err == ErrorLog.ERROR_DEVICE_BUSY)
                        {
                            GoToNextStep();
                        }
                        else
                            End(err);
                    }
                    break;

				case ImportAndSync.SendAmpliConf:
                    {
                        SOLNEREXModel solnerex = device.solnerex_model;
                        AmpliConfigInfo[] ampli_conf = null;
                        device.InitSOLNEREXAmpliModel(solnerex, ref ampli_conf);
                        // The last arguments name this machine and SwitchToTarget as the state to
                        // resume once the amplifier configuration has been sent.
                        device.StateMachine_SetAmpliConfig_Init(ampli_conf, ref_hWnd, opcode, (int)ImportAndSync.SwitchToTarget, device);
                    }
				    break;

                case ImportAndSync.SwitchToTarget:
                    // The firmware switch is started only when no firmware type is reported;
                    // otherwise the run moves on to the DSP wait.
                    if (device.FWType == FWType.NONE)
                        device.StateMachine_SwitchFirmware_Init(FWSwitch.TARGET, ref_hWnd, true, true, false, false, false, opcode, (int)ImportAndSync.ReqPowerStatus, device);
                    else
                        GoToNextStep();
                    break;

                case ImportAndSync.ReqPowerStatus:
                    device.StateMachine_WaitForDSPReady_Init(120000, opcode, (int)ImportAndSync.SecondImport, null);
				    break;
                
                case ImportAndSync.SecondImport:
                    {
                        ErrorLog err = 0;

                        if (device.IsReal)
                        {
                            // Second attempt at the same file after firmware and DSP are ready;
                            // unlike the first attempt, any failure here, busy included, ends the
                            // run.
                            err = nucore.LoadDeviceFromFile(filename, device.ID, null, null, null, 0, true);
                        }

                        if (err == 0)
                        {
                            GoToNextStep();
                        }
                        else
                            End(err);
                    }
                    break;

                case ImportAndSync.Sync:
                    device.StateMachine_SyncPCDev_Init(SyncDevPCMode.DEV_TO_PC, nucore.CurrLiveMem, nucore.CurrLiveMem, -1, -1, null, false, opcode, (int)ImportAndSync.Finalize, null);
				    break;

                case ImportAndSync.Finalize:
                    device.StateMachine_Finalize_Init(false, false, false, false, ref_hWnd, opcode, (int)ImportAndSync.SetDHCP, null);
                    break;

                case ImportAndSync.SetDHCP:
                    // DHCP is always forced on; a change machine is started only when the device's
                    // stored setting differs, and it resumes this machine at EndSuccess.
                    bool bDHCP = true;
                    if (device.devinfo.comm_info.bUseDHCP != bDHCP)
                    {
                        List<DeviceParams> tmp_dev_list = new List<DeviceParams>();
                        List<bool> tmp_dev_bDHCP = new List<bool>();

                        tmp_dev_list.Add(device);
                        tmp_dev_bDHCP.Add(bDHCP);

                        nucore.sm_ChangeDHCP.Init(tmp_dev_list, tmp_dev_bDHCP, ref_hWnd, new StateMachineReturnState(opcode, (int)ImportAndSync.EndSuccess, device));
                    }
                    else
                    {
                        GoToNextStep();
                    }
                    break;

                case ImportAndSync.EndSuccess:
                    End(ErrorLog.ERROR_NONE);
                    break;
            }
        }

        /// <summary>
        /// Always returns 0; the error is passed on only through base.End.
        /// </summary>
        public override ErrorLog End(ErrorLog err)
        {
            device.waitbar.StopWaitBar();
            base.End(err);

            nucore.MainWin.UpdateDeviceList();
            return 0;
        }
    }
}
