/*
 * Exports a device's event log and, if asked, its statistics. Init stores the page range, the file
 * name and the statistics target, starts the wait bar and runs Process once. Process then moves
 * through request and reply states. Each reply state decides the next step from what it parsed and
 * calls Process again at once, so pages are read first, then statistics blocks, then End. The log
 * lines collect in one StringBuilder, which End writes to the file whatever error it is given.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using CommonDefLibrary;
using Shared;

namespace veltaVik.DataManager.StateMachine
{
    // reads the device's log pages iStart..iStop (-1: from the first page to the last one holding entries) into a text
    // file, and its statistics (sessions ten at a time) into stat_info, then hands control back to its parent
    public class StateMachine_ExportLog : StateMachineManager
    {
        /// <summary>
        /// Each request state sits right before the state that reads its reply; the reply states
        /// choose the next state themselves and re-enter Process.
        /// </summary>
        private enum ExportLogState
        {
            ReqLogEntry,
            ReturnLogEntry,
            ReqStatistics,
            ReturnStatistics,
            EndSuccess
        }

        /// <summary>
        /// A full page holds this many valid entries; a page with fewer is taken as the last one
        /// holding entries.
        /// </summary>
        private const int ENTRIES_PER_PAGE = 12;

        private string filename;
        private int iStop;
        private int page;
        private int idx_ses;
        private DevStatisticsInfo stat_info;
        private StringBuilder text;

        public StateMachine_ExportLog(NUCoreApp obj, DeviceParams dev, uint _opcode) : base(obj, dev, _opcode)
        {
        }

        public ErrorLog Init(string _filename, int _iStart, int _iStop, DevStatisticsInfo _stat_info, Window hWnd, StateMachineReturnState _state)
        {
            Init(128000u);
            retstate = _state;
            ref_hWnd = hWnd;
            filename = _filename;
            // A negative start, such as -1, begins at page 0.
            page = Math.Max(0, _iStart);
            idx_ses = 0;
            iStop = _iStop;
            stat_info = _stat_info;
            // A new builder for each run, so lines from an earlier export never reach this file.
            text = new StringBuilder();
            device.waitbar.StartWaitBar();
            Process();
            return ErrorLog.NO_ERROR;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((ExportLogState)state)
            {
                case ExportLogState.ReqLogEntry:
                    {
                        byte[] msg = null;
                        int msg_len = 0, len_rcvd = 0;
                        MsgFactory.Create_GetLogEntry(page, ref msg, ref msg_len, ref len_rcvd);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.PAYLOADVER_DEFAULT, msg, msg_len, len_rcvd, device.ID,
                            new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.NONE, 5000);
                        break;
                    }
                case ExportLogState.ReturnLogEntry:
                    {
                        DevLogEntryInfo[] entries = new DevLogEntryInfo[ENTRIES_PER_PAGE];
                        for (int i = 0; i < entries.Length; i++) entries[i] = new DevLogEntryInfo();
                        int nValid = 0;
                        // A missing, empty or unparsable reply adds no lines and leaves nValid at
                        // 0, which ends the page loop.
                        if (rcvd != null && len > 0 && MsgParser.Parse_GetLogEntry(rcvd, len, entries) == ErrorLog.NoError)
                        {
                            foreach (DevLogEntryInfo e in entries)
                            {
                                if (!e.bValid) continue;
                                nValid++;
                                int id = 0, len_data = 0;
                                NtpTimeMan t = new NtpTimeMan();
                                DSPComponent.DSPWrapper.ParseLogData_Wrapper(e.data, ref id, ref len_data, t);
                                // Each valid entry becomes one tab-separated line: the decoded
                                // timestamp, the id as four hex digits (an id of 26 prints as
                                // 0x001A), and len_data bytes of e.data from offset 8 as
                                // hyphen-separated hex pairs.
                                text.AppendLine(string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}.{6:D3}", t.year, t.month, t.day, t.hour, t.min, t.sec, t.mSec) + "\t0x" + id.ToString("X4") + "\t" + BitConverter.ToString(e.data, 8, len_data));
                            }
                        }
                        page++;
                        // Example with iStart 2 and iStop 3: a full page 2 makes page 3, still ≤
                        // 3, so page 3 is read; after it page is 4 and reading stops. With iStop
                        // -1, only a short page stops it.
                        bool bMore = nValid == ENTRIES_PER_PAGE && (iStop < 0 || page <= iStop);
                        // After the pages, statistics are read only when a target was given;
                        // otherwise the export ends.
                        state = (int)(bMore ? ExportLogState.ReqLogEntry : stat_info != null ? ExportLogState.ReqStatistics : ExportLogState.EndSuccess);
                        Process();
                        break;
                    }
                case ExportLogState.ReqStatistics:
                    {
                        byte[] msg = null;
                        int msg_len = 0, len_rcvd = 0;
                        MsgFactory.Create_GetStatistics(device.FWRevision, idx_ses, ref msg, ref msg_len, ref len_rcvd);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.PAYLOADVER_DEFAULT, msg, msg_len, len_rcvd, device.ID,
                            new AsyncModeMan(false, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.NONE, 5000);
                        break;
                    }
                case ExportLogState.ReturnStatistics:
                    {
                        bool bRead = rcvd != null && len > 0 && MsgParser.Parse_GetStatistics(rcvd, len, stat_info, device.devinfo.boardInfo.MCUModel > 0) == ErrorLog.None;
                        // Sessions are fetched ten per request: with nSes 25 the requests start at
                        // sessions 0, 10 and 20, after which idx_ses is 30 and the export ends. A
                        // failed read ends it early.
                        idx_ses += 10;
                        state = (int)(bRead && idx_ses < stat_info.nSes ? ExportLogState.ReqStatistics : ExportLogState.EndSuccess);
                        Process();
                        break;
                    }
                case ExportLogState.EndSuccess:
                    End(ErrorLog.NO_ERROR);
                    break;
            }
        }

        public override ErrorLog End(ErrorLog err)
        {
            try
            {
                // The file is written on every ending, error or not, with the lines gathered so
                // far.
                File.WriteAllText(filename, text.ToString());
            }
            catch (Exception ex)
            {
                nucore.logman.OutDebugString(ex.Message);
                // A write failure only replaces a success; an earlier error code is kept.
                if (err == ErrorLog.NO_ERROR) err = ErrorLog.ERRPATH_FILE;
            }
            // The wait bar started in Init is stopped before control passes to the base End.
            device.waitbar.StopWaitBar();
            return base.End(err);
        }
    }
}
