/*
 * Holds a target's firmware type, revision, memory-map revision and module in/out counts, with a
 * copy and a comparison that names the first differing field.
 */
using System;
using CommonDefLibrary;
using static Shared.LogManager;

namespace Shared
{
    public class TargetFWInfo
    {
        public FWType type;
        public UInt32 rev;
        public UInt32 memmap_rev;
        public int nModIN;  //board's mod IN configuration
        public int nModOUT; //board's mod OUT configuration

        /// <summary>
        /// Overwrites every field with the values from src.
        /// </summary>
        public void CopyFrom(TargetFWInfo src)
        {
            type = src.type;
            rev = src.rev;
            memmap_rev = src.memmap_rev;
            nModIN = src.nModIN;
            nModOUT = src.nModOUT;
        }

        /// <summary>
        /// Checks fields in declaration order and returns at the first mismatch, so errstr gets
        /// only that field's name; the prefix is appended even when everything matches.
        /// </summary>
        public bool DataCompare(TargetFWInfo src, ref string errstr)
        {
            errstr += "TargetFWInfo - ";
            if ( type != src.type ) { errstr += MemberInfoGetting.GetMemberName(() => type); return false; }
            if ( rev != src.rev ) { errstr += MemberInfoGetting.GetMemberName(() => rev); return false; }
            if ( memmap_rev != src.memmap_rev ) { errstr += MemberInfoGetting.GetMemberName(() => memmap_rev); return false; }
            if ( nModIN != src.nModIN ) { errstr += MemberInfoGetting.GetMemberName(() => nModIN); return false; }
            if ( nModOUT != src.nModOUT ) { errstr += MemberInfoGetting.GetMemberName(() => nModOUT); return false; }

            return true;
        }
    }
}
