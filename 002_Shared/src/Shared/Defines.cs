/*
 * Holds shared constants and a few static tables: sentinel codes for "all" and "none" selections,
 * identifier bases, size limits, parameter ranges for each processing block, timer and timeout
 * values, file extensions with their header tags, folder, file, XML and registry names, and
 * band-frequency tables with display captions. No logic runs here; callers read the values
 * directly. Most members are const, so their values are copied into each referencing assembly at
 * build time, and a change takes effect only where dependents are rebuilt. The static readonly
 * arrays keep a fixed reference, but their elements can still be written. The plain static fields
 * near the end can be reassigned at runtime by any code.
 */
namespace Shared
{
    /// <summary>
    /// Every member is const or static, so callers reach them through the type name and never need
    /// an instance.
    /// </summary>
    public class Defines
    {
        /// <summary>
        /// Being const, these revision values are copied into each assembly that reads them when
        /// that assembly is built. A changed value shows up only in assemblies rebuilt afterwards.
        /// </summary>
        public const int _CREATEFW_REVCOMP = 1068;
        public const string _CREATEFW_REVCOMP_STRING = "2.1.9.1064 SOLNEREX [16/11/22]";
        public const int RELEASE_YEAR = 2023;

        /// <summary>
        /// INPUT/OUTPUT and TRANSMIT/RECEIVE are both plain 0/1 ints. The compiler cannot stop one
        /// pair from being passed where the other is expected.
        /// </summary>
        public const int INPUT = 0;
        public const int OUTPUT = 1;

        /// <summary>
        /// LEFT through CENTRAL are the contiguous values 0 to 5, so they can index an array of six
        /// entries directly. PERCEPT_MAXSIDE is also 6.
        /// </summary>
        public const int LEFT = 0;
        public const int RIGHT = 1;
        /// <summary>
        /// SUB sits at 2, between RIGHT and REAR_LEFT. A loop over 0..4 therefore visits the sub
        /// before the rear positions, and a loop over 0..1 covers only left and right.
        /// </summary>
        public const int SUB = 2;
        public const int REAR_LEFT = 3;
        public const int REAR_RIGHT = 4;
        public const int CENTRAL = 5;

        public const int TRANSMIT = 0;
        public const int RECEIVE = 1;

        /// <summary>
        /// -1 lies below DEVICEID_MIN (1), so it can never collide with a real device id. Every
        /// ALL_* sentinel from here through ALL_SOURCES has the same value, -1. The receiving
        /// parameter alone decides which "all" is meant.
        /// </summary>
        public const int ALL_DEVICES = -1;

        public const int ALL_GROUPS = -1;

        public const int ALL_SELECTEDEVICE = -2;

        public const int ALL_DATA = -1;

        public const int ALL_MIXER = -1;

        public const int ALL_CHANNEL = -1;

        public const int ALL_BANDS = -1;

        public const int ALL_LIVE = -1;

        public const int ALL_DIRECTION = -1;

        public const int ALL_SOURCES = -1;

        /// <summary>
        /// NO_GROUP equals ALL_GROUPS (-1). A group argument of -1 reads as "all groups" or "no
        /// group" depending only on which constant the receiving code compares against.
        /// </summary>
        public const int NO_GROUP = -1;

        /// <summary>
        /// SINGLE_DEVICE and CURRENT_LIVEMEM also share the -1 value, so the meaning comes from
        /// context alone.
        /// </summary>
        public const int SINGLE_DEVICE = -1;

        public const int CURRENT_LIVEMEM = -1;

        /// <summary>
        /// A -1 pin index leaves 0 and up free for real pin numbers.
        /// </summary>
        public const int PIN_DISCONNECTED = -1;

        /// <summary>
        /// -2 is a second sentinel value, used by FIRST_BLOCK and the three "selected/active"
        /// constants below. Because it is distinct from -1, one int parameter can accept both an
        /// "all" sentinel and a "selected/first" sentinel alongside real non-negative values.
        /// </summary>
        public const int FIRST_BLOCK = -2;

        public const int ALL_SELECTEDCHANNEL = -2;

        public const int ALL_ACTIVIE = -2;

        public const int IS_AMPLIFIER = 2;

        public const int IS_PASSTHROUGH_ELEMENT = 3;

        /// <summary>
        /// This is a positive sentinel, unlike the negative ones above. It stays above the device
        /// and list maxima in this class (254 devices, 255 groups, 256 GPIs). It is not above every
        /// length here, though: WIZARDIDENT_SWEEPLEN is 16384.
        /// </summary>
        public const int GETLAST = 10000;

        // ------------------ Use to identify devices ------------------
        public const int DEVICEID_MIN = 1;
        /// <summary>
        /// Valid device ids run from 1 to 254, which leaves 0 and 255 out of the byte range.
        /// NUMDEVICES_MAX is also 254, one slot per possible id.
        /// </summary>
        public const int DEVICEID_MAX = 254;

        public const int NUMDEVICES_MAX = 254;

        public const int NUMVIRTUALDEV_MAX = 254;

        /// <summary>
        /// The virtual base is 65536 and GROUPID_BASEIDX is 131072. They are 65536 apart, far more
        /// than the 254 virtual devices NUMVIRTUALDEV_MAX allows. Both bases sit above
        /// ADMINDEVICE_ID (65535) and above the 1–254 device range, so these id regions do not
        /// overlap.
        /// </summary>
        public const uint VIRTUALID_BASEIDX = 0x00010000;

        public const uint GROUPID_BASEIDX = 0x00020000;

        /// <summary>
        /// 0xFFFF is 65535, the largest 16-bit value, exactly one below VIRTUALID_BASEIDX.
        /// </summary>
        public const uint ADMINDEVICE_ID = 0x0000FFFF;

        /// <summary>
        /// 0xFFFFFFFF is uint.MaxValue. ZONE_UNDEF, SPEAKERBLK_IDNOTDEF and SOCKET_ERROR have the
        /// same value. An unchecked cast of any of them to int gives -1.
        /// </summary>
        public const uint PRESETID_EMPTY = 0xFFFFFFFF;

        public const uint ZONE_UNDEF = 0xFFFFFFFF;

        /// <summary>
        /// The special zone values count down from uint.MaxValue: ...FF, ...FE, ...FD, ...FC. An
        /// ordinary zone id must stay below 0xFFFFFFFC to avoid matching one of them.
        /// </summary>
        public const uint ZONE_IDANC = 0xFFFFFFFE;

        public const uint ZONE_SINGLEIR = 0xFFFFFFFD;

        public const uint ZONE_PERCEPT = 0xFFFFFFFC;

        /// <summary>
        /// Six live memories, addressed by index. CURRENT_LIVEMEM (-1) stands outside that 0–5
        /// index range, and the LIVEMEMBTN_STATE* values below describe a button's state rather
        /// than which memory it selects.
        /// </summary>
        public const int NUMLIVEMEM = 6;

        // ------------------ Firmware building ------------------

        public const int FWNAME_LEN = 5;

        public const int MULTIFW_NUMMAX = 2;

        public const int FsSr_NUMITEMMAX = 20;

        // ------------------ Config file building ------------------
        public const int DSPMODEL_MAXLEN = 20;

        public const int AMPLIAUX_MAXPIN = 16;

        public const int GPIO_MAXPIN = 32;

        public const int GPIO_MAXGPI = 256;

        public const int GPIO_MAXGPO = 128;

        public const int GPIO_PARAMSMAXLEN = 4;

        public const int COMPARATORS_NUMAX = 32;

        public const int POTENTIOMETER_NUMMAX = 32;

        public const int POTENTIOMETER_POSMAX = 32;

        public const int EXPANDER_NUMMAX = 8;

        public const int NUMBLOCK_MAX = 20;

        public const int AMPLILIST_MAX = 49;

        /// <summary>
        /// 260 matches the classic Windows path-length limit in characters, which counts the
        /// terminating null in Win32 APIs.
        /// </summary>
        public const int MAX_PATH = 260;

