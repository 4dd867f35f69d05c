/*
 * Keeps the application's user settings in one shared object that mirrors settings.xml in
 * LogManager's app-data folder. The constructor first gives every field a built-in default, then
 * ReadXML overlays the values it finds under the renleRelSettings root. When the file is missing,
 * ReadXML creates an empty one and SetDefault pushes each value through its property so it gets
 * written. From then on every public property setter saves its value at once by reloading the
 * file, replacing one attribute on one section element and saving again; crossover bands and pin
 * colors use their own element layouts through dedicated read and write helpers. CustomizeDefault
 * applies manufacturer-specific overrides only when SetDefault ran during this start, then makes
 * sure the three working directories exist.
 */
using System;
using System.IO;
using System.Xml;
using CommonDefLibrary;

namespace Shared
{
    /// <summary>
    /// Instance hands out one shared object. Because the constructor is public, an object built
    /// directly loads and writes the same settings.xml, and its in-memory values do not follow
    /// changes made through Instance.
    /// </summary>
    public sealed class GeneralSWSettingsManager
    {
        #region singleton implementation

        /// <summary>
        /// Guards the lazy creation in Instance, so two threads arriving first cannot both run the
        /// constructor and both read or create the settings file.
        /// </summary>
        static readonly object padlock = new object();

        static GeneralSWSettingsManager instance = null;

        /// <summary>
        /// The whole check-and-create runs inside the lock. The first caller pays for the
        /// constructor's file work, and later callers still take the lock on every access.
        /// </summary>
        public static GeneralSWSettingsManager Instance { get { lock (padlock) { if (instance == null) { instance = new GeneralSWSettingsManager(); } return instance; } } }

        #endregion

        /// <summary>
        /// Order matters here: every field gets its default first, PinColorList is filled, and
        /// ReadXML runs last. ReadXML passes the current field values along as fallbacks and
        /// iterates PinColorList, and when the file is missing it has SetDefault write these very
        /// values out.
        /// </summary>
        public GeneralSWSettingsManager()
        {
            // The settings file path comes from LogManager's app-data folder, not from SW_APPDATA,
            // so changing SW_APPDATA moves the working folders below but not settings.xml.
            settings_file = Path.Combine(LogManager.Instance.AppDataFolder, "settings.xml");

            // SW_APPDATA is static and is only filled here when nothing was set. A caller must
            // assign it before Instance is first read if it is to shape the default paths.
            if (SW_APPDATA == null || SW_APPDATA == string.Empty)
                SW_APPDATA = @"Talrotor\veltaVik";

            bHelp = true;
            bAutoDiscovery_atLoad = true;
            bAutomaticScan = false;
            bAutoSync = true;
            bLockIP = false;
            updateServer = "https://sw-update.example";
            logServer = "https://log-upload.example";
            bAutoSaveFinalize = false;
            bAutoSaveRecovery = true;
            // Default folders are built as Personal folder, then SW_APPDATA, then AutoSaves
            // (likewise SpeakerPresetLib and TestReport). ReadXML may replace them with stored
            // paths that pass Utility.IsValidPath, and CustomizeDefault creates whichever of them
            // is missing.
            autoSavePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + SW_APPDATA + @"\AutoSaves";
            speakerPresetPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + SW_APPDATA + @"\SpeakerPresetLib";
            testworkinPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + SW_APPDATA + @"\TestReport";
            modelUnderTest = string.Empty;
            // The placeholder texts stay unless GetXMLStr returns a positive value for the stored
            // operator name or location in ReadXML.
            operatorName = "Insert Name";
            testLocation = "Insert Location";
            rma_teamswNote = "";
            rma_teamswState = 14;
            rma_teamhwNote = "";
            rma_teamhwState = 15;
            rma_teamhwRelease = true;
            rma_teamhwSwitchtoTarget = false;
            createLocalReport = true;
            setReadytoshipState = false;
            um_temp = 0;
            um_dist = 0;
            rta_size = 1;
            rta_show = 2.0;
            rta_hide = 1.0;
            rta_enable = true;
            zone_remove_type = 2;
            lang = 0;
            // The discovery range and adapter address are 4-byte arrays. ReadXML writes into these
            // same arrays element by element, so they must exist here with length 4 before it
            // runs.
            iprange_start = new byte[4] { 192, 168, 1, 150 };
            iprange_stop = new byte[4] { 0, 0, 0, 0 };
            ipadapter = new byte[4] { 0, 0, 0, 0 };
            netAdapter = string.Empty;
            multisel = 0;

            // The zonexo_default_* objects hold the factory crossover bands and are reachable only
            // through getter-only properties. The zonexo_* objects below start from them and are
            // the ones that ReadXML and the setters load and save.
            zonexo_default_fullrange = new XOVERBandParams();
            zonexo_default_fullrange.shape = FilterShape.AllPass;
            zonexo_default_fullrange.freq1 = 500.0;
            zonexo_default_fullrange.freq2 = 5000.0;
            zonexo_default_fullrange.slope1 = FilterSlope._24dBoct;
            zonexo_default_fullrange.slope2 = FilterSlope._24dBoct;
            zonexo_default_woofer = new XOVERBandParams();
            zonexo_default_woofer.shape = FilterShape.LowPass;
            zonexo_default_woofer.freq1 = 500.0;
            zonexo_default_woofer.freq2 = 5000.0;
            zonexo_default_woofer.slope1 = FilterSlope._24dBoct;
            zonexo_default_woofer.slope2 = FilterSlope._24dBoct;
            zonexo_default_midrange = new XOVERBandParams();
            zonexo_default_midrange.shape = FilterShape.BandPass;
            zonexo_default_midrange.freq1 = 500.0;
            zonexo_default_midrange.freq2 = 5000.0;
            zonexo_default_midrange.slope1 = FilterSlope._24dBoct;
            zonexo_default_midrange.slope2 = FilterSlope._24dBoct;
            zonexo_default_tweeter = new XOVERBandParams();
            zonexo_default_tweeter.shape = FilterShape.HighPass;
            zonexo_default_tweeter.freq1 = 5000.0;
            zonexo_default_tweeter.freq2 = 20000.0;
            zonexo_default_tweeter.slope1 = FilterSlope._24dBoct;
            zonexo_default_tweeter.slope2 = FilterSlope._24dBoct;
            zonexo_default_subwoofer = new XOVERBandParams();
            zonexo_default_subwoofer.shape = FilterShape.LowPass;
            zonexo_default_subwoofer.freq1 = 80.0;
            zonexo_default_subwoofer.freq2 = 150.0;
            zonexo_default_subwoofer.slope1 = FilterSlope._24dBoct;
            zonexo_default_subwoofer.slope2 = FilterSlope._24dBoct;
            zonexo_default_shaker = new XOVERBandParams();
            zonexo_default_shaker.shape = FilterShape.HighPass;
            zonexo_default_shaker.freq1 = 50.0;
            zonexo_default_shaker.freq2 = 80.0;
            zonexo_default_shaker.slope1 = FilterSlope._48dBoct;
            zonexo_default_shaker.slope2 = FilterSlope._48dBoct;

            // Each working band is a separate XOVERBandParams instance from its default, filled
            // through CopyFromDefaultXo. ReadXoSettings later overwrites fields on these working
            // instances, not on the defaults.
            zonexo_fullrange = new XOVERBandParams();
            zonexo_fullrange.CopyFromDefaultXo(zonexo_default_fullrange);
            zonexo_woofer = new XOVERBandParams();
            zonexo_woofer.CopyFromDefaultXo(zonexo_default_woofer);
            zonexo_midrange = new XOVERBandParams();
            zonexo_midrange.CopyFromDefaultXo(zonexo_default_midrange);
            zonexo_tweeter = new XOVERBandParams();
            zonexo_tweeter.CopyFromDefaultXo(zonexo_default_tweeter);
            zonexo_subwoofer = new XOVERBandParams();
            zonexo_subwoofer.CopyFromDefaultXo(zonexo_default_subwoofer);
            zonexo_shaker = new XOVERBandParams();
            zonexo_shaker.CopyFromDefaultXo(zonexo_default_shaker);

            // Holds one entry per pin status, each with two colors. ReadXML later replaces the
            // colors from PinColors elements, and GetPinColors and UpdatePinColor find entries by
            // ID, taking the first match.
            PinColorList = new System.Collections.Generic.List<PinColorInfo>();
            PinColorInfo pin;

            pin = new PinColorInfo(PinObjStatus.Normal,
                                    "Default",
                                    System.Windows.Media.Color.FromRgb(0xFF, 0xF0, 0x00),
                                    System.Windows.Media.Color.FromRgb(0xD5, 0x97, 0x00));
            PinColorList.Add(pin);
            pin = new PinColorInfo(PinObjStatus.Disabled,
                                    "Disabled",
                                    System.Windows.Media.Color.FromRgb(0x70, 0x70, 0x70),
                                    System.Windows.Media.Color.FromRgb(0x60, 0x60, 0x60));
            PinColorList.Add(pin);
            pin = new PinColorInfo(PinObjStatus.Mute,
                                    "Mute",
                                    System.Windows.Media.Color.FromRgb(0xE8, 0x6E, 0x6E),
                                    System.Windows.Media.Color.FromRgb(0xBD, 0x63, 0x63));
            PinColorList.Add(pin);
            pin = new PinColorInfo(PinObjStatus.Digital,
                                    "Digital",
                                    System.Windows.Media.Color.FromRgb(0x00, 0xA3, 0x05),
                                    System.Windows.Media.Color.FromRgb(0x00, 0x6B, 0x00));
            PinColorList.Add(pin);
            pin = new PinColorInfo(PinObjStatus.Dante,
                                    "Dante",
                                    System.Windows.Media.Color.FromRgb(0xFF, 0xFF, 0xFF),
                                    System.Windows.Media.Color.FromRgb(0xBA, 0xBA, 0xBA));
            PinColorList.Add(pin);
            pin = new PinColorInfo(PinObjStatus.Bluetooth,
                                    "Bluetooth",
                                    System.Windows.Media.Color.FromRgb(0x00, 0xE3, 0xE5),
                                    System.Windows.Media.Color.FromRgb(0x00, 0xA3, 0xE5));
            PinColorList.Add(pin);

            // These three flags become true only inside SetDefault, which runs only when the
            // settings file had to be created. CustomizeDefault checks them before changing its
            // defaults.
            bLockIP_IsInitializedNow = false;
            bAutoDiscovery_IsInitializedNow = false;
            bRTAEnable_IsInitializedNow = false;
            bAutosaveIsNecessary = false;
            // Null means no paused autosave state has been recorded. CreateLogVal counts this
            // value as set only when it is exactly true.
            bAutosaveIsNecessary_inpause = null;
            perpcet_predelay = 5;
            percept_model = PerceptPreEqAlgoMan.Balanced;
            percept_phmodel = PerceptPhEqTypeMan.Preserve;
            percept_gainmax = 20.0;
            percept_freqmin = 30.0;
            percept_freqmax = 18000.0;
            percept_autocalc = false;
            percept_autostart = false;
            asio_name = string.Empty;
            asio_iolat = -1;
            asio_scheduleinthread = false;
            solnerex_alldhcp = true;
            solnerex_seqstandby = true;
            solnerex_firststandbywait = 10;
            solnerex_nextstandbywaits = 3;

            // The return value is not used. On a fresh install this call also creates
            // settings.xml. If an existing file cannot be loaded, XmlDocument.Load's exception
            // escapes the constructor, so the Instance getter throws and instance stays null.
            ReadXML(settings_file);
        }

