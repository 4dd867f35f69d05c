/*
 * Writes one fixed-size binary record per logged operation into a per-run file under the user's
 * local application data folder. It also shows selected records as coloured lines in a WPF events
 * view, and turns saved files back into readable text. Instance builds the single object: the
 * constructor resolves the folders and creates the empty file. Each Log call fills a LogData,
 * writes it into slot row_count while holding lockObject, then passes it to PostEvent, which
 * formats only a few event opcodes and queues them to the UI dispatcher. ParseLogFile reads the
 * same layout back through ReadFromFile, DataLogToString and OpcodeToString.
 */
using CommonDefLibrary;
using DSPComponent;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;

namespace Shared
{
    /// <summary>
    /// Each constructed object creates its own log file and starts its own slot counter at zero, so
    /// callers are expected to share the object returned by Instance. SW_APPDATA and
    /// IsConsoleApplication are read only by the constructor, so changing them after the first
    /// Instance access has no effect.
    /// </summary>
    public sealed class LogManager
    {
        /// <summary>
        /// Singleton pattern - Gets the instance of the singleton.
        /// </summary>
        /// <value>The instance.</value>
        public static LogManager Instance
        {
            get
            {
                // The lock is taken on every read, not only on the first one, so two threads
                // starting together cannot both see null and build two objects, each with its own
                // file. If the constructor throws, for example because the log file cannot be
                // created, instance stays null and the next access tries again.
                lock (padlock)
                {
                    if (instance == null)
                        instance = new LogManager();
                    return instance;
                }
            }
        }

        /// <summary>
        /// Gets/sets the name of the local appdata folder.
        /// </summary>
        /// <value>The appdata path.</value>
        public static string SW_APPDATA
        { get { return sw_appdata; } set { sw_appdata = value; } }

