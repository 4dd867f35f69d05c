using System;

namespace Shared
{
    // the test signal a device generates: its kind, frequency and gain, and what each channel plays
    public class GenerateParams
    {
        public GenerateType type;
        public double freq = 1000;
        public double gain;
        public GenerateChannelType[] typech;

        public GenerateParams(int numch)
        {
            typech = new GenerateChannelType[numch];
        }
    }
}
