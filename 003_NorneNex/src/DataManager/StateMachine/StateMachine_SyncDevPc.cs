/*
 * Reads a device's settings into the PC model over request and reply messages. Init records the
 * options, sizes the scratch arrays through AllocData and starts Process. Each Req step builds a
 * message that is enqueued at the end of Process, and each Return step parses the reply into the
 * device, moves the loop indexes idx_lv, idx_ch, idx_i and idx_pkg, and calls Process again until
 * the next request. A config pass runs before a data pass unless the mode skips one of them. End
 * restarts streaming if it was on, marks the sync result and drops the scratch arrays with
 * FreeData.
 */
using System;
using System.Collections.Generic;

using CommonDefLibrary;
using Shared;
using ChannelBlockControl.ModuleControl_New;
using System.Windows;

namespace veltaVik.DataManager.StateMachine
{
    public class StateMachine_SyncDevPc : StateMachineManager
    {
        /// <summary>
        /// Options for one run: a swlv below 0 means every level, otherwise only level swlv.
        /// InitAll sets lvStart and lvStop from it, and bRestartStreaming records whether the
        /// device was streaming at Init.
        /// </summary>
        public class InitData
        {
            public SyncDevPCMode mode;
            public bool bRestartStreaming;
            public bool bCurrent;

            public int swlv;
            public int dsplv;

            public int lvStart;
            public int lvStop;

            public bool bUpdateGUI;

            public bool bRestoreLive;
            public bool bDoneInitSync;
            public bool bShowInEventView;
        }

        /// <summary>
        /// Consecutive members follow each other where Process calls GoToNextStep, while Return
        /// steps that loop or skip set the state themselves; states with no case in Process go to
        /// EndSuccess through the default case.
        /// </summary>
        private enum SyncDevPCState : int
        {
            ReqPowerStatus,
            ReturnPowerStatus,
            SendRestoreLive,
            InitAll,

            InitSyncConfig,
            ReqAudioData,
            ReturnAudioData,
            ReqAmpliList,
            ReturnAmpliList,
            ReqMasterGain,
            ReturnMasterGain,
            ReqHWPresetSel,
            ReturnHWPresetSel,
            ReqHWPresetBlockInfo,
            ReturnHWPresetBlockInfo,

            InitLoopLv_Config,
            FirstEntryLoopLv_Config,

            ReqPinInput,
            ReturnPinInput,
            ReqInCodecReference,
            ReturnInCodecReference,
            ReqPinOutput,
            ReturnPinOutput,
            ReqOutCodecReference,
            ReturnOutCodecReference,
            ReqInModConf,
            ReturnInModConf,
            ReqOutModConf,
            ReturnOutModConf,

            ReqGroupList,
            ReturnGroupList,

            EndLoopLv_Config,

            ReqBluetooh,
            ReturnBluetooh,

            InitAmpliUserInfo,
            ReqAmpliUserInfo,
            ReturnAmpliUserInfo,

            ReqGPIOavailable,
            ReturnGPIOavailable,
            ReqGPIOInfo,
            ReturnGPIOInfo,

            EndSyncConfig,

            InitSyncData,
            ReqPresetInfo,
            ReturnPresetInfo,

            InitLoopLv_Data,
            FirstEntryLoopLv_Data,

            ReqLiveMemInfo,
            ReturnLiveMemInfo,

            ReqInModule,
            ReturnInModule,
            ReqMixerMap,
            ReturnMixerMap,
            ReqdXoverMap,
            ReturnXoverMap,
            ReqEQIn1,
            ReturnEQIn1,
            ReqEQIn2,
            ReturnEQIn2,
            ReqFIRIn,
            ReturnFIRIn,
            ReqFIRInCustom,
            ReturnFIRInCustom,
            InModule_EndLoop,

            ReqANCPath,
            ReturnANCPath,
            ReqANCRefFilter,
            ReturnANCRefFilter,
            ReqANCAdaptFilter,
            ReturnANCAdaptFilter,

            ReqAudio3DParams,
            ReturnAudio3DParams,

            ReqOutModule,
            ReturnOutModule,
            ReqPerceptBlock,
            ReturnPerceptBlock,
            ReqPerceptEQ,
            ReturnPerceptEQ,
            ReqPerceptFIR,
            ReturnPerceptFIR,
            ReqEQOut1,
            ReturnEQOut1,
            ReqEQOut2,
            ReturnEQOut2,
            ReqFIROut,
            ReturnFIROut,
            ReqFIROutCustom,
            ReturnFIROutCustom,
            SendFIRProtection,
            ReqSpeakerBlockParams,
            ReturnSpeakerBlockParams,
            EnableAdminSpeakerBlock,
            OutModule_EndLoop,

            UpdateXOAfterSynch,

            ReqSourcesInfo,
            ReturnSourcesInfo,

            ReqZoneList,
            ReturnZoneList,
            ReqZoneParam,
            ReturnZoneParam,
            ReqZoneParam_oldDevice,
            ReturnZoneParam_oldDevice,

            InitGroupParamsLoop,
            ReqGroupData,
            ReturnGroupData,
            SendGroupData,
            EndGroupParamsLoop,

            EndLoopLv_Data,

            ReqLastEvents,
            ReturnLastEvents,

            HWPreset_FirstEntry,

            HWPreset_FIRIn_InitLoop,
            HWPreset_ReqFIRIn,
            HWPreset_ReturnFIRIn,
            HWPreset_ReqFIRInCustom,
            HWPreset_ReturnFIRInCustom,

            HWPreset_EQIn1_InitLoop,
            HWPreset_ReqEQIn1,
            HWPreset_ReturnEQIn1,

            HWPreset_EQOut_InitLoop,
            HWPreset_ReqEQOut,
            HWPreset_ReturnEQOut,

            HWPreset_DelayOut_InitLoop,
            HWPreset_ReqDelayOut,
            HWPreset_ReturnDelayOut,

            HWPreset_GainIn_InitLoop,
            HWPreset_ReqGainIn,
            HWPreset_ReturnGainIn,

            HWPreset_Xover_InitLoop,
            HWPreset_ReqXover,
            HWPreset_ReturnXover,
            HWPreset_Xover_EndLoop,

            HWPreset_EndLoop,
            HWPreset_LastEntry,

            Percept_SetSampleRate,

            EndSuccess,
            NumState
        };

        private InitData init_data;

        #region data
        private bool bGetUserGain;
        private bool bGetUserMaxVolt;
        private bool bGetUserImpedance;

        private bool? bUseCustom;

        /// <summary>
        /// Loop indexes kept across replies: idx_i counts presets, groups and hardware presets, and
        /// idx_pkg counts the custom FIR packets; idx_j and idx_k are reset along with them.
        /// </summary>
        private int idx_i;
        private int idx_j;
        private int idx_k;
        private int idx_pkg;

        /// <summary>
        /// Crossover input maps per level and module; they are passed to the input module parsers
        /// and then to UpdateDataAfterSynch.
        /// </summary>
        private MixerMap[][] tmp_XOinMap;
        /// <summary>
        /// One entry per output module, where [0] is the crossover index and [1] the band, as
        /// ReturnOutModConf reads them; the same array serves every level.
        /// </summary>
        private int[][] tmp_XOoutMap;
        /// <summary>
        /// Group IDs and labels per level and input module; -1 marks an empty place.
        /// </summary>
        private int[][][] tmp_IDs;
        private string[][][] tmp_groups_label;
        /// <summary>
        /// Crossover band parameters and bypass per level and output module, passed by ref to the
        /// output module parser.
        /// </summary>
        private XOVERBandParams[][] tmp_DSPxo;
        private bool[][] tmp_XObypass;
        /// <summary>
        /// Zone IDs of the current level, with one place per output module and 0 marking an empty
        /// place; tmp_zone_list_len is the offset of the next page and tmp_zone_list_count is the
        /// zone being read.
        /// </summary>
        private UInt32[] tmp_zone_list;
        private int tmp_zone_list_len;
        private int tmp_zone_list_count;
        /// <summary>
        /// Distinct group IDs of the current level, built in InitGroupParamsLoop.
        /// </summary>
        private int[] group_IDs;
        /// <summary>
        /// Sources to create and pins whose source to update; End sends them for each level after a
        /// successful run.
        /// </summary>
        private List<int> src_tocreate;
        private List<int> pinsrc_toupdate;

