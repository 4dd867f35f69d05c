using System;

namespace Shared
{
    // a UTC date and time decoded from a device time stamp
    public class NtpTimeMan
    {
        public uint year;
        public uint month;
        public uint day;
        public uint hour;
        public uint min;
        public uint sec;
        public uint mSec;
    }
}