        public const int NUMSWGROUP_MAX = 255;

        public const int BYPASSBLOCKS_NUMMAXIN = 5;

        public const int BYPASSBLOCKS_NUMMAXOUT = 9;

        public const int NUMIN_DEFAULT = 8;

        public const int NUMOUT_DEFAULT = 8;

        public const int AMPLICONFIG_MAXROW = 100;

        public const int NUMALGO_MAX = 26;

        public const int NUMHWCTRL = 8;

        public const int NUMPOT_CTRLBRD = 9;

        public const int NUM_BLOCKSLINKGROUP = 4;

        // ------------------ RTA ------------------
        public const int RTA_NUMBAND = 31;

        public const int DEBUGDATA_NUMMAX = 32;

        public const int NUMSTAT_onSES = 10;

        public const int PASSWORD_LEN = 6;

        public const int PASSWORDBT_LEN = 4;

        /// <summary>
        /// Defined as PASSWORD_LEN, so it is 6 now. It follows any change to PASSWORD_LEN once
        /// dependents are rebuilt.
        /// </summary>
        public const int PASSWORD_ADMINLVL = PASSWORD_LEN;

        public const int PASSWORDCRYPT_LEN = 32;

        public const int SNDIGIT_LEN = 16;

        // ------------------ Constants used to create firmware -------------------
        public const int CREATEFW_MULTISEL = 254;
        // ------------------ Constants used to create firmware -------------------

        // Constant used for power distance estimation
        public const double SOUND_SPEED = 343.7;
        // Foot to meter conversion
        public const double FOOT_TO_METER = 0.3048;

        /// <summary>
        /// Natural log of 2, so log2(x) = ln(x) / LN2. For example, ln(8) = 2.0794 and 2.0794 /
        /// 0.69315 = 3.
        /// </summary>
        public const double LN2 = 0.69314718056;
        /// <summary>
        /// Base-10 log of 2, so log2(x) = log10(x) / LOG2. For example, log10(1024) = 3.0103 and
        /// 3.0103 / 0.30103 = 10.
        /// </summary>
        public const double LOG2 = 0.301029995664;
        /// <summary>
        /// 1e-10 is far below float resolution near 1.0 (about 1.19e-7), so it only has an effect
        /// in double arithmetic. ANC_MU_MINVAL holds the same number as a separate constant.
        /// </summary>
        public const double EPSILON = 1e-10;

        /// <summary>
        /// These first entries carry no separator. The ones from FOLDERNAME_LANG_DEFAULT on start
        /// with a backslash, so joining a base path needs different handling for each kind.
        /// </summary>
        public const string FOLDERNAME_ADMIN = "Admin";
        /// <summary>
        /// The leading backslash lets these be appended by string concatenation to a base directory
        /// that has no trailing separator. Passed as the second argument to Path.Combine, a value
        /// starting with a backslash counts as rooted on Windows, and the base path is dropped from
        /// the result.
        /// </summary>
        public const string FOLDERNAME_LANG_DEFAULT = "\\Language";
        public const string FOLDERNAME_LOGFILES = "Log";
        public const string FOLDERNAME_LOGTMPFILES = "Log_Folder";
        public const string FOLDERNAME_LIBRARY_DEFAULT = "\\Lib";
        public const string FOLDERNAME_IMAGE_DEFAULT = "\\Image";
        public const string FOLDERNAME_AUTOINIT = "\\AutiInitFile";
        public const string FOLDERNAME_CUSTOMLIB = "\\Models";
        public const string FOLDERNAME_AUTOSAVEFOLDER = "\\AutoSaves";
        public const string FOLDERNAME_SPEAKERBLOCKLIB = "\\SpeakerPresetLib";
        public const string FOLDERNAME_TESTWORKDIR = "\\TestReport";
        public const string FOLDERNAME_PERCEPTIRS = "\\PerceptSessions";
        public const string FOLDERNAME_VALIDATION = "\\Validation";

        public const string FILENAME_CONTEINERDATA = "NUCore.dat";
        public const string FILENAME_LIBRARYDATA = "NUCore.lib";
        public const string FILENAME_LANGUAGECRYPTOFILE = "lang.dat";
        public const string FILENAME_PERCEPTNUTS = "Settings.dll";
        public const string FILENAME_PRODLIB = "NUProduct_Lib.xml";
        public const string FILENAME_PRODDEFAULT = "NUProduct_Default.xml";
        public const string FILENAME_ADMINFILE = "NUCore_admin.info";
        public const string FILENAME_RMASETTINGSFILE = "RMASettings.xml";
        public const string FILENAME_MOCKFILE = "MockDSP.info";
        public const string FILENAME_AUTOINIT = "BoardSettings.xml";
        public const string FILENAME_LICENCEFILE = "LicenceFile.xml";
        public const string FILENAME_FWBTFILE = "FirmwareBT.ipf";
        public const string FILENAME_SNAVAILABLE = "AvailableSN.dat";
        public const string FILENAME_SNASIIGNED = "AssignedSN.dat";
        public const string FILENAME_LAYOUT = "Layout.xml";
        public const string FILENAME_TESTSEETINGSFILE = "TestSettings.xml";
        /// <summary>
        /// Not the same file as PATH_AUTOINIT_SETTINGS ("swsettings.xml") or FILENAME_AUTOINIT
        /// ("BoardSettings.xml"), though all three are settings files.
        /// </summary>
        public const string FILENAME_SWSETTINGS = "settings.xml";
        public const string FILENAME_RMAOFFLINEREPORT = "rmaofflinereport.xml";

        /// <summary>
        /// These start with "/", making them absolute XPath location paths. With SelectSingleNode
        /// they match an element of that name only when it is the document's root element.
        /// </summary>
        public const string XMLLANGNODE_NAME = "/Language";
        public const string XMLLIBNODE_NAME = "/NUProductLib";
        public const string XMLLIBDEFNODE_NAME = "/NUProductDefault";

        /// <summary>
        /// This and every other *_EXT constant include the leading dot, so appending one to a base
        /// name needs no extra dot.
        /// </summary>
        public const string FILELOG_EXT = @".log";

        /// <summary>
        /// A relative subkey path with no hive. It has to be opened under a root key, for example
        /// Registry.CurrentUser or Registry.LocalMachine, chosen by the caller.
        /// </summary>
        public const string PATH_REGKEY = @"SOFTWARE\Talrotor\veltaVik";

        /// <summary>
        /// Relative, with no drive and no leading separator, so it can follow a base folder in
        /// Path.Combine without replacing it.
        /// </summary>
        public const string PATH_APPDATA = @"Talrotor\veltaVik";

        /// <summary>
        /// The REGKEY_* names below are value names read under PATH_REGKEY. Windows compares
        /// registry value names case-insensitively.
        /// </summary>
        public const string REGKEY_IPADAPTER = "IPAdapter";

        public const string REGKEY_NETADAPTER = "NetAdapter";

        public const string REGKEY_HELP = "help";

        public const string REGKEY_AUTODISCOVERY = "autodiscovery";

        public const string REGKEY_AUTOSYNC = "autosync";

        public const string REGKEY_USEDHCP = "useDHCP";

        public const string REGKEY_LOCKIP = "lockIP";

        public const string REGKEY_DISABLEUDP = "DisableUDP";

        // ------------------ GUI Setting ------------------
        public const double CODECGAIN_MUTE = -300.0;

        /// <summary>
        /// Opacity uses the 0–1 scale. NORMAL_OPACITY (1.0) and FORHIGHLIGHTING_OPACITY (0.2)
        /// further down share it, so a disabled control at 0.4 stays more visible than a
        /// highlighted-against element.
        /// </summary>
        public const double CONTROL_DISABLE_OPACITY = 0.4;

        public const int CODECGAIN_MAXLIST = 8;

        // ------------------ Workspace ----------------------
        public const double WORKSPACEELEM_WIDTH = 250.0;

        public const double WORKSPACEELEM_HEIGHT_HEADER = 60.0;

