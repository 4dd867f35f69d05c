/*
 * Three-member enum numbered 0 to 2, so its default value is _2D.
 */
namespace Shared
{
    public enum MultipointEnum
    {
        _2D,
        _3D_loose,
        _3D_dense
    }
}
