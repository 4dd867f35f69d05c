using System;
using CommonDefLibrary;

namespace Shared
{
    // defaults of the IIR and crossover filters, and the size of one section in their tap vectors
    public static class IIRCrossover
    {
        public const int sezFactor = 6;
        public static XoverProt defaultProtType = XoverProt.XOVER_PROT_BW;
        public static FilterSlope defaultSlopeType = FilterSlope._24dBoct;
    }
}
