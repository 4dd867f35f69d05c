/*
 * Names the parametric EQ filter kinds as aliases of EQFilterType members, pairing each plain
 * constant with a _T constant of the same kind, such as PEQ_Notch20 with PEQ_Notch20_T. Code picks
 * a kind and a prototype by name, and the constant supplies the filter type the rest of the
 * program uses.
 */
using System;
using CommonDefLibrary;

namespace Shared
{
    // the parametric EQ filter types by prototype: the plain ones are Butterworth, the _T ones Chebyshev (ripple)
    public static class PEQFilterType
    {
        /// <summary>
        /// These are const, so their values are built into the code that uses them at compile time,
        /// and changing one means rebuilding every assembly that uses it.
        /// </summary>
        public const EQFilterType PEQ_None20 = EQFilterType.BELLRBJ;
        public const EQFilterType PEQ_Pass20 = EQFilterType.PASS;
        public const EQFilterType PEQ_BP20 = EQFilterType.BP;
        public const EQFilterType PEQ_Notch20 = EQFilterType.NOTCH;
        public const EQFilterType PEQ_Shelving12 = EQFilterType.LOSHELF12;
        public const EQFilterType PEQ_Shelving20 = EQFilterType.LOWSHELF;
        public const EQFilterType PEQ_None20_T = EQFilterType.PE_SBELL;
        public const EQFilterType PEQ_Pass20_T = EQFilterType.PE_RIPPLE;
        public const EQFilterType PEQ_BP20_T = EQFilterType.BPH;
        public const EQFilterType PEQ_Notch20_T = EQFilterType.notch_shelf;
        public const EQFilterType PEQ_Shelving12_T = EQFilterType.LOSHELF2;
        public const EQFilterType PEQ_Shelving20_T = EQFilterType.PE_ORIPPLE;
    }
}
