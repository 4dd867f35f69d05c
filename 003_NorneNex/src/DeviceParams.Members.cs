/*
 * Constructs a device with one instance of each of its state machines, each tied to its own opcode
 * in sm_list. It sizes the device's per-live-memory pin and module arrays through InitAllocParams
 * and Realloc. StateMachine_GoTo is the way jobs hand control back: it looks a machine up by
 * opcode and then ends it, moves it to its next step, or sets its state and runs it. The helper
 * classes below hold the keepalive error count, the flags read from the device, the alignment
 * settings and the panel's tab.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using CommonDefLibrary;
using Shared;
using veltaVik.DataBlocks;
using veltaVik.DataManager.StateMachine;

namespace veltaVik
{
    // the members of DeviceParams that its other slices use and none declares: its constructors, what it holds
    // (information, blocks, pins and modules, state machines), and the few methods the slices call
    public partial class DeviceParams
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public NUCoreApp nucore;
        public DeviceInfo devinfo = new DeviceInfo();
        public WaitingParamsInterface waitbar = new WaitingParamsInterface();
        public KeepAliveErrorManager keepalive = new KeepAliveErrorManager();
        public DeviceNewParams new_params = new DeviceNewParams();
        public DeviceGeneralParams genparams = new DeviceGeneralParams();
        public DevicePanelInfo pInfo = new DevicePanelInfo();
        public BluetoothInfo bluetooth = new BluetoothInfo();
        public ExternalHWControl extHWctr;
        public GPIOManager gpio;
        public SourcesDataManager sources;
        public ZonesManager zones = new ZonesManager();
        public SOLNEREXModel solnerex_model = SOLNEREXModel.UNKNOWN;
        public uint? new_HWFixValue;
        public string CurrFWPath = string.Empty;

        /// <summary>
        /// Indexed [live memory][channel]. Because these start empty, a keeping Realloc on them has
        /// nothing to copy and creates every element.
        /// </summary>
        public PinInInfo[][] pin_input = new PinInInfo[0][];
        public PinOutInfo[][] pin_output = new PinOutInfo[0][];
        public GenericModuleParam[][] module_input = new GenericModuleParam[0][];
        public GenericModuleParam[][] module_output = new GenericModuleParam[0][];
        public PinAmpliConfig[] pin_amplifier = new PinAmpliConfig[0];

        public List<GenericBlockParams> block_list = new List<GenericBlockParams>();
        public GainParams gainin, gainout;
        public DelayParams delayin, delayout;
        public EQFilterParams eqin1, eqin2, eqout1, eqout2;
        public FIRFilterParams firin, firout;
        public LimiterParams limiter;
        public MixerParams mixer;
        public XoverFilterParams xover;
        public OutputModuleParams outmodule;

        /// <summary>
        /// Filled in the constructor with every device machine; StateMachine_GoTo searches it by
        /// opcode before the program-wide machines.
        /// </summary>
        public List<StateMachineManager> sm_list = new List<StateMachineManager>();
        internal StateMachine_GetInitInfo sm_GetInfo;
        internal StateMachine_FactoryDefault sm_FactoryDef;
        internal StateMachine_SetBoardInfo sm_SetBrdInfo;
        internal StateMachine_UpdateFirmware sm_UpdateFW;
        internal StateMachine_SwitchFirmware sm_SwitchFW;
        internal StateMachine_SyncPcDev sm_SyncPcDev;
        internal StateMachine_SyncDevPc sm_SyncDevPC;
        internal StateMachine_Finalize sm_Finalize;
        internal StateMachine_ExportLog sm_ExportLog;
        internal StateMachine_WaitForDSPReady sm_WaitForDSPReady;
        internal StateMachine_SendAllParams sm_SendAllParams;
        internal StateMachine_SyncAndExport sm_SyncAndExport;
        internal StateMachine_ImportAndSync sm_ImportAndSync;
        internal StateMachine_SyncAndUpload sm_SyncAndUpload;
        internal StateMachine_SpeakerQCTest sm_SpeakerQCTest;
        internal StateMachine_SendFIRCustom sm_SendFIRCustom;
        internal StateMachine_SetAmpliConfig sm_SetAmpliConfig;
        internal StateMachine_SetHWFixRevision sm_SetHWFixRevision;
        internal StateMachine_SendInModuleMixerAndEnable sm_SendInModuleMixerAndEnable;
        internal StateMachine_ManProductTest sm_ManProductTest;
        internal StateMachine_UpdateFirmware_wExport sm_UpdateFW_wExport;

        public int count_msg;
        private bool bCurrent;
        private bool bValidated;
        private bool bSelected;
        private bool bHWLimiterAlignment;
        /// <summary>
        /// True until InitAlloc_NUMCHSW_MAX_Depending runs, which clears it.
        /// </summary>
        private bool bNUMCHSW_MAX_default = true;
        private bool bShowMessageBox_onRestartTCP;
        private DeviceStateIcon stateincon_prev;

        /// <summary>
        /// A device with no gender and serial number 0.
        /// </summary>
        public DeviceParams(NUCoreApp obj) : this(obj, DeviceGender.NONE, 0)
        {
        }

        public DeviceParams(NUCoreApp obj, DeviceGender gender, ulong SN)
        {
            nucore = obj;
            devinfo.Gender = gender;
            devinfo.boardInfo.SN = SN;
            sources = new SourcesDataManager(obj, this);
            extHWctr = new ExternalHWControl(0, 0);
            // The GPIO manager is sized on the constant CommonDef.NUMCHSW_MAX, not on the device's
            // own counts.
            gpio = new GPIOManager(CommonDef.NUMCHSW_MAX);

            // Opcodes run from 0xE001 to 0xE015, one per machine. StateMachine_GoTo acts on the
            // first machine whose opcode matches, so each opcode must stay unique for its machine
            // to be reachable.
            sm_list.Add(sm_GetInfo = new StateMachine_GetInitInfo(obj, this, 0xE001));
            sm_list.Add(sm_FactoryDef = new StateMachine_FactoryDefault(obj, this, 0xE002));
            sm_list.Add(sm_SetBrdInfo = new StateMachine_SetBoardInfo(obj, this, 0xE003));
            sm_list.Add(sm_UpdateFW = new StateMachine_UpdateFirmware(obj, this, 0xE004));
            sm_list.Add(sm_SwitchFW = new StateMachine_SwitchFirmware(obj, this, 0xE005));
            sm_list.Add(sm_SyncPcDev = new StateMachine_SyncPcDev(obj, this, 0xE006));
            sm_list.Add(sm_SyncDevPC = new StateMachine_SyncDevPc(obj, this, 0xE007));
            sm_list.Add(sm_Finalize = new StateMachine_Finalize(obj, this, 0xE008));
            sm_list.Add(sm_ExportLog = new StateMachine_ExportLog(obj, this, 0xE009));
            sm_list.Add(sm_WaitForDSPReady = new StateMachine_WaitForDSPReady(obj, this, 0xE00A));
            sm_list.Add(sm_SendAllParams = new StateMachine_SendAllParams(obj, this, 0xE00B));
            sm_list.Add(sm_SyncAndExport = new StateMachine_SyncAndExport(obj, this, 0xE00C));
            sm_list.Add(sm_ImportAndSync = new StateMachine_ImportAndSync(obj, this, 0xE00D));
            sm_list.Add(sm_SyncAndUpload = new StateMachine_SyncAndUpload(obj, this, 0xE00E));
            sm_list.Add(sm_SpeakerQCTest = new StateMachine_SpeakerQCTest(obj, this, 0xE00F));
            sm_list.Add(sm_SendFIRCustom = new StateMachine_SendFIRCustom(obj, this, 0xE010));
            sm_list.Add(sm_SetAmpliConfig = new StateMachine_SetAmpliConfig(obj, this, 0xE011));
            sm_list.Add(sm_SetHWFixRevision = new StateMachine_SetHWFixRevision(obj, this, 0xE012));
            sm_list.Add(sm_SendInModuleMixerAndEnable = new StateMachine_SendInModuleMixerAndEnable(obj, this, 0xE013));
            sm_list.Add(sm_ManProductTest = new StateMachine_ManProductTest(obj, this, 0xE014));
            sm_list.Add(sm_UpdateFW_wExport = new StateMachine_UpdateFirmware_wExport(obj, this, 0xE015));

            // Runs last, with bKeepValues false, so every pin, module, live and preset array is
            // built new and the block list is created.
            InitAllocParams(false);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        // (re)allocates the pins, modules, presets and live memories for the device's current sizes, keeping what
        // fits when asked, and builds its blocks for its firmware
        public void InitAllocParams(bool bKeepValues, bool bFromLoadDevice = false)
        {
            // At least one live memory, so the outer arrays never have length 0, even when
            // NumLiveMem is 0.
            int nlv = Math.Max(NumLiveMem, 1);
            // Pins receive their channel index from the factory; modules are built without it.
            pin_input = Realloc(pin_input, nlv, NumPinIn, ch => new PinInInfo(ch), bKeepValues);
            pin_output = Realloc(pin_output, nlv, NumPinOut, ch => new PinOutInfo(ch), bKeepValues);
            module_input = Realloc(module_input, nlv, NumModIn, ch => new GenericModuleParam(), bKeepValues);
            module_output = Realloc(module_output, nlv, NumModOut, ch => new GenericModuleParam(), bKeepValues);
            // Amplifier settings are one per output pin, shared by all live memories. Kept entries
            // are those below both the old and the new length: 4 old and 6 new keep 4 and add 2.
            PinAmpliConfig[] ampli = new PinAmpliConfig[NumPinOut];
            for (int ch = 0; ch < ampli.Length; ch++)
                ampli[ch] = bKeepValues && ch < pin_amplifier.Length ? pin_amplifier[ch] : new PinAmpliConfig();
            pin_amplifier = ampli;
            // Kept live infos survive only while their count still equals nlv; otherwise the whole
            // array is replaced.
            if (!bKeepValues || devinfo.live_info.Length != nlv)
            {
                devinfo.live_info = new LiveInfo[nlv];
                for (int lv = 0; lv < nlv; lv++) devinfo.live_info[lv] = new LiveInfo();
            }
            if (!bKeepValues || devinfo.preset_info.Length != devinfo.fwInfo.num_preset)
            {
                // A negative preset count gives an empty array instead of an exception.
                devinfo.preset_info = new PresetInfo[Math.Max(devinfo.fwInfo.num_preset, 0)];
                for (int pr = 0; pr < devinfo.preset_info.Length; pr++) devinfo.preset_info[pr] = new PresetInfo();
            }
            // Blocks are created last, for the current firmware type, once the arrays have their
            // new sizes.
            CreateBlockList(FWType, bFromLoadDevice);
        }

        // the pins and modules sized on the channels the firmware has (after they changed)
        public void InitAlloc_NUMCHSW_MAX_Depending()
        {
            // The flag is cleared first; then the arrays are resized, keeping what still fits and
            // marked as coming from a device load.
            bNUMCHSW_MAX_default = false;
            InitAllocParams(true, true);
        }

        /// <summary>
        /// Builds a fresh nlv × max(nch, 0) grid. A cell takes the old element only when keeping
        /// and both indices fall inside the old grid; otherwise create(ch) fills it. Example: old
        /// 2×4 kept into 3×6 copies rows 0–1, channels 0–3, creates channels 4–5 of those rows and
        /// all of row 2. Shrinking drops whatever lies outside.
        /// </summary>
        private static T[][] Realloc<T>(T[][] old, int nlv, int nch, Func<int, T> create, bool bKeep)
        {
            T[][] a = new T[nlv][];
            for (int lv = 0; lv < nlv; lv++)
            {
                a[lv] = new T[Math.Max(nch, 0)];
                for (int ch = 0; ch < a[lv].Length; ch++)
                    a[lv][ch] = bKeep && lv < old.Length && ch < old[lv].Length ? old[lv][ch] : create(ch);
            }
            return a;
        }

        // the compressor/limiter of a tab has the typed (compressor + limiter) layout
        public bool IsCompLimTyped(ApplicationTab tab)
        {
            return tab == ApplicationTab.LOUDNESS || tab == ApplicationTab.COMPRESSOR;
        }

        public bool IsHEDDV5
        {
            // True for the three SOLNEREX5 firmware types and no other.
            get { return FWType == FWType.SOLNEREX5 || FWType == FWType.SOLNEREX5_2 || FWType == FWType.SOLNEREX5_3; }
        }

        // the device could not be reached at the address
        public void SetNotConnected(ErrorLog err, byte[] ip, uint sm_opcode)
        {
            // The device is marked as a board instance with its connection lost. Its address is
            // replaced only when one is given, and its wait bar is stopped.
            devinfo.Gender = DeviceGender.BoardInstance;
            devinfo.Inconsistent = InconsistentState.CONNECTION_LOST;
            if (ip != null) devinfo.comm_info.Address = ip;
            waitbar.StopWaitBar();
        }

        // the device's setup is finalized (true: after a finalize or a read of what it holds) or changed since (false)
        public void SetUnfinalized(bool bFinalized)
        {
            devinfo.bFinalized = bFinalized;
        }

        // hands control to the state machine opcode of this device, at a state (a child machine ended with err)
        public void StateMachine_GoTo(uint opcode, int state, ErrorLog err)
        {
            // the device's machines, then the program's own (a device job started by them returns to them)
            foreach (StateMachineManager sm in sm_list.Concat(new StateMachineManager[] { nucore.sm_ChangeDHCP, nucore.sm_CreateLogZipFile, nucore.sm_ResolvesConflicts }))
            {
                // The program-wide machines may not exist, so null entries are passed over.
                if (sm == null) continue;
                if (sm.opcode != opcode) continue;
                if (!sm.bProcess) return;           // a machine that has ended is not revived
                // An error outranks the state: the machine is ended with it and state is ignored.
                if (err != ErrorLog.NO_ERROR)
                    sm.End(err);
                else if (state == 0)                // no state named: the caller goes on with its next step
                    sm.GoToNextStep();
                else
                {
                    // Any other state number is set directly and the machine is run in it at once.
                    sm.state = state;
                    sm.Process();
                }
                // Only the first match acts; an opcode that matches no machine changes nothing.
                return;
            }
        }

        // the default parameters of the external hardware controls
        public void DefaultParams()
        {
            // Replaces the constructor's 0×0 controls with ones sized on the current module
            // counts.
            extHWctr = new ExternalHWControl(NumModIn, NumModOut);
        }
    }

    // the keepalive's error count: a first error resets the communication, repeated ones mean the connection is lost
    public class KeepAliveErrorManager
    {
        /// <summary>
        /// Three failed attempts in a row mean the connection is lost.
        /// </summary>
        public const int LOST_ATTEMPTS = 3;

        public bool Disabled;
        public bool KeepAliveLooseMode;
        public int Attempt;
        public int DIV_FACTOR = 1;

        /// <summary>
        /// Trace from 0: the first error returns RESET (Attempt 1), the second Continue (2), and
        /// the third CONNECTION_LOST, which starts the count again at 0.
        /// </summary>
        public KeepAliveErrorManagerRet NewAttempt()
        {
            Attempt++;
            if (Attempt >= LOST_ATTEMPTS)
            {
                Attempt = 0;
                return KeepAliveErrorManagerRet.CONNECTION_LOST;
            }
            return Attempt == 1 ? KeepAliveErrorManagerRet.RESET : KeepAliveErrorManagerRet.Continue;
        }

        // the next error is the last one before the connection counts as lost
        public void SetLastAttempt()
        {
            Attempt = LOST_ATTEMPTS - 1;
        }

        public void ResetAttempt()
        {
            Attempt = 0;
        }
    }

    // what the device reported it holds, found while reading its information
    public class DeviceNewParams
    {
        public bool bValid;
        public bool? bFIR;
        public bool bFIR_onDevice;
        public bool bStandby;
        public bool bStandbyDefParams;
        public bool bStandbyDefParams_onDevice;
        public bool bOutCodecGainOK;
        public bool bLimiterSWBypass;
        public CodecOutInfo[] outcodec_onDevice = new CodecOutInfo[0];

        /// <summary>
        /// bFIR goes back to null rather than false; outcodec_onDevice is left as it is.
        /// </summary>
        public void ResetFlag()
        {
            bFIR = null;
            bValid = bFIR_onDevice = bStandby = bStandbyDefParams = bStandbyDefParams_onDevice = bOutCodecGainOK = bLimiterSWBypass = false;
        }
    }

    // the device's alignments and the sources' general settings
    public class DeviceGeneralParams
    {
        public bool bFIRAlign;
        public bool bLimAlign;
        public bool bLimHWAlign;
        public SourceGeneralSettings source = new SourceGeneralSettings();
    }

    // the tab of the device shown in the panel
    public class DevicePanelInfo
    {
        public ApplicationTab ApplicationTab;
    }
}
