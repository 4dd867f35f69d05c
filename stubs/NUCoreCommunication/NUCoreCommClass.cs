// Stand-in for the native communication core (RalriRex.RenmeRelCommClass, decompiled in 004) and the devices
// on the network behind it. It takes the program's messages, handles them in order on its own thread, answers
// them the way a device would, and raises every answer through CoreEvent.
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading;
using Shared;

namespace NUCoreCommunication
{
    public delegate void CoreEventHandler(GUIMessage e);

    public partial class NUCoreCommClass : IDisposable
    {
        public event CoreEventHandler CoreEvent;

        private readonly BlockingCollection<Tuple<GUIMessage, int>> queue = new BlockingCollection<Tuple<GUIMessage, int>>();
        private int cancel_count;   // raised by each cancel as it is posted: what was posted before it is dropped
        private readonly Thread worker;

        public NUCoreCommClass()
        {
            worker = new Thread(Run) { IsBackground = true, Name = "NUCoreComm" };
            worker.Start();
        }

        public bool Post(GUIMessage msg)
        {
            if (msg == null || queue.IsAddingCompleted)
                return false;
            if (msg.type == GUIEventTypeEnum.EV_CANCEL_DOALLCONNECTIONS || msg.type == GUIEventTypeEnum.EV_PING_IPS_STOP)
                Interlocked.Increment(ref cancel_count);
            queue.Add(Tuple.Create(msg, cancel_count));
            return true;
        }

        private void Run()
        {
            foreach (Tuple<GUIMessage, int> item in queue.GetConsumingEnumerable())
                Handle(item.Item1, item.Item2 != cancel_count);
        }

        private void Raise(GUIMessage e)
        {
            CoreEvent?.Invoke(e);
        }

        public void Dispose()
        {
            queue.CompleteAdding();
            if (Thread.CurrentThread != worker)
                worker.Join(5000);
        }

        // true if this machine has the address on one of its interfaces
        public static bool PingIP_wrapper(byte[] ip)
        {
            foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                foreach (var addr in nic.GetIPProperties().UnicastAddresses)
                    if (addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && ((System.Collections.Generic.IEnumerable<byte>)addr.Address.GetAddressBytes()).SequenceEqual(ip))
                        return true;
            return false;
        }

        public static bool FindDataInVect_wrapper(int data, int[] vect, int n)
        {
            for (int i = 0; i < n && i < vect.Length; i++)
                if (vect[i] == data)
                    return true;
            return false;
        }
    }
}
