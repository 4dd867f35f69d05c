using System;

namespace Shared
{
    // one preset of a device: its ID and name, whether it is empty, and its connections
    public class PresetInfo
    {
        public uint id;
        public string label = string.Empty;
        public bool bEmpty = true;
        public bool IsWizardDataValid;
        public int map_size;
        public PresetConnectionInfo[] map = new PresetConnectionInfo[0];
    }
}
