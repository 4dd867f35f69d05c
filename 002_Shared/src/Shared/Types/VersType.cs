using System;

namespace Shared
{
    // a version number Major.Minor.Build.Revision
    public class VersType
    {
        public uint Major;
        public uint Minor;
        public uint Build;
        public uint Revision;

        public void Copy(VersType src)
        {
            Major = src.Major;
            Minor = src.Minor;
            Build = src.Build;
            Revision = src.Revision;
        }
    }
}
