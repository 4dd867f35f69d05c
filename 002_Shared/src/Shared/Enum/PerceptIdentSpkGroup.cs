/*
 * Every member is negative, so none can equal a zero-based index.
 */
namespace Shared
{
    public enum PerceptIdentSpkGroup
    {
        All = -1,
        noSUB = -2,
        onlySUB = -3
    }
}
