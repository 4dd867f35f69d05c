/*
 * Declares the enumerations, plus one small message struct, that the program shares for device and
 * amplifier parameters, UI windows, firmware update results, device states and network events.
 * Many enums give one value several names, either by assigning a member to an earlier one or by
 * repeating its number, so those names are interchangeable, and a switch cannot list two of them
 * as separate cases without a compile error. A member without an initializer takes the previous
 * member's value plus one, including a member that follows an alias, so inserting or reordering
 * lines renumbers everything after. DebugDevType is the type that XMLUtility.GetXMLDebugDevType
 * returns.
 */
using System;

namespace Shared
{
    /// <summary>
    /// Type 0 through BalUnbal 7 follow declaration order, LIMITER is fixed at 8 and TYP at 9. TYP
    /// is therefore a separate value and not an alias of Type, while the other upper-case names
    /// alias the mixed-case members.
    /// </summary>
    public enum ADCParamsEnum
    {
        Type = 0,
        SPDIF,
        Gain,
        LineBoost,
        Phantom,
        PhRed,
        PhGain,
        BalUnbal,
        BALUNBAL = BalUnbal,
        GAIN = Gain,
        LIMITER = 8,
        PHANTOM = Phantom,
        PHGAIN = PhGain,
        PHRED = PhRed,
        TYP = 9
    }

    /// <summary>
    /// None 0, LineIn1 1 and LineIn2 2, by position.
    /// </summary>
    public enum ANCMixerChannelType
    {
        None,
        LineIn1,
        LineIn2,
    }

    /// <summary>
    /// Nope 0, OneLine 1, MultiLine 2.
    /// </summary>
    public enum AddExtraInfo
    {
        Nope,
        OneLine,
        MultiLine,
    }

    /// <summary>
    /// Values run from PCBCore 0 to BoardFamily 16, one per line, so a member inserted in the
    /// middle shifts every later value.
    /// </summary>
    public enum AdminCombo
    {
        PCBCore = 0,
        PCBBoard,
        DSPModel,
        MCUModel,
        FLASHModel,
        Clock,
        Amplifier,
        Manufacturer,
        ADC,
        DAC,
        AUXAD,
        AUXIN,
        AUXOUT,
        PREMIC,
        BTModel,
        GPIO,
        BoardFamily,
    }

    public enum AdminXMLLoadEnum
    {
        CreateFW_AllSettings = 0,
        CreateFW_BrdSettings,
        Bootloader_BrdSettings,
    }

    /// <summary>
    /// Temp 0 to Impedance 13 by position, and every later name is an alias. For example, MUTE and
    /// POWER_MUTE both equal PMute (5), SLEEP and POWER_DOWN both equal Sleep (6), and VMIN equals
    /// VoltRange (12).
    /// </summary>
    public enum AmplParams
    {
        Temp = 0,
        Volt,
        Curr,
        Power,
        Clip,
        PMute,
        Sleep,
        Prot,
        OverCurrent,
        OverTemp,
        Enable,
        Gain,
        VoltRange,
        Impedance,
        CLIP = Clip,
        CURR = Curr,
        ENABLE = Enable,
        GAIN = Gain,
        INZ = Impedance,
        MONITOR_AMPLIFIER_CLIP = Clip,
        MONITOR_AMPLIFIER_OVERTEMPERATURE = OverTemp,
        MONITOR_AMPLIFIER_PROTECTION = Prot,
        MONITOR_AMPLIFIER_TEMPERATURE = Temp,
        MONITOR_SPEAKER_CURRENT = Curr,
        MONITOR_SPEAKER_OVERCURRENT = OverCurrent,
        MONITOR_SPEAKER_VOLTAGE = Volt,
        MUTE = PMute,
        OVERCURR = OverCurrent,
        OVERTEMP = OverTemp,
        POWER = Power,
        POWER_DOWN = Sleep,
        POWER_MUTE = PMute,
        PROTECT = Prot,
        SLEEP = Sleep,
        TEMP = Temp,
        VMIN = VoltRange,
        VOLT = Volt
    }

    /// <summary>
    /// Pairs a byte buffer with a length. Nothing in the struct ties len to data.Length, and
    /// copying the struct copies only the array reference, so every copy shares the same buffer.
    /// </summary>
    public struct AtomicMsg
    {
        public byte[] data;
        public Int32 len;
    }

    /// <summary>
    /// Unknown is -1, so the real types start at Spat 0, and NUMITEMS becomes 5, the count of Spat
    /// through Upmixer.
    /// </summary>
    public enum Audio3DType
    {
        Unknown = -1,
        Spat,
        Race,
        VBLeft,
        VBright,
        Upmixer,
        NUMITEMS,
    }

	/// <summary>
	/// InOut is Input | Output, which is 3, and AdvInput is 32 + Input, which is 33. AdvOutput and
	/// AdvInOut are written directly as 66 and 99. NOT_AVAILABLE aliases None and PERCEPT aliases
	/// Output.
	/// </summary>
	public enum AvailablePerceptBlock
	{
		None	= 0,
		NOT_AVAILABLE = None,
		Input	= 1,
		Output	= 2,
		PERCEPT = Output,
		InOut	= Input | Output,

		AdvInput	= 32 + Input,
		AdvOutput	= 66,
		AdvInOut	= 99,
	}

	/// <summary>
	/// Three explicit states: Normal 0, Mute 1, Bypass 2.
	/// </summary>
	public enum BlockObjStatus
	{
		Normal	= 0,
		Mute	= 1,
		Bypass	= 2,
	}

