/*
 * Uploads the device's configuration file to a server under its serial number, after syncing from
 * device to PC. CheckConf asks the server first, and the sync and upload run only when that
 * request returns ERROR_SERVER_UPLOAD_DEV_ERROR. Any other answer, or no server connection, ends
 * the run at once with success. A device in rescue mode ends immediately, and a factory device
 * skips the upload. End stops the wait bar and reports the result to the main window.
 */
using CommonDefLibrary;
using Microsoft.Win32;
using Shared;
using System;
using System.IO;
using System.Security.Policy;
using System.Windows;
using System.Windows.Threading;

namespace veltaVik.DataManager.StateMachine
{
    class StateMachine_SyncAndUpload : StateMachineManager
    {
        enum SyncAndUpload
        {
            CheckConf = 0,
            Sync,
            Upload,
            EndSuccess,
            NumState
        }

        public StateMachine_SyncAndUpload(NUCoreApp obj, DeviceParams dev, UInt32 _opcode)
            : base(obj, dev, _opcode)
        {
        }

        public ErrorLog Init(System.Windows.Window hWnd, StateMachineReturnState _state)
        {
            ErrorLog err = 0;

            this.Init(8000);
            ref_hWnd = hWnd;
            device.waitbar.StartWaitBar();
            // Rescue mode ends before any state runs, still reporting no error.
            if (device.IsInRescueMode)
                End(ErrorLog.ERROR_NONE);
            else
                Process();
            return err;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {  
            switch ((SyncAndUpload)state)
            {
                case SyncAndUpload.CheckConf:
                    {
                        // Stays true, and so ends the run without upload, unless the server is
                        // reachable and returns that specific error for the request.
                        bool bReqSync = true;

                        string snstring = String.Empty;
                        string response_str = string.Empty;
                        byte[] response_buf = null;

                        Utility.CreateSNString(device.SN, ref snstring);
                        bool server_connected = nucore.CheckServerConnection(DatabaseEnum.UPLOAD_DEVICE_FILE, ref_hWnd);
                        if (server_connected)
                        {
                            ErrorLog err_srv = nucore.PostServer(ref_hWnd, server_connected, ServerMsgType.REQ_UPLOAD_CONF_DEVICE, new object[] { snstring }, ref response_str, ref response_buf);
                            if (err_srv == ErrorLog.ERROR_SERVER_UPLOAD_DEV_ERROR)
                            {
                                bReqSync = false;
                            }
                        }

                        if (bReqSync)
                        {
                            state = (int)SyncAndUpload.EndSuccess;
                            Process();
                        }
                        else
                            GoToNextStep();
                    }
                    break;

                case SyncAndUpload.Sync:
                    // Resumes this machine at Upload once the device-to-PC sync finishes.
                    device.StateMachine_SyncDevPC_Init(SyncDevPCMode.DEV_TO_PC, nucore.CurrLiveMem, nucore.CurrLiveMem, false, true, true, false, opcode, (int)SyncAndUpload.Upload, null);
                    break;

                case SyncAndUpload.Upload:
                    if (!device.IsInFactory())
                    {
                        string snstring = String.Empty;
                        Utility.CreateSNString(device.SN, ref snstring);

                        // The file is written under a temporary export name only for the upload,
                        // and it is removed right after whether or not the upload succeeded.
                        string target_devfile = device.GetTmpExportFileName();

                        nucore.SaveDeviceInFile(target_devfile, device.ID);
                        ErrorLog err_up = nucore.UploadFileServer(ref_hWnd, ServerMsgType.UPLOAD_DEVICE_FILE, target_devfile, snstring);
                        
                        // Delete tmp file after uploading
                        try
                        {
                            System.IO.File.Delete(target_devfile);
                        }
                        catch (Exception)
                        {
                        }
                        if (err_up != ErrorLog.TOPAS_NoError)      // the end reports the upload's result
                        {
                            End(err_up);
                            // The break keeps GoToNextStep from running after End has been called
                            // with the upload error.
                            break;
                        }
                    }
                    GoToNextStep();
                    break;

                case SyncAndUpload.EndSuccess:
                    End(ErrorLog.ERROR_NONE);
                    break;
            }
        }

        /// <summary>
        /// Same steps as the SyncAndExport end: stop the wait bar, tell the main window, then
        /// base.End; always returns 0.
        /// </summary>
        public override ErrorLog End(ErrorLog err)
        {
            device.waitbar.StopWaitBar();
            nucore.MainWin.UpdateUI_onDevSyncAndExportEnds(err);
            base.End(err);
            return 0;
        }
    }
}