        /// <summary>
        /// Applies one manufacturer-specific change to a default, then ensures the three working
        /// folders exist. Each change is gated by its IsInitializedNow flag, so it happens only on
        /// the start that created settings.xml, and going through the property saves it. Example:
        /// with a new file, CustomizeDefault(MANID.DEMO) sets AutoDiscovery_atLoad to false and
        /// writes it; on later starts the flag stays false and the stored value is left alone.
        /// </summary>
        public void CustomizeDefault(int manID)
        {
            if (manID == MANID.NORBERIA)
            {
                if (bLockIP_IsInitializedNow)
                    this.LockIP = true;
            }
            else if (manID == MANID.DEMO)
            {
                if (bAutoDiscovery_IsInitializedNow)
                    this.AutoDiscovery_atLoad = false;
            }
            else if (manID == MANID.SOLNEREX)
            {
                if (bRTAEnable_IsInitializedNow)
                    this.RTAenable = false;
            }

            // Creation failures (bad path, missing rights, a null path) are swallowed, so callers
            // cannot assume the folder exists afterwards.
            if (!Directory.Exists(SpeakerPresetPath))
            {
                try
                {
                    Directory.CreateDirectory(SpeakerPresetPath);
                }
                catch
                {
                    ;
                }
            }

            if (!Directory.Exists(AutoSavePath))
            {
                try
                {
                    Directory.CreateDirectory(AutoSavePath);
                }
                catch
                {
                    ;
                }
            }

            if (!Directory.Exists(TestWorkingDir))
            {
                try
                {
                    Directory.CreateDirectory(TestWorkingDir);
                }
                catch
                {
                    ;
                }
            }
        }

        #region public properties

        /// <summary>
        /// Names the folder below the Personal folder used for the default working paths. It is not
        /// saved to settings.xml and is read only by the constructor.
        /// </summary>
        static public string SW_APPDATA { get; set; }

        /// <summary>
        /// Like every setter in this region, this stores the field and then rewrites the file
        /// through WriteSettings, here in section LoadSave as attribute AutoDiscovery. The section
        /// and attribute names must match what ReadXML looks up, or the value will not come back on
        /// the next start.
        /// </summary>
        public bool AutoDiscovery_atLoad
        {
            get { return bAutoDiscovery_atLoad; }
            set
            {
                bAutoDiscovery_atLoad = value;
                WriteSettings("LoadSave", "AutoDiscovery", bAutoDiscovery_atLoad);
            }
        }

        public bool AutoSaveFinalize
        {
            get { return bAutoSaveFinalize; }
            set
            {
                bAutoSaveFinalize = value;
                WriteSettings("LoadSave", "AutoSaveFinalize", bAutoSaveFinalize);
            }
        }

        public bool AutoSaveRecovery
        {
            get { return bAutoSaveRecovery; }
            set
            {
                bAutoSaveRecovery = value;
                WriteSettings("LoadSave", "AutoSaveRecovery", bAutoSaveRecovery);
            }
        }

        /// <summary>
        /// ReadXML takes the stored path back only when Utility.IsValidPath accepts it; otherwise
        /// the Personal-folder default is used again.
        /// </summary>
        public string AutoSavePath
        {
            get { return autoSavePath; }
            set
            {
                autoSavePath = value;
                WriteSettings("LoadSave", "AutoSavePath", autoSavePath);
            }
        }

        /// <summary>
        /// Saved as Test/WorkingDir. The backing field starts as the TestReport folder and follows
        /// the same IsValidPath rule as AutoSavePath when read back.
        /// </summary>
        public string TestWorkingDir
        {
            get { return testworkinPath; }
            set
            {
                testworkinPath = value;
                WriteSettings("Test", "WorkingDir", testworkinPath);
            }
        }

        public string ModelUnderTest
        {
            get { return modelUnderTest; }
            set
            {
                modelUnderTest = value;
                WriteSettings("Test", "Model", modelUnderTest);
            }
        }

        public string OperatorName
        {
            get { return operatorName; }
            set
            {
                operatorName = value;
                WriteSettings("Test", "OperatorName", operatorName);
            }
        }

