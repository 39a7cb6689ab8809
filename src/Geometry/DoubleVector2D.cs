/*
 * A 2D vector of two public doubles, set by the constructor.
 */
namespace Geometry
{
   public class DoubleVector2D
   {
      public double x;
      public double y;

      public DoubleVector2D(double x, double y)
      {
         this.x = x;
         this.y = y;
      }
   }
}
