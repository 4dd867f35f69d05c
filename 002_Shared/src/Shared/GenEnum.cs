using System;

namespace Shared
{
    public enum QuickDeviceUIMode
    {
        Standard,
        BurnIn
    }

    public enum PreMicParams
    {
        /// <summary>
        /// The upper-case names alias the mixed-case ones with the same values.
        /// </summary>
        Phantom = 0,
        PhRed = 1,
        PhGain = 2,
        PHANTOM = Phantom,
        PHGAIN = PhGain,
        PHRED = PhRed
    }

    public enum VUMeterRange
    {
        /// <summary>
        /// The value is the dB span below zero at the bottom of the scale. With the +6 dB top,
        /// Range2 covers 72 + 6 = 78 dB.
        /// </summary>
        Range1 = 96,    // -96 / + 6 dB
        Range2 = 72,    // -72 / + 6 dB
        Range3 = 48,    // -48 / + 6 dB
        Range4 = 24     // -24 / + 6 dB
    }

    public enum PlayButtonState
    {
        Pause, //Use with Green
        Play,
        Disable,
        Invisible
    }

    public enum ServerMsgType
    {
        /// <summary>
        /// Members are not in numeric order, and C# accepts two members with the same value without
        /// error, so check the number before adding a code. Many _Ext codes are the base code plus
        /// 100 (Test 11 -&gt; 111, SetHWFix 26 -&gt; 126), but not all: GetStatusHistory_Ext is 130
        /// and GetLastStatus_Ext is 113.
        /// </summary>
        Test = 11,
                CheckFreeSN = 12,
                CheckValidSN = 13,
                CheckValidMAC = 14,                
                ValidateSN = 21,
                SetTestStatus = 22,
                ValidateMAC = 23,
                SetNewFWVer = 24,
                SetNewNote = 25,
                SetHWFix = 26,
                GetSN = 31,
                GetMAC = 32,
                InsertNewItem = 33,
                DeleteSN = 41,
                DeleteMAC = 42,
                GetStatusHistory = 15,
                GetLastStatus = 16,
                UploadFile = 51,
                SetLocation = 27,
        //Test extended
                Test_Ext = 111,
                GetHWFix_Ext = 112,
                GetSNfromSpeakerSN_Ext = 116,
                GetNumSNfromSpeakerSN_Ext = 117,
                SetStatus_Ext = 122,                
                SetSOLNEREXType_Ext = 123,
                SetHWFix_Ext = 126,
                GetStatusHistory_Ext = 130,
                SetFWType_Ext = 124,
                SetFWVer_Ext = 125,
                SetSpeakerSN_Ext = 127,     // Added from version v3.2.0.0173 and compatible with SXXX Server v3.2
                InsertNewItem_Ext = 131,

        //V3.3.3.0155 of DB SXXX Server
                GetLastStatus_Ext = 113,
                UploadFile_Ext = 191,
                GetDeviceConf_Ext = 192,
                CheckDeviceConf_Ext = 193,
        //V3.3.3.0155 of App
                GetItemData_Ext = 114,
        //V3.3.4.0163 of DB
                GetHWFixFunctList_Ext = 140,
        //V1.0.3.01 of SXXX Server
                SendInquiryDevEmail_Ext = 194,
        FWLOG_UPDATE = 195,
        GET_HW_FIX = 196,
        GetDSPConfigFileUrl = 197,
        GetFileFromURL = 198,
        PRODUCT_INFO_REQ = 199,
        PRODUCT_READ_DEVPARAM = 200,
        PRODUCT_WRITEONLY_DEVPARAM_VERSION = 201,
        REQ_UPLOAD_CONF_DEVICE = 202,
        Speaker_UpdateFWVersion = 203,
        UPLOAD_DEVICE_FILE = 204
    }