        /// <summary>
        /// Computed at compile time from the header height: 60 - 12 = 48. It changes automatically
        /// if WORKSPACEELEM_HEIGHT_HEADER does.
        /// </summary>
        public const double WORKSPACEELEM_HEIGHT_4ROW = WORKSPACEELEM_HEIGHT_HEADER - 12;

        /// <summary>
        /// The default zoom of 1.0 lies inside the 0.2–1.5 range, and the lower bound keeps any
        /// clamped zoom factor positive.
        /// </summary>
        public const double WORKSPACE_MINZOOM = 0.2;

        public const double WORKSPACE_MAXZOOM = 1.5;

        public const double WORKSPACE_DEFAULTZOOM = 1.0;

        public const int MAPS_NUMMAX = 4;

        // ------------------ Maps Workspace ----------------------
        public const double MAPWORKSPACEELEM_WIDTH = 180.0;

        public const double MAPWORKSPACEELEM_HEIGHT = 40.0;

        public const double MAPWORKSPACEZONE_WIDTH = 150.0;

        public const double MAPWORKSPACEZONE_HEIGHT = 150.0;

        // ------------------ Level meter ------------------

        public const double DISPLAYLEVEL_LIMITER_MINVAL = -48.0;

        public const double DISPLAYLEVEL_COMPRESSOR_MINVAL = -72.0;

        /// <summary>
        /// Live master gain spans -72 to +12. LIVEMETER_MINVAL (-100) sits below that floor, so the
        /// meter range reaches lower than the gain can be set.
        /// </summary>
        public const double LIVEMASTERGAIN_MAXVAL = 12.0;

        public const double LIVEMASTERGAIN_MINVAL = -72.0;

        public const double LIVEMETER_MINVAL = -100.0;

        /// <summary>
        /// Three mutually exclusive button states with values 0, 1 and 2.
        /// </summary>
        public const int LIVEMEMBTN_STATENORMAL = 0;

        public const int LIVEMEMBTN_STATESEL = 1;

        public const int LIVEMEMBTN_STATEEMPTY = 2;

        // ------------------ Constanst used to define FW in device properties ------------------

        public const string FWRESCUEMODE_DESCRSTRING = "Bootloader";
        public const string FWNOS_DESCRSTRING = "NUCore FW";
        public const string FWBTAUDIO_DESCRSTRING = "BTAudio FW";
        public const string FWNMA_DESCRSTRING = "Noise Masking";
        public const string FWANC_DESCRSTRING = "ANC";
        public const string FWAUDIO3D_DESCRSTRING = "Audio 3D";
        public const string FWHEDD_SPK_DESCRSTRING = "SOLNEREX Loudspeaker";
        public const string FWHEDD_SUB_DESCRSTRING = "SOLNEREX Subwoofer";
        public const string FWHEDD_SPKADV_DESCRSTRING = "SOLNEREX Loudspeaker Adv";
        public const string FWHEDD_SUBADV_DESCRSTRING = "SOLNEREX Subwoofer Adv";
        public const string FWARCH_DESCRSTRING = "Arch FW";
        public const string FWFAKE_DESCRSTRING = "Fake FW";
        public const string FWNOSwFIR_DESCRSTRING = "NUCore FW (FIR IN)";

        // ------------------ Device Timer ------------------
        public const int DEVTIMER_STATEMACHINE_TIMEELAPSED = 2000;

        public const int VERIFYEXTERNALCHANGE_TIMEELAPSE = 990;

        public const int DEVTIMER_WAITBOOTLOADER_TIMEELAPSED = 500;

        public const int DEVTIMER_WAITTARGET_TIMEELAPSED = 8000;

        public const int WAITFORDSPREADY_TIMEOUT = 120000;

        public const int WAITFORMICROREADY_TIMEOUT = 10000;

        public const int UPDATEFIRMWARE_WAITFORTARGETFW = 1000;

        /// <summary>
        /// Holds the same 500 as DEVTIMER_WAITBOOTLOADER_TIMEELAPSED, but as a separate constant,
        /// so the two can diverge.
        /// </summary>
        public const int UPDATEFIRMWARE_WAITFORBOOTLOADER = 500;

        public const int FIRCUSTOM_TIMEOUT = 10000;

        public const int FINALIZE_TIMEOUT = 30000;

        // ------------------ Timer definition ------------------

        public const int AUTOSAVE_TIMEELAPSE = 30000;

        public const int AUTODISCOVERY_TIMEELAPSE = 20000;

        public const int AUTOSAVEHWPRESET_TIMEELAPSE = 1000;

        // ------------------ Recorder Temp Store ------------------

        public const int RECTEMP_INTERVAL = 10000;

        // ------------------ RMA Offline Check-In/Out ------------------

        public const int RMAOFFLINEREPORT_TIMEELAPSE = 30000;

        public const int NETWORKLISTENING_TIMEELAPSE = 30000;

        // ------------------ Saved data definition ------------------

        public const double DEVICE_MASTERGAIN_MINVAL = -96.0;

        /// <summary>
        /// The master-gain range is -96 to 0. CODECGAIN_MUTE (-300) lies far below this and every
        /// other gain floor in the class, so the mute value cannot coincide with a settable gain.
        /// </summary>
        public const double DEVICE_MASTERGAIN_MAXVAL = 0.0;

        // ------------------ Diagnostic, WorkArea ------------------

        public const int DIAGNOSTICS_MAXRECLEN = 58;

        /// <summary>
        /// A double, unlike the int timeouts above, so it needs an explicit cast wherever an int is
        /// required.
        /// </summary>
        public const double DIAGNOSTICS_TIMEOUT = 600.0;

        // ------------------ File Structure ------------------

        // File Update FW ------------------
        public const string FILEFW_EXT = @".bin";

        /// <summary>
        /// This header and UPDATEFWwCONF_FILEHEADER are both 23 characters long, so a fixed
        /// 23-character prefix read covers either one. UPDATEBTFW_FILEHEADER is 20 characters.
        /// </summary>
        public const string UPDATEFW_FILEHEADER = "NUCOREOEMSPEAKER_FWFILE";

        public const string UPDATEBTFW_FILEHEADER = "NOS_BLUETOOTH_FWFILE";

        /// <summary>
        /// The run of underscores brings this header to the same 23 characters as
        /// UPDATEFW_FILEHEADER.
        /// </summary>
        public const string UPDATEFWwCONF_FILEHEADER = "NOS__FWFILE__wCONFIG___";

        /// <summary>
        /// Both 4096-byte sizes are separate constants. Changing one leaves the other as it is.
        /// </summary>
        public const int UPDATEFW_HEADERDATA_LEN = 4096;

        public const int UPDATEFW_BOARDINFO_MAXLEN = 4096;

        // File Save/Load Setup ------------------
        public const string FILESETUP_EXT = @".nuc";

        /// <summary>
        /// This text is the first 16 characters of UPDATEFW_FILEHEADER. A check that only tests
        /// whether data begins with the setup header would also match a firmware-file header.
        /// </summary>
        public const string FILESETUP_HEADER = "NUCOREOEMSPEAKER";

        /// <summary>
        /// Constant concatenation resolved at compile time, giving "autosave.nuc". Renaming
        /// FILESETUP_EXT renames this file too.
        /// </summary>
        public const string PATH_AUTOSAVEFILE = "autosave" + FILESETUP_EXT;

        // File Recorder Temp Store ------------------
        public const string TEMPREC_EXT = ".rec";

        public const string TEMPREC_HEADER = "NUCORETREC";

        // File Save/Load Sigle Device ------------------
        public const string FILEDEVICE_EXT = @".dev";

        /// <summary>
        /// FILEDEVICE_HEADER, FILEADMINDEVICE_HEADER and FILEMODULE_HEADER are all 12 characters.
        /// After reading 12 characters, these three are told apart by content alone.
        /// </summary>
        public const string FILEDEVICE_HEADER = "NUCOREDEVICE";

