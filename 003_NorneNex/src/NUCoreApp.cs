/*
 * Coordinates device selection, network discovery and connection setup, and routes messages from
 * the communication layer `nucom` back to the `DeviceParams` entries in `devices_list`.
 * `OnCoreEvent` receives `GUIMessage` objects and queues their handling on the WPF UI thread, then
 * dispatches each by event type. Replies are matched to a device by comparing the message's href
 * with the device's `GetHashCode()`. A discovery starts in `DiscoveryDevice`, which uses a direct
 * connect, a range ping or an SN enumeration; found boards come back to
 * `DiscoveryDevice_ConnectDevice`, connects go out through `DevMsg_ConnectDevice`, and their
 * results pass through `DevMsg_ConnectDevice_Return` to the state machine selected by `sm_opcode`.
 * The methods share `curr_device`, `devices_list`, `discovery_params`, `discovery_prelist`,
 * `connect_and_then` and `bDoingDiscovery`, and the `ShowMessageBox` overloads fill `$`
 * placeholders before delegating to the main window.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Shell;
using CommonMsg;
using CommonDefLibrary;
using DSPComponent;
using Shared;

namespace veltaVik
{
    public partial class NUCoreApp
    {
        #region Init


        /// <summary>
        /// Makes a device current and moves keep-alive to it, returning true only when
        /// `curr_device` actually changed. A null argument returns false at once. A non-fake device
        /// that is not selectable, or whose SN is not found by `GetDeviceFromSN`, is replaced by
        /// the first selectable entry in `devices_list`. If none is found, `firstnull_params` is
        /// used, so the current device is set to a non-null value on this path.
        /// </summary>
        public bool SetCurrentDevice(DeviceParams device, bool bUpdateGUI = true)
        {
            if (device == null) return false;

            // `device` is known to be non-null here, so this reads as "not fake". Fake devices
            // skip every validity check and are accepted as passed.
            if (!device?.IsFake ?? false)
            {
                if (device != null && (!device.IsSelectable || GetDeviceFromSN(device.SN) == null))
                {
                    device = null;
                }

                // The search for a replacement runs only when the list holds more than one entry.
                // With one entry or none, the fallback below is used.
                if (device == null && devices_list.Count > 1)
                {
                    foreach (DeviceParams dev in devices_list)
                    {
                        if (dev.IsSelectable)
                        {
                            device = dev;
                            break;
                        }
                    }
                }

                if (device == null) device = firstnull_params;
            }

            if (curr_device != device)
            {
                

                if (curr_device != null) curr_device.IsCurrent = false;

                EnqueueMessageKeepAlive(curr_device, null);      //tolgo keepalivce da device precedente
   
                curr_device = device;

                // Keep-alive is cleared on the previous device before `curr_device` is reassigned
                // and enabled on the new one only after. This order leaves at most one device
                // receiving `keepalive_params` at a time, and the `IsCurrent` flags follow the
                // same order.
                EnqueueMessageKeepAlive(curr_device, this.keepalive_params);
                
                curr_device.IsCurrent = true;

                // Passing false lets a caller switch devices without refreshing the window and
                // update the GUI later itself.
                if (bUpdateGUI)
                {
                    MainWin.UpdateGUI_onSetCurrDevice();
                }
                return true;
            }

            return false;
        }


        #endregion






        #region Msg Events

        /// <summary>
        /// Hands a reply to the first device whose hash code equals `sndmsg.href`.
        /// `DevMsg_ConnectDevice` posts requests with that same hash code as the reference. A
        /// message with no matching device is dropped, and the return value is always 0.
        /// </summary>
        public int ParseRcvdMessage(BlockingMessage msg)
        {
            foreach (DeviceParams device in devices_list)
            {
                if (msg.sndmsg.href == device.GetHashCode())
                {
                    device.ParseRcvdMessage(msg);
                    break;
                }
            }

            return 0;
        }


        /// <summary>
        /// Routes keep-alive real-time info by `info.hRef` in the same way as replies. Nothing is
        /// done while `MainWin` is null.
        /// </summary>
        public int HandleKeepALliveRTInfo(RealTimeInfoMan info)
        {
            if (MainWin == null) return 0;
            foreach (DeviceParams device in devices_list)
            {
                if (info.hRef == device.GetHashCode())
                {
                    device.HandleKeepAliveRTInfo(info);
                    break;
                }
            }
            return 0;
        }



        /// <summary>
        /// May be called from a non-UI thread. `BeginInvoke` queues the handling on the application
        /// dispatcher at Background priority and returns at once. Events at the same priority are
        /// processed in posting order, and event types not listed below are ignored.
        /// </summary>
        private void OnCoreEvent(GUIMessage e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (e.type == GUIEventTypeEnum.EV_DEBUG_STRING)      //eventi da gestire subito. Se il messaggio non è ricevuto nel context UI thead, non può aggiornare i suoi handle...
                {
                    logman.OutDebugString(((CoreDebugStringMan)e).stringa);
                }
                else if (e.type == GUIEventTypeEnum.EV_DISCOVERY_ALIVE_DEVICE_LIST)
                {
                    // Clearing the busy flag lets `EnumerateIP` start another discovery.
                    bDoingDiscovery = false;
                    DiscoveryDevice_ConnectDevice(((DiscoveredIPMessage)e).list);
                }
                else if (e.type == GUIEventTypeEnum.EV_NOTIFY_PROCESSOR_EVENT)
                {
                    OnNotifyProcEvent((ProcEventMessage)e);
                }
                else if (e.type == GUIEventTypeEnum.EV_PING_IPS_NOTIFY)
                {
                    if (((PingIPsMessage)e).curr_IP[0] != 0 && ((PingIPsMessage)e).curr_IP[1] != 0) DevMsg_ConnectDevice(0, ((PingIPsMessage)e).curr_IP, CommonDef.DEFAULT_DEVPORT_COMM, string.Empty, 1);
                    MainWin.UpdateDiscoveryIP_WaitBarValue(((PingIPsMessage)e).waitbarval);
                }
                else if (e.type == GUIEventTypeEnum.EV_BOARD_UPDATEFWPARAMS)
                {
                    // The firmware-parameter result is rewrapped as an opcode reply that carries
                    // the error, handle and state-machine reference. This lets the owning device's
                    // `ParseRcvdMessage` handle it like any other reply.
                    RcvdMsg rcvdstring = new RcvdMsg();
                    rcvdstring.err = ((UpdateFWParamsMessage)e).err;

                    SendMsg sendmsg = new SendMsg();
                    sendmsg.href = ((UpdateFWParamsMessage)e).handle;
                    sendmsg.statemachineref = ((UpdateFWParamsMessage)e).statemachineref;

                    BlockingMessage bm = new BlockingMessage(GUIEventTypeEnum.EV_BM_OPCODE_REPLY_RETURN, sendmsg, rcvdstring);
                    ParseRcvdMessage(bm);
                }
                else if (e.type == GUIEventTypeEnum.EV_BOARD_DEVICE_CONNECT_RETURN)
                {
                    // On success the SN is logged as eight hex digits, e.g. SN 0x1A2B gives
                    // "0x00001A2B CONNECTED". The connection details then go to
                    // `DevMsg_ConnectDevice_Return` for the device matching href.
                    if (((ConnectionInfoMessage)e).err == (int)ErrorLog.NoError)
                    {
                        string txt = "0x" + ((ConnectionInfoMessage)e).SN.ToString("X8") + " CONNECTED";
                        logman.OutDebugString(txt);
                        foreach (DeviceParams d in devices_list)
                        {
                            if (d.GetHashCode() == ((ConnectionInfoMessage)e).href)
                            {
                                DevMsg_ConnectDevice_Return(d, ((ConnectionInfoMessage)e).handle_ret, ((ConnectionInfoMessage)e).dstIP, ((ConnectionInfoMessage)e).port, ((ConnectionInfoMessage)e).isNew, ((ConnectionInfoMessage)e).ret_info, ((ConnectionInfoMessage)e).sm_opcode);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // On failure the progress bar is hidden and the matching device is marked
                        // not connected with the error and address. If the connect belonged to
                        // `sm_opcode` 0xE030, the DHCP state machine is told the connection
                        // failed.
                        MainWin.ShowDiscoveryProgressBar(false);
                        string txt = "0x" + ((ConnectionInfoMessage)e).SN.ToString("X8") + " CONNECTION ERROR [" + ((ConnectionInfoMessage)e).err + "]";
                        logman.OutDebugString(txt);
                        foreach (DeviceParams d in devices_list)
                        {
                            if (d.GetHashCode() == ((ConnectionInfoMessage)e).href)
                            {
                                d.SetNotConnected((ErrorLog)((ConnectionInfoMessage)e).err, ((ConnectionInfoMessage)e).dstIP, ((ConnectionInfoMessage)e).sm_opcode);
                                MainWin.UpdateUI_onDevConnectionError(d, (ErrorLog)((ConnectionInfoMessage)e).err);
                                if (((ConnectionInfoMessage)e).sm_opcode == 0xE030) StateMachine_ChangeDHCP_ConnectedDevice(d, false);
                                break;
                            }
                        }
                    }
                }
                else if (e.type == GUIEventTypeEnum.EV_BM_OPCODE_REPLY_RETURN || e.type == GUIEventTypeEnum.EV_BM_OPCODE_INVALID)
                {
                    // Valid and invalid opcode replies take the same route, and the device's own
                    // parser distinguishes them by type.
                    ParseRcvdMessage((BlockingMessage)e);

                }
                else if (e.type == GUIEventTypeEnum.EV_KEEPALIVE)
                {
                    HandleKeepALliveRTInfo(((RealTimeInfoMessage)e).info);
                }
                else if (e.type == GUIEventTypeEnum.EV_NETWORKLISTENING_NOTIFY)
                {
                    MainWin.NotifyNetworkElement((NetworkListeningParamMsgMan)e);
                }
            }));
        }

        #endregion






        #region MessageBox

        /// <summary>
        /// This overload and the one below build the text by filling each `$` in `Txt` in order
        /// with the list items. For example, "Device $ at $." with ["A","B"] splits into ["Device
        /// "," at ","."], giving l = 2 and the result "Device A at B.". List items beyond the
        /// number of pieces are ignored.
        /// </summary>
        public MessageBoxResult ShowMessageBox(MessageBoxType type, MessageBoxButton button, string Txt, List<string> list, string caption = null, bool bDontShowAgain = false, MessageBoxResult? defres = null)
        {
            return ShowMessageBox(MainWin, type, button, Txt, list, caption, bDontShowAgain, defres);
        }
        public MessageBoxResult ShowMessageBox(Window hWnd, MessageBoxType type, MessageBoxButton button, string Txt, List<string> list, string caption = null, bool bDontShowAgain = false, MessageBoxResult? defres = null)
        {
            string[] strings = Txt.Split('$');
            string msg2 = string.Empty;
            int l = Math.Min(list.Count, strings.Length);
            if (l > 0) msg2 = strings[0] + list[0];
            for (int i = 1; i < l; i++)
            {
                msg2 += strings[i] + list[i];
            }
            if (strings.Length > l) msg2 += strings[l];
            return ShowMessageBox(type, button, msg2, caption, bDontShowAgain, defres);
        }

        public MessageBoxResult ShowMessageBox(MessageBoxType type, MessageBoxButton button, string Txt, int[] val, string caption = null, bool bDontShowAgain = false, MessageBoxResult? defres = null)
        {
            return ShowMessageBox(MainWin, type, button, Txt, val, caption, bDontShowAgain, defres);
        }
        /// <summary>
        /// Works like the list version, with each integer appended through default string
        /// conversion. For example, "Error $" with {5} gives "Error 5".
        /// </summary>
        public MessageBoxResult ShowMessageBox(Window hWnd, MessageBoxType type, MessageBoxButton button, string Txt, int[] val, string caption = null, bool bDontShowAgain = false, MessageBoxResult? defres = null)
        {
            string[] strings = Txt.Split('$');
            string msg2 = string.Empty;
            int l = Math.Min(val.Length, strings.Length);
            if (l > 0) msg2 = strings[0] + val[0];
            for (int i = 1; i < l; i++)
            {
                msg2 += strings[i] + val[i];
            }
            if (strings.Length > l) msg2 += strings[l];
            return ShowMessageBox(hWnd, type, button, msg2, caption, bDontShowAgain, defres);
        }

        
        public MessageBoxResult ShowMessageBox(MessageBoxType type, MessageBoxButton button, string text, string caption = null, bool bDontShowAgain = false, MessageBoxResult? defres = null)
        {
            return ShowMessageBox(MainWin, type, button, text, caption, bDontShowAgain, defres);
        }
        /// <summary>
        /// All overloads end here. The call is forwarded, with the owner window, to the
        /// `MainWindow` instance of the running `App`.
        /// </summary>
        public MessageBoxResult ShowMessageBox(Window hWnd, MessageBoxType type, MessageBoxButton button, string text, string caption = null, bool bDontShowAgain = false, MessageBoxResult? defres = null)
        {
            App a = (Application.Current) as App;
            MainWindow mw = a.MainWindow as MainWindow;

            return mw.ShowMessageBox(hWnd, type, button, text, caption, bDontShowAgain, defres);
        }


        #endregion






        #region Device list check functions


        public bool CheckforFinalizeDSP(DeviceParams device)
        {
            return true;
        }




        public bool IsLiveMemEmpty(int lv)
        {
            return lv != 0;
        }

        public void SetLiveMemUsed(int lv, bool bUsed = true)
        {
        }


        public List<int> ChannelSelList
        {
            get
            {
                List<int> list = new List<int>();
                return list;
            }
        }


        public int CreateMultiSelChannelList(bool[] vch, int n, int ch)
        {
            int channel = -1;

            return channel;
        }

        /// <summary>
        /// Starts a discovery in the given mode. Returns true only when the SN enumeration path was
        /// taken. Returns false when the network checks abort the call or when a range-IP scan was
        /// started. `devices_real` counts the devices already present: real ones, incompatible ones
        /// with an SN/IP conflict, and ones in standby or rescue mode.
        /// </summary>
        public bool DiscoveryDevice(DiscoveryMode mode, object data, bool bFromUI, string _loading_filname = null)
        {
            bool bCancelDiscoveryFlag = false;
            int devices_real = 0;
            foreach (DeviceParams device in devices_list)
            {
                if ((device.IsReal || (device.IsIncompatible && device.Inconsistent == InconsistentState.SNIPwrong) || device.IsInStandBy) || device.IsInRescueMode) devices_real++;
            }
            // Pings the PC's own interface address. If that fails, the user is told there is no
            // network and the call returns before any discovery state changes.
            bool bPingIP = NUCoreCommunication.NUCoreCommClass.PingIP_wrapper(network_info.IP);
            if (!bPingIP)
            {
                ShowMessageBox(Shared.MessageBoxType.Information, MessageBoxButton.OK, lang.GetMsg(MsgID.MSG_ID_ERROR_NONETWORKINTERF));
                return bCancelDiscoveryFlag;
            }

            MainWin.UpdateDeviceList();

            // The prelist and `discovery_params` are rebuilt on each call, so results from an
            // earlier discovery don't carry over.
            discovery_prelist.Clear();
            discovery_params = new DiscoveryDevParams(mode, bFromUI, devices_real);

            if (data != null)
            {
                // The meaning of `data` depends on the mode. For SN mode it is a boxed `ulong` SN.
                // For range mode it is a byte array whose first four bytes are the start address
                // and next four the stop address, e.g. {192,168,1,10,192,168,1,50}. A shorter
                // array leaves the missing address at its default.
                if (discovery_params.mode == DiscoveryMode.DISCOVERY_SN)
                {
                    discovery_params.SN = (ulong)data;
                }
                else if (discovery_params.mode == DiscoveryMode.DISCOVERY_RANGEIP)
                {
                    byte[] array = data as byte[];
                    if (array.Length >= 4) Array.Copy(array, 0, discovery_params.start_IP, 0, 4);
                    if (array.Length >= 8) Array.Copy(array, 4, discovery_params.stop_IP, 0, 4);
                }
            }

            int pc_ip = BitConverter.ToInt32(network_info.IP, 0);
            if (discovery_params.mode == DiscoveryMode.DISCOVERY_SN)
                logman.Log(32779, (int)mode, (uint)0, (Byte)0, 0, pc_ip, 0, (int)discovery_params.SN, null, null);
            else if (discovery_params.mode == DiscoveryMode.DISCOVERY_RANGEIP)
            {
                int startip32 = BitConverter.ToInt32(discovery_params.start_IP, 0);
                int endip32 = BitConverter.ToInt32(discovery_params.stop_IP, 0);
                logman.Log(32779, (int)mode, (uint)0, (Byte)0, 0, pc_ip, startip32, endip32, null, null);
            }
            else        //SN = 0
                logman.Log(32779, (int)mode, (uint)0, (Byte)0, 0, pc_ip, 0, 0, null, null);




            if (!Utility.isValidIP(network_info.IP))
            {
                ShowMessageBox(Shared.MessageBoxType.Information, MessageBoxButton.OK, lang.GetMsg(MsgID.MSG_ID_ERROR_NONETWORKINTERF));
                return bCancelDiscoveryFlag;
            }


            // Autosave stays paused until `DiscoveryDevice_UpdateList_Part2` resumes it at the end
            // of the discovery.
            PauseAutosave(true);
            int firstsel_id = curr_device.ID;

            MainWin.SetWaitCursor();
            MainWin.ShowDiscoveryProgressBar(true);

            discovery_params.current_count = devices_list.Count;
            // Devices that count as present have their `devinfo` kept in the prelist, so a board
            // rediscovered by SN can reuse its existing comm handle. Other `BoardInstance` entries
            // get command 0xFF24 sent instead.
            for (int i = devices_list.Count - 1; i >= 0; i--)
            {
                if ((devices_list[i].IsReal || (devices_list[i].IsIncompatible && devices_list[i].devinfo.Inconsistent == InconsistentState.SNIPwrong) || devices_list[i].IsInStandBy) || devices_list[i].IsInRescueMode)
                {
                    discovery_prelist.Add(devices_list[i].devinfo);
                }
                else
                {
                    if (devices_list[i].devinfo.Gender == DeviceGender.BoardInstance)
                    {
                         
                         DSPSendCommand(0, false, 0xFF24, 0, 0, 0, 0, devices_list[i]);
                    }
                }
            }

            // An all-zero stop address means a single IP. That address is connected directly and
            // the progress bar is set to 100. Otherwise a range ping is posted, whose results
            // return as `EV_PING_IPS_NOTIFY` events.
            if (mode == DiscoveryMode.DISCOVERY_RANGEIP)
            {
                discovery_params.bSingleIP = true;
                for (int i = 0; i < 4; i++)
                {
                    if (discovery_params.stop_IP[i] != 0)
                    {
                        discovery_params.bSingleIP = false;
                        break;
                    }
                }

                if (discovery_params.bSingleIP)
                {
                    MainWin.UpdateDiscoveryIP_WaitBarValue(100.0);
                    DevMsg_ConnectDevice(0, discovery_params.start_IP, CommonDef.DEFAULT_DEVPORT_COMM, string.Empty);
                }
                else
                {

                    PingIPsMessage d = new PingIPsMessage(GUIEventTypeEnum.EV_PING_IPS_START);
                    Array.Copy(discovery_params.start_IP, d.start_IP, 4);
                    Array.Copy(discovery_params.stop_IP, d.stop_IP, 4);
                    nucom.Post(d);
                }
            }
            else
            {
                // In the other modes the enumeration targets `discovery_params.SN`, which keeps
                // its default unless SN mode set it.
                EnumerateIP(discovery_params.SN);
                bCancelDiscoveryFlag = true;
            }

            MainWin.RestoreCursor();

            return bCancelDiscoveryFlag;
        }


        public ErrorLog DevMsg_ConnectDevice(ulong SN, byte[] address, int port, string name, int nAttempt = 3, DeviceParams device = null, uint sm_opcode = 0, bool bDisconnectFirst = false, bool bTryIn2Steps = true, bool isMock = true)
        {

            bool bNew = false;
            DeviceParams curr_dev = null;

            if (!ServerON) CheckServerConnection();

            if (device == null)  //non c'è gia ile device tra la lista
            {

                curr_dev = new DeviceParams(this, DeviceGender.GhostDevice, SN);
                if (name == String.Empty) curr_dev.devinfo.Name = address[0] + "." + address[1] + "." + address[2] + "." + address[3];
                else curr_dev.devinfo.Name = name;
                devices_list.Add(curr_dev);
                // A multi-address range scan leaves validation for later. Otherwise the new entry
                // is validated at once only when no known devices were kept in the prelist.
                if (discovery_params.mode == DiscoveryMode.DISCOVERY_RANGEIP && !discovery_params.bSingleIP)
                {
                    //da validare dopo
                }
                else
                {
                    if (discovery_prelist.Count == 0) curr_dev.IsValidated = true;
                }
            }
            else  //device specifiato come parametro
            {
                bNew = false;
                curr_dev = device;
            }
            // Board info is reset and the wait bar started before posting.
            // `DevMsg_ConnectDevice_Return` stops the wait bar when the connection comes back.
            curr_dev.devinfo.bBoardInfoDone = false;
            curr_dev.waitbar.StartWaitBar();

            // The device's hash code is the reference `OnCoreEvent` matches when the reply comes
            // back, so the entry must still be in `devices_list` at that time.
            ConnectionInfoMessage gm = new ConnectionInfoMessage(GUIEventTypeEnum.EV_BOARD_DEVICE_CONNECT, curr_dev.GetHashCode());
            gm.dstIP = address;
            gm.port = port;
            gm.nAttempt = nAttempt;
            gm.SN = SN;
            gm.isNew = bNew;
            gm.bDisconnectFirst = bDisconnectFirst;
            gm.sm_opcode = sm_opcode;
            // When `bTryIn2Steps` is false the request asks for a TCP reset.
            gm.bResetTCP = !bTryIn2Steps;
            nucom.Post(gm);

            return ErrorLog.NoError;
        }


        /// <summary>
        /// Handles the list of boards reported by a discovery. Boards that are inconsistent are
        /// recorded but not connected. Each remaining board is either bound to an existing handle
        /// or sent a new connect request. Its SN is kept in `discoveredSN` until its connection
        /// returns.
        /// </summary>
        private void DiscoveryDevice_ConnectDevice(List<DiscoverdDeviceInfoMsgMan> ipdev_list)
        {
            int ndev = ipdev_list.Count;
            MainWin.RestoreCursor();


            if (discovery_params.bFromUI)
            {
                logman.Log(32780, 0, (uint)ndev, 0xFF, 0, null, 0, null, null, null);
            }
            if (ndev == 0)
            {
                if (MainWin.WizardBoardSwapUI_IsVisible) MainWin.UpdateBoardSwapUI_onDiscovery();
                else ShowMessageBox(Shared.MessageBoxType.Information, MessageBoxButton.OK, lang.GetMsg(MsgID.MSG_ID_SETUP_NODEVS));
            }


            for (int i = 0; i < ndev; i++)
            {
                bool bNew = true;

                // In SN mode only the board whose SN matches the target is connected.
                if (discovery_params.mode == DiscoveryMode.DISCOVERY_SN)
                {
                    if (ipdev_list[i].SN != discovery_params.SN) bNew = false;
                }

                UIntPtr handle = UIntPtr.Zero;
                // A board already known from the prelist takes over that entry's handle and is no
                // longer treated as busy.
                foreach (DeviceInfo d in discovery_prelist)
                {
                    if (d.boardInfo.SN == ipdev_list[i].SN)
                    {
                        handle = d.comm_info.handle;
                        ipdev_list[i].bBusy = false;
                        break;
                    }
                }

                //cmq è riusato quindi già in usato per discovery
                if (ipdev_list[i].bBusy && ipdev_list[i].bBusy_byMe)
                    ipdev_list[i].bBusy = false;            //ignoro

                // The checks run in priority order and the first match wins: busy board, then
                // incompatible firmware or manufacturer, then SN/IP conflict whenever the mode is
                // `DISCOVERY_SN_IP`.
                InconsistentState Inconsistent = InconsistentState.Nope;
                if (ipdev_list[i].bBusy) Inconsistent = InconsistentState.BoardBusy;		//1 board usata da qlcn
                else if (!Utility.IsDeviceIDCompatible(ipdev_list[i].fw_type, ipdev_list[i].man_id, man.ID, false)) Inconsistent = InconsistentState.WrongFW;						//2wrong firmware type
                else if (discovery_params.mode == DiscoveryMode.DISCOVERY_SN_IP) Inconsistent = InconsistentState.SNIPwrong;		//3 SN and IP in conflict

                if (Inconsistent != InconsistentState.Nope)
                {
                    // The four address bytes are copied into a new array before being stored on a
                    // device.
                    byte[] ip1 = new byte[4];
                    ip1[0] = ipdev_list[i].address[0];
                    ip1[1] = ipdev_list[i].address[1];
                    ip1[2] = ipdev_list[i].address[2];
                    ip1[3] = ipdev_list[i].address[3];

                    string name1 = ipdev_list[i].name;
                    // A board with no name is shown by its SN string.
                    if (name1 == String.Empty)
                    {
                        string str = string.Empty;
                        Utility.CreateSNString(ipdev_list[i].SN, ref str);
                        name1 = str;
                    }


                    bool found = false;
                    // An existing entry with the same SN is updated only if it already has an
                    // SN/IP conflict. Otherwise a new validated `BoardInstance` entry carrying the
                    // inconsistency is added. In both cases `bNew` is cleared, so the board is not
                    // connected.
                    foreach (DeviceParams d in devices_list)
                    {
                        if (d.SN == ipdev_list[i].SN)
                        {
                            if (d.Inconsistent == InconsistentState.SNIPwrong)   // SN and IP in conflict
                            {
                                d.devinfo.comm_info.Address = ip1;
                                d.devinfo.Name = name1;
                            }
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        DeviceParams dp1 = new DeviceParams(this, DeviceGender.GhostDevice, ipdev_list[i].SN);  //inconsistent list
                        dp1.devinfo.comm_info.Address = ip1;
                        dp1.devinfo.Name = name1;
                        dp1.devinfo.Gender = DeviceGender.BoardInstance;
                        dp1.devinfo.Inconsistent = Inconsistent;
                        devices_list.Add(dp1);
                        dp1.IsValidated = true;
                    }

                    bNew = false;
                }

                if (bNew)
                {
                    discovery_params.discoveredSN.Add(ipdev_list[i].SN);

                    // A handle that is neither zero nor all ones comes from the prelist. In that
                    // case the connection is bound directly through the return handler without
                    // posting a new connect request.
                    if (handle != new UIntPtr(uint.MaxValue) && handle != UIntPtr.Zero)  //se non è nulla
                    {
                        DeviceParams d = GetDeviceFromSN(ipdev_list[i].SN, DeviceGender.GhostDevice);
                        if (d != null) DevMsg_ConnectDevice_Return(d, handle, ipdev_list[i].address, ipdev_list[i].port, false);
                    }
                    else
                    {
                        DevMsg_ConnectDevice(ipdev_list[i].SN, ipdev_list[i].address, ipdev_list[i].port, ipdev_list[i].name);
                    }

                }
            }
            // With no connections pending, the discovery ends here. Otherwise its completion
            // depends on the connection returns.
            if (discovery_params.discoveredSN.Count == 0) //nessuna connessione != falliti
            {
                MainWin.ShowDiscoveryProgressBar(false);
                InitDevicesConfig_Ended();
            }
        }

        /// <summary>
        /// Hides the progress bar, clears the busy flag and posts a request to cancel all pending
        /// connections in the communication layer.
        /// </summary>
        public void StopDiscovery()
        {
            MainWin.ShowDiscoveryProgressBar(false);
            bDoingDiscovery = false;

            GUIMessage gm = new GUIMessage();
            gm.type = GUIEventTypeEnum.EV_CANCEL_DOALLCONNECTIONS;
            nucom.Post(gm);
        }


        public void InitDevicesConfig_Ended()
        {
            MainWin.UpdateGUI_onSetCurrDevice();
        }


        /// <summary>
        /// Stores the handle, address and port on the device, marks it as `GhostDevice` and stops
        /// its wait bar. It then starts the follow-up chosen by `sm_opcode`. A null device returns
        /// `ERRDEV_NULLDEVICE`. Only the default branch sets `NoError`; the 0xE005, 0xE018 and
        /// 0xE030 branches return `OnConnect`.
        /// </summary>
        private ErrorLog DevMsg_ConnectDevice_Return(DeviceParams device, UIntPtr handle_ext, byte[] ip, int port, bool isNew, int[] ret_info = null, uint sm_opcode = 0)
        {
            ErrorLog err = ErrorLog.OnConnect;
            bool bConnect = false;
            UIntPtr handle = handle_ext;


            if (device == null) return ErrorLog.ERRDEV_NULLDEVICE;

            bConnect = true;
            device.devinfo.Gender = DeviceGender.GhostDevice;
            device.devinfo.comm_info.handle = handle;
            device.devinfo.comm_info.Address = ip;
            device.devinfo.comm_info.port = port;

            device.waitbar.StopWaitBar();


            if (sm_opcode == 0xE005)
            {
                device.StateMachine_SwitchFirmware_ConnectedDevice(bConnect);
            }
            else if (sm_opcode == 0xE018)       //initialized from NUCoreApp.ConnectandThen
            {
                // `connect_and_then` is set by `ConnectAndThen` and is consumed once, then reset
                // to `Nothing`. The online update reads its path from `CurrentDevice`, and the
                // send-parameters step runs on `CurrentDevice`.
                if (connect_and_then == ConnectAndThenEnum.UpdateFW_Online)
                {
                    this.UpdateFirmware(MainWin, device, null, CurrentDevice.CurrFWPath);
                }
                else if (connect_and_then == ConnectAndThenEnum.UpdateFW_Offline)
                {
                    this.UpdateFirmware(MainWin, device, null, null);
                }
                else if (connect_and_then == ConnectAndThenEnum.SendParams)
                {
                    CurrentDevice.StateMachine_SendAllParams_Init(false);
                }
                connect_and_then = ConnectAndThenEnum.Nothing;
            }
            else if (sm_opcode == 0xE030)
            {
                StateMachine_ChangeDHCP_ConnectedDevice(device, bConnect);
            }
            else
            {
                if (bConnect)
                {
                    // `sm_opcode` 0 marks a plain discovery connect and is passed as a flag. The
                    // opcode is also passed on so the init-info machine can return to the machine
                    // that connected.
                    device.StateMachine_GetInitInfo_Init(isNew, sm_opcode == 0, false, 0, sm_opcode, 0, device);    // then back to the machine that connected
                    err = ErrorLog.NoError;
                }
                else
                {
                    string str = string.Empty;
                    Utility.CreateSNString(device.SN, ref str);
                    device.devinfo.Name = str;
                    device.devinfo.Gender = DeviceGender.BoardInstance;
                    device.devinfo.Inconsistent = InconsistentState.EmptyPlant;
                    err = ErrorLog.NoError;
                    discovery_params.discoveredSN.Remove(device.SN);
                    if (discovery_params.discoveredSN.Count == 0) DiscoveryDevice_UpdateList();
                }
            }

            // For `sm_opcode` 0xE023 the device is also told the outcome of its TCP restart.
            if (sm_opcode == 0xE023) device.RestartTCP_Return(err);
            return err;
        }


        /// <summary>
        /// Counts the selectable devices: all entries minus the virtual ones, minus one more if an
        /// admin device exists. For example, 5 entries with 2 virtual and an admin give 2. Outside
        /// `DISCOVERY_SN_IP` mode, a count above zero runs `FindConflicts` instead of `Part2`.
        /// Otherwise `Part2` runs directly, and the count is returned.
        /// </summary>
        public int DiscoveryDevice_UpdateList(bool bDoInitConfig = true)
        {
            int iSelect = 0;

            MainWin.RestoreCursor();

            List<DeviceParams> virtdev = null;
            iSelect = devices_list.Count - GetVirtualDeviceList(ref virtdev);
            if (GetAdminDevice() != null) iSelect--;

            bool bCheckFWType = true;
            if (discovery_params.mode == DiscoveryMode.DISCOVERY_SN_IP)
            {
            }
            else if (iSelect > 0)
            {
                bCheckFWType = false;
                FindConflicts(bDoInitConfig);
            }

            if (bCheckFWType)
            {
                DiscoveryDevice_UpdateList_Part2(bDoInitConfig);
            }
            return iSelect;
        }

        /// <summary>
        /// Ends a discovery. In range mode only real devices are validated by the first check,
        /// while every non-`BoardInstance` entry is validated regardless. It then resumes the
        /// autosave paused by `DiscoveryDevice`, marks the setup unsaved and refreshes the device
        /// list and board-swap UI.
        /// </summary>
        public int DiscoveryDevice_UpdateList_Part2(bool bDoInitConfig)
        {

            int first_FWRevision = SWRevision;
            DeviceParams first_FWRevision_device = null;

            foreach (DeviceParams d in devices_list)
            {
                bool ok1 = true;
                if (this.discovery_params.mode == DiscoveryMode.DISCOVERY_RANGEIP)
                {
                    if (devices_list.Count > 0 && !d.IsReal) ok1 = false;
                }
                if (ok1) d.IsValidated = true;

                if (d.Gender != DeviceGender.BoardInstance)
                {
                    if (!d.IsValidated) d.IsValidated = true;

                    if (first_FWRevision_device == null) first_FWRevision_device = d;

                    if ((long)d.FWRevision < first_FWRevision)
                    {
                        first_FWRevision = (int)d.FWRevision;
                    }
                }
            }

            PauseAutosave(false);
            SetUnsaved();

            MainWin.UpdateDeviceList();
            MainWin.UpdateBoardSwapUI_onDiscovery();

            return 0;
        }


        /// <summary>
        /// Posts a discovery request for the target SN. Returns false when `nucom` is gone or a
        /// discovery is still running; otherwise it returns the result of `Post`. A busy flag older
        /// than 60 seconds since the previous call is treated as stale and cleared. The timestamp
        /// is updated on every call.
        /// </summary>
        private bool EnumerateIP(ulong target_SN)
        {
            if (nucom == null) return false;  //Chiudendo Device IO Configuration window

            DateTime now = DateTime.Now;
            if (now.Subtract(watchdog_DoingDiscovery).TotalSeconds > 60) bDoingDiscovery = false;
            watchdog_DoingDiscovery = now;
            if (bDoingDiscovery) return false;


            // The SN is sent as its eight bytes in machine byte order.
            byte[] SNbytes = new byte[8];
            SNbytes = BitConverter.GetBytes(target_SN);
            DiscoveryMessage msg = new DiscoveryMessage(discovery_params.mode, man.ID, SNbytes, false, swsettings.LockIP);
            if (msg == null) return false;


            bDoingDiscovery = true;
            return nucom.Post(msg);
        }


        /// <summary>
        /// Posts a stop for a range ping started by `DiscoveryDevice`.
        /// </summary>
        public void StopPingIPs()
        {
            PingIPsMessage msg = new PingIPsMessage(GUIEventTypeEnum.EV_PING_IPS_STOP);
            nucom.Post(msg);
        }


        #endregion

        #region State Machines


        /// <summary>
        /// Stores the follow-up operation, then reconnects the device at its stored address with
        /// one attempt and `sm_opcode` 0xE018. `DevMsg_ConnectDevice_Return` reads the stored
        /// operation when the connection returns. A second call before that return overwrites the
        /// pending operation.
        /// </summary>
        public void ConnectAndThen(DeviceParams device, ConnectAndThenEnum op)
        {
            connect_and_then = op;
            DevMsg_ConnectDevice(device.SN, device.devinfo.comm_info.Address, device.devinfo.comm_info.port, device.devinfo.Name, 1, device, 0xE018, false, true);
        }


        /// <summary>
        /// A device whose firmware-update feature is locked gets a message and returns at once.
        /// With no path given, the user picks a .bin file, which is copied over any same-named file
        /// in `fwlib_path`; copy errors are ignored. After the user confirms, the flags are set and
        /// the update state machine starts. If it reports `ERRDEV_IDOFF_INVALID2`, the variant with
        /// configuration is started instead.
        /// </summary>
        public ErrorLog UpdateFirmware(Window hwndOwner, DeviceParams device, UpdateFWFunctionFlagInterface flag = null, string userpath = null)
        {
            ErrorLog err = ErrorLog.ERRDEV_OLDFW_INVALID;

            if (device.GetLockFuncts(false).features.updateFW != LockType.Unlocked)
            {
                ShowMessageBox(Shared.MessageBoxType.Information, MessageBoxButton.OK, lang.GetMsg(MsgID.MSG_ID_ERROR_DEVLOCK));
                return err;
            }
            
            if (flag == null) flag = new UpdateFWFunctionFlagInterface();


            //----- file path
            string filename = string.Empty;
            bool? res = true;
            MessageBoxResult msgboxres = MessageBoxResult.OK;
            if (userpath == null)
            {
                var browse_dlg = new Microsoft.Win32.OpenFileDialog();      //Open FILE
                browse_dlg.Filter = "Load File (*.bin)|*.bin";
                browse_dlg.Title = "Open firmware";
                browse_dlg.Multiselect = false;
                res = browse_dlg.ShowDialog();
                if (res.HasValue && res.Value)
                {
                    //-----
                    filename = browse_dlg.FileName;

                    //copia per passaggio a firmware utilizzato
                    string newfilepath = Path.Combine(fwlib_path, System.IO.Path.GetFileName(filename));
                    try
                    {
                        File.Copy(filename, newfilepath, true);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                filename = userpath;
            }
            //-----


            
            if (res.HasValue && res.Value) msgboxres = ShowMessageBox(Shared.MessageBoxType.Information, MessageBoxButton.OKCancel, lang.GetMsg(MsgID.MSG_ID_INFO_FWUPDATEST));
            if (res.HasValue && res.Value && msgboxres == MessageBoxResult.OK)
            {
                flag.bRemoveDevice = false;
                flag.bReconnect = true;
                flag.bExit_ifChangeFWType = true;
                flag.bExit_ifReset = false;
                flag.autoExportImport = 1;
                flag.CheckHWFix = UpdateFW_CheckHWFixEnum.NoCheck;
                // A pending HW-fix value that differs from the board's current one is written into
                // `boardInfo` and cleared. The state machine is also told to change the HW fix.
                if (device.new_HWFixValue != null && device.new_HWFixValue != device.devinfo.boardInfo.HWFix_Revision)
                {
                    flag.CheckHWFix = UpdateFW_CheckHWFixEnum.ChangeHWFix;
                    device.devinfo.boardInfo.HWFix_Revision = (int)(device.new_HWFixValue ?? 0xffffffff);
                    device.new_HWFixValue = null;
                }
                // In rescue mode with no temporary export file present, the update is set to exit
                // on reset.
                if (device.IsInRescueMode)
                {
                    string exportfilen = device.GetTmpExportFileName();
                    if (!File.Exists(exportfilen)) flag.bExit_ifReset = true;
                }
                // The device is set offline, and the GUI is told the update is starting, before
                // the state machine begins.
                device.DevMsg_SetOffline();

                MainWin.UpdateGUI_onUpdateFirmwareStart(device);
                ErrorLog errUp = StateMachine_UpdateFirmware_Init(device, flag, filename);
                if (errUp == ErrorLog.ERRDEV_IDOFF_INVALID2)
                {
                    StateMachine_UpdateFirmware_wConfig_Init(device, flag, filename);
                }

            }

            return err;
        }


        #endregion
    }
}
