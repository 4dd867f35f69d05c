/*
 * Rebuilds a device's board pin assignments from a list of amplifier entries and writes them to
 * the device. Init clears the amplifier and aux pin tables in devinfo.boardInfo and refills them
 * from ampli_idx_matrix. Unless the device is an admin device or the mock is loaded, Process then
 * sends a software-log entry, stops streaming, switches to the bootloader through a nested state
 * machine and sends the board info through another. End logs the result, undoes the wait bar and
 * keep-alive changes made in Init and, on success, either refreshes the main window or, for a
 * top-level run, sends a device command and shows a success message.
 */
using System.Windows;
using Shared;
using NUCoreCommunication;
using DSPComponent;
using CommonDefLibrary;
using CommonMsg;

namespace veltaVik.DataManager.StateMachine
{
    class StateMachine_SetAmpliConfig : StateMachineManager
    {
        /// <summary>
        /// Holds the result of the DisableKeepAlive call in Init; End turns keep-alive back on only
        /// when it is true.
        /// </summary>
        private bool bRestartKeepAlive;
        
        /// <summary>
        /// SwitchBootloader and SendBoardInfo do not advance the state themselves; each hands
        /// control to a nested machine together with the index of the state to continue from.
        /// </summary>
        enum SetAmpliConfig : int
        {
            SendLogDev,
            StopStreaming,
            SwitchBootloader,
            SendBoardInfo,
            EndSuccess,
            NumState,
        }

        public StateMachine_SetAmpliConfig(NUCoreApp obj, DeviceParams dev, uint _opcode) : base(obj, dev, _opcode) { }

