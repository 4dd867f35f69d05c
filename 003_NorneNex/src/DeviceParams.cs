/*
 * Reads each processing block's live-memory, hardware-preset and link data from a binary stream,
 * and lists or queries blocks by tab, direction and light-firmware limits. Copies one live memory
 * into another. Handles replies to blocking messages: it classifies each reply as error or normal,
 * logs it, hands it to the owning state machine or an opcode-specific handler, and asks the DSP
 * for a follow-up command on errors. Turns keep-alive real-time info into device state, attempt
 * counting and GUI updates. Starts the per-device state machines, each refusing to start while it
 * is already running.
 */
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;

using System.Diagnostics;

using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Interop;

using Shared;
using CommonDefLibrary;
using CommonMsg;

using System.Windows.Threading;

using veltaVik.DataManager.StateMachine;

namespace veltaVik
{
    public partial class DeviceParams : INotifyPropertyChanged
    {
        /// <summary>
        /// Every block reads from the same BinaryReader in block_list order, so that order must
        /// match the layout the file was written with. On the first block that fails it returns
        /// false, leaving the reader part-way through the data.
        /// </summary>
        public bool LoadLiveMemDataFromFile(int rev, BinaryReader br, int lv, int ch, int NumChMax, ApplicationTab tab = ApplicationTab.NONE)
        {
            //GENERICBLOCKPARAMSLIST
            //Do not remove this line before this text, unless you know what you're doing and how this system works!
            foreach (GenericBlockParams b in block_list)
            {
                // && binds tighter than ||, so this reads as NONE, or ALL with a direction-0
                // block, or INOUT with a direction-1 block. For NONE every block reads its data;
                // for ALL or INOUT only blocks of the matching direction read.
                if (tab == ApplicationTab.NONE || tab == ApplicationTab.ALL && b.direction == 0 || tab == ApplicationTab.INOUT && b.direction == 1)
                {
                    bool bRet = b.LoadLiveMemDataFromFile_Binary(rev, br, lv, ch, NumChMax);
                    if (!bRet) return false;
                }
                else
                {
                    // Any other tab loads only the single block whose my_tab matches, then stops
                    // the loop; false is returned only if that block's read fails.
                    if (b.my_tab == tab)
                    {
                        bool bRet = b.LoadLiveMemDataFromFile_Binary(rev, br, lv, ch, NumChMax);
                        if (!bRet) return false;
                        break;
                    }
                }
            }
            // Also reached when no block matched the tab, so nothing was read.
            return true;
        }

