/*
 * Three preset choices numbered 0 to 2, so the default is A.
 */
namespace Shared
{
    public enum PerceptPreset
    {
        A,
        B,
        C
    }
}
