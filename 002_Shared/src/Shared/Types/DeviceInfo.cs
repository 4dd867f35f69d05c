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

        // the logo shown for the device follows its manufacturer
        public void SetDeviceLogo()
        {
            Logo = (boardInfo.manufacturer_id & 0xFF00) == MANID.TALROTOR ? LogoIconState.Talrotor : LogoIconState.None;
        }
    }

    // how the device is reached on the network
    public class DeviceCommInfo
    {
        public byte[] Address = new byte[(int)Connection.TCP_IP_DIMADD];
        public byte[] subnetmask = new byte[(int)Connection.TCP_IP_DIMADD];
        public byte[] gateway = new byte[(int)Connection.TCP_IP_DIMADD];
        public byte[] macaddress = new byte[6];
        public bool bUseDHCP;
        public UIntPtr handle;
    }

    // the device's password and the locks of its functions at each level
    public class DeviceSecurityInfo
    {
        public char[] Password = new char[6];
        public LockStruct lock_functions_pswdlvl = new LockStruct();
        public LockStruct lock_functions_manlvl = new LockStruct();
        public LockStruct lock_functions_advlvl = new LockStruct();
    }
}
