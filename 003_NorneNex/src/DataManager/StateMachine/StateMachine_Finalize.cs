/*
 * Sends a finalize message to one device and, when End runs with no error, calls
 * SetUnfinalized(true), optionally shows a success box and removes the device. Init returns early
 * for devices waiting for an ID or found by TLR auto-discovery. Otherwise it starts the wait bar
 * and enters SendCmd, which enqueues the message and returns. For runs started while closing, End
 * drops the device from the closing list whatever the result, and closes the main window once that
 * list is empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CommonDefLibrary;
using Shared;
using NUCoreCommunication;

namespace veltaVik.DataManager.StateMachine
{
    internal class StateMachine_Finalize : StateMachineManager
    {
        private enum FinalizeState
        {
            SendCmd,

            EndSuccess,

            NumState
        }

        // input vars
        private bool bShowMsg;
        private bool bRemoveAtEnd;
        private bool bOnClosing;

        // vars
        private bool bSOLNEREXCustomization;

        public StateMachine_Finalize(NUCoreApp obj, DeviceParams dev, UInt32 _opcode) : base(obj, dev, _opcode)
        {
            bShowMsg            = false;
            bRemoveAtEnd        = false;
            bOnClosing          = false;
            bSOLNEREXCustomization  = false;
        }

        public ErrorLog Init(bool _bShowMsg, bool _bRemoveAtEnd, bool _bOnClosing, bool _bUseAutoSaveFinalize, Window hWnd, StateMachineReturnState _state)
        {
            ErrorLog err = ErrorLog.NO_ERROR;
            if (device.Gender == DeviceGender.WAITINGFORID)
                return err;

            if (device.Gender == DeviceGender.AUTODISCOVERY_TLR)
                return err;

            Init(34000);

            ref_hWnd    = hWnd;
            retstate    = _state;

            bShowMsg        = _bShowMsg;
            bRemoveAtEnd    = _bRemoveAtEnd;
            bOnClosing      = _bOnClosing;

            // Started for every run that passes the checks above, but stopped in End only when
            // retstate.opcode is 0.
            device.waitbar.StartWaitBar();
            bSOLNEREXCustomization  = false;

            Process();

            return err;
        }

        public override void Process(Byte[] rcvd = null, int len = 0)
        {
            FinalizeState currState = (FinalizeState)state;

            switch (currState)
            {
                #region

                case FinalizeState.SendCmd:
                    {
                        Byte[] temp = null; int tlen = 0; int maxsize = 0;
                        MsgFactory.Create_SendFinalize(device.Protocol, ref temp, ref tlen, ref maxsize);
                        nucore.EnqueueMsg(device, opcode, PayloadVerMan.STANDARD, temp, tlen, maxsize, device.ID, new AsyncModeMan(device.devinfo.async.bAllMsg, device.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_OFF, 30000);
                    }
                    break;

                case FinalizeState.EndSuccess:
                    End();
                    break;

                    #endregion
            }
        }

        public override ErrorLog End(ErrorLog err = ErrorLog.NO_ERROR)
        {
            base.End(err);

            if (retstate.opcode == 0)
                device.waitbar.StopWaitBar();

            if (err == ErrorLog.NO_ERROR)
            {
                device.SetUnfinalized(true);

                if (bShowMsg)
                {
                    nucore.ShowMessageBox(ref_hWnd, Shared.MessageBoxType.Question2, MessageBoxButton.OK, nucore.lang.GetMsg(MsgID.MSG_FINALIZE_SUCCESS));
                }

                // Removal is sent only after a successful finalize.
                if (bRemoveAtEnd)
                    nucore.DSPSendCommand(0, false, ObjectCode.Management_Remove_Device, 0, 1, 0, 0, device);
            }

            // Runs even on error, so a failed finalize still counts as finished for the closing
            // list; the device that empties the list closes the main window.
            if (bOnClosing)
            {
                nucore.finalized_onclosing_list.Remove(device);
                if (nucore.finalized_onclosing_list.Count == 0)
                    nucore.MainWin.Close();
            }

            return ErrorLog.NO_ERROR;
        }
    }
}