        /// <summary>
        /// Current hardware preset selection, filled by GetHWPresetPos and sent by
        /// HWPreset_InitLoop.
        /// </summary>
        private int[] hwpreset_curr_sel;
        #endregion

        #region data alloc
        /// <summary>
        /// Custom FIR filter held between its packets; it is set when a FIR reply reports a custom
        /// filter and dropped when the packets end.
        /// </summary>
        private FIRChannelParams tmp_paramfir;
        private FIRChannelParams tmp_parampercept;
        /// <summary>
        /// Created again for each mixer and crossover map reply.
        /// </summary>
        private ParseInMod_TmpData tmp_data_mixermap;
        #endregion


        /// <summary>
        /// Only sets the fields to empty values; Init sets them again for each run.
        /// </summary>
        public StateMachine_SyncDevPc(NUCoreApp obj, DeviceParams dev, uint _opcode)
            : base(obj, dev, _opcode)
        {
            init_data = new InitData();

            bGetUserGain = false;
            bGetUserMaxVolt = false;
            bGetUserImpedance = false;
            bUseCustom = false;
            idx_i = 0;
            idx_j = 0;
            idx_k = 0;
            idx_pkg = 0;
            tmp_XOinMap = null;
            tmp_XOoutMap = null;
            tmp_IDs = null;
            tmp_groups_label = null;
            tmp_DSPxo = null;
            tmp_XObypass = null;
            group_IDs = null;
            tmp_data_mixermap = null;

            tmp_zone_list = null;
            tmp_zone_list_len = 0;
            tmp_zone_list_count = 0;

            hwpreset_curr_sel = new int[8];
        }
        /// <summary>
        /// Sets up one run and starts it. The base Init, the reset indexes and lists, the options
        /// and the scratch arrays come first. Process then runs only for a real device, or for an
        /// incompatible one with a virtual firmware or virtual module count inconsistency; any
        /// other device ends at once with no error.
        /// </summary>
        public ErrorLog Init(SyncDevPCMode mode, int swlv, int dsplv, bool bRestoreLive, bool bDoneInitSync, bool bUpdateGUI, bool bShowInEventView, StateMachineReturnState _state)
        {
            Init(272000);
            retstate = _state;

            init_data = new InitData();

            bGetUserGain = false;
            bGetUserMaxVolt = false;
            bGetUserImpedance = false;
            bUseCustom = false;
            idx_i = 0;
            idx_j = 0;
            idx_k = 0;
            idx_pkg = 0;
            tmp_paramfir = null;
            tmp_parampercept = null;

            src_tocreate = new List<int>();
            pinsrc_toupdate = new List<int>();

            init_data.bUpdateGUI = bUpdateGUI;
            init_data.mode = mode;
            // Streaming is recorded now so that End can start it again.
            init_data.bRestartStreaming = device.IsStreaming;
            init_data.bCurrent = device.IsCurrent;
            init_data.swlv = swlv;
            init_data.dsplv = dsplv;
            init_data.bRestoreLive = bRestoreLive;
            init_data.bDoneInitSync = bDoneInitSync;
            init_data.bShowInEventView = bShowInEventView;

            AllocData();

            device.waitbar.StartWaitBar();

            // Only a run with a return opcode of 0 disables keep-alive here, and End re-enables it
            // on the same test.
            if (retstate.opcode == 0) device.DisableKeepAlive(true, opcode);
            // SAVE_PRESET_FROM_LOAD starts at HWPreset_FirstEntry; Process has no case for that
            // state, so the default case sends the run to EndSuccess. Other modes keep the state
            // that the base Init left.
            if(mode == SyncDevPCMode.SAVE_PRESET_FROM_LOAD)
            {
                state = (int)SyncDevPCState.HWPreset_FirstEntry;
            }

            if (device.IsReal
                || (device.IsIncompatible && (device.Inconsistent == InconsistentState.INCONSISTENT_VIRTUAL_FW
                        || device.Inconsistent == InconsistentState.INCONSISTENT_VIRTUAL_NUMMODIN)))
            {
                Process();
            }
            else
            {
                // End runs here with lvStart and lvStop both 0 from the fresh InitData, so its
                // per-level command loop does nothing.
                End(ErrorLog.SOLNEREX_NOERROR);
            }
            return ErrorLog.SOLNEREX_NOERROR;
        }

        /// <summary>
        /// Finishes a run whatever its result. It always returns SOLNEREX_NOERROR and hands err to
        /// the base End last, after FreeData.
        /// </summary>
        public override ErrorLog End(ErrorLog err)
        {
            if (retstate.opcode == 0) device.waitbar.StopWaitBar();
            if (retstate.opcode == 0) device.DisableKeepAlive(false, opcode);

            nucore.initconfig_params.dev_tosync.Remove(device.SN);
            // Any non-zero error marks the last reconnection as failed.
            device.devinfo.rcxn_flag.bLastReconnectionFailed = ((uint)err != 0);

            if (init_data.bShowInEventView)
            {
                UInt64 _SN = device.SN;
                // The four address bytes are read as one uint in the machine's byte order, and the
                // 64-bit SN is logged as its high and low 32 bits: SN 0x0000000100000002 gives 1
                // and 2.
                uint device_IP = BitConverter.ToUInt32(device.devinfo.comm_info.Address, 0);
                nucore.logman.Log((uint)event_list.SYSTEM_SYNC_CONFIG, (int)device_IP, (uint)err, 0,
                    device.ID, 0, (int)(_SN >> 32), (int)_SN, device.devinfo.Name, null);
            }

            if (init_data.bRestartStreaming)
            {
                device.DevMsg_StartStreaming();
            }
            // On success, every mode except SYNCMODE_PRESET_ONLY marks the device as synced; the
            // source commands then go out for each level from lvStart up to lvStop, so swlv 2
            // sends them for level 2 only.
            if (err == ErrorLog.SOLNEREX_NOERROR)
            {
                if (init_data.mode != SyncDevPCMode.SYNCMODE_PRESET_ONLY)
                {
                    device.devinfo.IsSync = true;
                    device.devinfo.bWaitFirstSync = false;
                    nucore.MainWin.UpdateCurrLiveMemUI();
                    if (device.Gender == DeviceGender.GENDER_INCONSISTENT_ALL_INPUTS)
                    {
                        device.devinfo.Gender = DeviceGender.GENDER_UNKNOWN;
                        device.devinfo.Inconsistent = InconsistentState.INCONSISTENT_NOERROR;
                    }
                }

                for (int lv = init_data.lvStart; lv < init_data.lvStop; lv++)
                {
                    // Each level gets one create command per entry of src_tocreate and one pin
                    // update per entry of pinsrc_toupdate; each update reads the pin's source_idx
                    // and source_side for that level.
                    foreach (int v in src_tocreate)
                        nucore.DSPSendCommand(device.ID, true, (uint)StateMachineFunctions.SENDMSG_DATA_MOD_SETMODSRCCREATE, lv, v, 0, 0);
                    foreach (int v in pinsrc_toupdate)
                        nucore.DSPSendCommand(device.ID, false, (uint)StateMachineFunctions.SENDMSG_DATA_MOD_MODSRC_UPDATEPIN,
                            lv, v, device.pin_input[lv][v].source_idx, device.pin_input[lv][v].source_side);
                }
            }
            else
            {
                // A failed run leaves the device marked as not synced.
                device.devinfo.IsSync = false;
                device.devinfo.bFirstChangeLive = false;
            }

            // The scratch arrays are dropped before base.End is called.
            FreeData();

            base.End(err);
            return ErrorLog.SOLNEREX_NOERROR;
        }

