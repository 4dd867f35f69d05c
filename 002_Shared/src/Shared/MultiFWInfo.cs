/*
 * Holds a presence flag and two integers, all false or zero at construction. Copy overwrites all
 * three from another instance, and DataCompare checks them in order.
 */
using System;
using static Shared.LogManager;

namespace Shared
{
    public class MultiFWInfo
    {
        public Boolean bPresent;
        public int fw_default;
        public int fw_current;

        public MultiFWInfo()
        {
            bPresent = false;
            fw_default = 0;
            fw_current = 0;
        }

        public void Copy(MultiFWInfo src)
        {
            bPresent = src.bPresent;
            fw_default = src.fw_default;
            fw_current = src.fw_current;
        }

        /// <summary>
        /// Returns false at the first differing field, leaving errstr with the prefix plus the
        /// GetMemberName result for that field. The prefix is appended even when everything
        /// matches.
        /// </summary>
        public bool DataCompare(MultiFWInfo src, ref string errstr)
        {
            errstr += "MultiFWInfo - ";
            if ( bPresent != src.bPresent ) { errstr += MemberInfoGetting.GetMemberName(() => bPresent); return false; }
            if ( fw_default != src.fw_default ) { errstr += MemberInfoGetting.GetMemberName(() => fw_default); return false; }
            if ( fw_current != src.fw_current ) { errstr += MemberInfoGetting.GetMemberName(() => fw_current); return false; }
            
            return true;
        }
    }
}
