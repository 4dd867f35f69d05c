/*
 * Progress state a window binds to: Value, IsMarquee and IsWaitBar raise PropertyChanged when set,
 * while IsEnabled and the phase counters are plain fields that raise nothing. StartWaitBar and
 * StopWaitBar set these together.
 */
using System;
using System.ComponentModel;

namespace veltaVik
{
    // the progress of a device's job as the window shows it: a bar (or a marquee), in phases
    public class WaitingParamsInterface : INotifyPropertyChanged
    {
        private double value;
        private bool bWaitBar;
        private bool bMarquee;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsEnabled;
        public bool IsMarquee
        {
            get { return bMarquee; }
            set { bMarquee = value; Changed(nameof(IsMarquee)); }
        }
        public int TotPhase = 1;
        public int CurrPhase = 1;

        public double Value
        {
            get { return value; }
            set { this.value = value; Changed(nameof(Value)); }
        }

        public bool IsWaitBar
        {
            get { return bWaitBar; }
            set { bWaitBar = value; Changed(nameof(IsWaitBar)); }
        }

        public void StartWaitBar()
        {
            IsEnabled = true;
            IsMarquee = false;
            // Value is reset before IsWaitBar turns on, so a shown bar starts at zero.
            Value = 0;
            IsWaitBar = true;
        }

        public void StopWaitBar()
        {
            IsEnabled = false;
            IsMarquee = false;
            // Stopping also resets the phases to one of one.
            TotPhase = 1;
            CurrPhase = 1;
            Value = 0;
            IsWaitBar = false;
        }

        private void Changed(string name)
        {
            // With no handler attached nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