        /// <summary>
        /// Sizes the scratch arrays from the device's counts: levels by ChLevel.MAXLEVEL, modules
        /// by NumModIn, NumModOut and the UI_COMBI_MNGT module count, bands by BANDMAX and groups
        /// by NUMDEVGROUP_MAX. It has to run after those counts are known and before Process
        /// indexes the arrays.
        /// </summary>
        public void AllocData()
        {
            int NumMod = device.GetNumModuleFromTab(ApplicationTab.UI_COMBI_MNGT);

            // The crossover input maps are indexed by the UI_COMBI_MNGT module count, and each one
            // holds a MixerMap sized for NumModIn inputs.
            tmp_XOinMap = new MixerMap[(int)ChLevel.MAXLEVEL][];
            for (int lv = 0; lv < (int)ChLevel.MAXLEVEL; lv++)
            {
                tmp_XOinMap[lv] = new MixerMap[NumMod];
                for (int i = 0; i < NumMod; i++)
                    tmp_XOinMap[lv][i] = new MixerMap(device.NumModIn, null);
            }

            tmp_XOoutMap = new int[device.NumModOut][];
            for (int k = 0; k < device.NumModOut; k++)
                tmp_XOoutMap[k] = new int[(int)DeviceCrossoverBand.BANDMAX];

            tmp_IDs = new int[(int)ChLevel.MAXLEVEL][][];
            tmp_groups_label = new string[(int)ChLevel.MAXLEVEL][][];
            for (int lv = 0; lv < (int)ChLevel.MAXLEVEL; lv++)
            {
                tmp_IDs[lv] = new int[device.NumModIn][];
                tmp_groups_label[lv] = new string[device.NumModIn][];
                for (int k = 0; k < device.NumModIn; k++)
                {
                    tmp_IDs[lv][k] = new int[CommonDef.NUMDEVGROUP_MAX];
                    tmp_groups_label[lv][k] = new string[CommonDef.NUMDEVGROUP_MAX];
                    // Every group place starts as -1 with an empty label, so a module with fewer
                    // groups leaves -1 places, which InitGroupParamsLoop skips.
                    for (int i = 0; i < CommonDef.NUMDEVGROUP_MAX; i++)
                    {
                        tmp_IDs[lv][k][i] = -1;
                        tmp_groups_label[lv][k][i] = string.Empty;
                    }
                }
            }

            tmp_DSPxo = new XOVERBandParams[(int)ChLevel.MAXLEVEL][];
            for (int lv = 0; lv < (int)ChLevel.MAXLEVEL; lv++)
            {
                tmp_DSPxo[lv] = new XOVERBandParams[device.NumModOut];
                for (int j = 0; j < device.NumModOut; j++)
                    tmp_DSPxo[lv][j] = new XOVERBandParams();
            }

            tmp_XObypass = new bool[(int)ChLevel.MAXLEVEL][];
            for (int lv = 0; lv < (int)ChLevel.MAXLEVEL; lv++)
                tmp_XObypass[lv] = new bool[device.NumModOut];

            // One zone place per output module; ReturnZoneList pages through it 32 IDs at a time.
            tmp_zone_list = new UInt32[device.NumModOut];
        }
        /// <summary>
        /// Drops the per-level scratch arrays; Process steps use them only between AllocData and
        /// FreeData.
        /// </summary>
        public void FreeData()
        {
            tmp_XOinMap = null;
            tmp_XOoutMap = null;
            tmp_IDs = null;
            tmp_groups_label = null;
            tmp_DSPxo = null;
            tmp_XObypass = null;
        }