		//STATI ANDATI AVANTI SE TEST/INIT PASSATI
		//STATI ANDATI AVANTI SE DISPONIBILE UN NUOVO SN E MERCE IN ASSEMBLAGGIO
		//STATI ANDATI INDIETRO SE VIENE CANCELLATO UN SN
		//STATO COGLIBILE SENZA SN o SENZA TESTER ABILITATO oppure NON AGIVI SU DISPOSITIVO
        //1 - OK - Test finale pass
        //2 - OK - Init pass
        //3 - EOL - Shipped
        //4 - KO - Assembling
        //5 - KO - Test fail
        //6 - EOL - Item withdrawn
        //7 - OK - Part working
        //8 - TO - Extensive test ongoing
        //9 - OK - Ready to be shipped
        //11 - OK - Dispositivo in funzionamento Burn-in
        //12 - OK - Burn-in passato
        //13 - KO - Burn-in fallito
        //14 - KO - Dev. to RMA - Wait HW analysis
        //15 - KO - RMA - Wait for functional test
        //16 - OK - RMA finished - Module ready to ship
        //17 - EOL - RMA finished - Module withdrawn
        //18 - EOL - RMA - Module shipped
        //19 - KO - Wait for funct. test after Prod. Item withdrawn
    public enum ServerStatus
    {
        /// <summary>
        /// 10 is not assigned; the code list above also skips it.
        /// </summary>
        Test_Pass = 1,
        Init_Pass = 2,
        Shipped = 3,
                Assembling = 4,
                Test_Fail = 5,
                ItemWithdrawn = 6,
                PartWorking = 7,
                ExtTesting = 8,
                ReadyToShip = 9,
        //BurnIn:
                BurnIn_OnGoing = 11,
                BurnIn_Pass = 12,
                BurnIn_Fail = 13,
        //RMA:
                RMA_WaitHWAnalysis = 14,
                RMA_WaitFuncTest = 15,
                RMA_ReadyToShip = 16,
                RMA_ItemWithdrawn = 17,
                RMA_Shipped = 18,
                Prod_WaitFuncTes = 19
    }

    /// <summary>Tipi di non-conformita ReadXMLError</summary>
    public enum ReadXMLError
    {
        SUCCESS = 0,
        GENERIC = 0X0001,
        FILENOTFOUND = 0X0002,
        EMPTYFILE = 0X0003,
        INVALIDFILESIZE = 0X0004,
        NULLPOINTER = 0X0005,
        INVALWND = 0X0006,
        NULLXMLLIST = 0X0007,
        CHECKSUM = 0X0008,
        BAD_CRYPTO_CHECKSUM = 9,
        BAD_FILE_CORRUPTED = 10,
        BAD_FILE_SEARCH = 11,
        BAD_XOR_NODE = 12,
        /// <summary>
        /// NO_ERROR is SUCCESS (0). 13 is not assigned.
        /// </summary>
        NO_ERROR = SUCCESS,
        READ_FILE_ERROR = 14,
        UNEXPECTED = 15
    }

    public enum RightsCheckEnum
    {
        OK = 0,
        IsFake = 1,
        IsOffline = 2
    }
    public enum SyncDevPCMode
    {
        mode_All = 0,
        mode_OnlyConfig = 1,
        mode_OnlyData = 2,
        mode_Preset = 3,
        mode_All_butGeneric = 4,
        mode_SpeakerBlock = 5,
        mode_HWPreset = 6,
        mode_All_butName = 7,
        ALL_LIVEMEM_AUDIO = 8,
        AUTHENTICATION = 9,
        /// <summary>
        /// These three names all equal mode_All (0), and ToString on such a value may return any of
        /// the matching names. Values 10 to 12 are unused.
        /// </summary>
        DEV_TO_PC = mode_All,
        DSP_FROM_LOCAL = mode_All,
        FROM_FLASH_TO_PC = mode_All,
        LIVE_AUDIO = 13,
        POWERCYCLE = 14,
        PRESET_RESTORE = 15,
        SAVE_PRESET_FROM_LOAD = 16,
        SYNCMODE_PRESET_ONLY = 17
    }

    public enum PinAuxType
    {
        ADType = 0,
        INType = 1,
        OUTType = 2
    }

    public enum PinAuxIN
    {
        /// <summary>
        /// Each _AL code is its _AH code with bit 0x80 set, e.g. OverTemp 0x04 becomes 0x84. The
        /// low seven bits carry the function.
        /// </summary>
        NONE = 0x00,
        Clip_AH = 0x01,    //HW: Device -> PC     "Clip"
        Clip_AL = 0x81,
        Prot_AH = 0x02,    //HW: Device -> PC     "Protect"
        Prot_AL = 0x82,
        OverCurrent_AH = 0x03,  //HW: Device -> PC     "Over current"
        OverCurrent_AL = 0x83,
        OverTemp_AH = 0x04,    //HW: Device -> PC     "Over temperature"
        OverTemp_AL = 0x84
    }