	/// <summary>
	/// undef is -1, so the zones run from mixerIN 0 to pin_out 7 in declaration order.
	/// </summary>
	public enum BlockdiagramZoneViewTag
	{
		undef	 = -1, 
		/** zone mixer di ingresso */ 
		mixerIN	 = 0, 
		/** zone moduli di ingresso */ 
		mod_input, 
		/** zone mixer di ingresso per crossover*/ 
		xoverIN, 
		/** zona dedicata al crossover */ 
		xoverBlock, 
		/** zone mixer di uscita per crossover */ 
		xoverOUT, 
		/** zone moduli di uscita */ 
		mod_output, 
		/** zona di connessione */ 
		split, 
		/** zona dei pin di uscita */ 
		pin_out,
	}

    /// <summary>
    /// Only 3, 4 and 11 are named; casting any other integer still yields a BoardFamily, just one
    /// without a name.
    /// </summary>
    public enum BoardFamily
    {
        DMAT32 = 3,
        SOLNEREX = 4,
        DMAT56 = 11,
    }

    /// <summary>
    /// Positions follow declaration order from group 0 to percept 19. eqin2 is declared after
    /// limiterhw, so it is 18 and not next to eqin1 (1).
    /// </summary>
    public enum CPUBlockPos
    {
        group = 0,
        eqin1,
        gainin,
        delayin,
        iir,
        vbass,
        firin,
        firout,
        xover,
        eqout1,
        eqout2,
        delayout,
        gainout,
        compressor,
        eqdyn,
        multilim,
        limiter,
        limiterhw,
        eqin2 ,
        percept,
    }

    public enum CPUGenerealPos
    {
        communication = 0,
        anc,
        noisemasking,
    }

    /// <summary>
    /// Numbering starts at 1, so 0 names no window, and the 60 members end with
    /// ENTERHEDDSPEAKERSNUI at 60. Adding a member anywhere but the end renumbers every window
    /// after it.
    /// </summary>
    public enum ChildUIID 
    {
        ADMINSETTINGSUI = 1,                 //AdminSettingsUI
        AMPLICONFIGUI,                       //AmpliConfigUI
        AMPLIOVERVIEWUI,                     //AmpliOverviewUI
        BACKPANELHEDDUI,                     //BackPanelHEDDUI
        BLUETOOTHMANAGERUI,                  //BluetoothManagerUI
        CHANGEPASSWORDUI,                    //ChangePasswordUI
        CONNECTIONMATRIXUI,                  //ConnectionMatrixUI
        STATEMACHINEDEBUGUI,                 //StateMachineDebugUI
        CREATEUNBLOCKINGHASHUI,              //CreateUnblockingHashUI
        CUSTOMIZEFIRMWAREFILEUI,             //CustomizeFirmwareFileUI
        DEBUGLOGUI,                          //DebugLogUI
        DEVICESETTINGSUI,                    //DeviceSettingsUI
        DEVLOGMANAGERUI,                     //DevLogManagerUI
        DEVPINDIAGNOSTICSUI,                 //DevPinDiagnosticsUI
        DISCOVERYIPRANGEUI,                  //DiscoveryIPRange
        DISPLAYXOVERUI,                      //DisplayXOverUI
        EDITORFIRUI,                         //EditorFIRUI
        ENTERNAMEUI,                         //EnterNameUI
        ENTERPASSWORDUI,                     //EnterPasswordUI
        EXPORTADMINDEVICEUI,                 //ExportAdminDeviceUI
        FASTDISCOVERYUI,                     //FastDiscoveryUI
        FIRDIALOGINFOUI,                     //FIRDialogInfoUI
        GENERALSETTINGSUI,                   //GeneralSettingsUI
        GENERATEUI,                          //GenerateUI
        GPIOCONFIGUI,                        //GPIOConfigUI
        IDENTIFICATIONANCPROCUI,             //IdentificationANCProcUI
        IDENTIFICATIONNOISEMASKINGPROCUI,    //IdentificationNoiseMaskingProcUI
        IDENTIFICATIONPROCUI,                //IdentificationProcUI
        INPUTCODECSETTINGSUI,                //InputCodecSettingsUI
        INSERTSUPERADMINPSWD,                //InsertSuperAdminPswd
        INSERTUNBLOCKINGHASHUI,              //InsertUnblockingHashUI
        IRIDENTIFICATIONUI,                  //IRIdentificationUI
        LCDPASSWORDMANAGERUI,                //LCDPasswordManagerUI
        LICENSEACTIVATORUI,                  //LicenseActivatorUI
        LOCKSETTINGSUI,                      //LockSettingsUI
        NETWORKLISTENINGUI,                  //NetworkListeningUI
        OUTPUTCODECSETTINGSUI,               //OutputCodecSettingsUI
        PRESETMANAGERUI,                     //PresetManagerUI
        RECONNECTDEVICEUI,                   //ReconnectDeviceUI
        SPEAKERBLOCKMANAGERUI,               //SpeakerBlockManagerUI
        SWLOGMANAGERUI,                      //SWLogManagerUI
        THERMALMONITORUI,                    //ThermalMonitorUI
        UPDATEFIRMWAREMANUI,                 //UpdateFirmwareManUI
        WIZARDPERCEPTUI,                     //WizardPerceptUI
        WIZARDVIRTUALDEVICEUI,               //WizardVirtualDeviceUI
        ADDNEWSOURCEUI,                      //AddNewSourceUI
        RTAADVANCEDUI,                       //RTAAdvancedUI
        DEBUGMESSAGEUI,                      //DebugMessageUI
        INSPECTORUI,                         //InspectorUI
        DANTECONTROLLER,                     //DanteController
        MANPRODUCTTESTUI,                    //ManProductTestUI
        BACKPANELDEMOUI,                     //BackPanelDemoUI
        LATENCYIOMANAGERUI,                  //LatencyIOManagerUI
        AUDIOPLAYERUI,                       //AudioPlayerUI
        TESTUI,                              //TestUI
        DSPTEMPMANANGERUI,                   //DSPTempManangerUI
        RMATEAMHWUI,                         //RMATeamHWUI
        MANRAMFORMUI,                        //ManRamFormUI
        ONLINEDATABASEMANAGERUI,             //OnlineDatabaseManagerUI
        ENTERHEDDSPEAKERSNUI,                //EnterSOLNEREXSpeakersNUI
    }

