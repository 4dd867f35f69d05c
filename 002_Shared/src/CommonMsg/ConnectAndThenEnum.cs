using System;

namespace CommonMsg
{
    // what to do once a device is connected again
    public enum ConnectAndThenEnum
    {
        Nothing,
        SendParams,
        UpdateFW_Online,
        UpdateFW_Offline
    }
}
