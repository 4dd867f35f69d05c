/*
 * Message codes the program uses about devices; the remove code takes the shared device-remove
 * opcode value.
 */
using System;
using CommonDefLibrary;
using Shared;

namespace veltaVik
{
    // the program's messages about devices
    public static class NUCoreMes
    {
        public enum NUCoreMes_Opcode : ushort
        {
            NO__REMOVE__DEVICE = (ushort)Shared.Opcode.DEVICE_REMOVE,
            NO__WIZARD__FW__EXTIT = 0xFE03
        }
    }
}
