using System;

namespace Shared
{
    // the connections of a live memory: the input mixers, the crossovers' inputs and outputs, the split output
    public class PresetConnectionInfo
    {
        public int mixer_dim;
        public int xoin_dim;
        public int xout_dim;
        public MixerMap mixer;
        public MixerMap xo_in;
        public XoverMap xo_out;
        public int pinout_split = -1;

        public PresetConnectionInfo(int numpin, int nummodin, int nummodout)
        {
            mixer_dim = numpin;
            xoin_dim = nummodin;
            xout_dim = nummodout;
            mixer = new MixerMap(numpin);
            xo_in = new MixerMap(nummodin);
            xo_out = new XoverMap(nummodout);
        }
    }
}
