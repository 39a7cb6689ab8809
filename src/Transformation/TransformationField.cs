/*
 * Abstract base for mapping each 3D point to a transformed 3D point.
 */
using Geometry;

namespace MathUtil.Transformation
{
  public abstract class TransformationField
  {
    public abstract DoublePoint3D transform( DoublePoint3D inPoint );

  }
}
