/*
 * Prepares a device for a firmware update by first securing a copy of its configuration, then
 * hands the update over to nucore. The Sync state decides whether the device's flash must be
 * copied to the PC. Export writes the configuration to the device's temporary export file, or
 * fetches it from the audio processing server. SetOPFlag marks a real device's name with a
 * trailing '*'. UpdateFW starts the separate firmware update machine with the caller's return
 * state, and if that start fails, ResetOPFlag sends the name back without the marker. The public
 * fields keep Init's arguments until UpdateFW uses them.
 */
using CommonDefLibrary;
using Shared;
using System;
using System.IO;
using System.Windows;

namespace veltaVik.DataManager.StateMachine
{
    internal class StateMachine_UpdateFirmware_wExport : StateMachineManager
    {
        /// <summary>
        /// Order matters: Sync may set state to 3 and jump straight to UpdateFW, skipping Export
        /// and SetOPFlag.
        /// </summary>
        private enum UpdateFirmware_wExport
        {
            Sync,
            Export,
            SetOPFlag,
            UpdateFW,
            ResetOPFlag,
            EndSuccess,
            NumState
        }

        public string filename;

        public UpdateFWFunctionFlagInterface flag;

        public Window hWnd;

        /// <summary>
        /// Not stored in retstate; its opcode, state and device are handed to the firmware update
        /// machine in UpdateFW.
        /// </summary>
        public StateMachineReturnState updfw_retstate;

        public StateMachine_UpdateFirmware_wExport(NUCoreApp obj, DeviceParams dev, uint _opcode) : base(obj, dev, _opcode)
        {
        }