        /// <summary>
        /// Uses the same tab filter and list order as LoadLiveMemDataFromFile, with data for
        /// channel ch only.
        /// </summary>
        public bool LoadHWPresetDataFromFile(int rev, BinaryReader br, int ch, ApplicationTab tab = ApplicationTab.NONE)
        {
            // Revisions below RevChange.HWPRESET read nothing and report success, so the stream
            // position is left untouched for the next section.
            if (rev < RevChange.HWPRESET) return true;
            //GENERICBLOCKPARAMSLIST
            //Do not remove this line before this text, unless you know what you're doing and how this system works!
            foreach (GenericBlockParams b in block_list)
            {
                if (tab == ApplicationTab.NONE || tab == ApplicationTab.ALL && b.direction == 0 || tab == ApplicationTab.INOUT && b.direction == 1)
                {
                    bool bRet = b.LoadHWPresetDataFromFile_Binary(rev, br, ch);
                    if (!bRet) return false;
                }
                else
                {
                    if (b.my_tab == tab)
                    {
                        bool bRet = b.LoadHWPresetDataFromFile_Binary(rev, br, ch);
                        if (!bRet) return false;
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each block's link manager reads its own links, tagged with the block's tab, using the
        /// same filter and list order as the other loaders.
        /// </summary>
        public bool LoadLinkBlockFromFile(int rev, BinaryReader br, ApplicationTab tab = ApplicationTab.NONE)
        {
            // Revisions below RevChange.LINKBLOCK read nothing and report success.
            if (rev < RevChange.LINKBLOCK) return true;
            //GENERICBLOCKPARAMSLIST
            //Do not remove this line before this text, unless you know what you're doing and how this system works!
            foreach (GenericBlockParams b in block_list)
            {
                if (tab == ApplicationTab.NONE || tab == ApplicationTab.ALL && b.direction == 0 || tab == ApplicationTab.INOUT && b.direction == 1)
                {
                    bool bRet = b.linkman.LoadFromFile_Binary(rev, b.my_tab, br);
                    if (!bRet) return false;
                }
                else
                {
                    if (b.my_tab == tab)
                    {
                        bool bRet = b.linkman.LoadFromFile_Binary(rev, b.my_tab, br);
                        if (!bRet) return false;
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fills list with the tabs of the selected blocks in block_list order and returns how many
        /// were written. Entries past that count keep their old values, which are -1 when the array
        /// is created here. A caller's array must have room for every selected block.
        /// </summary>
        public int GetBlockTabList(int flag, ref ApplicationTab[] list)
        {
            // A null list is replaced through ref with a new 26-entry array, so the caller gets it
            // back.
            if (list == null)
            {
                list = new ApplicationTab[26];
                for (int i = 0; i < 26; i++)
                    list[i] = (ApplicationTab)(-1);
            }
            int count = 0;
            //GENERICBLOCKPARAMSLIST
            //Do not remove this line before this text, unless you know what you're doing and how this system works!
            foreach (GenericBlockParams p in block_list)
            {
                // flag -2 keeps only blocks in use: a block counts when some non-empty live memory
                // has at least one module that is not bypassed. flag -1 keeps every block, and any
                // other value keeps blocks whose direction equals flag.
                if (flag == -2)
                {
                    bool bActive = false;
                    for (int lv = 0; lv < p.NumLive; lv++)
                    {
                        if (nucore.IsLiveMemEmpty(lv)) continue;

                        for (int iMod = 0; iMod < p.NumMod; iMod++)
                        {
                            if (!p.GetBypass(lv, iMod))
                            {
                                bActive = true;
                                break;
                            }
                        }
                        if (bActive) break;
                    }
                    if (bActive)
                    {
                        list[count] = p.my_tab;
                        count++;
                    }
                }
                else if (flag == -1 || p.direction == flag)
                {
                    list[count] = p.my_tab;
                    count++;
                }
            }

            // Example: with flag 1 and three blocks of directions 0, 1, 1, the last two tabs go
            // into list[0] and list[1] and 2 is returned.
            return count;
        }

        /// <summary>
        /// True means the tab/channel pair may be used. Only light firmware restricts anything, and
        /// then only outside the light list and the classic module counts.
        /// </summary>
        public bool IsActiveIfLight(ApplicationTab tab, int ch)
        {
            // An unknown tab gets direction 0 here, so it counts as active.
            int dir = GetDirectionFromTab(tab);

            // Non-light firmware and direction-0 tabs are never restricted.
            if (FWType != FWTypeEnum.FW_LIGHT) return true;
            if (dir == 0) return true;
            if (IsBlockTabInLightList(tab)) return true;
            if (dir == 0 && ch < NumModInClassic) return true;
            // Direction-1 tabs outside the light list are active only for the first
            // NumModOutClassic channels. For example, with 4, ch 3 returns true and ch 4 returns
            // false.
            if (dir == 1 && ch < NumModOutClassic) return true;

            return false;
        }

        /// <summary>
        /// The fixed set of tabs that light firmware allows on every channel.
        /// </summary>
        public bool IsBlockTabInLightList(ApplicationTab tab)
        {
            if (tab == ApplicationTab.SPLIT) return true;
            if (tab == ApplicationTab.PARAMEQ) return true;
            if (tab == ApplicationTab.CROSSOVER) return true;
            if (tab == ApplicationTab.SOURCESEL) return true;
            if (tab == ApplicationTab.HIPASSFILTER) return true;
            if (tab == ApplicationTab.LIMITER) return true;
            if (tab == ApplicationTab.GRAPHICEQ) return true;

            return false;
        }

        /// <summary>
        /// Uses the first block with that tab. An unknown tab gives 0 modules.
        /// </summary>
        public int GetNumModuleFromTab(ApplicationTab tab)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if (p.my_tab == tab)
                {
                    return p.NumMod;
                }
            }
            return 0;
        }

        /// <summary>
        /// Uses the first block with that tab. An unknown tab returns 0, which is the same value as
        /// a real direction-0 block.
        /// </summary>
        public int GetDirectionFromTab(ApplicationTab tab)
        {
            foreach (GenericBlockParams p in block_list)
            {
                if (p.my_tab == tab)
                {
                    return p.direction;
                }
            }
            return 0;
        }

        /// <summary>
        /// Copies pins, modules, live info and all module parameters from srclv to dstlv. Copying
        /// onto itself is skipped.
        /// </summary>
        public void CopyLiveMem(int srclv, int dstlv, bool bAllLiveInfo)
        {
            if (srclv == dstlv) return;
            int i;
            for (i = 0; i < NumPinIn; i++)
                pin_input[dstlv][i].Copy(pin_input[srclv][i]);
            for (i = 0; i < NumPinOut; i++)
                pin_output[dstlv][i].Copy(pin_output[srclv][i]);
            for (i = 0; i < NumModIn; i++)
                module_input[dstlv][i].CopyFrom(module_input[srclv][i]);
            for (i = 0; i < NumModOut; i++)
                module_output[dstlv][i].CopyFrom(module_output[srclv][i]);

            // The destination's preset is saved before live_info Copy overwrites it.
            int _preset = 0;
            if (!bAllLiveInfo)
                _preset = devinfo.live_info[dstlv].preset;

            // With bAllLiveInfo false, the destination keeps its own preset number but takes the
            // rest of the source's live info, and is marked modified.
            devinfo.live_info[dstlv].Copy(devinfo.live_info[srclv]);
            if (!bAllLiveInfo)
            {
                devinfo.live_info[dstlv].preset = _preset;
                devinfo.live_info[dstlv].bModified = true;
            }

            // Block parameters are copied for every module index up to NumModMax, index to the
            // same index, with tab NONE.
            for (i = 0; i < NumModMax; i++)
                CopyParams(this, srclv, i, ApplicationTab.NONE, dstlv, i, ApplicationTab.NONE, false);
        }

        //***********************************************
        //*** Received message management             ***
        //***********************************************

        /// <summary>
        /// Management du single message recu par l'interface de commande.
        /// </summary>
        public int ParseRcvdMessage(BlockingMessage msg)
        {
            // True sends the reply down the error path (ending the owning state machine and
            // issuing the 0xFF27 command below). False lets the state machine advance to its next
            // step.
            bool bSuccess = false; // pour les machines à états

            // For HL version-1 payloads, the IDs of the sent and received messages are compared. A
            // mismatch is only written to the debug log, and processing goes on with this reply.
            if (msg.rcvmsg.protocol_type == ProtocolTypeMan.PROTOCOL_TYPE_HL && msg.sndmsg.payload_ver == PayloadVerMan.PAYLOAD_VER_1)
            {
                ErrorLog errsnd = 0;
                ErrorLog errrcv = 0;
                uint msgsnd = uint.MaxValue;
                uint msgrcv = uint.MaxValue;
                errsnd = MsgParser.Parse_GetIDMsg(msg.sndmsg.msg.data, msg.sndmsg.msg.len, ref msgsnd);
                errrcv = MsgParser.Parse_GetIDMsg(msg.rcvmsg.msg.data, msg.rcvmsg.msg.len, ref msgrcv);
                if (errsnd == ErrorLog.ERR_NOERROR && errrcv == ErrorLog.ERR_NOERROR && msgsnd != msgrcv)
                {
                    nucore.logman.OutDebugString("Il messaggio è giusto ma non è per lui (cit.) [0x" + msg.rcvmsg.msg.data[0].ToString("X2") + " from  0x" + msg.sndmsg.msg.data[0].ToString("X2") + "]");//Debug
                }
            }
            // Any error code on the reply takes the error path, except ERR_STREAM_PARAM. That one
            // shows the streaming warning and then lets the state machine advance normally.
            if (msg.rcvmsg.err != 0)
            {
                if (msg.rcvmsg.protocol_type == ProtocolTypeMan.PROTOCOL_TYPE_HL)
                {
                    byte seqno = 0;
                    byte ack_err = 0;
                    bool hold = false;
                    bool exec = false;
                    MsgParser.Parse_ACK_HL(msg.rcvmsg.msg.data, msg.rcvmsg.msg.len, ref seqno, ref ack_err, ref hold, ref exec);
                }
                if (msg.rcvmsg.err == (int)CommonDefLibrary.ErrorLog.ERR_STREAM_PARAM)
                {
                    nucore.MainWin.ShowStreamingParamsWarning();
                    bSuccess = false;
                }
                else
                    bSuccess = true;
            }
            else if (msg.rcvmsg.msg.data != null && msg.rcvmsg.msg.len == 1 && msg.rcvmsg.msg.data[0] != DevOpcode.MISC_RCVD_ACKOK)
            {
                // With no error code, a one-byte reply other than MISC_RCVD_ACKOK is also treated
                // as an error. Only the async refusal code gets an error number; other one-byte
                // codes keep err at 0.
                bSuccess = true;
                if (msg.rcvmsg.msg.data[0] == DevOpcode.MISC_RCVD_ACKERR_ASYNC)
                    msg.rcvmsg.err = (int)ErrorLog.ERR_SENT_BAD_ASYNC;
            }

            // Value passed to the log as the live memory: byte 1 of the sent message for
            // DEVINFO_SET_AUDIODATA, else byte 9 of an HL error reply longer than 9 bytes,
            // otherwise 0.
            int lv = 0;
            if (msg.sndmsg.coderef == DevOpcode.DEVINFO_SET_AUDIODATA)
                lv = msg.sndmsg.msg.data[1];
            else if (bSuccess && msg.rcvmsg.protocol_type == ProtocolTypeMan.PROTOCOL_TYPE_HL && msg.rcvmsg.msg.len > 9)
                lv = msg.rcvmsg.msg.data[9];
            nucore.logman.Log(msg.sndmsg.coderef, (int)SN, (uint)msg.rcvmsg.err, 0, msg.sndmsg.lv_curr, msg.sndmsg.ch_curr, lv);

            // Becomes true once a state machine has claimed this reply. When it stays false, the
            // opcode-specific handlers below run instead.
            bool bSMFlag = false;
            if (bSuccess)
            {
                // Returns true only when a machine with this opcode is running and has been ended
                // with the reply's error.
                bSMFlag = HandleStateMachineError(msg.sndmsg.statemachineref, (ErrorLog)msg.rcvmsg.err);
            }
            else
            {
                // The first machine whose opcode matches claims the reply even when it is not
                // running; only a running one advances with the received data.
                bool bSMOk = false;
                foreach (StateMachineManager p in sm_list)
                    if (msg.sndmsg.statemachineref == p.opcode)
                    {
                        Debug.WriteLine("rcvd msg " + msg.sndmsg.coderef.ToString("X4") + " sm " + msg.sndmsg.statemachineref.ToString("X4"));
                        bSMFlag = true;
                        if (p.bProcess)
                        {
                            bSMOk = true;
                            p.GoToNextStep(msg.rcvmsg.msg.data, msg.rcvmsg.msg.len);
                        }

                        break;
                    }
            }

            // Machines held by nucore rather than in sm_list get the reply next.
            if (!bSMFlag)
            {
                if (msg.sndmsg.statemachineref == 0xE030)
                {
                    bSMFlag = true;
                    nucore.StateMachine_ChangeDHCP_RcvdMessage(msg.rcvmsg.msg.data, msg.rcvmsg.msg.len);
                    // Clearing bSuccess keeps an error on this reply from triggering the 0xFF27
                    // command below.
                    if (bSuccess) bSuccess = false;
                }
                else if (msg.sndmsg.statemachineref == nucore.sm_ResolvesConflicts.opcode)
                {
                    bSMFlag = true;
                    // The conflict-resolving machine advances while running, whether or not the
                    // reply was an error.
                    if (nucore.sm_ResolvesConflicts.bProcess) nucore.sm_ResolvesConflicts.GoToNextStep(msg.rcvmsg.msg.data, msg.rcvmsg.msg.len);
                }
            }

            if (!bSMFlag)
            {
                
                // A state machine reference whose high byte is 0xFF stands for a raw send and
                // becomes the opcode matched below. For example, 0xFF4E & 0xFF00 = 0xFF00, so
                // coderef becomes 0xFF4E and the Bluetooth-state branch runs.
                if ((msg.sndmsg.statemachineref & 0xff00)==0xff00) // invio dati raw...
                {
                    msg.sndmsg.coderef= msg.sndmsg.statemachineref;
                }
                if (msg.sndmsg.coderef == DevOpcode.MISC_SET_ASYNCMSG)
                {
                    // A fresh AsyncFlagMan replaces the stored async flags once the async-message
                    // setting has been answered.
                    devinfo.async = new AsyncFlagMan();
                }
                else if (msg.sndmsg.coderef == DevOpcode.BROADCAST_SET_ETHINFO)
                {
                    // The new address is taken from bytes 9 to 12 of the request that was sent,
                    // not from the reply.
                    byte[] _ip = new byte[4];
                    _ip[0] = msg.sndmsg.msg.data[9];
                    _ip[1] = msg.sndmsg.msg.data[10];
                    _ip[2] = msg.sndmsg.msg.data[11];
                    _ip[3] = msg.sndmsg.msg.data[12];
                    // The first argument tells the handler whether the request ended because the
                    // device did not respond.
                    DevMsg_SendNewAddress_Return(msg.type == GUIEventTypeEnum.BLOCKING_MSG_COM_NOTRESPONDING, msg.rcvmsg.msg.data, msg.rcvmsg.msg.len, _ip, false, 0, true);
                }
                else if (msg.sndmsg.coderef == DevOpcode.SECURITY_SEND_LCDPASSWORD)
                {
                    // A non-negative stored LCD password reports a changed code, and a negative
                    // one reports a removed code. The same rule is used for the Bluetooth pin code
                    // below.
                    if (devinfo.security.LCDpswd >= 0)
                        nucore.ShowMessageBox(MessageBoxType.CONFIRMATION, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.DEVICE_CHANGE_CODE), null, false);
                    else if(devinfo.security.LCDpswd < 0)
                        nucore.ShowMessageBox(MessageBoxType.CONFIRMATION, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.DEVICE_REMOVE_CODE), null, false);
                }
                else if (msg.sndmsg.coderef == 0xFF4E || msg.sndmsg.coderef == 0xFF4F || msg.sndmsg.coderef == 0xFF50)
                {
                    // The three raw Bluetooth opcodes only refresh the GUI's Bluetooth state.
                    nucore.MainWin.UpdateGUI_onBTStateChange();
                }
                else if (msg.sndmsg.coderef == 0xFF5D)
                {
                    if (bluetooth.pincode >= 0)
                        nucore.ShowMessageBox(MessageBoxType.CONFIRMATION, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.DEVICE_CHANGE_CODE), null, false);
                    else if (bluetooth.pincode < 0)
                        nucore.ShowMessageBox(MessageBoxType.CONFIRMATION, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.DEVICE_REMOVE_CODE), null, false);
                }
            }

            // On the error path the DSP is sent command 0xFF27 for this device with message id 9
            // by default. Id 11 is used only for the four unsupported or bad request errors when
            // the sent opcode's class is not 4, 5 or 7.
            if (bSuccess)
            {
                int msgid = 9;
                if (msg.rcvmsg.err == (int)ErrorLog.ERR_OPCODE_NOT_SUPPORTED || msg.rcvmsg.err == (int)ErrorLog.ERR_SENT_BAD_ASYNC || msg.rcvmsg.err == (int)ErrorLog.ERR_PAYLOAD_NOT_SUPPORTED || msg.rcvmsg.err == (int)ErrorLog.ERR_BAD_PAYLOAD)
                {
                    if (msg.sndmsg.msg.data != null)
                    {
                        // For a secondary-message wrapper, the class comes from the wrapped opcode
                        // in byte 1 instead of byte 0.
                        byte sndcode = msg.sndmsg.msg.data[0];
                        if (sndcode == DevOpcode.SECONDARY_MSG_SET)
                            sndcode = msg.sndmsg.msg.data[1];
                        // The class is bits 4 to 6 of the opcode byte. For example, 0x45 & 0x70 =
                        // 0x40, shifted right by 4 gives 4, so msgid stays 9; 0x23 gives class 2
                        // and msgid 11.
                        sndcode = (byte)((sndcode & 0x70) >> 4);
                        if (sndcode == 4 || sndcode == 5 || sndcode == 7)
                            msgid = 9;
                        else
                            msgid = 11;
                    }
                }
                nucore.DSPSendCommand(this.ID, true, 0xFF27, 0, 0, msgid);
            }

            // The counter restarts at 0 once it passes half of int.MaxValue, so it never
            // overflows.
            count_msg++;
            if (count_msg > int.MaxValue / 2)
                count_msg = 0;

            // Every outcome above returns 0; results reach callers only through state machines,
            // logs and GUI calls.
            return 0;
        }

        /// <summary>
        /// Returns ERR_NOERROR without reading msg or bMultiCast.
        /// </summary>
        public int ParseRcvdAsyncMessage(RcvdMsg msg, bool bMultiCast)
        {
            return (int)CommonDefLibrary.ErrorLog.ERR_NOERROR;
        }

        /// <summary>
        /// Ends the first machine whose opcode matches, but only if it is running. Returns true
        /// only in that case, and the search stops at the first match either way.
        /// </summary>
        public bool HandleStateMachineError(uint opcode, ErrorLog err)
        {
            bool bFlag = false;
            foreach (StateMachineManager p in sm_list)
                if (opcode == p.opcode)
                {
                    if (p.bProcess)
                    {
                        bFlag = true;
                        p.End(err);
                    }
                    break;
                }
            return bFlag;
        }

        /// <summary>
        /// Logs event 0x801B with value 1, where the connection-lost path logs 0. It then queues a
        /// new keep-alive message and refreshes the device info in the GUI.
        /// </summary>
        private void OnNotifyKeepAliveRestored()
        {
            nucore.logman.Log(0x801B, (int)SN, 1, (byte)keepalive.DIV_FACTOR);
            nucore.EnqueueMessageKeepAlive(this, nucore.keepalive_params);
            nucore.MainWin.UpdateGUI_onDSPInfoUIChanged();
        }

        /// <summary>
        /// Returns the reply's error code, or 0 for errors that are hidden. Error replies feed the
        /// keep-alive attempt counter; good replies update devinfo.state and the GUI from the
        /// difference between the old state and the new one.
        /// </summary>
        public int HandleKeepAliveRTInfo(RealTimeInfoMan info)
        {
            // A SMARTBOX in recovery mode returns the error at once and changes no state.
            if (Gender == DeviceGender.SMARTBOX && Inconsistent == InconsistentState.RECOVERY_MODE)
                return info.err;

            // In standby, up to five errors in a row are hidden by zeroing err. The sixth one
            // records the last attempt, resets the count and is handled as an error. Any good
            // reply resets the count.
            if (IsInStandBy)
            {
                if (info.err != 0)
                {
                    if (devinfo.state.count_standby_error < 5)
                    {
                        devinfo.state.count_standby_error++;
                        info.err = 0;
                    }
                    else
                    {
                        keepalive.SetLastAttempt();
                        devinfo.state.count_standby_error = 0;
                    }
                }
                else
                {
                    devinfo.state.count_standby_error = 0;
                }
            }

            // A streaming-parameter error is reported as success and does not count as a failed
            // attempt.
            if (info.err == (int)CommonDefLibrary.ErrorLog.ERR_STREAM_PARAM)
                return 0;

            if (info.err != (int)CommonDefLibrary.ErrorLog.ERR_NOERROR)
            {
                // Each error counts as one attempt. The keep-alive manager decides when the count
                // calls for a reset or for declaring the connection lost.
                KeepAliveErrorManagerRet ret = keepalive.NewAttempt();
                if (ret == KeepAliveErrorManagerRet.RESET)
                {
                    // A non-current device refused with ERR_ACCESS_UNAUTHORIZED gets no reset
                    // action.
                    if (!bCurrent && info.err == (int)ErrorLog.ERR_ACCESS_UNAUTHORIZED)
                    {
                    }
                    else if (!IsConnectionLost)
                    {
                        nucore.logman.Log(0xFF25, (int)SN, (uint)info.err, (byte)keepalive.Attempt);
                        if (false == nucore.MainWin.ProductionTestUI_IsVisible)
                        {
                            // While the production test window is shown, no 0xFF27 command or
                            // error box is produced; only the 0xFF25 log entry is written.
                            nucore.DSPSendCommand(0, true, 0xFF27, 0, 0, 0, null, this);
                            if (nucore.admin.IsLoaded && nucore.admin.ShowDeviceError)
                            {
                                string msg = "Device Communication Error" +
                                    "\nID = " + ID +
                                    "\nCode = 0x" + DevOpcode.MISC_GET_REALTIMEINFO.ToString("X4") +
                                    "\nError = 0x" + info.err.ToString("X2");
                                nucore.ShowMessageBox(MessageBoxType.ERROR, MessageBoxButton.OK, msg, (string)null);
                            }
                        }
                    }
                }
                else if (ret == KeepAliveErrorManagerRet.CONNECTION_LOST)
                {
                    // Connection lost: logs 0x801B with value 0, queues another keep-alive message
                    // and refreshes the device info in the GUI.
                    nucore.logman.Log(0x801B, (int)SN, 0, (byte)keepalive.DIV_FACTOR);
                    nucore.EnqueueMessageKeepAlive(this, nucore.keepalive_params);
                    nucore.MainWin.UpdateGUI_onDSPInfoUIChanged();
                }
                return info.err;
            }
            else
            {
                // With keep-alive disabled, a good reply only resets the keep-alive flag. State is
                // not copied and no GUI update happens.
                if (keepalive.Disabled)
                {
                    ResetKeepAliveFlag();
                    return 0;
                }

                // The previous Bluetooth, streaming, temperature, ident, Dante rate and
                // delay-warning values are saved before Copy(info) overwrites devinfo.state, so
                // changes can be detected afterwards.
                bool[] bst_prev = new bool[2];
                bst_prev[0] = devinfo.state.bBTConnected;
                bst_prev[1] = devinfo.state.bBTVisible;

                bool bPrevStreaming = devinfo.state.bStreaming;

                byte prev_devtemp = devinfo.state.curr_temp;
                bool bPrevIdentEnd = devinfo.state.bIdentEnd;

                int prev_DanteSR = devinfo.state.dante_sample_rate;

                WarningDelayFlagMan warning_delay = new WarningDelayFlagMan();
                warning_delay.Copy(devinfo.state.warning_delay);

                devinfo.state.Copy(info);
				devinfo.state.bBusyInfo = true;

                if (devinfo.IsExtConnected != info.bExtConnected)
                {
                    devinfo.IsExtConnected = info.bExtConnected;
                    // Logs 0x8045 with the new connection flag and the serial number split into
                    // its high and low 32-bit halves.
                    nucore.logman.Log(0x8045, info.bExtConnected ? 1 : 0, 0, 0, ID, 0, (int)(SN >> 32), (int)SN, devinfo.Name, null);
                }

                // bIdentEnd is set back to its value before the copy, because
                // WizardIdent_SendEndIdent acts only when it is false. This way the end-of-ident
                // handling runs once, on the first reply that carries the notify flag.
                if (devinfo.state.bIdentEnd_DSPNotify)
                {
                    devinfo.state.bIdentEnd = bPrevIdentEnd;
                    WizardIdent_SendEndIdent();
                }

                if (devinfo.state.bDiagnosticsRecEnd)
                    StateMachine_IODiagnostics_RecEnd();

                // A standby state that differs from the device's is applied only when no standby
                // error streak is being counted.
                if (devinfo.state.bStandBy != IsInStandBy && devinfo.state.count_standby_error == 0)
                    StateMachine_SetStandby_Init(devinfo.state.bStandBy, devinfo.state.bHighPowerState, false, 0, 0, null);

                // Delay warnings are reported while any limit flag is set. Separately, the report
                // is reset each time the input or the output side goes from flagged to clear; both
                // resets can happen in one call.
                if ((devinfo.state.warning_delay.delay_in.bMaxOutRange || devinfo.state.warning_delay.delay_in.bMinOutRange) ||
                    (devinfo.state.warning_delay.delay_out.bMaxOutRange || devinfo.state.warning_delay.delay_out.bMinOutRange))
                {
                    nucore.MainWin.ReportDelayWarning(IsCurrent, devinfo.state.warning_delay);
                }
                if (!devinfo.state.warning_delay.delay_in.bMaxOutRange && !devinfo.state.warning_delay.delay_in.bMinOutRange &&
                    (warning_delay.delay_in.bMaxOutRange || warning_delay.delay_in.bMinOutRange))
                {
                    nucore.MainWin.ResetReportDelayWarning();
                }
                if (!devinfo.state.warning_delay.delay_out.bMaxOutRange && !devinfo.state.warning_delay.delay_out.bMinOutRange &&
                    (warning_delay.delay_out.bMaxOutRange || warning_delay.delay_out.bMinOutRange))
                {
                    nucore.MainWin.ResetReportDelayWarning();
                }


                // While the CPU is overloaded the state icon shows ERROR and the icon it replaced
                // is kept. Once the overload clears, that kept icon is restored. The != ERROR test
                // stops repeated overload replies from saving ERROR as the icon to restore.
                if (devinfo.state.bCPUOverload)
                {
                    if (devinfo.StateIcon != DeviceStateIcon.ERROR)
                    {
                        stateincon_prev = devinfo.StateIcon;
                        devinfo.StateIcon = DeviceStateIcon.ERROR;
                        nucore.MainWin.UpdateGUI_onDSPBarChange();
                    }
                }
                else
                {
                    if (devinfo.StateIcon == DeviceStateIcon.ERROR)
                    {
                        devinfo.StateIcon = stateincon_prev;
                        nucore.MainWin.UpdateGUI_onDSPBarChange();
                    }
                }

                // A good reply clears the failed-attempt count used by NewAttempt.
                keepalive.ResetAttempt();

                // Replies flagged as low-power skip the keep-alive GUI update. bTemp tells the GUI
                // whether the temperature changed.
                if (!devinfo.state.bRTInfo_LowPower)
                {
                    bool bTemp = prev_devtemp != devinfo.state.curr_temp;
                    nucore.MainWin.UpdateGUI_onKeepAlive(ID, bCurrent, devinfo.state, bTemp, IsInStandBy);
                }


                // The SPDIF, Bluetooth and Dante sample-rate updates apply only to the current
                // device.
                if (bCurrent)
                {
                    nucore.SPDIFDataPresent_State = (info.bSPDIF_datapresent ? 1 : 0);

                    if (devinfo.state.info_type == CommonDefLibrary.GetRTInfoMan.MODE_INFO)
                    {

                        // In MODE_INFO replies, a change in Bluetooth connected or visible state
                        // refreshes the GUI only when the device is now not connected.
                        if (bst_prev[0] != devinfo.state.bBTConnected || bst_prev[1] != devinfo.state.bBTVisible)
                        {
                            if (devinfo.state.bBTConnected != true)
                                nucore.MainWin.UpdateGUI_onBTStateChange();
                        }
                    }

                    if (prev_DanteSR != devinfo.state.dante_sample_rate)
                        nucore.MainWin.UpodateGUI_onSampleRateFrameSizeChange();

                }
                // For a synced device, the DSP bar is redrawn whenever streaming turned on or off.
                if (devinfo.IsSync)
                {
                    if ((bPrevStreaming == false && devinfo.state.bStreaming == true) || (bPrevStreaming == true && devinfo.state.bStreaming == false))
                    {
                        nucore.MainWin.UpdateGUI_onDSPBarChange();
                    }
                }

                // Here info.err is ERR_NOERROR, because nonzero errors returned earlier.
                return info.err;
            }
        }

        //IM in software network
        public bool IMInSWSubnetwork()
        {
            // True when the PC address and the device address are equal after masking with the
            // PC's subnet mask, octet by octet. For example, with mask octets 255, 255, 255, 0 the
            // first three octets must match and the fourth is ignored.
            bool bSoftware = true;
            for (int i = 0; i < 4; i++)
            {
                if ((nucore.network_info.IP[i] & nucore.network_info.Submask[i]) != (devinfo.comm_info.Address[i] & nucore.network_info.Submask[i]))
                {
                    bSoftware = false;
                    break;
                }
            }
            return bSoftware;
        }

        /// <summary>
        /// Runs its actions only on the first call after bIdentEnd was false. The keep-alive
        /// HandleKeepAliveRTInfo call sets it up so that this happens once.
        /// </summary>
        public void WizardIdent_SendEndIdent()
        {
            if (devinfo.state.bIdentEnd == false)
            {
                devinfo.state.bIdentEnd = true;
                // Leaves loose keep-alive mode. The production test gets the end-of-test call;
                // otherwise the wizard is notified only when the device licence enables the
                // configuration wizard.
                keepalive.KeepAliveLooseMode = false;
                if (nucore.MainWin.ProductionTestUI_IsVisible)
                {
                    nucore.MainWin.ProductionTest_SendEndTest();
                }
                else
                {
                    if (nucore.licence.IsConfWizardActivated(devinfo.lic_array, true))
                    {
                        nucore.WizardIdent_SendEndIdent();
                    }
                }
            }
        }

        //StateMachineManager

        public void StateMachine_GetInitInfo_Init(bool bInit, bool bShowInEventView, bool bShortPath = false, int mockid = 0, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            // The void starters silently ignore the request while their machine is not inactive,
            // so a caller cannot tell the request was dropped.
            if (sm_GetInfo.state != StateMachineManager.INACTIVE_STATE)
                return;
            // Each starter wraps the parent opcode, return state and device into a
            // StateMachineReturnState, so the machine knows what to return to when it finishes.
            sm_GetInfo.Init(bInit, bShowInEventView, bShortPath, mockid, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        public ErrorLog StateMachine_FactoryDef_Init(bool bFromUI, bool bLast, int memID, System.Windows.Window hWnd, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            // The ErrorLog starters report ERR_DEVICE_BUSY when their machine is already active;
            // otherwise they return Init's result.
            if (sm_FactoryDef.state != StateMachineManager.INACTIVE_STATE)
                return ErrorLog.ERR_DEVICE_BUSY;
            return sm_FactoryDef.Init(bFromUI, bLast, memID, hWnd, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        public ErrorLog StateMachine_SetBoardInfo_Init(SetBoardInfoEnum op_type, bool bIOInfo, bool bShowDone, bool bUpdateAtEnd, ulong[] new_licarray, System.Windows.Window hWnd = null, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_SetBrdInfo.state != StateMachineManager.INACTIVE_STATE)
                return ErrorLog.ERR_DEVICE_BUSY;
            return sm_SetBrdInfo.Init(op_type, bIOInfo, bShowDone, bUpdateAtEnd, new_licarray, hWnd, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        public ErrorLog StateMachine_SwitchFirmware_Init(FWSwitch mode, System.Windows.Window hWnd, bool bUpdateInfo = false, bool bReconnect = true, bool bStreamOff = false, bool bDoInitDevConf = true, bool bFromRMA = false, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_SwitchFW.state != StateMachineManager.INACTIVE_STATE)
                return ErrorLog.ERR_DEVICE_BUSY;
            return sm_SwitchFW.Init(mode, bUpdateInfo, bReconnect, bStreamOff, bDoInitDevConf, bFromRMA, hWnd, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        /// <summary>
        /// The reconnect result drives the running firmware-switch machine: success moves it on
        /// with no data, and failure ends it with ERR_WRONG_PARAMS.
        /// </summary>
        public void StateMachine_SwitchFirmware_ConnectedDevice(bool bRet)
        {
            if (bRet)
                sm_SwitchFW.GoToNextStep(null, 0);
            else
                sm_SwitchFW.End(ErrorLog.ERR_WRONG_PARAMS);
        }

        public ErrorLog StateMachine_UpdateFirmware_Init(UpdateFWFunctionFlagInterface flag, string filename, System.Windows.Window hWnd = null, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_UpdateFW.state != StateMachineManager.INACTIVE_STATE)
                return ErrorLog.ERR_DEVICE_BUSY;
            // A null window falls back to the main window.
            return sm_UpdateFW.Init(flag, filename, (hWnd == null) ? nucore.MainWin : hWnd, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        public void StateMachine_SyncPCDev_Init(SyncDevPCMode mode, int swlv, int dsplv, int start_iCh, int stop_iCh, List<GroupParams> group_list, bool bShowInEventView, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_SyncPcDev.state != StateMachineManager.INACTIVE_STATE)
                return;
            sm_SyncPcDev.Init(mode, swlv, dsplv, start_iCh, stop_iCh, group_list, bShowInEventView, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        public ErrorLog StateMachine_Finalize_Init(bool bShowMsg, bool bRemoveAtEnd, bool bOnClosing, bool bUseAutoSaveFinalize, System.Windows.Window hWnd, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_Finalize.state != StateMachineManager.INACTIVE_STATE)
                return ErrorLog.ERR_DEVICE_BUSY;
            return sm_Finalize.Init(bShowMsg, bRemoveAtEnd, bOnClosing, bUseAutoSaveFinalize, hWnd, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        public ErrorLog StateMachine_ExportLog_Init(string filename, int iStart, int iStop, DevStatisticsInfo stat_info, System.Windows.Window hWnd, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_ExportLog.state != StateMachineManager.INACTIVE_STATE)
                return ErrorLog.ERR_DEVICE_BUSY;
            return sm_ExportLog.Init(filename, iStart, iStop, stat_info, hWnd, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        public ErrorLog StateMachine_WaitForDSPReady_Init(uint timeout, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_WaitForDSPReady.state != StateMachineManager.INACTIVE_STATE)
                return ErrorLog.ERR_DEVICE_BUSY;
            return sm_WaitForDSPReady.Init(timeout, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        public ErrorLog StateMachine_UpdateFirmware_wExport_Init(UpdateFWFunctionFlagInterface flag, string filename, System.Windows.Window hWnd = null, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            // Calls Init with no INACTIVE_STATE test, so what happens while this machine is
            // running depends on Init alone. A null window falls back to the main window.
            return sm_UpdateFW_wExport.Init(flag, filename, (hWnd == null) ? nucore.MainWin : hWnd, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        public void StateMachine_SyncDevPC_Init(SyncDevPCMode mode, int swlv, int dsplv, bool bRestoreLiveMem, bool bDoneInitSync, bool bUpdateGUI, bool bShowInEventView, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_SyncDevPC.state != StateMachineManager.INACTIVE_STATE)
                return;
            sm_SyncDevPC.Init(mode, swlv, dsplv, bRestoreLiveMem, bDoneInitSync, bUpdateGUI, bShowInEventView, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }
        public ErrorLog StateMachine_SendAllParams_Init(bool bFromUpdaFW, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_SendAllParams.state != StateMachineManager.INACTIVE_STATE)
                return ErrorLog.ERR_DEVICE_BUSY;
            // Init receives null in place of a window.
            return sm_SendAllParams.Init(bFromUpdaFW, null, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));

        }
        public ErrorLog StateMachine_SyncAndExport_Init(string filename, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_SyncAndExport.state != StateMachineManager.INACTIVE_STATE)
                return ErrorLog.ERR_DEVICE_BUSY;
            return sm_SyncAndExport.Init(filename, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

        public ErrorLog StateMachine_ImportAndSync_Init(string filename, uint _parent_opcode = 0, int _parent_retstate = 0, DeviceParams _parent_dev = null)
        {
            if (sm_ImportAndSync.state != StateMachineManager.INACTIVE_STATE)
                return ErrorLog.ERR_DEVICE_BUSY;
            // Init receives null as its second argument, the same as the send-all-params starter.
            return sm_ImportAndSync.Init(filename, null, new StateMachineReturnState(_parent_opcode, _parent_retstate, _parent_dev));
        }

    }
}
