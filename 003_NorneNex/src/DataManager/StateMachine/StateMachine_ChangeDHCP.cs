/*
 * Changes the address mode of the listed devices one at a time: for each it sends the new setting,
 * stores the address the device reports and reconnects there. An Init that arrives while a run is
 * at work is queued and started when that run ends. A message that cannot be built or a bad reply
 * ends the whole run at once, while a failed reconnection only marks the result and the other
 * devices go ahead. At the end control goes to the return state given to Init.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CommonDefLibrary;
using CommonMsgManager;
using Shared;

namespace veltaVik.DataManager.StateMachine
{
    // sets each listed device to DHCP or to its fixed address, reconnects it at the address it took, and returns
    public class StateMachine_ChangeDHCP : StateMachineManager
    {
        /// <summary>
        /// State values are 0, 1, 2 in this order; Reconnect and Reconnected run when the reply or
        /// the connection result arrives.
        /// </summary>
        private enum ChangeDHCPState
        {
            SendAddress,
            Reconnect,
            Reconnected
        }

        private List<DeviceParams> dev_list;
        private List<bool> dhcp_list;
        private int idx;
        private ErrorLog result;
        private readonly Queue<Action> pending = new Queue<Action>();

        public StateMachine_ChangeDHCP(NUCoreApp obj, uint _opcode) : base(obj, null, _opcode)
        {
        }

        /// <summary>
        /// The timeout is 30 s per device and at least 30 s: three devices give 90000 ms, and an
        /// empty list gives 30000 ms and an immediate End with no error.
        /// </summary>
        public ErrorLog Init(List<DeviceParams> devices, List<bool> bDHCP, Window hWnd, StateMachineReturnState _state)
        {
            if (bProcess)
            {
                pending.Enqueue(() => Init(devices, bDHCP, hWnd, _state));     // its turn comes when this change ends
                return ErrorLog.NO_ERROR;
            }
            dev_list = devices ?? new List<DeviceParams>();
            dhcp_list = bDHCP ?? new List<bool>();
            Init((uint)(30000 * Math.Max(dev_list.Count, 1)));
            ref_hWnd = hWnd;
            retstate = _state;
            idx = 0;
            result = ErrorLog.NO_ERROR;
            if (dev_list.Count == 0)
                End(ErrorLog.NO_ERROR);
            else
                Process();
            return ErrorLog.NO_ERROR;
        }

        public override void Process(byte[] rcvd = null, int len = 0)
        {
            switch ((ChangeDHCPState)state)
            {
                case ChangeDHCPState.SendAddress:
                    {
                        device = dev_list[idx];
                        DeviceCommInfo comm = device.devinfo.comm_info;
                        // A flags list shorter than the device list gives false, the fixed
                        // address, for the devices past its end.
                        bool bDHCP = idx < dhcp_list.Count && dhcp_list[idx];
                        byte[] msg = null; int msg_len = 0, len_rcvd = 0;
                        if (MsgFactory.Create_SendNewIP(device.SN, comm.Address, comm.subnetmask, comm.gateway, bDHCP, true, ref msg, ref msg_len, ref len_rcvd) != ErrorLog.None)
                        {
                            End(ErrorLog.BadArgs);
                            return;
                        }
                        device.waitbar.StartWaitBar();
                        nucore.EnqueueMulticastMsg(device.GetHashCode(), opcode, comm.Address, msg, msg_len, len_rcvd);
                        break;
                    }
                case ChangeDHCPState.Reconnect:
                    {
                        byte[] ip = new byte[4];
                        bool bDHCP = false;
                        // A missing reply counts as an error, so the wait bar stops and the run
                        // ends with ChangeIpFailed.
                        ErrorLog err = rcvd == null ? ErrorLog.NoMessage : (ErrorLog)MsgParserWrap.Parse_SendNewIP(false, device.SN, rcvd, len, ip, ref bDHCP);
                        if (err != ErrorLog.NO_ERROR)
                        {
                            device.waitbar.StopWaitBar();
                            End(ErrorLog.ChangeIpFailed);
                            return;
                        }
                        // The reconnection uses the address the device reported, not the one it
                        // was sent.
                        device.devinfo.comm_info.Address = ip;
                        device.devinfo.comm_info.bUseDHCP = bDHCP;
                        nucore.DevMsg_ConnectDevice(device.SN, ip, device.devinfo.comm_info.port, device.devinfo.Name, CommonDef.CONNECTSOCKET_MAXATTEMPT, device, opcode);
                        break;
                    }
                case ChangeDHCPState.Reconnected:
                    // len: 2 connected again, 1 not
                    if (len != 2)
                        result = ErrorLog.ReconnectionFailed;
                    // result keeps a reconnection failure across the remaining devices; the next
                    // device restarts at SendAddress with state set directly.
                    if (++idx < dev_list.Count)
                    {
                        state = (int)ChangeDHCPState.SendAddress;
                        Process();
                    }
                    else
                        End(result);
                    break;
            }
        }

        public override ErrorLog End(ErrorLog err = ErrorLog.NO_ERROR)
        {
            base.End(err);
            // The queued Init runs only after the base End has handed control back to the parent,
            // and starts a new run.
            if (pending.Count > 0) pending.Dequeue()();
            return err;
        }
    }
}
