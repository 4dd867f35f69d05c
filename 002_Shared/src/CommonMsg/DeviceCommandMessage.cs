using System;
using Shared;

namespace CommonMsg
{
    // a command about one device (href): set its keepalive interval (value, ms; 0 stops it), pause or resume it, disconnect it
    public class DeviceCommandMessage : GUIMessage
    {
        public int href;
        public int value;

        public DeviceCommandMessage(GUIEventTypeEnum _type, int _href, int _value) : base(_type)
        {
            href = _href;
            value = _value;
        }
    }
}
