/*
 * off is -1, and the four curve choices run from 0 to 3.
 */
namespace Shared
{
    public enum NMRealTimeCurve
    {
        off = -1,
        Filter = 0,
        Music = 1,
        Noise = 2,
        Mic = 3,
    }
}