        public const string FILEADMINDEVICE_HEADER = "NOSADMIN-DEV";

        public const string FILEMODULE_EXT = @".mod";

        public const string FILEMODULE_HEADER = "NUCOREMODULE";

        // File Save/Load Device's Preset ------------------
        public const string FILEPRESET_EXT = @".prs";

        public const string FILEPRESET_HEADER = "NUCOREOEMPRESET";

        // File Save/Load Speaker Preset ------------------
        public const string FILESPEAKER_EXT = @".spk";

        public const string FILESPEAKER_HEADER = "SPEAKERPRESET";

        // File Save/Load Device Map ------------------
        public const string FILEMAP_EXT = @".map";

        public const string FILEMAP_HEADER = "NUCOREMAP";

        // File Save/Load wizard session ------------------
        public const string FILEZONE_EXT = @".zn";

        public const string FILEZONE_HEADER = "NUCOREZONE";

        public const string FILEMULTIPOINT_EXT = @".mpt";

        public const string FILEMULTIPOINT_HEADER = "MULIPOINT";

        // File Perceptual FIR ------------------
        public const string FILEFIR_EXT = @".fir";

        public const string FILEFIR_HEADER = "NUCOREFIR";

        public const string FILEPERCEPT_EXT = @".prc";

        public const string FILEPERCEPT_HEADER = "NUCOREPERCEPT";

        public const string HEADER_ACQFILTER = "Acq-Filter";

        // File Diagnostics ------------------
        public const string DIAGNOSTICS_EXT = @".dat";

        // FileAvailableSN
        public const string FILEANAVAILABLE_HEADER = "SNLIST";

        public const int FILEANAVAILABLE_HEADER_LEN = 8;

        // Bluetooth Audio Module Programming
        public const string BLUETOOTHFW_STARTLABEL = "ADDR";

        /// <summary>
        /// Each label's length constant matches its text (4 characters each), but nothing ties the
        /// two together. Changing a label string requires changing its _LEN constant as well.
        /// </summary>
        public const int BLUETOOTHFW_STARTLABEL_LEN = 4;

        public const string BLUETOOTHFW_DATALABEL = "DATA";

        public const int BLUETOOTHFW_DATALABEL_LEN = 4;

        // ------------------ Wizard / Ident ------------------

        public const int WIZARDIDENT_MAXSIDE = 3;

        /// <summary>
        /// Integer literals convert implicitly to float here. Speakers sweep from 20 and shakers
        /// from 50, both up to WIZARDIDENT_SWEEPFREQMAX (22000); subwoofers stop at 200.
        /// </summary>
        public const float WIZARDIDENT_SWEEPFREQMIN_SPEAKER = 20;

        public const float WIZARDIDENT_SWEEPFREQMIN_SHAKER = 50;

        public const float WIZARDIDENT_SWEEPFREQMAX = 22000f;

        public const float WIZARDIDENT_SWEEPFREQMAX_SUB = 200;

        public const int WIZARDIDENT_IDENTPROC_TIMEELAPSE = 45000;

        public const int WIZARDIDENT_ENABLEPHANTOM_TIMEELAPSE = 3000;

        public const int WIZARDIDENT_STOP = 14;

        public const int PERCEPT_MAXFRONTPERSIDE = 4;

        public const int WIZARDIDENT_MICTH = 22;

        // ------------------ Network ------------------

        public const int CONNECTSOCKET_MINATTEMPT = 1;

        /// <summary>
        /// The minimum is one try and the standard is three. RECONNECT_MAXATTEMPT and
        /// NUMATTEMPT_KEEPALIVE below are also 3, but they are separate constants.
        /// </summary>
        public const int CONNECTSOCKET_STDATTEMPT = 3;

        /// <summary>
        /// uint.MaxValue, which is the 32-bit pattern of -1. An int result needs an unchecked
        /// conversion before comparing against it.
        /// </summary>
        public const uint SOCKET_ERROR = 0xffffffff;

        public const int KEEPALIVECURR_TIMEELAPSE = 20;

        public const int KEEPALIVEALL_TIMEELAPSE = 50;

        public const int NUMATTEMPT_KEEPALIVE = 3;

        public const int NUMATTEMPT_INSTANDBY = 5;

        /// <summary>
        /// With the 0.25 s factor, amplifier monitoring repeats every 5 × 0.25 = 1.25 s. CPU
        /// monitoring below repeats every 26 × 0.25 = 6.5 s.
        /// </summary>
        public const int KEEPALIVECURR_AMPLIMONITOR_FREQ = 5; // 0.25s * X

        public const int KEEPALIVECURR_CPUMONITOR_FREQ = 26;// 0.25s * X

        public const int RECONNECTDEVICE_TIMEELAPSE = 20000;

        public const int RECONNECT_MAXATTEMPT = 3;

        /// <summary>
        /// Typed uint with the u suffix, so it cannot hold a negative value. FACTORYDEF_TIMEOUT is
        /// twelve times this one.
        /// </summary>
        public const uint STANDARDMSG_TIMEOUT = 5000u;
        public const uint FACTORYDEF_TIMEOUT = 60000u;

        /// <summary>
        /// 31000 is inside the valid port range 1–65535 and within the registered range 1024–49151.
        /// </summary>
        public const int DEFAULT_SWPORT_DISCOVERY = 31000;

        public const int LICENCE_MAXARRAY = 13;

        public const int LICENCE_RC4KEY_OFFSET = 657;

        public const int NETWORKSTOPIDENTIFY_TIMEELAPSE = 10000;

        // ------------------ ANC ------------------

        public const double ANC_MU_MINVAL = 1e-10;

        /// <summary>
        /// The lower bound for mu is positive (1e-10), so a value clamped to this range is never
        /// zero.
        /// </summary>
        public const double ANC_MU_MAXVAL = 0.1;

        /// <summary>
        /// FIR length runs from 8 to 512, and ANC_WFILTER_MAXLEN matches the 512 upper bound. The
        /// IR length range stops lower, at 256. All the bounds are powers of two.
        /// </summary>
        public const int ANC_FIRLEN_MINVAL = 8;

        public const int ANC_FIRLEN_MAXVAL = 512;

        public const int ANC_IRLEN_MINVAL = 8;

        public const int ANC_IRLEN_MAXVAL = 256;

        public const double ANC_INPUTTH_MINVAL = -120.0;

        public const double ANC_INPUTTH_MAXVAL = 0.0;

        public const double WIZARDANC_SWEEPFREQMIN = 20;

        public const double WIZARDANC_SWEEPFREQMAX = 20000;

        public const int ANCUPDATEVAL_TIMEELAPSE = 200;

        public const int ANC_NUMDISPLAYPATH = 2;

        /// <summary>
        /// 1024 is a fixed length, separate from the 8–256 range in ANC_IRLEN_MINVAL/MAXVAL.
        /// </summary>
        public const int ANC_IRLEN = 1024;

        public const int ANC_WFILTER_MAXLEN = 512;

        public const int ANC_INTERP_FACT = 4;

        public const int ANC_NUMCH = 4;

        public const int ANC_NUMREF = 2;

        /// <summary>
        /// Written as a literal. It equals ANC_NUMCH + ANC_NUMREF (4 + 2) but does not follow them
        /// if either changes.
        /// </summary>
        public const int ANC_NUMINTOT = 6;

        public const int ANC_NUMMAX = 2;

        // ------------------ Audio 3D ------------------

        public const int AUDIO3D_NUMELEMMAX = 5;

        public const int AUDIO3D_NUMSELBLOCKS = 4;

        public const int AUDIO3D_SYNCSTEP = 5;

        // ------------------ Equalizer Dynamic ------------------

        public const double EQDYN_DYNAMICS_MINVAL = 0.0;

        /// <summary>
        /// Dynamic EQ depth runs from 0 to 40. Attack (0–1000) and release (0–10000) have wider
        /// ranges than the compressor's.
        /// </summary>
        public const double EQDYN_DYNAMICS_MAXVAL = 40.0;