    /// <summary>
    /// Analog 0 to Dante 6 by position, with ANALOG, BLUETOOTH and DANTE as upper-case aliases.
    /// </summary>
    public enum CodecChType
    {
		Analog	= 0,
		AESEBU,
		SPDIF,
		I2S,
		PWM,
        Bluetooth,
        Dante,
		ANALOG = Analog,
		BLUETOOTH = Bluetooth,
		DANTE = Dante
    }

    /// <summary>
    /// Eight units, dBFwd 0 to VoltPeak 7.
    /// </summary>
    public enum CodecUMEnum
    {
        dBFwd = 0,
        dBInv,
        VoltRMS,
        VoltPP,
        dBu,
        dBV,
        watt,
        VoltPeak,
    }

    /// <summary>
    /// Only 0 and 2 are named, and no member has the value 1. DiscoveryWith uses the same numbers
    /// for Virtual and TCP and puts Multicast at 1.
    /// </summary>
    public enum CommunicationMode
    {
        Virtual = 0,
        TCP = 2,
    }

    /// <summary>
    /// Every identifier is explicit and the set is not contiguous, so declaration order says
    /// nothing about numeric order.
    /// </summary>
    public enum CoreID
    {
        DMAT32_v1_2 = 196,
        DMAT32_v1_3 = 197,
        A68_v1_1	= 71,
        SOLNEREX_v1_3	= 79,
    }

    /// <summary>
    /// Nope is -1, and the commands run from TweeterWay 0 to ToggleAllLed 7.
    /// </summary>
    public enum CurveVisibleCmdEnum
    {
        Nope = -1,
        TweeterWay = 0,
        MidrangeWay,
        WooferWay,
        TweeterAllWay,
        MidrangeAllWay,
        WooferAllWay,
        SingleLed,
        ToggleAllLed,
    }

    /// <summary>
    /// Type 0 to BalUnbal 3 by position, then TYP fixed at 4. As in ADCParamsEnum, TYP differs from
    /// Type (0); here it lands one past BalUnbal.
    /// </summary>
    public enum DACParamsEnum
    {
        Type = 0,
        SPDIF,
        Gain,
        BalUnbal,
        BALUNBAL = BalUnbal,
        GAIN = Gain,
        TYP = 4
    }

    /// <summary>
    /// Talrotor_Internal 0 and the next member 1 by position; from AUDIOPROCESSING onward the
    /// values 2 to 8 are written out.
    /// </summary>
    public enum DatabaseEnum
    {
        Talrotor_Internal = 0,
        Talrotor_forSOLNEREX_External,
        AUDIOPROCESSING = 2,
        HDD_AMP_SP2 = 3,
        HEDDFW = 4,
        LocalDatabase = 5,
        MAIN = 6,
        UPLOAD_DEVICE_FILE = 7,
        XML = 8
    }

    /// <summary>
    /// XMLUtility.GetXMLDebugDevType maps the attribute texts INT, HEX, FLOAT and ASCII onto these
    /// four values, 0 to 3.
    /// </summary>
    public enum DebugDevType
    {
        Int = 0,
        Hex,
        Float,
        ASCII
    };

    /// <summary>
    /// Fake -1 to AdminDevice 3 come first; every other member is either an explicit number from 4
    /// to 30 or an alias. Several aliases with distinct-sounding names share one value:
    /// GENDER_UNKNOWN, GhostDevice, BOUND and REAL are all Real (1), and UNKNOWN, SPRING, YOURS and
    /// IncompatibleFW are all Inconsistent (2). Code therefore cannot tell those names apart.
    /// </summary>
    public enum DeviceGender
    {
        Fake = -1,
        Virtual = 0,
        Real,
        Inconsistent,
        AdminDevice,
        ANALOG = 4,
        AUTODISCOVERY_TLR = 5,
        AdminView = AdminDevice,
        BOUND = Real,
        BoardInstance = Inconsistent,
        COAX = 9,
        DUT = 10,
        DeviceGender_INVALID = Fake,
        EBU = 12,
        GENDER_INCONSISTENT_ALL_INPUTS = Inconsistent,
        GENDER_INCONSISTENT_HAS_MORE_NUMMODIN = Inconsistent,
        GENDER_MALE_CONN = 15,
        GENDER_MALE_LEGACY = 16,
        GENDER_UNKNOWN = Real,
        GENERIC = 18,
        GhostDevice = Real,
        IncompatibleFW = Inconsistent,
        MICRO = 21,
        NONE = Fake,
        REAL = Real,
        SMARTBOX = 23,
        SPRING = Inconsistent,
        Transcoder = 25,
        UNKNOWN = Inconsistent,
        USB = 27,
        WAITINGFORID = 28,
        YOURS = Inconsistent,
        autonomous = 30
    }

    /// <summary>
    /// NoSet 0, Unlocked 1, Locked 2.
    /// </summary>
    public enum DeviceLockStateIcon
    {
        NoSet = 0,
        Unlocked,
        Locked,
    }

    /// <summary>
    /// Nope 0, Pause 1 and Pause_n_Sleep 2. DO_NOT_PAUSE, KEEP_STREAMING, NO, NONE and PAUSE_OFF
    /// all equal Nope, and PAUSE_ALL equals Pause. NOT_SUPPORT, NO_RESTART and RESTART take 3, 4
    /// and 5.
    /// </summary>
    public enum DevicePauseStreaming
    {
        Nope,
        Pause,
        Pause_n_Sleep,
        DO_NOT_PAUSE = Nope,
        KEEP_STREAMING = Nope,
        NO = Nope,
        NONE = Nope,
        PAUSE_OFF = Nope,
        PAUSE_ALL = Pause,
        NOT_SUPPORT = 3,
        NO_RESTART = 4,
        RESTART = 5
    }

