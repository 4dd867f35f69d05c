using System;

namespace Shared
{
    // a source of a device
    public class SourceParams
    {
        public string label = string.Empty;
    }
}
