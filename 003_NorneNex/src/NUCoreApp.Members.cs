using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using CommonDefLibrary;
using CommonMsg;
using NUCoreCommunication;
using Shared;
using veltaVik.DataManager.StateMachine;

namespace veltaVik
{
    // The members of NUCoreApp that its other slices use and none declares: what it holds, its start and stop,
    // and the way to the devices (every request is a message posted to the communication core; the answers come
    // back through OnCoreEvent).
    public partial class NUCoreApp
    {
        public enum SWLogDialogFrom
        {
            SET_AMPLIFIER_CONFIG = 1
        }

        public LanguageManager lang;
        public LogManager logman;
        public AdminSettingsManager admin;
        public Manufacturer man;
        public MockManager mock;
        public LicenceManager licence;
        public GeneralSWSettingsManager swsettings;
        public ProductManager product_lib;
        public GroupsManager groups;
        public MainWindow MainWin;
        public NetworkAdapterManager netadapter;

        public NUCoreCommClass nucom;
        public List<DeviceParams> devices_list = new List<DeviceParams>();
        public DeviceParams firstnull_params;
        private DeviceParams curr_device;
        public DiscoveryDevParams discovery_params = new DiscoveryDevParams(DiscoveryMode.DISCOVERY_SN, false, 0);
        public List<DeviceInfo> discovery_prelist = new List<DeviceInfo>();
        public NetworkInfoMan network_info = new NetworkInfoMan();
        public KeepAliveParams keepalive_params = new KeepAliveParams();
        public InitConfigParams initconfig_params = new InitConfigParams();
        public ConnectAndThenEnum connect_and_then = ConnectAndThenEnum.Nothing;
        public List<DeviceParams> updfw_list = new List<DeviceParams>();
        public List<DeviceParams> finalized_onclosing_list = new List<DeviceParams>();
        public VersType SWver = new VersType();
        public string fwlib_path;
        public bool ServerON;
        public int CurrLiveMem;
        public int CurrLiveAudio;
        public ApplicationTab CurrTab = ApplicationTab.NONE;
        public bool MixerObjInputIsValid = true;
        private bool bDoingDiscovery;
        private DateTime watchdog_DoingDiscovery = DateTime.MinValue;

        internal StateMachine_ChangeDHCP sm_ChangeDHCP;
        internal StateMachine_CreateLogZipFile sm_CreateLogZipFile;
        internal StateMachine_ResolvesConflicts sm_ResolvesConflicts;

        public NUCoreApp()
        {
            LogManager.IsConsoleApplication = false;
            logman = LogManager.Instance;
            swsettings = GeneralSWSettingsManager.Instance;
            admin = AdminSettingsManager.Instance;
            man = Manufacturer.Instance;
            man.ID = MANID.SOLNEREX;        // this program is the SOLNEREX access tool
            swsettings.CustomizeDefault(man.ID);
            mock = MockManager.Instance;
            lang = LanguageManager.Instance;
            licence = new LicenceManager();
            groups = new GroupsManager(this);
            Version v = typeof(NUCoreApp).Assembly.GetName().Version;
            SWver = new VersType { Major = (uint)v.Major, Minor = (uint)v.Minor, Build = (uint)Math.Max(v.Build, 0), Revision = (uint)RevChange.LATESTSWREVCHANGE };
            fwlib_path = Path.Combine(logman.AppDataFolder, "FWLib");
            firstnull_params = new DeviceParams(this);
            curr_device = firstnull_params;
            sm_ChangeDHCP = new StateMachine_ChangeDHCP(this, 0xE030);
            sm_CreateLogZipFile = new StateMachine_CreateLogZipFile(this, 0xE0FF);
            sm_ResolvesConflicts = new StateMachine_ResolvesConflicts(this, 0xE016);
        }

        public DeviceParams CurrentDevice
        {
            get { return curr_device; }
        }

        public List<GroupParams> GroupsList
        {
            get { return groups.GroupsList; }
        }

        public List<ulong> DiscoveryParams_SNList
        {
            get { return discovery_params.discoveredSN; }
        }

        // the program's revision (the last revision change it knows), compared with the firmware's revision changes
        public int SWRevision
        {
            get { return (int)SWver.Revision; }
        }

        // starts the communication core, joins its events, and finds this PC's network adapter
        public void Start()
        {
            Directory.CreateDirectory(fwlib_path);
            product_lib = new ProductManager(this);
            nucom = new NUCoreCommClass();
            nucom.CoreEvent += OnCoreEvent;
            netadapter = new NetworkAdapterManager(this);
        }

        public void Stop()
        {
            if (nucom == null) return;
            nucom.CoreEvent -= OnCoreEvent;
            nucom.Dispose();
            nucom = null;
        }

        #region requests to the devices

        private static uint CodeRef(byte[] msg)
        {
            if (msg == null || msg.Length == 0) return 0;
            if (msg[0] == DevOpcode.SECONDARY_MSG_SET && msg.Length > 1) return 0xFF00u | msg[1];
            return msg[0];
        }

