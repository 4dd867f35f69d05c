/*
 * Collects firmware logs and statistics from the connected devices into a temporary folder, then
 * builds a log zip file from them. Init prepares the folder and starts the machine. Process walks
 * nucore.devices_list with idx_i: it starts a log export on each device that qualifies, and when
 * that state is processed again it writes a statistics XML and moves on. End runs after the last
 * device, or at once for an empty list, and creates the zip for log_date with the serial number of
 * the current device.
 */
using CommonDefLibrary;
using Shared;
using System;
using System.IO;

namespace veltaVik.DataManager.StateMachine
{
    public class StateMachine_CreateLogZipFile : StateMachineManager
    {
        /// <summary>
        /// The values are also used as raw state numbers: 1 restarts GetDeviceLog for the next
        /// device and 3 jumps straight to EndSuccess.
        /// </summary>
        private enum CreateLogZipFileState
        {
            DeviceListLoop_Init,
            GetDeviceLog,
            ReturnDeviceLog,
            EndSuccess,
            NumState
        }

        /// <summary>
        /// Index into nucore.devices_list of the device being handled, shared between GetDeviceLog
        /// and ReturnDeviceLog.
        /// </summary>
        private int idx_i;

        /// <summary>
        /// Set only when an export was started for the current device, so ReturnDeviceLog writes a
        /// statistics XML just for those devices.
        /// </summary>
        private bool bDevLogCreated;

        private DateTime log_date;

        private DevStatisticsInfo stat_info;

        /// <summary>
        /// Serial number of the device flagged current, handed to CreateLogZipFile; it stays 0 if
        /// no handled device is current.
        /// </summary>
        private ulong snref;

        public StateMachine_CreateLogZipFile(NUCoreApp obj, uint _opcode) : base(obj, null, _opcode)
        {
        }

        public new ErrorLog Init(DateTime _log_date, StateMachineReturnState _state)
        {
            Init(128000u);
            retstate = _state;
            idx_i = 0;
            snref = 0uL;
            bDevLogCreated = false;
            log_date = _log_date;
            try
            {
                // The temp folder is created, or emptied without deleting the folder itself, so
                // files from an earlier run don't end up in this zip; a failure is only logged and
                // Init goes on.
                if (!Directory.Exists(nucore.logman.TmpLogPath))
                {
                    Directory.CreateDirectory(nucore.logman.TmpLogPath);
                }
                else
                {
                    Utility.EmptyFolder(nucore.logman.TmpLogPath, bDelete: false);
                }
            }
            catch (Exception ex)
            {
                nucore.logman.OutDebugString(ex.Message);
            }
            Process();
            return ErrorLog.NO_ERROR;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((CreateLogZipFileState)state)
            {
                case CreateLogZipFileState.DeviceListLoop_Init:
                    idx_i = 0;
                    if (nucore.devices_list.Count > 0)
                    {
                        GoToNextStep();
                    }
                    else
                    {
                        // With no devices the machine jumps straight to EndSuccess, so the zip is
                        // still built.
                        state = 3;
                        Process();
                    }
                    break;
                case CreateLogZipFileState.GetDeviceLog:
                    {
                        DeviceParams deviceParams = nucore.devices_list[idx_i];
                        bDevLogCreated = false;
                        bool bCreateLog;
                        // Real devices, standby devices, and rescue-mode devices whose firmware is
                        // at least the LOGonBOOTLOADER revision always get a log; any other device
                        // gets one only when it is incompatible with Inconsistent set to
                        // INCOMPATIBLE.
                        if (!deviceParams.IsReal && !deviceParams.IsInStandBy && (!deviceParams.IsInRescueMode || deviceParams.FWRevision < CommonDef.GetFWRevChange(RevChange.LOGonBOOTLOADER)))
                        {
                            bCreateLog = deviceParams.IsIncompatible && deviceParams.Inconsistent == InconsistentState.INCOMPATIBLE;
                        }
                        else
                        {
                            bCreateLog = true;
                        }
                        if (bCreateLog)
                        {
                            bDevLogCreated = true;
                            if (deviceParams.IsCurrent)
                            {
                                snref = deviceParams.SN;
                            }
                            string serverMsgArg_DSPName = string.Empty;
                            Utility.CreateSNString(deviceParams.SN, ref serverMsgArg_DSPName, bServerFormat: false);
                            stat_info = new DevStatisticsInfo();
                            // The name has the form fwlog_<SN>_[yyyy_MM_dd_HH_mm_ss].log, built
                            // from log_date, so every device in one run shares the same timestamp.
                            string str = "fwlog_" + serverMsgArg_DSPName + "_[" + log_date.ToString("yyyy_MM_dd_HH_mm_ss") + "].log";
                            str = Path.Combine(nucore.logman.TmpLogPath, str);
                            // stat_info is handed to this export and read again in
                            // ReturnDeviceLog; the state is not advanced here, so the machine
                            // waits until Process is called again.
                            nucore.devices_list[idx_i].StateMachine_ExportLog_Init(str, -1, -1, stat_info, ref_hWnd, 57599u, 2);
                        }
                        else
                        {
                            GoToNextStep();
                        }
                        break;
                    }
                case CreateLogZipFileState.ReturnDeviceLog:
                    if (bDevLogCreated)
                    {
                        DeviceParams deviceParams2 = nucore.devices_list[idx_i];
                        string serverMsgArg_DSPName2 = string.Empty;
                        Utility.CreateSNString(deviceParams2.SN, ref serverMsgArg_DSPName2, bServerFormat: false);
                        // The statistics file name puts the timestamp first:
                        // yyyy_MM_dd_HH_mm_ss_<SN>.xml.
                        string text = log_date.ToString("yyyy_MM_dd_HH_mm_ss") + "_" + serverMsgArg_DSPName2 + ".xml";
                        text = Path.Combine(nucore.logman.TmpLogPath, text);
                        nucore.CreateDeviceStatisticsLog(deviceParams2, text, log_date, stat_info);
                    }
                    // The wait bar is stopped for every device, whether or not a log was made.
                    nucore.devices_list[idx_i].waitbar.StopWaitBar();
                    idx_i++;
                    // Example: with three devices idx_i goes 0, 1, 2; after the third it is 3,
                    // equal to Count, so the machine moves on to EndSuccess.
                    if (idx_i < nucore.devices_list.Count)
                    {
                        state = 1;
                        Process();
                    }
                    else
                    {
                        GoToNextStep();
                    }
                    break;
                case CreateLogZipFileState.EndSuccess:
                    End(ErrorLog.NO_ERROR);
                    break;
            }
        }

        /// <summary>
        /// Builds the zip after the base teardown for any err value and reports NO_ERROR; the zip
        /// is not marked as an automatic log.
        /// </summary>
        public override ErrorLog End(ErrorLog err)
        {
            base.End(err);
            nucore.CreateLogZipFile(log_date, bAutoLog: false, snref);
            return ErrorLog.NO_ERROR;
        }
    }
}
