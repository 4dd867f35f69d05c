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
    }

    // an automatic standby: whether it is on and after how long (ms)
    public class StandbyParams
    {
        public bool bEnable;
        public double tostandby_time;

        public void SaveInFile(BinaryWriter bw)
        {
            bw.Write(bEnable);
            bw.Write(tostandby_time);
        }

        public void LoadFromFile(BinaryReader br, int rev)
        {
            bEnable = br.ReadBoolean();
            tostandby_time = br.ReadDouble();
        }
    }
}