        public ErrorLog Init(AmpliConfigInfo[] ampli_idx_matrix, Window hWnd, StateMachineReturnState _state)
        {
            // GENERIC devices return NO_ERROR before the base Init, so nothing is set up and End
            // is not called.
            if (device.Gender == DeviceGender.GENERIC) return ErrorLog.NO_ERROR;
            Init(170000);
            retstate = _state;
            bRestartKeepAlive = false;
            ref_hWnd = hWnd;

            //check if there is a change in DSP output assignment, ask to put configuration in the DSP
            ErrorLog e = ErrorLog.NO_ERROR;

            // Only a top-level run on a non-admin device asks CheckforFinalizeDSP; a refusal
            // returns CANCELED before boardInfo is touched and without calling End.
            if (!device.IsAdminDevice)
            {
                if (retstate.opcode == 0)
                {
                    if (!nucore.CheckforFinalizeDSP(device))
                    {
                        e = ErrorLog.CANCELED;
                        return e;
                    }
                }
            }

            // If any of these three tables is missing, Init calls End with GENERIC_ERROR and
            // returns it, and the wait bar and keep-alive steps below are skipped.
            if ((device.devinfo.boardInfo.pin_amplifier == null) ||
                  (device.devinfo.boardInfo.pin_aux_in == null) ||
                  (device.devinfo.boardInfo.pin_aux_ad == null))
            {
                  e = ErrorLog.GENERIC_ERROR;
                  End(e);
            }
            else
            { //prepare data for set board info message
                {
                    // Every slot gets a fresh object, so pins the matrix does not assign are sent
                    // in their default state.
                    for (int i = 0; i < device.devinfo.boardInfo.pin_amplifier.Length; i++) device.devinfo.boardInfo.pin_amplifier[i] = new LibraryElemInfo();                                        
                }
                {
                    for (int i = 0; i < device.devinfo.boardInfo.pin_aux_in.Length; i++) device.devinfo.boardInfo.pin_aux_in[i] = new PinAuxInfo();                            
                }
                {
                    for (int i = 0; i < device.devinfo.boardInfo.pin_aux_ad.Length; i++) device.devinfo.boardInfo.pin_aux_ad[i] = new PinAuxInfo();                            
                }
                {
                    for (int i = 0; i < device.devinfo.boardInfo.pin_aux_out.Length; i++)
                    {
                        // ch starts at 0 because each amplifier ORs its own bit into ch further
                        // down.
                        device.devinfo.boardInfo.pin_aux_out[i] = new PinAuxInfo();
                        device.devinfo.boardInfo.pin_aux_out[i].ch = 0;
                    }
                }
                {
                    // The matrix is read up to the first entry whose model is 0 or less; entries
                    // with a negative pin_out are ignored.
                    for (int i = 0; i < ampli_idx_matrix.Length; i++)
                    {
                        if (((AmpliOverviewInfo)ampli_idx_matrix[i]).model <= 0) break;

                        int pin_out = ((AmpliOverviewInfo)ampli_idx_matrix[i]).pin_out;
                        if (pin_out >= 0)
                        {
                            device.devinfo.boardInfo.pin_amplifier[pin_out].IDtype = ((AmpliOverviewInfo)ampli_idx_matrix[i]).model;
                            device.devinfo.boardInfo.pin_amplifier[pin_out].idx = ((AmpliOverviewInfo)ampli_idx_matrix[i]).idx;
                            device.devinfo.boardInfo.pin_amplifier[pin_out].ch = ((AmpliOverviewInfo)ampli_idx_matrix[i]).ch;
                            
                            // An aux AD pin is assigned only when its index is not -1, lies inside
                            // pin_aux_ad and IsFirstChLinked holds for that monitor; voltage,
                            // current and temperature get IDtype 0x01, 0x02 and 0x03, with ch set
                            // to pin_out.
                            if ((ampli_idx_matrix[i].auxad_volt != -1) && 
                                nucore.IsFirstChLinked(device, ampli_idx_matrix, i, AmplParams.MONITOR_SPEAKER_VOLTAGE) &&
                                (ampli_idx_matrix[i].auxad_volt < device.devinfo.boardInfo.pin_aux_ad.Length))
                            {
                                device.devinfo.boardInfo.pin_aux_ad[ampli_idx_matrix[i].auxad_volt].IDtype = 0x01;
                                device.devinfo.boardInfo.pin_aux_ad[ampli_idx_matrix[i].auxad_volt].ch = pin_out;
                            }

                            if ((ampli_idx_matrix[i].auxad_curr != -1) &&
                                nucore.IsFirstChLinked(device, ampli_idx_matrix, i, AmplParams.MONITOR_SPEAKER_CURRENT) &&
                                (ampli_idx_matrix[i].auxad_curr < device.devinfo.boardInfo.pin_aux_ad.Length))
                            {
                                device.devinfo.boardInfo.pin_aux_ad[ampli_idx_matrix[i].auxad_curr].IDtype = 0x02;
                                device.devinfo.boardInfo.pin_aux_ad[ampli_idx_matrix[i].auxad_curr].ch = pin_out;
                            }

                            if ((ampli_idx_matrix[i].auxad_temp != -1) &&
                                nucore.IsFirstChLinked(device, ampli_idx_matrix, i, AmplParams.MONITOR_AMPLIFIER_TEMPERATURE) &&
                                (ampli_idx_matrix[i].auxad_temp < device.devinfo.boardInfo.pin_aux_ad.Length))
                            {
                                device.devinfo.boardInfo.pin_aux_ad[ampli_idx_matrix[i].auxad_temp].IDtype = 0x03;
                                device.devinfo.boardInfo.pin_aux_ad[ampli_idx_matrix[i].auxad_temp].ch = pin_out;
                            }

                            // Aux inputs pass the same three tests; clip, protection, overcurrent
                            // and overtemperature get IDtype 0x01 to 0x04, with 0x80 ORed in when
                            // the matching AL flag is true, e.g. 0x81 for clip with auxin_ALclip
                            // set.
                            if ((ampli_idx_matrix[i].auxin_clip != -1) &&
                                (nucore.IsFirstChLinked(device, ampli_idx_matrix, i, AmplParams.MONITOR_AMPLIFIER_CLIP)) &&
                                (ampli_idx_matrix[i].auxin_clip < device.devinfo.boardInfo.pin_aux_in.Length))
                            {
                                if (ampli_idx_matrix[i].auxin_ALclip == true)
                                    device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_clip].IDtype = 0x80 | 0x01;
                                else
                                    device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_clip].IDtype = 0x01;

                                device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_clip].ch = pin_out;
                            }

                            if ((ampli_idx_matrix[i].auxin_prot != -1) &&
                                (nucore.IsFirstChLinked(device, ampli_idx_matrix, i, AmplParams.MONITOR_AMPLIFIER_PROTECTION)) &&
                                (ampli_idx_matrix[i].auxin_prot < device.devinfo.boardInfo.pin_aux_in.Length))
                            {
                                if (ampli_idx_matrix[i].auxin_ALprot == true)
                                    device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_prot].IDtype = 0x80 | 0x02;
                                else
                                    device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_prot].IDtype = 0x02;

                                device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_prot].ch = pin_out;
                            }