        public string TestLocation
        {
            get { return testLocation; }
            set
            {
                testLocation = value;
                WriteSettings("Test", "TestLocation", testLocation);
            }
        }

        public bool CreateLocalTestReport
        {
            get { return createLocalReport; }
            set
            {
                createLocalReport = value;
                WriteSettings("Test", "CreateLocalTestReport", createLocalReport);
            }
        }

        public bool SetReadyToShipState
        {
            get { return setReadytoshipState; }
            set
            {
                setReadytoshipState = value;
                WriteSettings("Test", "SetReadyToShipState", setReadytoshipState);
            }
        }

        public string RMA_TeamSW_Note
        {
            get { return rma_teamswNote; }
            set
            {
                rma_teamswNote = value;
                WriteSettings("RMA", "TeamSW_Note", rma_teamswNote);
            }
        }

        /// <summary>
        /// The state number is stored as given, with no range check, and ReadXML restores it with
        /// GetXMLInt.
        /// </summary>
        public int RMA_TeamSW_State
        {
            get { return rma_teamswState; }
            set
            {
                rma_teamswState = value;
                WriteSettings("RMA", "TeamSW_State", rma_teamswState);
            }
        }

        public string RMA_TeamHW_Note
        {
            get { return rma_teamhwNote; }
            set
            {
                rma_teamhwNote = value;
                WriteSettings("RMA", "TeamHW_Note", rma_teamhwNote);
            }
        }

        public int RMA_TeamHW_State
        {
            get { return rma_teamhwState; }
            set
            {
                rma_teamhwState = value;
                WriteSettings("RMA", "TeamHW_State", rma_teamhwState);
            }
        }

        public bool RMA_TeamHW_Release
        {
            get { return rma_teamhwRelease; }
            set
            {
                rma_teamhwRelease = value;
                WriteSettings("RMA", "TeamHW_Release", rma_teamhwRelease);
            }
        }

        public bool RMA_TeamHW_SwitchToTarget
        {
            get { return rma_teamhwSwitchtoTarget; }
            set
            {
                rma_teamhwSwitchtoTarget = value;
                WriteSettings("RMA", "TeamHW_SwitchToTarget", rma_teamhwSwitchtoTarget);
            }
        }

        public bool AutomaticScan
        {
            get { return bAutomaticScan; }
            set
            {
                bAutomaticScan = value;
                WriteSettings("Discovery", "AutoScan", bAutomaticScan);
            }
        }

        public bool AutoSync
        {
            get { return bAutoSync; }
            set
            {
                bAutoSync = value;
                WriteSettings("Discovery", "AutoSync", bAutoSync);
            }
        }

        public bool HelpEnabled
        {
            get { return bHelp; }
            set
            {
                bHelp = value;
                WriteSettings("General", "Help", bHelp);
            }
        }

        // the update and database server, and the server that takes the log files
        public string UpdateServer
        {
            get { return updateServer; }
            set
            {
                updateServer = value;
                WriteSettings("Server", "Update", updateServer);
            }
        }

        public string LogServer
        {
            get { return logServer; }
            set
            {
                logServer = value;
                WriteSettings("Server", "Log", logServer);
            }
        }

        /// <summary>
        /// On the first start for MANID.NORBERIA, CustomizeDefault also sets this, which saves the
        /// forced value.
        /// </summary>
        public bool LockIP
        {
            get { return bLockIP; }
            set
            {
                bLockIP = value;
                WriteSettings("Discovery", "LockIP", bLockIP);
            }
        }

        public int MultiSel
        {
            get { return multisel; }
            set
            {
                multisel = value;
                WriteSettings("General", "MultiSel", multisel);
            }
        }

        public int Lang
        {
            get { return lang; }
            set
            {
                lang = value;
                WriteSettings("General", "Lang", lang);
            }
        }

        public int UMTemp
        {
            get { return um_temp; }
            set
            {
                um_temp = value;
                WriteSettings("UM", "Temp", um_temp);
            }
        }

        public int UMDist
        {
            get { return um_dist; }
            set
            {
                um_dist = value;
                WriteSettings("UM", "Dist", um_dist);
            }
        }

        public int RTASize
        {
            get { return rta_size; }
            set
            {
                rta_size = value;
                WriteSettings("RTA", "Size", rta_size);
            }
        }

        /// <summary>
        /// Saved with double.ToString, which follows the current culture: 2.0 becomes "2", and 1.5
        /// may become "1,5" under a culture that uses a decimal comma.
        /// </summary>
        public double RTAtoShow
        {
            get { return rta_show; }
            set
            {
                rta_show = value;
                WriteSettings("RTA", "ShowTime", rta_show);
            }
        }

        /// <summary>
        /// The attribute name hideTime starts in lowercase, unlike its neighbours. ReadXML reads
        /// the same spelling, so both sides must change together.
        /// </summary>
        public double RTAtoHide
        {
            get { return rta_hide; }
            set
            {
                rta_hide = value;
                WriteSettings("RTA", "hideTime", rta_hide);
            }
        }

        /// <summary>
        /// CustomizeDefault turns this off on the first start for MANID.SOLNEREX.
        /// </summary>
        public bool RTAenable
        {
            get { return rta_enable; }
            set
            {
                rta_enable = value;
                WriteSettings("RTA", "IsEnable", rta_enable);
            }
        }

        /// <summary>
        /// The setter keeps the caller's array reference and the getter hands out the stored array.
        /// Changing its elements alters the in-memory value without saving; assign a new array
        /// through the setter to save it. WriteSettings reads elements 0 to 3, so the array needs
        /// at least four.
        /// </summary>
        public byte[] IPAdapter
        {
            get { return ipadapter; }
            set
            {
                ipadapter = value;
                WriteSettings("Network", "IPAdapter", ipadapter);
            }
        }

        /// <summary>
        /// Saved as dotted text and read back through GetXMLVersion into the existing array, one
        /// byte per part.
        /// </summary>
        public byte[] IPRange_Start
        {
            get { return iprange_start; }
            set
            {
                iprange_start = value;
                WriteSettings("DiscoveryIP", "StartRange", iprange_start);
            }
        }

        public byte[] IPRange_Stop
        {
            get { return iprange_stop; }
            set
            {
                iprange_stop = value;
                WriteSettings("DiscoveryIP", "StopRange", iprange_stop);
            }
        }

        public string NetAdapter
        {
            get { return netAdapter; }
            set
            {
                netAdapter = value;
                WriteSettings("Network", "Adapter", netAdapter);
            }
        }

        /// <summary>
        /// ReadXML ignores a stored path containing CustomVoicingLib and keeps the SpeakerPresetLib
        /// default instead.
        /// </summary>
        public string SpeakerPresetPath
        {
            get { return speakerPresetPath; }
            set
            {
                speakerPresetPath = value;
                WriteSettings("SpeakerPreset", "Path", speakerPresetPath);
            }
        }

        /// <summary>
        /// Written through WriterXoSettings into element DefaultFullRange rather than as a section
        /// attribute. The two frequencies are saved truncated to whole numbers.
        /// </summary>
        public XOVERBandParams ZoneXO_FullRange
        {
            get { return zonexo_fullrange; }
            set
            {
                zonexo_fullrange = value;
                WriterXoSettings("DefaultFullRange", zonexo_fullrange);
            }
        }

        public XOVERBandParams ZoneXO_Woofer
        {
            get { return zonexo_woofer; }
            set
            {
                zonexo_woofer = value;
                WriterXoSettings("DefaultWoofer", zonexo_woofer);
            }
        }

        public XOVERBandParams ZoneXO_Midrange
        {
            get { return zonexo_midrange; }
            set
            {
                zonexo_midrange = value;
                WriterXoSettings("DefaultMidrange", zonexo_midrange);
            }
        }

