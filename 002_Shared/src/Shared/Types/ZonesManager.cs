using System;
using System.Collections.Generic;

namespace Shared
{
    // the zones of a device
    public class ZonesManager
    {
        public List<ZoneParams> ZonesList = new List<ZoneParams>();
    }
}