        public const double EQDYN_SIDECHFREQ_MINVAL = 10.0;

        public const double EQDYN_SIDECHFREQ_MAXVAL = 20000.0;

        public const double EQDYN_ATTACK_MINVAL = 0.0;

        public const double EQDYN_ATTACK_MAXVAL = 1000.0;

        public const double EQDYN_RELEASE_MINVAL = 0.0;

        public const double EQDYN_RELEASE_MAXVAL = 10000.0;

        /// <summary>
        /// MAXVAL is declared before MINVAL here, which has no effect. The -70 to 0 range matches
        /// COMPRESSOR_THRESHOLD.
        /// </summary>
        public const double EQDYN_THRESHOLD_MAXVAL = 0.0;

        public const double EQDYN_THRESHOLD_MINVAL = -70.0;

        public const int EQDYN_DISPLAY_UPDATE = 10;

        // ------------------ Noise Masking ------------------

        public const int NOISEMASKING_NUMCH = 8;

        public const int REALTIMECURVE_TIMEELAPSE = 300;

        /// <summary>
        /// The noise-masking threshold range reaches -250, the lowest floor in this class.
        /// </summary>
        public const double NOISEMASKING_ATH_MINVAL = -250.0;

        public const double NOISEMASKING_ATH_MAXVAL = 0.0;

        /// <summary>
        /// The 0.0001–0.9999 range excludes both 0 and 1.
        /// </summary>
        public const double NOISEMASKING_TIMEAVG_MINVAL = 0.0001;

        public const double NOISEMASKING_TIMEAVG_MAXVAL = 0.9999;

        public const double NOISEMASKING_RATIO_MINVAL = 0.0;

        public const double NOISEMASKING_RATIO_MAXVAL = 20.0;

        public const double NOISEMASKING_MUSICTH_MINVAL = -119.9;
        public const double NOISEMASKING_MUSICTH_MAXVAL = 0.0;

        public const double NOISEMASKING_SMOOTHATTACK_MIN = 0.1;
        public const double NOISEMASKING_SMOOTHATTACK_MAX = 40.0;
        /// <summary>
        /// The release range is the negative mirror of the attack range (0.1 to 40 becomes -40 to
        /// -0.1). Zero is excluded from both.
        /// </summary>
        public const double NOISEMASKING_SMOOTHRELEASE_MIN = -40.0;
        public const double NOISEMASKING_SMOOTHRELEASE_MAX = -0.1;
        public const double NOISEMASKING_SMOOTHINC_MIN = 0.01;
        public const double NOISEMASKING_SMOOTHINC_MAX = 10.0;

        public const double NOISEMASKING_RANGE_MINFREQ = 0.0;
        public const double NOISEMASKING_RANGE_MAXFREQ = 20000.0;
        public const double NOISEMASKING_RANGE_MINGAIN = 0.1;
        public const double NOISEMASKING_RANGE_MAXGAIN = 40.0;

        // ------------------ Delay ------------------

        public const int DELAYVAL_MIN = 0;

        /// <summary>
        /// Delay limits are ints. Both the small (10) and big (100) ceilings share DELAYVAL_MIN
        /// (0).
        /// </summary>
        public const int DELAYVAL_MAX_SMALL = 10;

        public const int DELAYVAL_MAX_BIG = 100;

        public const int DELAYUPDATEVAL_TIMEELAPSE = 200;

        public const int DELAYVAL_MAX_OVERLAY = 1;

        // ------------------ Gain -------------------

        public const double GAIN_MAXVAL = 18.0;

        /// <summary>
        /// The -72 floor recurs in GAINZONE, GENERATE, SPEAKERBLK and LIVEMASTERGAIN. Each is its
        /// own constant, so they change independently.
        /// </summary>
        public const double GAIN_MINVAL = -72.0;

        public const int GAINUPDATEVAL_TIMEELAPSE = 50;

        // ------------------ Compressor -------------------

        public const double COMPRESSOR_ATTACK_MINVAL = 0.0;

        public const double COMPRESSOR_ATTACK_MAXVAL = 100.0;

        public const double COMPRESSOR_RELEASE_MINVAL = 0.0;

        public const double COMPRESSOR_RELEASE_MAXVAL = 1000.0;

        public const double COMPRESSOR_THRESHOLD_MAXVAL = 0.0;

        public const double COMPRESSOR_THRESHOLD_MINVAL = -70.0;

        public const double COMPRESSOR_RATIO_MAXVAL = 30.0;

        /// <summary>
        /// A ratio of 1 means 1:1, with no gain reduction. The range goes up to 30:1.
        /// </summary>
        public const double COMPRESSOR_RATIO_MINVAL = 1.0;

        // ------------------ Limiter -------------------

        public const double LIMITER_LOOKAHEAD_MINVAL = 0.0;

        public const double LIMITER_LOOKAHEAD_MAXVAL = 2.0;

        public const double LIMITER_ATTACK_MINVAL = 0.0;

        public const double LIMITER_ATTACK_MAXVAL = 100.0;

        public const double LIMITER_RELEASE_MINVAL = 0.0;

        public const double LIMITER_RELEASE_MAXVAL = 1000.0;

        public const double LIMITER_THRESHOLD_MAXVAL = 0.0;

        /// <summary>
        /// The limiter threshold floor (-40) is higher than the compressor's (-70).
        /// </summary>
        public const double LIMITER_THRESHOLD_MINVAL = -40.0;

        /// <summary>
        /// A positive ceiling of 200, unlike the 0 upper bound of LIMITER_THRESHOLD_MAXVAL.
        /// </summary>
        public const double LIMITERHW_THRESHOLD_MAXVAL = 200.0;

        public const int LIMITERUPDATEVAL_TIMEELAPSE = 100;

        // ------------------ Mixer -------------------

        public const double MIXER_MAXVAL = 100.0;

        /// <summary>
        /// The mixer range is 0 to 100.
        /// </summary>
        public const double MIXER_MINVAL = 0.0;

        // ------------------ Firfilter ------------------

        public const double FIRFILTER_FREQ_MINVAL = 10.0;

        /// <summary>
        /// 22000 is above the 20000 ceiling used for IIR, virtual bass and crossover. It stays
        /// below 24000, the Nyquist limit (half the sample rate) at GROUP_SAMPLERATE_DEFAULT of
        /// 48000.
        /// </summary>
        public const double FIRFILTER_FREQ_MAXVAL = 22000.0;

        public const double FIRFILTER_RIPPLEPASS_MINVAL = -60.0;

        public const double FIRFILTER_RIPPLEPASS_MAXVAL = 10.0;

        /// <summary>
        /// The stop-band ripple range starts at 6. The pass-band range below it runs from -60 to
        /// 10.
        /// </summary>
        public const double FIRFILTER_RIPPLESTOP_MINVAL = 6.0;

        public const double FIRFILTER_RIPPLESTOP_MAXVAL = 100.0;

        public const double FIRFILTER_TBAND_MINVAL = 1.0;

        public const double FIRFILTER_TBAND_MAXVAL = 22000.0;

        public const int FIR_DECMAX = 16;

        // ------------------ IIR Filter ------------------

        public const double IIRFILTER_FREQ_MINVAL = 10.0;

        public const double IIRFILTER_FREQ_MAXVAL = 20000.0;

        // ------------------ Virtual Bass -------------------

        public const double VBASS_FREQ_MINVAL = 10.0;

        public const double VBASS_FREQ_MAXVAL = 20000.0;

        public const double VBASS_ALPHABETA_MINVAL = 0.0; // [0,1]

        public const double VBASS_ALPHABETA_MAXVAL = 1.0;

        /// <summary>
        /// Virtual bass gain is ±12, the same span as EQ_GAIN and HEDDPRESET_DAGAIN.
        /// </summary>
        public const double VBASS_GAIN_MINVAL = -12.0;

        public const double VBASS_GAIN_MAXVAL = 12.0;

        // ------------------ Crossover ------------------

