/*
 * Shows the devices in nucore.devices_list as rows that UpdateDeviceList rebuilds from scratch.
 * Each button starts a job on the selected device, or on the program's current device when no row
 * is selected. Most callbacks the program makes on MainWin end in a list rebuild or a status line,
 * whatever their arguments. Closing is held back while real devices are unfinalized: their
 * finalize jobs are started and the close is retried once none is left pending.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommonDefLibrary;
using CommonMsg;
using Microsoft.Win32;
using Shared;

namespace veltaVik
{
    // The program's window: the devices found, with their name, serial number, firmware, state and progress,
    // a status line, and the buttons that start the jobs NUCoreApp and DeviceParams offer. The members the
    // program calls on MainWin keep it up to date.
    public partial class MainWindow : Window
    {
        /// <summary>
        /// A snapshot of a device taken when the list is built. Its text properties raise no change
        /// events and stay as they are until the next rebuild, while WaitBar reads the device's
        /// live wait bar.
        /// </summary>
        public class DeviceRow
        {
            public DeviceParams Device { get; set; }
            public string Name { get; set; }
            public string SerialNumber { get; set; }
            public string Firmware { get; set; }
            public string State { get; set; }
            public WaitingParamsInterface WaitBar { get { return Device.waitbar; } }
        }

        /// <summary>
        /// Bound to the device list in the constructor, so the list shows rows in this order.
        /// </summary>
        private readonly ObservableCollection<DeviceRow> rows = new ObservableCollection<DeviceRow>();
        /// <summary>
        /// Set once closing has started finalizing, so the later Close call passes straight
        /// through.
        /// </summary>
        private bool bFinalizingOnClosing;
        private DeviceParams prodtest_ended;     // a production test ends with the firmware update's end operations: its own line stays

        public bool IsHWPresetAutoSave { get; set; }
        /// <summary>
        /// These three panels never show in this window.
        /// </summary>
        public bool ManProdTestUI_IsVisible { get { return false; } }
        public bool ProductionTestUI_IsVisible { get { return false; } }
        public bool WizardBoardSwapUI_IsVisible { get { return false; } }
        public bool NeedBassWarning { get; set; }

        /// <summary>
        /// Read from the application each time it is used, so the window keeps no reference of its
        /// own.
        /// </summary>
        private NUCoreApp nucore { get { return ((App)Application.Current).nucore; } }

        public MainWindow()
        {
            InitializeComponent();
            device_list.ItemsSource = rows;
            // Only these four test types can be picked; index 0 is preselected so the production
            // test always has a type to cast.
            foreach (ManTestType t in new[] { ManTestType.LED, ManTestType.Finalize, ManTestType.Update, ManTestType.Standby })
                test_type.Items.Add(t);
            test_type.SelectedIndex = 0;
            // Registers this window as the target of the program's MainWin calls.
            nucore.MainWin = this;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).CloseWait();
            // The list is filled from what the program already knows before any discovery starts.
            // Automatic discovery runs only when AutoDiscovery_atLoad is set and Utility.isValidIP
            // accepts the network IP.
            UpdateDeviceList();
            if (nucore.swsettings.AutoDiscovery_atLoad && Utility.isValidIP(nucore.network_info.IP))
                nucore.DiscoveryDevice(DiscoveryMode.IPADDRESS, null, false);
        }

        // before closing, the devices not finalized are finalized; the last one to end closes the window
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (bFinalizingOnClosing) return;
            // Only real devices not yet finalized hold back the close; with none, closing proceeds
            // as usual.
            var pending = nucore.devices_list.Where(d => d.IsReal && !d.devinfo.bFinalized).ToList();
            if (pending.Count == 0) return;
            bFinalizingOnClosing = true;
            e.Cancel = true;
            // All are listed first, then those whose finalize could not start are taken off,
            // leaving only the ones with a finalize running.
            nucore.finalized_onclosing_list.AddRange(pending);
            foreach (DeviceParams d in pending)
                if (d.StateMachine_Finalize_Init(false, false, true, false, this) != ErrorLog.NO_ERROR)
                    nucore.finalized_onclosing_list.Remove(d);
            if (nucore.finalized_onclosing_list.Count == 0)
                Dispatcher.BeginInvoke(new Action(Close));
        }

        private DeviceParams Selected
        {
            // The clicked row's device, else the program's current device.
            get { return (device_list.SelectedItem as DeviceRow)?.Device ?? nucore.CurrentDevice; }
        }

        private void OnSelectDevice(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            DeviceRow row = device_list.SelectedItem as DeviceRow;
            if (row == null) return;
            nucore.SetCurrentDevice(row.Device);
            block.Items.Clear();        // the blocks of the selected device, to edit live
            // Filled in block_list order, so a list index is also a block_list index for
            // SelectedBlock.
            foreach (GenericBlockParams b in row.Device.block_list)
                block.Items.Add(b.my_tab);
            block.SelectedIndex = block.Items.Count > 0 ? 0 : -1;
        }

        // the channel the QC test refers to and the block edits act on (-1: all)
        private int Channel
        {
            // Empty or non-numeric text gives -1.
            get { int ch; return int.TryParse(channel.Text, out ch) ? ch : -1; }
        }

        private GenericBlockParams SelectedBlock
        {
            // No selection, or an index out of range, gives null, which the block buttons check.
            get { return block.SelectedIndex >= 0 && block.SelectedIndex < Selected.block_list.Count ? Selected.block_list[block.SelectedIndex] : null; }
        }

        #region the jobs

        private void OnDiscover(object sender, RoutedEventArgs e)
        {
            nucore.DiscoveryDevice(DiscoveryMode.IPADDRESS, null, true);
        }

        private void OnReadFromDevice(object sender, RoutedEventArgs e)
        {
            Selected.StateMachine_SyncDevPC_Init(SyncDevPCMode.DEV_TO_PC, nucore.CurrLiveMem, nucore.CurrLiveMem, false, false, true, true);
        }

        private void OnWriteToDevice(object sender, RoutedEventArgs e)
        {
            Selected.StateMachine_SyncPCDev_Init(SyncDevPCMode.DEV_TO_PC, nucore.CurrLiveMem, nucore.CurrLiveMem, -1, -1, null, false);
        }

        private void OnUpdateFirmware(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // ShowDialog returns a nullable bool; only true starts the update, not false or null.
            if (dlg.ShowDialog(this) == true)
                nucore.UpdateFirmware(this, Selected, null, dlg.FileName);
        }

        private void OnFactoryDefault(object sender, RoutedEventArgs e)
        {
            Selected.StateMachine_FactoryDef_Init(true, true, -1, this);
        }

        private void OnFinalize(object sender, RoutedEventArgs e)
        {
            Selected.StateMachine_Finalize_Init(true, false, false, false, this);
        }

        private void OnImport(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg.ShowDialog(this) == true)
                Selected.StateMachine_ImportAndSync_Init(dlg.FileName);
        }

        private void OnExport(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            if (dlg.ShowDialog(this) == true)
                Selected.StateMachine_SyncAndExport_Init(dlg.FileName);
        }

        private void OnCreateLogZip(object sender, RoutedEventArgs e)
        {
            nucore.CreateLogFile(DateTime.Now);
        }

        private void OnStopDiscovery(object sender, RoutedEventArgs e)
        {
            nucore.StopDiscovery();
        }

        // the device connected again, then its standby, mutes, limiters, HW presets and finalize sent
        private void OnSendAllParams(object sender, RoutedEventArgs e)
        {
            nucore.ConnectAndThen(Selected, ConnectAndThenEnum.SendParams);
        }

        // the newer firmware the server had when the device connected (see the status line)
        private void OnUpdateFirmwareOnline(object sender, RoutedEventArgs e)
        {
            // An empty CurrFWPath fails File.Exists, so no connection is made.
            if (File.Exists(Selected.CurrFWPath)) nucore.ConnectAndThen(Selected, ConnectAndThenEnum.UpdateFW_Online);
            else Status("No newer firmware for " + Selected.devinfo.Name);
        }

        private void OnCheckNewSW(object sender, RoutedEventArgs e)
        {
            nucore.CheckNewSWVersion();
        }

        // the amplifiers of the device's model
        private void OnAmpliConfig(object sender, RoutedEventArgs e)
        {
            AmpliConfigInfo[] matrix = null;
            // The call fills the matrix through ref before it goes to the amplifier job.
            Selected.InitSOLNEREXAmpliModel(Selected.solnerex_model, ref matrix);
            Selected.StateMachine_SetAmpliConfig_Init(matrix, this);
        }

        private void OnSpeakerQCTest(object sender, RoutedEventArgs e)
        {
            Selected.StateMachine_SpeakerQCTest_Init(Channel, false, this);
        }

        // the update test takes the newer firmware the server had when the device connected
        private void OnProductionTest(object sender, RoutedEventArgs e)
        {
            ManProdTest_FileInfo files = new ManProdTest_FileInfo { path_fw = File.Exists(Selected.CurrFWPath) ? Selected.CurrFWPath : string.Empty };
            // The selected test type and the device's own wait bar go with the files.
            Selected.StateMachine_ManProductTest_Init((ManTestType)test_type.SelectedItem, files, Selected.waitbar, this);
        }

        private void OnBlockBypass(object sender, RoutedEventArgs e)
        {
            GenericBlockParams b = SelectedBlock;
            // The toggle reads channel max(Channel, 0) and writes Channel: with -1, every channel
            // is set to the opposite of channel 0's bypass.
            if (b != null) Selected.SetBypass(b.my_tab, nucore.CurrLiveMem, Channel, !b.GetBypass(nucore.CurrLiveMem, Math.Max(Channel, 0)));
        }

        private void OnBlockDefaults(object sender, RoutedEventArgs e)
        {
            GenericBlockParams b = SelectedBlock;
            // Channel -1 resets every channel.
            if (b != null) b.SetDefaultParams(nucore.CurrLiveMem, Channel, true);
        }

        private void OnSetAddress(object sender, RoutedEventArgs e)
        {
            System.Net.IPAddress ip;
            bool bOnlyDHCP = false, bMulticast = false;
            // GetAddressBytes gives 4 bytes for IPv4 and 16 for IPv6. The DHCP box counts only
            // when checked, not when indeterminate.
            if (System.Net.IPAddress.TryParse(address.Text, out ip))
                Selected.DevMsg_SendNewAddress_Req(ip.GetAddressBytes(), dhcp.IsChecked == true, ref bOnlyDHCP, ref bMulticast, 0);
            else
                Status("Not an address: " + address.Text);
        }

        private void OnShowEvents(object sender, RoutedEventArgs e)
        {
            log_view.Content = nucore.logman.EventsViewer;
        }

        // the debug log shows only with the admin key
        private void OnShowDebugLog(object sender, RoutedEventArgs e)
        {
            if (nucore.admin.IsLoaded) log_view.Content = nucore.logman.DebugLogViewer;
            else Status("The debug log needs the admin key");
        }

        #endregion

        #region what the program calls

        public MessageBoxResult ShowMessageBox(Window hWnd, MessageBoxType type, MessageBoxButton button, string text, string caption = null, bool bDontShowAgain = false, MessageBoxResult? defres = null)
        {
            // Error and Warning keep their own icons, Question and CONFIRMATION share the question
            // icon, and any other type shows information.
            MessageBoxImage image = type == MessageBoxType.Error ? MessageBoxImage.Error : type == MessageBoxType.Warning ? MessageBoxImage.Warning
                : type == MessageBoxType.Question || type == MessageBoxType.CONFIRMATION ? MessageBoxImage.Question : MessageBoxImage.Information;
            // Null arguments fall back: the owner to this window, the text to empty, the caption
            // to the window title and the default result to None.
            return MessageBox.Show(hWnd ?? this, text ?? string.Empty, caption ?? Title, button, image, defres ?? MessageBoxResult.None);
        }

        /// <summary>
        /// The wait cursor covers the whole application until RestoreCursor clears the override.
        /// </summary>
        public void SetWaitCursor() { Mouse.OverrideCursor = Cursors.Wait; }
        public void RestoreCursor() { Mouse.OverrideCursor = null; }

        private void Status(string text) { status.Text = text; }

        // a job's result as the program words it: success as such, an error with its code
        private static string Result(ErrorLog err) { return err == ErrorLog.NO_ERROR ? "done" : Code((int)err); }
        /// <summary>
        /// At least four hex digits: 26 gives Code [0x001A], and a negative code prints its
        /// eight-digit two's complement.
        /// </summary>
        private static string Code(int code) { return "Code [0x" + code.ToString("X4") + "]"; }

        public void UpdateDeviceList()
        {
            // Every row is made anew, so the rows shown before are discarded along with their
            // selection.
            rows.Clear();
            foreach (DeviceParams d in nucore.devices_list)
            {
                string sn = string.Empty;
                Utility.CreateSNString(d.SN, ref sn);
                rows.Add(new DeviceRow
                {
                    Device = d,
                    Name = d.devinfo.Name,
                    SerialNumber = sn,
                    Firmware = Utility.GetVersionString(d.devinfo.fwInfo.version),
                    State = d.IsReal ? "connected" : d.IsInRescueMode ? "rescue mode" : d.IsInStandBy ? "standby"
                        : d.Inconsistent != 0 ? "inconsistent, " + Code((int)d.Inconsistent) : "not connected"
                });
            }
            device_list.Items.Refresh();
        }

        /// <summary>
        /// These callbacks ignore their arguments and rebuild the whole list.
        /// </summary>
        public void UpdateDevicePanel() { UpdateDeviceList(); }
        public void UpdateGUI_onSetCurrDevice() { UpdateDeviceList(); }
        public void UpdateMainGUI(bool bUpdateList, bool bUpdatePanel = true) { UpdateDeviceList(); }
        public void Update_BlockUI_and_Display() { UpdateDeviceList(); }
        /// <summary>
        /// Live memories count from 0 inside the program and from 1 on screen: 0 shows as Live
        /// memory 1.
        /// </summary>
        public void UpdateCurrLiveMemUI() { Status("Live memory " + (nucore.CurrLiveMem + 1)); }
        public void UpdateGUI_onDSPInfoUIChanged() { UpdateDeviceList(); }
        public void UpdateGUI_onDSPBarChange() { UpdateDeviceList(); }
        public void UpdateGUI_onBoardSettingsChanged() { UpdateDeviceList(); }
        public void UpdateGUI_onHWFixRevisionChanged() { UpdateDeviceList(); }
        public void UpdateGUI_onBTStateChange() { Status("Bluetooth settings changed"); }
        public void UpodateGUI_onSampleRateFrameSizeChange() { UpdateDeviceList(); }
        public void UpdateBoardSwapUI_onDiscovery() { UpdateDeviceList(); }

        public void ShowDiscoveryProgressBar(bool bShow)
        {
            // The bar restarts at 0 on each show or hide, and the list is rebuilt whenever the bar
            // is hidden.
            discovery_bar.Value = 0;
            discovery_bar.Visibility = bShow ? Visibility.Visible : Visibility.Collapsed;
            if (!bShow) UpdateDeviceList();
        }

        public void UpdateDiscoveryIP_WaitBarValue(double value) { discovery_bar.Value = value; }

        public void UpdateGUI_onKeepAlive(int ID, bool bCurrent, RealTimeInfoMan state, bool bTemp, bool bStandBy)
        {
            // Only the current device's keepalive is shown. For example, ID 2 streaming with the
            // temperature flag and 40 degrees reads Device 2 streaming, 40 °C.
            if (bCurrent) keepalive.Text = "Device " + ID + (state.bStreaming ? " streaming" : string.Empty) + (bStandBy ? " in standby" : string.Empty) + (bTemp ? ", " + state.curr_temp + " °C" : string.Empty);
        }

        public void UpdateGUI_onUpdateFirmwareStart(DeviceParams device) { Status("Updating the firmware of " + device.devinfo.Name); }
        public void UpdateGUI_onUpdateFirmwareEnd(DeviceParams device, ErrorLog err)
        {
            // The status keeps the production test's result when this update end belongs to the
            // device whose test just ended. prodtest_ended is cleared on every update end, so only
            // that one end is skipped.
            if (device != prodtest_ended) Status("Firmware update of " + device.devinfo.Name + ": " + Result(err));
            prodtest_ended = null;
            UpdateDeviceList();
        }
        public void UpdateGUI_onCheckNewFW(DeviceParams device, bool? bNew = null) { if (bNew == true) Status("A new firmware is available for " + device.devinfo.Name); }
        public void UpdateGUI_onCheckHWFix(DeviceParams device, bool bUpdated) { if (bUpdated) Status("Hardware revision of " + device.devinfo.Name + " updated"); }
        public void UpdateGUI_onIncompleteStatus(DeviceParams device) { Status(device.devinfo.Name + ": the last update did not complete"); }
        public void UpdateGUI_onModuleMuteChange(ApplicationTab tab, int direction, int mod) { UpdateDeviceList(); }
        public void UpdateUI_onDevConnectionError(DeviceParams device, ErrorLog err) { Status(device.devinfo.Name + ": " + Result(err)); UpdateDeviceList(); }
        public void UpdateUI_onDevSyncAndExportEnds(ErrorLog err) { Status("Export: " + Result(err)); }
        /// <summary>
        /// Shares the keepalive line, so the next keepalive of the current device overwrites the
        /// warning.
        /// </summary>
        public void ReportDelayWarning(bool bCurrent, WarningDelayFlagMan warning) { if (bCurrent && (warning.delay_in.bMaxOutRange || warning.delay_out.bMaxOutRange)) keepalive.Text = "A delay is out of its range"; }
        public void ResetReportDelayWarning() { keepalive.Text = string.Empty; }
        public void ShowStreamingParamsWarning() { Status("The device cannot take these parameters while streaming"); }
        public void NotifyNetworkElement(NetworkListeningParamMsgMan element) { UpdateDeviceList(); }
        public void CloseAllChild(DeviceParams device, bool bFromRMA) { UpdateDeviceList(); }
        public bool GetSpeakerBlockView(int ch) { return false; }
        public void AddWorkspaceItem(DeviceParams device, bool saveAfterAdd) { UpdateDeviceList(); }
        // after a firmware update: the PC's parameters go to the current device if the user wants them there
        public bool SendNewParams(bool bAsk)
        {
            // With bAsk false the parameters are sent without a question; any answer but Yes sends
            // nothing and returns false.
            if (bAsk && ShowMessageBox(this, MessageBoxType.Question, MessageBoxButton.YesNo, nucore.lang.GetMsg(MsgID.DOYOUWANTSYNCHDSP)) != MessageBoxResult.Yes)
                return false;
            // The target is the program's current device, not the row selected in the list.
            nucore.CurrentDevice.StateMachine_SyncPCDev_Init(SyncDevPCMode.DEV_TO_PC, nucore.CurrLiveMem, nucore.CurrLiveMem, -1, -1, null, false);
            return true;
        }
        public void ShowAdminSettings(DeviceParams device) { Status("Admin settings: " + (nucore.admin.IsLoaded ? "loaded" : "not loaded")); }
        public void ShowEnterSpeakerSN(DeviceParams device) { Status(device.devinfo.Name + ": the speaker serial number is not known"); }
        public void ManProdTestUI_NotifySetHWFix(ulong SN, bool bDone) { Status("Hardware revision " + (bDone ? "set" : "not set")); }
        /// <summary>
        /// This must come before the matching firmware update end for that end's status to be held
        /// back.
        /// </summary>
        public void ManProdTestUI_SendEndTest(DeviceParams device, ManTestType type, ErrorLog err, string path) { Status("Production test " + type + ": " + Result(err)); prodtest_ended = device; }
        public void ProductionTest_SendEndTest() { Status("Production test ended"); }
        public void WizardIdent_SendSyncEnd() { UpdateDeviceList(); }

        #endregion
    }
}
