using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO.Compression;
using System.IO;
using System.Xml;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Shared;
using CommonDefLibrary;
using CommonMsg;
using NUCoreCommunication;
using System.Windows;

using veltaVik.DataManager.StateMachine;
using System.Windows.Threading;

namespace veltaVik
{
    public partial class NUCoreApp
    {
        #region ----------------------------------SERVER----------------------------------
        /// <summary>
        /// Returns TOPAS_NoError only when the reply has HTTP status 200, a non-empty body and no
        /// "Problems" text, and, for Test and log uploads, a body of exactly "TRUE"; every other
        /// path returns TOPAS_InternalServerError. The shape of indata depends on the opcode: an
        /// object[] of an int and a Version for CheckNewFW, a boxed int for GetLastFW, and a file
        /// path string for the two log uploads. outstr receives the reply text, and outvect
        /// receives the body only for GetLast opcodes.
        /// </summary>
        public ErrorLog PostServer(ServerOpcode msgtype, object indata, ref string outstr, ref byte[] outvect)
        {
            // _app is used only to fetch the localized warning text shown when the server is not
            // reachable.
            App _app = Application.Current as App;
            // Starts out as the failure code. Every early return hands it back unchanged, and only
            // the switch at the end can turn it into success.
            ErrorLog res = ErrorLog.TOPAS_InternalServerError;
            string parameters = string.Empty;
            // For any opcode other than Test, a false ServerON triggers a reconnect attempt first,
            // so the offline test below sees the refreshed flag.
            if (msgtype != ServerOpcode.Test && !ServerON)
                CheckServerConnection();

            // The numeric value of the enum, not its name, is sent as opt, so renumbering
            // ServerOpcode changes what the server receives.
            string script_string = "/script/heddupdater.php?opt=" + ((int)msgtype).ToString();
            // bevalida decides whether an offline server blocks the request. Only Test clears it,
            // so a Test request is sent even while ServerON is false.
            bool bevalida = true;

            switch (msgtype)
            {
                case ServerOpcode.Test:                    
                    bevalida = false;
                    break;
                case ServerOpcode.CheckNewSW:
                case ServerOpcode.CheckNewSW_ADMIN:
                case ServerOpcode.CheckNewSW_USER:
                case ServerOpcode.CheckNewSW_forDistributor:
                    // All four CheckNewSW variants report the application's own version, which the
                    // server compares with its latest release.
                    script_string += "&current_version=" + Utility.GetVersionString(SWver, 0);
                    break;
                case ServerOpcode.CheckNewFW:
                    // CheckNewFW needs indata to be a two-element object array, with the firmware
                    // type as a boxed int at index 0 and the Version at index 1. Any other shape
                    // throws here, before any cursor change or network call.
                    object[] pars = indata as object[];
                    int fw_type = (int)pars[0];
                    Version FW_ver = pars[1] as Version;
                    script_string += "&current_version=" + Utility.GetVersionString(FW_ver, 0);
                    script_string += "&type=" + fw_type;
                    break;
                // GetLast opcodes add nothing beyond opt. Their reply is read as binary further
                // down.
                case ServerOpcode.GetLastSW:
                case ServerOpcode.GetLastSW_ADMIN:
                case ServerOpcode.GetLastSW_USER:
                case ServerOpcode.GetLastSW_forDistributor:
                    break;
                case ServerOpcode.GetLastFW:
                    // GetLastFW takes the firmware type directly as a boxed int, not wrapped in an
                    // array.
                    int fw_type_ = (int)indata;
                    script_string += "&type=" + fw_type_;
                    break;
                case ServerOpcode.SendZipLog:
                case ServerOpcode.SendXmlpLog:
                    // Log uploads replace the whole path rather than appending to it. The script
                    // is addressed at the root instead of under /script/, and the request goes to
                    // LogServer instead of UpdateServer. Only the file name, without its
                    // directory, is sent as logname.
                    script_string = "/heddupdater.php?opt=" + ((int)msgtype).ToString();
                    script_string += "&logname=" + System.IO.Path.GetFileName(indata as string);
                    break;
            }
            // When offline, a non-Test request shows the localized internet warning and returns
            // the failure code before the cursor is touched or any request is made.
            if (bevalida && !ServerON)
            {
                    if (!ServerON)
                        ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, _app.nucore.lang.GetMsg(MsgID.MID_WARN_CHECKING_INTERNET),
                        null, false, null);
                return res;
            }
            // The wait cursor is shown while the request runs and is restored once it completes.
            if (MainWin != null)
                MainWin.SetWaitCursor();