    /// <summary>
    /// Empty 0 to AdminDev 10 by position, then 11 to 15 written out for ERROR and the coloured
    /// Inconsistent variants. Those variants are separate values from Inconsistent (4).
    /// </summary>
    public enum DeviceStateIcon
    {
        Empty = 0,
        NotSync,
        Sync,
        Allert,
        Inconsistent,
        RescueMode,
        StandBy,
        ConnectionLost,
        Virtual,
        FastDiscovery,
        AdminDev,
        ERROR = 11,
        GoldenV_Inconsistent = 12,
        Orange_Inconsistent = 13,
        Red_Inconsistent = 14,
        Yellow_Inconsistent = 15
    }

    public enum DiscoveryWith
    {
        Virtual = 0,
        Multicast,
        TCP,
    }

    /// <summary>
    /// EQDynDetect, EQDynSideChType and EQDynTrigger each have just two members, 0 and 1.
    /// </summary>
    public enum EQDynDetect
    {
        RMS = 0,
        Peak,
    }

    public enum EQDynSideChType
    {
        ModOUT = 0,
        PinIN,
    }

    public enum EQDynTrigger
    {
        Above = 0,
        Below,
    }

    /// <summary>
    /// Butterworth 0 and Chebyshev1 1 are followed by Undefined at 3, so no member has the value 2.
    /// NOTSET, UNSPECIFIED and undefined alias Undefined, while FIXED, PROT_MASK and iir are
    /// separate values 6, 9 and 11.
    /// </summary>
    public enum EQProt
    {
        Butterworth = 0,
        Chebyshev1,
        Undefined = 0x03,
        BUTTER = Butterworth,
        BUTTERWORTH = Butterworth,
        CHEBY = Chebyshev1,
        FIXED = 6,
        NOTSET = Undefined,
        PROT_BUTTERWORTH = Butterworth,
        PROT_MASK = 9,
        UNSPECIFIED = Undefined,
        iir = 11,
        undefined = Undefined
    }

    public enum EditPhase
    {
        Init = 0,
        Edit,
        Calib,
    }

    /// <summary>
    /// Every value from 0 to 7 is written out, so reordering these lines changes no value.
    /// </summary>
    public enum EnterPasswordType
    {
        FromUnlockDevice = 0,
        FromSystemSecurity = 1,
        FromLocalSecurity = 2,
        FromChangePswd = 3,
        FromrRemovePswd = 4,
        FromLCDPassword = 5,
        FromBluetoothMan = 6,
        FromManufacturerAdmin = 7,
    }

    /// <summary>
    /// Zero means success under three names: SUCCESS, CHECK_OK and none. The hardware-check codes
    /// PCBCORE 1 to FIXHWREVISION 41 are implicit, so inserting one among them renumbers all that
    /// follow. BOARDSN is fixed at 48, and nothing is named 42 to 47. Each WRONG_ or DIFFERENT_
    /// name aliases one of these codes; for example, WRONG_SN is SN (23).
    /// </summary>
    public enum ErrorUpdateFW
    {
        SUCCESS = 0,
		PCBCORE,
		PCBBOARD,
		DSPMODEL,
        MCUMODEL,
		FLASH,
		CLOCK,
		MANID,
        NUMIN,
        NUMOUT,
		RS232,
		RS485,
        RSUSB,
        ETHERNET,
        ADCTYPE,
		ADCIDX,
		ADCCH,
		DACTYPE,
		DACIDX,
		DACCH,
        AMPLITYPE,
        AMPLIIDX,
		AMPLICH,
		SN,
        BLUETOOTH,
        LICENCE,
        NUMAUXAD,
		NUMAUXIN,
		NUMAUXOUT,
		AUXADTYPE,
		AUXADCH,
		AUXINTYPE,
		AUXINCH,
		AUXOUTTYPE,
		AUXOUTCH,
		PREMICTYPE,
		PREMICIDX,
		PREMICCH,
		BTMODEL,
		GPIOTYPE,
        BOARDFAMILY,
        FIXHWREVISION,
        BOARDSN = 48,
        CHECK_OK = SUCCESS,
        DIFFERENT_BLUETOOTH = BLUETOOTH,
        DIFFERENT_ETHERNET = ETHERNET,
        DIFFERENT_RS232 = RS232,
        DIFFERENT_RS485 = RS485,
        DIFFERENT_USB = RSUSB,
        WRONG_BOARD_FAMILY = BOARDFAMILY,
        WRONG_BOARD_VER = PCBBOARD,
        WRONG_BT_MODEL = BTMODEL,
        WRONG_CLOCK = CLOCK,
        WRONG_CORE_VER = PCBCORE,
        WRONG_DAUGHTER_SN = BOARDSN,
        WRONG_DSP_MODEL = DSPMODEL,
        WRONG_FLASH_MODEL = FLASH,
        WRONG_HWFIX_REVISION = FIXHWREVISION,
        WRONG_MANUFACTURER_ID = MANID,
        WRONG_MCU_MODEL = MCUMODEL,
        WRONG_NUM_AUX_AD = NUMAUXAD,
        WRONG_NUM_AUX_IN = NUMAUXIN,
        WRONG_NUM_AUX_OUT = NUMAUXOUT,
        WRONG_NUM_HW_IN = NUMIN,
        WRONG_NUM_HW_OUT = NUMOUT,
        WRONG_PIN_ADC_CH = ADCCH,
        WRONG_PIN_ADC_DEV = ADCIDX,
        WRONG_PIN_ADC_IDTYPE = ADCTYPE,
        WRONG_PIN_AMPLI_CH = AMPLICH,
        WRONG_PIN_AMPLI_DEV = AMPLIIDX,
        WRONG_PIN_AMPLI_IDTYPE = AMPLITYPE,
        WRONG_PIN_AUX_AD_CH = AUXADCH,
        WRONG_PIN_AUX_AD_IDTYPE = AUXADTYPE,
        WRONG_PIN_AUX_IN_CH = AUXINCH,
        WRONG_PIN_AUX_IN_IDTYPE = AUXINTYPE,
        WRONG_PIN_AUX_OUT_CH = AUXOUTCH,
        WRONG_PIN_AUX_OUT_IDTYPE = AUXOUTTYPE,
        WRONG_PIN_DAC_CH = DACCH,
        WRONG_PIN_DAC_DEV = DACIDX,
        WRONG_PIN_DAC_IDTYPE = DACTYPE,
        WRONG_PIN_GPIO = GPIOTYPE,
        WRONG_PIN_PREMIC_CH = PREMICCH,
        WRONG_PIN_PREMIC_DEV = PREMICIDX,
        WRONG_PIN_PREMIC_IDTYPE = PREMICTYPE,
        WRONG_SN = SN,
        /// <summary>
        /// From here the update-process codes are explicit, 91 to 130. The unused 109 falls where
        /// none is declared as an alias of SUCCESS.
        /// </summary>
        cert_expired = 91,
        cons_checksumfile = 92,
        cons_preinstalliteration = 93,
        cons_updatefilename = 94,
        cons_updatestructure = 95,
        cons_validayT60 = 96,
        cons_validity = 97,
        htmlfile_params_different = 98,
        htmlfile_unexpectederrior = 99,
        install_generic = 100,
        install_newcertificterror = 101,
        install_target = 102,
        loadcert_download = 103,
        loadcert_parse = 104,
        loadupd_download_filenotaccessible = 105,
        loadupd_filenotexist = 106,
        loadupd_internaldelete = 107,
        loadupd_internalinit = 108,
        none = SUCCESS,
        update_different = 110,
        update_different_not_permitted = 111,
        update_different_sameconfig = 112,
        update_folder_orphan = 113,
        update_samefw_wconfig = 114,
        updatefilempty = 115,
        upddata_read_header = 116,
        upddata_read_maccpuappl = 117,
        upddata_read_macdsp = 118,
        upddata_read_macsigmaval = 119,
        upddata_read_sigmaval = 120,
        upddata_read_sigmavallite = 121,
        upddata_read_targetconf = 122,
        upddata_read_targetrequest = 123,
        upddata_read_updatefilename = 124,
        upddata_read_updateiteration = 125,
        upddata_read_updatepathfw = 126,
        upddata_read_updfileheader = 127,
        upddata_read_validitydata = 128,
        upddata_read_verspc = 129,
        upprocerror_lite = 130
    }

