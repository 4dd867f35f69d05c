using System;
using Shared;

namespace veltaVik
{
    // how a firmware update is done: what it may change, what it checks, what it does after, where it shows progress
    public class UpdateFWFunctionFlagInterface
    {
        public bool bRemoveDevice;
        public bool bReconnect = true;
        public bool bExit_ifChangeFWType;
        public bool bExit_ifReset;
        public bool bRestorOnTarget = true;
        public bool bShowWaitBar = true;
        public bool bShowWarning = true;
        public bool bManualReset;
        public bool bFromAutoInit;
        public bool bOnlyExtractAdminDev;
        public int autoExportImport;
        public UpdateFW_UpgradeRuleEnum bOnlyUpgrade = UpdateFW_UpgradeRuleEnum.NONE;
        public UpdateFW_CheckHWFixEnum CheckHWFix = UpdateFW_CheckHWFixEnum.NoCheck;
        public SOLNEREXModel model_ref = (SOLNEREXModel)(-1);
        public WaitingParamsInterface hWaitBar;
        public UpdateFWManInfo man_info;
    }

    // the state of a firmware update for whoever follows it, and the firmware it left on the device
    public class UpdateFWManInfo
    {
        public OpManagerState Status;
        public FirmwareInfo fwInfo;

        public void SetFWInfo(FirmwareInfo info)
        {
            fwInfo = new FirmwareInfo();
            fwInfo.Copy(info);
        }
    }
}
