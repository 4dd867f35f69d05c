/*
 * Two-member mode enum, where Stereo is 0 and is the default.
 */
namespace Shared
{
    public enum PerceptModeEnum
    {
        Stereo,
        Surround
    }
}
