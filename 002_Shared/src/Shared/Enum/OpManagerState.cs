using System;

namespace Shared
{
    public enum OpManagerState
    {
        Ready,
        Progress,
        Activated,
        Done,
        Error
    }
}