        public XOVERBandParams ZoneXO_Tweeter
        {
            get { return zonexo_tweeter; }
            set
            {
                zonexo_tweeter = value;
                WriterXoSettings("DefaultTweeter", zonexo_tweeter);
            }
        }

        public XOVERBandParams ZoneXO_Subwoofer
        {
            get { return zonexo_subwoofer; }
            set
            {
                zonexo_subwoofer = value;
                WriterXoSettings("DefaultSubwoofer", zonexo_subwoofer);
            }
        }

        public XOVERBandParams ZoneXO_Shaker
        {
            get { return zonexo_shaker; }
            set
            {
                zonexo_shaker = value;
                WriterXoSettings("DefaultShaker", zonexo_shaker);
            }
        }

        /// <summary>
        /// Getter-only access to the factory band. The object itself is returned, so a caller
        /// changing its fields changes the default in memory, and nothing here saves it.
        /// </summary>
        public XOVERBandParams ZoneXO_Default_FullRange
        {
            get { return zonexo_default_fullrange; }
        }

        public XOVERBandParams ZoneXO_Default_Woofer
        {
            get { return zonexo_default_woofer; }
        }

        public XOVERBandParams ZoneXO_Default_Midrange
        {
            get { return zonexo_default_midrange; }
        }

        public XOVERBandParams ZoneXO_Default_Tweeter
        {
            get { return zonexo_default_tweeter; }
        }

        public XOVERBandParams ZoneXO_Default_Subwoofer
        {
            get { return zonexo_default_subwoofer; }
        }

        public XOVERBandParams ZoneXO_Default_Shaker
        {
            get { return zonexo_default_shaker; }
        }

        /// <summary>
        /// Stored as an int so it goes through the int branch of WriteSettings. The enum is cast
        /// both ways with no check that the value is defined.
        /// </summary>
        public ZoneRemoveTypeEnum ZoneRemoveType
        {
            get { return (ZoneRemoveTypeEnum)zone_remove_type; }
            set
            {
                zone_remove_type = (int)value;
                WriteSettings("Zone", "Remove", zone_remove_type);
            }
        }

        public int Percept_PreDelay
        {
            get { return perpcet_predelay; }
            set
            {
                perpcet_predelay = value;
                WriteSettings("Percept", "PreDelay", perpcet_predelay);
            }
        }

        /// <summary>
        /// The enum is cast to int before WriteSettings. A boxed enum matches none of its type
        /// tests and would reach the string branch, where "as string" yields null.
        /// </summary>
        public PerceptPreEqAlgoMan Percept_Model
        {
            get { return percept_model; }
            set
            {
                percept_model = value;
                WriteSettings("Percept", "Model", (int)percept_model);
            }
        }

        public PerceptPhEqTypeMan Percept_PhModel
        {
            get { return percept_phmodel; }
            set
            {
                percept_phmodel = value;
                WriteSettings("Percept", "PhModel", (int)percept_phmodel);
            }
        }

        public bool Percept_AutoCalc
        {
            get { return percept_autocalc; }
            set
            {
                percept_autocalc = value;
                WriteSettings("Percept", "AutoCalc", percept_autocalc);
            }
        }

        public bool Percept_AutoStart
        {
            get { return percept_autostart; }
            set
            {
                percept_autostart = value;
                WriteSettings("Percept", "AutoStart", percept_autostart);
            }
        }

        public double Percept_GainMax
        {
            get { return percept_gainmax; }
            set
            {
                percept_gainmax = value;
                WriteSettings("Percept", "GainMax", percept_gainmax);
            }
        }

        public double Percept_FreqMin
        {
            get { return percept_freqmin; }
            set
            {
                percept_freqmin = value;
                WriteSettings("Percept", "FreqMin", percept_freqmin);
            }
        }

        public double Percept_FreqMax
        {
            get { return percept_freqmax; }
            set
            {
                percept_freqmax = value;
                WriteSettings("Percept", "FreqMax", percept_freqmax);
            }
        }

        public string ASIO_DriverName
        {
            get { return asio_name; }
            set
            {
                asio_name = value;
                WriteSettings("ASIO", "DriverName", asio_name);
            }
        }

        /// <summary>
        /// Starts at -1 and is saved and restored as given, with no range check.
        /// </summary>
        public int ASIO_IOLatency
        {
            get { return asio_iolat; }
            set
            {
                asio_iolat = value;
                WriteSettings("ASIO", "IOLatency", asio_iolat);
            }
        }

        public bool ASIO_ScheduleInThread
        {
            get { return asio_scheduleinthread; }
            set
            {
                asio_scheduleinthread = value;
                WriteSettings("ASIO", "ScheduleInThread", asio_scheduleinthread);
            }
        }

        public bool SOLNEREX_AllDHCP
        {
            get { return solnerex_alldhcp; }
            set
            {
                solnerex_alldhcp = value;
                WriteSettings("SOLNEREXProd", "AllDHCP", solnerex_alldhcp);
            }
        }

        public bool SOLNEREX_SeqStandby
        {
            get { return solnerex_seqstandby; }
            set
            {
                solnerex_seqstandby = value;
                WriteSettings("SOLNEREXProd", "SeqStandby", solnerex_seqstandby);
            }
        }

        /// <summary>
        /// Defaults to 10, and NextStandbyWaits to 3. Both are plain ints kept in the SOLNEREXProd
        /// section with no range check.
        /// </summary>
        public int SOLNEREX_FirstStandbyWait
        {
            get { return solnerex_firststandbywait; }
            set
            {
                solnerex_firststandbywait = value;
                WriteSettings("SOLNEREXProd", "FirstStandbyWait", solnerex_firststandbywait);
            }
        }

        public int SOLNEREX_NextStandbyWaits
        {
            get { return solnerex_nextstandbywaits; }
            set
            {
                solnerex_nextstandbywaits = value;
                WriteSettings("SOLNEREXProd", "NextStandbyWaits", solnerex_nextstandbywaits);
            }
        }

        #endregion

        #region private variable

        bool bAutoDiscovery_atLoad;
        bool bAutoSaveFinalize;
        bool bAutoSaveRecovery;
        bool bAutoSync;
        bool bHelp;
        bool bLockIP;
        string updateServer;
        string logServer;
        bool bAutomaticScan;

        int multisel;
        int lang;
        int um_temp;
        int um_dist;

        int rta_size;
        double rta_show;
        double rta_hide;
        bool rta_enable;

        int zone_remove_type;

        byte[] ipadapter;
        byte[] iprange_start;
        byte[] iprange_stop;
        string netAdapter;

        string speakerPresetPath;
        string autoSavePath;
        string testworkinPath;
        string operatorName;
        string testLocation;
        string modelUnderTest;
        bool createLocalReport;
        bool setReadytoshipState;

        string rma_teamswNote;
        int rma_teamswState;
        string rma_teamhwNote;
        int rma_teamhwState;
        bool rma_teamhwRelease;
        bool rma_teamhwSwitchtoTarget;

        int perpcet_predelay;
        PerceptPreEqAlgoMan percept_model;
        PerceptPhEqTypeMan percept_phmodel;
        double percept_gainmax;
        double percept_freqmin;
        double percept_freqmax;
        bool percept_autocalc;
        bool percept_autostart;

        bool solnerex_alldhcp;
        bool solnerex_seqstandby;
        int solnerex_firststandbywait;
        int solnerex_nextstandbywaits;

        string asio_name; 
        int asio_iolat;
        bool asio_scheduleinthread;

        /// <summary>
        /// Full path of settings.xml, fixed in the constructor. Every read and write helper reloads
        /// and saves this file, so no XmlDocument is kept between calls.
        /// </summary>
        string settings_file;
        #endregion

        #region secret properties

        /// <summary>
        /// Set only by SetDefault, that is only on the start that had to create settings.xml.
        /// CustomizeDefault reads them to decide whether its overrides apply.
        /// </summary>
        bool bLockIP_IsInitializedNow;
        bool bAutoDiscovery_IsInitializedNow;
        bool bRTAEnable_IsInitializedNow;