    public enum PinAuxOUT
    {
        /// <summary>
        /// Same rule as PinAuxIN: _AL = _AH | 0x80.
        /// </summary>
        NONE = 0x00,
        Mute_AH = 0x01,         //HW: PC -> Device
        Mute_AL = 0x81,
        Enable_AH = 0x02,       //HW: PC -> Device     Enalble/!Will be controlled only by first-mute PC
        Enable_AL = 0x82,
        Sleep_AH = 0x03,        //HW: PC -> Device     Sleep mode
        Sleep_AL = 0x83
    }

    public enum PinObjStatus
    {
        Normal,
        Mute,
        Disabled,
        Bluetooth,
        Digital,
        Dante,
    }

    public enum UpmixerSpkConfig
    {
        FLFRRLRR = 0,
        FLFRCR = 1
    }

    public enum UpmixerType
    {
        /// <summary>
        /// NotDef is -1 so it stays outside the 0-based type values.
        /// </summary>
        NotDef = -1,
        Fixed = 0,
        Circular = 1,
        Random = 2
    }
    public enum UpmixerMovingSignal
    {
        All,            // FL FR RL RR C CR
        Center,         // C
        CenterRear      // C CR
    }

    public enum SampleRateEnum
    {
        _48000 = 0,
        _96000 = 1,
        _32000 = 2,
        _16000 = 3,
        _8000 = 4,
        _4000 = 5,
        _192000 = 6,
        _384000 = 7,
        /// <summary>
        /// Index order is not ascending rate. NUMITEMS counts the rates above; keep it last and one
        /// past the highest index when adding a rate.
        /// </summary>
        NUMITEMS = 8
    }

    public enum UMType
    {
        reference,
        msec,
        meter,
        feet,
        samples,
        /// <summary>
        /// reference..samples are 0..4, and 5 to 7 are unused before sec = 8. MS, SAMPLE and
        /// milli_sec alias existing values.
        /// </summary>
        unknown = -1,
        MS = msec,
        SAMPLE = samples,
        milli_sec = msec,
        sec = 8
    }

    public enum UMDist
    {
        meter,
        feet
    }

    public enum UMTemp
    {
        celsius,
        fahrenheit
    }

    public enum SetBoardInfoEnum
    {
        OnlyMother,
        OnlyDaughter,
        All,
        Daughter_n_CoreBrdInfo,
        None,
        /// <summary>
        /// The members above take implicit values 0 to 4. Inserting one before None would make None
        /// 5, the same as BOARDINFO_SETMEM_ONLY_INIT.
        /// </summary>
        BOARDINFO_SETMEM_ONLY_INIT = 5,
        PART = 6,
        SETBOARDINFO = 7,
        SETBOARDINFOCLICK = 8,
        SETLICENCEARRAY = 9,
        SETMIC = 10
    }

    public enum SNGenMode
    {
        Online,
        Offline,
        Manual
    }

    public enum UpdateFWState
    {
        Ready, Progress, Done, Error
    }

    public enum UpdateFW_CheckHWFixEnum
    {
        Nope = 0,
        SetFix = 1,
        Check_n_setfix = 2,
        /// <summary>
        /// Every name here resolves to 0, 1 or 2, so a switch may use only one name per value.
        /// </summary>
        CHECKHWFIX_MPDSP_QUEST = Check_n_setfix,
        CHECK_THROUGH_DEVICE = SetFix,
        CHECK_THROUGH_SERVER = Check_n_setfix,
        ChangeHWFix = SetFix,
        NoCheck = Nope
    }

    public enum UpdateFW_UpgradeRuleEnum
    {
        Nope = 0,
        OnlyUpgrade = 1,      
        ifVerDifferent = 2,
        NONE = Nope,
        /// <summary>
        /// PERMIT_ONLY_DOWNGRADE and both UPGRADE_DOWNGRADE_FWTYPE names equal ifVerDifferent (2).
        /// A value of 2 cannot tell them apart, and a switch cannot list them as separate cases.
        /// </summary>
        PERMIT_ONLY_DOWNGRADE = ifVerDifferent,
        PERMIT_ONLY_UPGRADE = OnlyUpgrade,
        UPGRADE_DOWNGRADE_FWTYPE = ifVerDifferent,
        UPGRADE_DOWNGRADE_FWTYPE_WITH_HWSYNCTO = ifVerDifferent
    }

    public enum ZoomOrMoveEnum
    {
        Zoom,
        Move
    }

