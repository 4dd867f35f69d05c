/*
 * Runs a device's start-up queries as a state machine. Each request state builds a message with
 * MsgFactory and queues it through nucore, and the paired return state parses the reply into
 * device.devinfo or the device parameters before moving on. Init takes a snapshot of the device's
 * serial and pin counts, then calls Process, which calls itself again whenever a state jumps or
 * skips ahead. The short path from the boot option stops after the advanced board info, and FW
 * type NONBEIND stops after the DHCP step; the full path goes on through power status, audio data,
 * limiter bypass, per-pin outputs and a loop over hardware preset positions. Within this code End
 * is called on success, vendor mismatch or serial mismatch; it sets the device up or marks its
 * identity, logs the result and, on success, runs follow-up firmware and database checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonDefLibrary;
using Shared;

namespace veltaVik.DataManager.StateMachine
{
    /// <summary>
    /// Each state either queues one request or handles its reply. The counters idx_ch, idx_lv and
    /// idx_pg are not declared here, so they are inherited from StateMachineManager.
    /// </summary>
    public class StateMachine_GetInitInfo : StateMachineManager
    {/*
     * 기기가 부팅할 때, 다음 주요 정보를 읽어옴
     * FW 버전, 제품 사양, 네트워크 정보, power error 상태, DHCP/static 설정 상태, current HW 입출력 선택 
     */
        public StateMachine_GetInitInfo(NUCoreApp obj, DeviceParams dev, uint _opcode) : base(obj, dev, _opcode)
        { 
            // Defaults so the fields are never null; Init replaces init_data with a new snapshot
            // on every run.
            init_data = new InitData();
            bStartKeepAlive = true;
            idx_pkg = 0;
            hwpreset_curr_sel = new int[8];
        }

        /// <summary>
        /// Holds the device values Init takes before any reply is parsed, plus the caller's
        /// options. ReturnBoardInfo compares SN and the pin counts with what the board reports, and
        /// End reads bInit and bShowInEventView.
        /// </summary>
        public class InitData
        {
            /// <summary>
            /// Zero means no serial was known when Init ran, which skips the serial match in
            /// ReturnBoardInfo; any other value must equal the board's reported SN.
            /// </summary>
            public UInt64 SN;
            public CommonDefLibrary.FWType fw_type;
            public Int32 num_preset;
            /// <summary>
            /// Forced to true in ReturnBoardInfo when a pin count changes; End passes its negation
            /// to InitAllocParams.
            /// </summary>
            public bool bInit;
            /// <summary>
            /// When true, ReqNameID and ReqAdvInfoPg0 jump ahead and ReturnAdvInfoPg1 goes straight
            /// to EndSuccess, so only the firmware, board and advanced page 1 info are read.
            /// </summary>
            public bool bShortPath;
            /// <summary>
            /// Makes End write a second, event-view log entry for this run.
            /// </summary>
            public bool bShowInEventView;

            public int num_pinin;
            public int num_pinout;
        }
        InitData init_data;
        /// <summary>
        /// Set true in the constructor and in Init and not changed elsewhere here, so End restarts
        /// keep-alive on every NOERROR or RESCUEMODE exit.
        /// </summary>
        bool bStartKeepAlive;
        /// <summary>
        /// Selector sent by Create_SendCurrSelHWPreset during the hardware preset loop. Only the
        /// first three slots are set: slot 0 stays 1, and slots 1 and 2 count positions like an
        /// odometer.
        /// </summary>
        int[] hwpreset_curr_sel;
        /// <summary>
        /// Package index for the multi-part custom FIR fetch; reset to 0 in HWPreset_ReturnFIRIn
        /// and incremented on each NOTFIN reply.
        /// </summary>
        int idx_pkg;

        /// <summary>
        /// Returns NOERROR in every case; failures show up later through End. _state is stored as
        /// retstate, and End treats a zero retstate.opcode with NOERROR as the initial discovery
        /// run and refreshes the discovery list.
        /// </summary>
        public CommonDefLibrary.ErrorLog Init(bool bInit, bool bShowInEventView, bool bShortPath, int mockid, StateMachineReturnState _state)
        {
            ErrorLog ret = ErrorLog.NOERROR;

            base.Init(72000);   
            retstate = _state;

            init_data = new InitData();
            init_data.bInit = bInit;
            init_data.bShortPath = bShortPath;
            init_data.bShowInEventView = bShowInEventView;

            bStartKeepAlive = true;

            // Read before the board info reply overwrites device data, so these are the values
            // known before this run.
            init_data.SN = device.SN;
            init_data.fw_type = device.FWType;
            init_data.num_preset = device.devinfo.fwInfo.num_preset;
            init_data.num_pinin = device.NumPinIn;
            init_data.num_pinout = device.NumPinOut;

            // Starts the sequence by running the current state with no reply data.
            Process();   
            return ret;
        }

        /// <summary>
        /// States are taken in declaration order, and each Req is followed by the Return that
        /// parses its reply. Jumps assign state directly and call Process again, so adding a value
        /// moves every step after it.
        /// </summary>
        private enum GetInitInfoState
        {
            ReqFWInfo = 0, ReturnFWInfo,
            ReqBoardInfo, ReturnBoardInfo,
            ReqNameID,ReturnNameID,
            ReqAdvInfoPg0,ReturnAdvInfoPg0,
            ReqAdvInfoPg1,ReturnAdvInfoPg1,
            ReqEthernetInfo, ReturnEthernetInfo,
            SetDHCP, ReturnDHCP,            
            Bootloeader_ExitPath,
            ReqPowerStatus, ReturnPowerStatus,
            ReqAudioData, ReturnAudioData,
            ReqLimiterBypass, ReturnLimiterBypass,
            ReqPinOutput, ReturnPinOutput,
            ReqHWPresetSel, ReturnHWPresetSel,
            ReqHWPresetBlockInfo, ReturnHWPresetBlockInfo,
            HWPreset_FirstEntry,
            HWPreset_FIRIn_InitLoop,
            HWPreset_ReqFIRIn, HWPreset_ReturnFIRIn,
            HWPreset_ReqFIRInCustom, HWPreset_ReturnFIRInCustom,
            HWPreset_EndLoop,
            HWPreset_LastEntry,
            EndSuccess,
            NumState
        };

        
        
        /// <summary>
        /// Dispatches on the current state. Request states queue a message and break, and the reply
        /// reaches the matching Return state as rcvd and len. Jumps call Process with no data, and
        /// every jump target is a request or end state that does not read rcvd.
        /// </summary>
        public override void Process(byte[] rcvd = null, int len = 0)
        {

            switch ((GetInitInfoState)state)
            {
                case GetInitInfoState.ReqFWInfo: // 현재 FW 버전벗 읽는다. -->  fw type은 FW 버전에서 판단 (rcvd)
                    {
                        byte[] payload = null;
                        int outlen = 0;
                        int len_tobe_allocated = 0;

                        MsgFactory.Create_GetDeviceFWInfo(ref payload, ref outlen, ref len_tobe_allocated);
                        // Sent to the broadcast address, as are the board info and name requests;
                        // the later requests are addressed to device.ID.
                        nucore.EnqueueMsg(device, (uint)opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated,
                           CommonDef.DEV_BROADCAST_ADDRESS, new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false));
                        break;
                    }
                case GetInitInfoState.ReturnFWInfo:
                    {
                        // Fills device.devinfo.fwInfo, whose sample rates and pin counts
                        // ReturnBoardInfo may adjust next.
                        MsgParser.Parse_GetDeviceFWInfo(rcvd, len, ref device.devinfo.fwInfo);

                        GoToNextStep();
                        break;
                    }
                case GetInitInfoState.ReqBoardInfo: // 부가적인 board 정보를 읽는다.
                    {
                        byte[] payload = null;
                        int outlen = 0;
                        int len_tobe_allocated = 0;

                        // The request carries the host software revision, nucore.man.ID and an NTP
                        // timestamp along with the device firmware revision.
                        MsgFactory.Create_GetDeviceBoardInfo(device.FWRevision, nucore.SWRevision, nucore.man.ID, NativeUtility.GetNTPTimeStamp_Wrapper(), ref payload, ref outlen, ref len_tobe_allocated);
                        nucore.EnqueueMsg(device, (uint)opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated,
                           CommonDef.DEV_BROADCAST_ADDRESS, new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false));
                        break;
                    }
                case GetInitInfoState.ReturnBoardInfo:
                    {
                        // Also fills the first entry of lic_array.
                        MsgParser.Parse_GetDeviceBoardInfo(device.FWRevision,rcvd, len, ref device.devinfo.boardInfo, ref device.devinfo.lic_array[0]);
                        device.devinfo.bBoardInfoDone = true;

                        device.devinfo.SetDeviceLogo();

                        // Only firmware older than the FRAMESIZE revision change gets this
                        // adjustment; there, a clock value of 2 marks the second entry of
                        // availableSR as available.
                        if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.FRAMESIZE))
                        {
                            //detect the correct sample rate for  old boards
                            if (device.devinfo.boardInfo.clock == 2)
                            {
                                device.devinfo.fwInfo.availableSR[1] = true;				
                            }
                        }

                        // A pin count of zero falls back to the board's hardware count, capped at
                        // NUMCHSW_MAX, so a board reporting more pins than NUMCHSW_MAX gets
                        // exactly NUMCHSW_MAX.
                        if (device.NumPinIn == 0)
                            device.devinfo.fwInfo.num_pinin = Math.Min(CommonDef.NUMCHSW_MAX, device.devinfo.boardInfo.num_HW_in);
                        if(device.NumPinOut == 0)
                            device.devinfo.fwInfo.num_pinout = Math.Min(CommonDef.NUMCHSW_MAX, device.devinfo.boardInfo.num_HW_out);

                        //// reallocate num HW pin depending
                        if (init_data.num_pinin != device.NumPinIn || init_data.num_pinout != device.NumPinOut)
                        {
                            // A change in either pin count since Init forces a full
                            // initialisation, which End carries into InitAllocParams, and
                            // reallocates the storage that depends on NUMCHSW_MAX.
                            init_data.bInit = true;
                            device.InitAlloc_NUMCHSW_MAX_Depending();

                        }


                        // Runs after the pin counts are settled above.
                        device.devinfo.fwInfo.InitAllocVect();
                        // For firmware below the IsDMAT_FLAG revision change, IsDMAT32 is set from
                        // CoreVer: true only when it equals 196, false otherwise.
                        if(device.FWRevision < CommonDef.GetFWRevChange(RevChange.IsDMAT_FLAG))
                        {
                            if(device.devinfo.boardInfo.CoreVer == 196)
                            {
                                device.devinfo.fwInfo.IsDMAT32 = true;
                            }
                            else
                            {
                                device.devinfo.fwInfo.IsDMAT32 = false;
                            }
                        }

                        // On a vendor mismatch the run ends with INVALIDVENDOR. The break skips
                        // GoToNextStep, so no further requests go out, and End renames the device
                        // from its serial.
                        bool bidvalidity = Utility.IsDeviceIDCompatible(device.FWType, device.devinfo.boardInfo.manufacturer_id, nucore.man.ID, false );
                        if (!bidvalidity)
                        {
                            End(ErrorLog.INVALIDVENDOR);

                            break;
                        }

                        
                        // Example: if Init captured 0x1234 and the board reports 0x1235, the run
                        // ends with INVALIDDEVICE; on a match the devinfo is added to
                        // nucore.discovery_prelist. A zero snapshot skips both.
                        if (init_data.SN != 0) // re-init the same device
                        {
                            if (init_data.SN != device.devinfo.boardInfo.SN)
                            {
                                End(ErrorLog.INVALIDDEVICE);

                                break;
                            }
                            else
                            {
                                nucore.discovery_prelist.Add(device.devinfo);
                            }
                        }

                        GoToNextStep();
                        break;
                    }
                case GetInitInfoState.ReqNameID:
                    {

                        // Skips the name and ID request; ReqAdvInfoPg0 then forwards again to
                        // ReqAdvInfoPg1 because the flag is still set.
                        if (init_data.bShortPath) // boot option에서 진입한 경우
                        {
                            state = (int)GetInitInfoState.ReqAdvInfoPg0;
                            Process();
                        }
                        else
                        {
                            byte[] payload = null;
                            int outlen = 0;
                            int len_tobe_allocated = 0;

                            MsgFactory.Create_GetDeviceNameAndID(ref payload, ref outlen, ref len_tobe_allocated);
                            nucore.EnqueueMsg(device, (uint)opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated,
                              CommonDef.DEV_BROADCAST_ADDRESS, new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false));
                        }
                        break;
                    }
                case GetInitInfoState.ReturnNameID:
                    {
                        MsgParser.Parse_GetDeviceNameAndID(rcvd, len, device.devinfo);
                        device.SetSOLNEREXModel(); // device name parsed
                        GoToNextStep();
                        break;
                    }
                case GetInitInfoState.ReqAdvInfoPg0:
                    {
                        if (init_data.bShortPath) // boot option에서 진입한 경우
                        {
                            state = (int)GetInitInfoState.ReqAdvInfoPg1;
                            Process();
                        }
                        else
                        {
                            // Page 0 is requested only from firmware at or above the AMPLI_PINAUX
                            // revision change; otherwise the state advances without sending
                            // anything.
                            if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.AMPLI_PINAUX))
                            {
                                byte[] payload = null;
                                int outlen = 0;
                                int len_tobe_allocated = 0;

                                MsgFactory.Create_GetDeviceAdvancedBoardInfo(0, ref payload, ref outlen, ref len_tobe_allocated);
                                nucore.EnqueueMsg(device, opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated, device.ID,
                                   new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false));
                            }
                            else
                            {
                                GoToNextStep();
                            }
                        }
                        break;
                    }
                case GetInitInfoState.ReturnAdvInfoPg0:
                    {
                        // When no reply data is present, parsing is skipped and the sequence still
                        // advances.
                        if (rcvd != null && len != 0)
                       {
                            MsgParser.Parse_GetDeviceAdvancedBoardInfo(device.FWRevision, rcvd, len,
                                0, device.devinfo);
                       }

                        GoToNextStep();

                        break;
                       
                    }
                case GetInitInfoState.ReqAdvInfoPg1:
                    {
                        // Gated on the PREMIC_LIB revision change. This is the only advanced page
                        // requested on the short path.
                        if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.PREMIC_LIB))
                        {
                            byte[] payload = null;
                            int outlen = 0;
                            int len_tobe_allocated = 0;

                            MsgFactory.Create_GetDeviceAdvancedBoardInfo(1, ref payload, ref outlen, ref len_tobe_allocated);
                            nucore.EnqueueMsg(device, opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated, device.ID,
                               new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false));
                        }else
                        {
                            GoToNextStep();
                        }
                        break;
                    }
                case GetInitInfoState.ReturnAdvInfoPg1:
                    {
                        if (rcvd != null && len != 0)
                        {
                            MsgParser.Parse_GetDeviceAdvancedBoardInfo(device.FWRevision, rcvd, len,
                                1, device.devinfo);
                        }


                         // On the short path the run ends here with success, skipping Ethernet,
                         // DHCP and every later step.
                         if (init_data.bShortPath) // boot option
                        {
                            state = (int)GetInitInfoState.EndSuccess;
                            Process();
                        }else
                        {
                            GoToNextStep();
                        }
                        break;
                    }
                case GetInitInfoState.ReqEthernetInfo:
                    {
                        byte[] payload = null;
                        int outlen = 0;
                        int len_tobe_allocated = 0;

                        MsgFactory.Create_GetEthernetInfo(ref payload, ref outlen, ref len_tobe_allocated);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated, device.ID,
                           new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false));
                        break;
                    }
                case GetInitInfoState.ReturnEthernetInfo:
                    {
                        // Fills comm_info; the SetDHCP step reads bUseDHCP from it, and End logs
                        // its Address.
                        MsgParser.Parse_GetEthernetInfo(rcvd, len, device.devinfo.comm_info);

                        GoToNextStep();


                        break;
                    }
                case GetInitInfoState.SetDHCP:
                    {

                        // DHCP is always requested on. A device already using DHCP advances
                        // directly; otherwise the change is handed to a separate state machine for
                        // this one device.
                        bool setDHCP = true;
                        if (!(device.devinfo.comm_info.bUseDHCP == setDHCP))
                        {
                            List<DeviceParams> _lstDev = new List<DeviceParams>();
                            _lstDev.Add(device);

                            List<bool> _lstdhcp = new List<bool>();
                            _lstdhcp.Add(setDHCP);

                            // The return state names this machine's opcode and ReturnDHCP, so the
                            // DHCP change comes back to ReturnDHCP when it finishes.
                            nucore.sm_ChangeDHCP.Init(_lstDev, _lstdhcp, null, new StateMachineReturnState(opcode, (int)GetInitInfoState.ReturnDHCP, device));
                        }
                        else
                        {
                            GoToNextStep();
                        }

                        break;
                    }
                case GetInitInfoState.ReturnDHCP:
                    {
                        GoToNextStep();
                        break;
                    }
                // FW type NONBEIND ends the run with success here, so power status, audio, pin
                // outputs and hardware presets are not read.
                case GetInitInfoState.Bootloeader_ExitPath:
                    {
                        if (device.FWType == FWType.NONBEIND)
                        {
                            state = (int)GetInitInfoState.EndSuccess;
                            Process();
                        }
                        else
                        {
                            GoToNextStep();
                        }
                        break;
                    }
                case GetInitInfoState.ReqPowerStatus:
                    {

                        // Hands control to the device's DSP-ready wait, with this opcode and
                        // ReturnPowerStatus as the return target; nothing is queued here.
                        device.StateMachine_WaitForDSPReady_Init(120000, opcode, (int)GetInitInfoState.ReturnPowerStatus, device);

                        break;
                    }
                case GetInitInfoState.ReturnPowerStatus:
                    {
                        GoToNextStep();
                        break;
                    }
                case GetInitInfoState.ReqAudioData:
                    {
                        byte[] payload = null;
                        int outlen = 0;
                        int len_tobe_allocated = 0;

                        MsgFactory.Create_GetAudioDataInfo(device.FWRevision, ref payload, ref outlen, ref len_tobe_allocated);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated, device.ID,
                           new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false), -1, -1, DevicePauseStreaming.NONE, 5000);
                        break;
                    }
                case GetInitInfoState.ReturnAudioData:
                    {
                        // bValid is set before parsing. The parse fills the audio settings and the
                        // FIR, limiter and hardware limiter alignment flags in genparams.
                        device.new_params.bValid = true;

                        MsgParser.Parse_GetAudioDataInfo(device.FWRevision, rcvd, len, device.devinfo.audio_settings,
                            ref device.genparams.bFIRAlign, ref device.genparams.bLimAlign, ref device.genparams.bLimHWAlign,
                            device.genparams.source);
                        // Evaluated after the parse, so it uses the audio data just read.
                        device.new_params.bStandbyDefParams_onDevice = nucore.CheckForDefaultStandbyParams(device);
                        // Resets the channel counter.
                        idx_ch = 0;
                        GoToNextStep();
                        break;
                    }
                case GetInitInfoState.ReqLimiterBypass:
                    {
                        // Only the first package is requested, with index 0 used for both the
                        // message and the package.
                        int idxpkg = 0; //first package
                        int idx = 0;
                        byte[] payload = null;
                        int outlen = 0;
                        int len_tobe_allocated = 0;
                        PayloadVerMan payload_ver = PayloadVerMan.Unknown;

                        MsgFactory.Create_GetOutModuleExternalChange(device.FWRevision, device.count_msg, idx, ref payload,
                               ref outlen, ref len_tobe_allocated, ref payload_ver);
                        nucore.EnqueueMsg(device, (uint)opcode, payload_ver, payload, outlen, len_tobe_allocated, device.ID,
                           new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false), idxpkg, -1, DevicePauseStreaming.NONE, 5000);

                        break;
                    }
                case GetInitInfoState.ReturnLimiterBypass:
                    {
                        if (rcvd != null && len > 0)
                        {
                            // The temporary parse target is built with the device's current sample
                            // rate; only the limiter bypass flag is kept from it.
                            ParseOutMod_TmpData outmodule_temp_data = new ParseOutMod_TmpData(device.GetSampleRate(FSSRGet.RCLOCK));

                            MsgParser.Parse_GetOutModuleExternalChange(device.FWRevision, rcvd, len, ref outmodule_temp_data);
                            device.new_params.bLimiterSWBypass = outmodule_temp_data.limiter.bBypass;
                        }

                        idx_ch = 0;
                        GoToNextStep();
                        break;
                    }
                case GetInitInfoState.ReqPinOutput:
                    {

                        // Splits the running channel into a package index and a channel within a
                        // DSP block: if NUMCHDSP_MAX were 4 and idx_ch 5, idx would be 1 and ich
                        // 1. The cast through double truncates, which matches integer division for
                        // non-negative idx_ch.
                        int idx = (int)((double)(idx_ch) / CommonDef.NUMCHDSP_MAX);
                        int ich = idx_ch % CommonDef.NUMCHDSP_MAX;

                        
                        byte[] payload = null;
                        int outlen = 0;
                        int len_tobe_allocated = 0;
                        PayloadVerMan payload_ver = PayloadVerMan.Unknown;

                        MsgFactory.Create_GetPinOutputDataFromDSP(device.FWRevision, device.count_msg, idx_lv, idx_ch, ich, ref payload,
                               ref outlen, ref len_tobe_allocated, ref payload_ver);
                        // Only the first channel of each block passes its package index to
                        // EnqueueMsg; the others pass -1.
                        if (ich != 0)
                            idx = -1;
                        nucore.EnqueueMsg(device, (uint)opcode, payload_ver, payload, outlen, len_tobe_allocated, device.ID,
                           new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false), idx, -1, DevicePauseStreaming.NONE, 5000);

                        break;
                    }
                case GetInitInfoState.ReturnPinOutput:
                    {

                        {
                            // ich here is the full channel index, not the index within a DSP
                            // block; the reply goes into the slot for the current level and
                            // channel.
                            int iLv = idx_lv;
                            int ich = idx_ch;
                            MsgParser.Parse_GetPinOutputDataFromDSP(device.FWRevision, ich, rcvd, len, ref device.pin_output[iLv][ich],
                               ref device.pin_amplifier[ich]);

                            // The codec array is rebuilt on channel 0, so each run starts with new
                            // entries sized by NumPinOut.
                            if(idx_ch == 0)
                            {
                                device.new_params.outcodec_onDevice = new CodecOutInfo[device.NumPinOut];
                                for (int isi = 0; isi < device.NumPinOut; isi++) device.new_params.outcodec_onDevice[isi] = new CodecOutInfo();
                            }
                                
                            device.new_params.outcodec_onDevice[ich].Copy(device.pin_output[iLv][ich].codec);
                            // Any channel whose codec gain differs from -6.0 clears
                            // bOutCodecGainOK; nothing in this state sets it back to true.
                            if (device.pin_output[iLv][ich].codec.gain != -6.0)
                                device.new_params.bOutCodecGainOK = false;
                        }
                      
                        // Loops back to ReqPinOutput until every output pin is read. With
                        // NumPinOut 2, channels 0 and 1 are requested, then idx_ch reaches 2 and
                        // the counters reset before advancing.
                        idx_ch++;
                        if (idx_ch < device.NumPinOut)
                        {
                            state = (int)GetInitInfoState.ReqPinOutput;
                            Process();
                        }
                        else
                        {
                            idx_pg = 0;
                            idx_ch = 0;
                            GoToNextStep();
                        }
                        break;

                    }
                case GetInitInfoState.ReqHWPresetSel:
                    {
                        // The preset selection is read only from firmware at or above the HWPRESET
                        // revision change that is not of type NONBEIND; otherwise the state
                        // advances without a request.
                        if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.HWPRESET) && device.FWType != FWType.NONBEIND ) // later revision 
                        {
                            byte[] payload = null;
                            int outlen = 0;
                            int len_tobe_allocated = 0;

                            MsgFactory.Create_GetCurrSelHWPreset(ref payload, ref outlen, ref len_tobe_allocated);
                            nucore.EnqueueMsg(device, opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated, device.ID,
                              new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false));
                        }
                        else
                        {
                            GoToNextStep();
                        }

                        break;
                    }
                case GetInitInfoState.ReturnHWPresetSel:
                    {
                        if (rcvd != null && len != 0)
                        {
                            // extHWctr is read later by the preset loop, through IsValid and
                            // num_pos.
                            MsgParser.Parse_GetCurrSelHWPreset(rcvd, len, device.extHWctr);
                        }

                        GoToNextStep();
                        break;
                    }
                case GetInitInfoState.ReqHWPresetBlockInfo:
                    {
                        if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.HWPRESET) && device.FWType != FWType.NONBEIND ) // later revision 
                        {
                            byte[] payload = null;
                            int outlen = 0;
                            int len_tobe_allocated = 0;

                            MsgFactory.Create_GetBlockInfoHWPreset(ref payload, ref outlen, ref len_tobe_allocated);
                            nucore.EnqueueMsg(device, opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated, device.ID,
                              new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false), -1);
                        }
                        else
                        {
                            GoToNextStep();
                        }
                        break;
                    }
                case GetInitInfoState.ReturnHWPresetBlockInfo:
                    {
                        if (rcvd != null && len != 0)
                        {
                            MsgParser.Parse_GetBlockInfoHWPreset(device.FWRevision, rcvd, len, device.extHWctr);
                        }

                        GoToNextStep();
                        break;
                    }
                case GetInitInfoState.HWPreset_FirstEntry:
                    {
                        // retrive all HW Preset in each settings number
                        device.new_params.bFIR_onDevice = false;
                        //this ordering is HIGHLY specific
                        hwpreset_curr_sel = new int[8];
                        // Slots 1 and 2 start at position 0 and are stepped in
                        // HWPreset_ReturnFIRInCustom.
                        hwpreset_curr_sel[0] = 1; // only use HW preset trigger
                        hwpreset_curr_sel[1] = 0;
                        hwpreset_curr_sel[2] = 0;

                        // The loop is skipped for firmware below the HWPRESET change, when
                        // fwInfo.bLiveDataPreset is false or when extHWctr is not valid;
                        // HWPreset_LastEntry then advances toward EndSuccess.
                        if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.HWPRESET)
                            || !device.devinfo.fwInfo.bLiveDataPreset || !device.extHWctr.IsValid)
                        {
                            state = (int)GetInitInfoState.HWPreset_LastEntry;
                            Process();
                        }
                        else
                        {
                            idx_ch = 0;
                            // idx_lv takes NumLiveMem and is sent as the live memory to select;
                            // HWPreset_EndLoop later sends nucore.CurrLiveMem instead.
                            idx_lv = device.NumLiveMem; // 이전값 backup

                            byte[] payload = null;
                            int outlen = 0;
                            int len_tobe_allocated = 0;

                            CommonMsgManager.MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision,
                                nucore.CurrLiveAudio, idx_lv, ref payload, ref outlen, ref len_tobe_allocated);
                            nucore.EnqueueMsg(device, opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated, device.ID,
                              new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, DevicePauseStreaming.NONE, 5000);
                        }
                        break;
                    }
                case GetInitInfoState.HWPreset_FIRIn_InitLoop:
                    {
                        byte[] payload = null;
                        int outlen = 0;
                        int len_tobe_allocated = 0;

                        // Sends the selector as it stands; each pass of the loop returns here
                        // after the selector is stepped.
                        MsgFactory.Create_SendCurrSelHWPreset(device.Protocol, hwpreset_curr_sel, true, false, ref payload,
                           ref outlen, ref len_tobe_allocated);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated, device.ID,
                          new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false), -1, -1, DevicePauseStreaming.NONE, 5000);
                        break;
                    }
                case GetInitInfoState.HWPreset_ReqFIRIn: //Req HW preset
                    {
                        // Same split as in ReqPinOutput. idx_ch is set to 0 in HWPreset_FirstEntry
                        // and is not stepped in this loop, so both values are 0 here.
                        int iLoop = (int)(idx_ch / CommonDef.NUMCHDSP_MAX);
                        int ich = idx_ch % CommonDef.NUMCHDSP_MAX;

                        byte[] payload = null;
                        int outlen = 0;
                        int len_tobe_allocated = 0;

                        MsgFactory.Create_GetFIRFilter(device.FWRevision, 0, idx_lv, ich, out payload, out outlen, out len_tobe_allocated);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated, device.ID,
                          new AsyncModeMan(false, device.devinfo.async.bMultiPkg, false), iLoop, -1, DevicePauseStreaming.NONE, 5000);
                        break;
                    }
                case GetInitInfoState.HWPreset_ReturnFIRIn:
                    {
                        // Defaults to going on with the custom fetch, so a reply with no data
                        // moves to HWPreset_ReqFIRInCustom; a parsed filter with bUseCustom false
                        // ends the loop through HWPreset_EndLoop.
                        bool bgoto_lastentry = false;
                        // Each custom fetch starts from package 0.
                        idx_pkg = 0;
                        if (rcvd != null && len != 0)
                        {
                            int ich = idx_ch;

                            FIRChannelParams load_fir_param = null;
                            FIRChannelParams mfir = new FIRChannelParams(ich, device.GetSampleRate(FSSRGet.RCLOCK));
                            bool hacked_for_demosaudio = false;


                            ErrorLog err_ret = MsgParser.Parse_GetFIRFilter(device.FWRevision, ich, device.GetSampleRate(FSSRGet.RCLOCK),
                               rcvd, len, ref mfir, ref load_fir_param, ref hacked_for_demosaudio);
                            if (mfir != null && mfir.bUseCustom == true) // use_custom bit must be false in order to push standard preset
                            {
                                bgoto_lastentry = false;
                            }
                            else
                            {
                                bgoto_lastentry = true;
                            }
                        }

                        if (bgoto_lastentry)
                        {
                            state = (int)GetInitInfoState.HWPreset_EndLoop;
                            Process();
                        }
                        else
                            GoToNextStep();
                        break;
                    }
                case GetInitInfoState.HWPreset_ReqFIRInCustom: // fetch custom coefficients
                    {
                        // Delegated to the device with the current level, channel and package
                        // index; HWPreset_ReturnFIRInCustom handles the reply.
                        device.DevMsg_GetFIRFIlterCustom_Req(ApplicationTab.AUDIO_INPUT, idx_lv, idx_ch, idx_pkg, opcode);
                        break;
                    }
                case GetInitInfoState.HWPreset_ReturnFIRInCustom:
                    {
                        bool success = true;
                        bool brepeat = false;

                        // With no reply data, success stays true and the selector still steps to
                        // the next position.
                        if (rcvd != null && len != 0)
                        {
                            {
                                FIRChannelParams mfir = new FIRChannelParams(idx_ch, device.GetSampleRate(FSSRGet.RCLOCK));

                                ErrorLog err_ret = device.DevMsg_GetFIRFIlterCustom_Return(ApplicationTab.AUDIO_INPUT, opcode,
                                   idx_lv, idx_ch, rcvd, len, ref idx_pkg, ref mfir, ref mfir);
                                // NOTFIN means more packages remain, so idx_pkg is incremented and
                                // the request is repeated.
                                if (err_ret == ErrorLog.NOTFIN)
                                {
                                    idx_pkg++;
                                    brepeat = true;
                                }
                                else if (err_ret == ErrorLog.NOERROR || err_ret == ErrorLog.FIRINT_EMPTY || err_ret == ErrorLog.MSGPARSINGFAIL)
                                {
                                    // The position passes only when the custom filter has length 8
                                    // and its first two taps are 1.0 and 0.0; anything else ends
                                    // the loop through HWPreset_EndLoop.
                                    if (mfir.custom.len == 8 && mfir.custom.taps_dec[0] == 1.0 && mfir.custom.taps_dec[1] == 0.0)
                                        success = true;
                                    else
                                        success = false;

                                }
                                else // idaq out of range or invalid length error
                                {
                                    success = false;
                                }
                            }
                        }

                        // Repeat is checked before success, so a partial reply never steps the
                        // selector.
                        if (brepeat) // repeat until last of ch0
                        {
                            state = (int)(GetInitInfoState.HWPreset_ReqFIRInCustom);
                            Process();
                        }
                        else if (success == true)
                        {
                            bool bMovetoNext = false;
                            {
                                // Odometer step over slots 1 and 2. Example with num_pos[1] = 3
                                // and num_pos[2] = 2: (1,0,0), (1,1,0), (1,2,0), (1,0,1), (1,1,1),
                                // (1,2,1), then slot 2 reaches 2 and the loop ends after six
                                // positions.
                                hwpreset_curr_sel[0] = 1;
                                hwpreset_curr_sel[1]++;
                                if (hwpreset_curr_sel[1] < device.extHWctr.num_pos[1])
                                {
                                    bMovetoNext = true;
                                }
                                else
                                {
                                    hwpreset_curr_sel[1] = 0;
                                    hwpreset_curr_sel[2]++;
                                    if (hwpreset_curr_sel[2] < device.extHWctr.num_pos[2])
                                    {
                                        bMovetoNext = true;
                                    }
                                    else
                                        bMovetoNext = false;
                                }
                            }

                            if (bMovetoNext)
                            {
                                state = (int)GetInitInfoState.HWPreset_FIRIn_InitLoop;
                                Process();
                            }
                            else
                            {
                                // After the last position the loop advances to HWPreset_EndLoop,
                                // the next state.
                                idx_ch = 0;
                                GoToNextStep();
                            }
                        }
                        else
                        {
                            state = (int)GetInitInfoState.HWPreset_EndLoop;
                            Process();
                        }
                        break;
                    }
                case GetInitInfoState.HWPreset_EndLoop:
                    {
                        byte[] payload = null;
                        int outlen = 0;
                        int len_tobe_allocated = 0;

                        // Restores nucore.CurrLiveMem whether the loop finished or stopped early.
                        CommonMsgManager.MsgFactoryWrap.Create_SendCurrLiveMem(device.Protocol, device.FWRevision, nucore.CurrLiveAudio, nucore.CurrLiveMem, ref payload,
                           ref outlen, ref len_tobe_allocated);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.Unknown, payload, outlen, len_tobe_allocated, device.ID,
                           new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg, false), -1, -1, DevicePauseStreaming.NONE, 5000);

                        // Set true on every pass through this state, including early stops;
                        // HWPreset_FirstEntry had cleared it.
                        device.new_params.bFIR_onDevice = true;
                        break;
                    }
                case GetInitInfoState.HWPreset_LastEntry:
                    {
                        GoToNextStep();
                        break;
                    }

                case GetInitInfoState.EndSuccess:
                    {
                        End(ErrorLog.NOERROR);
                        break;
                    }
            }

            return;
        }

        public override ErrorLog End(ErrorLog err)
        {

            nucore.MainWin.ShowDiscoveryProgressBar(false);


            // RESCUEMODE gets the same setup as success, but later steps treat it differently: it
            // is marked with the device-ID mismatch state and skips the follow-up checks that
            // require NOERROR.
            if (err == ErrorLog.NOERROR || err == ErrorLog.RESCUEMODE)
            {
                // bInit true, set by the caller or by a pin-count change, passes false here.
                device.InitAllocParams(!init_data.bInit);


                if (bStartKeepAlive)
                {
                    // DisableKeepAlive is called with false before a keep-alive message is queued;
                    // only the current device gets nucore.keepalive_params, and the others get
                    // null.
                    device.DisableKeepAlive(false, opcode);

                    nucore.EnqueueMessageKeepAlive(device, device.IsCurrent ? nucore.keepalive_params : null);


                }

                device.SetUnfinalized(true);

                // Makes this device current only when the current one is not selectable.
                if (!nucore.CurrentDevice.IsSelectable) nucore.SetCurrentDevice(device, false);

                if (retstate.opcode == 0 && err == ErrorLog.NOERROR) // called from initial opcode
                {

                    nucore.DiscoveryDevice_UpdateList(true);
                }

            }
            string strTimeStamp = string.Empty;
            string strTimeStamp2 = string.Empty;

            // NOERROR and BOOTLOADERMODE keep the parsed identity. INVALIDVENDOR and every other
            // result replace the name with the serial string, set gender to UNKNOWN and record
            // which mismatch occurred.
            if (err == ErrorLog.NOERROR || err == ErrorLog.BOOTLOADERMODE)
            {
            }
            else if (err == ErrorLog.INVALIDVENDOR)
            {
                strTimeStamp = string.Empty; Utility.CreateSNString(device.SN, ref strTimeStamp, false);
                device.devinfo.Name = strTimeStamp;
                device.devinfo.Gender = DeviceGender.UNKNOWN;
                device.devinfo.Inconsistent = InconsistentState.INCON_VENDOR_MISMATCH;
            }
            else // error
            {
                strTimeStamp2 = string.Empty; Utility.CreateSNString(device.SN, ref strTimeStamp2, false);
                device.devinfo.Name = strTimeStamp2;
                device.devinfo.Gender = DeviceGender.UNKNOWN;
                device.devinfo.Inconsistent = InconsistentState.INCON_DEVID_MISMATCH;
            }

            UInt64 sn = device.SN;
            UInt32 tempFirmware = device.FWRevision;
            // The IP comes from the first four bytes of Address in machine byte order. The 64-bit
            // serial is logged as its high and low 32-bit halves, so 0x0000000100000002 gives 1
            // and 2.
            UInt32 ip = BitConverter.ToUInt32(device.devinfo.comm_info.Address, 0);
            nucore.logman.Log(0x8024u, (int)ip, (uint)err, 0, this.device.ID, (int)tempFirmware, (int)(sn >> 32), (int)(sn), device.Name, null);


            // Prints the serial as hex with at least eight digits and the error code as hex with
            // at least two digits.
            string msg = "0x" + device.SN.ToString("X8") + " GetInfo Exit with 0x" + ((int)err).ToString("X2") + " -> " + device.Gender + "-" + device.Inconsistent;
            nucore.logman.OutDebugString(msg);

            // Unlike the first entry, this event-view entry logs 0 in place of the firmware
            // revision.
            if (init_data.bShowInEventView) // In case Boot-inOPtion, decide to Show a Unit
            {

                {
                    sn = device.SN;
                    ip = BitConverter.ToUInt32(device.devinfo.comm_info.Address, 0);

                    nucore.logman.Log(0x8042u, (int)ip, (uint)err, 0, this.device.ID, 0, (int)(sn >> 32), (int)(sn), device.Name, null);
                }
            }


            // base.End runs after the identity and logs are updated and before the follow-up
            // checks.
            base.End(err);

            // Follow-up checks run only on NOERROR. A device in rescue mode only refreshes the
            // new-firmware GUI, and others get a firmware version check. The database config check
            // is skipped while the board swap wizard is visible, and the speaker serial check runs
            // only when exactly one device is listed.
            if (err == ErrorLog.NOERROR)
            {
                if (device.IsInRescueMode)
                    nucore.MainWin.UpdateGUI_onCheckNewFW(device);
                else
                    nucore.CheckNewFWVersion(device, true, true);


                nucore.CheckforIncompleteUpdate(device);

                nucore.CheckForHWFixMismatch(device);

                if (!nucore.MainWin.WizardBoardSwapUI_IsVisible)
                    nucore.CheckForConfigOnDatabase(device);

                if (nucore.devices_list.Count == 1)
                {
                    nucore.CheckForSpeakerSNOnDatabase(device);
                }
            }

            // Returns NOERROR whatever err was, so callers cannot read the outcome from this
            // value.
            return ErrorLog.NOERROR;

        }

    }
}