    /// <summary>
    /// Starts at Creation 1 and runs by position to RMA_Shipped 11; 0 is unnamed.
    /// </summary>
    public enum ExtServerStatus
    {
		Creation = 1,
		RunTest_Done,
		FineTest_Done,
		RunTest_Fail,
		ATD_Save_Conf,
		ATD_FWSwap,
		ATD_Swapped,
		ATD_ConfSwap,
		ATD_FWUpdate,
		ATU_FWUpdate,
		RMA_Shipped
    }

    /// <summary>
    /// Each value equals the number in its base name: 1, 2, 4, 8 or 16, each reachable under many
    /// alias spellings. DEC3, at 3, is the one value outside that set.
    /// </summary>
    public enum FIRFilterDec
    {
        _1 = 1,
        _2 = 2,
        _4 = 4,
        _8 = 8,
        _16 = 16,
        DEC1 = _1,
        DEC16 = _16,
        DEC2 = _2,
        DEC3 = 3,
        DEC4 = _4,
        DEC8 = _8,
        DECF_MUL16 = _16,
        DECF_MUL2 = _2,
        DECF_MUL4 = _4,
        DECF_MUL8 = _8,
        DECF_NONE = _1,
        NONE = _1,
        X16 = _16,
        X2 = _2,
        X4 = _4,
        X8 = _8,
        _X1 = _1,
        _X16 = _16,
        _X2 = _2,
        _X4 = _4,
        _X8 = _8,
        f1 = _1,
        f16 = _16,
        f2 = _2,
        f4 = _4,
        f8 = _8
    };

    /// <summary>
    /// Each value equals its number, a power of two from 64 to 32768. LEN64, LEN512, LEN1024 and
    /// n1024 are aliases.
    /// </summary>
    public enum FIRFilterLen
    {
        _64 = 64,
        _128 = 128,
        _256 = 256,
        _512 = 512,
        _1024 = 1024,
        _2048 = 2048,
        _4096 = 4096,
        _8192 = 8192,
        _16384 = 16384,
        _32768 = 32768,
        LEN1024 = _1024,
        LEN512 = _512,
        LEN64 = _64,
        n1024 = _1024
    };

    /// <summary>
    /// Starts at f32 = 1, so 0 is unnamed; f64, txt and AqTorCVS follow at 2, 3 and 4.
    /// </summary>
    public enum FIRLoadType
    {
        f32 = 1,
        f64,
        txt,
        AqTorCVS,
    };


    /// <summary>
    /// Only three distinct values exist: Enum 0, RealVal 1 and SR_48k 48000. DEVICE aliases Enum,
    /// and every other upper-case name aliases RealVal.
    /// </summary>
    public enum FSSRGet
    {
        Enum = 0,
        RealVal,
        CURRENT = RealVal,
        DEVICE = Enum,
        DSP = RealVal,
        FSSR_INTERNAL = RealVal,
        FS_DEVSET = RealVal,
        LIVE = RealVal,
        LIVEMEM = RealVal,
        MASTER_SR = RealVal,
        PROJECT = RealVal,
        RCLOCK = RealVal,
        SR_48k = 48000
    }

