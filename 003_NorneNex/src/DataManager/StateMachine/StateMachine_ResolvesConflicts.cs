/*
 * Gives each listed device that is waiting for an ID and marked NA_ID_default a free ID in 1..254.
 * Init collects the IDs of real devices into IDvect, and Process then walks devices_list by
 * idx_dev. Each such device starts from its own ID clamped to the range and counts up, wrapping to
 * 1, until it reaches a value not in IDvect. A changed ID is sent to the device after asking it
 * for its name. Once chosen, the ID is recorded so later devices skip it, and End refreshes the
 * device list when a config flag was given.
 */
using System;
using System.Linq;
using Shared;
using CommonDefLibrary;
using NUCoreCommunication;

namespace veltaVik.DataManager.StateMachine
{
    public class StateMachine_ResolvesConflicts : StateMachineManager
    {
        private enum ResolvesConflictsState
        {
            InitDeviceLoop,            
            FirstEntryDevLoop,            
            ReqDeviceName,
            ReturnDeviceName,
            SendDeviceID,
            ReturnID,
            EndDeviceLoop,
            EndSuccess,

            NumState
        }

        private const int DEVICE_ID_MAX = 254;
        private const int DEVICE_ID_MIN = 1;

        private DeviceParams curr_dev;

        private int count_id;
        private int[] IDvect;
        private int idx_dev;
        private int newID;
        private System.Nullable<bool> bDoInitConfig;

        /// <summary>
        /// No single device is bound; the device being handled is kept in curr_dev.
        /// </summary>
        public StateMachine_ResolvesConflicts(NUCoreApp obj, UInt32 _opcode)
            : base(obj, null, _opcode)
        { }

        public ErrorLog Init(System.Nullable<bool> _bDoInitConfig, StateMachineReturnState _state)
        {
            ErrorLog err = ErrorLog.NO_ERROR;
            retstate = _state;
            bDoInitConfig = _bDoInitConfig;

            // An empty device list returns at once without starting the machine, so End's list
            // update does not run.
            if (nucore.devices_list.Count == 0)
                return err;

            Init(21000);

            curr_dev    = null;

            count_id        = 0;
            newID           = 0;
            idx_dev         = 0;

            // Sized for the 254 possible IDs; count_id is the number of filled slots, starting
            // with one entry per real device.
            IDvect  = new int[DEVICE_ID_MAX];

            foreach (DeviceParams d in nucore.devices_list)
            {
                if (d.IsReal)
                {
                    IDvect[count_id] = d.ID;
                    count_id++;
                }
            }
            
            Process();

            return err;
        }

