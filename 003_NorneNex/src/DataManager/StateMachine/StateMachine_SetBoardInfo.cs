/*
 * Writes board information to a device and, if asked, reads it back into device.devinfo. Each call
 * to Process handles one state. Init stores the options in init_data and may copy a new licence
 * array into device.devinfo. It then picks a start state from the operation and calls Process.
 * Request states enqueue a message through MsgFactory and nucore.EnqueueMsg; the state after a
 * request takes the reply in rcvd, either to build the matching set message or to parse it into
 * device.devinfo. idx_pg is the IO page counter shared between states, and End refreshes the GUI
 * and shows a confirmation, depending on the options.
 */
using CommonDefLibrary;
using NUCoreCommunication;
using Shared;
using System;
using System.Windows;

namespace veltaVik.DataManager.StateMachine
{
    /// <summary>
    /// States listed in the order of the sequence. Writes come first: board info, advanced pages,
    /// daughter board info, IO pages and licences. From ReqBoardInfo on, values are read back. Adv
    /// pages numbered 0 to 2 here use AdvancedBoardInfoEnums PAGE_1 to PAGE_3. Explicit jumps in
    /// Process skip blocks of this list for some operations.
    /// </summary>
    enum SetBoardInfoState
    {
        SetBrdInfo,
        ReqAdvPage0,
        SetAdvPage0,
        ReqAdvPage1,
        SetAdvPage1,
        ReqAdvPage2,
        SetAdvPage2,
        ReqDaughter,
        SetDaughterInfo,
        SetDeviceIO,
        SetDeviceIO_EndLoop,
        SetLicence,
        ReqBoardInfo,
        ReturnBoardInfo,
        ReqIOInfo,
        ReturnIOInfo,
        ReqAdvInfoPg0,
        ReturnAdvInfoPg0,
        ReqAdvInfoPg1,
        ReturnAdvInfoPg1,
        ReqAdvInfoPg2,
        ReturnAdvInfoPg2,
        ReqDaughterInfo,
        ReturnDaughterInfo,
        ReqLicenceArray,
        ReturnLicenceArray,
        EndSuccess,
        NumState
    }
    public class StateMachine_SetBoardInfo : StateMachineManager
    {
        /// <summary>
        /// Options captured by Init and read by Process and End. op picks the path through the
        /// states, and bIOInfo allows the IO page writes. bUpdateAtEnd enables the read-back block
        /// and the GUI refresh in End, and bShowDone enables the confirmation box. bSendLicence is
        /// set only when Init receives a licence array and allows SetLicence.
        /// </summary>
        public class InitData
        {        
            public SetBoardInfoEnum op;
            public bool bIOInfo, bShowDone, bUpdateAtEnd, bSendLicence;
        }
        InitData init_data;
        public StateMachine_SetBoardInfo(NUCoreApp obj, DeviceParams dev, uint _opcode)
            : base(obj, dev, _opcode)
        {
            init_data = new InitData();
        }
        /// <summary>
        /// Returns NO_ERROR_TO_LOG on every path. Autonomous and Transcoder devices, and a loaded
        /// mock, return before Init(54000) and Process. No message is then sent and End never runs,
        /// so there is no GUI refresh and no Done box. A non-null new_licarray is copied over the
        /// start of lic_array: entry 0 replaces the value sent with the board info, and entries 1
        /// onward the ones SetLicence sends. An array longer than lic_array makes Array.Copy throw.
        /// </summary>
        public ErrorLog Init(SetBoardInfoEnum _op, bool bIOInfo, bool bShowDone, bool bUpdateAtEnd, ulong[] new_licarray, Window hWnd, StateMachineReturnState _state)
        {
            if (device.Gender == DeviceGender.autonomous)  // if autonomous device, we won't set board info
                return ErrorLog.NO_ERROR_TO_LOG;
            // MR-90, cannot set board info for transcoder
            else if (device.Gender == DeviceGender.Transcoder)
                return ErrorLog.NO_ERROR_TO_LOG;
            else if (nucore.mock.IsLoaded)
                return ErrorLog.NO_ERROR_TO_LOG;
            else
            {
                Init(54000);
                retstate = _state;
                // ref_hWnd is later the owner window of the Done box shown in End.
                ref_hWnd = hWnd;
                init_data.op = _op;
                init_data.bIOInfo = bIOInfo;
                init_data.bShowDone = bShowDone;
                init_data.bUpdateAtEnd = bUpdateAtEnd;
                if (new_licarray != null)
                {
                    init_data.bSendLicence = true;
                    Array.Copy(new_licarray, device.devinfo.lic_array, new_licarray.Length);
                }
                // These checks run after Init(54000) and overwrite the start state. Operations
                // matching none of them keep the state Init(54000) left and take the full path,
                // starting with the board info write.
                if (init_data.op == SetBoardInfoEnum.SETMIC) // MIC case, skip unnecessary states
                {
                    // SETMIC starts at the daughter board write. Later jumps in SetDeviceIO and
                    // ReqLicenceArray send it through the daughter read-back and then straight to
                    // EndSuccess.
                    state = (int)SetBoardInfoState.ReqDaughter;
                }
                if (init_data.op == SetBoardInfoEnum.SETLICENCEARRAY) // skip unnecessary states
                {
                    // SETLICENCEARRAY skips the board info write. ReqAdvPage1 then jumps to
                    // ReqDaughter, so only advanced page PAGE_1 is rewritten.
                    state = (int)SetBoardInfoState.ReqAdvPage0;
                }
                if (init_data.op == SetBoardInfoEnum.SETBOARDINFOCLICK) // nothing to set or read, end directly
                {
                    // Process is still called so that End runs and the GUI refresh and Done box
                    // follow the flags.
                    state = (int)SetBoardInfoState.EndSuccess;
                }
                // Runs the first state in this call; later states run when Process is called
                // again, with rcvd holding the reply for the states that use it.
                Process();
                return ErrorLog.NO_ERROR_TO_LOG;
            }
        }
        /// <summary>
        /// A request state enqueues a message and returns. A skipped step calls GoToNextStep, and a
        /// jump assigns state and calls Process recursively, so the target state runs in the same
        /// call. Reply states treat a null rcvd or a zero len as no reply and move on without
        /// writing or parsing.
        /// </summary>
        public override void Process(byte[] rcvd = null, int len = 0)
        {
            // Logs on every entry, including the recursive entries made by jumps.
            nucore.logman.OutDebugString("SetBoardInfo Enter state " + (SetBoardInfoState)state);
            switch ((SetBoardInfoState)state)
            {
                case SetBoardInfoState.SetBrdInfo:                    
                    // payload, payload_len and payload_max are declared in this case but share the
                    // whole switch scope. Every other case reuses them and resets them before
                    // calling MsgFactory.
                    byte[] payload = null;
                    int payload_len = 0;
                    int payload_max = 0;
                    // Sends boardInfo together with lic_array[0] only; entries 1 onward go out
                    // separately in SetLicence.
                    MsgFactory.Create_SetDeviceBoardInfo(device.Protocol, device.devinfo.boardInfo, device.devinfo.lic_array[0], ref payload, ref payload_len, ref payload_max);
                    // Set messages use TIMEOUT_RESPONSE_MANDATORY_MS and the device's current
                    // async mode. The read-back requests further down force bAllMsg off instead.
                    nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_MANDATORY_MS);
                    break;
                case SetBoardInfoState.ReqAdvPage0:
                    // Prepares the IO page index for SetDeviceIO, which writes from page 1 onward.
                    idx_pg = 1;
                    // Below AMPLI_PINAUX this page is neither read nor rewritten.
                    if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.AMPLI_PINAUX))
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_GetDeviceAdvancedBoardInfo((byte)AdvancedBoardInfoEnums.PAGE_1, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.SetAdvPage0:
                    // The set message is built from the page just read in rcvd plus
                    // device.devinfo, so the device's current page is the base for the write. With
                    // no reply the write is skipped.
                    if (rcvd != null && len != 0)
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_SetDeviceAdvancedBoardInfo(device.Protocol, (uint)nucore.SWRevision, device.devinfo, rcvd, (byte)AdvancedBoardInfoEnums.PAGE_1, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_MANDATORY_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.ReqAdvPage1:
                    // SETLICENCEARRAY stops the advanced page writes after PAGE_1 and continues at
                    // the daughter board write.
                    if (init_data.op == SetBoardInfoEnum.SETLICENCEARRAY)
                    {
                        state = (int)SetBoardInfoState.ReqDaughter;
                        Process();
                    }
                    else
                    {
                        // PAGE_2 and PAGE_3 are only read and rewritten on firmware from
                        // PREMIC_LIB on.
                        if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.PREMIC_LIB))
                        {
                            payload = null;
                            payload_len = 0;
                            payload_max = 0;
                            MsgFactory.Create_GetDeviceAdvancedBoardInfo((byte)AdvancedBoardInfoEnums.PAGE_2, ref payload, ref payload_len, ref payload_max);
                            nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                        }
                        else
                            GoToNextStep();
                    }
                    break;
                case SetBoardInfoState.SetAdvPage1:
                    if (rcvd != null && len != 0)
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_SetDeviceAdvancedBoardInfo(device.Protocol, (uint)nucore.SWRevision, device.devinfo, rcvd, (byte)AdvancedBoardInfoEnums.PAGE_2, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_MANDATORY_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.ReqAdvPage2:
                    if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.PREMIC_LIB))
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_GetDeviceAdvancedBoardInfo((byte)AdvancedBoardInfoEnums.PAGE_3, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                // Same read-modify-write as the earlier pages, applied to PAGE_3.
                case SetBoardInfoState.SetAdvPage2:
                    if (rcvd != null && len != 0)
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_SetDeviceAdvancedBoardInfo(device.Protocol, (uint)nucore.SWRevision, device.devinfo, rcvd, (byte)AdvancedBoardInfoEnums.PAGE_3, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode,PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_MANDATORY_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.ReqDaughter:
                    // Daughter info is written only when the operation is not SETBOARDINFO, the
                    // firmware reaches DAUGHTERSN and the device has a daughter board.
                    if (init_data.op!= SetBoardInfoEnum.SETBOARDINFO && device.FWRevision >= CommonDef.GetFWRevChange(RevChange.DAUGHTERSN) && device.HasDaughterBoard)
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_GetDaughterBoardInfo(ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.SetDaughterInfo:
                    if (rcvd != null && len != 0)
                    {
                        // daughterInfo is first filled from the main boardInfo, so the daughter
                        // write is built from the main board's values together with the reply in
                        // rcvd.
                        device.devinfo.daughterInfo.CopyFrom(device.devinfo.boardInfo);
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_SetDaughterBoardInfo(device.Protocol, (uint)nucore.SWRevision, device.devinfo.daughterInfo, rcvd, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_MANDATORY_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.SetDeviceIO:
                    // SETMIC and SETLICENCEARRAY skip the IO pages, the licence write and the
                    // board info read-back, and continue at the daughter board read.
                    if (init_data.op == SetBoardInfoEnum.SETMIC || init_data.op == SetBoardInfoEnum.SETLICENCEARRAY)
                    {
                        state = (int)SetBoardInfoState.ReqDaughterInfo; 
                        Process();
                    }
                    else
                    {
                        // IO pages are written only when bIOInfo asks for them, the firmware
                        // reaches _16CHANNEL and either channel count exceeds NUMCHDSP_MAX, so
                        // more than one page is needed.
                        if (init_data.bIOInfo && device.FWRevision >= CommonDef.GetFWRevChange(RevChange._16CHANNEL) && (device.devinfo.boardInfo.num_HW_in > CommonDef.NUMCHDSP_MAX || device.devinfo.boardInfo.num_HW_out > CommonDef.NUMCHDSP_MAX))
                        {
                            payload = null;
                            payload_len = 0;
                            payload_max = 0;
                            // The high-level protocol carries idx_pg inside a hierarchic payload;
                            // the standard protocol passes idx_pg as an argument of EnqueueMsg
                            // instead.
                            if (device.Protocol == ProtocolTypeMan.HIGHLEVEL)
                            {
                                MsgFactory.Create_SetDeviceIOInfo_HL(device.count_msg, device.devinfo.boardInfo, idx_pg, ref payload, ref payload_len, ref payload_max);
                                nucore.EnqueueMsg(device, opcode, PayloadVerMan.HIERARCHIC, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_MANDATORY_MS);
                            }
                            else
                            {
                                MsgFactory.Create_SetDeviceIOInfo(device.devinfo.boardInfo, idx_pg, ref payload, ref payload_len, ref payload_max);
                                nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), idx_pg, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_MANDATORY_MS);
                            }
                        }
                        else
                        {
                            // With no IO pages to write, this jumps past SetDeviceIO_EndLoop and
                            // SetLicence, so SetLicence only runs after an IO page loop finishes.
                            state = (int)SetBoardInfoState.ReqBoardInfo; 
                            Process();
                        }
                    }
                    break;
                case SetBoardInfoState.SetDeviceIO_EndLoop:
                    // NoPage is the larger channel count divided by NUMCHDSP_MAX, rounded up. For
                    // example, 20 inputs, 12 outputs and NUMCHDSP_MAX of 8 give ceil(20/8) = 3.
                    // idx_pg starts at 1, so pages 1 and 2 are written and the loop exits when
                    // idx_pg reaches 3.
                    int NoPage = (int)Math.Ceiling((double)(Math.Max(device.devinfo.boardInfo.num_HW_in, device.devinfo.boardInfo.num_HW_out)) / (double)(CommonDef.NUMCHDSP_MAX));
                    idx_pg++;
                    // Firmware below _16CHANNEL forces NoPage to 0, so the loop ends at once.
                    if (device.FWRevision < CommonDef.GetFWRevChange(RevChange._16CHANNEL)) NoPage = 0;
                    if (idx_pg < NoPage)
                    {
                        state = (int)SetBoardInfoState.SetDeviceIO; 
                        Process();
                    }
                    else
                    {
                        // idx_pg is cleared on exit; ReturnBoardInfo sets it back to 1 before the
                        // IO pages are read.
                        idx_pg = 0;
                        GoToNextStep();
                    }
                    break;
                case SetBoardInfoState.SetLicence:
                    // Runs only when Init received a licence array and the firmware reaches
                    // LICENCE.
                    if (init_data.bSendLicence && device.FWRevision >= CommonDef.GetFWRevChange(RevChange.LICENCE))
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        ulong[] licarray = new ulong[12];
                        // Sends lic_array[1] to lic_array[12], so lic_array needs at least 13
                        // entries or Array.Copy throws. ReturnLicenceArray writes back into the
                        // same range.
                        Array.Copy(device.devinfo.lic_array, 1, licarray, 0, licarray.Length);
                        MsgFactory.Create_SendLicenceArray(device.Protocol, device.SN, licarray, licarray.Length, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_MANDATORY_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.ReqBoardInfo:
                    // Without bUpdateAtEnd the whole read-back block is skipped and the machine
                    // ends here.
                    if (init_data.bUpdateAtEnd)
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_GetDeviceBoardInfo(device.FWRevision, nucore.SWRevision, nucore.man.ID, NativeUtility.GetNTPTimeStamp_Wrapper(), ref payload, ref payload_len, ref payload_max);
                        // The request carries the firmware and software revisions, the manager ID
                        // and an NTP time stamp. It goes to DEV_BROADCAST_ADDRESS rather than
                        // device.ID.
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, CommonDef.DEV_BROADCAST_ADDRESS, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                    }
                    else
                        End(ErrorLog.NO_ERROR_TO_LOG);
                    break;
                case SetBoardInfoState.ReturnBoardInfo:
                    if (rcvd != null && len > 0)
                    {
                        // Fills boardInfo and lic_array[0] from the reply; the checks below use
                        // these new values.
                        MsgParser.Parse_GetDeviceBoardInfo(device.FWRevision, rcvd, len, ref device.devinfo.boardInfo, ref device.devinfo.lic_array[0]);
                        device.devinfo.bBoardInfoDone = true;
                        // NMCT-4852
                        if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.FRAMESIZE))
                        {
                            // On firmware below FRAMESIZE, a clock value of 2 marks the second
                            // availableSR entry as true before InitAllocVect runs.
                            if (device.devinfo.boardInfo.clock == 2)
                                device.devinfo.fwInfo.availableSR[1] = true;
                        }
                        device.devinfo.fwInfo.InitAllocVect();
                        // Check if (MID & DID) or only (MID) are correct
                        bool idOK = Utility.IsDeviceIDCompatible(device.FWType, device.devinfo.boardInfo.manufacturer_id, nucore.man.ID, false);
                        // An incompatible manufacturer ID ends the machine with ERR_WRONG_DEVICEID
                        // and breaks without GoToNextStep, so no further reads are sent.
                        if (!idOK)
                        {
                            End(ErrorLog.ERR_WRONG_DEVICEID);
                            break;
                        }
                    }
                    // idx_pg restarts at 1 for the IO page reads. A missing reply still continues
                    // with the next step.
                    idx_pg = 1;
                    GoToNextStep();
                    break;
                case SetBoardInfoState.ReqIOInfo:
                    // IO pages are read only on _16CHANNEL firmware when either channel count is
                    // over 8.
                    if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange._16CHANNEL) && (device.devinfo.boardInfo.num_HW_in > 8 || device.devinfo.boardInfo.num_HW_out > 8))
                    {                        
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        if (device.Protocol == ProtocolTypeMan.HIGHLEVEL)
                        {
                            MsgFactory.Create_GetDeviceIOInfo_HL(device.count_msg, idx_pg, ref payload, ref payload_len, ref payload_max);
                            nucore.EnqueueMsg(device, opcode, PayloadVerMan.HIERARCHIC, payload, payload_len, payload_max, device.ID, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                        }
                        else
                        {
                            MsgFactory.Create_GetDeviceIOInfo(ref payload, ref payload_len, ref payload_max);
                            nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), idx_pg, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                        }
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.ReturnIOInfo:
                    // bNext stops GoToNextStep from running after the recursive Process call,
                    // which has already enqueued the next page's request.
                    bool bNext = true;
                    if (rcvd != null && len != 0)
                    {                        
                        if (device.Protocol == ProtocolTypeMan.HIGHLEVEL)
                        {
                            MsgParser.Parse_GetDeviceIOInfo_HL(rcvd, len, ref device.devinfo.boardInfo);
                        }
                        else
                        {
                            MsgParser.Parse_GetDeviceIOInfo(rcvd, len, idx_pg, ref device.devinfo.boardInfo);
                        }                        
                        idx_pg++;
                        // The count is recomputed from the values just parsed. With NUMCHDSP_MAX
                        // of 8 and at most 12 channels, NoPageIO is 2: after page 1 is parsed,
                        // idx_pg becomes 2 and the loop ends.
                        int NoPageIO = (int)Math.Ceiling((double)(Math.Max(device.devinfo.boardInfo.num_HW_in, device.devinfo.boardInfo.num_HW_out)) / (double)(CommonDef.NUMCHDSP_MAX));
                        if (idx_pg < NoPageIO)
                        {
                            state = (int)SetBoardInfoState.ReqIOInfo; 
                            bNext = false;
                            Process();
                        }                            
                    }
                    if (bNext)
                    {
                        GoToNextStep();
                    }
                    break;

                case SetBoardInfoState.ReqAdvInfoPg0:
                    if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.AMPLI_PINAUX))
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_GetDeviceAdvancedBoardInfo((byte)AdvancedBoardInfoEnums.PAGE_1, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.ReturnAdvInfoPg0:
                    if (rcvd != null && len != 0)
                    {
                        // Parsed values go straight into device.devinfo; with no reply the current
                        // values stay.
                        MsgParser.Parse_GetDeviceAdvancedBoardInfo(device.FWRevision, rcvd, len, (int)AdvancedBoardInfoEnums.PAGE_1, device.devinfo);                        
                    }
                    GoToNextStep();
                    break;
                case SetBoardInfoState.ReqAdvInfoPg1:
                    if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.PREMIC_LIB))
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_GetDeviceAdvancedBoardInfo((byte)AdvancedBoardInfoEnums.PAGE_2, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.ReturnAdvInfoPg1:
                    if (rcvd != null && len != 0)
                    {
                        MsgParser.Parse_GetDeviceAdvancedBoardInfo(device.FWRevision, rcvd, len, (int)AdvancedBoardInfoEnums.PAGE_2, device.devinfo);
                    }
                    GoToNextStep();
                    break;
                case SetBoardInfoState.ReqAdvInfoPg2:
                    if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.PREMIC_LIB))
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_GetDeviceAdvancedBoardInfo((byte)AdvancedBoardInfoEnums.PAGE_3, ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);

                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.ReturnAdvInfoPg2:
                    if (rcvd != null && len != 0)
                    {
                        MsgParser.Parse_GetDeviceAdvancedBoardInfo(device.FWRevision, rcvd, len, (int)AdvancedBoardInfoEnums.PAGE_3, device.devinfo);
                        // GPIO types are initialised from pin_gpio only after PAGE_3 has been
                        // parsed.
                        device.gpio.InitType(device.devinfo.boardInfo.pin_gpio);
                    }
                    GoToNextStep();
                    break;
                case SetBoardInfoState.ReqDaughterInfo:
                    // Same gate as ReqDaughter: not for SETBOARDINFO, and only on DAUGHTERSN
                    // firmware with a daughter board.
                    if (init_data.op != SetBoardInfoEnum.SETBOARDINFO && device.FWRevision >= CommonDef.GetFWRevChange(RevChange.DAUGHTERSN) && device.HasDaughterBoard)
                    {
                        payload = null;
                        payload_len = 0;
                        payload_max = 0;
                        MsgFactory.Create_GetDaughterBoardInfo(ref payload, ref payload_len, ref payload_max);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                    }
                    else
                        GoToNextStep();
                    break;
                case SetBoardInfoState.ReturnDaughterInfo:
                    if (rcvd != null && len != 0)
                    {
                        MsgParser.Parse_GetDaughterBoardInfo(device.FWRevision, rcvd, len, device.devinfo.daughterInfo);
                    }
                    GoToNextStep();
                    break;
                case SetBoardInfoState.ReqLicenceArray:
                    // SETLICENCEARRAY and SETMIC end here without reading the licence array.
                    if (init_data.op ==SetBoardInfoEnum.SETLICENCEARRAY || init_data.op == SetBoardInfoEnum.SETMIC)
                    {
                        //Don't need the licence
                        state = (int)SetBoardInfoState.EndSuccess;
                        Process();
                    }
                    else
                    {
                        if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.LICENCE))
                        {
                            payload = null;
                            payload_len = 0;
                            payload_max = 0;
                            MsgFactory.Create_GetLicenceArray(ref payload, ref payload_len, ref payload_max);
                            nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, payload, payload_len, payload_max, device.ID, new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.DO_NOT_PAUSE, CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS);
                        }
                        else
                            GoToNextStep();
                    }
                    break;
                case SetBoardInfoState.ReturnLicenceArray:
                    if (rcvd != null && len != 0)
                    {
                        // Parses 12 entries tied to device.SN and stores them at lic_array[1] to
                        // lic_array[12], the range SetLicence sends. lic_array[0] comes from
                        // ReturnBoardInfo.
                        ulong[] licarray = new ulong[12];
                        MsgParser.Parse_GetLicenceArray(rcvd, len, device.SN, licarray, licarray.Length);
                        Array.Copy(licarray, 0, device.devinfo.lic_array, 1, licarray.Length);
                    }
                    GoToNextStep();
                    break;
                case SetBoardInfoState.EndSuccess:
                    End(ErrorLog.NO_ERROR_TO_LOG);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Calls base.End first, then refreshes the GUI if bUpdateAtEnd is set. It shows Done only
        /// when bShowDone is set and err is NO_ERROR_TO_LOG. It returns NO_ERROR_TO_LOG whatever
        /// err is.
        /// </summary>
        public override ErrorLog End(ErrorLog err)
        {
            base.End(err);
            // TO UPDATE GUI
            if(init_data.bUpdateAtEnd)
                nucore.MainWin.UpdateGUI_onBoardSettingsChanged();
            if (init_data.bShowDone && err == ErrorLog.NO_ERROR_TO_LOG)
                nucore.ShowMessageBox(ref_hWnd, MessageBoxType.OK, MessageBoxButton.OK, "Done");
            return ErrorLog.NO_ERROR_TO_LOG;
        }
    }
}