        public new ErrorLog Init(UpdateFWFunctionFlagInterface _flag, string _filename, Window _hWnd, StateMachineReturnState _state)
        {
            updfw_retstate = _state;
            filename = _filename;
            flag = _flag;
            hWnd = _hWnd;
            // The wait bar started here is stopped in UpdateFW, or in End on an error.
            Init(12000u);
            device.waitbar.StartWaitBar();
            Process();
            return ErrorLog.NO_ERROR;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((UpdateFirmware_wExport)state)
            {
                case UpdateFirmware_wExport.Sync:
                    {
                        // flag asks for a flash-to-PC sync and flag2 for the Export step; clearing
                        // both skips straight to UpdateFW.
                        bool flag = true;
                        bool flag2 = true;
                        // No FIR on the device, a device that isn't real, or a real offline device
                        // whose temp export file already exists all skip both steps; an online
                        // device skips only the sync; only a real offline device without that file
                        // gets synced.
                        if (!device.new_params.bFIR_onDevice)
                        {
                            flag = false;
                            flag2 = false;
                        }
                        else if (device.IsOnline)
                        {
                            flag = false;
                            flag2 = true;
                        }
                        else if (!device.IsReal)
                        {
                            flag = false;
                            flag2 = false;
                        }
                        else
                        {
                            string tmpExportFileName = device.GetTmpExportFileName();
                            if (File.Exists(tmpExportFileName))
                            {
                                flag = false;
                                flag2 = false;
                            }
                        }
                        if (flag)
                        {
                            // The sync runs in the device's own state machine under this opcode;
                            // this machine does not advance here.
                            device.StateMachine_SyncDevPC_Init(SyncDevPCMode.FROM_FLASH_TO_PC, nucore.CurrLiveMem, nucore.CurrLiveMem, false, true, true, false, opcode, 1);
                        }
                        else if (flag2)
                        {
                            GoToNextStep();
                        }
                        else
                        {
                            state = 3;
                            Process();
                        }
                        break;
                    }
                case UpdateFirmware_wExport.Export:
                    {
                        bool flag3 = true;
                        // A device that isn't real passes Export untouched, with flag3 still true.
                        if (device.IsReal)
                        {
                            string tmpExportFileName2 = device.GetTmpExportFileName();
                            // If saving the device to the temp file fails, the configuration is
                            // fetched from the server instead: first its URL, then the file
                            // itself, whose bytes in retMsgObj are written to the same temp path.
                            if (!nucore.SaveDeviceInFile(tmpExportFileName2, device.ID))
                            {
                                flag3 = false;
                                bool flag4 = nucore.CheckServerConnection(DatabaseEnum.AUDIOPROCESSING, ref_hWnd);
                                if (flag4)
                                {
                                    string serverMsgArg_DSPName = string.Empty;
                                    Utility.CreateSNString(device.SN, ref serverMsgArg_DSPName, bServerFormat: true);
                                    string retMsgId = string.Empty;
                                    byte[] retMsgObj = null;
                                    object[] msgArgObjs = new object[1]
                                    {
                                        serverMsgArg_DSPName
                                    };
                                    ErrorLog errorLog = nucore.PostServer(ref_hWnd, flag4, ServerMsgType.GetDSPConfigFileUrl, msgArgObjs, ref retMsgId, ref retMsgObj);
                                    if (errorLog == ErrorLog.NO_ERROR)
                                    {
                                        errorLog = nucore.PostServer(ref_hWnd, flag4, ServerMsgType.GetFileFromURL, msgArgObjs, ref retMsgId, ref retMsgObj);
                                        if (errorLog == ErrorLog.NO_ERROR)
                                        {
                                            FileStream fileStream = null;
                                            BinaryWriter binaryWriter = null;
                                            try
                                            {
                                                fileStream = new FileStream(tmpExportFileName2, FileMode.Create, FileAccess.Write);
                                                if (fileStream != null)
                                                {
                                                    binaryWriter = new BinaryWriter(fileStream);
                                                    if (binaryWriter != null)
                                                    {
                                                        binaryWriter.Write(retMsgObj);
                                                        // flag3 becomes true only once the bytes were
                                                        // written; any earlier failure on the server path
                                                        // leaves it false.
                                                        flag3 = true;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                nucore.logman.OutDebugString(ex.Message);
                                            }
                                            // Writer and stream are closed in a separate try, so a
                                            // close error is logged without changing flag3.
                                            try
                                            {
                                                if (binaryWriter != null)
                                                {
                                                    binaryWriter.Close();
                                                }
                                                if (fileStream != null)
                                                {
                                                    fileStream.Close();
                                                }
                                            }
                                            catch (Exception ex2)
                                            {
                                                nucore.logman.OutDebugString(ex2.Message);
                                            }
                                        }
                                    }
                                }
                                // Both the local save and the server fallback failed: the user is
                                // told, and the machine ends with DSPFW_EXPORT, which End passes
                                // to the main window.
                                if (!flag3)
                                {
                                    nucore.ShowMessageBox(MessageBoxType.ERROR, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.MESBOX_CANNOTWRITEFILECONFIG));
                                    End(ErrorLog.DSPFW_EXPORT);
                                }
                            }
                        }
                        if (flag3)
                        {
                            GoToNextStep();
                        }
                        break;
                    }
                case UpdateFirmware_wExport.SetOPFlag:
                    if (device.IsReal)
                    {
                        string text = device.devinfo.Name;
                        // Stars at both ends are trimmed first so the marker is never doubled.
                        text = text.Trim('*');
                        // Example: a name such as Amp, shorter than DSPNAME_MAXLEN, becomes Amp*;
                        // a name already DSPNAME_MAXLEN long instead has its character at index
                        // DSPNAME_MAXLEN - 1 replaced by '*'.
                        if (text.Length < CommonDef.DSPNAME_MAXLEN)
                        {
                            text += "*";
                        }
                        else
                        {
                            char[] array = text.ToCharArray();
                            array[CommonDef.DSPNAME_MAXLEN - 1] = '*';
                            text = new string(array);
                        }
                        device.devinfo.Name = text;
                        byte[] pkgbuf = null;
                        int pkglen = 0;
                        int paylen_max = 0;
                        MsgFactory.Create_SendBoardIDName(device.Protocol, device.SN, device.ID, device.devinfo.Name.ToCharArray(), ref pkgbuf, ref pkglen, ref paylen_max);
                        // The marked name is sent to the device; the machine waits for the reply
                        // rather than advancing here.
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.ZERO, pkgbuf, pkglen, paylen_max, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.NO, 5000u);
                    }
                    else
                    {
                        GoToNextStep();
                    }
                    break;
                case UpdateFirmware_wExport.UpdateFW:
                    {
                        ErrorLog errorLog2 = ErrorLog.NO_ERROR;
                        // The firmware update machine is started next, so this machine's wait bar
                        // is stopped first.
                        device.waitbar.StopWaitBar();
                        flag.autoExportImport = 2;
                        errorLog2 = nucore.StateMachine_UpdateFirmware_Init(device, flag, filename, hWnd, updfw_retstate.opcode, updfw_retstate.state, updfw_retstate.dev);
                        // DSPFW_START_EQ_FEEDBACK counts as success here: this machine ends with
                        // NO_ERROR and the '*' stays in the name.
                        if (errorLog2 == ErrorLog.NO_ERROR || errorLog2 == ErrorLog.DSPFW_START_EQ_FEEDBACK)
                        {
                            End(ErrorLog.NO_ERROR);
                        }
                        else
                        {
                            // Any other result moves on to ResetOPFlag so the marker is taken off
                            // again.
                            GoToNextStep();
                        }
                        break;
                    }
                case UpdateFirmware_wExport.ResetOPFlag:
                    {
                        byte[] pkgbuf2 = null;
                        int pkglen2 = 0;
                        int paylen_max2 = 0;
                        // Trim removes the marker from both ends; unlike SetOPFlag, this step
                        // sends the name without checking IsReal.
                        device.devinfo.Name = device.devinfo.Name.Trim('*');
                        MsgFactory.Create_SendBoardIDName(device.Protocol, device.SN, device.ID, device.devinfo.Name.ToCharArray(), ref pkgbuf2, ref pkglen2, ref paylen_max2);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.ZERO, pkgbuf2, pkglen2, paylen_max2, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.NO, 5000u);
                        break;
                    }
                case UpdateFirmware_wExport.EndSuccess:
                    End(ErrorLog.NO_ERROR);
                    break;
            }
        }

        public override ErrorLog End(ErrorLog err)
        {
            // Error values other than zero and DSPFW_START_EQ_FEEDBACK stop the wait bar and
            // report the failed update to the main window before the base teardown.
            if (err != 0 && err != ErrorLog.DSPFW_START_EQ_FEEDBACK)
            {
                device.waitbar.StopWaitBar();
                nucore.MainWin.UpdateGUI_onUpdateFirmwareEnd(device, err);
            }
            base.End(err);
            return ErrorLog.NO_ERROR;
        }
    }
}
