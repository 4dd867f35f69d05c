/*
 * Three range choices numbered 0 to 2, so the default is Large.
 */
namespace Shared
{
    public enum PerceptRange
    {
        Large,
        Regular,
        Narrow,
    }
}