    public enum ZoneSideType
    {
        /// <summary>
        /// Bit layout from the values: the low nibble is the zone index (Front 0, Rear 1, Central
        /// 2, Sub 3, Ext1..Ext8 4..0x0B). 0x20 adds Left, 0x30 adds Right and 0x50 gives the L+R
        /// sum, so Ext3Right = 0x30 | 0x06 = 0x36.
        /// </summary>
        FrontMono = 0x00,
        FrontLeft = 0x20,
        FrontRight = 0x30,
        RearMono = 0x01,
        RearLeft = 0x21,
        RearRight = 0x31,
        CentralMono = 0x02,
        SubMono = 0x03,
        SubLeft = 0x23,
        SubRight = 0x33,
        Ext1Mono = 0x04,
        Ext1Left = 0x24,
        Ext1Right = 0x34,
        Ext2Mono = 0x05,
        Ext2Left = 0x25,
        Ext2Right = 0x35,
        Ext3Mono = 0x06,
        Ext3Left = 0x26,
        Ext3Right = 0x36,
        Ext4Mono = 0x07,
        Ext4Left = 0x27,
        Ext4Right = 0x37,
        Ext5Mono = 0x08,
        Ext5Left = 0x28,
        Ext5Right = 0x38,
        Ext6Mono = 0x09,
        Ext6Left = 0x29,
        Ext6Right = 0x39,
        Ext7Mono = 0x0A,
        Ext7Left = 0x2A,
        Ext7Right = 0x3A,
        Ext8Mono = 0x0B,
        Ext8Left = 0x2B,
        Ext8Right = 0x3B,
        Unknown = 0x3F,

        /// <summary>
        /// ANC codes sit at 0x10 to 0x19, between the mono range (up to 0x0B) and the Left range
        /// (from 0x20).
        /// </summary>
        ANC_MIC1SPK1 = 0x10,
        ANC_MIC2SPK2 = 0x11,
        ANC_MIC3SPK3 = 0x12,
        ANC_MIC4SPK4 = 0x13,
        ANC_RMIC1 = 0x18,
        ANC_RMIC2 = 0x19,

        FrontLpR = 0x50,
        RearLpR = 0x51,
        Ext1LpR = 0x54,
        Ext2LpR = 0x55,
        Ext3LpR = 0x56,
        Ext4LpR = 0x57,
        Ext5LpR = 0x58,
        Ext6LpR = 0x59,
        Ext7LpR = 0x5A,
        Ext8LpR = 0x5B,
        /// <summary>
        /// These values are decimal. 92 is 0x5C, just past Ext8LpR (0x5B), so they do not collide
        /// with any zone code above.
        /// </summary>
        APPLIED_TO_NONE = 92,
        INDEX_MASK = 93,
        MON0 = 94,
        SIDE_INDIVIDUAL = 95,
        TYPE_MASK = 96
    }

    public enum ZoneXoverType
    {
        FullRange = 0,
        Sub = 1,
        Woofer = 2,
        Midrange = 3,
        Tweeter = 4,
        Shaker = 5,
        SpeakerPreset = 6,
        Custom = 14,
        Unknown = 15,
        /// <summary>
        /// APPLIED_TO_NONE follows Unknown (15) with 16.
        /// </summary>
        APPLIED_TO_NONE = 16,
        XZONE_MASK = 17
    }

    public enum SpeakerTypeEnum
    {
        Top = 0x00,
        Tweeter = 0x01,
        Midrange = 0x02,
        Woofer = 0x03,
        Subwoofer = 0x04,
        Bottom = 0x05
    }

    public enum ZoneRemoveTypeEnum
    {
        OnlyZone = 0,
        Connection = 1,
        Connection_n_default = 2
    }

    public enum TriState
    {
        Off,
        On,
        Disable,
        /// <summary>
        /// UNSET is the same value as NA (3).
        /// </summary>
        NA = 3,
        UNSET = NA
    }

    public enum TestType
    {
        /// <summary>
        /// Values are implicit (0..20 by position). If the numbers are stored or sent anywhere, add
        /// new tests only at the end.
        /// </summary>
        LoopInOut,                  //None
        OutAudioTest,               //AudioGenOut
        AmpliTest,                  //AmpliTest to DAC
        GPInTest,
        FanTest,
        TempTest,
        AmpliMode,              //Amp Test without AmpliTest - NO RELAY
        PhantomTest,
        GPOutTest,
        Standby,
        BtnIdentify,
        ChangeDevice,
        AutoPowerOn,
        PotentiometerTest,      //Continuos: DAC,GPIN
        HWPreset,
        DSPReady,
        AmpliPowerOnOff,
        AnalogParamsTest,
        StatisticsTest,
        SpdifTest,
        CableTest
    }

}
