/*
 * A mutable 2D point of doubles with the Euclidean distance to another point, for example (0,0) to
 * (3,4) gives 5.
 */
using System;

namespace Geometry
{
   public class DoublePoint2D
   {
      public double x;
      public double y;

      public DoublePoint2D(double x, double y)
      {
         this.x = x;
         this.y = y;
      }

      public double Distance(DoublePoint2D p)
      {
         double dx = x - p.x;
         double dy = y - p.y;
         return Math.Sqrt(dx * dx + dy * dy);
      }
   }
}
