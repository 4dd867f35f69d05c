using System;

namespace CommonDefLibrary
{
    // prototype of a crossover/IIR filter side: none (that side is flat), Butterworth, Linkwitz-Riley
    public enum XoverProt
    {
        PROT_NONE = 0,
        none = PROT_NONE,
        XOVER_PROT_BW = 1,
        XOVER_PROT_LR = 2,
        _num
    }
}
