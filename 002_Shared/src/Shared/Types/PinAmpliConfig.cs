/*
 * Holds an output pin's amplifier settings, the models it may drive, and the aux channels of its
 * monitors. Copy moves the settings and channels field by field. DataCompare checks only the
 * state, gain and mode groups and reports the first group that differs.
 */
using System;
using CommonDefLibrary;

namespace Shared
{
    // the amplifier settings of an output pin, and the aux channels of its monitors (-1: none)
    public class PinAmpliConfig
    {
        public AvailableAmpliList available_ampli = new AvailableAmpliList();
        public bool enable;
        public bool powerdown;
        public bool powermute;
        public bool bRealA;
        public bool bRealV;
        public double gain;
        public double impedance;
        public double maxvolt;
        public int mode;
        public int resistance;
        /// <summary>
        /// Copy leaves available_ampli alone, so this object keeps its own list of models.
        /// </summary>
        public void Copy(PinAmpliConfig src)
        {
            enable = src.enable; powerdown = src.powerdown; powermute = src.powermute; bRealA = src.bRealA; bRealV = src.bRealV;
            gain = src.gain; impedance = src.impedance; maxvolt = src.maxvolt; mode = src.mode; resistance = src.resistance;
            enable_ch = src.enable_ch; powerdown_ch = src.powerdown_ch; powermute_ch = src.powermute_ch; overcurr_ch = src.overcurr_ch;
            overtemp_ch = src.overtemp_ch; protection_ch = src.protection_ch; clip_ch = src.clip_ch; temp_ch = src.temp_ch;
        }

        // true when both hold the same settings; else msg names the first that differs
        public bool DataCompare(PinAmpliConfig src, ref string msg)
        {
            // Groups are checked in this order: state, then gain, then mode, and the first that
            // differs sets msg and ends the check. bRealA, bRealV and the _ch channels are not
            // compared, so two configs that differ only there count as equal.
            if (enable != src.enable || powerdown != src.powerdown || powermute != src.powermute) { msg = "Amplifier State"; return false; }
            if (gain != src.gain || maxvolt != src.maxvolt) { msg = "Amplifier Gain"; return false; }
            if (mode != src.mode || resistance != src.resistance || impedance != src.impedance) { msg = "Amplifier Mode"; return false; }
            return true;
        }

        /// <summary>
        /// Declared after the methods, but set like the other fields when the object is created;
        /// Copy carries all eight of them.
        /// </summary>
        public int enable_ch = -1, powerdown_ch = -1, powermute_ch = -1, overcurr_ch = -1, overtemp_ch = -1, protection_ch = -1, clip_ch = -1, temp_ch = -1;
    }
}
