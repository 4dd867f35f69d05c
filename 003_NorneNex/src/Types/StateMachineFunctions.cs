using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the program's own commands that DSPSendCommand carries, and the parent of an initial synchronisation
    public enum StateMachineFunctions
    {
        SENDMSG_DATA_MOD_SETMODSRCCREATE = 0xFE10,
        SENDMSG_DATA_MOD_MODSRC_UPDATEPIN,
        SYNCUIINITCONFIG = 0xE0F0
    }
}
