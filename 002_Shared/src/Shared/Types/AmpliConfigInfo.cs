using System;
using CommonDefLibrary;

namespace Shared
{
    // how one amplifier of a device is wired: its model, which output it drives, and the aux pins of its
    // controls and alarms (-1: none), each with its active-low flag
    // an amplifier of a device: its model, which one of the board it is, and the output it drives
    public class AmpliOverviewInfo
    {
        public int model;
        public int idx;
        public int ch;
        public int pin_out;
    }

    public class AmpliConfigInfo : AmpliOverviewInfo
    {
        public int auxout_enable = -1, auxout_pmute = -1, auxout_sleep = -1;
        public bool auxout_ALenable, auxout_ALpmute, auxout_ALsleep;
        public int auxin_clip = -1, auxin_ocurr = -1, auxin_otemp = -1, auxin_prot = -1;
        public bool auxin_ALclip, auxin_ALocurr, auxin_ALotemp, auxin_ALprot;
        public int auxad_curr = -1, auxad_temp = -1, auxad_volt = -1;

        public AmpliConfigInfo(int _model)
        {
            model = _model;
            idx = -1;
            ch = -1;
            pin_out = -1;
        }
    }
}
