/*
 * Five distinct states, 0 to 4; the uppercase names alias Error, Done and Progress.
 */
using System;

namespace Shared
{
    public enum OpManagerState
    {
        Ready,
        Progress,
        Activated,
        Done,
        Error,
        DONE_ERROR = Error,
        DONE_OK = Done,
        INPROGRESS = Progress
    }
}