    /// <summary>
    /// gotoTarget 0 to RestartCurrent 6 are explicit. Some aliases point at other aliases and
    /// resolve to the final number: ReqSwitchFirmwareBackup = MODE_BACKUP = gotoTarget = 0.
    /// MODE_MAIN is gotoBootloader (1). The other explicit values, 8, 9, 10, 13, 15 and 19, are
    /// separate.
    /// </summary>
    public enum FWSwitch
    {
        gotoTarget = 0,
        gotoBootloader = 1,
        Restart = 2,
        gotoFirstFW = 3,
        gotoSecondFW = 4,
        SetBoot = 5,
        RestartCurrent = 6,
        BOOTLOADER = gotoBootloader,
        FW_ALLCH = 8,
        FW_DEACTIVATED = 9,
        FW_LOCKED = 10,
        FW_MAIN = gotoTarget,
        FW_RECOVERY = gotoBootloader,
        FW_SWUPD = 13,
        MODE_BACKUP = gotoTarget,
        MODE_HASH2 = 15,
        MODE_MAIN = gotoBootloader,
        MODE_MULTIFW_BACKUP = gotoSecondFW,
        MODE_MULTIFW_PRIMARY = gotoFirstFW,
        MODE_MULTIFW_SWITCH = 19,
        ReqSwitchFirmware = gotoTarget,
        ReqSwitchFirmwareBackup = MODE_BACKUP,
        ReqSwitchFirmwareForce = gotoBootloader,
        SWP_SWITCH_TO_TARGET_ALWAYS = gotoTarget,
        TARGET = gotoTarget,
        TO_BOOTLOADER = gotoBootloader,
        TO_TARGET = gotoTarget
    }

    /// <summary>
    /// NumState is 5, one past AP, and it counts Empty as a state.
    /// </summary>
    public enum FilterShapeCtrlState
    {
        Empty = 0,
        HP,
        LP,
        BP,
        AP,
        NumState
    }

    /// <summary>
    /// Each value is the number in its name, 6 to 48 in steps of 6; NORMAL is 49, one past the
    /// largest.
    /// </summary>
    public enum FilterSlope
    {
        _6dBoct = 6,
        _12dBoct = 12,
        _18dBoct = 18,
        _24dBoct = 24,
        _30dBoct = 30,
        _36dBoct = 36,
        _42dBoct = 42,
        _48dBoct = 48,
        NORMAL = 49
    };

    /// <summary>
    /// Values do not follow frame size: _1 to _64 are 3 to 9, and _128, _256 and _512 are 0, 1 and
    /// 2. So _128 (0) compares less than _1 (3), and numeric comparison cannot order sizes. The ten
    /// sizes fill 0 to 9, and NUMITEMS is 10.
    /// </summary>
    public enum FrameSizeEnum
    {
        _1 = 3,
        _2 = 4,
        _4 = 5,
        _8 = 6,
        _16 = 7,
        _32 = 8,
        _64 = 9,
        _128 = 0,
        _256 = 1,
        _512 = 2,
        NUMITEMS = 10,
        SAMPLES_128 = _128,
        SAMPLES_64 = _64
    }

    /// <summary>
    /// None 0 to GPIO 3 by position, with NotDef at 0xFF (255).
    /// </summary>
    public enum GPIOType
    {
		None = 0,
		GPI,
		GPO,
		GPIO,
		NotDef = 0xFF,
		GPIO_NON = None,
		GPIO_NONE = None,
		INPUT = GPI,
		OUTPUT = GPO
    }

    /// <summary>
    /// None to StreamON, 0 to 7, have the same names and values as in GPOutType. The input-only
    /// actions start at Standby_ON 128 and continue by position to SwitchFW 136.
    /// </summary>
    public enum GPInType
    {
		None = 0,
		Standby,
		MuteIN,
		MuteOUT,
		MuteANC,
		EnableAmp,
		Powermute,
		StreamON,
		Standby_ON	= 128,
		Standby_OFF,
		GainIn,
		GainOut,
		MutIn_ON,
		MutIn_OFF,
		MuteOut_ON,
		MuteOut_OFF,
        SwitchFW,
    }

    /// <summary>
    /// Fixed, at 8, is the only output action with no GPInType counterpart.
    /// </summary>
    public enum GPOutType
    {
		None = 0,
		Standby,
		MuteIN,
		MuteOUT,
		MuteANC,
		EnableAmp,
		Powermute,
		StreamON,
		Fixed,
    }

    /// <summary>
    /// Values follow declaration order from Undefined 0, and blank lines do not affect them. Each
    /// EV_ alias sits right after the member it names, so the next member continues from it:
    /// EV_BOARD_DEVICE_CONNECT equals Request_Connect_toIP (8), and Return_Connect_toIP becomes 9.
    /// </summary>
    public enum GUIEventTypeEnum
    {
        Undefined = 0,
	    ThreadDeath,

	    Request_StartDiscovery,			
        Request_StopDiscovery,			

        Request_StartFingerPrint,   
        Request_StopFingerPrint,   

        Request_StartBroadcasters,			
        Request_StopBroadcasters,			

        Request_Connect_toIP,			
        EV_BOARD_DEVICE_CONNECT = Request_Connect_toIP,
        Return_Connect_toIP,			
        EV_BOARD_DEVICE_CONNECT_RETURN = Return_Connect_toIP,

        Request_SendMulticastMsg,		
        Request_SendMulticastBlockingMsg,			
        Return_SendMulticastBlockingMsg,			

        Request_SendMsg,				
        Return_SendMsg,				
        EV_BM_OPCODE_REPLY_RETURN = Return_SendMsg,

        Init_NetworkInfo,				

