using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the direction of a block (GenericBlockParams.direction)
    public static class Direction
    {
        public const int IN = 0;
        public const int OUT = 1;
    }
}
