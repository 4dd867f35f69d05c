using System;

namespace Shared
{
    // the amplifier models a device can drive (IDs of the product library)
    public class AvailableAmpliList
    {
        public bool bEmptyAmpli = true;
        public bool bFixedAmpli;
        public uint[] list = new uint[49];
    }
}
