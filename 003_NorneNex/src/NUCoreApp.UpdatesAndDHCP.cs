/*
 * Starts and finishes firmware updates for a device, and also holds helpers for speaker serial
 * numbers, the DHCP-change state machine, update error texts and server version checks. A plain
 * update goes through StateMachine_UpdateFirmware_Init, which hands the work to the device and
 * turns its error codes into message boxes. A package that holds both firmware and configuration
 * goes through StateMachine_UpdateFirmware_wConfig_Init instead. That method parses the package,
 * writes tmp_updfwconf.dev and tmp_updfwconf.bin under logman.AppDataFolder and, on success,
 * passes them to CurrentDevice's product-test state machine. On failure it ends in the
 * two-argument UpdateFirmware_EndOperations, which deletes those same temp files. Both
 * EndOperations overloads do nothing while the device's product-test state machine is running;
 * otherwise they take the device out of updfw_list and notify MainWin. Server calls go through
 * PostServer, and a text reply of "FALSE" means nothing new is available.
 */
using CommonDefLibrary;
using CommonMsg;
using Microsoft.Win32;
using NUCoreCommunication;
using Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace veltaVik
{
    public partial class NUCoreApp   
    {
        /// <summary>
        /// Returns the ErrorLog produced by the device's own update-init state machine, with one
        /// change: ERRPATH_FILEAFC is reported as ERRPATH_FWFILE. The remaining errors it knows
        /// about are shown to the user as message boxes before returning, and most failures also
        /// close the update in the GUI.
        /// </summary>
        public ErrorLog StateMachine_UpdateFirmware_Init(DeviceParams device, UpdateFWFunctionFlagInterface flag, string filename, System.Windows.Window hWnd = null, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            ErrorLog ret = ErrorLog.ABORTED;

            ret = device.StateMachine_UpdateFirmware_Init(flag, filename, null, 0, 0, null);

            // Gestione file temporaneo bin
            if (ret == ErrorLog.NONE)
            {
                // On success the chosen file is copied to the device's temporary binary name, so
                // later steps read from that fixed path. The copy is skipped when the user already
                // picked that exact path. A failed copy is caught and does not change ret.
                string fw_file = device.GetTmpBinaryFWFileName();
                if (fw_file != filename)
                {
                    try
                    {
                        File.Copy(filename, fw_file, true);
                    }
                    catch { }
                }
            }

            // Gestione MessageBox
            if (ret == ErrorLog.ERRPATH_FILEAFC)
            {
                // No message box is shown for this case. Because ERRPATH_FWFILE is also excluded
                // from the GUI end call below, this error leaves the GUI untouched in this method.
                ret = ErrorLog.ERRPATH_FWFILE;
            }
            else if (ret == ErrorLog.ERRPATH_FILEDFU)
            {
                // The DFU path error passes its own numeric ErrorLog value as the message
                // argument, so the box can show the code next to the localized title.
                int[] _errdfu = { (int)(ret) };
                this.ShowMessageBox(MessageBoxType.Warning, MessageBoxButton.OK, lang.GetMsg(MsgID.TXT_ERRUPD__TITLE004), _errdfu);
            }
            else if (ret == ErrorLog.ERRPATH_FILE)
            {
                this.ShowMessageBox(MessageBoxType.Warning, MessageBoxButton.OK, lang.GetMsg(MsgID.TXT_ERRUPD__TITLE001));
            }
            else if (ret == ErrorLog.ERRPATH_FWNOTVALIDFORLITE)
            {
                this.ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, lang.GetMsg(MsgID.TXT_ERRUPD__TITLE028));
            }
            else if (ret == ErrorLog.ERRPATH_FWNOTVALIDFORPRO)
            {
                this.ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, lang.GetMsg(MsgID.TXT_ERRUPD__TITLE029));
            }

            // The warning flag is cleared after every init attempt, whatever the result, so the
            // next call starts without a pending warning.
            if (flag != null)
                flag.bShowWarning = false;

            // The GUI is told the update ended only for real failures. NONE means the update goes
            // on, and ABORTED and ERRPATH_FWFILE skip the notification.
            if (ret != ErrorLog.NONE && ret != ErrorLog.ABORTED && ret != ErrorLog.ERRPATH_FWFILE)
                this.MainWin.UpdateGUI_onUpdateFirmwareEnd(device, ret);

            return ret;
        }




        /// <summary>
        /// Parses a combined package laid out in this order: a 23-character signature, an int32
        /// admin authorization id, four int32 version parts, an optional int32 required SW
        /// revision, an int32 speaker count followed by that many uint64 serials, an int32 config
        /// length followed by its bytes, and an int32 firmware length followed by its bytes. Each
        /// check that fails sets ret and jumps to exit_label, and the steps after the label route
        /// the result.
        /// </summary>
        public ErrorLog StateMachine_UpdateFirmware_wConfig_Init(DeviceParams device, UpdateFWFunctionFlagInterface flag, string filename, System.Windows.Window hWnd = null, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            // err is set only by the required-software-revision check.
            int err = 0;

            ErrorLog ret = ErrorLog.ABORTED;

            FileStream fs = null;
            BinaryReader br = null;

            string path_fw_tmp = string.Empty;
            string path_conf_tmp = string.Empty;

            // Stays NONE when the package has no configuration block, and in that case the product
            // test receives model NONE.
            SOLNEREXModel model_fw = SOLNEREXModel.NONE;

            // The stream is opened outside the try, so an exception while opening (such as a
            // missing file) reaches the caller and no end operations run.
            fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            if (fs == null)
                return ret;

            br = new BinaryReader(fs);
            if (br != null)
            {
                try
                {
                    // ret is assumed NONE from here on; each failed check below replaces it before
                    // jumping out.
                    ret = ErrorLog.NONE;

                    // Prima vengono controllate le firme
                    int len = ("NOS__FWFILE__wCONFIG___").Length;
                    char[] header = new char[len + 1];
                    // ReadChars decodes with the reader's default UTF-8 encoding. On a file
                    // shorter than the signature it returns fewer characters, so the comparison
                    // fails and the file is rejected as ERRPATH_FILEAFC.
                    header = br.ReadChars(len);
                    if (!header.SequenceEqual(("NOS__FWFILE__wCONFIG___").ToCharArray()))
                    {
                        ret = ErrorLog.ERRPATH_FILEAFC;
                        goto exit_label;
                    }

                    // The admin id is stored before the version in the package layout, so it must
                    // be read first to keep the stream position correct.
                    int n_autorization_admin_id = br.ReadInt32();
                    VersType fw_vers = new VersType();
                    fw_vers.Major = (uint)br.ReadInt32();
                    fw_vers.Minor = (uint)br.ReadInt32();
                    fw_vers.Build = (uint)br.ReadInt32();
                    fw_vers.Revision = (uint)br.ReadInt32();


                    // The package is accepted if the admin module is loaded, or the id equals
                    // man.ID, or man is an admin and the id equals man.ID_HiWord. Any other id is
                    // reported with the same code as a bad signature.
                    if (admin.IsLoaded == true || (n_autorization_admin_id == (long)man.ID || (man.IsIDAdmin == true && n_autorization_admin_id == man.ID_HiWord)))
                    {
                        // OK
                    }
                    else
                    {
                        ret = ErrorLog.ERRPATH_FILEAFC;
                        goto exit_label;
                    }

                    // By default the required software revision is the firmware revision itself.
                    // Packages whose revision is at or above LATESTSWREVCHANGE carry an extra
                    // int32 with the real requirement, and that field must be read here for the
                    // following offsets to line up.
                    int n_version_number_of_sw_required = (int)fw_vers.Revision;
                    if (fw_vers.Revision >= CommonDefLibrary.RevChange.LATESTSWREVCHANGE)
                        n_version_number_of_sw_required = br.ReadInt32();

                    // Example: with a required revision of 120 and SWver.Revision of 115, err
                    // becomes 1 and the package is rejected with ERRPATH_FILE.
                    if (n_version_number_of_sw_required > SWver.Revision)
                        err = 1;

                    if (err != 0)
                    {
                        ret = ErrorLog.ERRPATH_FILE;
                        goto exit_label;
                    }

                    // Lettura e confronto speaker associati all'update
                    int n_speakers_abilitate_update = br.ReadInt32();
                    if (n_speakers_abilitate_update > 0)
                    {
                        List<ulong> spklist = new List<ulong>();
                        for (int i = 0; i < n_speakers_abilitate_update; i++)
                        {
                            ulong tmp = 0;
                            tmp = br.ReadUInt64();
                            spklist.Add(tmp);
                        }

                        if (spklist.Contains(device.SN) == false)
                        {
                            ret = ErrorLog.ERRPATH_UNSUPPORTEDDEVICE;
                            goto exit_label;
                        }
                    }

                    // Lettura Configurazione
                    int n_length_of_device_params = br.ReadInt32();
                    if (n_length_of_device_params > 0)
                    {
                        byte[] tmp = new byte[n_length_of_device_params];
                        // ReadBytes returns fewer bytes if the stream ends early, and that shorter
                        // array is what gets written to disk.
                        tmp = br.ReadBytes(n_length_of_device_params);

                        // Viene scritto il file su disco
                        path_conf_tmp = logman.AppDataFolder + "\\" + "tmp_updfwconf.dev";

                        // FileMode.Create overwrites any temp configuration left from an earlier
                        // run.
                        FileStream fsd = new FileStream(path_conf_tmp, FileMode.Create, FileAccess.Write);
                        if (fsd == null)
                        {
                            ret = ErrorLog.CMDERR_GENERIC;
                            goto exit_label;
                        }
                        BinaryWriter bwd = new BinaryWriter(fsd);
                        if (bwd == null)
                        {
                            ret = ErrorLog.CMDERR_GENERIC;
                            goto exit_label;
                        }
                        try
                        {
                            bwd.Write(tmp);
                        }
                        catch
                        {
                            // A write failure is reported as a file transfer error.
                            ret = ErrorLog.CMDERR_FILETRANSFERERR;
                            goto exit_label;
                        }
                        if (bwd != null)
                            bwd.Close();
                        if (fsd != null)
                            fsd.Close();


                        // The temporary DeviceParams is created with gender NONE and index 0, and
                        // is used only to derive the model from the loaded configuration.
                        DeviceParams dev_tmp = new DeviceParams(this, DeviceGender.NONE, 0);
                        this.LoadDeviceFromFile(path_conf_tmp, 0, dev_tmp);

                        model_fw = dev_tmp.SetSOLNEREXModel();
                        // Se il modello viene carcato da device, si verifica correttezza con quello del file precedentemente caricato
                        if (model_fw != device.solnerex_model)
                        {
                            // The model in the package must match the connected device's model. A
                            // mismatch is shown by the end operations as the model error message.
                            ret = ErrorLog.ERRPATH_DEVICENOTVALID;
                            goto exit_label;
                        }
                    }

                    // Lettura Firmware
                    int n_length_of_fw_binary = (int)br.ReadInt32();
                    if (n_length_of_fw_binary > 0)
                    {
                        byte[] mappa1 = new byte[n_length_of_fw_binary];
                        mappa1 = br.ReadBytes(n_length_of_fw_binary);

                        // This is the same path that the two-argument UpdateFirmware_EndOperations
                        // deletes after a failure.
                        path_fw_tmp = (logman.AppDataFolder + "\\" + "tmp_updfwconf.bin");

                        FileStream fsf = new FileStream(path_fw_tmp, FileMode.Create, FileAccess.Write);
                        if (fsf == null)
                        {
                            ret = ErrorLog.CMDERR_GENERIC;
                            goto exit_label;
                        }
                        BinaryWriter bwf = new BinaryWriter(fsf);
                        if (bwf == null)
                        {
                            ret = ErrorLog.CMDERR_GENERIC;
                            goto exit_label;
                        }
                        try
                        {
                            bwf.Write(mappa1);
                        }
                        catch
                        {
                            ret = ErrorLog.CMDERR_FILETRANSFERERR;
                            goto exit_label;
                        }
                        if (bwf != null)
                            bwf.Close();
                        if (fsf != null)
                            fsf.Close();

                    }

                }
                catch (Exception exc)
                {
                    // Any exception during parsing, such as an EndOfStreamException from a
                    // truncated package, becomes a file transfer error, and its text goes to the
                    // debug log.
                    ret = ErrorLog.CMDERR_FILETRANSFERERR;
                    logman.OutDebugString(exc.Message);
                }
            }
        // Reached both by the gotos and by normal flow. The reader is closed before its underlying
        // stream.
        exit_label:
            if (br != null)
                br.Close();
            if (fs != null)
                fs.Close();

            // On success the update continues as an OnlineFirmwareUpdate product test on
            // CurrentDevice, using the temp paths and the model. Any other result goes to the
            // two-argument end operations, which show the message and remove the temp files.
            if (ret == ErrorLog.NONE)
            {
                ManProdTest_FileInfo file_info = new ManProdTest_FileInfo();
                file_info.model = model_fw;
                file_info.path_fw = path_fw_tmp;
                file_info.path_conf = path_conf_tmp;

                CurrentDevice.StateMachine_ManProductTest_Init(ManTestType.OnlineFirmwareUpdate, file_info, device.waitbar, MainWin);
            }
            else
                this.UpdateFirmware_EndOperations(device, ret);

            return (ret);
        }





        /// <summary>
        /// Finishes an update for the device. On success with bRestorOnTarget set, it can report
        /// the new firmware to the main database, remove the device, refresh the device list and
        /// tell the user to reset. On failure other than ABORTED, it sends the wizard-exit command
        /// and shows an error unless the board-swap wizard is visible. Unlike the two-argument
        /// overload, it deletes no temp files and creates the log zip only when bUpdateDB is set.
        /// </summary>
        public void UpdateFirmware_EndOperations(DeviceParams dev, ErrorLog ret, UpdateFWFunctionFlagInterface flag, bool bHasMicro, bool bUpdateDB)
        {
            // While a product test is running, that state machine owns the device, so even the
            // removal from updfw_list is skipped.
            if (dev.StateMachine_ManProductTest_IsOn() == true) 
                return;

            // Rimozione dal elenco dispositivi in fase di aggiornamento
            this.updfw_list.Remove(dev);

            MainWin.UpdateGUI_onUpdateFirmwareEnd(dev, ret);

            if (ret == ErrorLog.NONE)
            {
                // flag is dereferenced on the success path, so it must not be null when ret is
                // NONE.
                if (flag.bRestorOnTarget == true)
                {
                    if (bUpdateDB == true)
                    {
                        bool exist = CheckServerConnection(DatabaseEnum.MAIN);
                        if (exist == true)
                        {
                            // update number serial
                            string strSN = String.Empty;
                            string strErr = String.Empty;
                            byte[] byteArr = null;
                            // CreateSNString fills strSN with the serial as text; that text is
                            // what the server message sends.
                            Utility.CreateSNString(dev.SN, ref strSN, true);

                            string fw_acronyms = String.Empty;

                            // The payload holds the serial string, then 9 or 10 chosen by
                            // IsManAdminON, then an empty acronym string.
                            object[] o = new object[3];
                            o[0] = strSN;
                            o[1] = admin.IsManAdminON == true ? 9 : 10;
                            o[2] = fw_acronyms;

                            ServerMsgType opcode = ServerMsgType.Speaker_UpdateFWVersion;

                            // The outcome of this post is not inspected, and the external database
                            // info update runs regardless.
                            this.PostServer(null, exist, opcode, o, ref strErr, ref byteArr);

                            UpdateFWInfo_onExtDataBase(null,dev);
                        }
                    }

                    if (flag.bRemoveDevice == true)
                    {
                        // The trailing bool array passes false and flag.bFromAutoInit along with
                        // the remove-device opcode.
                        this.DSPSendCommand(0, false, (ushort)NUCoreMes.NUCoreMes_Opcode.NO__REMOVE__DEVICE, 0, 1, 0, new bool[] { false, flag.bFromAutoInit }, dev);
                        MainWin.UpdateMainGUI(true);
                    }

                    // bCond stays true when the board-swap wizard is visible, because no
                    // parameters are sent then. Otherwise it is true only when SendNewParams
                    // reports that it sent nothing.
                    bool bCond = true;
                    if (MainWin.WizardBoardSwapUI_IsVisible == false)
                        bCond = MainWin.SendNewParams(true) == false;
                    if (bCond == true)
                    {
                        // se non ho inviato nessun comando (quindi DeviceInfoChanged non viene triggerato) faccio io l'update
                        MainWin.UpdateDeviceList();
                        if (flag.bShowWaitBar == true)
                        {
                            string text = lang.GetMsg(MsgID.TXT_UPDFW_UPDATEENDRESET);
                            // During auto-init no box is shown and reconnection is turned off.
                            // Otherwise, dismissing the box with anything but OK turns
                            // reconnection off.
                            if (flag.bFromAutoInit == true)
                                flag.bReconnect = false;
                            else
                            {
                                if (MainWin.WizardBoardSwapUI_IsVisible == false)
                                {
                                    MessageBoxResult res = ShowMessageBox(MessageBoxType.Information, MessageBoxButton.OK, text);
                                    if (res != MessageBoxResult.OK)
                                        flag.bReconnect = false;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // ABORTED ends silently: no wizard-exit command is sent and no message is shown.
                if (ret != ErrorLog.ABORTED)
                {
                    this.DSPSendCommand(0, true, (ushort)NUCoreMes.NUCoreMes_Opcode.NO__WIZARD__FW__EXTIT, 0, 0, 0, null, dev);
                    if (MainWin.WizardBoardSwapUI_IsVisible == false)
                    {
                        if (ret == ErrorLog.UPD_FILE_NOT_COMPATIBLE)
                        {
                            this.ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, lang.GetMsg(MsgID.TXT_ERRUPD__TITLE004));
                        }
                        else if (ret == ErrorLog.CMDERR_FILEUNEXPECTEDEOF || ret == ErrorLog.CMDERR_FILETRANSFERTIMEOUT)
                        {
                            this.ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, lang.GetMsg(MsgID.TXT_UPDFW_TRANSFERERROR));
                        }
                        else
                        {
                            // The code is formatted as at least four uppercase hex digits; for
                            // example, an ErrorLog value of 42 appears as "Code [0x002A]".
                            string mes = lang.GetMsg(MsgID.TXT_UPDFW_GENERICERROR) + "\nCode [0x" + ((int)ret).ToString("X4") + "]";
                            this.ShowMessageBox(MessageBoxType.Warning, MessageBoxButton.OK, mes);
                        }
                    }
                }
            }


            // The log zip is created only when the database update was requested.
            if (bUpdateDB == true)
                this.CreateLogZipFile(DateTime.Now, true, dev.SN);

        }


        /// <summary>
        /// Finishes an update started from a firmware-with-configuration package. Success needs
        /// nothing beyond the GUI notification. ERRPATH_UNSUPPORTEDDEVICE and
        /// ERRPATH_DEVICENOTVALID show their own messages without sending the wizard-exit command,
        /// and other failures except ABORTED are handled as in the five-argument overload. Unless
        /// the product test is running, it always deletes both temp files and creates the log zip.
        /// </summary>
        public void UpdateFirmware_EndOperations(DeviceParams dev, ErrorLog ret)
        {
            if (dev.StateMachine_ManProductTest_IsOn() == true)
                return;
            
            // Rimozione dal elenco dispositivi in fase di aggiornamento
            this.updfw_list.Remove(dev);

            MainWin.UpdateGUI_onUpdateFirmwareEnd(dev, ret);
            
            if (ret == ErrorLog.NONE)
            {
            }
            else
            {
                if (ret == ErrorLog.ERRPATH_UNSUPPORTEDDEVICE)
                {
                    ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, lang.GetMsg(MsgID.TXT_UPFFWCFG__ERROR_CONFSNWARNING));
                }
                else if (ret == ErrorLog.ERRPATH_DEVICENOTVALID)
                {
                    ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, lang.GetMsg(MsgID.TXT_UPFFWCFG__ERROR_CONFMODELERROR));
                }
                else if (ret != ErrorLog.ABORTED)
                {
                    this.DSPSendCommand(0, true, (ushort)NUCoreMes.NUCoreMes_Opcode.NO__WIZARD__FW__EXTIT, 0, 0, 0, null, dev);

                    if (ret == ErrorLog.UPD_FILE_NOT_COMPATIBLE)
                    {
                        ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, lang.GetMsg(MsgID.TXT_ERRUPD__TITLE004));
                    }
                    else if (ret == ErrorLog.CMDERR_FILEUNEXPECTEDEOF || ret == ErrorLog.CMDERR_FILETRANSFERTIMEOUT)
                    {
                        ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, lang.GetMsg(MsgID.TXT_UPDFW_TRANSFERERROR));
                    }
                    else
                    {
                        string mes = lang.GetMsg(MsgID.TXT_UPDFW_GENERICERROR) + "\nCode [0x" + ((int)ret).ToString("X4") + "]";
                        ShowMessageBox(MessageBoxType.Warning, MessageBoxButton.OK, mes);
                    }
                }
            }

            // These file names match the ones written by StateMachine_UpdateFirmware_wConfig_Init.
            // Missing files are skipped and delete errors are ignored, so cleanup never stops the
            // method.
            string fw_file = logman.AppDataFolder + "\\" + "tmp_updfwconf.bin";
            try
            {
                if (File.Exists(fw_file))
                    File.Delete(fw_file);
            }
            catch { }


            // Rimozione file temporaneo dev
            fw_file = logman.AppDataFolder + "\\" + "tmp_updfwconf.dev";
            try
            {
                if (File.Exists(fw_file))
                    File.Delete(fw_file);
            }
            catch { }

            this.CreateLogZipFile(DateTime.Now, true, dev.SN);
        }






        // --------------------------------------
        // --------------------------------------
        // --------------------------------------
        // OPERAZIONI
        // --------------------------------------
        // --------------------------------------
        //

        public bool IsSpeakerSNinRange(SOLNEREXModel model, string speakerSN)
        {
            // The range limits stay 0 when the model has no entry below, and a 0/0 pair is treated
            // as no restriction. The serial number also stays 0 when the string has no dash, which
            // puts it in the below-200000 table and below every lower limit there.
            int snLowRange = 0;
            int snHiRange = 0;
            int intSerNo = 0;

            // A model of NONE means there is nothing to check, so any serial is accepted.
            if (model == SOLNEREXModel.NONE) return true;

            // Only the text after the first dash is parsed, and text after any later dash is
            // ignored. For example, "07-103000" gives 103000, while "07-abc" fails to parse and
            // returns false.
            string[] words = speakerSN.Split('-');
            if (words.Length > 1)
            {
                bool b = int.TryParse(words[1], out intSerNo);
                if (b == false)
                    return false;
            }

            // Serials below 200000 use the first table and the rest use the second. Example: A_PRO
            // with 103000 falls in 101767..104758 and passes, and A_PRO with 210000 falls in
            // 205001..299999 and also passes.
            if (intSerNo < 200000)
            {

                if (model == SOLNEREXModel.A_AN)
                {
                    snLowRange = 101361; snHiRange = 102171;
                }

                else if (model == SOLNEREXModel.A_PRO)
                {
                    snLowRange = 101767; snHiRange = 104758;
                }

                else if (model == SOLNEREXModel.A_THEATER)
                {
                    snLowRange = 100682; snHiRange = 102903;
                }

                else if (model == SOLNEREXModel.A_PRECISION)
                {
                    snLowRange = 100133; snHiRange = 100567;
                }
            }
            else
            {
                if (model == SOLNEREXModel.A_AN)
                {
                    snLowRange = 202001; snHiRange = 299999;
                }

                else if (model == SOLNEREXModel.A_PRO)
                {
                    snLowRange = 205001; snHiRange = 299999;
                }

                else if (model == SOLNEREXModel.A_THEATER)
                {
                    snLowRange = 203001; snHiRange = 299999;
                }

                else if (model == SOLNEREXModel.A_PRECISION)
                {
                    snLowRange = 200301; snHiRange = 299999;
                }

            }

            // Models missing from both tables, such as N5 and N12, leave both limits at 0 and are
            // accepted.
            if (snLowRange == 0 && snHiRange == 0)
                return true;

            // Both limits are inclusive, so a serial equal to snLowRange or snHiRange passes.
            if (intSerNo < snLowRange) return false;
            if (intSerNo > snHiRange) return false;

            return true;
        }


        /// <summary>
        /// Maps the text before the first dash of a serial string to a model; for example,
        /// "07-103000" gives A_PRO and "B12-..." gives N12. Split always returns at least one
        /// element, so an unknown prefix, or a string without a dash that matches none of the
        /// codes, returns NONE.
        /// </summary>
        public SOLNEREXModel GetModelFromSpeakerSN(string sn_string)
        {
            var m = SOLNEREXModel.NONE;

            String[] ssplit = sn_string.Split('-');

            if (ssplit.Length > 0)
            {
                if (ssplit[0] == "05")
                {
                    m = SOLNEREXModel.A_AN;
                }
                else if (ssplit[0] == "07")
                {
                    m = SOLNEREXModel.A_PRO;
                }
                else if (ssplit[0] == "20")
                {
                    m = SOLNEREXModel.A_THEATER;
                }
                else if (ssplit[0] == "30")
                {
                    m = SOLNEREXModel.A_PRECISION;
                }
                else if (ssplit[0] == "B08")
                {
                    m = SOLNEREXModel.N5;
                }
                else if (ssplit[0] == "B12")
                {
                    m = SOLNEREXModel.N12;
                }
            }

            return m;
        }




        /// <summary>
        /// Received bytes reach the DHCP-change state machine only while it is processing;
        /// otherwise they are dropped.
        /// </summary>
        public void StateMachine_ChangeDHCP_RcvdMessage(byte[] rcvd, int len)
        {
            if (this.sm_ChangeDHCP.bProcess) this.sm_ChangeDHCP.GoToNextStep(rcvd, len);
        }

        /// <summary>
        /// The device's wait bar is stopped even when no DHCP change is running. Otherwise the
        /// state machine moves to its next state and is processed with 2 when the connection
        /// succeeded and 1 when it did not.
        /// </summary>
        public void StateMachine_ChangeDHCP_ConnectedDevice(DeviceParams dev, bool bRet)
        {
            dev.waitbar.StopWaitBar();
            if (!this.sm_ChangeDHCP.bProcess) return;
            this.sm_ChangeDHCP.state++;
            this.sm_ChangeDHCP.Process(null, bRet == true ? 2 : 1);
        }


        /// <summary>
        /// Leaves msg unchanged for none. Any other error replaces msg with the generic
        /// update-error header, and the listed cases then add a newline and a specific localized
        /// reason. An error value not handled by the switch gets the header alone.
        /// </summary>
        public void CreateErrorUpdFWString(ErrorUpdateFW err, ref string msg)
        {
            if (err == ErrorUpdateFW.none)
                return;

            msg = lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR001);
            
            switch(err)
            {
                    case ErrorUpdateFW.cert_expired:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR002);
                        break;
                    case ErrorUpdateFW.cons_checksumfile:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR003);
                        break;
                    case ErrorUpdateFW.cons_preinstalliteration:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR004);
                        break;
                    case ErrorUpdateFW.cons_updatefilename:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR005);
                        break;
                    case ErrorUpdateFW.cons_updatestructure:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR006);
                        break;
                    case ErrorUpdateFW.cons_validayT60:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR007);
                        break;
                    case ErrorUpdateFW.cons_validity:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR008);
                        break;    
                    case ErrorUpdateFW.htmlfile_params_different:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR009);
                        break;
                    case ErrorUpdateFW.htmlfile_unexpectederrior:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR010);
                        break;
                    case ErrorUpdateFW.install_generic:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR011);
                        break;
                    case ErrorUpdateFW.install_newcertificterror:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR012);
                        break;
                    case ErrorUpdateFW.install_target:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR013);
                        break;
                    case ErrorUpdateFW.loadcert_download:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR014);
                        break;
                    case ErrorUpdateFW.loadcert_parse:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR015);
                        break;
                    case ErrorUpdateFW.loadupd_download_filenotaccessible:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR016);
                        break;
                    case ErrorUpdateFW.loadupd_filenotexist:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR017);
                        break;
                    case ErrorUpdateFW.loadupd_internaldelete:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR018);
                        break;
                    case ErrorUpdateFW.loadupd_internalinit:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR019);
                        break;
                    case ErrorUpdateFW.upddata_read_header:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR020);
                        break;
                    case ErrorUpdateFW.upddata_read_maccpuappl:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR021);
                        break;
                    case ErrorUpdateFW.upddata_read_macdsp:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR022);
                        break;
                    case ErrorUpdateFW.upddata_read_macsigmaval:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR023);
                        break;
                    case ErrorUpdateFW.upddata_read_sigmaval:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR024);
                        break;
                    case ErrorUpdateFW.upddata_read_sigmavallite:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR025);
                        break;
                    case ErrorUpdateFW.upddata_read_targetconf:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR026);
                        break;
                    case ErrorUpdateFW.upddata_read_targetrequest:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR027);
                        break;
                    case ErrorUpdateFW.upddata_read_updatefilename:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR028);
                        break;
                    case ErrorUpdateFW.upddata_read_updateiteration:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR029);
                        break;
                    case ErrorUpdateFW.upddata_read_updatepathfw:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR030);
                        break;
                    case ErrorUpdateFW.upddata_read_updfileheader:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR031);
                        break;
                    case ErrorUpdateFW.upddata_read_validitydata:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR032);
                        break;
                    case ErrorUpdateFW.upddata_read_verspc:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR033);
                        break;
                    case ErrorUpdateFW.update_different:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UP1FWCFG__ERROR006);
                        break;
                    case ErrorUpdateFW.update_different_not_permitted:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UP1FWCFG__ERROR027);
                        break;
                    case ErrorUpdateFW.update_different_sameconfig:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UP1FWCFG__ERROR010);
                        break;
                    case ErrorUpdateFW.update_folder_orphan:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR035);
                        break;
                    case ErrorUpdateFW.update_samefw_wconfig:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR036);
                        break;
                    case ErrorUpdateFW.updatefilempty:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR037);
                        break;
                    case ErrorUpdateFW.upprocerror_lite:
                        msg = msg + "\n" + lang.GetMsg(MsgID.TXT_UPDLITFW__ERROR044);
                        break;
            }

        }




        /// <summary>
        /// Asks the server whether newer software exists, using the admin or user opcode according
        /// to IsManAdminON. A reply other than "FALSE" is taken as the suggested file name. If the
        /// user agrees, a second post fills byteArr with the package, and the user picks where to
        /// save it. Nothing is shown when the first post fails.
        /// </summary>
        public void CheckNewSWVersion()
        {
            string strErr = String.Empty;
            byte[] byteArr = null;
            ServerOpcode opcode = admin.IsManAdminON ? ServerOpcode.CheckNewSW_ADMIN : ServerOpcode.CheckNewSW_USER;
            ServerOpcode opcode1 = admin.IsManAdminON ? ServerOpcode.GetLastSW_ADMIN : ServerOpcode.GetLastSW_USER;

            if (this.PostServer(opcode, null, ref strErr, ref byteArr) == ErrorLog.NONE)
            {
                if (strErr == "FALSE")
                {
                }
                else
                {
                    string fileName = strErr;
                    MessageBoxResult res = ShowMessageBox(MessageBoxType.Information, MessageBoxButton.YesNo, lang.GetMsg(MsgID.TXT_ERRUPD__TITLE013));
                    if (res == MessageBoxResult.Yes)
                    {
                        MainWin.SetWaitCursor();
                        ErrorLog ret = this.PostServer(opcode1, null, ref strErr, ref byteArr);
                        MainWin.RestoreCursor();
                        if (ret == ErrorLog.NONE)
                        {
                            SaveFileDialog dialog = new SaveFileDialog();
                            dialog.Filter = "Zip File (*.zip)|*.zip";
                            dialog.FileName = fileName;
                            bool? result = dialog.ShowDialog();
                            if (result.HasValue && result.Value)
                            {
                                string fileName1 = dialog.FileName;
                                // The saved name is forced to end in .zip. For example,
                                // "setup.exe" becomes "setup.zip", and because the comparison is
                                // case-sensitive, "pkg.ZIP" becomes "pkg.zip".
                                if (Path.GetExtension(fileName1) != ".zip")
                                {
                                    fileName1 = Path.Combine(Path.GetDirectoryName(fileName1), Path.GetFileNameWithoutExtension(fileName1));
                                    fileName1 += ".zip";
                                }
                                // FileMode.Create overwrites an existing file with the same name.
                                FileStream fs = new FileStream(fileName1, FileMode.Create);
                                BinaryWriter bw = new BinaryWriter(fs);
                                bw.Write(byteArr);

                                bw.Close();
                                fs.Close();
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// The request carries 2 for NUCLEUS_PMU devices and 1 for others, plus the device's
        /// current firmware version. With bCheck, the GUI is told true (newer found), false (none
        /// found) or null (server error, which also stops the method). With bDownload, only the
        /// type value is posted, and the bytes are saved to CurrFWPath if that path is set.
        /// </summary>
        public void CheckNewFWVersion(DeviceParams dev,
            bool bCheck,
            bool bDownload
            )
        {
            string strErr = String.Empty;
            byte[] byteArr = null;
            
            object[] o = new object[2];
            o[0] = dev.FWType == FWType.NUCLEUS_PMU ? 2 : 1;
            Version _ver = new Version((int)dev.devinfo.fwInfo.version.Major, (int)dev.devinfo.fwInfo.version.Minor, (int)dev.devinfo.fwInfo.version.Build, (int)dev.devinfo.fwInfo.version.Revision);
            o[1] = _ver;

            if (bCheck == true)
            {
                // CurrFWPath is cleared first, so a "FALSE" reply leaves it empty, and a download
                // in the same call is then fetched but not saved.
                dev.CurrFWPath = String.Empty;
                if (this.PostServer(ServerOpcode.CheckNewFW, o, ref strErr, ref byteArr) == ErrorLog.NONE)
                {
                    if (strErr == "FALSE")
                    {
                        // nessun aggiornamento trovato
                        MainWin.UpdateGUI_onCheckNewFW(dev, false);
                    }
                    else
                    {
                        // The server reply is a file name, and it is placed under fwlib_path to
                        // give the local save location.
                        string FWPath = System.IO.Path.Combine(fwlib_path, strErr);

                        dev.CurrFWPath = FWPath;

                        MainWin.UpdateGUI_onCheckNewFW(dev, true);
                    }
                }
                else
                {
                    // errore nel recupero del firmware
                    MainWin.UpdateGUI_onCheckNewFW(dev, null);
                    return;
                }
            }

            if (bDownload == true)
            {
                MainWin.SetWaitCursor();
                ErrorLog ret = this.PostServer(ServerOpcode.GetLastFW, o[0], ref strErr, ref byteArr);
                MainWin.RestoreCursor();
                if (ret == ErrorLog.NONE)
                {
                    // salvo la il firmware
                    if (dev.CurrFWPath != null && dev.CurrFWPath != String.Empty)
                    {
                        FileStream fs = new FileStream(dev.CurrFWPath, FileMode.Create);
                        BinaryWriter bw = new BinaryWriter(fs);
                        bw.Write(byteArr);

                        bw.Close();
                        fs.Close();
                    }
                }
            }
        }





        /// <summary>
        /// Sets ServerON from whether a Test post to the server returns NONE.
        /// </summary>
        public void CheckServerConnection()
        {
            string strErr = String.Empty;
            byte[] byteArr = null;
            if (this.PostServer(ServerOpcode.Test, null, ref strErr, ref byteArr) == ErrorLog.NONE) ServerON = true; else ServerON = false;
        }



        /// <summary>
        /// Accepts a server certificate only when SSL validation reported no policy errors at all.
        /// Its signature matches the standard remote certificate validation callback.
        /// </summary>
        private bool ValidateCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

    }
}
