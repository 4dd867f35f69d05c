using System;

namespace Shared
{
    // a live memory of a device: the preset it came from, whether it is empty or changed since
    public class LiveInfo
    {
        public int preset;
        public bool bEmpty = true;
        public bool bModified;
        public bool IsWizardDataValid;

        public void Copy(LiveInfo src)
        {
            preset = src.preset;
            bEmpty = src.bEmpty;
            bModified = src.bModified;
            IsWizardDataValid = src.IsWizardDataValid;
        }
    }
}