        /// <summary>
        /// Gets/sets whether it is a console application or not.
        /// </summary>
        /// <value><c>true</c> if this instance is console application; otherwise, <c>false</c>.</value>
        public static bool IsConsoleApplication { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LogManager()
        {
            // The views start as null and are created below only for a non-console process. Every
            // UI path in the class checks them for null, which also means Application.Current is
            // never touched in console mode.
            debuglogUI = null;
            eventsUI = null;
            // bStatus stays false until the log file exists, and Log refuses to write while it is
            // false. bEnable starts as true, so logging is on until EnableLog(false) is called.
            bStatus = false;
            bEnable = true;
            // At High every opcode is recorded; the filtering block in Log runs only when verbose
            // is Low.
            verbose = LogVerbose.High;

            // lockObject is a static field but is assigned here, so the object Log locks on is the
            // one created by the most recent constructor call.
            lockObject = new object();
            
            // init local path var
            logpath = String.Empty;
            logtmp_path = String.Empty;
            appDataFolder = String.Empty;
            filepath = String.Empty;

            // nome di default della cartella appdata
            if (SW_APPDATA == string.Empty || SW_APPDATA == null)
                SW_APPDATA = "Talrotor\\veltaVik";

            // crea le viste di log ed eventi
            if (!IsConsoleApplication)
            {
                // Creating WPF controls requires an STA thread, so in a UI process the first
                // Instance access has to come from such a thread. When IsConsoleApplication is
                // true neither view exists, DebugLogViewer and EventsViewer return null, and every
                // later UI update is skipped.
                debuglogUI = new DebugLogView();
                eventsUI = new SWEventsView();
            }

            // follow init
            string appdata = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            // SW_APPDATA is a relative path placed under LocalApplicationData. The default
            // contains a backslash, so it names two nested folders, and Directory.CreateDirectory
            // below creates every missing level in one call.
            appDataFolder = Path.Combine(appdata, SW_APPDATA);

            // create local appdata folder
            if (!Directory.Exists(appDataFolder))
            {
                // A failure here is swallowed. A missing folder only shows up later, when creating
                // the log file throws out of the constructor.
                try
                {
                    Directory.CreateDirectory(appDataFolder);
                }
                catch (Exception)
                {
                }
            }

            // Only the Log folder is created by this class. The Log_Folder path is only computed
            // and exposed through TmpLogPath.
            logpath = Path.Combine(appDataFolder, "Log");
            logtmp_path = Path.Combine(appDataFolder, "Log_Folder");

            // create local Log folder
            if (!Directory.Exists(logpath))
            {
                // Same silent handling as for the parent folder. If this fails, the FileStream
                // below is what reports it.
                try
                {
                    Directory.CreateDirectory(logpath);
                }
                catch (Exception)
                {
                }
            }

            // scrittura per generare il file log
            row_count = 0;
            // The file name holds the construction time down to the second, in yyyy_MM_dd_HH_mm_ss
            // form inside square brackets. Two objects built within the same second get the same
            // name, and FileMode.Create below empties the earlier file.
            filepath = Path.Combine(logpath, "LOG_[" + DateTime.Now.ToString(@"yyyy_MM_dd_HH_mm_ss") + "].log");
            // FileMode.Create makes an empty file or truncates an existing one. The stream is
            // closed at once, and every Log call reopens the file by path. If this throws, the
            // exception leaves the constructor and bStatus never becomes true.
            FileStream fwrite_head = new FileStream(filepath, FileMode.Create, FileAccess.Write);
            if (fwrite_head != null)
            {
                // From here on Log may write. row_count is 0, so the first record goes to offset
                // 0.
                this.bStatus = true;
                fwrite_head.Close();
            }
        }

        /// <summary>
        /// Get the local path of AppData.
        /// </summary>
        /// <value>The path.</value>
        public string AppDataFolder
        {
            get
            {
                // Set once by the constructor; an empty string would only be seen if the
                // constructor had not finished.
                return appDataFolder;
            }
        }

        /// <summary>
        /// Attiva o disattiva la modalità di log
        /// </summary>
        /// <param name="enable">attiva o disattiva la registrazione del log.</param>
        public void EnableLog(bool enable)
        {
            // This only gates Log: when false, Log returns false without opening the file or
            // posting to the events view. OutDebugString and ClearEvents are not affected.
            bEnable = enable;
        }

        /// <summary>
        /// Get the current log path.
        /// </summary>
        /// <value>The log path.</value>
        public String LogPath
        {
            get
            {
                // The folder that holds this run's file; ParseLogFile can be given any file from
                // it.
                return logpath;
            }
        }

        /// <summary>
        /// Get the current tmp log path.
        /// </summary>
        /// <value>The tmp log path.</value>
        public String TmpLogPath
        {
            get { return logtmp_path; }
        }

        /// <summary>
        /// Get the debug log viewer.
        /// </summary>
        /// <value>The debug log viewer.</value>
        public System.Windows.Controls.UserControl DebugLogViewer
        {
            // Null when IsConsoleApplication was true at construction, so hosts must check before
            // placing it in a window.
            get { return debuglogUI; }
        }

        /// <summary>
        /// Get the events viewer.
        /// </summary>
        /// <value>The events viewer.</value>
        public System.Windows.Controls.UserControl EventsViewer
        {
            // Null in console mode, like DebugLogViewer.
            get { return eventsUI; }
        }




        /// <summary>
        /// Logs the specified opcode with a path.
        /// </summary>
        /// <param name="opcode">The opcode.</param>
        /// <param name="ID">The ID.</param>
        /// <param name="ret">The ret.</param>
        /// <param name="path">The path.</param>
        /// <returns>true if ok, false otherwise</returns>
        public bool Log(uint opcode, int ID, uint ret, string path)
        {
            // Passing 255 as count_val marks the entry as having no parameters. DataLogToString
            // then prints no Params block, so this overload records only opcode, ID, return code
            // and path.
            return Log(opcode, ID, ret, 255, 0, null, 0, null, path, null);
        }

        #region new

        /// <summary>
        /// Logs the specified opcode.
        /// </summary>
        /// <param name="opcode">The opcode.</param>
        /// <param name="ID">The ID.</param>
        /// <param name="ret">The ret.</param>
        /// <param name="count_val">The count_val.</param>
        /// <param name="lv">The lv.</param>
        /// <param name="ch">The ch.</param>
        /// <param name="wParam">The w parameter.</param>
        /// <param name="lParam">The l parameter.</param>
        /// <param name="path">The path.</param>
        /// <param name="data">The data.</param>
        /// <returns><c>true</c> if the entry has been written, <c>false</c> otherwise.</returns>
        public bool Log(uint opcode, int ID, uint ret, byte count_val = 255, int lv = 0, Object ch = null, int wParam = 0, Object lParam = null, string path = null, byte[] data = null)
        {
            // res becomes true only once the log file has been opened for writing; every early
            // return below reports false.
            bool res = false;

            // if disabled exit
            if (!bEnable)
                return res;

            // Guards against an object whose file was never created. At Low verbosity the next
            // block also drops three kinds of entry: opcodes below 0x0100 whose ret is 0, and the
            // repeated DEVICE_GET_LOGENTRY and MISC_SEND_CURRPAGE opcodes. For example, opcode
            // 0x0042 with ret 0 is dropped, while the same opcode with ret 3 is kept.
            if (!this.bStatus)
                return res;

            // skip general logging
            if (verbose == LogVerbose.Low)
            {
                // ignore ACK generals
                if (opcode < 0x0100 && ret == 0)
                    return res;

                // ignore continuous commands - get log entries
                if (opcode == DevOpcode.DEVICE_GET_LOGENTRY)
                    return res;

                // ignore continuous commands - set currpage
                if (opcode == DevOpcode.MISC_SEND_CURRPAGE)
                    return res;
            }

            // creo il formato dati da inserire nel file di log
            LogManager.LogData data_log = new LogManager.LogData();

            // time
            data_log.timestamp = DateTime.Now.ToFileTime();
            // The timestamp just set is a Windows file time: 100-nanosecond ticks since 1601 UTC.
            // PostEvent and DataLogToString turn it back into local time with
            // DateTime.FromFileTime.
            data_log.opcode = opcode;
            data_log.ID = ID;
            data_log.ret = ret;
            // count_val is widened from the byte parameter to an Int32 field, so it still takes
            // four bytes in the record.
            data_log.count_val = count_val;
            data_log.lv = lv;

            // ch must be a boxed int, because the cast unboxes. A boxed long or uint throws
            // InvalidCastException here, before anything is written. When ch is null the field
            // keeps its default of 0.
            if (ch != null)
                data_log.ch = (int)ch;
            // After wParam, a null lParam becomes a boxed Int32 0 and any other value is stored as
            // given. PostEvent unboxes it as Int32 for the serial-number opcodes, and the
            // device-event opcodes expect a byte[] instead.
            data_log.wParam = wParam;

            // params
            if (lParam == null)
                data_log.lParam = (Int32)0;
            else
                data_log.lParam = lParam;

            // path
            if (path != null)
            {
                path.Trim(new Char[1]);
                // The path is copied character by character into the 261-slot array, and longer
                // paths are cut. For example, a 300-character path keeps its first 261 characters
                // and has no zero after them. Unused slots stay '\0', which is how PostEvent and
                // DataLogToString tell that no path was given.
                char[] c = path.ToCharArray();
                int len = Math.Min(c.Length, data_log.path.Length);
                Array.Copy(c, data_log.path, len);
            }

            // data
            if (data != null)
            {
                // data is cut to the buffer's length, and shorter input leaves the remaining bytes
                // zero. It goes only to the file; PostEvent never reads it.
                int len = Math.Min(data.Length, data_log.data.Length);
                Array.Copy(data, data_log.data, len);
            }

            // The lock makes reading row_count, seeking, writing and incrementing one step, so
            // concurrent callers get consecutive slots. Posting to the UI happens after the lock
            // is released.
            lock (lockObject)
            {
                // The file is reopened by path on every call and closed before the lock is
                // released, so no handle stays open between entries. FileMode.Open throws if the
                // file has been deleted or is locked by another process, and that exception is not
                // caught here.
                FileStream fwrite_data = new FileStream(this.filepath, FileMode.Open);
                if (fwrite_data != null)
                {
                    // Each record has a fixed slot: slot n starts at byte n × StructSize, so the
                    // fourth entry (row_count 3) is written from byte 1200. ParseLogFile reads
                    // records one after another without seeking, so the bytes WriteInFile writes
                    // must add up to exactly StructSize.
                    try
                    {
                        // posizionamento sulla riga corrente
                        fwrite_data.Seek(row_count * LogData.StructSize, SeekOrigin.Begin);

                        // il writer per la scrittura
                        BinaryWriter bw = new BinaryWriter(fwrite_data);
                        // Closing the BinaryWriter also closes the stream under it, so the later
                        // Close on fwrite_data has nothing left to do.
                        data_log.WriteInFile(bw);
                        bw.Close();

                        // row_count moves on only after a write that did not throw. A failed write
                        // leaves its slot to be overwritten by the next call.
                        row_count++;
                    }
                    catch
                    {
                        // dummy
                    }

                    fwrite_data.Close();
                    // res is set after the try block, so it reports that the file was opened,
                    // including when the write inside the block threw.
                    res = true;
                }
            }

            // PostEvent runs outside the lock and whatever the write's outcome. An exception
            // thrown while formatting a device event propagates out of Log after the record has
            // already been written.
            PostEvent(data_log);

            return res;
        }

        #endregion

        /// <summary>
        /// Clears the events.
        /// </summary>
        public void ClearEvents()
        {
            // In a console process eventsUI is null, so nothing is queued and Application.Current
            // is never touched.
            if (eventsUI == null)
                return;

            // UI access
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // Runs later on the UI thread at Background priority, after any NewEvent calls
                // queued before it at the same priority.
                eventsUI.ClearEvents();
            }));
        }


        /// <summary>
        /// Posts the event.
        /// </summary>
        /// <param name="log">The log.</param>
        private void PostEvent(LogData log)
        {
            // event_string stays empty and local_time stays at the current time unless a branch
            // fills them in. A branch that rejects its input still reaches the posting step and
            // sends an empty line; only opcodes matched by no branch return without posting.
            string event_string = string.Empty;
            DateTime local_time = DateTime.Now;
            // Default colour for application-level lines; only the device-log branch picks a
            // different one.
            string color = Shared.LogManager.ThemeLogEvent.SW_EVENT;

            // Connection result: a ret of 0 means success. The device's 64-bit serial number is
            // rebuilt from the two 32-bit values stored in lParam and wParam.
            if (log.opcode == (uint)Opcode.SW_SYNCDEVEVENT_END)
            {
                color = Shared.LogManager.ThemeLogEvent.SW_EVENT;

                // local time
                local_time = DateTime.FromFileTime(log.timestamp);
                // The line's time is when the entry was logged, not when the UI shows it.
                string sn = string.Empty;

                // lParam's four bytes fill id[0..3] and wParam's fill id[4..7]. On a little-endian
                // machine lParam is therefore the low half: lParam 0x00000002 with wParam
                // 0x00000001 gives serial 0x0000000100000002. The (Int32) cast unboxes, so lParam
                // must hold a boxed Int32; Log replaces null with 0.
                byte[] high = (BitConverter.GetBytes((Int32)log.lParam));
                byte[] low = (BitConverter.GetBytes(log.wParam));
                byte[] id = new byte[8];
                Array.Copy(high, 0, id, 0, 4);
                Array.Copy(low, 0, id, 4, 4);
                UInt64 serialnbr = BitConverter.ToUInt64(id, 0);
                // A failed connection or a zero serial number leaves the line empty.
                if (log.ret == 0 && serialnbr > 0)
                {
                    Utility.CreateSNString(serialnbr, ref sn, false);

                    // With no name in path the line reads 'SN: Connected (ip: a.b.c.d)'. The
                    // address is taken from ID lowest byte first, so ID 0x0A01A8C0 prints
                    // 192.168.1.10. The top-byte mask is a uint literal, so that expression is
                    // computed as long and a negative ID still gives 0 to 255 for the last octet.
                    if (log.path[0] == 0)
                    {
                        event_string += sn + ": Connected (ip: " + ((log.ID & 0x000000ff)).ToString() + "." + ((log.ID & 0x0000ff00) >> 8).ToString() + "." + ((log.ID & 0x00ff0000) >> 16).ToString() + "." + ((log.ID & 0xff000000) >> 24).ToString() + ")";
                    }
                    else
                    {
                        // prendo il nome dal path
                        string name = new String(log.path);
                        // Trimming '\0' drops the unused end of the 261-slot array and leaves the
                        // device name. The name is then shown together with the address and serial
                        // number.
                        name = name.Trim(new Char[1]);
                        event_string += name + ": Connected (ip: " + ((log.ID & 0x000000ff)).ToString() + "." + ((log.ID & 0x0000ff00) >> 8).ToString() + "." + ((log.ID & 0x00ff0000) >> 16).ToString() + "." + ((log.ID & 0xff000000) >> 24).ToString() + "; SN: " + sn + ")";
                    }
                }

            }
            else if (log.opcode == (uint)Opcode.SW_MANPROD_LEDEND || log.opcode == (uint)Opcode.SW_MANPROD_FINALIZEEND ||
                     log.opcode == (uint)Opcode.SW_MANPROD_UPDATEEND || log.opcode == (uint)Opcode.SW_MANPROD_STANDBYEND)
            {
                // Production-step results: unlike the connection branch, ret does not decide
                // whether a line is made, only which result suffix it gets.
                color = Shared.LogManager.ThemeLogEvent.SW_EVENT;

                // local time
                local_time = DateTime.FromFileTime(log.timestamp);
                string sn = string.Empty;

                // Same serial layout as above: lParam supplies the low half and wParam the high
                // half.
                byte[] high = (BitConverter.GetBytes((Int32)log.lParam));
                byte[] low = (BitConverter.GetBytes(log.wParam));
                byte[] id = new byte[8];
                Array.Copy(high, 0, id, 0, 4);
                Array.Copy(low, 0, id, 4, 4);
                UInt64 serialnbr = BitConverter.ToUInt64(id, 0);
                // Only a zero serial suppresses the line here.
                if(serialnbr > 0)
                {
                    Utility.CreateSNString(serialnbr, ref sn, false);

                    // Each of the four opcodes adds its own step label. Exactly one matches,
                    // because this branch is entered only for these four.
                    event_string += sn;

                    if (log.opcode == (uint)Opcode.SW_MANPROD_LEDEND)
                        event_string += ": Test LED";
                    if (log.opcode == (uint)Opcode.SW_MANPROD_FINALIZEEND)
                        event_string += ": Finalization";
                    if (log.opcode == (uint)Opcode.SW_MANPROD_UPDATEEND)
                        event_string += ": Update FW & Config";                                               
                    if (log.opcode == (uint)Opcode.SW_MANPROD_STANDBYEND)
                        event_string += ": Test Standby";                                               


                    // X2 pads to at least two hex digits: ret 5 gives ' -> ERROR 0x05' and ret
                    // 0x1A3 gives ' -> ERROR 0x1A3'.
                    if (log.ret == 0)
                        event_string += " -> SUCCESSFUL";
                    else
                        event_string += " -> ERROR 0x" + log.ret.ToString("X2");                    
                }
            }
            else if (log.opcode == (uint)Opcode.SW_STANDBYDEVICE_EVENT)
            {
                // Standby change: ID holds the direction, where 1 means entering standby and any
                // other value means resuming. The device is named by path when one was given,
                // otherwise by serial number.
                color = Shared.LogManager.ThemeLogEvent.SW_EVENT;

                // local time
                local_time = DateTime.FromFileTime(log.timestamp);
                string sn = string.Empty;

                byte[] high = (BitConverter.GetBytes((Int32)log.lParam));
                byte[] low = (BitConverter.GetBytes(log.wParam));
                byte[] id = new byte[8];
                Array.Copy(high, 0, id, 0, 4);
                Array.Copy(low, 0, id, 4, 4);
                UInt64 serialnbr = BitConverter.ToUInt64(id, 0);

                // As with connections, a non-zero ret or a zero serial leaves the line empty.
                if (log.ret == 0 && serialnbr > 0)
                {
                    Utility.CreateSNString(serialnbr, ref sn, false);

                    // prendo il nome dal path
                    if (log.path[0] == 0)
                    {
                        event_string += sn;
                    }
                    else
                    {
                        // prendo il nome dal path
                        string name = new String(log.path);
                        name = name.Trim(new Char[1]);
                        event_string += name;
                    }

                    // Only the exact value 1 counts as entering standby; 0, 2 or a negative ID all
                    // print the resume text.
                    if(log.ID == 0x01)
                    {
                        event_string += ": go into Standby";
                    }
                    else
                    {
                        event_string += ": resume from Standby";
                    }
                }
            }
            else if (log.opcode == (uint)Opcode.SW_EXTERNALCONNECTION)
            {
                // Link to external software, built like the standby branch: an ID of 1 prints
                // 'Connected', any other value prints 'Disconnected'.
                color = Shared.LogManager.ThemeLogEvent.SW_EVENT;

                // local time
                local_time = DateTime.FromFileTime(log.timestamp);
                string sn = string.Empty;

                byte[] high = (BitConverter.GetBytes((Int32)log.lParam));
                byte[] low = (BitConverter.GetBytes(log.wParam));
                byte[] id = new byte[8];
                Array.Copy(high, 0, id, 0, 4);
                Array.Copy(low, 0, id, 4, 4);
                UInt64 serialnbr = BitConverter.ToUInt64(id, 0);

                // Requires ret 0 and a non-zero serial, like the standby and connection branches.
                if (log.ret == 0 && serialnbr > 0)
                {
                    Utility.CreateSNString(serialnbr, ref sn, false);

                    // prendo il nome dal path
                    if (log.path[0] == 0)
                    {
                        event_string += sn;
                    }
                    else
                    {
                        // prendo il nome dal path
                        string name = new String(log.path);
                        name = name.Trim(new Char[1]);
                        event_string += name;
                    }

                    if (log.ID == 0x01)
                    {
                        event_string += ": Connected to external software";
                    }
                    else
                    {
                        event_string += ": Disconnected from external software";
                    }
                }
            }
            else if (log.opcode == (uint)Opcode.SW_DISCONNECTDEVICE_EVENT)
            {
                // Disconnection: here ID alone holds the serial number, and entries for the group
                // whose serial is zero are not shown.
                bool isBPGroup = false;

                string sn = string.Empty;
                color = Shared.LogManager.ThemeLogEvent.SW_EVENT;
                if (log.path[0] == 0)
                {
                    // Only ID's four bytes are copied, so the upper half of the serial is zero and
                    // the result never exceeds 0xFFFFFFFF. CreateSNString is called even when the
                    // serial is 0.
                    byte[] b = (BitConverter.GetBytes(log.ID));
                    byte[] id = new byte[8];
                    Array.Copy(b, 0, id, 0, 4);
                    UInt64 serialnbr = BitConverter.ToUInt64(id, 0);
                    Utility.CreateSNString(serialnbr, ref sn, false);

                    // check se è il BP group
                    if (serialnbr == 0)
                        isBPGroup = true;
                }
                else
                {
                    // When a name is present, a name containing '0000-' marks the group instead of
                    // a zero serial.
                    sn = new String(log.path);
                    sn = sn.Trim(new Char[1]);

                    if (sn.Contains("0000-"))
                        isBPGroup = true;
                }

                // For the group, event_string stays empty and local_time stays at the current
                // time, yet the posting step still runs.
                if (isBPGroup == false)
                {
                    local_time = DateTime.FromFileTime(log.timestamp);
                    event_string += sn + ": Disconnected";
                }
            }
            else if (log.opcode == (uint)Opcode.SW_DEVICEEVENT || log.opcode == (uint)Opcode.SW_DEVICEEVENT_ASYNC)
            {
                // Device log entry: lParam must hold the raw entry as a byte[]. The as cast turns
                // anything else into null, and data_raw.Length then throws NullReferenceException.
                // The entry also needs at least 8 bytes, or creating tmp fails on a negative size.
                String name = String.Empty;

                byte[] data_raw = log.lParam as byte[];

                int id_log = 0;
                int id_flags = 0;
                NtpTimeMan ntp_time = new NtpTimeMan();
                // The wrapper decodes the entry's log id, flags and time fields from data_raw into
                // the three ref and object arguments.
                DSPWrapper.ParseLogData_Wrapper(data_raw, ref id_log, ref id_flags, ntp_time);

                // The first 8 bytes are skipped before the text conversion. A 20-byte entry, for
                // example, passes its last 12 bytes to GetTextLogDataEntry, whose return value
                // marks a fault.
                int offset = 8;
                String stringa = string.Empty;
                byte[] tmp = new byte[data_raw.Length - offset];
                Array.Copy(data_raw, offset, tmp, 0, data_raw.Length - offset);                
                bool isfault = Utility.GetTextLogDataEntry(id_log, id_flags, tmp, ref stringa);

                // UTC -> Local
                DateTime myDateTime = new DateTime((int)ntp_time.year, (int)ntp_time.month, (int)ntp_time.day, (int)ntp_time.hour, (int)ntp_time.min, (int)ntp_time.sec, DateTimeKind.Utc);
                // The device time was built as UTC and is converted to local time here. A field
                // outside DateTime's ranges, such as month 0, has already thrown
                // ArgumentOutOfRangeException from the constructor above, out of PostEvent and so
                // out of Log.
                local_time = TimeZoneInfo.ConvertTimeFromUtc(myDateTime, TimeZoneInfo.Local);

                // With no name in path, the device is named by a serial built from ID alone, as in
                // the disconnection branch.
                if (log.path[0] == 0)
                {
                    byte[] b = (BitConverter.GetBytes(log.ID));
                    byte[] id = new byte[8];
                    Array.Copy(b, 0, id, 0, 4);
                    UInt64 serialnbr = BitConverter.ToUInt64(id, 0);
                    Utility.CreateSNString(serialnbr, ref name, false);
                }
                else
                {
                    name = new String(log.path);
                    name = name.Trim(new Char[1]);
                }

                // async device event
                if (log.opcode == (uint)Opcode.SW_DEVICEEVENT_ASYNC)
                {
                    // Asynchronous entries are listed at the time they arrive, with the device's
                    // own time written into the text, as in '  **[dd/MM/yy HH:mm:ss<tab>name:
                    // ENTRY text]'. Synchronous entries keep the device time as the line's time.
                    DateTime time = local_time;
                    local_time = DateTime.Now;

                    color = Shared.LogManager.ThemeLogEvent.DEVICE_ASYNC_EVENT;
                    event_string += "  **[";
                    event_string += time.ToString(@"dd/MM/yy HH:mm:ss") + "\t";
                    event_string += name + ": " + IDEntryToString(id_log) + " " + stringa;
                    event_string += "]";
                }
                else
                {
                    color = Shared.LogManager.ThemeLogEvent.DEVICE_EVENT;
                    event_string += name + ": " + IDEntryToString(id_log) + " " + stringa;
                }

                // The fault colour replaces both device colours, so a faulty asynchronous entry
                // still shows the bracketed layout but in red.
                if (isfault)
                {
                    color = Shared.LogManager.ThemeLogEvent.FAULT;
                }
            }
            else
                return;

            // Opcodes matched by no branch have already returned; this check only skips posting in
            // a console process.
            if (eventsUI == null)
                return;

            // UI access
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // The closure captures these locals, which do not change after this point, so the
                // queued call shows the final text and colour.
                if (eventsUI != null)
                    eventsUI.NewEvent(local_time, event_string, color);
            }));
        }


        /// <summary>
        /// Outs the debug string.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="bFromLOGFunct">Indicates whether output from Log function or not.</param>
        public void OutDebugString(string str, bool bFromLOGFunct = false)
        {
            // Debug text is shown only once the admin settings are loaded and the debug view
            // exists and is visible. Otherwise the string is dropped, not queued for later.
            AdminSettingsManager adminSettings = AdminSettingsManager.Instance;

            if (adminSettings == null)
                return;

            if (!adminSettings.IsLoaded)
                return;

            if (this.debuglogUI == null)
                return;

            if (!this.debuglogUI.IsVisible)
                return;

            // UI access
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // The conditions are checked again on the UI thread, because they can change
                // between queuing and running.
                if (adminSettings != null)
                {
                    // bFromLOGFunct is passed negated as UpdateUI's second argument.
                    if (adminSettings.IsLoaded && this.debuglogUI != null)
                        this.debuglogUI.UpdateUI(str, !bFromLOGFunct);
                }
            }));
        }



        /// <summary>
        /// Conversion from log struct to string
        /// </summary>
        /// <param name="filename">path of the file</param>
        /// <param name="strlist">string list.</param>
        /// <returns>The number of rows read.</returns>
        public int ParseLogFile(string filename, List<string> strlist)
        {
            // nRows counts only complete records: the file length is divided by StructSize using
            // integer division. A 1250-byte file gives 3 rows and its last 50 bytes are ignored;
            // an empty file gives 0.
            long nRows = 0; // numero di righe del file di log

            // Opening a missing file throws FileNotFoundException, which is not caught. Reading
            // the current run's file works only while Log is not holding it open.
            FileStream fread = new FileStream(filename, FileMode.Open, FileAccess.Read);
            if (fread != null)
            {
                // stream di lettura e writer
                BinaryReader bw = new BinaryReader(fread);

                // Long division, narrowed to int only on return.
                nRows = fread.Length / LogData.StructSize;

                // Records are read one after another without seeking, so this depends on every
                // stored record being exactly StructSize bytes long.
                for (int i = 0; i < nRows; i++)
                {
                    // data struct
                    LogData ld = new LogData();
                    ld.ReadFromFile(bw);

                    // conversione in stringa
                    string stringa = String.Empty;
                    DataLogToString(ld, out stringa);

                    // add to list
                    strlist.Add(stringa);
                }

                // Lines were appended to strlist, which is never cleared, so several files can be
                // collected into one list. Closing the reader also closes the stream.
                bw.Close();
                fread.Close();
            }

            // Equals the number of lines added, because each complete record adds one line even
            // when its conversion failed part way.
            return (int)nRows;
        }

        /// <summary>
        /// Converts the data struct to a string.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="stringa">The stringa.</param>
        private void DataLogToString(LogData log, out string stringa)
        {
            // stringa is extended step by step, so if an exception occurs the text built up to
            // that point is kept.
            stringa = String.Empty;

            try
            {
                // time
                DateTime local_time = DateTime.FromFileTime(log.timestamp);
                // FromFileTime gives local time with milliseconds, matching the ToFileTime value
                // stored by Log.
                stringa = local_time.ToString(@"dd/MM/yyyy HH:mm:ss.fff");

                // opcode
                stringa += "\tOPCODE = " + String.Format("{0,50}", OpcodeToString(log.opcode));
                // The opcode name is right-aligned in 50 characters, followed by the raw value in
                // at least four hex digits. An unknown opcode gives a single space padded to 50
                // characters before, for example, ' [0x0102]'.
                stringa += " [0x" + log.opcode.ToString("X4") + "]";

                // ID
                stringa += "\tDevID = 0x" + log.ID.ToString("X8");

                // return value
                stringa += "\tMsgRet = 0x" + log.ret.ToString("X4");

                //count_val
                if (log.count_val != 0x0FF)
                {
                    // A count_val of 0xFF means no parameters were given (the short Log overload),
                    // and the whole block this line belongs to is skipped. A count_val of 0 hides
                    // only the count.
                    if (log.count_val != 0)
                        stringa += "\tcount = " + log.count_val;

                    // Records read from a file always hold a boxed Int32 in lParam, so v is its
                    // value. Any other type, such as a byte[] from an in-memory entry, prints as
                    // 0.
                    int v = 0;
                    if (log.lParam is Int32 || log.lParam is UInt32)
                        v = Convert.ToInt32(log.lParam);

                    // Negative values print in two's complement at full width, so ch -1 gives
                    // 0xFFFFFFFF instead of four digits.
                    stringa += "\tParams = {0x" + log.lv.ToString("X2") + ",0x" + log.ch.ToString("X4") + ",0x" + log.wParam.ToString("X4") + ",0x" + v.ToString("X4") + "}";
                }

                // path
                if (log.path[0] != 0 && log.path[1] != 0)
                {
                    // The path is printed only when its first two characters are both non-zero, so
                    // a one-character path is left out.
                    string path_str = new String(log.path);
                    path_str = path_str.Trim(new Char[1]);

                    stringa += "\tPath = " + path_str;
                }
            }
            catch
            {
                // dummy
            }
        }

        /// <summary>
        /// Splits a device log id: bits 8 to 15 give the log type, the low byte gives the entry,
        /// and higher bits are ignored. For example, 0x0305 gives type 0x0300 and entry 0x05. The
        /// name of the first matching constant is returned, and an unknown type or entry returns
        /// the empty string.
        /// </summary>
        public static string IDEntryToString(int id)
        {
            int log_type = id & 0xFF00;
            int log_id = id & 0x000000FF;

            // Device-log and device-event ids share one entry table; software logs have their own.
            if (log_type == DevLogOpcode.LOGTYPE_DEVLOG ||
                log_type == DevLogOpcode.LOGTYPE_DEVICEEVENT)
            {
                // device logs

                if (log_id == DevLogOpcode.TIMER_START)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.TIMER_START);

                // Each test compares a low byte with one constant, so a constant above 0xFF could
                // never match here.
                if (log_id == DevLogOpcode.FACTORY_DEF)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.FACTORY_DEF);

                if (log_id == DevLogOpcode.PRESET_RESET)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.PRESET_RESET);

                if (log_id == DevLogOpcode.TS_UPDATED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.TS_UPDATED);

                if (log_id == DevLogOpcode.FACTORY_DEF_AUTO)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.FACTORY_DEF_AUTO);

                if (log_id == DevLogOpcode.IP_CHANGED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.IP_CHANGED);

                if (log_id == DevLogOpcode.IP_ASSIGNED_BY_DHCP)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.IP_ASSIGNED_BY_DHCP);

                if (log_id == DevLogOpcode.FINALIZED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.FINALIZED);

                if (log_id == DevLogOpcode.PRESET_SAVED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.PRESET_SAVED);

                if (log_id == DevLogOpcode.PRESET_LOADED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.PRESET_LOADED);

                if (log_id == DevLogOpcode.DSP_START)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.DSP_START);

                if (log_id == DevLogOpcode.AUTOFINALIZE)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.AUTOFINALIZE);

                if (log_id == DevLogOpcode.SW_CONNECTED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.SW_CONNECTED);

                if (log_id == DevLogOpcode.SW_DISCONNECTED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.SW_DISCONNECTED);

                if (log_id == DevLogOpcode.EXT_CONNECTED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.EXT_CONNECTED);

                if (log_id == DevLogOpcode.EXT_DISCONNECTED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.EXT_DISCONNECTED);

                if (log_id == DevLogOpcode.IP_SWTCP_RESTART)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.IP_SWTCP_RESTART);

                if (log_id == DevLogOpcode.DSP_START_ERR)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.DSP_START_ERR);

                if (log_id == DevLogOpcode.EXCEPTION)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.EXCEPTION);

                if (log_id == DevLogOpcode.ACK_NOT_OK)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.ACK_NOT_OK);

                if (log_id == DevLogOpcode.WDT_EXPIRED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.WDT_EXPIRED);

                if (log_id == DevLogOpcode.BT_UART_RX)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.BT_UART_RX);

                if (log_id == DevLogOpcode.BT_UART_TX)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.BT_UART_TX);

                if (log_id == DevLogOpcode.POWERON)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.POWERON);

                if (log_id == DevLogOpcode.MCU_START)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.MCU_START);

                // Tests run in order and the first match returns; if two constants had the same
                // value, the later one would never be reached.
                if (log_id == DevLogOpcode.DSP_START_R549)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.DSP_START_R549);

                if (log_id == DevLogOpcode.DSP_START_ERR_R549)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.DSP_START_ERR_R549);

                if (log_id == DevLogOpcode.ACK_EVALIR)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.ACK_EVALIR);

                if (log_id == DevLogOpcode.IP_AUTO_ASSIGNED)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.IP_AUTO_ASSIGNED);

                if (log_id == DevLogOpcode.STANDBY)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.STANDBY);

                if (log_id == DevLogOpcode.FAN_STATUS)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.FAN_STATUS);

                if (log_id == DevLogOpcode.RUNNING)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.RUNNING);

                if (log_id == DevLogOpcode.POWER_STATUS)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.POWER_STATUS);

                if (log_id == DevLogOpcode.DANTE_STATUS)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.DANTE_STATUS);

                if (log_id == DevLogOpcode.AMP_STATUS)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.AMP_STATUS);

                if (log_id == DevLogOpcode.DSP_START_ERR_R824)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.DSP_START_ERR_R824);

                // A new entry needs its own test here. An id with no test gets the empty string,
                // and PostEvent then shows only the name and the converted text.
                if (log_id == DevLogOpcode.POWERON_R854)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.POWERON_R854);

                if (log_id == DevLogOpcode.MCU_START_R854)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.MCU_START_R854);

                if (log_id == DevLogOpcode.DSP_START_R854)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.DSP_START_R854);

                if (log_id == DevLogOpcode.DSP_START_ERR_R854)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.DSP_START_ERR_R854);

                if (log_id == DevLogOpcode.SET_AUDIODATA)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.SET_AUDIODATA);

                if (log_id == DevLogOpcode.MEMORY_STATUS)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.MEMORY_STATUS);

                if (log_id == DevLogOpcode.SWITCH_FW)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.SWITCH_FW);

                if (log_id == DevLogOpcode.AUTOTEST_FLASH_REP)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.AUTOTEST_FLASH_REP);

                if (log_id == DevLogOpcode.MCU_RESUME)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.MCU_RESUME);

                if (log_id == DevLogOpcode.REQ_DHCPADDR)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.REQ_DHCPADDR);
                
                // Last device-side entry; after it both device types fall through to the
                // empty-string return.
                if (log_id == DevLogOpcode.RESET_STATS)
                    return MemberInfoGetting.GetMemberName(() => DevLogOpcode.RESET_STATS);
            }
            else if (log_type == DevLogOpcode.LOGTYPE_SWLOG)
            {
                // software logs

                if (log_id == ((int)Opcode.SW_SYNCDEVEVENT_END & 0xFF))
                    return MemberInfoGetting.GetMemberName(() => Opcode.SW_SYNCDEVEVENT_END);

                // Software entries are matched on the low byte of the Opcode value, so two Opcode
                // members with the same low byte would both resolve to the first one listed.
                if (log_id == ((int)Opcode.SW_AMPLIFIERCHANGING & 0xFF))
                    return MemberInfoGetting.GetMemberName(() => Opcode.SW_AMPLIFIERCHANGING);

                if (log_id == ((int)Opcode.SW_UPDATEFW_START & 0xFF))
                    return MemberInfoGetting.GetMemberName(() => Opcode.SW_UPDATEFW_START);
            }

            // Returned for unknown types and entries; callers print it without a placeholder.
            return "";
        }

        /// <summary>
        /// Maps a logged opcode to the name used in the text dump by testing constants in order and
        /// returning the first match. The device-protocol constants come first, the application
        /// Opcode members after them.
        /// </summary>
        private string OpcodeToString(uint id)
        {
            // GetMemberName receives the lambda's expression tree. A const field is inlined as a
            // ConstantExpression and returns its value's ToString, while a static field or
            // property returns its declared name.
            if(id == DevOpcode.AMPLI_ACK_AVAILABLE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.AMPLI_ACK_AVAILABLE);

            if (id == DevOpcode.AMPLI_GET_AVAILABLE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.AMPLI_GET_AVAILABLE);

            if (id == DevOpcode.BROADCAST_SET_ETHINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.BROADCAST_SET_ETHINFO);

            if (id == DevOpcode.DEVICE_ACK_BOARDCURRSTATUS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_ACK_BOARDCURRSTATUS);

            if (id == DevOpcode.DEVICE_ACK_BOARDGAIN)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_ACK_BOARDGAIN);

            if (id == DevOpcode.DEVICE_ACK_DSPREADY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_ACK_DSPREADY);

            // Values compared as 0xA000 plus a constant match opcodes logged with that offset. The
            // printed name is still the bare constant's, so a constant k logged as 0xA000 + k
            // shows k's name.
            if (id == 0xA000 + DevOpcode.DEVICE_GET_BOARDCURRSTATUS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_GET_BOARDCURRSTATUS);

            if (id == 0xA000 + DevOpcode.DEVICE_GET_BOARDGAIN)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_GET_BOARDGAIN);

            if (id == 0xA000 + DevOpcode.DEVICE_GET_DSPREADY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_GET_DSPREADY);

            // DEVICE_GET_LOGENTRY and MISC_SEND_CURRPAGE are skipped by Log at Low verbosity but
            // are still named here, for files written at other levels.
            if (id == DevOpcode.DEVICE_GET_LOGENTRY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_GET_LOGENTRY);

            if (id == 0xA000 + DevOpcode.DEVICE_SET_BOARDGAIN)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_BOARDGAIN);

            if (id == 0xA000 + DevOpcode.DEVICE_SET_FANSPEED)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_FANSPEED);
                       
            if (id == DevOpcode.DEVINFO_ACK_ADVBOARDINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_ACK_ADVBOARDINFO);

            if (id == DevOpcode.DEVINFO_ACK_AUDIODATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_ACK_AUDIODATA);

            if (id == DevOpcode.DEVINFO_ACK_BOARDINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_ACK_BOARDINFO);

            if (id == DevOpcode.DEVINFO_ACK_FWINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_ACK_FWINFO);

            if (id == DevOpcode.DEVINFO_ACK_IDNAME)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_ACK_IDNAME);

            if (id == DevOpcode.DEVINFO_ACK_IOINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_ACK_IOINFO);

            if (id == DevOpcode.DEVINFO_GET_ADVBOARDINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_GET_ADVBOARDINFO);

            if (id == DevOpcode.DEVINFO_GET_AUDIODATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_GET_AUDIODATA);

            if (id == DevOpcode.DEVINFO_GET_BOARDINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_GET_BOARDINFO);

            if (id == DevOpcode.DEVINFO_GET_FWINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_GET_FWINFO);

            if (id == DevOpcode.DEVINFO_GET_IDNAME)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_GET_IDNAME);

            if (id == DevOpcode.DEVINFO_GET_IOINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_GET_IOINFO);

            if (id == 0xA000 + DevOpcode.DEVINFO_GET_INREFLVL)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_GET_INREFLVL);

            if (id == 0xA000 + DevOpcode.DEVINFO_GET_OUTREFLVL)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_GET_OUTREFLVL);

            if (id == DevOpcode.DEVINFO_SET_ADVBOARDINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_SET_ADVBOARDINFO);

            if (id == DevOpcode.DEVINFO_SET_AUDIODATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_SET_AUDIODATA);

            if (id == DevOpcode.DEVINFO_SET_BOARDINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_SET_BOARDINFO);

            if (id == DevOpcode.DEVINFO_SET_IOINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVINFO_SET_IOINFO);

            if (id == DevOpcode.DISPLAY_SEND_FREEZE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DISPLAY_SEND_FREEZE);

            if (id == DevOpcode.GENERATE_PININ_SETDATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.GENERATE_PININ_SETDATA);

            if (id == DevOpcode.GENERATE_PINOUT_SETDATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.GENERATE_PINOUT_SETDATA);

            if (id == DevOpcode.GROUP_ACK_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.GROUP_ACK_DATA);

            if (id == DevOpcode.GROUP_ACK_DEVLIST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.GROUP_ACK_DEVLIST);

            if (id == DevOpcode.GROUP_GET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.GROUP_GET_DATA);

            if (id == DevOpcode.GROUP_GET_DEVLIST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.GROUP_GET_DEVLIST);

            if (id == DevOpcode.GROUP_SET_DEVLIST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.GROUP_SET_DEVLIST);

            if (id == DevOpcode.GROUP_SET_LABEL)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.GROUP_SET_LABEL);

            if (id == DevOpcode.IDENT_ACK_ANCPATH)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IDENT_ACK_ANCPATH);

            if (id == DevOpcode.IDENT_ACK_IR)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IDENT_ACK_IR);

            if (id == DevOpcode.IDENT_ACK_IRWARNING)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IDENT_ACK_IRWARNING);

            if (id == DevOpcode.IDENT_GET_ANCPATH)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IDENT_GET_ANCPATH);

            if (id == DevOpcode.IDENT_GET_IR)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IDENT_GET_IR);

            if (id == DevOpcode.IDENT_SEND_AEQSTART)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IDENT_SEND_AEQSTART);

            if (id == DevOpcode.IDENT_SEND_NMPATH_DLY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IDENT_SEND_NMPATH_DLY);

            if (id == DevOpcode.IDENT_SET_ANCPATH)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IDENT_SET_ANCPATH);

            if (id == DevOpcode.INMOD_ACK_ANCWFILTER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_ACK_ANCWFILTER);

            if (id == DevOpcode.INMOD_ACK_CONF)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_ACK_CONF);

            if (id == DevOpcode.INMOD_ACK_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_ACK_DATA);

            if (id == DevOpcode.INMOD_GET_ANCWFILTER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_GET_ANCWFILTER);

            if (id == DevOpcode.INMOD_GET_CONF)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_GET_CONF);

            if (id == DevOpcode.INMOD_GET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_GET_DATA);

            if (id == DevOpcode.INMOD_SET_ANC)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_ANC);

            if (id == DevOpcode.INMOD_SET_ANCWFILTER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_ANCWFILTER);

            if (id == DevOpcode.INMOD_SET_CONFIG)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_CONFIG);

            if (id == DevOpcode.INMOD_SET_ENABLEANDCONFIG)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_ENABLEANDCONFIG);
            
            if (id == DevOpcode.INMOD_SET_EQ)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_EQ);

            if (id == DevOpcode.INMOD_SET_EQMULTI)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_EQMULTI);

            if (id == DevOpcode.INMOD_SET_GAINDELAY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_GAINDELAY);

            if (id == DevOpcode.INMOD_SET_IIRFILTER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_IIRFILTER);

            if (id == DevOpcode.INMOD_SET_NMASKING)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_NMASKING);

            // Another offset group; the same constant compared without the offset would not match
            // these records.
            if (id == 0xA000 + DevOpcode.INMOD_SET_RACE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_RACE);

            if (id == 0xA000 + DevOpcode.INMOD_SET_SPATIALIZER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_SPATIALIZER);

            if (id == 0xA000 + DevOpcode.INMOD_SET_UPMIXER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_UPMIXER);

            if (id == DevOpcode.INMOD_SET_VBASS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_VBASS);

            if (id == 0xA000 + DevOpcode.IOMOD_SET_BYPASSALL)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_SET_BYPASSALL);

            if (id == DevOpcode.LICENCE_ACK_ARRAY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.LICENCE_ACK_ARRAY);

            if (id == DevOpcode.LICENCE_GET_ARRAY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.LICENCE_GET_ARRAY);

            if (id == DevOpcode.LICENCE_SEND_ARRAY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.LICENCE_SEND_ARRAY);

            if (id == DevOpcode.LIVEMEM_ACK_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.LIVEMEM_ACK_DATA);

            if (id == DevOpcode.LIVEMEM_GET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.LIVEMEM_GET_DATA);

            if (id == DevOpcode.LIVEMEM_SEND_CLEAR)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.LIVEMEM_SEND_CLEAR);

            if (id == DevOpcode.LIVEMEM_SEND_COPY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.LIVEMEM_SEND_COPY);

            if (id == DevOpcode.LIVEMEM_SET_CURRENT)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.LIVEMEM_SET_CURRENT);

            if (id == DevOpcode.LIVEMEM_SET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.LIVEMEM_SET_DATA);

            if (id == DevOpcode.MISC_ACK_ETHINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_ACK_ETHINFO);

            if (id == DevOpcode.MISC_ACK_LIVEMASTERGAIN)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_ACK_LIVEMASTERGAIN);

            if (id == DevOpcode.MISC_GET_ETHINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_GET_ETHINFO);
            
            if (id == 0xA000 + DevOpcode.MISC_GET_LIVEMASTERGAIN)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_GET_LIVEMASTERGAIN);

            if (id == DevOpcode.MISC_GET_REALTIMEINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_GET_REALTIMEINFO);

            if (id == DevOpcode.MISC_QUEST_FACTORYRESET)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_QUEST_FACTORYRESET);

            if (id == DevOpcode.MISC_RCVD_ACKERR_ASYNC)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_RCVD_ACKERR_ASYNC);

            if (id == DevOpcode.MISC_RCVD_ACKOK)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_RCVD_ACKOK);
            
            if (id == 0xA000 + DevOpcode.MISC_SEND_BTRECORDFW)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_BTRECORDFW);

            if (id == 0xA000 + DevOpcode.MISC_SEND_CLEARPRESETS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_CLEARPRESETS);

            // Listed without the offset, unlike the send commands near it, so only the plain value
            // matches.
            if (id == DevOpcode.MISC_SEND_CURRPAGE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_CURRPAGE);

            if (id == DevOpcode.MISC_SEND_FACTORYRESET)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_FACTORYRESET);

            if (id == DevOpcode.MISC_SEND_FINALIZE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_FINALIZE);

            if (id == DevOpcode.MISC_SEND_INITSYNC)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_INITSYNC);            

            if (id == 0xA000 + DevOpcode.MISC_SEND_POWERMANAGER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_POWERMANAGER);

            if (id == DevOpcode.MISC_SEND_STARTIDENTIFY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_STARTIDENTIFY);

            if (id == DevOpcode.MISC_SEND_STARTSTREAMING)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_STARTSTREAMING);

            if (id == DevOpcode.MISC_SEND_STOPIDENTIFY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_STOPIDENTIFY);

            if (id == DevOpcode.MISC_SEND_STOPSTREAMING)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_STOPSTREAMING);

            if (id == DevOpcode.MISC_SET_ASYNCMSG)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SET_ASYNCMSG);

            if (id == DevOpcode.MISC_SET_BOARDID)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SET_BOARDID);

            if (id == DevOpcode.MISC_SET_FWMODE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SET_FWMODE);

            if (id == DevOpcode.MISC_SET_LIVEMASTERGAIN)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SET_LIVEMASTERGAIN);

            if (id == DevOpcode.OUTMOD_ACK_CONF)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_ACK_CONF);

            if (id == DevOpcode.OUTMOD_ACK_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_ACK_DATA);

            if (id == DevOpcode.IOMOD_ACK_FIRCUSTOM)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_ACK_FIRCUSTOM);

            if (id == DevOpcode.OUTMOD_ACK_SPKBLOCK)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_ACK_SPKBLOCK);

            if (id == DevOpcode.OUTMOD_ACK_PERCEPTBLK)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_ACK_PERCEPTBLK);

            if (id == DevOpcode.OUTMOD_GET_CONF)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_GET_CONF);

            if (id == DevOpcode.OUTMOD_GET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_GET_DATA);

            if (id == DevOpcode.IOMOD_GET_FIRCUSTOM)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_GET_FIRCUSTOM);

            if (id == 0xA000 + DevOpcode.OUTMOD_GET_SPKBLOCK)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_GET_SPKBLOCK);

            if (id == DevOpcode.OUTMOD_SET_COMPRESSOR)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_COMPRESSOR);

            if (id == DevOpcode.OUTMOD_SET_PERCEPTBLK)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_PERCEPTBLK);

            if (id == DevOpcode.OUTMOD_GET_PERCEPTBLK)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_GET_PERCEPTBLK);

            if (id == DevOpcode.OUTMOD_SET_CONFIG)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_CONFIG);

            if (id == DevOpcode.OUTMOD_SET_ENABLE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_ENABLE);

            if (id == DevOpcode.IOMOD_SET_EQ)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_SET_EQ);

            if (id == DevOpcode.OUTMOD_SET_EQDYNAMIC)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_EQDYNAMIC);
            
            if (id == DevOpcode.IOMOD_SET_EQMULTI)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_SET_EQMULTI);

            if (id == DevOpcode.IOMOD_SET_EQCUSTOM)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_SET_EQCUSTOM);

            if (id == DevOpcode.IOMOD_ACK_EQCUSTOM)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_ACK_EQCUSTOM);

            if (id == DevOpcode.IOMOD_SET_FIRCUSTOM)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_SET_FIRCUSTOM);

            if (id == DevOpcode.IOMOD_SET_FIRFILTER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_SET_FIRFILTER);

            if (id == DevOpcode.IOMOD_GET_FIRFILTER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_GET_FIRFILTER);
            
            if (id == DevOpcode.IOMOD_ACK_FIRFILTER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_ACK_FIRFILTER);

            if (id == DevOpcode.OUTMOD_SET_GAINDELAY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_GAINDELAY);

            if (id == DevOpcode.OUTMOD_SET_LIMITER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_LIMITER);
            
            if (id == DevOpcode.OUTMOD_SET_LIMITERMULTI)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_LIMITERMULTI);
            
            if (id == 0xA000 + DevOpcode.OUTMOD_SET_LIMITER_BYPASS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_LIMITER_BYPASS);
            
            if (id == DevOpcode.OUTMOD_SET_PHASEINV)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_PHASEINV);
                        
            if (id == 0xA000 + DevOpcode.OUTMOD_SET_SPKBLOCK)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_SPKBLOCK);

            if (id == DevOpcode.OUTMOD_SET_XOVER)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.OUTMOD_SET_XOVER);

            if (id == DevOpcode.PININ_ACK_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PININ_ACK_DATA);

            if (id == DevOpcode.PININ_GET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PININ_GET_DATA);

            if (id == DevOpcode.PININ_SET_CODECDATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PININ_SET_CODECDATA);

            if (id == DevOpcode.PININ_SET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PININ_SET_DATA);

            if (id == DevOpcode.PININ_SET_LABEL)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PININ_SET_LABEL);

            if (id == DevOpcode.PINOUT_ACK_AMPLICONFIG)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PINOUT_ACK_AMPLICONFIG);

            if (id == DevOpcode.PINOUT_ACK_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PINOUT_ACK_DATA);

            if (id == DevOpcode.PINOUT_GET_AMPLICONFIG)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PINOUT_GET_AMPLICONFIG);

            if (id == DevOpcode.PINOUT_GET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PINOUT_GET_DATA);

            if (id == DevOpcode.PINOUT_SET_AMPLICONFIG)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PINOUT_SET_AMPLICONFIG);

            if (id == DevOpcode.PINOUT_SET_CODECDATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PINOUT_SET_CODECDATA);

            if (id == DevOpcode.PINOUT_SET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PINOUT_SET_DATA);

            if (id == DevOpcode.PINOUT_SET_LABEL)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PINOUT_SET_LABEL);

            if (id == DevOpcode.PINOUT_SET_LIMITERHW)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PINOUT_SET_LIMITERHW);

            if (id == DevOpcode.PRESET_ACK_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESET_ACK_DATA);

            if (id == DevOpcode.PRESET_GET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESET_GET_DATA);

            if (id == DevOpcode.PRESET_SEND_CLEAR)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESET_SEND_CLEAR);

            if (id == 0xA000 + DevOpcode.PRESET_SEND_COPY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESET_SEND_COPY);

            if (id == DevOpcode.PRESET_SEND_LOAD)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESET_SEND_LOAD);

            if (id == DevOpcode.PRESET_SEND_SAVE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESET_SEND_SAVE);

            if (id == DevOpcode.PRESET_SEND_SWAP)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESET_SEND_SWAP);

            if (id == DevOpcode.PRESET_SET_DATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESET_SET_DATA);

            if (id == DevOpcode.SECONDARY_MSG_ACK)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECONDARY_MSG_ACK);

            if (id == DevOpcode.SECONDARY_MSG_SET)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECONDARY_MSG_SET);

            if (id == DevOpcode.SECURITY_ACK_BLUETOOTH)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_ACK_BLUETOOTH);

            if (id == DevOpcode.SECURITY_ACK_LCDPASSWORD)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_ACK_LCDPASSWORD);

            if (id == DevOpcode.SECURITY_ACK_PASSWORD)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_ACK_PASSWORD);

            if (id == 0xA000 + DevOpcode.SECURITY_GET_BLUETOOTH)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_GET_BLUETOOTH);

            if (id == DevOpcode.SECURITY_GET_LCDPASSWORD)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_GET_LCDPASSWORD);
                        
            if (id == DevOpcode.SECURITY_GET_LOCKBLOCK)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_GET_LOCKBLOCK);

            if (id == DevOpcode.SECURITY_GET_LOCKFUNCT)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_GET_LOCKFUNCT);

            if (id == DevOpcode.SECURITY_GET_PASSWORD)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_GET_PASSWORD);

            if (id == 0xA000 + DevOpcode.SECURITY_SEND_BLUETOOTH)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_SEND_BLUETOOTH);

            if (id == DevOpcode.SECURITY_SEND_LCDPASSWORD)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_SEND_LCDPASSWORD);

            if (id == DevOpcode.SECURITY_SEND_LOCKBLOCK)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_SEND_LOCKBLOCK);

            if (id == DevOpcode.SECURITY_SEND_LOCKFUNCT)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_SEND_LOCKFUNCT);

            if (id == DevOpcode.SECURITY_SEND_PASSWORD)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SECURITY_SEND_PASSWORD);

            if (id == DevOpcode.SOURCE_ACK_PARAMS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SOURCE_ACK_PARAMS);

            if (id == DevOpcode.INMOD_GET_NMRTCURVE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_GET_NMRTCURVE);

            if (id == DevOpcode.IOMOD_GET_EQ)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.IOMOD_GET_EQ);
            
            if (id == DevOpcode.GROUP_SET_GAINDELAY)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.GROUP_SET_GAINDELAY);

            if (id == DevOpcode.GROUP_SET_PEQ)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.GROUP_SET_PEQ);

            // Mixed offset and plain tests continue to the end of the device constants; each has
            // to be written the way its opcode is logged.
            if (id == 0xA000 + DevOpcode.EXTSERVER_GET_OUTMODDATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.EXTSERVER_GET_OUTMODDATA);

            if (id == DevOpcode.INMOD_SET_MIXERXOMAP)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_SET_MIXERXOMAP);

            if (id == DevOpcode.INMOD_GET_MIXERXOMAP)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.INMOD_GET_MIXERXOMAP);

            if (id == DevOpcode.BROADCAST_SEND_WHOISTHERE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.BROADCAST_SEND_WHOISTHERE);

            if (id == 0xA000 + DevOpcode.SOURCE_GET_PARAMS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SOURCE_GET_PARAMS);

            if (id == 0xA000 + DevOpcode.SOURCE_GET_SELSOURCE)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SOURCE_GET_SELSOURCE);

            if (id == 0xA000 + DevOpcode.SOURCE_SET_LIVEPARAMS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SOURCE_SET_LIVEPARAMS);

            if (id == 0xA000 + DevOpcode.SOURCE_SET_PARAMS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.SOURCE_SET_PARAMS);

            if (id == DevOpcode.ZONE_ACK_IDLIST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.ZONE_ACK_IDLIST);

            if (id == DevOpcode.ZONE_ACK_PARAMS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.ZONE_ACK_PARAMS);

            if (id == 0xA000 + DevOpcode.ZONE_GET_IDLIST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.ZONE_GET_IDLIST);

            if (id == 0xA000 + DevOpcode.ZONE_GET_PARAMS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.ZONE_GET_PARAMS);

            if (id == 0xA000 + DevOpcode.ZONE_SEND_REMOVEALL)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.ZONE_SEND_REMOVEALL);

            if (id == 0xA000 + DevOpcode.ZONE_SET_PARAMS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.ZONE_SET_PARAMS);
            
            if (id == DevOpcode.MISC_GET_STREAMINGST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_GET_STREAMINGST);

            if (id == 0xA000 + DevOpcode.PRESETHW_GET_CURRSEL)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESETHW_GET_CURRSEL);

            if (id == 0xA000 + DevOpcode.PRESETHW_GET_BLOCKINFO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESETHW_GET_BLOCKINFO);

            if (id == 0xA000 + DevOpcode.PRESETHW_SET_CURRSEL)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESETHW_SET_CURRSEL);

            if (id == DevOpcode.EXTSERVER_GET_CHANGETAB)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.EXTSERVER_GET_CHANGETAB);

            if (id == 0xA000 + DevOpcode.EXTSERVER_GET_INMODDATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.EXTSERVER_GET_INMODDATA);

            if (id == 0xA000 + DevOpcode.PRESETHW_SAVE_CURRDATA)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.PRESETHW_SAVE_CURRDATA);

            if (id == 0xA000 + DevOpcode.MISC_SEND_CONNFLAG)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.MISC_SEND_CONNFLAG);

            if (id == 0xA000 + DevOpcode.DEVICE_GET_GPIOPARAMS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_GET_GPIOPARAMS);

            if (id == 0xA000 + DevOpcode.DEVICE_GET_AVAILABLEGPIO)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_GET_AVAILABLEGPIO);

            if (id == 0xA000 + DevOpcode.DEVICE_SET_GPIOPARAMS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_GPIOPARAMS);

            if (id == 0xA000 + DevOpcode.DEVICE_STARTTEST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_STARTTEST);

            if (id == 0xA000 + DevOpcode.DEVICE_GET_REPORTTEST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_GET_REPORTTEST);

            if (id == 0xA000 + DevOpcode.DEVICE_SET_GPIOTEST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_GPIOTEST);

            if (id == 0xA000 + DevOpcode.DEVICE_SET_AMPLIMODETEST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_AMPLIMODETEST);

            if (id == 0xA000 + DevOpcode.DEVICE_SET_AUTOPOWERONTEST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_AUTOPOWERONTEST);

            if (id == 0xA000 + DevOpcode.DEVICE_SET_POTENTIOMETERTEST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_POTENTIOMETERTEST);

            if (id == 0xA000 + DevOpcode.DEVICE_SET_SWLOG)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_SWLOG);

            if (id == 0xA000 + DevOpcode.DEVICE_SET_PEAKEVALTEST)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_PEAKEVALTEST);

            if (id == 0xA000 + DevOpcode.DEVICE_SET_STARTDIAGNOSTICS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_STARTDIAGNOSTICS);

            if (id == 0xA000 + DevOpcode.DEVICE_GET_DIAGNOSTICSREC)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_GET_DIAGNOSTICSREC);

            if (id == 0xA000 + DevOpcode.DEVICE_GET_STATISTICS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_GET_STATISTICS);

            if (id == DevOpcode.DEVICE_SET_RESETSTATISTICS)
                return MemberInfoGetting.GetMemberName(() => DevOpcode.DEVICE_SET_RESETSTATISTICS);
            
            // From here on the tests use Opcode enum members cast to uint. The lambda passes the
            // enum member itself, so its Constant body returns the member's enum name.
            if (id == (uint)Opcode.PININ_SET_ENABLE)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_ENABLE);

            if (id == (uint)Opcode.PININ_SET_MUTE)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_MUTE);

            if (id == (uint)Opcode.PINOUT_SET_ENABLE)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_ENABLE);

            if (id == (uint)Opcode.PINOUT_SET_POWERMUTE)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_POWERMUTE);

            if (id == (uint)Opcode.PINOUT_SET_ENABLELIMITER)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_ENABLELIMITER);

            if (id == (uint)Opcode.IOMOD_SET_GAIN)
                return MemberInfoGetting.GetMemberName(() => Opcode.IOMOD_SET_GAIN);

            if (id == (uint)Opcode.IOMOD_SET_DELAY)
                return MemberInfoGetting.GetMemberName(() => Opcode.IOMOD_SET_DELAY);

            if (id == (uint)Opcode.IOMOD_SET_EQTYPE)
                return MemberInfoGetting.GetMemberName(() => Opcode.IOMOD_SET_EQTYPE);

            if (id == (uint)Opcode.INMOD_SET_ENABLE)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_ENABLE);

            if (id == (uint)Opcode.INMOD_SET_ENABLEXO)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_ENABLEXO);

            if (id == (uint)Opcode.IOMOD_SET_EQCHANNEL)
                return MemberInfoGetting.GetMemberName(() => Opcode.IOMOD_SET_EQCHANNEL);

            if (id == (uint)Opcode.IOMOD_SET_EQMULTI)
                return MemberInfoGetting.GetMemberName(() => Opcode.IOMOD_SET_EQMULTI);

            if (id == (uint)Opcode.PINOUT_SET_MUTE)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_MUTE);

            if (id == (uint)Opcode.INMOD_SET_MIXERVAL)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_MIXERVAL);

            if (id == (uint)Opcode.SOURCE_SET_LIVEPARAMS)
                return MemberInfoGetting.GetMemberName(() => Opcode.SOURCE_SET_LIVEPARAMS);

            if (id == (uint)Opcode.INMOD_SET_MIXERMAP)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_MIXERMAP);

            if (id == (uint)Opcode.PRESETHW_SET_CURRSEL)
                return MemberInfoGetting.GetMemberName(() => Opcode.PRESETHW_SET_CURRSEL);

            if (id == (uint)Opcode.MISC_DISCONNECT_FROMEXT)
                return MemberInfoGetting.GetMemberName(() => Opcode.MISC_DISCONNECT_FROMEXT);

            if (id == (uint)Opcode.OUTMOD_SET_XOVEROUTMAP)
                return MemberInfoGetting.GetMemberName(() => Opcode.OUTMOD_SET_XOVEROUTMAP);

            if (id == (uint)Opcode.GROUP_INSERTON)
                return MemberInfoGetting.GetMemberName(() => Opcode.GROUP_INSERTON);

            if (id == (uint)Opcode.GROUP_REMOVEFROM)
                return MemberInfoGetting.GetMemberName(() => Opcode.GROUP_REMOVEFROM);

            if (id == (uint)Opcode.GROUP_SET_DELAY)
                return MemberInfoGetting.GetMemberName(() => Opcode.GROUP_SET_DELAY);

            if (id == (uint)Opcode.GROUP_SET_GAIN)
                return MemberInfoGetting.GetMemberName(() => Opcode.GROUP_SET_GAIN);

            if (id == (uint)Opcode.BJBOARD_SET_SAMPLERATE)
                return MemberInfoGetting.GetMemberName(() => Opcode.BJBOARD_SET_SAMPLERATE);

            if (id == (uint)Opcode.PRESET_SEND_LOADONLIVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.PRESET_SEND_LOADONLIVE);

            if (id == (uint)Opcode.PRESET_SEND_SAVEFROMLIVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.PRESET_SEND_SAVEFROMLIVE);

            if (id == (uint)Opcode.MISC_SET_DEVICENAME)
                return MemberInfoGetting.GetMemberName(() => Opcode.MISC_SET_DEVICENAME);

            if (id == (uint)Opcode.MISC_GET_ALLDATA)
                return MemberInfoGetting.GetMemberName(() => Opcode.MISC_GET_ALLDATA);

            if (id == (uint)Opcode.MISC_SET_ALLDATA)
                return MemberInfoGetting.GetMemberName(() => Opcode.MISC_SET_ALLDATA);

            if (id == (uint)Opcode.MISC_SEND_UPDATEFW)
                return MemberInfoGetting.GetMemberName(() => Opcode.MISC_SEND_UPDATEFW);

            if (id == (uint)Opcode.DEVICE_REMOVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.DEVICE_REMOVE);

            if (id == (uint)Opcode.DEVICE_KEEPALIVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.DEVICE_KEEPALIVE);

            if (id == (uint)Opcode.DEVICE_SETOFFLINE)
                return MemberInfoGetting.GetMemberName(() => Opcode.DEVICE_SETOFFLINE);

            if (id == (uint)Opcode.DEVICE_CONNECTIONERROR)
                return MemberInfoGetting.GetMemberName(() => Opcode.DEVICE_CONNECTIONERROR);

            if (id == (uint)Opcode.GROUP_SET_SETTINGS)
                return MemberInfoGetting.GetMemberName(() => Opcode.GROUP_SET_SETTINGS);

            if (id == (uint)Opcode.PININ_SET_CODECGAIN)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_CODECGAIN);

            if (id == (uint)Opcode.PININ_SET_CODECLINEBOOST)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_CODECLINEBOOST);

            if (id == (uint)Opcode.PRESET_SET_LABEL)
                return MemberInfoGetting.GetMemberName(() => Opcode.PRESET_SET_LABEL);

            if (id == (uint)Opcode.PINOUT_SET_POWERSLEEP)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_POWERSLEEP);

            if (id == (uint)Opcode.PININ_SET_SWITCHTOSLINK)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_SWITCHTOSLINK);

            if (id == (uint)Opcode.PININ_SET_ENABLEPHANTOM)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_ENABLEPHANTOM);

            if (id == (uint)Opcode.PININ_SET_PHANTOMREDUCTION)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_PHANTOMREDUCTION);

            if (id == (uint)Opcode.PININ_SET_PHANTOMGAIN)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_PHANTOMGAIN);

            if (id == (uint)Opcode.PINOUT_SET_SWITCHTOSLINK)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_SWITCHTOSLINK);

            if (id == (uint)Opcode.PINOUT_SET_CODECGAIN)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_CODECGAIN);

            if (id == (uint)Opcode.PINOUT_SET_POWERENABLE)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_POWERENABLE);

            if (id == (uint)Opcode.MISC_SEND_SWITCHFIRMWARE)
                return MemberInfoGetting.GetMemberName(() => Opcode.MISC_SEND_SWITCHFIRMWARE);

            if (id == (uint)Opcode.PININ_SET_SOLO)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_SOLO);

            if (id == (uint)Opcode.PINOUT_SET_SOLO)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_SOLO);

            if (id == (uint)Opcode.IDENT_SEND_STOP)
                return MemberInfoGetting.GetMemberName(() => Opcode.IDENT_SEND_STOP);

            if (id == (uint)Opcode.INMOD_SET_ENABLEVBASS)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_ENABLEVBASS);

            if (id == (uint)Opcode.INMOD_SET_ENABLENMASKING)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_ENABLENMASKING);

            if (id == (uint)Opcode.GENERATE_SET_DATA)
                return MemberInfoGetting.GetMemberName(() => Opcode.GENERATE_SET_DATA);

            if (id == (uint)Opcode.INMOD_SET_ENABLEIIRFILTER)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_ENABLEIIRFILTER);

            if (id == (uint)Opcode.INMOD_SET_ENABLEANC)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_ENABLEANC);

            if (id == (uint)Opcode.OUTMOD_SET_ENABLEEQDYN)
                return MemberInfoGetting.GetMemberName(() => Opcode.OUTMOD_SET_ENABLEEQDYN);

            if (id == (uint)Opcode.BJBOARD_SET_FRAMESIZE)
                return MemberInfoGetting.GetMemberName(() => Opcode.BJBOARD_SET_FRAMESIZE);

            if (id == (uint)Opcode.INMOD_RESET_ANC)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_RESET_ANC);

            if (id == (uint)Opcode.IDENT_SEND_ANCSTART)
                return MemberInfoGetting.GetMemberName(() => Opcode.IDENT_SEND_ANCSTART);

            if (id == (uint)Opcode.OUTMOD_SET_XOVERINMAP)
                return MemberInfoGetting.GetMemberName(() => Opcode.OUTMOD_SET_XOVERINMAP);

            if (id == (uint)Opcode.INMOD_SET_XOVERINMIXERVAL)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_XOVERINMIXERVAL);

            if (id == (uint)Opcode.PININ_SET_SOURCE)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_SOURCE);

            if (id == (uint)Opcode.SOURCE_ADDREMOVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SOURCE_ADDREMOVE);

            if (id == (uint)Opcode.PININ_SET_SWITCHBALANCED)
                return MemberInfoGetting.GetMemberName(() => Opcode.PININ_SET_SWITCHBALANCED);

            if (id == (uint)Opcode.PINOUT_SET_SWITCHBALANCED)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_SWITCHBALANCED);

            if (id == (uint)Opcode.BLUETOOTH_SEND_ENABLE)
                return MemberInfoGetting.GetMemberName(() => Opcode.BLUETOOTH_SEND_ENABLE);

            if (id == (uint)Opcode.BLUETOOTH_SEND_VISIBLE)
                return MemberInfoGetting.GetMemberName(() => Opcode.BLUETOOTH_SEND_VISIBLE);

            if (id == (uint)Opcode.BLUETOOTH_SEND_AUTOVISIBLE)
                return MemberInfoGetting.GetMemberName(() => Opcode.BLUETOOTH_SEND_AUTOVISIBLE);

            if (id == (uint)Opcode.MISC_SEND_SETBOOTFW)
                return MemberInfoGetting.GetMemberName(() => Opcode.MISC_SEND_SETBOOTFW);

            if (id == (uint)Opcode.MISC_SEND_MEMDATAFACTORYRESET)
                return MemberInfoGetting.GetMemberName(() => Opcode.MISC_SEND_MEMDATAFACTORYRESET);

            if (id == (uint)Opcode.DEVICE_SET_MASTERGAIN)
                return MemberInfoGetting.GetMemberName(() => Opcode.DEVICE_SET_MASTERGAIN);

            if (id == (uint)Opcode.OUTMOD_SET_SPEAKERBLOCK)
                return MemberInfoGetting.GetMemberName(() => Opcode.OUTMOD_SET_SPEAKERBLOCK);

            if (id == (uint)Opcode.IOMOD_SET_LINKBLOCKSGROUP)
                return MemberInfoGetting.GetMemberName(() => Opcode.IOMOD_SET_LINKBLOCKSGROUP);

            if (id == (uint)Opcode.OUTMOD_SET_PERCEPTBLOCK)
                return MemberInfoGetting.GetMemberName(() => Opcode.OUTMOD_SET_PERCEPTBLOCK);

            if (id == (uint)Opcode.MISC_SEND_LOWPOWERRTINFO)
                return MemberInfoGetting.GetMemberName(() => Opcode.MISC_SEND_LOWPOWERRTINFO);

            if (id == (uint)Opcode.INMOD_SET_ENABLEAUDIO3D)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_ENABLEAUDIO3D);

            if (id == (uint)Opcode.INMOD_SET_A3DVBASS)
                return MemberInfoGetting.GetMemberName(() => Opcode.INMOD_SET_A3DVBASS);

            if (id == (uint)Opcode.MISC_SET_DEVICEIP)
                return MemberInfoGetting.GetMemberName(() => Opcode.MISC_SET_DEVICEIP);

            if (id == (uint)Opcode.BLUETOOTH_SEND_PASSWORD)
                return MemberInfoGetting.GetMemberName(() => Opcode.BLUETOOTH_SEND_PASSWORD);

            if (id == (uint)Opcode.ZONE_SEND_ADDREMOVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.ZONE_SEND_ADDREMOVE);

            if (id == (uint)Opcode.PINOUT_SET_PASSTHROUGH)
                return MemberInfoGetting.GetMemberName(() => Opcode.PINOUT_SET_PASSTHROUGH);

            if (id == (uint)Opcode.OUTMOD_SET_ENABLEEQDYN)
                return MemberInfoGetting.GetMemberName(() => Opcode.OUTMOD_SET_ENABLEEQDYN);
            
            if (id == (uint)Opcode.OUTMOD_SET_ENABLEPERCEPT)
                return MemberInfoGetting.GetMemberName(() => Opcode.OUTMOD_SET_ENABLEPERCEPT);

            // Application-side opcodes follow; they are compared without any offset.
            if (id == (uint)Opcode.SWMSG_BASEIDX)
                return MemberInfoGetting.GetMemberName(() => Opcode.SWMSG_BASEIDX);

            if (id == (uint)Opcode.SW_CLOSINGAPP)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CLOSINGAPP);

            if (id == (uint)Opcode.SW_USER)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_USER);


            if (id == (uint)Opcode.SW_OPENSESSION)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_OPENSESSION);

            if (id == (uint)Opcode.SW_SAVESESSION)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_SAVESESSION);

            if (id == (uint)Opcode.SW_SAVEASSESSION)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_SAVEASSESSION);

            if (id == (uint)Opcode.SW_NEWSESSION)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_NEWSESSION);

            if (id == (uint)Opcode.SW_SHOWCPULOAD)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_SHOWCPULOAD);

            if (id == (uint)Opcode.SW_OPENCHILDWND)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_OPENCHILDWND);

            if (id == (uint)Opcode.SW_CLOSECHILDWND)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CLOSECHILDWND);

            if (id == (uint)Opcode.SW_CHANEGLANG)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CHANEGLANG);

            if (id == (uint)Opcode.SW_DISCOVERYSTART)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_DISCOVERYSTART);

            if (id == (uint)Opcode.SW_DISCOVERYSTOP)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_DISCOVERYSTOP);

            if (id == (uint)Opcode.SW_DISCOVERYDEVFOUND)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_DISCOVERYDEVFOUND);

            if (id == (uint)Opcode.SW_CLEARALLDEVICE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CLEARALLDEVICE);

            if (id == (uint)Opcode.SW_FINALIZEALL)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_FINALIZEALL);

            if (id == (uint)Opcode.SW_SYNCALL)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_SYNCALL);

            if (id == (uint)Opcode.SW_ASSIGNBYNAME)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_ASSIGNBYNAME);

            if (id == (uint)Opcode.SW_STARTALLSTREAMING)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_STARTALLSTREAMING);

            if (id == (uint)Opcode.SW_STOPALLSTREAMING)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_STOPALLSTREAMING);

            if (id == (uint)Opcode.SW_ADVANCEDMODE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_ADVANCEDMODE);

            if (id == (uint)Opcode.SW_CREATEVIRTUAL)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CREATEVIRTUAL);

            if (id == (uint)Opcode.SW_CREATEGROUP)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CREATEGROUP);

            if (id == (uint)Opcode.SW_REMOVEGROUP)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_REMOVEGROUP);

            if (id == (uint)Opcode.SW_CHANGELIVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CHANGELIVE);

            if (id == (uint)Opcode.SW_COPYLIVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_COPYLIVE);

            if (id == (uint)Opcode.SW_DEFAULTLIVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_DEFAULTLIVE);

            if (id == (uint)Opcode.SW_RESTORELIVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_RESTORELIVE);

            if (id == (uint)Opcode.SW_KEEPALIVE_ERRORMAN)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_KEEPALIVE_ERRORMAN);

            if (id == (uint)Opcode.SW_LOADFIR)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_LOADFIR);

            if (id == (uint)Opcode.SW_FINDCONFLICTINDEVICE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_FINDCONFLICTINDEVICE);

            if (id == (uint)Opcode.SW_SAVEDEVICE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_SAVEDEVICE);

            if (id == (uint)Opcode.SW_LOADDEVICE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_LOADDEVICE);

            if (id == (uint)Opcode.SW_SETAUDIOSETTINGS)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_SETAUDIOSETTINGS);

            if (id == (uint)Opcode.SW_UPDATEFWEND)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_UPDATEFWEND);

            if (id == (uint)Opcode.SW_EXPORTPRESET)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_EXPORTPRESET);

            if (id == (uint)Opcode.SW_IMPORTPRESET)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_IMPORTPRESET);

            if (id == (uint)Opcode.SW_CONNECTDEVICE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CONNECTDEVICE);

            if (id == (uint)Opcode.SW_DISABLE_DSPKEEPALIVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_DISABLE_DSPKEEPALIVE);

            if (id == (uint)Opcode.SW_SAVEMODULE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_SAVEMODULE);

            if (id == (uint)Opcode.SW_LOADMODULE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_LOADMODULE);

            if (id == (uint)Opcode.SW_CREATECUSTOMFW_START)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CREATECUSTOMFW_START);

            if (id == (uint)Opcode.SW_CREATECUSTOMFW_ORIGINFILE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CREATECUSTOMFW_ORIGINFILE);

            if (id == (uint)Opcode.SW_CREATECUSTOMFW_END)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CREATECUSTOMFW_END);

            if (id == (uint)Opcode.SW_ADDENDUMCUSTOMFW_START)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_ADDENDUMCUSTOMFW_START);

            if (id == (uint)Opcode.SW_ADDENDUMCUSTOMFW_END)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_ADDENDUMCUSTOMFW_END);

            if (id == (uint)Opcode.SW_CREATELIB_START)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CREATELIB_START);

            if (id == (uint)Opcode.SW_CREATELIB_END)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CREATELIB_END);

            if (id == (uint)Opcode.SW_EXPORTAUTOINIT_START)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_EXPORTAUTOINIT_START);

            if (id == (uint)Opcode.SW_EXPORTAUTOINIT_END)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_EXPORTAUTOINIT_END);

            if (id == (uint)Opcode.SW_GENSETTINGS_LOG)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_GENSETTINGS_LOG);

            if (id == (uint)Opcode.SW_DISCONNECTDEVICE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_DISCONNECTDEVICE);

            if (id == (uint)Opcode.SW_CREATESPEAKERBLK)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CREATESPEAKERBLK);

            if (id == (uint)Opcode.SW_LOADSPEAKERBLOCK)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_LOADSPEAKERBLOCK);

            if (id == (uint)Opcode.SW_SAVEZONEonDEVICE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_SAVEZONEonDEVICE);

            if (id == (uint)Opcode.SW_CHANGEDHCPFLAG)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CHANGEDHCPFLAG);

            if (id == (uint)Opcode.SW_CLOSINGSOCKET)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CLOSINGSOCKET);

            if (id == (uint)Opcode.SW_ENTER_STATEMACHINE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_ENTER_STATEMACHINE);

            if (id == (uint)Opcode.SW_LEAVE_STATEMACHINE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_LEAVE_STATEMACHINE);

            if (id == (uint)Opcode.SW_IDENTIFICATIONERROR)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_IDENTIFICATIONERROR);

            if (id == (uint)Opcode.SW_SAVEMULTIPOINTMAP)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_SAVEMULTIPOINTMAP);

            if (id == (uint)Opcode.SW_OPENULTIPOINTMAP)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_OPENULTIPOINTMAP);

            if (id == (uint)Opcode.SW_DEVICEEVENT)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_DEVICEEVENT);

            if (id == (uint)Opcode.SW_DEVICEEVENT_ASYNC)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_DEVICEEVENT_ASYNC);

            if (id == (uint)Opcode.SW_DISCONNECTDEVICE_EVENT)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_DISCONNECTDEVICE_EVENT);

            // The opcodes PostEvent formats for the events view are named here too, so their
            // records read back with readable names.
            if (id == (uint)Opcode.SW_SYNCDEVEVENT_END)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_SYNCDEVEVENT_END);

            if (id == (uint)Opcode.SW_EMPTYLIVE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_EMPTYLIVE);

            if (id == (uint)Opcode.SW_STANDBYDEVICE_EVENT)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_STANDBYDEVICE_EVENT);

            if (id == (uint)Opcode.SW_EXTERNALCONNECTION)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_EXTERNALCONNECTION);

            if (id == (uint)Opcode.SW_MANPROD_LEDEND)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_MANPROD_LEDEND);

            if (id == (uint)Opcode.SW_MANPROD_FINALIZEEND)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_MANPROD_FINALIZEEND);

            if (id == (uint)Opcode.SW_MANPROD_UPDATEEND)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_MANPROD_UPDATEEND);

            if (id == (uint)Opcode.SW_MANPROD_STANDBYEND)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_MANPROD_STANDBYEND);

            if (id == (uint)Opcode.SW_PERCEPTFILE)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_PERCEPTFILE);

            if (id == (uint)Opcode.SW_AMPLIFIERCHANGING)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_AMPLIFIERCHANGING);

            if (id == (uint)Opcode.SW_UPDATEFW_START)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_UPDATEFW_START);

            if (id == (uint)Opcode.SW_POST_SERVER)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_POST_SERVER);

            if (id == (uint)Opcode.SW_UPLOADFILE_SERVER)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_UPLOADFILE_SERVER);

            if (id == (uint)Opcode.SW_COMMTHREADDEATH)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_COMMTHREADDEATH);

            if (id == (uint)Opcode.SW_OSVER)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_OSVER);

            if (id == (uint)Opcode.SW_CREATECONFIGURATIONFW_END)
                return MemberInfoGetting.GetMemberName(() => Opcode.SW_CREATECONFIGURATIONFW_END);
                        
            // Unmatched opcodes return a single space, which the {0,50} format pads to a blank
            // column.
            return " ";
        }
 
        /// <summary>
        /// The locking object needed for thread safe operations.
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// Assigned only inside Instance while padlock is held.
        /// </summary>
        private static LogManager instance;
        
        /// <summary>
        /// The appdata local folder name.
        /// </summary>
        private static string sw_appdata;

        /// <summary>
        /// Guards the slot arithmetic in Log. It is static, yet reassigned by each constructor
        /// call.
        /// </summary>
        private static Object lockObject;               

        /// <summary>
        /// LogData represent in modo comodo lo struct in cui salvare i dati da inserire nel file di log.
        /// </summary>
        private class LogData
        {   
            /// <summary>
            /// Allocates zero-filled buffers: data with LOGDATA_MAXDATALEN bytes and path with 261
            /// characters. These lengths decide how many bytes WriteInFile writes and ReadFromFile
            /// reads, so both sides must use the same values.
            /// </summary>
            public LogData()
            {
                data = new byte[CommonDef.LOGDATA_MAXDATALEN];
                path = new char[261];
            }           

            /// <summary>
            /// Writes the struct in the file.
            /// </summary>
            /// <param name="bw">The bw.</param>
            public void WriteInFile(BinaryWriter bw)
            {
                // Nine fixed fields come first, 40 bytes in all: timestamp takes 8, then opcode,
                // ID, ret, count_val, ch, wParam, lParam and lv take 4 each. ReadFromFile reads
                // them in exactly this order.
                bw.Write(timestamp);
                bw.Write(opcode);
                bw.Write(ID);
                bw.Write(ret);
                bw.Write(count_val);
                bw.Write(ch);
                bw.Write(wParam);

                // Only Int32 or UInt32 values of lParam are stored; anything else, including a
                // device event's byte[], is written as 0. Convert.ToInt32 throws OverflowException
                // for a UInt32 above Int32.MaxValue. Inside Log that exception is swallowed and
                // the slot is not used up.
                Int32 tmp = 0;
                if (lParam is Int32 || lParam is UInt32)
                {
                    tmp = Convert.ToInt32(lParam);
                }
                bw.Write(tmp);
                bw.Write(lv);

                // BinaryWriter encodes the char array with its encoding, UTF-8 by default. The 261
                // characters take 261 bytes only when all are below 128, and ReadFromFile reads
                // exactly 261 bytes back, one character per byte.
                bw.Write(path);
                // A single zero byte after the path, skipped by ReadByte on reading.
                bw.Write((byte)0);
                // data is written at its full length. With the 40 fixed bytes, 261 path bytes and
                // the separator, the record totals 302 plus LOGDATA_MAXDATALEN bytes, which
                // StructSize must equal for the slot layout to hold.
                bw.Write(data);                
            }

            /// <summary>
            /// Reads the struct from the path.
            /// </summary>
            /// <param name="br">The binary reader.</param>
            public void ReadFromFile(BinaryReader br)
            {
                // Reads the fields back in the order WriteInFile wrote them, starting at the
                // stream's current position.
                timestamp = br.ReadInt64();
                opcode = br.ReadUInt32();
                ID = br.ReadInt32();
                ret = br.ReadUInt32();
                // count_val comes back as an Int32 even though Log takes a byte, matching the four
                // bytes written.
                count_val = br.ReadInt32();
                ch = br.ReadInt32();
                wParam = br.ReadInt32();
                // lParam always comes back as a boxed Int32, which DataLogToString relies on when
                // printing parameters.
                lParam = br.ReadInt32();
                lv = br.ReadInt32();

                // Near the end of the stream ReadBytes can return fewer bytes. The loop then
                // throws IndexOutOfRangeException, which is swallowed, and the remaining
                // characters keep their zero value.
                byte[] b = new byte[path.Length];
                b = br.ReadBytes(path.Length);
                try
                {
                    for (int i = 0; i < path.Length; i++)
                        path[i] = (char)b[i];
                }
                catch
                { }
                // Skips the zero separator written after the path.
                br.ReadByte();

                // ReadBytes returns a new array, which may be shorter at the end of the file.
                data = br.ReadBytes(data.Length);
            }

            /// <summary>
            /// These field types set the fixed part of the record; changing one changes the record
            /// size and stops files written before from reading correctly.
            /// </summary>
            public Int64 timestamp;
            public UInt32 opcode;
            public Int32 ID;
            public UInt32 ret;
            /// <summary>
            /// Int32 here, although Log and DataLogToString treat 255 as the no-parameters value.
            /// </summary>
            public Int32 count_val;
            public Int32 lv;
            public Int32 ch;
            public Int32 wParam;
            /// <summary>
            /// An Object, not a number: it holds a boxed Int32 for most entries and the raw byte[]
            /// for device events while in memory.
            /// </summary>
            public Object lParam;
            public char[] path;
            /// <summary>
            /// Its length comes from CommonDef and, with the other widths, sets the 400-byte
            /// StructSize.
            /// </summary>
            public byte[] data;

            /// <summary>
            /// The fixed struct length.
            /// </summary>
            public static UInt32 StructSize = 400;
        };


        /// <summary>
        /// Index of the next free record slot; changed only inside Log while holding lockObject.
        /// </summary>
        private int row_count;
        /// <summary>
        /// True once the constructor has created the file; Log checks it before every write.
        /// </summary>
        private bool bStatus;
        /// <summary>
        /// Changed only by EnableLog.
        /// </summary>
        private bool bEnable;
        /// <summary>
        /// Set to High by the constructor; Low turns on the opcode filter in Log.
        /// </summary>
        private LogVerbose verbose;

        /// <summary>
        /// Null in console processes; other threads reach it only through the dispatcher.
        /// </summary>
        private DebugLogView debuglogUI;
        private SWEventsView eventsUI;

        /// <summary>
        /// Full path of this run's file, fixed at construction. Log reopens it by this path for
        /// every record.
        /// </summary>
        private string filepath;
        /// <summary>
        /// The folder holding all run files, created by the constructor when missing.
        /// </summary>
        private string logpath;
        private string logtmp_path;
        private string appDataFolder;

        /// <summary>
        /// Turns a parameterless lambda into a display name by inspecting its expression tree
        /// instead of running it.
        /// </summary>
        public static class MemberInfoGetting
        {
            public static string GetMemberName<T>(Expression<Func<T>> memberExpression)
            {
                // A field or property access returns its declared name.
                if (memberExpression.Body.NodeType == ExpressionType.MemberAccess)
                    return ((MemberExpression)memberExpression.Body).Member.Name;

                // Constants, including enum members and const fields inlined by the compiler,
                // return Value.ToString(): the member name for an enum, the decimal digits for a
                // numeric const.
                if (memberExpression.Body.NodeType == ExpressionType.Constant)
                    return ((ConstantExpression)memberExpression.Body).Value.ToString();                

                // Any other body, such as a conversion or a method call, returns the empty string.
                return "";
            }
        }

        /// <summary>
        /// Classe per definire i colori degli eventi nel log
        /// </summary>
        public class ThemeLogEvent
        {            
            /// <summary>
            /// Colours are WPF '#AARRGGBB' strings with alpha FF, passed unchanged to
            /// SWEventsView.NewEvent. SW_EVENT is used for every application-level line.
            /// </summary>
            public const string SW_EVENT = "#FF82C3FF";
            /// <summary>
            /// Used for synchronous device log entries.
            /// </summary>
            public const string DEVICE_EVENT = "#FFDCDCDC";
            /// <summary>
            /// Used for asynchronous device log entries.
            /// </summary>
            public const string DEVICE_ASYNC_EVENT = "#FFADADAD"; 
            /// <summary>
            /// Replaces either device colour when GetTextLogDataEntry reports a fault.
            /// </summary>
            public const string FAULT = "#FFFF5151";
        }        
    }
}
