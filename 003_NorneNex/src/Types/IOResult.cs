using System;
using CommonDefLibrary;

namespace veltaVik
{
    // the outcome of starting a job on a device
    public static class IOResult
    {
        public const ErrorLog OK = ErrorLog.NO_ERROR;
        public const ErrorLog IO_ALREADY_OPEN = ErrorLog.ERR_DEVICE_BUSY;
    }
}
