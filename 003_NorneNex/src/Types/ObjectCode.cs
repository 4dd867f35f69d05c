using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the program's own commands on a device object (DSPSendCommand)
    public static class ObjectCode
    {
        public const int Management_Remove_Device = (int)Shared.Opcode.DEVICE_REMOVE;
        public const int Management_FactoryDefault = 0xFE02;
    }
}
