/*
 * The message type is fixed to EV_DISCOVERY_ALIVE_DEVICE_LIST and the list starts empty, never
 * null, so found devices are added to it directly.
 */
using System;
using System.Collections.Generic;
using CommonDefLibrary;
using Shared;

namespace CommonMsg
{
    // the devices a discovery found
    public class DiscoveredIPMessage : GUIMessage
    {
        public List<DiscoverdDeviceInfoMsgMan> list = new List<DiscoverdDeviceInfoMsgMan>();

        public DiscoveredIPMessage() : base(GUIEventTypeEnum.EV_DISCOVERY_ALIVE_DEVICE_LIST)
        {
        }
    }
}
