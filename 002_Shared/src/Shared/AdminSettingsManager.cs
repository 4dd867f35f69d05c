/*
 * Holds process-wide admin and debug settings read from an admin descriptor XML file, reached
 * through the lazily created Instance. Construction sets defaults, asks DSPWrapper for the mask of
 * USB storage drives, and runs LoadXML. LoadXML looks for NUCore_admin.info on each drive in that
 * mask, then in an Admin folder beside the entry assembly, then in an Admin folder one directory
 * up. ReadXML applies a file only when its key matches, filling flags and combo lists.
 * OnDeviceChange keeps the drive mask current from device-change messages and reloads when needed,
 * while Unload, UnloadManAdmin, LoadManAdmin and ReloadXML toggle the loaded and password states.
 */
using CommonDefLibrary;
using DSPComponent;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml;
using System.IO;

namespace Shared
{
    public sealed class AdminSettingsManager
    {
        /// <summary>
        /// Guards the Instance getter so the null check and construction happen as one step; the
        /// constructor's drive scan and file reads also run while this lock is held.
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// Stays null until the first read of Instance.
        /// </summary>
        private static AdminSettingsManager instance = null;
        private bool bInfiniteSWTimeout;
        private bool bInfiniteDeviceTimeout;
        private string devicelogpath;
        private bool bDisableAsync;
        private bool bShowDebugUI;
        /// <summary>
        /// True after ReadXML accepted a descriptor, or after ReloadXML(true); cleared by Unload
        /// and at the start of every LoadXML.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Set by LoadManAdmin and cleared by UnloadManAdmin; IsManAdminON ORs it with isLoaded.
        /// </summary>
        private bool manpswd_ok;
        private bool bCheckMultiIstance;
        private bool bSaveIdentIR;
        private bool bCheckPercept;
        private bool bModelessCodecUI;
        private bool bModelessWizardPerceptUI;
        private bool bWarningMock;
        private bool bShowDeviceError;
        private bool bSendFingerPrint;
        private bool bMaxFreqwSR;
        private bool bHighRes;
        private bool bChangeOnlyID;
        private bool bManAdmin_fromXML;

        private bool bEnableLog;

        private int attempt_sleep_msg;
        private int keepalive_interval;
        private int man_id;

        /// <summary>
        /// Folder where the last search step looked: the drive root that supplied the file, or one
        /// of the Admin fallback folders, which are stored even when reading there fails.
        /// </summary>
        private string path;
        private DebugDevInfo debug_dev;
        /// <summary>
        /// Bit i stands for drive letter 'A' + i, so a mask of 0x14 means C: and E: are searched.
        /// </summary>
        private uint USBUnitMask;
        /// <summary>
        /// Single bit of the drive the descriptor came from, or 0 when it did not come from a
        /// removable drive; OnDeviceChange tests it against USBUnitMask.
        /// </summary>
        private uint selDriver;

        /// <summary>
        /// Lists backing the admin combo boxes; ReadXML fills them from the descriptor and
        /// GetpComboList or GetLibraryList hands them out.
        /// </summary>
        private List<ComboItem> pcbcore_list;
        private List<ComboItem> boardfamily_list;
        private List<ComboItem> pcbboard_list;
        private List<ComboItem> dsp_list;
        private List<ComboItem> mcu_list;
        private List<ComboItem> flash_list;
        private List<ComboItem> clock_list;
        private List<ComboItem> amplifier_list;
        private List<ComboItem> dac_list;
        private List<ComboItem> adc_list;
        private List<ComboItem> premic_list;
        private List<ComboItem> manufacturer_list;
        private List<ComboItem> auxad_list;
        private List<ComboItem> auxin_list;
        private List<ComboItem> auxout_list;
        private List<ComboItem> bt_list;
        private List<ComboItem> gpio_list;

        /// <summary>
        /// Windows WM_DEVICECHANGE event codes and the volume device type, compared against wParam
        /// and dbch_devicetype in OnDeviceChange.
        /// </summary>
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        const int DBT_DEVTYP_VOLUME = 0x00000002;

