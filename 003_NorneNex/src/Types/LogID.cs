using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the log entries of the program's operations, and where they go
    public static class LogID
    {
        public const uint UPDFW_START = 0x8030;
        public const uint UPDFW_END = 0x8031;
    }

    public static class LogTab
    {
        public const uint OPERATION = 1;
    }
}