        /// <summary>
        /// When true, WriteSettings and WriterPinColor return without touching the file, while the
        /// in-memory values still change. It starts false, so the constructor's own property calls
        /// do write.
        /// </summary>
        public bool bSuppressXMLWrite;
        /// <summary>
        /// Runtime-only flags that are never written to settings.xml; CreateLogVal packs them into
        /// bits 7 and 8.
        /// </summary>
        public bool bAutosaveIsNecessary;
        public bool? bAutosaveIsNecessary_inpause;
        #endregion

        #region Zonexo

        XOVERBandParams zonexo_fullrange;
        XOVERBandParams zonexo_woofer;
        XOVERBandParams zonexo_midrange;
        XOVERBandParams zonexo_tweeter;
        XOVERBandParams zonexo_subwoofer;
        XOVERBandParams zonexo_shaker;

        XOVERBandParams zonexo_default_fullrange;
        XOVERBandParams zonexo_default_woofer;
        XOVERBandParams zonexo_default_midrange;
        XOVERBandParams zonexo_default_tweeter;
        XOVERBandParams zonexo_default_subwoofer;
        XOVERBandParams zonexo_default_shaker;

        #endregion

        /// <summary>
        /// This is a public field, so callers can replace or reorder the list. ReadXML iterates it,
        /// and the lookups below walk it in order.
        /// </summary>
        public System.Collections.Generic.List<PinColorInfo> PinColorList;

        /// <summary>
        /// Packs the main on/off settings into bit flags: Help bit 0, AutoDiscovery bit 1, AutoSync
        /// bit 2, AutomaticScan bit 3, LockIP bit 4, AutoSaveRecovery bit 6, bAutosaveIsNecessary
        /// bit 7, paused flag bit 8, AutoSaveFinalize bit 9; bit 5 is never set. With the
        /// constructor defaults alone (Help, AutoDiscovery, AutoSync and AutoSaveRecovery on) the
        /// result is 1 + 2 + 4 + 64 = 71.
        /// </summary>
        public int CreateLogVal()
        {
            int val = 0;
            val += (bHelp ? 1 : 0);
            val += (bAutoDiscovery_atLoad ? 1 : 0) << 1;
            val += (bAutoSync ? 1 : 0) << 2;
            val += (bAutomaticScan ? 1 : 0) << 3;
            val += (bLockIP ? 1 : 0) << 4;
            val += (bAutoSaveRecovery ? 1 : 0) << 6;
            val += (bAutosaveIsNecessary ? 1 : 0) << 7;
            // A null paused flag counts as 0, the same as false.
            val += (bAutosaveIsNecessary_inpause == true ? 1 : 0) << 8;
            val += (bAutoSaveFinalize ? 1 : 0) << 9;
            return val;
        }