            string serverresp = string.Empty;
            HttpStatusCode currstatusCode = HttpStatusCode.ExpectationFailed;
            // Log uploads go through WebClient as a file POST. All other opcodes use a WebRequest
            // GET with an explicit timeout.
            if (msgtype == ServerOpcode.SendZipLog || msgtype == ServerOpcode.SendXmlpLog)
            {
                    
                try
                {
                    // WebClient.UploadFile exposes no status code, so the status is preset to OK
                    // and success is judged only from the body. If the upload throws, serverresp
                    // stays empty and the empty-reply check below returns the failure code.
                    currstatusCode = HttpStatusCode.OK;

                    string fileURI = indata as string;

                    WebClient client = new WebClient();
                    client.Headers.Add("Content-Type", "binary/octet-stream");

                    // UploadFile posts the file found at the path in indata and returns the
                    // response body as bytes, which are decoded as UTF-8 text.
                    byte[] result = client.UploadFile(swsettings.LogServer + script_string, "POST", fileURI);
                    serverresp = System.Text.Encoding.UTF8.GetString(result, 0, result.Length);
                    
                }
                catch (Exception e0) { }
            }
            else
            {
                // Both settings belong to ServicePointManager and so apply to every later
                // connection in the process. They are set before the request is created so that
                // this connection picks them up.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback += ValidateCallback;
                WebRequest request = WebRequest.Create(swsettings.UpdateServer + script_string);
                // The timeout is 10000 ms, so GetResponse gives up after 10 seconds.
                request.Timeout = 10000;

                try
                {
                    // GetResponse throws WebException on timeouts and error status codes. In that
                    // case currstatusCode keeps its ExpectationFailed preset and the status check
                    // below returns the failure code.
                    using (HttpWebResponse response = (request.GetResponse() as HttpWebResponse))
                    {
                        currstatusCode = response.StatusCode;

                        Stream apistream = response.GetResponseStream();

                        // Binary replies for the GetLast opcodes are copied whole into outvect
                        // through a MemoryStream. serverresp is then set to "TRUE" so that the
                        // empty check passes, which means outstr receives "TRUE" rather than the
                        // payload.
                        if (msgtype == ServerOpcode.GetLastSW || msgtype == ServerOpcode.GetLastSW_forDistributor || msgtype == ServerOpcode.GetLastSW_ADMIN || msgtype == ServerOpcode.GetLastSW_USER ||
                            msgtype == ServerOpcode.GetLastFW)
                        {
                            using (System.IO.MemoryStream output = new MemoryStream())
                            {
                                apistream.CopyTo(output);
                                outvect = output.ToArray();
                            }
                            serverresp = "TRUE";
                        }
                        else
                        {
                            // Every other reply is read whole as text and parsed by the caller
                            // from outstr.
                            StreamReader Reader = new StreamReader(apistream);
                            serverresp = Reader.ReadToEnd();
                        }
                        response.Close();
                    }
                }
                catch (WebException e)
                {
                    // Only the exception message is written out, and execution continues to the
                    // logging and cursor-restore steps.
                    logman.OutDebugString(e.Message);
                }

                // Writes a log entry carrying the opcode and the current res value once the GET
                // attempt finishes, whether it succeeded or not. Uploads do not reach this call.
                logman.Log(32851u, (int)msgtype, (uint)res, 0, 0, 0, 0, 0, null, null);

            }

            if (MainWin != null)
                MainWin.RestoreCursor();

            // Any status other than 200 ends the call with the failure code. This includes the
            // ExpectationFailed preset that remains when no response arrived.
            if (currstatusCode != System.Net.HttpStatusCode.OK)
                return res;

            if (serverresp == string.Empty)
                return res;

            // A reply containing "Problems" anywhere is treated as a server-side error. Its raw
            // text is shown to the user as the message.
            if (serverresp.Contains("Problems"))
            {
                ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OK, serverresp,
                null, false, null);
                return ErrorLog.TOPAS_InternalServerError;
            }

            // outstr is assigned only after every failure check, so on any failure the caller's
            // string keeps the value it had.
            outstr = serverresp;
            switch (msgtype)
            {
                case ServerOpcode.Test:
                case ServerOpcode.SendZipLog:
                case ServerOpcode.SendXmlpLog:
                    // This is an exact, case-sensitive comparison, so a body of "TRUE" followed by
                    // a newline, or "true", leaves the failure code in place.
                    if (serverresp == "TRUE")
                        res = ErrorLog.TOPAS_NoError;
                    break;
                case ServerOpcode.CheckNewSW:
                case ServerOpcode.CheckNewSW_ADMIN:
                case ServerOpcode.CheckNewSW_USER:
                case ServerOpcode.CheckNewSW_forDistributor:
                case ServerOpcode.CheckNewFW:
                    // serverresp is already known to be non-empty at this point, so these opcodes
                    // succeed whenever they get this far.
                    if (serverresp != string.Empty)
                    {
                        res = ErrorLog.TOPAS_NoError;

                    }
                    break;
                case ServerOpcode.GetLastSW:
                case ServerOpcode.GetLastSW_ADMIN:
                case ServerOpcode.GetLastSW_USER:
                case ServerOpcode.GetLastSW_forDistributor:
                case ServerOpcode.GetLastFW:
                    // A binary download counts as success once a 200 response has been read, and
                    // its data is already in outvect.
                    res = ErrorLog.TOPAS_NoError;
                    break;
            }

