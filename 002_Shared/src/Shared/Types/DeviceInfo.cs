/*
 * Gathers what is held for one device: its identity, board and firmware details, network settings,
 * security, live state flags, audio settings, and the info of its presets and live memories.
 * DeviceCommInfo copies another instance into its own arrays. SetDeviceLogo chooses the logo from
 * the high byte of the manufacturer ID.
 */
using System;
using CommonDefLibrary;

namespace Shared
{
    // what the program knows of a device: its name and ID, board, firmware, network, security and state
    public class DeviceInfo
    {
        public string Name = string.Empty;
        public int ID;
        public BoardInfo boardInfo = new BoardInfo();
        public FirmwareInfo fwInfo = new FirmwareInfo();
        public DeviceCommInfo comm_info = new DeviceCommInfo();
        public DeviceSecurityInfo security = new DeviceSecurityInfo();
        public RealTimeInfoMan state = new RealTimeInfoMan();
        public LogoIconState Logo;
        public DeviceGender Gender;
        public InconsistentState Inconsistent;
        public DeviceStateIcon StateIcon;
        public AsyncFlagMan async = new AsyncFlagMan();
        public AudioDataSettings audio_settings = new AudioDataSettings();
        public DaughterBoardInfo daughterInfo = new DaughterBoardInfo();
        /// <summary>
        /// preset_info and live_info start as empty arrays, not null, so loops over them do nothing
        /// until they are replaced.
        /// </summary>
        public PresetInfo[] preset_info = new PresetInfo[0];
        public LiveInfo[] live_info = new LiveInfo[0];
        public ulong[] lic_array = new ulong[13];
        public float master_gain;
        public bool IsSync;
        public bool bFinalized;
        public bool bBoardInfoDone;
        public bool bWaitFirstSync;
        public bool bFirstChangeLive;
        public bool IsExtConnected;
        public bool EditingIP_Event;
        public double PositionLeft;
        public double PositionTop;
        public ReconnectionFlag rcxn_flag = new ReconnectionFlag();

        // the logo shown for the device follows its manufacturer
        public void SetDeviceLogo()
        {
            // Only the high byte takes part: a manufacturer_id of 0x1234 masks to 0x1200, and that
            // must equal the MANID constant for the logo to be set; any other value gives
            // LogoIconState.None.
            Logo = (boardInfo.manufacturer_id & 0xFF00) == MANID.TALROTOR ? LogoIconState.Talrotor : LogoIconState.None;
        }
    }

    // how the device is reached on the network
    public class DeviceCommInfo
    {
        /// <summary>
        /// The three IP-style arrays have Connection.TCP_IP_DIMADD bytes each, and the MAC address
        /// has 6.
        /// </summary>
        public byte[] Address = new byte[(int)Connection.TCP_IP_DIMADD];
        public byte[] subnetmask = new byte[(int)Connection.TCP_IP_DIMADD];
        public byte[] gateway = new byte[(int)Connection.TCP_IP_DIMADD];
        public byte[] macaddress = new byte[6];
        public bool bUseDHCP;
        public UIntPtr handle;
        public int port = CommonDef.DEFAULT_DEVPORT_COMM;
        public CommunicationMode Mode;

        public void CopyFrom(DeviceCommInfo src)
        {
            // Clone gives this instance its own arrays, so changing an address byte here leaves
            // src untouched.
            Address = (byte[])src.Address.Clone();
            subnetmask = (byte[])src.subnetmask.Clone();
            gateway = (byte[])src.gateway.Clone();
            macaddress = (byte[])src.macaddress.Clone();
            bUseDHCP = src.bUseDHCP;
            // The handle is copied as a plain value, so both instances then hold the same handle.
            handle = src.handle;
            port = src.port;
            Mode = src.Mode;
        }
    }

    // whether the last reconnection of the device failed
    public class ReconnectionFlag
    {
        public bool bLastReconnectionFailed;
    }

    // the device's password and the locks of its functions at each level
    public class DeviceSecurityInfo
    {
        public char[] Password = new char[6];
        public int LCDpswd = -1;
        public bool IsLocked;
        /// <summary>
        /// One LockStruct for each security level, each a separate instance made with the device
        /// info.
        /// </summary>
        public LockStruct lock_functions_pswdlvl = new LockStruct();
        public LockStruct lock_functions_manlvl = new LockStruct();
        public LockStruct lock_functions_advlvl = new LockStruct();
    }
}