        // posts a request built by MsgFactory to a device; its reply comes back to the device's state machine sm_opcode
        public bool EnqueueMsg(DeviceParams device, uint sm_opcode, PayloadVerMan ver, byte[] msg, int len_send, int len_rcvd, int devID,
            AsyncModeMan async, int pg = -1, int lv = -1, DevicePauseStreaming pause = DevicePauseStreaming.NONE, uint timeout_ms = CommonDef.TIMEOUT_RESPONSE_CLASSIC_MS)
        {
            if (nucom == null || device == null || msg == null) return false;
            SendMsg snd = new SendMsg();
            snd.href = device.GetHashCode();
            snd.statemachineref = sm_opcode;
            snd.coderef = CodeRef(msg);
            snd.payload_ver = ver;
            snd.lv_curr = lv;
            snd.ch_curr = pg;
            snd.devID = (ulong)devID;
            snd.len_rcvd = len_rcvd;
            snd.async = async;
            snd.pause = pause;
            snd.timeout_ms = timeout_ms;
            snd.msg.len = Math.Min(len_send, msg.Length);
            snd.msg.data = new byte[snd.msg.len];
            Array.Copy(msg, snd.msg.data, snd.msg.len);
            return nucom.Post(new BlockingMessage(GUIEventTypeEnum.Request_SendMsg, snd, new RcvdMsg()));
        }

        // a request to every device of the network (or to one address), answered through the device of href
        public bool EnqueueMulticastMsg(int href, uint sm_opcode, byte[] address, byte[] msg, int len_send, int len_rcvd)
        {
            if (nucom == null || msg == null) return false;
            SendMsg snd = new SendMsg();
            snd.href = href;
            snd.statemachineref = sm_opcode;
            snd.coderef = CodeRef(msg);
            snd.devID = CommonDef.DEV_BROADCAST_ADDRESS;
            snd.len_rcvd = len_rcvd;
            snd.dstIP = address;
            snd.msg.len = Math.Min(len_send, msg.Length);
            snd.msg.data = new byte[snd.msg.len];
            Array.Copy(msg, snd.msg.data, snd.msg.len);
            return nucom.Post(new BlockingMessage(GUIEventTypeEnum.Request_SendMulticastBlockingMsg, snd, new RcvdMsg()));
        }

        // starts the keepalive of a device at the interval of its parameters (null: the device is not polled)
        public bool EnqueueMessageKeepAlive(DeviceParams device, KeepAliveParams param)
        {
            if (nucom == null || device == null) return false;
            int interval = param == null ? 0 : param.interval_ms;
            return nucom.Post(new DeviceCommandMessage(GUIEventTypeEnum.KeepAlive_SetParams, device.GetHashCode(), interval));
        }

        public bool EnqueueDeviceKeepAlivePaused(int href, bool bPause)
        {
            if (nucom == null) return false;
            return nucom.Post(new DeviceCommandMessage(bPause ? GUIEventTypeEnum.KeepAlive_Pause : GUIEventTypeEnum.KeepAlive_Resume, href, 0));
        }

        public bool EnqueueDisconnectDevice(int href)
        {
            if (nucom == null) return false;
            return nucom.Post(new DeviceCommandMessage(GUIEventTypeEnum.Request_DisconnectDevice, href, 0));
        }

        // sends firmware records to a device; the core answers with EV_BOARD_UPDATEFWPARAMS
        public bool EnqueueUpdFWRecords(DeviceParams device, uint sm_opcode, int devID, bool bDSP, int idxFW, bool bAsync, List<FWRecordMan> records)
        {
            if (nucom == null || device == null) return false;
            UpdateFWRecordsMessage m = new UpdateFWRecordsMessage();
            m.href = device.GetHashCode();
            m.statemachineref = sm_opcode;
            m.bDSP = bDSP;
            m.idxFW = idxFW;
            m.bAsync = bAsync;
            m.records = new List<FWRecordMan>(records);
            return nucom.Post(m);
        }

        #endregion

        #region devices

        public DeviceParams GetDeviceFromSN(ulong SN, DeviceGender gender = DeviceGender.NONE)
        {
            foreach (DeviceParams d in devices_list)
                if (d.SN == SN && (gender == DeviceGender.NONE || d.devinfo.Gender == gender))
                    return d;
            return null;
        }

        // the virtual devices (made from files, not found on the network); returns how many
        public int GetVirtualDeviceList(ref List<DeviceParams> list)
        {
            list = devices_list.Where(d => !d.IsReal).ToList();
            return list.Count;
        }

        public DeviceParams GetAdminDevice()
        {
            return devices_list.FirstOrDefault(d => d.IsAdminDevice);
        }

        // devices that share an ID or an address with another
        public bool FindConflictInDevice(DeviceInfo info)
        {
            foreach (DeviceParams d in devices_list)
            {
                if (d.devinfo == info || !d.IsReal) continue;
                if (d.ID == info.ID || d.devinfo.comm_info.Address.SequenceEqual(info.comm_info.Address))
                    return true;
            }
            return false;
        }