        public const double XOVER_FREQ_MINVAL = 10.0;

        public const double XOVER_FREQ_MAXVAL = 20000.0;

        // ------------------ Speaker Group Delay -------------------

        public const double GROUP_DELAY_MINVAL = -100.0;

        /// <summary>
        /// ±100 matches SPEAKERBLK_DELAYVAL_MIN/MAX, but through separate constants.
        /// </summary>
        public const double GROUP_DELAY_MAXVAL = 100.0;

        /// <summary>
        /// 48000 equals PERCEPT_SAMPLERATE. Half of it, 24000, is the highest frequency it can
        /// represent.
        /// </summary>
        public const int GROUP_SAMPLERATE_DEFAULT = 48000;

        // ------------------ Speaker Block -------------------

        public const int GROUPUPDATEVAL_TIMEELAPSE = 200;

        public const double SPEAKERBLK_DELAYVAL_MIN = -100.0;

        public const double SPEAKERBLK_DELAYVAL_MAX = 100.0;

        public const double SPEAKERBLK_GAINVAL_MIN = -72.0;

        public const double SPEAKERBLK_GAINVAL_MAX = 12.0;

        /// <summary>
        /// Speaker block names are capped at 50 characters. Ids use SPEAKERBLK_IDNOTDEF
        /// (uint.MaxValue) when undefined.
        /// </summary>
        public const int SPEAKERBLK_NAMEMAXLEN = 50;

        public const uint SPEAKERBLK_IDNOTDEF = 0xffffffff;

        public const double NORMAL_OPACITY = 1.0;

        public const double FORHIGHLIGHTING_OPACITY = 0.2;

        public const int SPEAKERBLOCKUPDATEVAL_TIMEELAPSE = 200;

        // ------------------ Sources Manager -------------------

        public const double SOURCESMAN_ATTACK_MINVAL = 5.0;

        public const double SOURCESMAN_ATTACK_MAXVAL = 30000.0;

        /// <summary>
        /// The default attack equals the minimum (5).
        /// </summary>
        public const double SOURCESMAN_ATTACK_DEFAULT = 5.0;

        public const double SOURCESMAN_RELEASE_MINVAL = 5.0;

        public const double SOURCESMAN_RELEASE_MAXVAL = 30000.0;

        /// <summary>
        /// The default release of 5000 sits inside the 5–30000 range.
        /// </summary>
        public const double SOURCESMAN_RELEASE_DEFAULT = 5000.0;

        public const double SOURCESMAN_THRESHOLD_MINVAL = -90.0;

        public const double SOURCESMAN_THRESHOLD_MAXVAL = 0.0;

        /// <summary>
        /// The default threshold of -80 lies 10 above the -90 floor.
        /// </summary>
        public const double SOURCESMAN_THRESHOLD_DEFAULT = -80.0;

        // ------------------ Standby -------------------

        public const double STANDBYPARAMS_TIMETO_MINVAL = 0.0;

        public const double STANDBYPARAMS_TIMETO_MAXVAL = 3600.0;

        /// <summary>
        /// Wake-up time ranges from 1 to 60. Its threshold count below is an int from 5 to 20.
        /// </summary>
        public const double STANDBYPARAMS_WEAKUP_MINVAL = 1.0;

        public const double STANDBYPARAMS_WEAKUP_MAXVAL = 60.0;

        public const double STANDBYPARAMS_THRESHOLD_MINVAL = -90.0;

        public const double STANDBYPARAMS_THRESHOLD_MAXVAL = 0.0;

        public const int STANDBYPARAMS_WEAKUPTHRE_MINVAL = 5;

        public const int STANDBYPARAMS_WEAKUPTHRE_MAXVAL = 20;

        /// <summary>
        /// Declared as double from int literals, giving a zone gain range of -72 to 0.
        /// </summary>
        public const double GAINZONE_MAXVAL = 0;

        public const double GAINZONE_MINVAL = -72;

        public const int MICZONE_FRONTOFFSET = 128;

        /// <summary>
        /// At 0.0, adding this offset leaves a source gain unchanged.
        /// </summary>
        public const double ZONE_SOURCEGAIN_OFFSET = 0.0;

        // ------------------ Generator -------------------
        public const double GENERATE_GAINDEFAULT = -60;

        /// <summary>
        /// Enum values are compile-time constants, so a const field of the enum type is allowed.
        /// The default is WhiteNoise.
        /// </summary>
        public const GenerateType GENERATE_SIGNTYPEDEFAULT = GenerateType.WhiteNoise;

        /// <summary>
        /// Both defaults lie inside their ranges: -60 within -72..0, and 1000 within 20..20000.
        /// </summary>
        public const double GENERATE_FREQDEFAULT = 1000;

        public const double GENERATE_GAIN_MINVAL = -72.0;

        public const double GENERATE_GAIN_MAXVAL = 0.0;

        public const double GENERATE_FREQ_MINVAL = 20.0;

        public const double GENERATE_FREQ_MAXVAL = 20000.0;

        // ------------------ Percetp -------------------
        public const int PERCEPT_SAMPLERATE = 48000;

        /// <summary>
        /// A relative path ending in a backslash, so a file name appended by concatenation lands
        /// inside it. File APIs resolve it against the process's current directory.
        /// </summary>
        public const string PERCEPT_TMPDIR = @"tmpnos\";

        public const int PERCEPT_EXECTIMEOUT = 30000;

        public const double PERCEPT_MAXCOUNTDOWN = 30.0; // in seconds

        public const int PERCEPT_NUMBAND = 45;

        /// <summary>
        /// Maximum gain spans 1 to 24, while output gain spans -24 to +24.
        /// </summary>
        public const int PERCEPT_GAINMAX_VALMAX = 24;

        public const int PERCEPT_GAINMAX_VALMIN = 1;

        public const int PERCEPT_MAXSIDE = 6;

        public const int PERCEPT_OUTGAIN_VALMIN = -24;

        public const int PERCEPT_OUTGAIN_VALMAX = 24;

        public const int PERCEPT_SMOOTHFACT = 6;

        // --------------------------------------------------------
        // Phase EQ
        // --------------------------------------------------------
        public const double PERCEPT_PHASEEQ_RANGE_FREQMIN = 30;

        /// <summary>
        /// The phase EQ works only over 30 to 18000.
        /// </summary>
        public const double PERCEPT_PHASEEQ_RANGE_FREQMAX = 18000;

        // --------------------------------------------------------
        // Percept Filter
        // --------------------------------------------------------
        public const string PERCEPT_FILTERCAPT = "Percept Filter";

        public const int PERCEPT_MAXSOS = 15;

        /// <summary>
        /// Smoothing for this model ranges from 1 to 100.
        /// </summary>
        public const int PERCEPT_FDWMODEL_MAXSMOOTH = 100;

        public const int PERCEPT_FDWMODEL_MINSMOOTH = 1;

        // ------------------ Wizard-Ident ------------------
        public const int WIZARDIDENT_SWEEPLEN = 16384;

        /// <summary>
        /// 8192 (2^13) is half of WIZARDIDENT_SWEEPLEN (16384, 2^14).
        /// </summary>
        public const int WIZARDIDENT_LENIR = 8192;

        public const int WIZARDIDENT_IR_MINPKGLEN = 1024; // Used to retrieve via Ethernet large packet (eg. IRs) less than this value linear values are retrieved

        public const int WIZARDIDENT_IR_MINPKGLEN_HL = 256; // Used by FW over Headlink retrieve IR with length less than this value, eg IRLEN= 8192 1024byte pkg -> 8 pkg 

        /// <summary>
        /// A compile-time expression, 16384 + 1 = 16385, that follows WIZARDIDENT_SWEEPLEN.
        /// </summary>
        public const int WIZARDIDENT_LENGROUPDELAY = WIZARDIDENT_SWEEPLEN + 1;

        public const string PERCEPT_FILENAME_PATHINFO = "pathinfo.dat";

