using System;

namespace CommonDefLibrary
{
    public enum XoverProt
    {
        PROT_NONE = 0,
        none = PROT_NONE,
        XOVER_PROT_BW = 1,
        _num
    }
}
