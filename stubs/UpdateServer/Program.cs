// Stand-in for the maker's update and database server (heddupdater.php). It answers the program's requests
// (the opt= codes of ServerOpcode and ServerMsgType) on this machine's loopback, from the files it holds in
// files/ (sw_<version>.zip, fw_<type>_<version>.bin), from database.xml and from what was uploaded to uploads/.
// Start: dotnet run --project stubs/UpdateServer -- [folder] [port]   (defaults: the server/ folder beside it, 8080)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace UpdateServer
{
    public class UpdateServer
    {
        private readonly string root;
        private readonly HttpListener listener = new HttpListener();
        public readonly string Prefix;

        public UpdateServer(string _root, int port)
        {
            root = _root;
            Prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Prefix);
            Directory.CreateDirectory(Path.Combine(root, "files"));
            Directory.CreateDirectory(Path.Combine(root, "uploads"));
        }

        public static void Main(string[] args)
        {
            UpdateServer s = new UpdateServer(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "server"), args.Length > 1 ? int.Parse(args[1]) : 8080);
            s.Start();
            Console.WriteLine("update server at " + s.Prefix + " (Enter stops it)");
            Console.ReadLine();
            s.Stop();
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try { ctx = listener.EndGetContext(ar); listener.BeginGetContext(OnRequest, null); }
            catch (Exception) { return; }
            byte[] reply;
            int status = 200;
            lock (this)
            {
                try { reply = Answer(ctx.Request); }
                catch (FileNotFoundException) { reply = new byte[0]; status = 404; }
            }
            ctx.Response.StatusCode = status;
            ctx.Response.OutputStream.Write(reply, 0, reply.Length);
            ctx.Response.Close();
        }

        private string DatabasePath { get { return Path.Combine(root, "database.xml"); } }

        private XElement Record(XDocument db, string sn)
        {
            return db.Root.Elements("Record").FirstOrDefault(r => (string)r.Attribute("SN") == sn);
        }

        private static Version VersionOf(string file)
        {
            Version v;
            return Version.TryParse(Path.GetFileNameWithoutExtension(file).Split('_').Last(), out v) ? v : new Version();
        }

        // the newest file of files/ whose name starts with prefix, if newer than current
        private string Newest(string prefix, Version current)
        {
            return Directory.GetFiles(Path.Combine(root, "files"), prefix + "*").OrderByDescending(VersionOf)
                .FirstOrDefault(f => current == null || VersionOf(f) > current);
        }

        private static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s); }

        // the file of a multipart/form-data upload (WebClient.UploadFile), or the body itself
        private static byte[] UploadedFile(HttpListenerRequest req)
        {
            byte[] body;
            using (MemoryStream ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
            string type = req.ContentType ?? string.Empty;
            int b = type.IndexOf("boundary=");
            if (b < 0) return body;
            string latin = Encoding.Latin1.GetString(body);
            string boundary = "--" + type.Substring(b + 9).Trim('"');
            int start = latin.IndexOf("\r\n\r\n", latin.IndexOf(boundary)) + 4;
            int end = latin.IndexOf("\r\n" + boundary, start);
            return body.Skip(start).Take(end - start).ToArray();
        }

        private byte[] Answer(HttpListenerRequest req)
        {
            string path = req.Url.AbsolutePath.TrimStart('/');
            if (path.StartsWith("files/") || path.StartsWith("uploads/"))
                return File.ReadAllBytes(Path.Combine(root, Path.GetDirectoryName(path), Path.GetFileName(path)));

            var q = System.Web.HttpUtility.ParseQueryString(req.Url.Query);
            int opt = int.Parse(q["opt"] ?? "0");
            string sn = q["sn"] ?? string.Empty;
            Version current = q["current_version"] != null ? Version.Parse(q["current_version"]) : null;
            switch (opt)
            {
                case 1: return Text("TRUE");                                                       // Test
                case 2: case 3: case 4: case 5:                                                    // CheckNewSW*
                    { string f = Newest("sw_", current); return Text(f == null ? "FALSE" : Path.GetFileName(f)); }
                case 6:                                                                            // CheckNewFW
                    { string f = Newest("fw_" + q["type"] + "_", current); return Text(f == null ? "FALSE" : Path.GetFileName(f)); }
                case 7: case 8: case 9: case 10: case 11:                                          // GetLastSW*, GetLastFW
                    {
                        string f = Newest(opt == 11 ? "fw_" + q["type"] + "_" : "sw_", null);
                        if (f == null) throw new FileNotFoundException();
                        return File.ReadAllBytes(f);
                    }
                case 12: case 13:                                                                  // SendZipLog, SendXmlpLog
                    File.WriteAllBytes(Path.Combine(root, "uploads", Path.GetFileName(q["logname"])), UploadedFile(req));
                    return Text("TRUE");
            }
            // the database requests
            XDocument db = XDocument.Load(DatabasePath);
            XElement rec = Record(db, sn);
            if (rec == null && opt == 199)
                return Text(string.Empty);                                                          // no record: nothing known of it
            if (rec == null && opt != 202 && opt != 204)
                return Text("Problems: serial number " + sn + " is not in the database");
            switch (opt)
            {
                case 195:                                                                          // FWLOG_UPDATE
                    rec.Add(new XElement("Log", new XAttribute("Status", q["status"] ?? ""), new XAttribute("Note", q["note"] ?? ""), new XAttribute("Date", DateTime.UtcNow.ToString("s"))));
                    break;
                case 196: return Text(Convert.ToString((int)rec.Attribute("HWFix"), 2));           // GET_HW_FIX
                case 197:                                                                          // GetDSPConfigFileUrl
                    return Text(File.Exists(Path.Combine(root, "uploads", sn + ".dev")) ? Prefix + "uploads/" + sn + ".dev" : "Problems: no configuration for " + sn);
                case 199: return Text(((int)rec.Attribute("HWFix")).ToString());                   // PRODUCT_INFO_REQ
                case 200: return File.ReadAllBytes(Path.Combine(root, "uploads", sn + ".dev"));    // PRODUCT_READ_DEVPARAM
                case 201:                                                                          // PRODUCT_WRITEONLY_DEVPARAM_VERSION
                    return Text((string)rec.Attribute("DevParamVersion") == "0" ? "Problems: no configuration for " + sn : (string)rec.Attribute("DevParamVersion"));
                case 202:                                                                          // REQ_UPLOAD_CONF_DEVICE: whether it holds it
                    return Text(File.Exists(Path.Combine(root, "uploads", sn + ".dev")) ? "TRUE" : "FALSE");
                case 203:                                                                          // Speaker_UpdateFWVersion
                    if (q["version"] != null) rec.SetAttributeValue("FWVersion", q["version"]);
                    break;
                case 204:                                                                          // UPLOAD_DEVICE_FILE
                    if (rec == null) db.Root.Add(rec = new XElement("Record", new XAttribute("SN", sn), new XAttribute("HWFix", 0), new XAttribute("FWVersion", ""), new XAttribute("DevParamVersion", 0)));
                    File.WriteAllBytes(Path.Combine(root, "uploads", sn + ".dev"), UploadedFile(req));
                    rec.SetAttributeValue("DevParamVersion", (int)rec.Attribute("DevParamVersion") + 1);
                    break;
                default: return Text("Problems: unknown request " + opt);
            }
            db.Save(DatabasePath);
            return Text("TRUE");
        }
    }
}