        Create_DeviceCmdManager,		
        Delete_DeviceCmdManager,		
        Switch_DeviceCmdManager,		

        KeepAlive_SetParams,			
        KeepAlive_ReturnParams,			
        EV_KEEPALIVE = KeepAlive_ReturnParams,

        KeepAlive_Pause,				
        KeepAlive_Resume,				


        Request_DisconnectDevice,	
        Request_UpdateFW,				
        Return_UpdateFW,	
        EV_BOARD_UPDATEFWPARAMS = Return_UpdateFW,

        Request_RestartTCP,			

        Request_PingIPs_Start,		
        EV_PING_IPS_START = Request_PingIPs_Start,
        Request_PingIPs_Stop,			
        EV_PING_IPS_STOP = Request_PingIPs_Stop,

        Request_StartNetworkListening,
        Request_StopNetworkListening,

        Request_StartTCPListening,
        Request_StopTCPListening,
        Return_StartTCPListening,

        Request_StartDanteBrowsing,
        Request_StopDanteBrowsing,

        Request_DanteDevList,
        Return_DanteDevList,

        Request_DanteDevInfo,
        Return_DanteDevInfo,

        Request_DanteChannelCommand,
        Request_DanteSubscribe,

        /// <summary>
        /// In the NTF_ block, each EV_ name aliases the member just above it.
        /// </summary>
        NTF_ProcEvent,			
        EV_NOTIFY_PROCESSOR_EVENT = NTF_ProcEvent,
        NTF_Core,				
        EV_DEBUG_STRING = NTF_Core,
        NTF_DiscoveryIPList,	
        EV_DISCOVERY_ALIVE_DEVICE_LIST = NTF_DiscoveryIPList,
        NTF_PingIPs,			
        EV_PING_IPS_NOTIFY = NTF_PingIPs,
        NTF_NetworkListening,
        EV_NETWORKLISTENING_NOTIFY = NTF_NetworkListening,
        NTF_RcvdMsg,            
        NTF_DanteEvent,			
        NTF_DanteSubscriptionEnd,
        NTF_AsyncMsg,           
        NTF_MulticastAsyncMsg,  

        NTF_FingerprinterList,  

        /// <summary>
        /// These last three are new values after NTF_FingerprinterList, not aliases.
        /// </summary>
        EV_BM_OPCODE_INVALID,
        BLOCKING_MSG_COM_NOTRESPONDING,
        EV_CANCEL_DOALLCONNECTIONS,
    }

    /// <summary>
    /// general 0 to zones 3.
    /// </summary>
    public enum GeneralSettingsTab
    {
        general	= 0,
        network,
        region,
        zones,
    }

    /// <summary>
    /// Three values, Mute 0, Codec 1 and TestSign 2. CROSSPIN aliases Codec, MUTED aliases Mute,
    /// and both SINE and LINEARPIN alias TestSign.
    /// </summary>
    public enum GenerateChannelType
    {
        Mute = 0,
        Codec,
        TestSign,
        CROSSPIN = Codec,
        LINEARPIN = TestSign,
        MUTED = Mute,
        SINE = TestSign
    }

    /// <summary>
    /// ADC 0 to HoldType 7 by position. PureTone_100 is 1001, with PureTone_1k and PureTone_10k
    /// following at 1002 and 1003. OFF aliases ADC.
    /// </summary>
    public enum GenerateType
    {
        ADC = 0,
        WhiteNoise,
        PureTone,
        Pulse,
        Silence,
        PinkNoise,
        Sweep,
        HoldType,
        PureTone_100 = 1001,
        PureTone_1k,
        PureTone_10k,
        HOLD = HoldType,
        OFF = ADC,
        PINKNOISE = PinkNoise
    }

    /// <summary>
    /// This and the next three option enums each end with NUMITEMS, the number of options before
    /// it; here that is 3.
    /// </summary>
    public enum SOLNEREXBassRange
    {
        linear      = 0,
        extended,
        satellite,
        NUMITEMS
    }

    public enum SOLNEREXCoP
    {
        ported      = 0,
        closed,
        NUMITEMS
    }

    public enum SOLNEREXDesktopEQ
    {
        off         = 0,
        small,    
        medium,
        big,
        NUMITEMS
    }

    public enum SOLNEREXLineariser
    {
        on          = 0,
        off,
        dirac,
        NUMITEMS
    }

    /// <summary>
    /// Bass12 0 to Type30 5 by position and Unknown -1, then explicit values 6 to 43. None aliases
    /// NONE (30) and UNKNOWN aliases Unknown (-1), two different values. No member has the value
    /// 31.
    /// </summary>
    public enum SOLNEREXModel
    {
        Bass12 = 0,
        Bass08,
        Type05,
        Type07,
        Type20,
        Type30,
        Unknown = -1,
        A_AN = 6,
        A_PRECISION = 7,
        A_PRO = 8,
        A_THEATER = 9,
        DC100 = 10,
        DC102 = 11,
        DC104 = 12,
        DC108 = 13,
        DC116 = 14,
        GEN1_JAPAN = 15,
        GEN1_STD = 16,
        GEN2_JAPAN = 17,
        GEN2_STD = 18,
        GEN3_JAPAN = 19,
        GEN3_STD = 20,
        HD4 = 21,
        N12 = 22,
        N5 = 23,
        NA805M07 = 24,
        NA805M30 = 25,
        NA805NC07 = 26,
        NA805NC30 = 27,
        NA807N = 28,
        NA807NC = 29,
        NONE = 30,
        None = NONE,
        Port1 = 32,
        Port1_XL = 33,
        Port4 = 34,
        Port4_XL = 35,
        Port8_0 = 36,
        Port8_1 = 37,
        SLA_none = 38,
        SOLNEREX12 = 39,
        SOLNEREX23 = 40,
        SOLNEREX36 = 41,
        SOLNEREX46 = 42,
        SOLNEREX49 = 43,
        UNKNOWN = Unknown
    }