        public static AdminSettingsManager Instance
        {
            get
            {
                // The check and the assignment sit under one lock so two threads that both find
                // null cannot build two instances.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new AdminSettingsManager();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Common header of a device broadcast, laid out sequentially to match the native struct;
        /// OnDeviceChange reads it first to learn the device type before reading the larger volume
        /// struct from the same pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_HDR
        {
            internal uint dbch_size;
            internal uint dbch_devicetype;
            internal uint dbch_reserved;
        }

        /// <summary>
        /// Volume broadcast layout; dbcv_unitmask uses the same one-bit-per-drive-letter scheme as
        /// USBUnitMask, so it can be ORed in or masked out directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_VOLUME
        {
            internal uint dbcv_size;
            internal uint dbcv_devicetype;
            internal uint dbcv_reserved;
            internal uint dbcv_unitmask;
            internal UInt16 dbcv_flags; 
        }

        /// <summary>
        /// The lists must exist and the mask must be read before LoadXML runs: the mask decides
        /// which drives are tried, and ReadXML adds items into the lists.
        /// </summary>
        public AdminSettingsManager()
        {
            isLoaded = false;
            bInfiniteSWTimeout = false;
            bInfiniteDeviceTimeout = false;
            devicelogpath = string.Empty;
            // Async is disabled and the multi-instance check, fingerprint sending and logging are
            // on until a descriptor says otherwise.
            bDisableAsync = true;
            bShowDebugUI = false;
            manpswd_ok = false;
            bCheckMultiIstance = true;
            bSaveIdentIR = false;
            bCheckPercept = false;
            bModelessCodecUI = false;
            bModelessWizardPerceptUI = false;
            bWarningMock = false;
            bShowDeviceError = false;
            bSendFingerPrint = true;
            bMaxFreqwSR = false;
            bHighRes = false;
            bChangeOnlyID = false;
            bManAdmin_fromXML = false;

            bEnableLog = true;

            attempt_sleep_msg = 100;
            keepalive_interval = 20;
            man_id = 0;

            path = string.Empty;
            debug_dev = new DebugDevInfo();
            pcbcore_list = new List<ComboItem>();
            boardfamily_list = new List<ComboItem>();
            pcbboard_list = new List<ComboItem>();
            dsp_list = new List<ComboItem>();
            mcu_list = new List<ComboItem>();
            flash_list = new List<ComboItem>();
            clock_list = new List<ComboItem>();
            amplifier_list = new List<ComboItem>();
            dac_list = new List<ComboItem>();
            adc_list = new List<ComboItem>();
            premic_list = new List<ComboItem>();
            manufacturer_list = new List<ComboItem>();
            auxad_list = new List<ComboItem>();
            auxin_list = new List<ComboItem>();
            auxout_list = new List<ComboItem>();
            gpio_list = new List<ComboItem>();
            bt_list = new List<ComboItem>();

            selDriver = 0;
            // Starting mask of USB storage drives; OnDeviceChange updates it later from arrival
            // and removal messages.
            USBUnitMask = DSPWrapper.GetUSBStorageDevices_Wrapper();
            LoadXML();
        }

        public string FolderPath
        {
            get { return path; }
        }

        /// <summary>
        /// Get Infinite Timeout setting from debug flag
        /// </summary>
        public bool InfiniteTimeout
        {
            get{ return bInfiniteSWTimeout; }
        }

        /// <summary>
        /// Get Infinite Device Timeout setting from debug flag
        /// </summary>
        public bool InfiniteDeviceTimeout
        {
            get { return bInfiniteDeviceTimeout; }
        }

        /// <summary>
        /// Get Path for DeviceLog Debug
        /// </summary>
        public string DeviceLogPath
        {
            get { return devicelogpath; }
        }

        /// <summary>
        /// Get Disable Async setting from debug flag
        /// </summary>
        public bool DisableAsync
        {
            get { return bDisableAsync; }
        }

        /// <summary>
        /// Get Show Debug UI setting from debug flag
        /// </summary>
        public bool ShowDebugUI
        {
            get { return bShowDebugUI; }
        }

        /// <summary>
        /// TRUE if the descriptor file has been loaded
        /// </summary>
        public bool IsLoaded
        {
            get { return isLoaded; }
        }

        /// <summary>
        /// TRUE if the "ShowWarningOnDeviceError" flag is ON
        /// </summary>
        public bool ShowDeviceError
        {
            get { return bShowDeviceError; }
        }

        /// <summary>
        /// TRUE if is manadmin
        /// </summary>
        public bool IsManAdminON
        {
            // True when either a descriptor is loaded or a password was accepted through
            // LoadManAdmin.
            get { return (isLoaded || manpswd_ok); }
        }
        /// <summary>
        /// TRUE if log is enabled
        /// </summary>
        public bool IsLogEnable
        {
            get { return bEnableLog; }
        }

        /// <summary>
        /// TRUE if a FPR must be sent to the device
        /// </summary>
        public bool SendFingerPrint
        {
            get { return bSendFingerPrint; }
        }
        /// <summary>
        /// TRUE if UI should set DAC/ADC with higher sample rate in EQ tab
        /// </summary>
        public bool MaxFreqwSR
        {
            get { return bMaxFreqwSR; }
        }
        /// <summary>
        /// TRUE if EQ response must be with higher resolution
        /// </summary>
        public bool HighRes
        {
            get { return bHighRes; }
        } 

        /// <summary>
        /// MAN ID read from the descriptor file
        /// </summary>
        public int ManID
        {
            get { return man_id; }
        }

        /// <summary>
        /// TRUE to change only MAN_ID when modifing the descriptor file manually
        /// </summary>
        public bool ChangeOnlyID
        {
            get { return bChangeOnlyID; }
        }

        /// <summary>
        /// TRUE if is Manufacturer mode
        /// </summary>
        public bool ManAdmin_fromXML
        {
            get { return bManAdmin_fromXML; }
        }

        /// <summary>
        /// TRUE to show a warning when loading a NUCore-2 project
        /// </summary>
        public bool WarningMockVisible
        {
            get { return bWarningMock; }
        }

        /// <summary>
        /// Returns the Debugging info about the Device
        /// </summary>
        public DebugDevInfo DebugInfo
        {
            get { return debug_dev; }
        }

        public bool SaveIdentIR
        {
            get { return bSaveIdentIR; }
        }

        public bool CheckPercept
        {
            get { return bCheckPercept; }
        }

        public bool ModelessCodecUI
        {
            get { return bModelessCodecUI; }
        }

        public bool ModelessWizardPerceptUI
        {
            get { return bModelessWizardPerceptUI; }
        }

        /// <summary>
        /// Get Keep Alive Interval from debug setting
        /// </summary>
        public uint KeepAliveInterval
        {
            // keepalive_interval is stored as an int read from the descriptor and cast here to
            // uint.
            get { return (uint)keepalive_interval; }
        }

        /// <summary>
        /// Force Manadmin: TRUE to load
        /// </summary>
        public void LoadManAdmin(bool bChangeID)
        {
            // With bChangeID the shared Manufacturer's ID is rebuilt from its high word plus
            // MANID.isADMIN; in both cases IsManAdminON becomes true.
            if (bChangeID)
            {
                Manufacturer m = Manufacturer.Instance;
                m.ID = m.ID_HiWord + MANID.isADMIN;
            }
            manpswd_ok = true; //password match
        }

        /// <summary>
        /// Load the XML admin password
        /// </summary>
        private void LoadXML()
        {
            string desc;

            // Reset first so a search that finds nothing leaves IsLoaded false; other fields set
            // by an earlier read are not reset and keep their values.
            isLoaded = false;
            if (USBUnitMask != 0)
            {
                selDriver = 0;
                // Walks all 32 bits in letter order and stops at the first drive whose descriptor
                // ReadXML accepts; a drive with the file but a wrong key is skipped.
                for (int i = 0; i < 32; i++)
                {
                    if (((USBUnitMask >> i) & 1) == 1)
                    {

                        desc = string.Empty;
                        // Builds the drive root from the bit index, e.g. i = 4 gives "E:\".
                        desc = new String((Char)('A' + i), 1) + ":\\";

                        string datafile = desc + "NUCore_admin.info";

                        if (ReadXML(datafile))
                        {
                            path = desc;
                            // Remembers which drive supplied the file, e.g. i = 4 gives 0x10, so
                            // OnDeviceChange can tell when that drive is removed.
                            selDriver = (UInt32)(1 << i);
                            isLoaded = true;
                            break;
                        }
                    }
                }
            }

            if (!isLoaded)
            {
                // First fallback: an Admin subfolder in the entry assembly's directory; path is
                // set before the read, so it names this folder even if no valid file is there.
                desc = Assembly.GetEntryAssembly().Location;
                desc = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(desc), "Admin");
                path = desc;
                // First try
                string input = System.IO.Path.Combine(desc, "NUCore_admin.info");
                isLoaded = ReadXML(input);
            }

            if (!isLoaded)
            {
                desc = Assembly.GetEntryAssembly().Location;
                // Second fallback: an Admin folder beside the assembly's directory; GetParent
                // returns null when that directory is a drive root, hence the check.
                DirectoryInfo parent = System.IO.Directory.GetParent(System.IO.Path.GetDirectoryName(desc));
                if (parent != null && parent.Exists)
                {
                    desc = parent.FullName;
                    desc = System.IO.Path.Combine(desc, "Admin");
                    path = desc;

                    string input = System.IO.Path.Combine(desc, "NUCore_admin.info");
                    isLoaded = ReadXML(input);
                }
            }
        }

        private bool ReadXML(string admin_file)
        {
            // Returns true only when every section from MyKey down to Manufacturer exists;
            // sections read before a missing one still update their fields even though the result
            // is false.
            bool bRetVal=false;
            
            if (File.Exists(admin_file))
            {
                XmlDocument doc_admin = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities referenced by
                // the file.
                doc_admin.XmlResolver = null;
                // A malformed file makes Load throw, and nothing here catches it, so the exception
                // reaches whoever started the load.
                doc_admin.Load(admin_file);

                /* verify if base node exists */
                XmlNode node_base = doc_admin.DocumentElement.SelectSingleNode("/NUCoreAdmin");
                if (node_base != null)
                {
                    /* verify if key for engineers exists */
                    XmlNode node0 = doc_admin.DocumentElement.SelectSingleNode("/NUCoreAdmin/MyKey");
                    if (node0 != null)
                    {
                        // A missing val attribute gives null through ?., which never equals the
                        // key, so the file is rejected.
                        if (node0.Attributes["val"]?.InnerText == CommonDef.XMLADMIN_KEY)
                        {
                            /* read <AdminFlag> */
                            XmlNode node2 = doc_admin.DocumentElement.SelectSingleNode("/NUCoreAdmin/AdminFlag");
                            if (node2 != null)
                            {
                                // Each flag call receives the field's current value as an argument
                                // and compares the result with true to store a plain bool.
                                bCheckMultiIstance = XMLUtility.GetXMLBool(node2, "CheckMultiIstance", bCheckMultiIstance) == true;

                                bSaveIdentIR = XMLUtility.GetXMLBool(node2, "SaveIdentIR", bSaveIdentIR) == true;

                                bCheckPercept = XMLUtility.GetXMLBool(node2, "CheckPercept", bCheckPercept) == true;

                                bSendFingerPrint = XMLUtility.GetXMLBool(node2, "SendFingerPrint", bSendFingerPrint) == true;

                                bEnableLog = XMLUtility.GetXMLBool(node2, "CreateLog", bEnableLog) == true;

                                bModelessCodecUI = XMLUtility.GetXMLBool(node2, "ModelessCodecUI", bModelessCodecUI) == true;

                                bModelessWizardPerceptUI = XMLUtility.GetXMLBool(node2, "ModelessPerceptUI", bModelessWizardPerceptUI) == true;

                                attempt_sleep_msg = XMLUtility.GetXMLInt(node2, "AttemptSleepMsg", attempt_sleep_msg);

                                keepalive_interval = XMLUtility.GetXMLInt(node2, "KeepAliveInterval", keepalive_interval);

                                bMaxFreqwSR = XMLUtility.GetXMLBool(node2, "MaxFreqwSR", bMaxFreqwSR) == true;

                                bHighRes = XMLUtility.GetXMLBool(node2, "HighRes", bHighRes) == true;

                                /* read <DebugFlag> */
                                node2 = doc_admin.DocumentElement.SelectSingleNode("/NUCoreAdmin/DebugFlag");
                                if (node2 != null)
                                {
                                    bInfiniteSWTimeout = XMLUtility.GetXMLBool(node2, "InfiniteTimeout", bInfiniteSWTimeout) == true;

                                    bInfiniteDeviceTimeout = XMLUtility.GetXMLBool(node2, "InfiniteDevTimeout", bInfiniteDeviceTimeout) == true;

                                    bDisableAsync = XMLUtility.GetXMLBool(node2, "DisableAsync", bDisableAsync) == true;

                                    bShowDebugUI = XMLUtility.GetXMLBool(node2, "ShowDebugUI", bShowDebugUI) == true;

                                    // The string is passed by ref, so devicelogpath is updated in
                                    // place.
                                    XMLUtility.GetXMLStr(node2, "DeviceLogPath", ref devicelogpath);

                                    /* read <GraphFlag> */
                                    node2 = doc_admin.DocumentElement.SelectSingleNode("/NUCoreAdmin/GraphFlag");
                                    if (node2 != null)
                                    {
                                        bWarningMock = XMLUtility.GetXMLBool(node2, "ShowWarningMock", bWarningMock) == true;

                                        bShowDeviceError = XMLUtility.GetXMLBool(node2, "ShowWarningOnDeviceError", bShowDeviceError) == true;

                                        /* read <DeviceDebugVar> */
                                        node2 = doc_admin.DocumentElement.SelectSingleNode("/NUCoreAdmin/DeviceDebugVar");
                                        if (node2 != null)
                                        {
                                            debug_dev.bEnable = XMLUtility.GetXMLBool(node2, "Enable", debug_dev.bEnable) == true;
                                            debug_dev.type1 = XMLUtility.GetXMLDebugDevType(node2, "Type1", debug_dev.type1);
                                            debug_dev.type2 = XMLUtility.GetXMLDebugDevType(node2, "Type2", debug_dev.type2);

                                            /* read <Manufacturer> */
                                            node2 = doc_admin.DocumentElement.SelectSingleNode("/NUCoreAdmin/Manufacturer");
                                            if (node2 != null)
                                            {
                                                // Unlike the flags, the ID read passes 0 rather than
                                                // the current man_id.
                                                man_id = XMLUtility.GetXMLInt(node2, "ID", 0);
                                                bChangeOnlyID = XMLUtility.GetXMLBool(node2, "ChangeOnlyID", bChangeOnlyID) == true;
                                                bManAdmin_fromXML = XMLUtility.GetXMLBool(node2, "ManAdmin", bManAdmin_fromXML) == true;

                                                //read combolist
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/PCBCore", pcbcore_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/BoardFamily", boardfamily_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/PCBBoard", pcbboard_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/DSPModel", dsp_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/MCUModel", mcu_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/FlashModel", flash_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/ClockAudio", clock_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/BluetoothModel", bt_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/PinAuxAD", auxad_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/PinAuxIN", auxin_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/PinAuxOUT", auxout_list);
                                                XMLUtility.ReadComboItemList(doc_admin, "/NUCoreAdmin/PinGPIO", gpio_list);
                                                // The manufacturer combo is rebuilt from the
                                                // ManufacturerList singleton, not from the
                                                // descriptor.
                                                LoadManufacturerList();

                                                bRetVal = true;
                                            }

                                        }
                                    }
                                } // end: Debug flag

                            }
                        }
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds the list as "---" with tag 0, then one item per manufacturer with its description
        /// and ID, then "NOT DEF" with tag 0xFFFF. Clearing first keeps repeated reloads from
        /// duplicating items. With no ManufacturerList only "---" remains.
        /// </summary>
        private void LoadManufacturerList()
        {
            manufacturer_list.Clear();
            ComboItem newItem = new ComboItem();
            newItem.label = "---";      // default
            newItem.tag = 0;
            manufacturer_list.Add(newItem);
            ManufacturerList ml = ManufacturerList.Instance;
            if (ml == null)
            {
                return;
            }
            foreach (Manufacturer manuf in ml.list)
            {
                newItem = null;
                newItem = new ComboItem();
                newItem.label = manuf.description;
                newItem.tag = (int) manuf.ID;
                manufacturer_list.Add(newItem);
            }

            newItem = null;
            newItem = new ComboItem();
            newItem.label = "NOT DEF";  // to be used when getting params
            newItem.tag = 0xFFFF; //ushort.MaxValue;
            manufacturer_list.Add(newItem);
        }

        /// <summary>
        /// Maps an AdminCombo value to its backing list; values without a case give null, which the
        /// public callers treat as an empty list.
        /// </summary>
        private List<ComboItem> GetpComboList(AdminCombo combo)
        {
            List<ComboItem> pCombo;

            switch (combo)
            {
                case AdminCombo.PCBCore:
                    pCombo = pcbcore_list;
                    break;
                case AdminCombo.PCBBoard:
                    pCombo = pcbboard_list;
                    break;
                case AdminCombo.DSPModel:
                    pCombo = dsp_list;
                    break;
                case AdminCombo.MCUModel:
                    pCombo = mcu_list;
                    break;
                case AdminCombo.FLASHModel:
                    pCombo = flash_list;
                    break;
                case AdminCombo.Clock:
                    pCombo = clock_list;
                    break;
                case AdminCombo.BTModel:
                    pCombo = bt_list;
                    break;
                case AdminCombo.Amplifier:
                    pCombo = amplifier_list;
                    break;
                case AdminCombo.ADC:
                    pCombo = adc_list;
                    break;
                case AdminCombo.DAC:
                    pCombo = dac_list;
                    break;
                case AdminCombo.PREMIC:
                    pCombo = premic_list;
                    break;
                case AdminCombo.Manufacturer:
                    pCombo = manufacturer_list;
                    break;
                case AdminCombo.AUXAD:
                    pCombo = auxad_list;
                    break;
                case AdminCombo.AUXIN:
                    pCombo = auxin_list;
                    break;
                case AdminCombo.AUXOUT:
                    pCombo = auxout_list;
                    break;
                case AdminCombo.GPIO:
                    pCombo = gpio_list;
                    break;
                case AdminCombo.BoardFamily:
                    pCombo = boardfamily_list;
                    break;
                default:
                    pCombo = null;
                    break;
            }

            return pCombo;
        }

        /// <summary>
        /// Returns 0 both for an unmapped combo and for a mapped list that is still empty.
        /// </summary>
        public int GetComboCount(AdminCombo combo)
        {
            List<ComboItem> pCombo;

            pCombo = GetpComboList(combo);
            if (pCombo == null)
            {
                return 0;
            }

            return pCombo.Count;
        }

        /// <summary>
        /// Reload XML after checking the Admin Dll
        /// </summary>
        public void ReloadXML(bool bUseDefault = false)
        {
            // Marks the settings as loaded without touching disk, so whatever values are currently
            // held stay in effect.
            if (bUseDefault)
            {
                isLoaded = true;
                return;
            }

            LoadXML();
            // bChangeOnlyID holds the value from the latest read that reached the Manufacturer
            // section, so a descriptor with ChangeOnlyID set loads its values but leaves IsLoaded
            // false.
            if (bChangeOnlyID)
            {
                Unload();
            }
        }

        /// <summary>
        /// Unload the XML admin password: force new password request
        /// </summary>
        public void Unload()
        {
            isLoaded = false;
        }

        /// <summary>
        /// Unload the manad password: force new password request
        /// </summary>
        public void UnloadManAdmin()
        {
            manpswd_ok = false;
        }

        /// <summary>
        /// Retrieve a library from list: Ampl, ADC, PreMic, DAC
        /// </summary>
        public List<ComboItem> GetLibraryList(LibElem type)
        {
            List<ComboItem> list;

            switch (type)
            {
                case LibElem.Ampl:
                    list = amplifier_list;
                    break;
                case LibElem.ADC:
                    list = adc_list;
                    break;
                case LibElem.PREMIC:
                    list = premic_list;
                    break;
                case LibElem.DAC:
                    list = dac_list;
                    break;
                default:
                    list = null;
                    break;
            }

            return list;
        }

        /// <summary>
        /// Get a combo item from one of the chips lists
        /// </summary>
        public void GetComboItem(AdminCombo combo, int idx, ref string label, ref int tag)
        {
            List<ComboItem> pCombo;

            pCombo = GetpComboList(combo);
            if (pCombo == null)
            {
                return;
            }

            if (pCombo.Count == 0)
            {
                return;
            }

            if (idx >= pCombo.Count)
            {
                return;
            }


            ComboItem newItem;
            newItem = pCombo[idx];

            label = newItem.label;
            tag = newItem.tag;
        }
        

        /// <summary>
        /// Called when a DEVICECHANGE message is received
        /// </summary>
        public void OnDeviceChange(IntPtr wParam, IntPtr lParam)
        {
            // Saved so the reload step below runs only when the drive set actually changed.
            UInt32 old_mask = USBUnitMask;

            // wParam carries the event code and lParam points to the broadcast header; any other
            // event leaves the mask as it was, so no reload follows.
            switch (wParam.ToInt32())
            {
                case DBT_DEVICEARRIVAL:
                    DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                    if (hdr.dbch_devicetype == DBT_DEVTYP_VOLUME)
                    {
                        DEV_BROADCAST_VOLUME vol = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_VOLUME));
                        // Only flag values 0 and 1 change the mask; volumes reported with any
                        // other flag value are ignored.
                        if (vol.dbcv_flags == 0 || vol.dbcv_flags == 1)
                        {
                            // Arriving drives' bits are added, e.g. 0x04 | 0x10 gives 0x14.
                            USBUnitMask |= vol.dbcv_unitmask;
                        }
                    }
                    break;
                case DBT_DEVICEREMOVECOMPLETE:
                    DEV_BROADCAST_HDR hdr2 = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                    if (hdr2.dbch_devicetype == DBT_DEVTYP_VOLUME)
                    {
                        DEV_BROADCAST_VOLUME vol2 = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_VOLUME));
                        if (vol2.dbcv_flags == 0 || vol2.dbcv_flags == 1)
                        {
                            // Removed drives' bits are cleared, e.g. 0x14 with 0x10 removed gives
                            // 0x04.
                            USBUnitMask &= ~vol2.dbcv_unitmask;
                        }
                    }
                    break;
            }

            /* If the MaskChg has changed, then load the descriptor file, if "selected Driver" not present */
            if (old_mask != USBUnitMask)
            {
                if (selDriver != 0)
                {
                    if ((selDriver & USBUnitMask) == 0)
                    {
                        LoadXML();
                    }
                }else
                {
                    LoadXML();
                }
            }
        }
    }
}
