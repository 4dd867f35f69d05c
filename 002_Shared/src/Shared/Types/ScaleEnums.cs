using System;

namespace Shared
{
    // full scale of an amplifier's current meter (A)
    public enum AmpMaxScaleMan
    {
        _A10,
        _A20,
        _A50,
        _A100,
        _A200
    }

    // full scale of an amplifier's voltage meter (V)
    public enum VoltMaxScaleMan
    {
        _V20,
        _V40,
        _V100,
        _V200,
        _V400
    }

    // pre-EQ algorithm and phase EQ type of the Percept block
    public enum PerceptPreEqAlgoMan
    {
        Balanced
    }

    public enum PerceptPhEqTypeMan
    {
        Preserve
    }

    // which curve of a dynamic EQ band is designed: the static peak or the dynamic one
    public enum EQDynCurve
    {
        peq,
        Cdyn
    }

    // coefficients of a crossover/IIR section: y = K * (1 + B1 z^-1 + B2 z^-2) / (1 + A1 z^-1 + A2 z^-2)
    public enum FilterParams
    {
        K,
        B1,
        B2,
        A1,
        A2
    }
}
