/*
 * A mutable 3D point of floats with the Euclidean distance to another point, returned as a double.
 */
using System;

namespace Geometry
{
   /// <summary>
   /// A 3D point of floats.
   /// </summary>
   public class FloatPoint3D
   {
      public float x;
      public float y;
      public float z;

      public FloatPoint3D(float x, float y, float z)
      {
         this.x = x;
         this.y = y;
         this.z = z;
      }

      public double Distance(FloatPoint3D p)
      {
         // Each float difference is widened to double, so the squares and the sum are done in
         // double precision.
         double dx = x - p.x;
         double dy = y - p.y;
         double dz = z - p.z;
         return Math.Sqrt(dx * dx + dy * dy + dz * dz);
      }
   }
}