        // the conflicts of the devices found are resolved; the machine's end goes on with DiscoveryDevice_UpdateList_Part2
        public bool FindConflicts(bool bDoInitConfig)
        {
            bool bConflict = FindConflicts(null, 0) > 0;
            sm_ResolvesConflicts.Init(bDoInitConfig, new StateMachineReturnState());
            return bConflict;
        }

        public int FindConflicts(DeviceParams device, int mode)
        {
            int n = 0;
            foreach (DeviceParams d in devices_list)
                if ((device == null || d == device) && d.IsReal && FindConflictInDevice(d.devinfo))
                    n++;
            if (n > 0 && mode != 0)
                sm_ResolvesConflicts.Init(null, new StateMachineReturnState());
            return n;
        }

        public void OnNotifyProcEvent(ProcEventMessage e)
        {
            foreach (DeviceParams d in devices_list)
                if (d.GetHashCode() == e.href)
                    d.OnNotifyProcEvent(e);
        }

        // the program keeps no autosave: there is nothing to pause or to mark
        public void PauseAutosave(bool bPause)
        {
        }

        public void SetUnsaved()
        {
        }

        // the address of this PC on the devices' network
        public void SetMyIP(byte[] ip, byte[] submask, byte[] gateway, byte[] mac, bool bStore)
        {
            if (ip != null) Array.Copy(ip, network_info.IP, 4);
            if (submask != null) Array.Copy(submask, network_info.Submask, 4);
            if (gateway != null) Array.Copy(gateway, network_info.Gateway, Math.Min(gateway.Length, 4));
            if (mac != null) Array.Copy(mac, network_info.MAC, Math.Min(mac.Length, 6));
            if (bStore) swsettings.IPAdapter = ip;
        }

        // the block tab at a position of the device's firmware block list (NONE past its end)
        public ApplicationTab GetCurrentFWTAbList_byPos(DeviceParams device, int pos)
        {
            if (device == null || pos < 0 || pos >= device.block_list.Count) return ApplicationTab.NONE;
            return device.block_list[pos].my_tab;
        }

        // the amplifier of matrix entry i is the first one on its output that carries the monitor
        public bool IsFirstChLinked(DeviceParams device, AmpliConfigInfo[] matrix, int i, AmplParams param)
        {
            for (int k = 0; k < i; k++)
                if (matrix[k].pin_out == matrix[i].pin_out && matrix[k].model == matrix[i].model)
                    return false;
            return true;
        }

        public bool IsCurrAmplParamsPresent(DeviceParams device, int pin, AmplParams param)
        {
            if (product_lib == null || pin >= device.devinfo.boardInfo.pin_amplifier.Length) return false;
            LibraryElemInfo a = device.devinfo.boardInfo.pin_amplifier[pin];
            int[] ch_list = null; int n = 0;
            return product_lib.IsParamsPresent(LibElem.AMPLIFIER, a.IDtype, a.mode, a.ch, (int)param, ref ch_list, ref n);
        }

        public ADCChannelParams GetDeviceADCParams(DeviceParams device, int pin, ref int adcnum)
        {
            if (product_lib == null || pin >= device.devinfo.boardInfo.pin_adc.Length) return null;
            LibraryElemInfo e = device.devinfo.boardInfo.pin_adc[pin];
            adcnum = e.IDtype;
            return product_lib.GetElementParams(LibElem.ADC, e.IDtype, e.mode, e.ch) as ADCChannelParams;
        }

        public DACChannelParams GetDeviceDACParams(DeviceParams device, int pin)
        {
            if (product_lib == null || pin >= device.devinfo.boardInfo.pin_dac.Length) return null;
            LibraryElemInfo e = device.devinfo.boardInfo.pin_dac[pin];
            return product_lib.GetElementParams(LibElem.DAC, e.IDtype, e.mode, e.ch) as DACChannelParams;
        }

        public PreMicChannelParams GetDevicePreMicParams(DeviceParams device, int pin)
        {
            if (product_lib == null || pin >= device.devinfo.boardInfo.pin_premic.Length) return null;
            LibraryElemInfo e = device.devinfo.boardInfo.pin_premic[pin];
            return product_lib.GetElementParams(LibElem.PREMIC, e.IDtype, e.mode, e.ch) as PreMicChannelParams;
        }

        // an ADC of the library that still carries its microphone preamplifier (not a PreMic element of its own)
        public bool IsDeprecatedADCwPRE(int adcnum)
        {
            return product_lib != null && product_lib.GetElement(LibElem.PREMIC, adcnum) == null;
        }

        #endregion
    }

    // how often the current device is polled
    public class KeepAliveParams
    {
        public int interval_ms = 1000;
    }

    // the devices still to be read when the configuration starts
    public class InitConfigParams
    {
        public List<ulong> dev_tosync = new List<ulong>();
    }
}
