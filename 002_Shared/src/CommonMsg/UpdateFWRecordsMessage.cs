using System;
using System.Collections.Generic;
using CommonDefLibrary;
using Shared;

namespace CommonMsg
{
    // firmware records for a device (href), for its DSP or its micro, answered with an UpdateFWParamsMessage
    public class UpdateFWRecordsMessage : GUIMessage
    {
        public int href;
        public uint statemachineref;
        public bool bDSP;
        public int idxFW;
        public bool bAsync;
        public List<FWRecordMan> records = new List<FWRecordMan>();

        public UpdateFWRecordsMessage() : base(GUIEventTypeEnum.Request_UpdateFW)
        {
        }
    }
}
