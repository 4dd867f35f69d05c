using System;
using Shared;

namespace CommonMsg
{
    // the outcome of sending firmware records to a device (handle = the device's href)
    public class UpdateFWParamsMessage : GUIMessage
    {
        public int err;
        public int handle;
        public uint statemachineref;

        public UpdateFWParamsMessage() : base(GUIEventTypeEnum.EV_BOARD_UPDATEFWPARAMS)
        {
        }
    }
}
