using System;

namespace Shared
{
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
    }

    public enum ANCMixerChannelType
    {
        None,
        LineIn1,
        LineIn2,
    }

    public enum AddExtraInfo
    {
        Nope,
        OneLine,
        MultiLine,
    }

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
    }

    public struct AtomicMsg
    {
        public byte[] data;
        public Int32 len;
    }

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

	public enum BlockObjStatus
	{
		Normal	= 0,
		Mute	= 1,
		Bypass	= 2,
	}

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

    public enum BoardFamily
    {
        DMAT32 = 3,
        SOLNEREX = 4,
        DMAT56 = 11,
    }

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

    public enum CodecChType
    {
		Analog	= 0,
		AESEBU,
		SPDIF,
		I2S,
		PWM,
        Bluetooth,
        Dante,
    }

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

    public enum CommunicationMode
    {
        Virtual = 0,
        TCP = 2,
    }

    public enum CoreID
    {
        DMAT32_v1_2 = 196,
        DMAT32_v1_3 = 197,
        A68_v1_1	= 71,
        SOLNEREX_v1_3	= 79,
    }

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

    public enum DACParamsEnum
    {
        Type = 0,
        SPDIF,
        Gain,
        BalUnbal,
    }

    public enum DatabaseEnum
    {
        Talrotor_Internal = 0,
        Talrotor_forSOLNEREX_External,
    }

    public enum DebugDevType
    {
        Int = 0,
        Hex,
        Float,
        ASCII
    };

    public enum DeviceGender
    {
        Fake = -1,
        Virtual = 0,
        Real,
        Inconsistent,
        AdminDevice,
    }

    public enum DeviceLockStateIcon
    {
        NoSet = 0,
        Unlocked,
        Locked,
    }

    public enum DevicePauseStreaming
    {
        Nope,
        Pause,
        Pause_n_Sleep,
    }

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
    }

    public enum DiscoveryWith
    {
        Virtual = 0,
        Multicast,
        TCP,
    }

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

    public enum EQProt
    {
        Butterworth = 0,
        Chebyshev1,
        Undefined = 0x03,
    }

    public enum EditPhase
    {
        Init = 0,
        Edit,
        Calib,
    }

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
    }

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

    public enum FIRFilterDec
    {
        _1 = 1,
        _2 = 2,
        _4 = 4,
        _8 = 8,
        _16 = 16
    };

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
    };

    public enum FIRLoadType
    {
        f32 = 1,
        f64,
        txt,
        AqTorCVS,
    };


    public enum FSSRGet
    {
        Enum = 0,
        RealVal,
    }

    public enum FWSwitch
    {
        gotoTarget = 0,
        gotoBootloader = 1,
        Restart = 2,
        gotoFirstFW = 3,
        gotoSecondFW = 4,
        SetBoot = 5,
        RestartCurrent = 6,
    }

    public enum FilterShapeCtrlState
    {
        Empty = 0,
        HP,
        LP,
        BP,
        AP,
        NumState
    }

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
    };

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
    }

    public enum GPIOType
    {
		None = 0,
		GPI,
		GPO,
		GPIO,
		NotDef = 0xFF
    }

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

        EV_BM_OPCODE_INVALID,
        BLOCKING_MSG_COM_NOTRESPONDING,
        EV_CANCEL_DOALLCONNECTIONS,
    }

    public enum GeneralSettingsTab
    {
        general	= 0,
        network,
        region,
        zones,
    }

    public enum GenerateChannelType
    {
        Mute = 0,
        Codec,
        TestSign,
    }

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
    }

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

    public enum SOLNEREXModel
    {
        Bass12 = 0,
        Bass08,
        Type05,
        Type07,
        Type20,
        Type30,
        Unknown = -1
    }

    public enum SOLNEREXStatus
    {
        QCPassed = 1,
        Defect = 2
    }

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

    public enum IDMenuPreset
    {
        Load = 0,
        Save,
        SaveAs = 3,
        Manager,
        LoadFromSelection,
    }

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
    }
    
    public enum KeepAliveErrorManagerRet
    {
        Continue = 0,
        ChangeInterval,
        Error,
    }

    public enum KeepAliveOpcode
    {
        standard        = 1,
        test_ampli      = 2,
    }
}
