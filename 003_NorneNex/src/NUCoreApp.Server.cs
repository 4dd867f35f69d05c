using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using CommonDefLibrary;
using CommonMsg;
using Shared;

namespace veltaVik
{
    // The requests to the update and database server (swsettings.UpdateServer), in the style of PostServer:
    // a GET of heddupdater.php with the opt= code of the request and its fields; the answer is the text
    // (or the file) the server sends back.
    public partial class NUCoreApp
    {
        /// <summary>
        /// The numeric ServerMsgType follows opt=, then the fields from ServerFields, each starting
        /// with '&amp;'.
        /// </summary>
        private const string SERVER_SCRIPT = "/script/heddupdater.php?opt=";

        // the fields of a database request: its serial number, then the status and the note of a firmware log, and a
        // firmware version (a field left null is not sent)
        private static string ServerFields(object[] args)
        {
            StringBuilder sb = new StringBuilder();
            // The position sets the name. Extra args are dropped and nulls are skipped, so sending
            // version alone needs nulls as padding. Example: { "05-101400", null, null, "1.2" }
            // gives "&sn=05-101400&version=1.2".
            string[] names = { "sn", "status", "note", "version" };
            for (int i = 0; args != null && i < args.Length && i < names.Length; i++)
                if (args[i] != null)
                    sb.Append('&').Append(names[i]).Append('=').Append(Uri.EscapeDataString(Convert.ToString(args[i]) ?? string.Empty));
            return sb.ToString();
        }

        // the bytes the server answers to a GET
        private HttpStatusCode ServerGet(string url, ref byte[] outvect)
        {
            // Kept when GetResponse throws a WebException (timeout, no host, HTTP error status),
            // so callers see a failure. outvect is then unchanged.
            HttpStatusCode code = HttpStatusCode.ExpectationFailed;
            WebRequest request = WebRequest.Create(url);
            request.Timeout = 10000;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    code = response.StatusCode;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        outvect = ms.ToArray();
                    }
                }
            }
            catch (WebException e)
            {
                logman.OutDebugString(e.Message);
            }
            return code;
        }

        // whether the server answers (the first commit's test request, for every database)
        public bool CheckServerConnection(DatabaseEnum db, Window hWnd = null)
        {
            CheckServerConnection();
            return ServerON;
        }

        public ErrorLog PostServer(Window hWnd, bool bConnected, ServerMsgType type, object[] args, ref string outstr, ref byte[] outvect)
        {
            if (!bConnected)
            {
                ShowMessageBox(hWnd, MessageBoxType.Error, MessageBoxButton.OK, lang.GetMsg(MsgID.MID_WARN_CHECKING_INTERNET));
                return ErrorLog.TOPAS_InternalServerError;
            }
            // For GetFileFromURL, the caller passes the whole URL in outstr.
            string url = type == ServerMsgType.GetFileFromURL ? outstr : swsettings.UpdateServer + SERVER_SCRIPT + (int)type + ServerFields(args);
            HttpStatusCode code = ServerGet(url, ref outvect);
            logman.Log(32851u, (int)type, (uint)code, 0, 0, 0, 0, 0, null, null);
            if (code != HttpStatusCode.OK)
                return ErrorLog.TOPAS_InternalServerError;
            // These two types answer with binary data: outvect is not decoded and outstr keeps its
            // value.
            if (type != ServerMsgType.GetFileFromURL && type != ServerMsgType.PRODUCT_READ_DEVPARAM)
            {
                string resp = Encoding.UTF8.GetString(outvect);
                // Any answer containing "Problems" is a failure, even with HTTP 200.
                if (resp.Contains("Problems"))
                    return ErrorLog.TOPAS_InternalServerError;
                outstr = resp;
                // the server does not hold the device's configuration: it asks for it
                if (type == ServerMsgType.REQ_UPLOAD_CONF_DEVICE && resp == "FALSE")
                    return ErrorLog.ERROR_SERVER_UPLOAD_DEV_ERROR;
            }
            return ErrorLog.TOPAS_NoError;
        }

        // sends a file to the server, filed under the serial number
        public ErrorLog UploadFileServer(Window hWnd, ServerMsgType type, string filename, string sn)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("Content-Type", "binary/octet-stream");
                    byte[] result = client.UploadFile(swsettings.UpdateServer + SERVER_SCRIPT + (int)type + ServerFields(new object[] { sn }), "POST", filename);
                    // Only the exact body "TRUE" counts as success.
                    return Encoding.UTF8.GetString(result) == "TRUE" ? ErrorLog.TOPAS_NoError : ErrorLog.ERROR_SERVER_UPLOAD_DEV_ERROR;
                }
            }
            catch (WebException e)
            {
                logman.OutDebugString(e.Message);
                return ErrorLog.ERROR_SERVER_UPLOAD_DEV_ERROR;
            }
        }

        // the database record of a serial number (empty: the device is not in the database)
        public bool GetDataBaseInfo(Window hWnd, bool bConnected, ulong SN, ref string info)
        {
            string sn = string.Empty;
            Utility.CreateSNString(SN, ref sn, true);
            byte[] data = null;
            // Also true for an empty info, which means the device is not in the database.
            return PostServer(hWnd, bConnected, ServerMsgType.PRODUCT_INFO_REQ, new object[] { sn }, ref info, ref data) == ErrorLog.TOPAS_NoError;
        }

        // records the device's firmware version in the database
        public ErrorLog UpdateFWInfo_onExtDataBase(Window hWnd, DeviceParams device)
        {
            string sn = string.Empty;
            Utility.CreateSNString(device.SN, ref sn, true);
            string resp = string.Empty;
            byte[] data = null;
            // ServerON comes from the last connection test. A false value shows the connection
            // message and sends nothing.
            return PostServer(hWnd, ServerON, ServerMsgType.Speaker_UpdateFWVersion,
                new object[] { sn, null, null, Utility.GetVersionString(device.devinfo.fwInfo.version) }, ref resp, ref data);
        }
    }
}