        /// <summary>
        /// These IR names are prefixes that end in an underscore and carry no extension, not
        /// complete file names.
        /// </summary>
        public const string PERCEPT_FILENAME_IRLEFT = "FR_WF_LEFT_";

        public const string PERCEPT_FILENAME_IRRIGHT = "FR_WF_RIGHT_";

        public const string PERCEPT_FILENAME_IRSUB_OLD = "FR_SB_1_CENTRAL_";

        public const string PERCEPT_FILENAME_IRSUB = "SUB_";

        /// <summary>
        /// The REARLEFT name matches LEFT, REARRIGHT matches RIGHT, and FIR_SUBOLD also matches
        /// LEFT. In one directory these name a single file, so writing one overwrites the other.
        /// </summary>
        public const string PERCEPT_FILENAME_FIR_LEFT = "h_eq_sx_tot.dat";

        public const string PERCEPT_FILENAME_FIR_RIGHT = "h_eq_dx_tot.dat";

        public const string PERCEPT_FILENAME_FIR_REARLEFT = "h_eq_sx_tot.dat";

        public const string PERCEPT_FILENAME_FIR_REARRIGHT = "h_eq_dx_tot.dat";

        public const string PERCEPT_FILENAME_FIR_CENTRAL = "h_eq_c_tot.dat";

        public const string PERCEPT_FILENAME_FIR_SUB = "h_eq_sub_tot.dat";

        public const string PERCEPT_FILENAME_FIR_SUBOLD = "h_eq_sx_tot.dat";

        /// <summary>
        /// The same left/rear-left and right/rear-right name sharing holds for the IIR cascade
        /// files.
        /// </summary>
        public const string PERCEPT_FILENAME_IIRCASC_LEFT = "h_equalizer_sx_iir_cas.dat";

        public const string PERCEPT_FILENAME_IIRCASC_RIGHT = "h_equalizer_dx_iir_cas.dat";

        public const string PERCEPT_FILENAME_IIRCASC_REARLEFT = "h_equalizer_sx_iir_cas.dat";

        public const string PERCEPT_FILENAME_IIRCASC_REARRIGHT = "h_equalizer_dx_iir_cas.dat";

        public const string PERCEPT_FILENAME_IIRCASC_CENTRAL = "h_equalizer_c_iir_cas.dat";

        public const string PERCEPT_FILENAME_IIRCASC_SUB = "h_equalizer_sub_iir_cas.dat";

        public const string PERCEPT_FILENAME_IIRCASC_SUB_MIXED = "h_equalizer_sub_mixed_iir_cas.dat";

        public const string PERCEPT_FILENAME_IIRCASC_CHANNEL_LEFT = "h_equalizer_sx_iir_cas_per_channel_proc.dat";

        public const string PERCEPT_FILENAME_IIRCASC_CHANNEL_RIGHT = "h_equalizer_dx_iir_cas_per_channel_proc.dat";

        /// <summary>
        /// The per-channel rear names include "_RR_", so unlike the other rear names they differ
        /// from the front ones.
        /// </summary>
        public const string PERCEPT_FILENAME_IIRCASC_CHANNEL_REARLEFT = "h_equalizer_sx_RR_iir_cas_per_channel_proc.dat";

        public const string PERCEPT_FILENAME_IIRCASC_CHANNEL_REARRIGHT = "h_equalizer_dx_RR_iir_cas_per_channel_proc.dat";

        public const string PERCEPT_FILENAME_IIRCASC_CHANNEL_CENTRAL = "h_equalizer_c_iir_cas_per_channel_proc.dat";

        /// <summary>
        /// The parallel IIR names share left/rear-left and right/rear-right files, like the cascade
        /// ones.
        /// </summary>
        public const string PERCEPT_FILENAME_IIRPARA_LEFT = "h_equalizer_sx_iir_par.dat";

        public const string PERCEPT_FILENAME_IIRPARA_RIGHT = "h_equalizer_dx_iir_par.dat";

        public const string PERCEPT_FILENAME_IIRPARA_REARLEFT = "h_equalizer_sx_iir_par.dat";

        public const string PERCEPT_FILENAME_IIRPARA_REARRIGHT = "h_equalizer_dx_iir_par.dat";

        public const string PERCEPT_FILENAME_IIRPARA_CENTRAL = "h_equalizer_c_iir_par.dat";

        public const string PERCEPT_FILENAME_IIRPARA_SUB = "h_equalizer_sub_iir_par.dat";

        /// <summary>
        /// The FIR-part names repeat the same front/rear sharing.
        /// </summary>
        public const string PERCEPT_FILENAME_IIRPARA_FIRFILT_LEFT = "h_equalizer_sx_fir_par.dat";

        public const string PERCEPT_FILENAME_IIRPARA_FIRFILT_RIGHT = "h_equalizer_dx_fir_par.dat";

        public const string PERCEPT_FILENAME_IIRPARA_FIRFILT_REARLEFT = "h_equalizer_sx_fir_par.dat";

        public const string PERCEPT_FILENAME_IIRPARA_FIRFILT_REARRIGHT = "h_equalizer_dx_fir_par.dat";

        public const string PERCEPT_FILENAME_IIRPARA_FIRFILT_SUB = "h_equalizer_sub_fir_par.dat";
        public const string PERCEPT_FILENAME_IIRPARA_SUB_MIXED = "h_equalizer_sub_mixed_iir_par.dat";
        public const string PERCEPT_FILENAME_IIRPARA_FIRFILT_SUB_MIXED = "h_equalizer_sub_mixed_fir_par.dat";

        public const string PERCEPT_FILENAME_IIRPARA_FIRFILT_CENTRAL = "h_equalizer_c_par.dat";

        /// <summary>
        /// The phase FIR names repeat the same front/rear sharing.
        /// </summary>
        public const string PERCEPT_FILENAME_PHFIR_LEFT = "heq_phase_sx.dat";

        public const string PERCEPT_FILENAME_PHFIR_RIGHT = "heq_phase_dx.dat";

        public const string PERCEPT_FILENAME_PHFIR_SUB = "heq_phase_sub.dat";

        public const string PERCEPT_FILENAME_PHFIR_REARLEFT = "heq_phase_sx.dat";

        public const string PERCEPT_FILENAME_PHFIR_REARRIGHT = "heq_phase_dx.dat";

        public const string PERCEPT_FILENAME_PHFIR_CENTRAL = "heq_phase_c.dat";

        /// <summary>
        /// Group-delay files exist only for left and right.
        /// </summary>
        public const string PERCEPT_FILENAME_GDPROTO_LEFT = "GrpDlySmo_sx.dat";

        public const string PERCEPT_FILENAME_GDPROTO_RIGHT = "GrpDlySmo_dx.dat";

        public const string PERCEPT_FILENAME_GDTARGET_LEFT = "GrpDlySmoTarget_sx.dat";

        public const string PERCEPT_FILENAME_GDTARGET_RIGHT = "GrpDlySmoTarget_dx.dat";

        public const string PERCEPT_FILENAME_GDSOS_LEFT = "sos_abel_reduced_sx.dat";

        public const string PERCEPT_FILENAME_GDSOS_RIGHT = "sos_abel_reduced_dx.dat";

        /// <summary>
        /// The prototype names repeat the front/rear sharing for left and right.
        /// </summary>
        public const string PERCEPT_FILENAME_PROTO_LEFT = "h_prototype_sx.dat";

        public const string PERCEPT_FILENAME_PROTO_RIGHT = "h_prototype_dx.dat";

        public const string PERCEPT_FILENAME_PROTO_SUB = "h_prototype_sub.dat";

        public const string PERCEPT_FILENAME_PROTO_REARLEFT = "h_prototype_sx.dat";

        public const string PERCEPT_FILENAME_PROTO_REARRIGHT = "h_prototype_dx.dat";

        public const string PERCEPT_FILENAME_PROTO_CENTRAL = "h_prototype_c.dat";

