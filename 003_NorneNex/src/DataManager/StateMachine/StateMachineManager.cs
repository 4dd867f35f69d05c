using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using CommonDefLibrary;

namespace veltaVik.DataManager.StateMachine
{
    // where a state machine hands control back when it ends: the parent machine (opcode) of a device, at a state
    public class StateMachineReturnState
    {
        public uint opcode;
        public int state;
        public DeviceParams dev;

        public StateMachineReturnState() : this(0, 0, null)
        {
        }

        public StateMachineReturnState(uint _opcode, int _state, DeviceParams _dev)
        {
            opcode = _opcode;
            state = _state;
            dev = _dev;
        }

        public override string ToString()
        {
            return "0x" + opcode.ToString("X4") + ":" + state;
        }
    }

    // A job on a device, done as steps: each step sends a request; the device's reply (DeviceParams.ParseRcvdMessage)
    // moves the machine to its next step. A machine that has not ended when its time is out ends with a timeout error.
    public class StateMachineManager
    {
        public const int INACTIVE_STATE = -1;     // no step: each machine's first step is 0

        public NUCoreApp nucore;
        public DeviceParams device;
        public uint opcode;
        public long state;
        public bool bProcess;
        public StateMachineReturnState retstate;
        public Window ref_hWnd;
        public int idx_pg;
        public int idx_ch;
        public int idx_lv;

        private Timer timeout_timer;
        private SynchronizationContext context;

        public StateMachineManager(NUCoreApp obj, DeviceParams dev, uint _opcode)
        {
            nucore = obj;
            device = dev;
            opcode = _opcode;
            state = INACTIVE_STATE;
            retstate = new StateMachineReturnState(0, 0, null);
        }

        // starts the machine at its first step; it must end within timeout_ms
        public void Init(uint timeout_ms)
        {
            StopTimer();
            state = 0;
            idx_pg = 0;
            idx_ch = 0;
            idx_lv = 0;
            bProcess = true;
            context = SynchronizationContext.Current;
            int run = Interlocked.Increment(ref runs);
            timeout = timeout_ms;
            timeout_timer = new Timer(_ => OnTimeout(run), null, timeout_ms, Timeout.Infinite);
        }

        private int runs;
        private uint timeout;

        // a machine started by this one, that hands control back to it, is still at work
        private bool ChildAtWork()
        {
            IEnumerable<StateMachineManager> all = nucore.devices_list.SelectMany(d => d.sm_list)
                .Concat(new StateMachineManager[] { nucore.sm_ChangeDHCP, nucore.sm_CreateLogZipFile, nucore.sm_ResolvesConflicts });
            return all.Any(sm => sm != null && sm != this && sm.bProcess && sm.retstate != null && sm.retstate.opcode == opcode
                && (sm.retstate.dev ?? sm.device) == device);
        }

        private void OnTimeout(int run)
        {
            SendOrPostCallback end = _ =>
            {
                if (bProcess && run == runs && ChildAtWork())
                    timeout_timer?.Change(timeout, Timeout.Infinite);      // a parent waits for its child
                else if (bProcess && run == runs)
                    End(ErrorLog.DeviceTimeout);
            };
            if (context != null) context.Post(end, null);
            else end(null);
        }

        private void StopTimer()
        {
            if (timeout_timer != null)
                timeout_timer.Dispose();
            timeout_timer = null;
        }

        public virtual void Process(byte[] rcvd = null, int len = 0)
        {
        }

        public void GoToNextStep(byte[] rcvd = null, int len = 0)
        {
            state++;
            Process(rcvd, len);
        }

        // stops the machine and hands control back to the parent machine, at the state it was given
        public virtual ErrorLog End(ErrorLog err = ErrorLog.NO_ERROR)
        {
            StopTimer();
            Interlocked.Increment(ref runs);
            state = INACTIVE_STATE;
            bProcess = false;
            if (retstate != null && retstate.opcode != 0)
                (retstate.dev ?? device).StateMachine_GoTo(retstate.opcode, retstate.state, err);
            return err;
        }
    }
}
