using System;

namespace Shared
{
    // the sources' automatic selection: threshold (dB), attack and release (ms)
    public class SourceGeneralSettings
    {
        public double threshold;
        public double attack;
        public double release;
    }
}