        /// <summary>
        /// Holds 30 centre frequencies at third-octave spacing. Each entry is about 2^(1/3), or
        /// 1.26, times the previous one: 1000 → 1259.9 → 1587.4 → 2000. Every third step doubles
        /// the frequency. Because the spacing is exact powers of two from 1000, the top values are
        /// 10079 and 20158 rather than round numbers.
        /// </summary>
        public static readonly float[] freqC = new float[]
        {
                24.803F,

                31.25F,

                39.373F,

                49.606F,

                62.500F,

                78.745F,

                99.213F,

                125.00F,

                157.49F,

                198.43F,

                250.00F,

                314.98F,

                396.85F,

                500.00F,

                629.96F,

                793.70F,

                1000.0F,

                1259.9F,

                1587.4F,

                2000.0F,

                2519.8F,

                3174.8F,

                4000.0F,

                5039.7F,

                6349.6F,

                8000.0F,

                10079F,

                12699F,

                16000F,

                20158F
        };

        /// <summary>
        /// Holds 30 rounded captions matched to freqC by index: freqC[0] 24.803 → 25, freqC[17]
        /// 1259.9 → 1200, freqC[21] 3174.8 → 3000. Both arrays must stay the same length and order,
        /// and nothing here enforces that.
        /// </summary>
        public static readonly int[] freqC_capt = new int[]
           {
                25,
                31,
                40,
                50,
                63,
                80,
                100,
                125,
                160,
                200,
                250,
                315,
                400,
                500,
                630,
                800,
                1000,
                1200,
                1600,
                2000,
                2500,
                3000,
                4000,
                5000,
                6000,
                8000,
                10000,
                12000,
                16000,
                20000
           };



        /// <summary>
        /// Holds 32 labels: "DC", "20", then the 30 captions of freqC_capt with thousands written
        /// as k. So RTA_capt[i + 2] names freqC_capt[i]; for example, RTA_capt[19] "1.2k" matches
        /// freqC_capt[17] 1200. The length is one more than RTA_NUMBAND (31).
        /// </summary>
        public static readonly string[] RTA_capt = new string[]
        {
                "DC",
                "20",
                "25",
                "31",
                "40",
                "50",
                "63",
                "80",
                "100",
                "125",
                "160",
                "200",
                "250",
                "315",
                "400",
                "500",
                "630",
                "800",
                "1k",
                "1.2k",
                "1.6k",
                "2k",
                "2.5k",
                "3k",
                "4k",
                "5k",
                "6k",
                "8k",
                "10k",
                "12k",
                "16k",
                "20k"
        };

        // --------------------------------------------------------
        // PERCEPT PRESETLIST
        // --------------------------------------------------------
        public const int PRESETLIST_NUMMAX = 50;

        public const int DEVLOG_MAXENTRIES = 12;

        // --------------------------------------------------------
        // AMPLIMODEL
        // --------------------------------------------------------
        public const double AMPOVERVIEW_LIMRELEASE_MINVAL = 0;
        /// <summary>
        /// These limiter bounds match LIMITER_RELEASE, ATTACK and LOOKAHEAD, but they are separate
        /// constants.
        /// </summary>
        public const double AMPOVERVIEW_LIMRELEASE_MAXVAL = 1000;

        public const double AMPOVERVIEW_LIMATTACK_MINVAL = 0;
        public const double AMPOVERVIEW_LIMATTACK_MAXVAL = 100;

        public const double AMPOVERVIEW_LIMLOOKAHEAD_MINVAL = 0;
        public const double AMPOVERVIEW_LIMLOOKAHEAD_MAXVAL = 2;

        public const double AMPOVERVIEW_TH_MINVAL = 0.01;

        public const int AMPOVERVIEW_NUMMAXCLIPLED = 4;

        /// <summary>
        /// From here on, the fields are static but neither const nor readonly. Any code can
        /// reassign them at runtime, and every later reader sees the new value, because the value
        /// is read at runtime rather than compiled into callers.
        /// </summary>
        public static float EQ_FREQ_MINVAL = 10f;

        public static float EQ_FREQ_MAXVAL = 20000f;

        public static float EQ_GAIN_MINVAL = -12.0f;

        public static float EQ_GAIN_MAXVAL = 12f;

        public static float EQ_QFACTOR_MINVAL = 0.1f;

        public static float EQ_QFACTOR_MAXVAL = 10f;

        /// <summary>
        /// The angle range runs from -180 up to 0.
        /// </summary>
        public static float EQ_ANGLE_MINVAL = -180f;

        public static float EQ_ANGLE_MAXVAL = 0;

        public static float EQ_RIPPLE_MINVAL = 0.1f;

        public static float EQ_RIPPLE_MAXVAL = 10f;

        /// <summary>
        /// 1 &lt;&lt; 8 is 256, a single bit just above the 0–255 byte range. OR-ing it onto a
        /// value in 0–255 cannot disturb that value's bits.
        /// </summary>
        public static int EQTYPE_FLAGPARAMS = 1 << 8;

        /// <summary>
        /// Four items, the same count as filterStateOrder. Neither is derived from the other.
        /// </summary>
        public static int EQTYPE_NUMITEMS = 4;

        /// <summary>
        /// With a step of 1 between -4 and 4, gain has (4 - -4) / 1 + 1 = 9 settings.
        /// </summary>
        public static float HEDDPRESET_GAIN_MINVAL = -4f;

        public static float HEDDPRESET_GAIN_MAXVAL = 4f;

        public static float HEDDPRESET_GAIN_STEP = 1f;

        /// <summary>
        /// With a step of 2 between 30 and 46, the PEQ frequency has (46 - 30) / 2 + 1 = 9
        /// settings.
        /// </summary>
        public static float HEDDPRESET_PEQFREQ_MINVAL = 30f;

        public static float HEDDPRESET_PEQFREQ_MAXVAL = 46f;

        public static float HEDDPRESET_PEQFREQ_STEP = 2f;

        public static float HEDDPRESET_DAGAIN_MINVAL = -12f;

        public static float HEDDPRESET_DAGAIN_MAXVAL = 12f;

        /// <summary>
        /// The delay range is ±2, with no step constant defined.
        /// </summary>
        public static float HEDDPRESET_DELAY_MINVAL = -2f;

        public static float HEDDPRESET_DELAY_MAXVAL = 2f;

        public static int NUM_FANS = 4;

        public static int FANSPEED_MINVAL = 1;

        /// <summary>
        /// The super-admin floor lowers the fan-speed minimum from 1 to 0. The maximum stays at 100
        /// for both.
        /// </summary>
        public static int FANSPEED_MINVAL_SUPERADMIN = 0;

        public static int FANSPEED_MAXVAL = 100;


        /// <summary>
        /// The array reference is readonly, but its four elements can be overwritten. Position
        /// follows LP, BP, HP, AP, so Array.IndexOf gives 0 for LP and 3 for AP.
        /// </summary>
        public static readonly FilterShapeCtrlState[] filterStateOrder = {
            FilterShapeCtrlState.LP, FilterShapeCtrlState.BP,
            FilterShapeCtrlState.HP, FilterShapeCtrlState.AP
        };

        // Product Donwloader
        public static ulong AUTOINIT_FACTORYSN = 0xffffffffffffffff;

        // RETURN STRING
        public static string AUTOINIT_SUCCESSSTRING = "success";

        // RETURN STRING
        public static string AUTOINIT_NOTEXISTSN = "false";

        // Test Production

        // result test passed or not passed
        public static string TESTPROD_PASSED = "Passed";

        // result test not passed
        public static string TESTPROD_NOTPASSED = "NOT Passed";

        // initialization test notes
        public static string TESTPROD_DEFAULTNOTES = "Inserted by renleRel";

        // ------------------ Test ------------------

        // sleep time (minute) between setup on memory and command wdg
        public static int TESTPROD_WATCHDOG_ELAPSE = 30;

        // Device Donwloader
        // SWSETTINGS STRING
        public static string PATH_AUTOINIT_SETTINGS = "swsettings.xml";



    }
}
