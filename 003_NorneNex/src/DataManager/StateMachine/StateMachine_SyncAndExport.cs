/*
 * Saves the device's configuration to a file, first syncing from device to PC when the device is
 * online. In an admin session it also copies the file into the firmware library under the
 * serial-number name. The wait bar runs from Init until End, which reports the result to the main
 * window before the base end handling.
 */
using CommonDefLibrary;
using Shared;
using System;
using System.IO;
using System.Windows;

namespace veltaVik.DataManager.StateMachine
{
    class StateMachine_SyncAndExport : StateMachineManager
    {
        enum SyncAndExport
        {
            Sync = 0,
            Export,
            EndSuccess,
            NumState
        }

        /// <summary>
        /// Target path, read in Export.
        /// </summary>
        public string filename;

        public StateMachine_SyncAndExport(NUCoreApp obj, DeviceParams dev, UInt32 _opcode)
            : base(obj, dev, _opcode)
        {
        }

        public ErrorLog Init(string _filename, StateMachineReturnState _state)
        {
            ErrorLog err = 0;

            filename = _filename;

            this.Init(6000);
            retstate = _state;
            device.waitbar.StartWaitBar();
            Process();
            return err;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((SyncAndExport)state)
            {
                case SyncAndExport.Sync:
                    // An offline device is exported from the PC copy without syncing.
                    bool bNoSync = true;
                    if (device.IsOnline)
                    {
                        bNoSync = false;
                    }

                    if (!bNoSync)
                        device.StateMachine_SyncDevPC_Init(SyncDevPCMode.DEV_TO_PC, nucore.CurrLiveMem, nucore.CurrLiveMem, false, true, true, false, opcode, (int)SyncAndExport.Export, null);
                    else
                    {
                        GoToNextStep();
                    }
                   break;

                case SyncAndExport.Export:
                    if (device.IsReal)
                    {
                        // Nothing is saved for a device that is not real, yet the run still ends
                        // with success.
                        nucore.SaveDeviceInFile(filename, device.ID);
                        if (nucore.admin.IsManAdminON)
                        {
                            string snstring = String.Empty;
                            Utility.CreateSNString(device.SN, ref snstring);

                            // The copy is named from the serial string with a .dev extension; an
                            // existing copy is overwritten, and any copy failure is ignored, so it
                            // never changes the result.
                            string fw_file = System.IO.Path.Combine(nucore.fwlib_path, snstring + ".dev");
                            try
                            {
                                File.Copy(filename, fw_file, true);
                            }
                            catch
                            {
                            }
                        }
                    }
                    GoToNextStep();
				    break;

                case SyncAndExport.EndSuccess:
                    End( ErrorLog.ERROR_NONE );
                    break;
            }
        }

        public override CommonDefLibrary.ErrorLog End(CommonDefLibrary.ErrorLog err)
        {
            device.waitbar.StopWaitBar();
            // The main window is told the result before base.End runs.
            nucore.MainWin.UpdateUI_onDevSyncAndExportEnds(err);
            base.End(err);
            return 0;
        }
    }
}