        #region private method
        /// <summary>
        /// Overlays settings from the file onto the defaults and returns true only when the
        /// renleRelSettings root was found. Missing sections keep their defaults, while missing
        /// Zone and crossover entries are written back as noted below. A file whose root has
        /// another name yields nothing and returns false, and WriteSettings skips such a file too,
        /// since both look up the same root.
        /// </summary>
        private bool ReadXML(string settings_file)
        {
            bool bRet = false;

            if (System.IO.File.Exists(settings_file))
            {
                XmlDocument xmlDocument = new XmlDocument();
                // Load sits outside any try block, so a malformed file throws out of ReadXML and
                // out of the constructor.
                xmlDocument.Load(settings_file);

                // The XPath is absolute, so it matches only when the document element itself is
                // renleRelSettings.
                System.Xml.XmlNode settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings");
                if (settingsNode != null)
                {
                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/General");
                    if (settingsNode != null)
                    {
                        // Each read passes the field's current default along with the key.
                        // Comparing with true turns any result other than true into false.
                        bHelp = XMLUtility.GetXMLBool(settingsNode, "Help", bHelp) == true;
                        lang = XMLUtility.GetXMLInt(settingsNode, "Lang", lang);
                        multisel = XMLUtility.GetXMLInt(settingsNode, "MultiSel", multisel);
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/UM");
                    if (settingsNode != null)
                    {
                        um_temp = XMLUtility.GetXMLInt(settingsNode, "Temp", um_temp);
                        um_dist = XMLUtility.GetXMLInt(settingsNode, "Dist", um_dist);
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/LoadSave");
                    if (settingsNode != null)
                    {
                        bAutoDiscovery_atLoad = XMLUtility.GetXMLBool(settingsNode, "AutoDiscovery", bAutoDiscovery_atLoad) == true;
                        bAutoSaveFinalize = XMLUtility.GetXMLBool(settingsNode, "AutoSaveFinalize", bAutoSaveFinalize) == true;
                        bAutoSaveRecovery = XMLUtility.GetXMLBool(settingsNode, "AutoSaveRecovery", bAutoSaveRecovery) == true;
                        string autosavePath = string.Empty;
                        // A stored path replaces the default only when Utility.IsValidPath accepts
                        // it, so an empty or rejected attribute keeps the Personal-folder default.
                        XMLUtility.GetXMLStr(settingsNode, "AutoSavePath", ref autosavePath);
                        if (Utility.IsValidPath(autosavePath))
                            autoSavePath = autosavePath;
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/Discovery");
                    if (settingsNode != null)
                    {
                        bAutoSync = XMLUtility.GetXMLBool(settingsNode, "AutoSync", bAutoSync) == true;
                        bLockIP = XMLUtility.GetXMLBool(settingsNode, "LockIP", bLockIP) == true;
                        bAutomaticScan = XMLUtility.GetXMLBool(settingsNode, "AutoScan", bAutomaticScan) == true;
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/Server");
                    if (settingsNode != null)
                    {
                        XMLUtility.GetXMLStr(settingsNode, "Update", ref updateServer);
                        XMLUtility.GetXMLStr(settingsNode, "Log", ref logServer);
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/Test");
                    if (settingsNode != null)
                    {
                        string test_workingdir = string.Empty;
                        XMLUtility.GetXMLStr(settingsNode, "WorkingDir", ref test_workingdir);
                        if (Utility.IsValidPath(test_workingdir))
                            testworkinPath = test_workingdir;

                        string tmpoperatorName = string.Empty;
                        // The placeholder is replaced only when GetXMLStr returns a positive
                        // value, so an empty stored name leaves the default text.
                        if (XMLUtility.GetXMLStr(settingsNode, "OperatorName", ref tmpoperatorName) > 0)
                            operatorName = tmpoperatorName;
                        createLocalReport = XMLUtility.GetXMLBool(settingsNode, "CreateLocalTestReport", createLocalReport) == true;
                        setReadytoshipState = XMLUtility.GetXMLBool(settingsNode, "SetReadyToShipState", setReadytoshipState) == true;

                        // Model is read by ref straight into the field, unlike the operator name
                        // and location, which go through a temporary and a count check.
                        XMLUtility.GetXMLStr(settingsNode, "Model", ref modelUnderTest);
                        string tmptestLocation = string.Empty;
                        if (XMLUtility.GetXMLStr(settingsNode, "TestLocation", ref tmptestLocation) > 0)
                            testLocation = tmptestLocation;
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/RMA");
                    if (settingsNode != null)
                    {
                        string tmp = string.Empty;
                        if (XMLUtility.GetXMLStr(settingsNode, "TeamSW_Note", ref tmp) > 0)
                            rma_teamswNote = tmp;
                        rma_teamswState = XMLUtility.GetXMLInt(settingsNode, "TeamSW_State", rma_teamswState);
                        // tmp is cleared again so the hardware note is judged on its own
                        // attribute, not on text left over from the software note.
                        tmp = string.Empty;
                        if (XMLUtility.GetXMLStr(settingsNode, "TeamHW_Note", ref tmp) > 0)
                            rma_teamhwNote = tmp;
                        rma_teamhwState = XMLUtility.GetXMLInt(settingsNode, "TeamHW_State", rma_teamhwState);
                        rma_teamhwRelease = XMLUtility.GetXMLBool(settingsNode, "TeamHW_Release", rma_teamhwRelease) == true ? true : false;
                        rma_teamhwSwitchtoTarget = XMLUtility.GetXMLBool(settingsNode, "TeamHW_SwitchToTarget", rma_teamhwSwitchtoTarget) == true ? true : false;
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/Network");
                    if (settingsNode != null)
                    {
                        // GetXMLVersion splits the dotted attribute into four numbers, and each is
                        // cast to byte into the existing array, so the array keeps its identity.
                        // In an unchecked context a part over 255 wraps: 300 becomes 44.
                        VersType ver = XMLUtility.GetXMLVersion(settingsNode, "IPAdapter");
                        ipadapter[0] = (byte)ver.Major;
                        ipadapter[1] = (byte)ver.Minor;
                        ipadapter[2] = (byte)ver.Build;
                        ipadapter[3] = (byte)ver.Revision;
                        XMLUtility.GetXMLStr(settingsNode, "Adapter", ref netAdapter);
                    }

                    // The start and stop of the discovery range come from two attributes of one
                    // DiscoveryIP element, each read the same way as the adapter address.
                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/DiscoveryIP");
                    if (settingsNode != null)
                    {
                        VersType ver = XMLUtility.GetXMLVersion(settingsNode, "StartRange");
                        iprange_start[0] = (byte)ver.Major;
                        iprange_start[1] = (byte)ver.Minor;
                        iprange_start[2] = (byte)ver.Build;
                        iprange_start[3] = (byte)ver.Revision;
                        ver = XMLUtility.GetXMLVersion(settingsNode, "StopRange");
                        iprange_stop[0] = (byte)ver.Major;
                        iprange_stop[1] = (byte)ver.Minor;
                        iprange_stop[2] = (byte)ver.Build;
                        iprange_stop[3] = (byte)ver.Revision;
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/SpeakerPreset");
                    if (settingsNode != null)
                    {
                        string speakerPresetPath = string.Empty;
                        XMLUtility.GetXMLStr(settingsNode, "Path", ref speakerPresetPath);
                        // A stored path containing CustomVoicingLib is rejected like an invalid
                        // one, which leaves the SpeakerPresetLib default.
                        if (Utility.IsValidPath(speakerPresetPath) && !speakerPresetPath.Contains("CustomVoicingLib"))
                            this.speakerPresetPath = speakerPresetPath;
                    }

                    //Crossover
                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/Zone");
                    // Without a Zone section, the default removal type is written back through the
                    // property, which adds the Zone element to the file.
                    if (settingsNode == null)
                    {
                        ZoneRemoveType = (ZoneRemoveTypeEnum)zone_remove_type;
                    }
                    else
                    {
                        zone_remove_type = XMLUtility.GetXMLInt(settingsNode, "Remove", zone_remove_type);
                    }
                    // ReadXoSettings looks each band's element up from the root itself, so the
                    // node passed in does not matter. When the element is absent, the property
                    // setter writes the current default band into the file, so the next start
                    // finds it.
                    if (ReadXoSettings(xmlDocument, settingsNode, "DefaultFullRange", zonexo_fullrange) == false)
                    {
                        ZoneXO_FullRange = zonexo_fullrange;
                    }
                    if (ReadXoSettings(xmlDocument, settingsNode, "DefaultWoofer", zonexo_woofer) == false)
                    {
                        ZoneXO_Woofer = zonexo_woofer;
                    }
                    if (ReadXoSettings(xmlDocument, settingsNode, "DefaultMidrange", zonexo_midrange) == false)
                    {
                        ZoneXO_Midrange = zonexo_midrange;
                    }
                    if (ReadXoSettings(xmlDocument, settingsNode, "DefaultTweeter", zonexo_tweeter) == false)
                    {
                        ZoneXO_Tweeter = zonexo_tweeter;
                    }
                    if (ReadXoSettings(xmlDocument, settingsNode, "DefaultSubwoofer", zonexo_subwoofer) == false)
                    {
                        ZoneXO_Subwoofer = zonexo_subwoofer;
                    }
                    if (ReadXoSettings(xmlDocument, settingsNode, "DefaultShaker", zonexo_shaker) == false)
                    {
                        ZoneXO_Shaker = zonexo_shaker;
                    }


                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/RTA");
                    if (settingsNode != null)
                    {
                        rta_size = XMLUtility.GetXMLInt(settingsNode, "Size", rta_size);
                        rta_show = XMLUtility.GetXMLDouble(settingsNode, "ShowTime", rta_show);
                        rta_hide = XMLUtility.GetXMLDouble(settingsNode, "hideTime", rta_hide);
                        // Written as a test against false, so any result other than false leaves
                        // RTA enabled, including null if GetXMLBool returns a nullable value. Most
                        // other flags here use == true and turn such a result into false.
                        rta_enable = XMLUtility.GetXMLBool(settingsNode, "IsEnable", rta_enable) == false ? false : true;
                    }

                    // Pins are looked up by their own PinColors element, whatever node is passed
                    // in. A pin with no element gets RestoreDefault, and nothing is written to the
                    // file for it here.
                    foreach (PinColorInfo pinx in PinColorList)
                    {
                        if (ReadPinColor(xmlDocument, settingsNode, pinx) == false)
                            pinx.RestoreDefault();
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/Percept");
                    if (settingsNode != null)
                    {
                        perpcet_predelay = XMLUtility.GetXMLInt(settingsNode, "PreDelay", perpcet_predelay);
                        percept_autocalc = XMLUtility.GetXMLBool(settingsNode, "AutoCalc", percept_autocalc) == true ? true : false;
                        percept_autostart = XMLUtility.GetXMLBool(settingsNode, "AutoStart", percept_autostart) == true ? true : false;
                        // Stored ints are cast to the enums without checking that they are
                        // defined, so an unknown number is kept as an unnamed enum value.
                        percept_model = (PerceptPreEqAlgoMan)XMLUtility.GetXMLInt(settingsNode, "Model", (int)percept_model);
                        percept_phmodel = (PerceptPhEqTypeMan)XMLUtility.GetXMLInt(settingsNode, "PhModel", (int)percept_phmodel);
                        percept_gainmax = XMLUtility.GetXMLDouble(settingsNode, "GainMax", percept_gainmax);
                        percept_freqmin = XMLUtility.GetXMLDouble(settingsNode, "FreqMin", percept_freqmin);
                        percept_freqmax = XMLUtility.GetXMLDouble(settingsNode, "FreqMax", percept_freqmax);
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/ASIO");
                    if (settingsNode != null)
                    {
                        XMLUtility.GetXMLStr(settingsNode, "DriverName", ref asio_name);
                        asio_iolat = XMLUtility.GetXMLInt(settingsNode, "IOLatency", asio_iolat);
                        asio_scheduleinthread = XMLUtility.GetXMLBool(settingsNode, "ScheduleInThread", asio_scheduleinthread) == true ? true : false;
                    }

                    settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/SOLNEREXProd");
                    if (settingsNode != null)
                    {
                        solnerex_alldhcp = XMLUtility.GetXMLBool(settingsNode, "AllDHCP", solnerex_alldhcp) == true ? true : false;
                        solnerex_seqstandby = XMLUtility.GetXMLBool(settingsNode, "SeqStandby", solnerex_seqstandby) == true ? true : false;
                        solnerex_firststandbywait = XMLUtility.GetXMLInt(settingsNode, "FirstStandbyWait", solnerex_firststandbywait);
                        solnerex_nextstandbywaits = XMLUtility.GetXMLInt(settingsNode, "NextStandbyWaits", solnerex_nextstandbywaits);
                    }

                    // Reached only after the root was found; missing sections below it do not make
                    // the result false.
                    bRet = true;
                }
            }
            else //settings_file is not exists, create one and set default value to it.
            {
                // With no file, an empty document holding only the XML declaration and the
                // renleRelSettings root is saved first. WriteSettings and the other writers return
                // early while the file does not exist, so the save must come before SetDefault
                // fills it in.
                XmlDocument xmlDocument = new XmlDocument();
                try
                {
                    XmlNode xmlnode = xmlDocument.CreateXmlDeclaration("1.0", null, null);
                    xmlDocument.AppendChild(xmlnode);
                    xmlnode = xmlDocument.CreateElement("renleRelSettings");
                    xmlDocument.AppendChild(xmlnode);
                    xmlDocument.Save(settings_file);

                    SetDefault();
                }
                catch
                {
                    ;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Pulls a few earlier-stored values through Utility.ReadRegKey. It runs only while a new
        /// settings file is being created, so SetDefault can carry those values over; each boolean
        /// call passes the current default along.
        /// </summary>
        private void ReadOldRegKey()
        {
            Utility.ReadRegKey("NetAdapter", ref this.netAdapter);

            uint val = Utility.ReadRegKey("IPAdapter", 0u);
            // BitConverter.GetBytes lays the uint out in machine byte order, so on a little-endian
            // PC 0x04030201 gives {1, 2, 3, 4}. This replaces the array object created in the
            // constructor.
            this.ipadapter = BitConverter.GetBytes(val);
            // Booleans are exchanged as 1 or 0: only a returned 1 counts as true, and any other
            // number counts as false.
            this.bHelp = Utility.ReadRegKey("help", (uint)(this.bHelp == true ? 1 : 0)) == 1;
            this.bAutoDiscovery_atLoad = Utility.ReadRegKey("autodiscovery", (uint)(this.bAutoDiscovery_atLoad == true ? 1 : 0)) == 1;
            this.bAutoSync = Utility.ReadRegKey("autosync", (uint)(this.bAutoSync == true ? 1 : 0)) == 1;
            this.bLockIP = Utility.ReadRegKey("lockIP", (uint)(this.bLockIP == true ? 1 : 0)) == 1;
        }

        /// <summary>
        /// Writes the default state into a freshly created file. After ReadOldRegKey, each value is
        /// assigned to itself through its property, whose setter saves it. Test, RMA and Server
        /// values are not pushed here, so their attributes appear only once their setters are used.
        /// Finally the three IsInitializedNow flags are raised, which lets CustomizeDefault apply
        /// its first-start overrides.
        /// </summary>
        private void SetDefault()
        {
            ReadOldRegKey();

            // Each self-assignment is kept for the setter's save side effect; the field value
            // itself does not change.
            this.AutoDiscovery_atLoad = this.bAutoDiscovery_atLoad;
            this.AutoSaveFinalize = this.bAutoSaveFinalize;
            this.AutoSaveRecovery = this.bAutoSaveRecovery;
            this.AutoSavePath = this.autoSavePath;            
            this.AutoSync = this.bAutoSync;
            this.AutomaticScan = this.bAutomaticScan;
            this.HelpEnabled = this.bHelp;
            this.LockIP = this.bLockIP;
            this.MultiSel = this.multisel;
            this.UMDist = this.um_dist;
            this.UMTemp = this.um_temp;

            this.RTASize = this.rta_size;
            this.RTAtoShow = this.rta_show;
            this.RTAtoHide = this.rta_hide;
            this.RTAenable = this.rta_enable;
            this.ZoneRemoveType = (ZoneRemoveTypeEnum)zone_remove_type;

            this.Lang = this.lang;
            this.IPAdapter = this.ipadapter;
            this.IPRange_Start = this.iprange_start;
            this.IPRange_Stop = this.iprange_stop;
            this.NetAdapter = this.netAdapter;
            this.SpeakerPresetPath = this.speakerPresetPath;

            this.ZoneXO_FullRange = this.zonexo_fullrange;
            this.ZoneXO_Woofer = this.zonexo_woofer;
            this.ZoneXO_Midrange = this.zonexo_midrange;
            this.ZoneXO_Tweeter = this.zonexo_tweeter;
            this.ZoneXO_Subwoofer = this.zonexo_subwoofer;
            this.ZoneXO_Shaker = this.zonexo_shaker;

            this.Percept_PreDelay = this.perpcet_predelay;
            this.Percept_Model = this.percept_model;
            this.Percept_PhModel = this.percept_phmodel;
            this.Percept_AutoCalc = this.percept_autocalc;
            this.Percept_AutoStart = this.percept_autostart;
            this.Percept_GainMax = this.percept_gainmax;
            this.Percept_FreqMin = this.percept_freqmin;
            this.Percept_FreqMax = this.percept_freqmax;

            this.ASIO_DriverName = this.asio_name;
            this.ASIO_IOLatency = this.asio_iolat;
            this.ASIO_ScheduleInThread = this.asio_scheduleinthread;

            // The SOLNEREXProd values go out last, just before the flags that mark this as the
            // start that created the file.
            SOLNEREX_AllDHCP = solnerex_alldhcp;
            SOLNEREX_SeqStandby = solnerex_seqstandby;
            SOLNEREX_FirstStandbyWait = solnerex_firststandbywait;
            SOLNEREX_NextStandbyWaits = solnerex_nextstandbywaits;

            // secert values
            bLockIP_IsInitializedNow = true;
            bAutoDiscovery_IsInitializedNow = true;
            bRTAEnable_IsInitializedNow = true;
        }

        // value setter
        private void WriteSettings(string nodestr, string attrstr, object val)
        {
            // Saves one value as an attribute: the whole file is loaded, the section element under
            // the root is found or appended, the attribute is set, and the file is saved again.
            // Nothing happens when writes are suppressed, the file is missing or the root is
            // absent.
            if (bSuppressXMLWrite == true)
                return;

            if (System.IO.File.Exists(settings_file) == false)
                return;

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(settings_file);

            System.Xml.XmlNode settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings");
            if (settingsNode != null)
            {
                // Section elements are looked up by name directly under the root and created on
                // first use, so a new setting needs no change to the file layout.
                System.Xml.XmlNode KindOfNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/" + nodestr);
                if (KindOfNode == null)
                {
                    KindOfNode = xmlDocument.CreateElement(nodestr);
                    settingsNode.AppendChild(KindOfNode);
                }
                XmlAttribute xmlAttr = xmlDocument.CreateAttribute(attrstr);
                if (val is bool)
                {
                    // Booleans are saved as the letters T or F.
                    xmlAttr.Value = (bool)val == true ? "T" : "F";
                }
                else if (val is int)
                {
                    xmlAttr.Value = ((int)val).ToString();
                }
                else if (val is double)
                {
                    // double.ToString is called with no format or culture, so the current culture
                    // decides the decimal separator.
                    xmlAttr.Value = ((double)val).ToString();
                }
                else if (val is byte[])
                {
                    byte[] ipadapter = val as byte[];
                    // Only elements 0 to 3 are joined with dots, so {10, 0, 0, 5} gives 10.0.0.5.
                    // An array shorter than four throws IndexOutOfRangeException.
                    string txt = ipadapter[0].ToString() + "." + ipadapter[1].ToString() + "." + ipadapter[2].ToString() + "." + ipadapter[3].ToString();
                    xmlAttr.Value = txt;
                }
                else
                {
                    // Any other type goes through "as string": strings pass unchanged, and
                    // anything else, such as an uncast enum, becomes null.
                    xmlAttr.Value = val as string;
                }
                // Appending an attribute whose name already exists on the element replaces the old
                // one (XmlAttributeCollection.Append), so repeated saves update the value instead
                // of adding duplicates.
                KindOfNode.Attributes.Append(xmlAttr);

                // The file is saved on every call, so setting many properties in a row costs one
                // load and one save each.
                xmlDocument.Save(settings_file);
            }
        }

        //==============================

        public PinColorInfo GetPinColors(PinObjStatus id)
        {
            // A linear scan that returns the first entry with a matching ID, or null when no entry
            // has it.
            foreach (PinColorInfo pinx in PinColorList)
            {
                if (pinx.ID == id)
                    return pinx;
            }
            return null;
        }

        /// <summary>
        /// Copies both colors into the stored entry with the same ID, then saves them; it returns
        /// false and writes nothing if no entry has that ID. The stored entry keeps its identity,
        /// so callers holding it from GetPinColors see the new colors.
        /// </summary>
        public bool UpdatePinColor(PinColorInfo pinsrc)
        {
            foreach (PinColorInfo pinx in PinColorList)
            {
                if (pinx.ID == pinsrc.ID)
                {
                    pinx.Color1 = pinsrc.Color1;
                    pinx.Color2 = pinsrc.Color2;

                    WriterPinColor(pinx.ID, pinx.Color1, pinx.Color2);
                    return true;
                }
            }
            return false;
        }

        private void WriterPinColor(PinObjStatus ID, System.Windows.Media.Color Color1, System.Windows.Media.Color Color2)
        {
            // Same guard as WriteSettings: when writes are suppressed or the file is missing,
            // nothing is saved.
            if (bSuppressXMLWrite == true)
                return;

            if (System.IO.File.Exists(settings_file) == false)
                return;

            // The element name joins PinColors with the status's integer value, so a status whose
            // value is 3 is stored in PinColors3. ReadPinColor builds the same name, so
            // renumbering the enum loses the stored colors.
            string nodestr = "PinColors" + ((int)ID).ToString();
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(settings_file);

            System.Xml.XmlNode settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings");
            if (settingsNode != null)
            {
                System.Xml.XmlNode PinColorNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/" + nodestr);
                if (PinColorNode == null)
                {
                    PinColorNode = xmlDocument.CreateElement(nodestr);
                    settingsNode.AppendChild(PinColorNode);
                }

                string txt;
                XmlAttribute xmlAttr;

                xmlAttr = xmlDocument.CreateAttribute("color1");
                // ColorConverter writes the color as #AARRGGBB text: the default pin's first
                // color, FromRgb(0xFF, 0xF0, 0x00), becomes #FFFFF000. Appending over an existing
                // color1 or color2 attribute replaces it.
                txt = new System.Windows.Media.ColorConverter().ConvertToString(Color1);
                xmlAttr.Value = txt;
                PinColorNode.Attributes.Append(xmlAttr);

                xmlAttr = xmlDocument.CreateAttribute("color2");
                txt = new System.Windows.Media.ColorConverter().ConvertToString(Color2);
                xmlAttr.Value = txt;
                PinColorNode.Attributes.Append(xmlAttr);

                xmlDocument.Save(settings_file);
            }
        }

        private bool ReadPinColor(XmlDocument doc, System.Xml.XmlNode node, PinColorInfo pin)
        {
            // The node argument is overwritten at once; the pin's own element is looked up from
            // the root by name.
            string nodestr = "PinColors" + ((int)pin.ID).ToString();
            node = doc.DocumentElement.SelectSingleNode("/renleRelSettings/" + nodestr);
            if (node == null)
                return false;

            string clrstr = string.Empty;
            XMLUtility.GetXMLStr(node, "color1", ref clrstr);
            // A missing element returns false. An element whose color text cannot be parsed makes
            // ConvertFromString throw, and nothing in ReadXML catches that exception.
            pin.Color1 = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(clrstr);
            XMLUtility.GetXMLStr(node, "color2", ref clrstr);
            pin.Color2 = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(clrstr);
            return true;
        }

        private bool ReadXoSettings(XmlDocument doc, System.Xml.XmlNode node, string nodestr, XOVERBandParams xo)
        {
            // Fills the given working band in place and returns false only when its element is
            // missing, in which case ReadXML saves the current band instead.
            node = doc.DocumentElement.SelectSingleNode("/renleRelSettings/" + nodestr);
            if (node == null)
                return false;

            string strval = string.Empty;
            XMLUtility.GetXMLStr(node, "Shape", ref strval);
            // The shape codes HP, LP, BP and AP map to the four filter shapes. Any other text,
            // including an empty attribute, leaves the shape unchanged.
            switch (strval)
            {
                case "HP":
                    xo.shape = FilterShape.HighPass;
                    break;
                case "LP":
                    xo.shape = FilterShape.LowPass;
                    break;
                case "BP":
                    xo.shape = FilterShape.BandPass;
                    break;
                case "AP":
                    xo.shape = FilterShape.AllPass;
                    break;
                default:
                    break;
            }
            // Frequencies are handled as whole numbers on both read and write, so a band set to
            // 80.5 Hz is saved as 80 and comes back as 80.0. Slopes are stored as their enum
            // integer values.
            xo.freq1 = XMLUtility.GetXMLInt(node, "Freq1", (int)xo.freq1);
            xo.freq2 = XMLUtility.GetXMLInt(node, "Freq2", (int)xo.freq2);
            xo.slope1 = (FilterSlope)XMLUtility.GetXMLInt(node, "Slope1", (int)xo.slope1);
            xo.slope2 = (FilterSlope)XMLUtility.GetXMLInt(node, "Slope2", (int)xo.slope2);
            return true;
        }

        private void WriterXoSettings(string nodestr, XOVERBandParams xo)
        {
            // Saves one band as the attributes Shape, Freq1, Freq2, Slope1 and Slope2 on its own
            // element under the root, reloading and resaving the whole file. It does nothing when
            // the file is missing or has no renleRelSettings root.
            if (System.IO.File.Exists(settings_file) == false)
                return;

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(settings_file);

            System.Xml.XmlNode settingsNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings");
            if (settingsNode != null)
            {
                System.Xml.XmlNode KindOfNode = xmlDocument.DocumentElement.SelectSingleNode("/renleRelSettings/" + nodestr);
                if (KindOfNode == null)
                {
                    KindOfNode = xmlDocument.CreateElement(nodestr);
                    settingsNode.AppendChild(KindOfNode);
                }
                // The shape is written as the two-letter code that ReadXoSettings parses back.
                XmlAttribute xmlAttr = xmlDocument.CreateAttribute("Shape");

                switch (xo.shape)
                {
                    case FilterShape.HighPass:
                        xmlAttr.Value = "HP";
                        break;
                    case FilterShape.LowPass:
                        xmlAttr.Value = "LP";
                        break;
                    case FilterShape.BandPass:
                        xmlAttr.Value = "BP";
                        break;
                    case FilterShape.AllPass:
                        xmlAttr.Value = "AP";
                        break;
                    default:
                        break;
                }

                KindOfNode.Attributes.Append(xmlAttr);

                xmlAttr = xmlDocument.CreateAttribute("Freq1");
                // The cast to int truncates toward zero, so 5000.9 is written as 5000.
                xmlAttr.Value = ((int)xo.freq1).ToString();
                KindOfNode.Attributes.Append(xmlAttr);

                xmlAttr = xmlDocument.CreateAttribute("Freq2");
                xmlAttr.Value = ((int)xo.freq2).ToString();
                KindOfNode.Attributes.Append(xmlAttr);

                xmlAttr = xmlDocument.CreateAttribute("Slope1");
                xmlAttr.Value = ((int)xo.slope1).ToString();
                KindOfNode.Attributes.Append(xmlAttr);

                xmlAttr = xmlDocument.CreateAttribute("Slope2");
                xmlAttr.Value = ((int)xo.slope2).ToString();
                KindOfNode.Attributes.Append(xmlAttr);

                xmlDocument.Save(settings_file);
            }
        }

        #endregion
    }
}
