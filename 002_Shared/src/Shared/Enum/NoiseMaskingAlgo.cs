/*
 * Two-member enum, where default(NoiseMaskingAlgo) is powerdiff, which is 0.
 */
namespace Shared
{
    public enum NoiseMaskingAlgo
    {
        powerdiff,
        masking
    }
}
