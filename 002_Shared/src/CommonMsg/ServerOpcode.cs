using System;

namespace CommonMsg
{
    // the requests of the update server (its opt= code)
    public enum ServerOpcode
    {
        Test = 1,
        CheckNewSW,
        CheckNewSW_ADMIN,
        CheckNewSW_USER,
        CheckNewSW_forDistributor,
        CheckNewFW,
        GetLastSW,
        GetLastSW_ADMIN,
        GetLastSW_USER,
        GetLastSW_forDistributor,
        GetLastFW,
        SendZipLog,
        SendXmlpLog
    }
}
