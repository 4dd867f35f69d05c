using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // helpers over the parameter arrays of the blocks
    public static class ParamLibrary
    {
        // how many live memories an array of presets holds (empty when it is not allocated)
        public static int NumLive<T>(T[] live, int empty)
        {
            return live == null ? empty : live.Length;
        }
    }
}