        // reads the device into the PC: each Req state asks with MsgFactory, its Return state parses the reply with MsgParser
        // into the device; the loops run over the levels, the pins, the module pages and the modules, as SyncPcDev writes them
        public override void Process(byte[] rcvd = null, int len = 0)
        {
            // msg, msg_len and len_rcvd are filled by the Req step and enqueued after the switch;
            // ver and async are sent with them.
            byte[] msg = null;
            int msg_len = 0, len_rcvd = 0;
            PayloadVerMan ver = PayloadVerMan.PAYLOADVER_DEFAULT;
            AsyncModeMan async = new AsyncModeMan(false, device.devinfo.async.bMultiPkg);
            // bReply is false for a missing or empty reply; Return steps then skip the parse but
            // still move on, so the item keeps its old values.
            bool bReply = rcvd != null && len > 0;
            // lv is read at each entry, and steps that change idx_lv call Process again, so the
            // next step sees the new level.
            int lv = idx_lv;
            // ich is the channel within one DSP and idx_ch / NUMCHDSP_MAX is the quotient used
            // with it: idx_ch = NUMCHDSP_MAX + 2 gives ich 2 and quotient 1.
            int ich = idx_ch % CommonDef.NUMCHDSP_MAX;

            switch ((SyncDevPCState)state)
            {
                case SyncDevPCState.ReqPowerStatus:
                    MsgFactory.Create_GetDevicePowerStatus(ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnPowerStatus:
                    {
                        bool bReady = false, bStandBy = false;
                        int iopower = 0;
                        // Only dspclock is written into the device; the other values stay local.
                        if (bReply) MsgParser.Parse_GetDevicePowerStatus(device.FWRevision, rcvd, len, ref bReady, ref bStandBy, ref device.devinfo.fwInfo.dspclock, ref iopower);
                        GoToNextStep();
                        return;
                    }
                case SyncDevPCState.SendRestoreLive:
                    GoToNextStep();
                    return;
                case SyncDevPCState.InitAll:
                    // A swlv below 0 reads every level, from 0 up to MAXLEVEL; swlv 2 reads only
                    // level 2, with lvStart 2 and lvStop 3.
                    init_data.lvStart = init_data.swlv < 0 ? 0 : init_data.swlv;
                    init_data.lvStop = init_data.swlv < 0 ? (int)ChLevel.MAXLEVEL : init_data.swlv + 1;
                    // SYNCMODE_PRESET_ONLY skips the whole config pass.
                    state = (int)(init_data.mode == SyncDevPCMode.SYNCMODE_PRESET_ONLY ? SyncDevPCState.InitSyncData : SyncDevPCState.InitSyncConfig);
                    Process();
                    return;
                case SyncDevPCState.InitSyncConfig:
                    GoToNextStep();
                    return;
                case SyncDevPCState.ReqAudioData:
                    MsgFactory.Create_GetAudioDataInfo(device.FWRevision, ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnAudioData:
                    if (bReply) MsgParser.Parse_GetAudioDataInfo(device.FWRevision, rcvd, len, device.devinfo.audio_settings,
                        ref device.genparams.bFIRAlign, ref device.genparams.bLimAlign, ref device.genparams.bLimHWAlign, device.genparams.source);
                    // idx_ch starts the amplifier loop over the output pins; with no output pins
                    // the loop is skipped.
                    idx_ch = 0;
                    state = (int)(device.NumPinOut > 0 ? SyncDevPCState.ReqAmpliList : SyncDevPCState.ReqMasterGain);
                    Process();
                    return;
                case SyncDevPCState.ReqAmpliList:
                    // each output pin's amplifier configuration (with its available amplifiers), as SyncPcDev writes it
                    MsgFactory.Create_GetPinAmpliConfig(device.FWRevision, device.count_msg, ich, idx_ch, ref msg, ref msg_len, ref len_rcvd, ref ver);
                    break;
                case SyncDevPCState.ReturnAmpliList:
                    if (bReply) MsgParser.Parse_GetPinAmpliConfig(device.FWRevision, rcvd, len, ref device.pin_amplifier[idx_ch]);
                    // Loop over the output pins: with NumPinOut 4, idx_ch values 0 to 3 each ask
                    // once, and the fourth reply moves on to the master gain.
                    state = (int)(++idx_ch < device.NumPinOut ? SyncDevPCState.ReqAmpliList : SyncDevPCState.ReqMasterGain);
                    Process();
                    return;
                case SyncDevPCState.ReqMasterGain:
                    // Firmware older than the DEVICEGAIN change has no master gain step and goes
                    // on to the hardware preset selection.
                    if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.DEVICEGAIN))
                    {
                        state = (int)SyncDevPCState.ReqHWPresetSel;
                        Process();
                        return;
                    }
                    MsgFactory.Create_GetDeviceMasterGain(ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnMasterGain:
                    if (bReply) MsgParser.Parse_GetDeviceMasterGain(rcvd, len, ref device.devinfo.master_gain);
                    GoToNextStep();
                    return;
                case SyncDevPCState.ReqHWPresetSel:
                    // Firmware older than the HWPRESET change skips both hardware preset steps.
                    if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.HWPRESET))
                    {
                        state = (int)SyncDevPCState.InitLoopLv_Config;
                        Process();
                        return;
                    }
                    MsgFactory.Create_GetCurrSelHWPreset(ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnHWPresetSel:
                    if (bReply) MsgParser.Parse_GetCurrSelHWPreset(rcvd, len, device.extHWctr);
                    GoToNextStep();
                    return;
                case SyncDevPCState.ReqHWPresetBlockInfo:
                    MsgFactory.Create_GetBlockInfoHWPreset(ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnHWPresetBlockInfo:
                    if (bReply) MsgParser.Parse_GetBlockInfoHWPreset(device.FWRevision, rcvd, len, device.extHWctr);
                    GoToNextStep();
                    return;

                case SyncDevPCState.InitLoopLv_Config:
                    // The level loop starts at lvStart, and EndLoopLv_Config moves it up to
                    // lvStop.
                    idx_lv = init_data.lvStart;
                    GoToNextStep();
                    return;
                case SyncDevPCState.FirstEntryLoopLv_Config:
                    idx_ch = 0;
                    idx_pg = 0;
                    // Input pins come first; a device without input pins starts with the output
                    // pins.
                    state = (int)(device.NumPinIn > 0 ? SyncDevPCState.ReqPinInput : SyncDevPCState.ReqPinOutput);
                    Process();
                    return;
                case SyncDevPCState.ReqPinInput:
                    MsgFactory.Create_GetPinInputDataFromDSP(device.FWRevision, device.count_msg, lv, idx_ch, ich, ref msg, ref msg_len, ref len_rcvd, ref ver);
                    break;
                case SyncDevPCState.ReturnPinInput:
                    if (bReply)
                    {
                        int adcnum = 0;
                        // The ADC and pre-amp parameters of the pin are passed so that the same
                        // reply can fill them along with the pin data.
                        ADCChannelParams adc = nucore.GetDeviceADCParams(device, idx_ch, ref adcnum);
                        PreMicChannelParams premic = nucore.GetDevicePreMicParams(device, idx_ch);
                        MsgParser.Parse_GetPinInputDataFromDSP(rcvd, len, ref device.pin_input[lv][idx_ch], ref adc, ref premic);
                    }
                    GoToNextStep();
                    return;
                case SyncDevPCState.ReqInCodecReference:
                case SyncDevPCState.ReqOutCodecReference:
                    // the pin's codec reference, from the devices that hold one per pin
                    if (device.FWRevision < CommonDef.GetFWRevChange(RevChange.CODEC_REFfromDEVICE))
                    {
                        GoToNextStep();
                        return;
                    }
                    // One case serves both directions, and the state picks the input or the output
                    // message.
                    if (state == (int)SyncDevPCState.ReqInCodecReference) MsgFactory.Create_GetInputHWRefLevel(device.FWRevision, idx_ch, ref msg, ref msg_len, ref len_rcvd);
                    else MsgFactory.Create_GetOutputHWRefLevel(device.FWRevision, idx_ch, ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnInCodecReference:
                    if (bReply)
                    {
                        int ch = idx_ch;
                        // ch is a copy so that the ref argument cannot move the loop index; the
                        // values that are not kept go into the new scratch array.
                        MsgParser.Parse_GetInputHWRefLevel(device.FWRevision, rcvd, len, new double[device.NumPinIn], ref ch, device.devinfo.fwInfo.incodec_ref[idx_ch]);
                    }
                    // Each input pin runs from ReqPinInput to ReturnInCodecReference; after the
                    // last pin the output pins follow, or the input module configuration when
                    // there are none.
                    if (++idx_ch < device.NumPinIn) state = (int)SyncDevPCState.ReqPinInput;
                    else { idx_ch = 0; state = (int)(device.NumPinOut > 0 ? SyncDevPCState.ReqPinOutput : SyncDevPCState.ReqInModConf); }
                    Process();
                    return;
                case SyncDevPCState.ReqPinOutput:
                    MsgFactory.Create_GetPinOutputDataFromDSP(device.FWRevision, device.count_msg, lv, idx_ch, ich, ref msg, ref msg_len, ref len_rcvd, ref ver);
                    break;
                case SyncDevPCState.ReturnPinOutput:
                    // The output pin reply also fills the amplifier data of the same pin.
                    if (bReply) MsgParser.Parse_GetPinOutputDataFromDSP(device.FWRevision, idx_ch, rcvd, len, ref device.pin_output[lv][idx_ch], ref device.pin_amplifier[idx_ch]);
                    GoToNextStep();
                    return;
                case SyncDevPCState.ReturnOutCodecReference:
                    if (bReply)
                    {
                        int ch = idx_ch;
                        MsgParser.Parse_GetOutputHWRefLevel(device.FWRevision, rcvd, len, new double[device.NumPinOut], new double[device.NumPinOut], ref ch, device.devinfo.fwInfo.outcodec_ref[idx_ch]);
                    }
                    // The output pin loop ends at the input module configuration, with idx_ch back
                    // at 0.
                    if (++idx_ch < device.NumPinOut) state = (int)SyncDevPCState.ReqPinOutput;
                    else { idx_ch = 0; state = (int)SyncDevPCState.ReqInModConf; }
                    Process();
                    return;
                case SyncDevPCState.ReqInModConf:
                    MsgFactory.Create_GetInModuleConfFromDSP(device.FWRevision, lv, ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnInModConf:
                    if (bReply)
                    {
                        // the mixer inputs of each module come whole with ReqMixerMap: here they are only read past
                        MixerMap[] mixer_inputs = new MixerMap[device.NumModIn];
                        for (int j = 0; j < mixer_inputs.Length; j++) mixer_inputs[j] = new MixerMap(32);
                        // idx_pg is passed as the page of the reply, and the crossover input maps
                        // of this level are passed to the parser as well.
                        MsgParser.Parse_GetInModuleConfFromDSP(device.FWRevision, idx_pg, rcvd, len, device.module_input[lv], mixer_inputs, tmp_XOinMap[lv]);
                    }
                    GoToNextStep();
                    return;
                case SyncDevPCState.ReqOutModConf:
                    MsgFactory.Create_GetOutModuleConfigFromDSP(device.FWRevision, lv, ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnOutModConf:
                    // Only a parsed reply rewrites the output maps. For example, tmp_XOoutMap[j] =
                    // {1, 2} marks output j on crossover 1 and sets its band_outch[2] to j.
                    if (bReply && MsgParser.Parse_GetOutModuleConfigFromDSP(device.FWRevision, idx_pg, rcvd, len, device.module_output[lv], new bool[device.NumModOut], tmp_XOoutMap) == ErrorLog.SUCCESS)
                    {
                        // each output module's crossover channel and band, into the crossover's out maps of this level
                        for (int xo = 0; xo < device.GetNumModuleFromTab(ApplicationTab.Xover); xo++)
                        {
                            XoverMap map = device.GetXoOutMap(lv, xo);
                            if (map == null) continue;
                            // Every crossover's output map for the level is cleared first, so
                            // outputs the reply no longer names do not stay marked.
                            for (int k = 0; k < map.output.Length; k++) map.output[k] = false;
                            for (int k = 0; k < map.band_outch.Length; k++) map.band_outch[k] = -1;
                        }
                        for (int j = 0; j < device.NumModOut; j++)
                        {
                            XoverMap map = device.GetXoOutMap(lv, tmp_XOoutMap[j][0]);
                            // Entries with no crossover, an output past the end of the map, or a
                            // band out of range are skipped.
                            if (map == null || j >= map.output.Length || tmp_XOoutMap[j][1] < 0 || tmp_XOoutMap[j][1] >= map.band_outch.Length) continue;
                            map.output[j] = true;
                            map.band_outch[tmp_XOoutMap[j][1]] = j;
                        }
                    }
                    // The group list loop runs over the input modules whether or not the module
                    // configuration was parsed.
                    idx_ch = 0;
                    state = (int)(device.NumModIn > 0 ? SyncDevPCState.ReqGroupList : SyncDevPCState.EndLoopLv_Config);
                    Process();
                    return;
                case SyncDevPCState.ReqGroupList:
                    MsgFactory.Create_GetGroupList(lv, idx_ch, ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnGroupList:
                    // Groups are added to the program only when the list parsed; tmp_IDs keeps the
                    // IDs for InitGroupParamsLoop.
                    if (bReply && MsgParser.Parse_GetGroupList(rcvd, len, tmp_IDs[lv][idx_ch], tmp_groups_label[lv][idx_ch]) == ErrorLog.SUCCESS)
                        nucore.AddGroups(device, idx_ch, tmp_IDs[lv][idx_ch], tmp_groups_label[lv][idx_ch]);
                    state = (int)(++idx_ch < device.NumModIn ? SyncDevPCState.ReqGroupList : SyncDevPCState.EndLoopLv_Config);
                    Process();
                    return;
                case SyncDevPCState.EndLoopLv_Config:
                    // After the last level of the config pass, Bluetooth and GPIO are read once
                    // for the device, not per level.
                    state = (int)(++idx_lv < init_data.lvStop ? SyncDevPCState.FirstEntryLoopLv_Config : SyncDevPCState.ReqBluetooh);
                    Process();
                    return;
                case SyncDevPCState.ReqBluetooh:
                    // Only a board that reports Bluetooth is asked.
                    if (device.devinfo.boardInfo.comm_interface.bBluetooth != true)
                    {
                        state = (int)SyncDevPCState.ReqGPIOavailable;
                        Process();
                        return;
                    }
                    MsgFactory.Create_GetBluetoothParams(device.FWRevision, ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnBluetooh:
                    if (bReply) MsgParser.Parse_GetBluetoothParams(device.FWRevision, rcvd, len, ref device.bluetooth);
                    state = (int)SyncDevPCState.ReqGPIOavailable;
                    Process();
                    return;
                case SyncDevPCState.ReqGPIOavailable:
                    // Devices with no GPIO data skip both GPIO steps, so the Return step can rely
                    // on gpio being set.
                    if (device.gpio == null)
                    {
                        state = (int)SyncDevPCState.EndSyncConfig;
                        Process();
                        return;
                    }
                    MsgFactory.Create_GetAvailableGPIO(ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnGPIOavailable:
                    if (bReply) MsgParser.Parse_GetAvailableGPIO(rcvd, len, device.gpio);
                    idx_ch = 0;
                    // The GPIO loop runs only when the available pins were read into gpio.pin.
                    state = (int)(device.gpio.pin != null && device.gpio.pin.Length > 0 ? SyncDevPCState.ReqGPIOInfo : SyncDevPCState.EndSyncConfig);
                    Process();
                    return;
                case SyncDevPCState.ReqGPIOInfo:
                    MsgFactory.Create_GetGPIOParams(device.FWRevision, device.count_msg, 0, idx_ch, ref msg, ref msg_len, ref len_rcvd, ref ver);
                    break;
                case SyncDevPCState.ReturnGPIOInfo:
                    if (bReply) MsgParser.Parse_GetGPIOParams(device.FWRevision, rcvd, len, device.gpio.pin[idx_ch]);
                    state = (int)(++idx_ch < device.gpio.pin.Length ? SyncDevPCState.ReqGPIOInfo : SyncDevPCState.EndSyncConfig);
                    Process();
                    return;
                case SyncDevPCState.EndSyncConfig:
                    // mode_OnlyConfig stops after the config pass.
                    state = (int)(init_data.mode == SyncDevPCMode.mode_OnlyConfig ? SyncDevPCState.EndSuccess : SyncDevPCState.InitSyncData);
                    Process();
                    return;

                case SyncDevPCState.InitSyncData:
                    // idx_i walks preset_info, with one request per preset place.
                    idx_i = 0;
                    state = (int)(device.devinfo.preset_info.Length > 0 ? SyncDevPCState.ReqPresetInfo : SyncDevPCState.InitLoopLv_Data);
                    Process();
                    return;
                case SyncDevPCState.ReqPresetInfo:
                    MsgFactory.Create_GetPresetInfo(device.FWRevision, idx_i, ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnPresetInfo:
                    if (bReply) MsgParser.Parse_GetPresetInfo(device.FWRevision, 0, idx_i, rcvd, len, ref device.devinfo.preset_info[idx_i]);
                    state = (int)(++idx_i < device.devinfo.preset_info.Length ? SyncDevPCState.ReqPresetInfo : SyncDevPCState.InitLoopLv_Data);
                    Process();
                    return;
                case SyncDevPCState.InitLoopLv_Data:
                    // The data pass starts again at lvStart, because the config pass left idx_lv
                    // at lvStop.
                    idx_lv = init_data.lvStart;
                    GoToNextStep();
                    return;
                case SyncDevPCState.FirstEntryLoopLv_Data:
                    idx_ch = 0;
                    GoToNextStep();
                    return;
                case SyncDevPCState.ReqLiveMemInfo:
                    MsgFactory.Create_GetLiveMemParams(device.FWType, lv, out msg, out msg_len, out len_rcvd);
                    break;
                case SyncDevPCState.ReturnLiveMemInfo:
                    // The level is checked against the length of live_info, so a level past its
                    // end is not written.
                    if (bReply && lv < device.devinfo.live_info.Length) MsgParser.Parse_GetLiveMemParams(device.FWRevision, rcvd, len, ref device.devinfo.live_info[lv]);
                    // Devices with no input modules go straight to the output modules.
                    state = (int)(device.NumModIn > 0 ? SyncDevPCState.ReqInModule : SyncDevPCState.ReqOutModule);
                    Process();
                    return;

                case SyncDevPCState.ReqInModule:
                    MsgFactory.Create_GetInModuleDataFromDSP(device.FWRevision, device.count_msg, lv, idx_ch, ich, device.FWType, out msg, out msg_len, out len_rcvd, out ver);
                    break;
                case SyncDevPCState.ReturnInModule:
                    if (bReply)
                    {
                        // The scratch data is created with the current sample rate, and gain and
                        // delay are loaded only when the reply parses.
                        ParseInMod_TmpData tmp = new ParseInMod_TmpData(device.GetSampleRate(FSSRGet.RCLOCK));
                        if (MsgParser.Parse_GetInModuleDataFromDSP(device.FWRevision, lv, idx_ch, rcvd, len, ref tmp) == ErrorLog.NoError)
                        {
                            LoadBlock(ApplicationTab.GAIN_IN, tmp.gain.param, tmp.gain.bBypass);
                            LoadBlock(ApplicationTab.DELAY_IN, tmp.delay.param, tmp.delay.bBypass);
                            device.SetLinkBlocks(lv, idx_ch, 0, tmp.link_list);      // the blocks' links, as the write sends them
                        }
                    }
                    GoToNextStep();
                    return;
                case SyncDevPCState.ReqMixerMap:
                case SyncDevPCState.ReqdXoverMap:
                    // One request serves both maps, and the last flag asks for the crossover map.
                    MsgFactory.Create_GetInModuleMixerXoMap(device.FWRevision, device.count_msg, lv, idx_ch, 0, state == (int)SyncDevPCState.ReqdXoverMap, ref msg, ref msg_len, ref len_rcvd, ref ver);
                    break;
                case SyncDevPCState.ReturnMixerMap:
                case SyncDevPCState.ReturnXoverMap:
                    {
                        // the mixer map of the module, or this input's row of the crossovers' in maps
                        bool bXover = state == (int)SyncDevPCState.ReturnXoverMap;
                        if (bReply)
                        {
                            // A new scratch object is used for each reply, and the routing block
                            // is loaded only when the mixer is in use.
                            tmp_data_mixermap = new ParseInMod_TmpData(device.GetSampleRate(FSSRGet.RCLOCK));
                            if (MsgParser.Parse_GetInModuleMixerXoMap(device.FWRevision, device.FWType, lv, idx_ch, rcvd, len, ref tmp_data_mixermap, tmp_XOinMap[lv]) == ErrorLog.NONE
                                && tmp_data_mixermap.mixer.bUse)
                                LoadBlock(ApplicationTab.TAB_ROUTING, tmp_data_mixermap.mixer.param, null);
                        }
                        // The mixer map is followed by the crossover map when the device has
                        // crossovers; after the crossover map, or when there are no crossovers,
                        // the input EQs follow.
                        state = (int)(!bXover && device.GetNumModuleFromTab(ApplicationTab.Xover) > 0 ? SyncDevPCState.ReqdXoverMap : SyncDevPCState.ReqEQIn1);
                        Process();
                        return;
                    }
                case SyncDevPCState.ReqEQIn1:
                case SyncDevPCState.ReqEQIn2:
                case SyncDevPCState.ReqEQOut1:
                case SyncDevPCState.ReqEQOut2:
                    // EQTab gives the bank for the current state, so one case serves all four EQ
                    // requests.
                    MsgFactory.Create_GetEQParams(device.FWRevision, device.count_msg, EQTab(), lv, idx_ch, out msg, out msg_len, out len_rcvd, ref ver);
                    break;
                case SyncDevPCState.ReturnEQIn1:
                case SyncDevPCState.ReturnEQIn2:
                case SyncDevPCState.ReturnEQOut1:
                case SyncDevPCState.ReturnEQOut2:
                    {
                        ApplicationTab tab = EQTab();
                        bool bIn = tab == ApplicationTab.EQ_IN1 || tab == ApplicationTab.EQ_IN2;
                        // The reply is parsed into the device's own EQ object for this level and
                        // module; when there is no such object, nothing is parsed and the step
                        // moves on.
                        EQChannelParams eq = device.GetCurrentParams(lv, idx_ch, tab) as EQChannelParams;
                        EQChannelParams none = null;
                        bool bypass = false;
                        if (bReply && eq != null)
                        {
                            // The parser takes an input slot and an output slot; the other slot is
                            // null, so only the bank's own direction is filled.
                            if (bIn) MsgParser.Parse_GetEQParams(device.FWRevision, lv, idx_ch, device.GetSampleRate(FSSRGet.RCLOCK), rcvd, len, ref eq, ref none, ref bypass);
                            else MsgParser.Parse_GetEQParams(device.FWRevision, lv, idx_ch, device.GetSampleRate(FSSRGet.RCLOCK), rcvd, len, ref none, ref eq, ref bypass);
                            device.GetBlock(tab).SetBypass(lv, idx_ch, bypass);
                        }
                        // EQ_IN1 leads to EQ_IN2 and then to the input FIR; EQ_OUT1 leads to
                        // EQ_OUT2 and then to the output FIR.
                        if (tab == ApplicationTab.EQ_IN1) state = (int)SyncDevPCState.ReqEQIn2;
                        else if (tab == ApplicationTab.EQ_OUT1) state = (int)SyncDevPCState.ReqEQOut2;
                        else state = (int)(bIn ? SyncDevPCState.ReqFIRIn : SyncDevPCState.ReqFIROut);
                        Process();
                        return;
                    }
                case SyncDevPCState.ReqFIRIn:
                case SyncDevPCState.ReqFIROut:
                    // Path 0 asks for the input filter and path 1 for the output filter, on
                    // channel ich.
                    MsgFactory.Create_GetFIRFilter(device.FWRevision, state == (int)SyncDevPCState.ReqFIRIn ? 0 : 1, lv, ich, out msg, out msg_len, out len_rcvd);
                    break;
                case SyncDevPCState.ReturnFIRIn:
                case SyncDevPCState.ReturnFIROut:
                    {
                        bool bIn = state == (int)SyncDevPCState.ReturnFIRIn;
                        if (bReply)
                        {
                            // the reply fills the input or the output filter, as its path bit says
                            FIRChannelParams fir = new FIRChannelParams(idx_ch, device.GetSampleRate(FSSRGet.RCLOCK));
                            FIRChannelParams none = null;
                            bool bypass = false;
                            ErrorLog err = bIn ? MsgParser.Parse_GetFIRFilter(device.FWRevision, ich, device.GetSampleRate(FSSRGet.RCLOCK), rcvd, len, ref fir, ref none, ref bypass)
                                : MsgParser.Parse_GetFIRFilter(device.FWRevision, ich, device.GetSampleRate(FSSRGet.RCLOCK), rcvd, len, ref none, ref fir, ref bypass);
                            if (err == ErrorLog.NoError)
                            {
                                LoadBlock(bIn ? ApplicationTab.FIR_IN : ApplicationTab.FIR_OUT, fir, bypass);
                                // a custom filter's taps follow a packet at a time
                                if (fir.bUseCustom == true)
                                {
                                    // The filter is kept in tmp_paramfir so that the packet steps
                                    // add their taps to it, and idx_pkg starts at 0.
                                    tmp_paramfir = fir;
                                    idx_pkg = 0;
                                    state = (int)(bIn ? SyncDevPCState.ReqFIRInCustom : SyncDevPCState.ReqFIROutCustom);
                                    Process();
                                    return;
                                }
                            }
                        }
                        // Without a custom filter, the input FIR ends the input module and the
                        // output FIR goes on to the speaker block.
                        state = (int)(bIn ? SyncDevPCState.InModule_EndLoop : SyncDevPCState.ReqSpeakerBlockParams);
                        Process();
                        return;
                    }
                case SyncDevPCState.ReqFIRInCustom:
                case SyncDevPCState.ReqFIROutCustom:
                    MsgFactory.Create_GetFIRFIlterCustom_HL(device.FWRevision, device.count_msg, false, state == (int)SyncDevPCState.ReqFIRInCustom ? 0 : 1,
                        lv, ich, idx_ch / CommonDef.NUMCHDSP_MAX, idx_pkg, out msg, out msg_len, out len_rcvd);
                    break;
                case SyncDevPCState.ReturnFIRInCustom:
                case SyncDevPCState.ReturnFIROutCustom:
                    {
                        bool bIn = state == (int)SyncDevPCState.ReturnFIRInCustom;
                        int iPkg = -1;
                        FIRChannelParams none = null;
                        // ERR_MSGFORMAT stands until a reply parses, so a missing reply ends the
                        // packet loop.
                        ErrorLog err = ErrorLog.ERR_MSGFORMAT;
                        if (bReply && bIn) err = MsgParser.Parse_GetFIRFilterCustom(device.FWRevision, idx_ch, device.GetSampleRate(FSSRGet.RCLOCK), rcvd, len, ref iPkg, ref tmp_paramfir, ref none, ref none, string.Empty);
                        else if (bReply) err = MsgParser.Parse_GetFIRFilterCustom(device.FWRevision, idx_ch, device.GetSampleRate(FSSRGet.RCLOCK), rcvd, len, ref iPkg, ref none, ref tmp_paramfir, ref none, string.Empty);
                        // the packet asked for, and not the last: ask the next one
                        if (err == ErrorLog.NoError && iPkg == idx_pkg)
                        {
                            idx_pkg++;
                            state = (int)(bIn ? SyncDevPCState.ReqFIRInCustom : SyncDevPCState.ReqFIROutCustom);
                        }
                        else
                        {
                            // An iPkg of -1 marks the complete filter. Replies with iPkg 0 and 1
                            // ask for packets 1 and 2, and a third reply with -1 loads the filter;
                            // any other answer ends the loop without loading it.
                            if (err == ErrorLog.NoError && iPkg == -1) LoadBlock(bIn ? ApplicationTab.FIR_IN : ApplicationTab.FIR_OUT, tmp_paramfir, null);
                            tmp_paramfir = null;
                            state = (int)(bIn ? SyncDevPCState.InModule_EndLoop : SyncDevPCState.ReqSpeakerBlockParams);
                        }
                        Process();
                        return;
                    }
                case SyncDevPCState.InModule_EndLoop:
                    // After the last input module the output modules follow, or the group data
                    // when there are none, with idx_ch back at 0.
                    if (++idx_ch < device.NumModIn) state = (int)SyncDevPCState.ReqInModule;
                    else { idx_ch = 0; state = (int)(device.NumModOut > 0 ? SyncDevPCState.ReqOutModule : SyncDevPCState.InitGroupParamsLoop); }
                    Process();
                    return;

                case SyncDevPCState.ReqOutModule:
                    MsgFactory.Create_GetOutModuleDataFromDSP(device.FWRevision, device.count_msg, lv, idx_ch, ich, device.FWType, out msg, out msg_len, out len_rcvd, out ver);
                    break;
                case SyncDevPCState.ReturnOutModule:
                    if (bReply)
                    {
                        ParseOutMod_TmpData tmp = new ParseOutMod_TmpData(device.GetSampleRate(FSSRGet.RCLOCK));
                        // The crossover bands and bypass of this output are kept per level for
                        // UpdateXOAfterSynch.
                        if (MsgParser.Parse_GetOutModuleDataFromDSP(device.FWRevision, device.FWType, lv, idx_ch, rcvd, len, ref tmp, ref tmp_DSPxo[lv][idx_ch], ref tmp_XObypass[lv][idx_ch]) == ErrorLog.NoError)
                        {
                            LoadBlock(ApplicationTab.GAIN_OUT, tmp.gain.param, tmp.gain.bBypass);
                            LoadBlock(ApplicationTab.DELAY_OUT, tmp.delay.param, tmp.delay.bBypass);
                            LoadBlock(ApplicationTab.PHASE_INVERT, tmp.phase.param, tmp.phase.bBypass);
                            LoadBlock(ApplicationTab.LIMITER, tmp.limiter.param, tmp.limiter.bBypass);
                            LoadBlock(ApplicationTab.COMPRESSOR, tmp.compressor.param, tmp.compressor.bBypass);
                            // The third argument is 1 here and 0 for input modules.
                            device.SetLinkBlocks(lv, idx_ch, 1, tmp.link_list);
                        }
                    }
                    // The output module goes on to its EQs, FIR and speaker block even when this
                    // reply was missing or did not parse.
                    state = (int)SyncDevPCState.ReqEQOut1;
                    Process();
                    return;
                case SyncDevPCState.ReqSpeakerBlockParams:
                    // Modules without speaker block parameters skip this request.
                    if (!(device.GetCurrentParams(lv, idx_ch, ApplicationTab.SPK_BLOCK) is SpeakerBlockChannelParams))
                    {
                        state = (int)SyncDevPCState.OutModule_EndLoop;
                        Process();
                        return;
                    }
                    MsgFactory.Create_GetSpeakerBlockParams(lv, idx_ch, ref msg, ref msg_len, ref len_rcvd);
                    break;
                case SyncDevPCState.ReturnSpeakerBlockParams:
                    // The reply fills the device's own speaker block object directly.
                    if (bReply) MsgParser.Parse_GetSpeakerBlockParams(device.FWRevision, rcvd, len, (SpeakerBlockChannelParams)device.GetCurrentParams(lv, idx_ch, ApplicationTab.SPK_BLOCK));
                    state = (int)SyncDevPCState.OutModule_EndLoop;
                    Process();
                    return;
                case SyncDevPCState.OutModule_EndLoop:
                    // After the last output module, the crossovers of the level are rebuilt.
                    state = (int)(++idx_ch < device.NumModOut ? SyncDevPCState.ReqOutModule : SyncDevPCState.UpdateXOAfterSynch);
                    Process();
                    return;
                case SyncDevPCState.UpdateXOAfterSynch:
                    // the crossover of this level, from the bands, in maps and bypasses read with the modules
                    device.UpdateDataAfterSynch(lv, tmp_DSPxo, tmp_XOinMap, tmp_XObypass);
                    tmp_zone_list_len = 0;
                    // The zone list is cleared for each level, so places the device leaves unset
                    // stay 0 and are skipped.
                    Array.Clear(tmp_zone_list, 0, tmp_zone_list.Length);
                    state = (int)(tmp_zone_list.Length > 0 ? SyncDevPCState.ReqZoneList : SyncDevPCState.InitGroupParamsLoop);
                    Process();
                    return;

                case SyncDevPCState.ReqZoneList:
                    MsgFactory.Create_GetZoneList(device.FWRevision, device.count_msg, tmp_zone_list_len, lv, ref msg, ref msg_len, ref len_rcvd, ref ver);
                    break;
                case SyncDevPCState.ReturnZoneList:
                    if (bReply) MsgParser.Parse_GetZoneList(device.FWRevision, rcvd, len, tmp_zone_list);
                    tmp_zone_list_len += 32;      // the zone IDs come 32 a page
                    // Newer firmware keeps paging until the list is full: with 40 places, offsets
                    // 0 and 32 are asked and a tmp_zone_list_len of 64 stops the loop. Older
                    // firmware asks for one page only.
                    if (device.FWRevision >= CommonDef.GetFWRevChange(RevChange.HLMSG) && tmp_zone_list_len < tmp_zone_list.Length)
                        state = (int)SyncDevPCState.ReqZoneList;
                    else
                    {
                        tmp_zone_list_count = 0;
                        NextZone();
                    }
                    Process();
                    return;
                case SyncDevPCState.ReqZoneParam:
                    // Asks for the zone whose ID is at tmp_zone_list_count, on this level.
                    MsgFactory.Create_GetZoneParam(device.FWRevision, device.count_msg, tmp_zone_list[tmp_zone_list_count], lv, 0, ref msg, ref msg_len, ref len_rcvd, ref ver);
                    break;
                case SyncDevPCState.ReturnZoneParam:
                    {
                        uint id = tmp_zone_list[tmp_zone_list_count];
                        // A zone found by its ID is updated in place; an unknown ID gets a new
                        // zone, which is removed again if the reply is missing or does not parse.
                        ZoneParams zone = device.zones.ZonesList.Find(z => z.ID == id);
                        bool bNew = zone == null;
                        if (bNew) zone = device.zones.CreateNewZone(lv, false, true, id);
                        if ((!bReply || MsgParser.Parse_GetZoneParam(device.FWRevision, rcvd, len, ref zone) != ErrorLog.NO_ERROR) && bNew)
                            device.zones.ZonesList.Remove(zone);
                        tmp_zone_list_count++;
                        NextZone();
                        Process();
                        return;
                    }
                case SyncDevPCState.InitGroupParamsLoop:
                    {
                        // the groups the modules of this level belong to, each read once
                        List<int> ids = new List<int>();
                        foreach (int[] mod in tmp_IDs[lv])
                            foreach (int id in mod)
                                if (id != -1 && !ids.Contains(id)) ids.Add(id);
                        // For the IDs {3, -1} and {3, 5}, the list is {3, 5}.
                        group_IDs = ids.ToArray();
                        idx_i = 0;
                        state = (int)(group_IDs.Length > 0 ? SyncDevPCState.ReqGroupData : SyncDevPCState.EndLoopLv_Data);
                        Process();
                        return;
                    }
                case SyncDevPCState.ReqGroupData:
                    MsgFactory.Create_GetGroupDataFromDSP(device.FWRevision, lv, group_IDs[idx_i], out msg, out msg_len, out len_rcvd);
                    break;
                case SyncDevPCState.ReturnGroupData:
                    {
                        GroupPresetParams param = new GroupPresetParams();
                        // Data goes only to a group the program already knows, and only for level
                        // lv.
                        GroupParams group = nucore.GroupsList.Find(g => g.ID == group_IDs[idx_i]);
                        if (bReply && group != null && MsgParser.Parse_GetGroupDataFromDSP(device.FWRevision, rcvd, len, ref param) == ErrorLog.NoError)
                            group.CopyFrom(lv, param);
                        state = (int)(++idx_i < group_IDs.Length ? SyncDevPCState.ReqGroupData : SyncDevPCState.EndLoopLv_Data);
                        Process();
                        return;
                    }
                case SyncDevPCState.EndLoopLv_Data:
                    // After the last level of the data pass, the run ends with success.
                    state = (int)(++idx_lv < init_data.lvStop ? SyncDevPCState.FirstEntryLoopLv_Data : SyncDevPCState.EndSuccess);
                    Process();
                    return;

                case SyncDevPCState.EndSuccess:
                    End(ErrorLog.SOLNEREX_NOERROR);
                    return;
                default:
                    // the steps this reading does not take (amplifiers, sources, ANC, percept, crossover maps, custom FIR, hardware presets, last events)
                    state = (int)SyncDevPCState.EndSuccess;
                    Process();
                    return;
            }
            // Every Req step ends here: the message goes to device.ID together with idx_ch and
            // idx_lv and a 5000 ms timeout, and its reply comes back in the matching Return step.
            nucore.EnqueueMsg(device, opcode, ver, msg, msg_len, len_rcvd, device.ID, async, idx_ch, idx_lv, DevicePauseStreaming.NONE, 5000);
        }

        // the next zone of the list the device gave (IDs 0 are empty places), or the end of the level
        private void NextZone()
        {
            while (tmp_zone_list_count < tmp_zone_list.Length && tmp_zone_list[tmp_zone_list_count] == 0) tmp_zone_list_count++;
            // Worked example with {5, 0, 7, 0}: count 0 reads 5, then place 1 is skipped and 7 is
            // read, then the rest is skipped and the group step follows.
            state = (int)(tmp_zone_list_count < tmp_zone_list.Length ? SyncDevPCState.ReqZoneParam : SyncDevPCState.InitGroupParamsLoop);
        }

        // the EQ bank of the current EQ step
        private ApplicationTab EQTab()
        {
            switch ((SyncDevPCState)state)
            {
                case SyncDevPCState.ReqEQIn1: case SyncDevPCState.ReturnEQIn1: return ApplicationTab.EQ_IN1;
                case SyncDevPCState.ReqEQIn2: case SyncDevPCState.ReturnEQIn2: return ApplicationTab.EQ_IN2;
                case SyncDevPCState.ReqEQOut1: case SyncDevPCState.ReturnEQOut1: return ApplicationTab.EQ_OUT1;
                // Any other state, including the EQ_OUT2 steps, gives EQ_OUT2.
                default: return ApplicationTab.EQ_OUT2;
            }
        }

        // a block's parameters (and bypass) for the module idx_ch of level idx_lv, as read from the device
        private void LoadBlock(ApplicationTab tab, object p, bool? bypass)
        {
            // Works on idx_lv and idx_ch, which are the same level and module as the step's lv. A
            // device without the block loads nothing, and a null bypass leaves the block's bypass
            // as it is.
            GenericBlockParams block = device.GetBlock(tab);
            if (block == null) return;
            block.LoadParams(idx_lv, idx_ch, 0, p, false);
            if (bypass != null) block.SetBypass(idx_lv, idx_ch, bypass.Value);
        }

        #region Functions for hwpreset
        /// <summary>
        /// Reads which hardware presets of channel idx_ch use the tab and fills hwpreset_curr_sel
        /// for position idx_i. It sends that selection only when some preset is used, and returns
        /// whether a message was sent; it returns false when there is no used list.
        /// </summary>
        private bool HWPreset_InitLoop(ApplicationTab tab)
        {
            bool[] used = device.GetHWPresetUsedList(idx_ch, tab);
            if (used == null) return false;
            device.GetHWPresetPos(idx_i, used, hwpreset_curr_sel);
            bool bNeedsComm = false;
            for (int i = 0; i < used.Length; i++)
            {
                if (used[i])
                {
                    bNeedsComm = true;
                    break;
                }
            }

            if (bNeedsComm)
            {
                //CREATE MSG                          
                byte[] buf_in = null;
                int pos_in = 0, len_in = 0;
                MsgFactory.Create_SendCurrSelHWPreset(device.Protocol, hwpreset_curr_sel, true, false, ref buf_in, ref pos_in, ref len_in);
                nucore.EnqueueMsg(device, opcode, PayloadVerMan.PAYLOADVER_DEFAULT, buf_in, pos_in, len_in,
                    device.ID,
                    new AsyncModeMan(false, device.devinfo.async.bMultiPkg),
                    -1, -1, DevicePauseStreaming.KEEP_STREAMING, 5 * 1000);
            }
            return bNeedsComm;
        }

        /// <summary>
        /// Moves to the next hardware preset of the channel, then to the next channel, and returns
        /// whether one remains. With GetNumHWPreset 3 and idx_i 2, idx_i goes back to 0 and idx_ch
        /// moves on, giving true only while idx_ch is below the tab's channel count.
        /// </summary>
        private bool HWPreset_UpdateIndex(ApplicationTab tab)
        {
            bool bNeedsComm = false;
            //Update Index
            idx_i++;
            int nummodch = device.GetNumHWPreset(idx_ch, tab);
            if (idx_i < nummodch)
            {
                bNeedsComm = true;
            }
            else
            {
                idx_i = 0;

                idx_ch++;
                if (idx_ch < device.GetBlockNumCh(tab))
                {
                    bNeedsComm = true;
                }
                else
                {
                    bNeedsComm = false;
                }
            }
            return bNeedsComm;
        }
        #endregion
    }
}
