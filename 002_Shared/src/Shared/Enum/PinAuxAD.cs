/*
 * Four pin choices where NONE is 0, so default(PinAuxAD) is NONE.
 */
namespace Shared
{
    public enum PinAuxAD
    {
        NONE,
        Volt,
        Curr,
        Temp
    }
}
