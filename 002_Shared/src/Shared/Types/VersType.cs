/*
 * Holds a four-part version, writes it as four unsigned 32-bit values in the order Major, Minor,
 * Build, Revision, reads it back and copies another version's parts.
 */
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

        public void Save(System.IO.BinaryWriter bw)
        {
            bw.Write(Major); bw.Write(Minor); bw.Write(Build); bw.Write(Revision);
        }

        /// <summary>
        /// Reads 16 bytes in the same order Save writes them.
        /// </summary>
        public void Load(System.IO.BinaryReader br)
        {
            Major = br.ReadUInt32(); Minor = br.ReadUInt32(); Build = br.ReadUInt32(); Revision = br.ReadUInt32();
        }

        public void Copy(VersType src)
        {
            Major = src.Major;
            Minor = src.Minor;
            Build = src.Build;
            Revision = src.Revision;
        }
    }
}