                            if ((ampli_idx_matrix[i].auxin_ocurr != -1) &&
                                (nucore.IsFirstChLinked(device, ampli_idx_matrix, i, AmplParams.MONITOR_SPEAKER_OVERCURRENT)) &&
                                (ampli_idx_matrix[i].auxin_ocurr < device.devinfo.boardInfo.pin_aux_in.Length))
                            {
                                if (ampli_idx_matrix[i].auxin_ALocurr == true)
                                    device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_ocurr].IDtype = 0x80 | 0x03;
                                else
                                    device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_ocurr].IDtype = 0x03;

                                device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_ocurr].ch = pin_out;
                            }

                            if ((ampli_idx_matrix[i].auxin_otemp != -1) &&
                                nucore.IsFirstChLinked(device, ampli_idx_matrix, i, AmplParams.MONITOR_AMPLIFIER_OVERTEMPERATURE) &&
                                (ampli_idx_matrix[i].auxin_otemp < device.devinfo.boardInfo.pin_aux_in.Length))
                            {
                                if (ampli_idx_matrix[i].auxin_ALotemp == true)
                                    device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_otemp].IDtype = 0x80 | 0x04;
                                else
                                    device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_otemp].IDtype = 0x04;

                                device.devinfo.boardInfo.pin_aux_in[ampli_idx_matrix[i].auxin_otemp].ch = pin_out;
                            }

                            // Aux outputs need only an index inside pin_aux_out, with no
                            // IsFirstChLinked test; enable, sleep and pmute get IDtype 0x02, 0x03
                            // and 0x01, plus 0x80 when the AL flag is set.
                            if ((ampli_idx_matrix[i].auxout_enable != -1) && (ampli_idx_matrix[i].auxout_enable < device.devinfo.boardInfo.pin_aux_out.Length))
                            {
                                if (ampli_idx_matrix[i].auxout_ALenable == true)
                                    device.devinfo.boardInfo.pin_aux_out[ampli_idx_matrix[i].auxout_enable].IDtype = 0x80 | 0x02;
                                else
                                    device.devinfo.boardInfo.pin_aux_out[ampli_idx_matrix[i].auxout_enable].IDtype = 0x02;

                                // ch is a bit mask of amplifier pins: two amplifiers on pin_out 0
                                // and 2 sharing this aux output leave ch at 1 | 4 = 5.
                                device.devinfo.boardInfo.pin_aux_out[ampli_idx_matrix[i].auxout_enable].ch |= 1 << pin_out;
                            }

                            if ((ampli_idx_matrix[i].auxout_sleep != -1) && (ampli_idx_matrix[i].auxout_sleep < device.devinfo.boardInfo.pin_aux_out.Length))
                            {
                                if (ampli_idx_matrix[i].auxout_ALsleep == true)
                                    device.devinfo.boardInfo.pin_aux_out[ampli_idx_matrix[i].auxout_sleep].IDtype = 0x80 | 0x03;
                                else
                                    device.devinfo.boardInfo.pin_aux_out[ampli_idx_matrix[i].auxout_sleep].IDtype = 0x03;

                                device.devinfo.boardInfo.pin_aux_out[ampli_idx_matrix[i].auxout_sleep].ch |= 1 << pin_out;
                            }

                            if ((ampli_idx_matrix[i].auxout_pmute != -1) && (ampli_idx_matrix[i].auxout_pmute < device.devinfo.boardInfo.pin_aux_out.Length))
                            {
                                if (ampli_idx_matrix[i].auxout_ALpmute == true)
                                    device.devinfo.boardInfo.pin_aux_out[ampli_idx_matrix[i].auxout_pmute].IDtype = 0x80 | 0x01;
                                else
                                    device.devinfo.boardInfo.pin_aux_out[ampli_idx_matrix[i].auxout_pmute].IDtype = 0x01;

                                device.devinfo.boardInfo.pin_aux_out[ampli_idx_matrix[i].auxout_pmute].ch |= 1 << pin_out;
                            }
                        }
                    }
                }
            }

            if (e == ErrorLog.NO_ERROR)
            {
                // Reached only without error; the wait bar and keep-alive changes made here are
                // undone in End.
                device.waitbar.StartWaitBar();
                bRestartKeepAlive = device.DisableKeepAlive(true, opcode);   // true for messages during DSP update (not critical, no screenshot)

                // Admin devices and a loaded mock end here, and none of the device messages in
                // Process are sent.
                if (device.IsAdminDevice || nucore.mock.IsLoaded) End(ErrorLog.NO_ERROR);
                else Process();
            }
            return e;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((SetAmpliConfig)state)
            {
                case SetAmpliConfig.SendLogDev:
                    // The log entry goes only to a real device that is not in rescue mode and has
                    // firmware at or above SWLOGonDEVICE; otherwise this step is skipped.
                    if (device.IsReal && (!device.IsInRescueMode) && (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.SWLOGonDEVICE) ))
                    {
                        byte[] data = new byte[8];
                        // For nested runs the log data carries the caller's opcode; for top-level
                        // runs it carries this machine's own opcode.
                        Utility.CreateSWLogData_forDSP((int)NUCoreApp.SWLogDialogFrom.SET_AMPLIFIER_CONFIG, 0, (retstate.opcode == 0) ? (int)opcode : (int)retstate.opcode, data);

                        byte[] swlogmsg = null;
                        int len1 = 0, stuffingBytes = 0;
                        MsgFactory.Create_SendSWLog(device.Protocol, (int)NUCoreApp.SWLogDialogFrom.SET_AMPLIFIER_CONFIG, data, ref swlogmsg, ref len1, ref stuffingBytes);
                        nucore.EnqueueMsg(device, this.opcode, CommonDefLibrary.PayloadVerMan.V2, swlogmsg, len1, stuffingBytes, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, DevicePauseStreaming.RESTART,
                                                                5000);
                    }
                    else GoToNextStep();
                    break;
                case SetAmpliConfig.StopStreaming:
                    // A device that is not real skips the streaming stop.
                    if (device.IsReal) device.DevMsg_StopStreaming(opcode);
                    else GoToNextStep();
                    break;
                case SetAmpliConfig.SwitchBootloader:
                    // Passes this opcode with SendBoardInfo as the state to continue at after the
                    // bootloader switch; the next step pairs it with EndSuccess in the same way.
                    device.StateMachine_SwitchFirmware_Init(FWSwitch.BOOTLOADER, ref_hWnd, true, true, false, true, false, opcode, (int)SetAmpliConfig.SendBoardInfo, null);
                    break;
                case SetAmpliConfig.SendBoardInfo:
                    device.StateMachine_SetBoardInfo_Init(SetBoardInfoEnum.PART, true, false /* this will be handled locally */, false, null, null, opcode, (int)SetAmpliConfig.EndSuccess, null);
                    break;
                case SetAmpliConfig.EndSuccess: End(ErrorLog.NO_ERROR);
                    break;
            }
        }

        public override ErrorLog End(ErrorLog err)
        {
            base.End(err);//must be here for state machine, so that timers and whatever else can be disposed

            ulong sn = device.SN;
            // The serial number is logged as two ints: the bits above BITSINUINT, and the low bits
            // from the int cast.
            nucore.logman.Log((uint)NUCoreApp.SWLogDialogFrom.SET_AMPLIFIER_CONFIG, 0, (uint)err, (byte)0, device.ID, (object)0, (int)(sn >> Utility.BITSINUINT), (object)((int)sn), device.devinfo.Name, null);

            // Only a top-level run stops the wait bar, matching the other state machines' use of
            // retstate.opcode.
            if (retstate.opcode == 0) device.waitbar.StopWaitBar();
            if (bRestartKeepAlive) device.DisableKeepAlive(false, opcode);

            // On success, admin devices only refresh the main GUI; non-admin top-level runs get
            // the command below and the saved message, and nested runs get neither.
            if (err == ErrorLog.NO_ERROR)
            {
                if (device.IsAdminDevice)
                {   // restart device (silent)
                    nucore.MainWin.UpdateMainGUI(true);// need to restart progress bar
                }
                else
                {
                    if (retstate.opcode == 0)
                    {
                        //reactivate DEVICE (after finalizing DSP)
                        if (!nucore.mock.IsLoaded) nucore.DSPSendCommand(0, true, 65316, 0, (object)1, 0, (object)0, device);

                        nucore.ShowMessageBox(ref_hWnd, MessageBoxType.SUCCESS, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.AMPLICONFIG_SAVED));
                    }
                }
            }

            // Returns NO_ERROR whatever err was.
            return ErrorLog.NO_ERROR;
        }
    }
}
