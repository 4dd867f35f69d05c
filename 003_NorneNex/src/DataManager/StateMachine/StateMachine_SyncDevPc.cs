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

        private int idx_i;
        private int idx_j;
        private int idx_k;
        private int idx_pkg;

        private MixerMap[][] tmp_XOinMap;
        private int[][] tmp_XOoutMap;
        private int[][][] tmp_IDs;
        private string[][][] tmp_groups_label;
        private XOVERBandParams[][] tmp_DSPxo;
        private bool[][] tmp_XObypass;
        private UInt32[] tmp_zone_list;
        private int tmp_zone_list_len;
        private int tmp_zone_list_count;
        private int[] group_IDs;
        private List<int> src_tocreate;
        private List<int> pinsrc_toupdate;

        private int[] hwpreset_curr_sel;
        #endregion

        #region data alloc
        private FIRChannelParams tmp_paramfir;
        private FIRChannelParams tmp_parampercept;
        private ParseInMod_TmpData tmp_data_mixermap;
        #endregion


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
            init_data.bRestartStreaming = device.IsStreaming;
            init_data.bCurrent = device.IsCurrent;
            init_data.swlv = swlv;
            init_data.dsplv = dsplv;
            init_data.bRestoreLive = bRestoreLive;
            init_data.bDoneInitSync = bDoneInitSync;
            init_data.bShowInEventView = bShowInEventView;

            AllocData();

            device.waitbar.StartWaitBar();

            if (retstate.opcode == 0) device.DisableKeepAlive(true, opcode);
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
                End(ErrorLog.SOLNEREX_NOERROR);
            }
            return ErrorLog.SOLNEREX_NOERROR;
        }

        public override ErrorLog End(ErrorLog err)
        {
            if (retstate.opcode == 0) device.waitbar.StopWaitBar();
            if (retstate.opcode == 0) device.DisableKeepAlive(false, opcode);

            nucore.initconfig_params.dev_tosync.Remove(device.SN);
            device.devinfo.rcxn_flag.bLastReconnectionFailed = ((uint)err != 0);

            if (init_data.bShowInEventView)
            {
                UInt64 _SN = device.SN;
                uint device_IP = BitConverter.ToUInt32(device.devinfo.comm_info.Address, 0);
                nucore.logman.Log((uint)event_list.SYSTEM_SYNC_CONFIG, (int)device_IP, (uint)err, 0,
                    device.ID, 0, (int)(_SN >> 32), (int)_SN, device.devinfo.Name, null);
            }

            if (init_data.bRestartStreaming)
            {
                device.DevMsg_StartStreaming();
            }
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
                    foreach (int v in src_tocreate)
                        nucore.DSPSendCommand(device.ID, true, (uint)StateMachineFunctions.SENDMSG_DATA_MOD_SETMODSRCCREATE, lv, v, 0, 0);
                    foreach (int v in pinsrc_toupdate)
                        nucore.DSPSendCommand(device.ID, false, (uint)StateMachineFunctions.SENDMSG_DATA_MOD_MODSRC_UPDATEPIN,
                            lv, v, device.pin_input[lv][v].source_idx, device.pin_input[lv][v].source_side);
                }
            }
            else
            {
                device.devinfo.IsSync = false;
                device.devinfo.bFirstChangeLive = false;
            }

            FreeData();

            base.End(err);
            return ErrorLog.SOLNEREX_NOERROR;
        }

        public void AllocData()
        {
            int NumMod = device.GetNumModuleFromTab(ApplicationTab.UI_COMBI_MNGT);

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

            tmp_zone_list = new UInt32[device.NumModOut];
        }
        public void FreeData()
        {
            tmp_XOinMap = null;
            tmp_XOoutMap = null;
            tmp_IDs = null;
            tmp_groups_label = null;
            tmp_DSPxo = null;
            tmp_XObypass = null;
        }



        #region Functions for hwpreset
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
