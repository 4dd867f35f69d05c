/*
 * Holds a device's audio settings and two standby setups, one for the device and one for its
 * amplifier, and copies or compares them field by field. AudioDataSettings passes its two
 * StandbyParams to their own Copy and DataCompare, so each instance keeps its own standby objects
 * and only their values change. StandbyParams also writes itself to a binary stream and reads
 * itself back, as a fixed sequence of values.
 */
using System;
using System.IO;

namespace Shared
{
    // a device's audio settings: sample rate, frame size, microphone and Dante, and its standby times
    public class AudioDataSettings
    {
        public SampleRateEnum SampleRate;
        public FrameSizeEnum FrameSize;
        public bool bMicFront;
        public bool bSRDante;
        public StandbyParams standby = new StandbyParams();
        public StandbyParams amplistandby = new StandbyParams();

        public void Copy(AudioDataSettings src)
        {
            SampleRate = src.SampleRate;
            FrameSize = src.FrameSize;
            bMicFront = src.bMicFront;
            bSRDante = src.bSRDante;
            // Copies into this object's existing StandbyParams rather than taking src's reference,
            // so later edits to src.standby do not reach this one.
            standby.Copy(src.standby);
            amplistandby.Copy(src.amplistandby);
        }

        // true when both hold the same settings; else msg names the first that differs
        public bool DataCompare(AudioDataSettings src, ref string msg)
        {
            // The checks run in this order and return at the first mismatch, so msg names one
            // setting only; when everything matches, msg keeps whatever the caller passed in.
            if (SampleRate != src.SampleRate) { msg = "Sample Rate"; return false; }
            if (FrameSize != src.FrameSize) { msg = "Frame Size"; return false; }
            if (bMicFront != src.bMicFront) { msg = "Microphone"; return false; }
            if (bSRDante != src.bSRDante) { msg = "Dante Sample Rate"; return false; }
            if (!standby.DataCompare(src.standby)) { msg = "Standby"; return false; }
            if (!amplistandby.DataCompare(src.amplistandby)) { msg = "Amplifier Standby"; return false; }
            return true;
        }
    }

    // an automatic standby: whether it is on, after how long (ms) below which threshold (dB), and how it wakes up
    public class StandbyParams
    {
        public bool bEnable;
        public double tostandby_time;
        public double threshold = -90;
        public bool wakeup_available = true;
        public int wakeup_thre = 5;
        public double wakeup_time = 1;

        public void Copy(StandbyParams src)
        {
            bEnable = src.bEnable; tostandby_time = src.tostandby_time; threshold = src.threshold;
            wakeup_available = src.wakeup_available; wakeup_thre = src.wakeup_thre; wakeup_time = src.wakeup_time;
        }

        public bool DataCompare(StandbyParams src)
        {
            // The doubles are compared exactly, so two values that differ only by rounding, such
            // as 0.1+0.2 against 0.3, count as different.
            return bEnable == src.bEnable && tostandby_time == src.tostandby_time && threshold == src.threshold
                && wakeup_available == src.wakeup_available && wakeup_thre == src.wakeup_thre && wakeup_time == src.wakeup_time;
        }

        /// <summary>
        /// Writes six values in this order and these types: bool, double, double, bool, Int32,
        /// double; LoadFromFile must read them back the same way.
        /// </summary>
        public void SaveInFile(BinaryWriter bw)
        {
            bw.Write(bEnable);
            bw.Write(tostandby_time);
            bw.Write(threshold);
            bw.Write(wakeup_available);
            bw.Write(wakeup_thre);
            bw.Write(wakeup_time);
        }

        /// <summary>
        /// Reads the values in SaveInFile's order; a stream that ends early makes the reader throw
        /// EndOfStreamException, with the fields read before that already overwritten.
        /// </summary>
        public void LoadFromFile(BinaryReader br, int rev)
        {
            bEnable = br.ReadBoolean();
            tostandby_time = br.ReadDouble();
            threshold = br.ReadDouble();
            wakeup_available = br.ReadBoolean();
            wakeup_thre = br.ReadInt32();
            wakeup_time = br.ReadDouble();
        }
    }
}