        public override void Process(Byte[] rcvd = null, int len = 0)
        {
            ResolvesConflictsState currState = (ResolvesConflictsState)state;
            switch (currState)
            {
                #region

                case ResolvesConflictsState.InitDeviceLoop:
                    newID     = -1;
                    idx_dev     = 0;
                    GoToNextStep();
                    break;

                case ResolvesConflictsState.FirstEntryDevLoop:
                    // Defaults to EndDeviceLoop, so a device that does not qualify, or any device
                    // once 254 IDs are recorded, is left as it is.
                    ResolvesConflictsState next = ResolvesConflictsState.EndDeviceLoop;

                    curr_dev = nucore.devices_list[idx_dev];
                    if (curr_dev != null && curr_dev.Gender == DeviceGender.WAITINGFORID // devo cambiargli per forza l'ID
                        && curr_dev.Inconsistent == InconsistentState.NA_ID_default)
                    {
                        // newID is -1 only on the first visit to this device; on revisits it keeps
                        // the value being tried. Example: ID 0 starts at 1, ID 300 at 254.
                        if (newID == -1)
                        {
                            newID = curr_dev.ID;

                            // range id
                            if (newID > DEVICE_ID_MAX)
                                newID = DEVICE_ID_MAX;
                            if (newID < DEVICE_ID_MIN)
                                newID = DEVICE_ID_MIN;
                        }

                        bool bNewIDExists = NUCoreCommClass.FindDataInVect_wrapper(newID, IDvect, count_id);
                        // With fewer than 254 recorded IDs at least one value in 1..254 is free,
                        // so the search ends within 254 tries.
                        if (count_id < DEVICE_ID_MAX)
                        {
                            // if ID exists choose other one
                            if (bNewIDExists)
                            {
                                // Example: if 254 is taken, newID becomes 255, wraps to 1, and the
                                // state stays FirstEntryDevLoop to test it.
                                newID++;

                                if (newID > DEVICE_ID_MAX)
                                    newID = DEVICE_ID_MIN;
                                if (newID < DEVICE_ID_MIN)
                                    newID = DEVICE_ID_MIN;

                                next = ResolvesConflictsState.FirstEntryDevLoop;
                            }
                            else
                            {
                                // set new id and send to board
                                if (count_id < DEVICE_ID_MAX)
                                {
                                    // An unchanged ID needs no messages and goes straight to
                                    // ReturnID to be recorded.
                                    if (newID != curr_dev.ID)
                                    {
                                        next = ResolvesConflictsState.ReqDeviceName;
                                    }
                                    else
                                    {
                                        next = ResolvesConflictsState.ReturnID;
                                    }
                                }
                            }
                        }
                    }

                    state = (int)next;
                    Process();
                    break;

                case ResolvesConflictsState.ReqDeviceName:
                    if (curr_dev != null)
                    {
                        Byte[] tempCmd = null; int tlenCmd = 0; int maxsize = 0;
                        MsgFactory.Create_GetDeviceNameAndID(ref tempCmd, ref tlenCmd, ref maxsize);
                        // Sent to DEV_BROADCAST_ADDRESS rather than the device's ID; the reply is
                        // parsed in ReturnDeviceName.
                        nucore.EnqueueMsg(curr_dev, opcode, PayloadVerMan.STANDARD, tempCmd, tlenCmd, maxsize, CommonDef.DEV_BROADCAST_ADDRESS, new AsyncModeMan(false, curr_dev.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_OFF, 10000);
                    }
                    break;

                case ResolvesConflictsState.ReturnDeviceName:
                    if (curr_dev != null)
                    {
                        // Fills devinfo with the name that SendDeviceID sends back together with
                        // the new ID.
                        MsgParser.Parse_GetDeviceNameAndID(rcvd, len, curr_dev.devinfo);
                        GoToNextStep();
                    }
                    break;

                case ResolvesConflictsState.SendDeviceID:
                    if (curr_dev != null)
                    {
                        Byte[] tempCmd = null; int tlenCmd = 0; int maxsize = 0;
                        // The board is selected by its serial number and receives the new ID with
                        // its current name.
                        MsgFactory.Create_SendBoardIDName(curr_dev.Protocol, curr_dev.SN, newID, curr_dev.devinfo.Name.ToCharArray(), ref tempCmd, ref tlenCmd, ref maxsize);
                        nucore.EnqueueMsg(curr_dev, opcode, PayloadVerMan.STANDARD, tempCmd, tlenCmd, maxsize, curr_dev.ID, new AsyncModeMan(curr_dev.devinfo.async.bAllMsg, curr_dev.devinfo.async.bMultiPkg), -1, -1, DevicePauseStreaming.PAUSE_OFF, 5000);
                    }
                    break;

                case ResolvesConflictsState.ReturnID:                    
                    // Recorded before the next device is checked, so no later device can get the
                    // same ID.
                    IDvect[count_id] = newID;
                    count_id++;
                    if (curr_dev != null)
                    {
                        // don't save discovery
                        curr_dev.devinfo.ID = newID;

                        // reset flags
                        curr_dev.devinfo.Gender = DeviceGender.REAL;
                        curr_dev.devinfo.Inconsistent = InconsistentState.NA;
                    }
                    GoToNextStep();
                    break;

                case ResolvesConflictsState.EndDeviceLoop:
                    idx_dev++;
                    // Reset so the next device starts from its own ID.
                    newID   = -1;
                    // if  it is the last device
                    if (!(idx_dev < nucore.devices_list.Count))
                    {
                        End(ErrorLog.NO_ERROR);
                    }
                    else
                    {
                        state = (int)ResolvesConflictsState.FirstEntryDevLoop;
                        Process();
                    }
                    break;

                    #endregion
            }
        }

        public override ErrorLog End(ErrorLog err)
        {
            base.End(err);

            // A null flag skips the list update; otherwise its value is passed on. NO_ERROR is
            // returned whatever err was.
            if (bDoInitConfig.HasValue)
                nucore.DiscoveryDevice_UpdateList_Part2(bDoInitConfig.Value);

            return ErrorLog.NO_ERROR;
        }
    }
}
