using System;

namespace Shared
{
    // a GPIO pin slot of a board
    public static class PinGPIO
    {
        public const GPIOType NO_PIN = GPIOType.None;
    }
}