            return res;
        }

        /// <summary>
        /// Compares four standby fields with the fixed values 5, -90, 1 and 1800 and overwrites any
        /// that differ, so the device always holds these values afterwards. It returns true only
        /// when no field had to change. For example, a threshold of -80 with the other three fields
        /// already matching becomes -90 and the method returns false.
        /// </summary>
        public bool CheckForDefaultStandbyParams(DeviceParams dev)
        {
            bool bDefaultParams = true;
            if (dev.devinfo.audio_settings.standby.wakeup_thre != 5)
            {
                dev.devinfo.audio_settings.standby.wakeup_thre = 5;
                bDefaultParams = false;
            }
            if (dev.devinfo.audio_settings.standby.threshold != -90)
            {
                dev.devinfo.audio_settings.standby.threshold = -90;
                bDefaultParams = false;
            }
            if (dev.devinfo.audio_settings.standby.wakeup_time != 1)
            {
                dev.devinfo.audio_settings.standby.wakeup_time = 1;
                bDefaultParams = false;
            }
            if (dev.devinfo.audio_settings.standby.tostandby_time != 1800)
            {
                dev.devinfo.audio_settings.standby.tostandby_time = 1800;
                bDefaultParams = false;
            }
            return bDefaultParams;
        }

        /// <summary>
        /// Fills dev.new_params from the device's current values and marks the snapshot valid. The
        /// CheckForDefaultStandbyParams call records whether the standby values were defaults, and
        /// it also resets them in dev.devinfo as a side effect.
        /// </summary>
        public void CopyNewParamsFromCurrent(DeviceParams dev)
        {
            dev.new_params.bValid = true;
            dev.new_params.bStandbyDefParams_onDevice = CheckForDefaultStandbyParams(dev);

            // Reads the bypass state of the Limiter tab at indexes 0, 0.
            dev.new_params.bLimiterSWBypass = dev.GetBypass(ApplicationTab.Limiter, 0, 0);
            // A fresh array sized to NumPinOut is built, and each slot gets a new CodecOutInfo
            // filled from row 0 of pin_output. It does not reuse the pin's own codec object.
            dev.new_params.outcodec_onDevice = new CodecOutInfo[dev.NumPinOut];
            for (int i = 0; i < dev.NumPinOut; i++)
            {
                dev.new_params.outcodec_onDevice[i] = new CodecOutInfo();
                dev.new_params.outcodec_onDevice[i].Copy(dev.pin_output[0][i].codec);
                // Any output gain other than -6 clears bOutCodecGainOK. Nothing here sets it back
                // to true, so when every gain is -6 the flag keeps whatever value it held before.
                if (dev.pin_output[0][i].codec.gain != -6)
                    dev.new_params.bOutCodecGainOK = false;
            }
            // bFIR_onDevice is set to true unconditionally, whatever the device state.
            dev.new_params.bFIR_onDevice = true;
        }
        
        #endregion

        #region ----------------------------------OTHERS----------------------------------

        /// <summary>
        /// Calls Init on the sm_CreateLogZipFile state machine with the log date and a return state
        /// built from 0u, 0 and null. Nothing else is done in this call.
        /// </summary>
        public void CreateLogFile(DateTime log_date)
        {
            sm_CreateLogZipFile.Init(log_date, new StateMachineReturnState(0u, 0, null));
        }
        /// <summary>
        /// Writes an XML file with a DevStatistics root. SW, Device, FW and Options elements are
        /// always written. PowerOnOff, Time and Temp are added when stat_info is given, and the
        /// session lists and ControlBoard are added only when there is at least one session. All of
        /// the work sits in a try whose catch is empty, so any exception, including one from Save,
        /// leaves the caller without any signal.
        /// </summary>
        public void CreateDeviceStatisticsLog(DeviceParams dev, string filename, DateTime time_log, DevStatisticsInfo stat_info)
        {
            XmlDocument doc = null;

            doc = new XmlDocument();
            try
            {
                // The declaration gives version 1.0 with no encoding or standalone attribute.
                XmlNode docNode = doc.CreateXmlDeclaration("1.0", null, null);
                doc.AppendChild(docNode);

                // docNode is reused to hold the root element. It is added to doc only at the end,
                // after all its children, so it follows the declaration node.
                docNode = doc.CreateElement("DevStatistics");
                XmlNode stat_SW = doc.CreateElement("SW");
                XmlAttribute stat_SW_attrib = doc.CreateAttribute("Ver");
                stat_SW_attrib.Value = Utility.GetVersionString(SWver, 0);
                stat_SW.Attributes.Append(stat_SW_attrib);
                stat_SW_attrib = doc.CreateAttribute("Date");
                // Short date and time strings follow the current culture, so this text differs
                // between locales.
                stat_SW_attrib.Value = time_log.ToShortDateString() + " " + time_log.ToShortTimeString();
                stat_SW.Attributes.Append(stat_SW_attrib);
                docNode.AppendChild(stat_SW);

                XmlNode stat_device = doc.CreateElement("Device");
                string sn_str = string.Empty;
                // Turns the numeric serial into its display string through Utility.CreateSNString.
                Utility.CreateSNString(dev.SN, ref sn_str);
                XmlAttribute stat_device_attrib = doc.CreateAttribute("SN");   
                    stat_device_attrib.Value = sn_str;                           
                stat_device.Attributes.Append(stat_device_attrib);
                stat_device_attrib = doc.CreateAttribute("Type");
                stat_device_attrib.Value = dev.solnerex_model.ToString();  
                stat_device.Attributes.Append(stat_device_attrib);
                docNode.AppendChild(stat_device);

                XmlNode stat_device_fw = doc.CreateElement("FW");
                XmlAttribute stat_device_fw_attrib = doc.CreateAttribute("Ver");   
                    stat_device_fw_attrib.Value = Utility.GetVersionString(dev.devinfo.fwInfo.version, 0);                           
                stat_device_fw.Attributes.Append(stat_device_fw_attrib);
                stat_device_fw_attrib = doc.CreateAttribute("BL_Rev");         
                    stat_device_fw_attrib.Value = dev.devinfo.fwInfo.bootloader_rev.ToString();                           
                stat_device_fw.Attributes.Append(stat_device_fw_attrib);
                docNode.AppendChild(stat_device_fw);

                XmlNode stat_options = doc.CreateElement("Options");
                XmlAttribute stat_options_attrib = doc.CreateAttribute("Standby");
                // The Standby option is written as "On" or "Off" from the bEnable flag.
                stat_options_attrib.Value = dev.devinfo.audio_settings.standby.bEnable == true ? "On" : "Off";
                stat_options.Attributes.Append(stat_options_attrib);
                docNode.AppendChild(stat_options);

                Int32 count = 0;
                // With a null stat_info the file holds only the SW, Device, FW and Options
                // elements.
                if (stat_info != null)
                {
                    XmlNode stat_PowerOnOff = doc.CreateElement("PowerOnOff");
                    XmlAttribute stat_PowerOnOff_attrib = doc.CreateAttribute("Num_Power_On");
                    stat_PowerOnOff_attrib.Value = stat_info.nPowerOn.ToString();
                    stat_PowerOnOff.Attributes.Append(stat_PowerOnOff_attrib);
                    stat_PowerOnOff_attrib = doc.CreateAttribute("Num_WakeUp");
                    stat_PowerOnOff_attrib.Value = stat_info.nWakeUp.ToString();
                    stat_PowerOnOff.Attributes.Append(stat_PowerOnOff_attrib);
                    docNode.AppendChild(stat_PowerOnOff);

                    XmlNode stat_Time = doc.CreateElement("Time");
                    XmlAttribute stat_Time_attr = doc.CreateAttribute("DSP_On");
                    // Each measured quantity is stored twice: once as a readable string and once
                    // as its raw number. The same pattern is used for temperatures and sessions
                    // below.
                    stat_Time_attr.Value = Utility.GetHoursMinutesString(stat_info.timeTotDspOn);
                    stat_Time.Attributes.Append(stat_Time_attr);
                    stat_Time_attr = doc.CreateAttribute("RawValue");
                    stat_Time_attr.Value = stat_info.timeTotDspOn.ToString();
                    stat_Time.Attributes.Append(stat_Time_attr);
                    docNode.AppendChild(stat_Time);

                    XmlNode stat_Temp = doc.CreateElement("Temp");
                    XmlAttribute stat_Temp_attr = doc.CreateAttribute("Curr");
                    // Formatted temperatures get a "°C" suffix, while the raw attributes hold the
                    // plain number.
                    stat_Temp_attr.Value = stat_info.tempCurr.ToString() + "°C";
                    stat_Temp.Attributes.Append(stat_Temp_attr);
                    stat_Temp_attr = doc.CreateAttribute("Max");
                    stat_Temp_attr.Value = stat_info.tempMax.ToString() + "°C";
                    stat_Temp.Attributes.Append(stat_Temp_attr);
                    stat_Temp_attr = doc.CreateAttribute("Curr_RawValue");
                    stat_Temp_attr.Value = stat_info.tempCurr.ToString();
                    stat_Temp.Attributes.Append(stat_Temp_attr);
                    stat_Temp_attr = doc.CreateAttribute("Max_RawValue");
                    stat_Temp_attr.Value = stat_info.tempMax.ToString();
                    stat_Temp.Attributes.Append(stat_Temp_attr);
                    docNode.AppendChild(stat_Temp);

                    // The loop runs to nSes, not to the length of session, so session must hold at
                    // least nSes entries. If it does not, the exception ends in the outer catch
                    // and no file is saved.
                    if (stat_info.nSes > 0)
                    {
                        XmlNode stat_Sessions = doc.CreateElement("Sessions");
                        for (count = 0; count < stat_info.nSes; count++)
                        {
                            // Sessions with a negative timeOn are left out. The raw list below
                            // applies the same test, so both lists contain the same sessions in
                            // the same order.
                            if (stat_info.session[count].timeOn >= 0)
                            {
                                XmlNode stat_Session = doc.CreateElement("Session");
                                XmlAttribute stat_Session_attr = doc.CreateAttribute("Time_PowerOn");
                                stat_Session_attr.Value = Utility.GetHoursMinutesString(stat_info.session[count].timeOn);
                                stat_Session.Attributes.Append(stat_Session_attr);
                                stat_Session_attr = doc.CreateAttribute("Max_Temp");
                                stat_Session_attr.Value = stat_info.session[count].tempMax.ToString() + "°C";
                                stat_Session.Attributes.Append(stat_Session_attr);
                                stat_Session_attr = doc.CreateAttribute("Min_Temp");
                                stat_Session_attr.Value = stat_info.session[count].tempMin.ToString() + "°C";
                                stat_Session.Attributes.Append(stat_Session_attr);
                                stat_Session_attr = doc.CreateAttribute("Temp_PowerOn");
                                stat_Session_attr.Value = stat_info.session[count].powerOnTemp.ToString() + "°C";
                                stat_Session.Attributes.Append(stat_Session_attr);
                                stat_Session_attr = doc.CreateAttribute("Temp_PowerOff");
                                stat_Session_attr.Value = stat_info.session[count].powerOffTemp.ToString() + "°C";
                                stat_Session.Attributes.Append(stat_Session_attr);
                                stat_Sessions.AppendChild(stat_Session);
                            }
                        }
                        docNode.AppendChild(stat_Sessions);
                    }

                    // This second pass writes the same sessions with raw values only, under
                    // Session_Raw elements.
                    if (stat_info.nSes > 0)
                    {
                        XmlNode stat_Sessions = doc.CreateElement("Sessions_RawValue");
                        for (count = 0; count < stat_info.nSes; count++)
                        {
                            if (stat_info.session[count].timeOn >= 0)
                            {
                                XmlNode stat_Session = doc.CreateElement("Session_Raw");
                                XmlAttribute stat_Session_attr = doc.CreateAttribute("Time_PowerOn");
                                stat_Session_attr.Value = stat_info.session[count].timeOn.ToString();
                                stat_Session.Attributes.Append(stat_Session_attr);
                                stat_Session_attr = doc.CreateAttribute("Max_Temp");
                                stat_Session_attr.Value = stat_info.session[count].tempMax.ToString();
                                stat_Session.Attributes.Append(stat_Session_attr);
                                stat_Session_attr = doc.CreateAttribute("Min_Temp");
                                stat_Session_attr.Value = stat_info.session[count].tempMin.ToString();
                                stat_Session.Attributes.Append(stat_Session_attr);
                                stat_Session_attr = doc.CreateAttribute("Temp_PowerOn");
                                stat_Session_attr.Value = stat_info.session[count].powerOnTemp.ToString();
                                stat_Session.Attributes.Append(stat_Session_attr);
                                stat_Session_attr = doc.CreateAttribute("Temp_PowerOff");
                                stat_Session_attr.Value = stat_info.session[count].powerOffTemp.ToString();
                                stat_Session.Attributes.Append(stat_Session_attr);
                                stat_Sessions.AppendChild(stat_Session);
                            }
                        }
                        docNode.AppendChild(stat_Sessions);
                    }

                    // ControlBoard is written only when nSes is positive. It reads solnerex_pot at
                    // indexes 0 through 8, so that array needs at least nine entries.
                    if (stat_info.nSes > 0)
                    {
                        XmlNode stat_ControlBoard = doc.CreateElement("ControlBoard");
                        Int32 index = 0;

                        index = 0;
                        XmlNode param = doc.CreateElement("Volume");
                        XmlAttribute param_attr = doc.CreateAttribute("Value");
                        // Volume in dB is the raw value minus 12. For example, raw 12 gives "0dB"
                        // and raw 9 gives "-3dB".
                        param_attr.Value = (stat_info.solnerex_pot[index] - 12).ToString() + "dB";
                        param.Attributes.Append(param_attr);
                        param_attr = doc.CreateAttribute("RawValue");
                        param_attr.Value = stat_info.solnerex_pot[index].ToString();
                        param.Attributes.Append(param_attr);
                        stat_ControlBoard.AppendChild(param);

                        index = 1;
                        param = doc.CreateElement("Lineariser");
                        param_attr = doc.CreateAttribute("Value");
                        // Every control-board setting follows the same pattern: a 1-based code is
                        // mapped to a label, any other code gives "Unknown", and the raw code is
                        // always stored beside the label.
                        switch (stat_info.solnerex_pot[index])
                        {
                            case 1:
                                param_attr.Value = "On";
                                break;
                            case 2:
                                param_attr.Value = "Off";
                                break;
                            case 3:
                                param_attr.Value = "Dirac";
                                break;
                            default:
                                param_attr.Value = "Unknown";
                                break;
                        }
                        param.Attributes.Append(param_attr);
                        param_attr = doc.CreateAttribute("RawValue");
                        param_attr.Value = stat_info.solnerex_pot[index].ToString();
                        param.Attributes.Append(param_attr);
                        stat_ControlBoard.AppendChild(param);

                        index = 2;
                        param = doc.CreateElement("BassMode_CoP");
                        param_attr = doc.CreateAttribute("Value");
                        switch (stat_info.solnerex_pot[index])
                        {
                            case 1:
                                param_attr.Value = "Ported";
                                break;
                            case 2:
                                param_attr.Value = "Closed";
                                break;
                            default:
                                param_attr.Value = "Unknown";
                                break;
                        }
                        param.Attributes.Append(param_attr);
                        param_attr = doc.CreateAttribute("RawValue");
                        param_attr.Value = stat_info.solnerex_pot[index].ToString();
                        param.Attributes.Append(param_attr);
                        stat_ControlBoard.AppendChild(param);

                        #region HD_07
                        // The meaning of indexes 3 to 5 depends on FWType. HD_07 firmware stores
                        // Sat_Offset, XOver and LF_Range there; other firmware stores the
                        // Shelving_Filter low and high values and BassRange.
                        if (dev.FWType == FWType.HD_07)
                        {
                            index = 3;
                            param = doc.CreateElement("Sat_Offset");
                            param_attr = doc.CreateAttribute("Value");
                            // Codes 1 to 9 map to -2.0m through +2.0m in steps of 0.5, with 5
                            // giving "0m". For example, raw 7 gives "+1.0m".
                            switch (stat_info.solnerex_pot[index])
                            {
                                case 1:
                                    param_attr.Value = "-2.0m";
                                    break;
                                case 2:
                                    param_attr.Value = "-1.5m";
                                    break;
                                case 3:
                                    param_attr.Value = "-1.0m";
                                    break;
                                case 4:
                                    param_attr.Value = "-0.5m";
                                    break;
                                case 5:
                                    param_attr.Value = "0m";
                                    break;
                                case 6:
                                    param_attr.Value = "+0.5m";
                                    break;
                                case 7:
                                    param_attr.Value = "+1.0m";
                                    break;
                                case 8:
                                    param_attr.Value = "+1.5m";
                                    break;
                                case 9:
                                    param_attr.Value = "+2.0m";
                                    break;
                                default:
                                    param_attr.Value = "Unknown";
                                    break;
                            }
                            param.Attributes.Append(param_attr);
                            param_attr = doc.CreateAttribute("RawValue");
                            param_attr.Value = stat_info.solnerex_pot[index].ToString();
                            param.Attributes.Append(param_attr);
                            stat_ControlBoard.AppendChild(param);

                            index = 4;
                            param = doc.CreateElement("XOver");
                            param_attr = doc.CreateAttribute("Value");
                            // Codes 1 to 7 step by 10 Hz from 40Hz to 100Hz, then 8 gives 120Hz
                            // and 9 gives 200Hz.
                            switch (stat_info.solnerex_pot[index])
                            {
                                case 1:
                                    param_attr.Value = "40Hz";
                                    break;
                                case 2:
                                    param_attr.Value = "50Hz";
                                    break;
                                case 3:
                                    param_attr.Value = "60Hz";
                                    break;
                                case 4:
                                    param_attr.Value = "70Hz";
                                    break;
                                case 5:
                                    param_attr.Value = "80Hz";
                                    break;
                                case 6:
                                    param_attr.Value = "90Hz";
                                    break;
                                case 7:
                                    param_attr.Value = "100Hz";
                                    break;
                                case 8:
                                    param_attr.Value = "120Hz";
                                    break;
                                case 9:
                                    param_attr.Value = "200Hz";
                                    break;
                                default:
                                    param_attr.Value = "Unknown";
                                    break;
                            }
                            param.Attributes.Append(param_attr);
                            param_attr = doc.CreateAttribute("RawValue");
                            param_attr.Value = stat_info.solnerex_pot[index].ToString();
                            param.Attributes.Append(param_attr);
                            stat_ControlBoard.AppendChild(param);

                            index = 5;
                            param = doc.CreateElement("LF_Range");
                            param_attr = doc.CreateAttribute("Value");
                            switch (stat_info.solnerex_pot[index])
                            {
                                case 1:
                                    param_attr.Value = "Normal";
                                    break;
                                case 2:
                                    param_attr.Value = "Extended";
                                    break;
                                case 3:
                                    param_attr.Value = "+10dB For LFE";
                                    break;
                                default:
                                    param_attr.Value = "Unknown";
                                    break;
                            }
                            param.Attributes.Append(param_attr);
                            param_attr = doc.CreateAttribute("RawValue");
                            param_attr.Value = stat_info.solnerex_pot[index].ToString();
                            param.Attributes.Append(param_attr);
                            stat_ControlBoard.AppendChild(param);
                        }
                        #endregion
                        else
                        {
                            // One Shelving_Filter element carries two settings: index 3 as Low and
                            // index 4 as High, each with its own raw attribute. The element is
                            // added to ControlBoard only after the High attributes.
                            index = 3;
                            param = doc.CreateElement("Shelving_Filter");
                            param_attr = doc.CreateAttribute("Low");
                            // Codes 1 to 9 map to -4.0dB through +4.0dB in 1 dB steps, with 5
                            // giving "0dB". For example, raw 3 gives "-2.0dB". The High mapping
                            // below uses the same table.
                            switch (stat_info.solnerex_pot[index])
                            {
                                case 1:
                                    param_attr.Value = "-4.0dB";
                                    break;
                                case 2:
                                    param_attr.Value = "-3.0dB";
                                    break;
                                case 3:
                                    param_attr.Value = "-2.0dB";
                                    break;
                                case 4:
                                    param_attr.Value = "-1.0dB";
                                    break;
                                case 5:
                                    param_attr.Value = "0dB";
                                    break;
                                case 6:
                                    param_attr.Value = "+1.0dB";
                                    break;
                                case 7:
                                    param_attr.Value = "+2.0dB";
                                    break;
                                case 8:
                                    param_attr.Value = "+3.0dB";
                                    break;
                                case 9:
                                    param_attr.Value = "+4.0dB";
                                    break;
                                default:
                                    param_attr.Value = "Unknown";
                                    break;
                            }
                            param.Attributes.Append(param_attr);
                            param_attr = doc.CreateAttribute("Low_RawValue");
                            param_attr.Value = stat_info.solnerex_pot[index].ToString();
                            param.Attributes.Append(param_attr);

                            index = 4;
                            // param still refers to the Shelving_Filter element here, so only new
                            // attributes are added to it and no new element is created.
                            param_attr = doc.CreateAttribute("High");
                            switch (stat_info.solnerex_pot[index])
                            {
                                case 1:
                                    param_attr.Value = "-4.0dB";
                                    break;
                                case 2:
                                    param_attr.Value = "-3.0dB";
                                    break;
                                case 3:
                                    param_attr.Value = "-2.0dB";
                                    break;
                                case 4:
                                    param_attr.Value = "-1.0dB";
                                    break;
                                case 5:
                                    param_attr.Value = "0dB";
                                    break;
                                case 6:
                                    param_attr.Value = "+1.0dB";
                                    break;
                                case 7:
                                    param_attr.Value = "+2.0dB";
                                    break;
                                case 8:
                                    param_attr.Value = "+3.0dB";
                                    break;
                                case 9:
                                    param_attr.Value = "+4.0dB";
                                    break;
                                default:
                                    param_attr.Value = "Unknown";
                                    break;
                            }
                            param.Attributes.Append(param_attr);
                            param_attr = doc.CreateAttribute("High_RawValue");
                            param_attr.Value = stat_info.solnerex_pot[index].ToString();
                            param.Attributes.Append(param_attr);
                            stat_ControlBoard.AppendChild(param);

                            index = 5;
                            param = doc.CreateElement("BassRange");
                            param_attr = doc.CreateAttribute("Value");
                            switch (stat_info.solnerex_pot[index])
                            {
                                case 1:
                                    param_attr.Value = "Linear";
                                    break;
                                case 2:
                                    param_attr.Value = "Extended";
                                    break;
                                case 3:
                                    param_attr.Value = "Satellite";
                                    break;
                                default:
                                    param_attr.Value = "Unknown";
                                    break;
                            }
                            param.Attributes.Append(param_attr);
                            param_attr = doc.CreateAttribute("RawValue");
                            param_attr.Value = stat_info.solnerex_pot[index].ToString();
                            param.Attributes.Append(param_attr);
                            stat_ControlBoard.AppendChild(param);
                        }

                        // Indexes 6 and 7 have the same meaning for every firmware type.
                        index = 6;
                        param = doc.CreateElement("Analog_AES");
                        param_attr = doc.CreateAttribute("Value");
                        switch (stat_info.solnerex_pot[index])
                        {
                            case 1:
                                param_attr.Value = "Analog";
                                break;
                            case 2:
                                param_attr.Value = "/left";
                                break;
                            case 3:
                                param_attr.Value = "/right";
                                break;
                            case 4:
                                param_attr.Value = "/mono";
                                break;
                            default:
                                param_attr.Value = "Unknown";
                                break;
                        }
                        param.Attributes.Append(param_attr);
                        param_attr = doc.CreateAttribute("RawValue");
                        param_attr.Value = stat_info.solnerex_pot[index].ToString();
                        param.Attributes.Append(param_attr);
                        stat_ControlBoard.AppendChild(param);

                        index = 7;
                        param = doc.CreateElement("AD_Mode");
                        param_attr = doc.CreateAttribute("Value");
                        switch (stat_info.solnerex_pot[index])
                        {
                            case 1:
                                param_attr.Value = "0dB";
                                break;
                            case 2:
                                param_attr.Value = "+4dB";
                                break;
                            case 3:
                                param_attr.Value = "-10dB";
                                break;
                            case 4:
                                param_attr.Value = "-4dB";
                                break;
                            default:
                                param_attr.Value = "Unknown";
                                break;
                        }
                        param.Attributes.Append(param_attr);
                        param_attr = doc.CreateAttribute("RawValue");
                        param_attr.Value = stat_info.solnerex_pot[index].ToString();
                        param.Attributes.Append(param_attr);
                        stat_ControlBoard.AppendChild(param);

                        // Index 8 again depends on the firmware: HD_07 stores Phase there, and
                        // other types store DesktopEQ.
                        index = 8;
                        if (dev.FWType == FWType.HD_07)
                        {
                            param = doc.CreateElement("Phase");
                            param_attr = doc.CreateAttribute("Value");
                            // Codes 1 to 4 map to phase steps of -90 degrees, from 0° down to
                            // -270°.
                            switch (stat_info.solnerex_pot[index])
                            {
                                case 1:
                                    param_attr.Value = "0°";
                                    break;
                                case 2:
                                    param_attr.Value = "-90°";
                                    break;
                                case 3:
                                    param_attr.Value = "-180°";
                                    break;
                                case 4:
                                    param_attr.Value = "-270°";
                                    break;
                                default:
                                    param_attr.Value = "Unknown";
                                    break;
                            }
                            param.Attributes.Append(param_attr);
                            param_attr = doc.CreateAttribute("RawValue");
                            param_attr.Value = stat_info.solnerex_pot[index].ToString();
                            param.Attributes.Append(param_attr);
                            stat_ControlBoard.AppendChild(param);
                        }
                        else 
                        {
                            param = doc.CreateElement("DesktopEQ");
                            param_attr = doc.CreateAttribute("Value");
                            switch (stat_info.solnerex_pot[index])
                            {
                                case 1:
                                    param_attr.Value = "Off";
                                    break;
                                case 2:
                                    param_attr.Value = "Small";
                                    break;
                                case 3:
                                    param_attr.Value = "Medium";
                                    break;
                                case 4:
                                    param_attr.Value = "Big";
                                    break;
                                default:
                                    param_attr.Value = "Unknown";
                                    break;
                            }
                            param.Attributes.Append(param_attr);
                            param_attr = doc.CreateAttribute("RawValue");
                            param_attr.Value = stat_info.solnerex_pot[index].ToString();
                            param.Attributes.Append(param_attr);
                            stat_ControlBoard.AppendChild(param);
                        }

                        docNode.AppendChild(stat_ControlBoard);
                    }
                }

                doc.AppendChild(docNode);
                // Save writes to filename, replacing any file already there.
                doc.Save(filename);
            }
            catch { }
        }
        /// <summary>
        /// Names the archive after log_date and, when given, the serial SN_ref, then collects logs
        /// into the temporary folder, zips them into AppDataFolder, uploads the zip with SendZipLog
        /// and deletes it. The upload result is not checked, and the method returns nothing.
        /// </summary>
        public void CreateLogZipFile(DateTime log_date, bool bAutoLog, UInt64 SN_ref)
        {
            // The name takes the form logupd_yy_MM_dd_HH_mm_ss_win, then an optional _serial, then
            // .zip. Because the timestamp goes down to the second, separate runs get separate
            // names.
            string zipname = "logupd_" + log_date.ToString("yy_MM_dd_HH_mm_ss");
            zipname += "_win";
            // An SN_ref of 0 means no serial suffix is added.
            if (SN_ref != 0)
            {
                string serialstr = string.Empty;
                Utility.CreateSNString(SN_ref, ref serialstr);
                zipname += "_" + serialstr + "";
            }
            zipname += ".zip";
            string zippedfile = Path.Combine(logman.AppDataFolder, zipname);

            // An automatic run makes sure the temporary folder exists and is empty before copying.
            // A manual run skips that step and instead stops the wait bar of each listed device.
            if (bAutoLog)
            {
                try
                {
                    if (!Directory.Exists(logman.TmpLogPath))
                        Directory.CreateDirectory(logman.TmpLogPath);
                    else
                        Utility.EmptyFolder(logman.TmpLogPath, false);
                }
                catch (Exception e0)
                {
                    logman.OutDebugString(e0.Message);
                }
            }
            else
            {
                foreach (DeviceParams dev in devices_list)
                {
                    dev.waitbar.StopWaitBar();
                }
            }

            // The date range is based on the current time, not on log_date, which only names the
            // archive.
            DateTime new_stop_date = DateTime.Now;                    

            DateTime new_start_date;
            // An automatic run covers today only. A manual run starts five days back, and because
            // CopyLog compares whole days and includes both ends, it collects six calendar days of
            // logs.
            if (bAutoLog)
                new_start_date = new_stop_date;
            else
                new_start_date = new_stop_date.AddDays(-5);

            CopyLog(new_start_date, new_stop_date);

            // ZipFile.CreateFromDirectory throws when the target file already exists, so an
            // archive with the same name is removed first.
            if (File.Exists(zippedfile))
                File.Delete(zippedfile);

            try
            {
                // The archive contains everything in TmpLogPath at this moment, not only the files
                // CopyLog just copied.
                ZipFile.CreateFromDirectory(logman.TmpLogPath, zippedfile);
            }
            catch (Exception e0)
            {
                logman.OutDebugString(e0.Message);
            }
            // The temporary folder is emptied, this time with true, whether or not zipping
            // succeeded.
            Utility.EmptyFolder(logman.TmpLogPath, true);
            string str = string.Empty;
            byte[] res_outvect = null;
            // If zipping failed and no file exists, the upload inside PostServer throws, is caught
            // there, and the failure code comes back. That code is ignored here.
            PostServer(ServerOpcode.SendZipLog, zippedfile, ref str, ref res_outvect);

            try
            {
                // The local archive is removed after the upload attempt, whatever its result.
                File.Delete(zippedfile);
            }
            catch (Exception e0)
            {
                logman.OutDebugString(e0.Message);
            }
            return;
        }
        /// <summary>
        /// Copies into TmpLogPath, overwriting any copies already there, each .log file in LogPath
        /// whose name contains "LOG_" and whose embedded date falls between the two days,
        /// inclusive.
        /// </summary>
        private void CopyLog(DateTime date_start, DateTime date_stop)
        {
            App _app = Application.Current as App;

            // Removing the time of day makes the range compare whole calendar days.
            DateTime date_start_ = new DateTime(date_start.Year, date_start.Month, date_start.Day);
            DateTime date_stop_ = new DateTime(date_stop.Year, date_stop.Month, date_stop.Day);

            // Directory.GetFiles without a search option lists only files directly in LogPath, not
            // those in subfolders.
            string[] filePaths = Directory.GetFiles(logman.LogPath);
            for (int i = 0; i < filePaths.Length; i++)
            {
                string fileName = Path.GetFileName(filePaths[i]);

                // The extension comparison is case-sensitive, so a file ending in ".LOG" is
                // skipped.
                if (Path.GetExtension(filePaths[i]) == ".log" && fileName.Contains("LOG_"))
                {
                    Int32 day_ = 0;
                    Int32 month_ = 0;
                    Int32 year_ = 0;
                    bool bvalidDate = false;
                    try
                    {
                        // The date is read from fixed character positions: 5 to 8 for the year, 10
                        // to 11 for the month and 13 to 14 for the day, as in a name shaped like
                        // LOG_?YYYY?MM?DD. A name that is too short or has non-digits there
                        // throws, and that file is skipped.
                        day_ = Convert.ToInt32(fileName.Substring(13, 2));
                        month_ = Convert.ToInt32(fileName.Substring(10, 2));
                        year_ = Convert.ToInt32(fileName.Substring(5, 4));
                        bvalidDate = true;
                    }
                    catch (Exception e0) 
                    {
                        _app.nucore.logman.OutDebugString(e0.Message);
                    }
                    if (bvalidDate)
                    {
                        DateTime date = new DateTime(year_, month_, day_);
                        // Both bounds are inclusive, so logs from the start day and from the stop
                        // day are both copied.
                        if (date >= date_start_ && date <= date_stop_)
                        {
                            string tmpname = Path.Combine(_app.nucore.logman.TmpLogPath, fileName);
                            try
                            {
                                // Overwrite is enabled, so copying a file already present in the
                                // temporary folder replaces it instead of throwing.
                                File.Copy(filePaths[i], tmpname, true);
                            }
                            catch (Exception e0)
                            {
                                _app.nucore.logman.OutDebugString(e0.Message);
                                continue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles three cases. A device whose name contains "*" is made current and may be offered
        /// recovery. A device in rescue mode gets the recovery prompt unless the board-swap wizard
        /// is showing. Any other device has its temporary export file deleted.
        /// </summary>
        public void CheckforIncompleteUpdate(DeviceParams dev)
        {
            // The temporary export file name is worked out before the branches, because the first
            // branch and the last branch both use it.
            string tmpexportfile = dev.GetTmpExportFileName();

            // A device name containing "*" is how this method recognizes an unfinished update. The
            // device is made current and the GUI shows the incomplete state before any dialog
            // appears.
            if (dev.devinfo.Name.Contains("*"))
            {
                SetCurrentDevice(dev, true);
                MainWin.UpdateGUI_onIncompleteStatus(dev);

                // Whether the temporary export file exists decides what follows. If it exists, the
                // user is asked, and OK runs DoRecoveryProcedure. If it is missing, only an
                // information message is shown.
                if (File.Exists(tmpexportfile))
                {
                    MessageBoxResult res = ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OKCancel,
                        lang.GetMsg(MsgID.MID_ERROR_DTC_INCOMPLETE_BTLDR),
                        null, false, null);
                    if (res == MessageBoxResult.OK)
                        DoRecoveryProcedure(dev);
                }
                else
                {
                    ShowMessageBox(MessageBoxType.Info, MessageBoxButton.OK,
                        lang.GetMsg(MsgID.MID_ERROR_DTC_INCOMPLETE_BTLDR_2),
                        null, false, null);
                }

                // The GUI is refreshed again after the dialogs and any recovery, so it shows the
                // state they left behind.
                MainWin.UpdateGUI_onIncompleteStatus(dev);
            }
            else if (dev.IsInRescueMode)
            {
                // A rescue-mode device gets no prompt while the board-swap wizard is visible, and
                // in that case nothing at all is done.
                if (!MainWin.WizardBoardSwapUI_IsVisible)
                {
                    SetCurrentDevice(dev, true);
                    MainWin.UpdateGUI_onIncompleteStatus(dev);

                    MessageBoxResult res = ShowMessageBox(MessageBoxType.Error, MessageBoxButton.OKCancel,
                        lang.GetMsg(MsgID.MID_ERROR_DTC_INCOMPLETE_BTLDR),
                        null, false, null);
                    if (res == MessageBoxResult.OK)
                        DoRecoveryProcedure(dev);

                    MainWin.UpdateGUI_onIncompleteStatus(dev);
                }
            }
            else
            {
                // A device that is neither marked with "*" nor in rescue mode has its temporary
                // export file removed. That is the same file whose presence the first branch
                // checks before offering recovery.
                try
                {
                    if (File.Exists(tmpexportfile))
                        File.Delete(tmpexportfile);
                }
                catch (Exception e0)
                {
                    logman.OutDebugString(e0.Message);
                }
            }
        }
        #endregion
    }
}
