/*
 * Undefined is -1; default(Multiselection) is KeepDistance, which is 0.
 */
namespace Shared
{
    public enum Multiselection
    {
        Undefined = -1,     
        KeepDistance = 0,
        SetSameValue = 1,
    }
}
