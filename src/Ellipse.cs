/*
 * Holds a two-dimensional ellipse given by semi-axes a and b, a rotation angle and a center. It is
 * built either from explicit parameters or from direction and variance data, and it tests points
 * against the ellipse and reports its area, using only the x and y of points.
 */
using System;
using Geometry;

namespace MathUtil
{
   public class Ellipse
   {
      public double a;
      public double b;
      public double angle;
      public DoublePoint3D origin;

      public Ellipse(double[] par, DoublePoint3D origin)
      {
         this.a = par[0];
         this.b = par[1];
         this.angle = par[2];
         this.origin = origin;
      }

      public Ellipse(double[][] eigenVectors)
         : this(eigenVectors, new DoublePoint3D())
      {
      }


      /// <summary>
      /// Each inner array holds an x, y direction followed by a variance in entry 2. The second row
      /// sets the angle and a, and the first sets b; since each is 2·√variance, a variance of 1
      /// gives a semi-axis of 2.
      /// </summary>
      public Ellipse(double[][] eigenVectors, DoublePoint3D origin)
      {
         this.origin = origin;
         DoubleVector3D d1 = new DoubleVector3D(eigenVectors[0][0], eigenVectors[0][1], 0);
         DoubleVector3D d2 = new DoubleVector3D(eigenVectors[1][0], eigenVectors[1][1], 0);
         this.angle = d2.Angle(new DoubleVector3D (1,0,0));
         // The angle is negated whenever d2 has a negative y component.
         if (d2.Dot(new DoubleVector3D(0, 1, 0)) < 0) this.angle = -this.angle;

         this.a = 2 * Math.Sqrt(eigenVectors[1][2]);
         this.b = 2 * Math.Sqrt(eigenVectors[0][2]);
      }

      public bool PointInEllipse(DoublePoint3D p)
      {
         double d1 = p.x - this.origin.x;
         double d2 = p.y - this.origin.y;
         double cos = Math.Cos(this.angle);
         double sin = Math.Sin(this.angle);

         // Rotates the offset by −angle into the ellipse frame; the strict < 1 makes boundary
         // points count as outside. For example, with a = 2, b = 1, angle 0 and p = (1, 0), the
         // sum is 0.25 < 1, so p is inside.
         if(Math.Pow((d1 * cos + d2 * sin) / this.a,2) + Math.Pow((-d1 * sin + d2 * cos) / this.b,2) < 1)
         {
            return true;
         }

         return false;
      }

      public double getArea()
      {
         return Math.PI * a * b;
      }
   }
}