    /// <summary>
    /// Only 1 and 2 are named.
    /// </summary>
    public enum SOLNEREXStatus
    {
        QCPassed = 1,
        Defect = 2
    }

    /// <summary>
    /// Lineariser 0 to DAoverlay 5, with NUMITEMS 6.
    /// </summary>
    public enum HEDDctrlID
    {
        Lineariser  =   0,
        CoP,
        BassRange,
        DesktopEQ,
        ADoverlay,
        DAoverlay,
        NUMITEMS
    }

    /// <summary>
    /// Four settings, _m10dB 0 to _p4dB 3.
    /// </summary>
    public enum HEDDmodeAD
    {
        _m10dB = 0,
        _m4dB,
        _0dB,
        _p4dB,
    }

    public enum IDEnterNameUI
    {
        Preset = 0,
        DeviceModel,
        SpeakerPreset,
    }

    /// <summary>
    /// SaveAs is fixed at 3, so 2 is unnamed, and Manager and LoadFromSelection follow at 4 and 5.
    /// </summary>
    public enum IDMenuPreset
    {
        Load = 0,
        Save,
        SaveAs = 3,
        Manager,
        LoadFromSelection,
    }

    /// <summary>
    /// Filter shapes numbered by position from BELL 0 to LINKWITZTRANSFORM 15.
    /// </summary>
    public enum IDParametric
    {
        BELL = 0,
        RESONANTLP,
        RESONANTHP,
        LOWPASS_6dB,
        LOWPASS_12dB,
        HIGHPASS_6dB,
        HIGHPASS_12dB,
        SHELVINGLP_6dB,
        SHELVINGHP_6dB,
        SHELVINGLP_12dB,
        SHELVINGHP_12dB,
        SHELVINGLP_QVAR,
        SHELVINGHP_QVAR,
        BANDPASS,
        NOTCH,
        LINKWITZTRANSFORM,
    }

    public enum IDSpkPresetManagerUI
    {
        Create = 0,
        Load,
    }

    /// <summary>
    /// IsCompatible 0 to SNduplicate 19 by position, ALLCONFIG 20, then explicit values from 22 to
    /// 60 mixed with aliases of the first block. Zero has four names: IsCompatible,
    /// INCONSISTENT_NOERROR, NONE and Nope. TCPBusy (18) is also BoardBusy and IncompatibleFW_BUSY,
    /// and StandBy (13) is also IncompatibleFW_STANDBY and OFFLINE.
    /// </summary>
    public enum InconsistentState
    {
        IsCompatible = 0, 
        NumCh,
        FWString,
        ID,
        IPduplicate,
        RescueMode,
        FWVerOutDate,
        FWVerUpDate,
        FWVerBuild,
        MicroError,
        ConnectionLost,
        DSPError,
        TCPFailed,
        StandBy,
        Manufacturer,
        LiveMem,
        FastDiscovery,
        Protection,
        TCPBusy,
        SNduplicate,
        ALLCONFIG = 20,
        BoardBusy = TCPBusy,
        CONNECTION_LOST = ConnectionLost,
        EmptyPlant = 22,
        INCOMPATIBLE = 23,
        INCONSISTENT_CLASS = 24,
        INCONSISTENT_CONFWIZ_ISENABLED = 25,
        INCONSISTENT_CONFWIZ_NEEDINIT = 26,
        INCONSISTENT_CONFWIZ_NODATA = 27,
        INCONSISTENT_DISCONNECTED = 28,
        INCONSISTENT_ENABLE_FAIL = 29,
        INCONSISTENT_FW_VERSION_S = 30,
        INCONSISTENT_MODULE = 31,
        INCONSISTENT_MULTIMODIN_DEVSTATEINTEGRITY_ERROR = 32,
        INCONSISTENT_NEWDATA = 33,
        INCONSISTENT_NOERROR = IsCompatible,
        INCONSISTENT_OUTPORT = 35,
        INCONSISTENT_SET_IP_FAIL = 36,
        INCONSISTENT_UNSET_FWVER = 37,
        INCONSISTENT_VIRTUAL_FW = 38,
        INCONSISTENT_VIRTUAL_NUMMODIN = 39,
        INCON_DEVID_MISMATCH = 40,
        INCON_VENDOR_MISMATCH = 41,
        IncompatibleDevice = 42,
        IncompatibleFW_BUSY = TCPBusy,
        IncompatibleFW_FAST = FastDiscovery,
        IncompatibleFW_INTERNALERROR = 45,
        IncompatibleFW_MMIMNOTFOUND = 46,
        IncompatibleFW_MSIMNOTFOUND = 47,
        IncompatibleFW_PROTECTION = Protection,
        IncompatibleFW_RESCUEMODE = RescueMode,
        IncompatibleFW_SMIMNOTFOUND = 50,
        IncompatibleFW_SSIMNOTFOUND = 51,
        IncompatibleFW_STANDBY = StandBy,
        NA = 53,
        NA_ID_default = 54,
        NONE = IsCompatible,
        Nope = IsCompatible,
        OFFLINE = StandBy,
        RECOVERY_MODE = 58,
        SNIPwrong = 59,
        WrongFW = 60
    }
    
    /// <summary>
    /// Continue 0, ChangeInterval 1 and Error 2 by position, then CONNECTION_LOST 3 and RESET 4
    /// written out.
    /// </summary>
    public enum KeepAliveErrorManagerRet
    {
        Continue = 0,
        ChangeInterval,
        Error,
        CONNECTION_LOST = 3,
        RESET = 4
    }

    /// <summary>
    /// Starts at 1, so 0 is unnamed.
    /// </summary>
    public enum KeepAliveOpcode
    {
        standard        = 1,
        test_ampli      = 2,
    }
}
