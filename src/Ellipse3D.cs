/*
 * Describes an ellipse in space by its center, two axis directions and semi-axes a and b. It can
 * sample the ellipse into a Contour, report the normal of its plane and give its area. Points
 * follow origin + a·cosφ·xAxis + b·sinφ·yAxis, so a and b are the true semi-axes only when the
 * axes are unit and perpendicular.
 */
using System;
using Geometry;

namespace MathUtil
{
   public class Ellipse3D
   {
      public double a;
      public double b;

      public DoubleVector3D xAxis;
      public DoubleVector3D yAxis;

      public DoublePoint3D origin;

      public Ellipse3D(double a, double b, DoublePoint3D origin, DoubleVector3D xAxis, DoubleVector3D yAxis)
      {
         this.a = a;
         this.b = b;
         this.origin = origin;
         this.xAxis = xAxis;
         this.yAxis = yAxis;
      }
      
      public DoubleVector3D calcNormal()
      {
         DoubleVector3D normalVector = new DoubleVector3D();
         normalVector.Cross(this.xAxis, this.yAxis);
         normalVector.Normalize();
         return normalVector;
      }
      /// <summary>
      /// converts the ellipse into a contour
      /// </summary>
      /// <param name="numberOfPointsPerContour"></param>
      /// <returns></returns>
      public Contour getEllipseAsContour(int numberOfPointsPerContour)
      {
         return this.getEllipseAsContour(numberOfPointsPerContour, false);
      }

      public Contour getEllipseAsContour(int numberOfPointsPerContour, bool reverseOrder)
      {
         Contour contourEllipse = new Contour();
         double orderFactor = 1.0;
         if (reverseOrder) orderFactor = -1.0;
         // Steps by 2π/n until |φ| reaches 2π, so n = 4 yields φ = 0, π/2, π, 3π/2. reverseOrder
         // walks the same angles in the negative direction, from xAxis toward −yAxis. Accumulated
         // rounding can add one extra point close to 2π.
         for (double phi = 0; Math.Abs(phi) < 2 * Math.PI; phi +=2* orderFactor * Math.PI / numberOfPointsPerContour)
         {
            DoublePoint3D p = new DoublePoint3D(this.origin);
            double cosPhi = Math.Cos(phi);
            double sinPhi = Math.Sin(phi);
            p.x += this.a * this.xAxis.x * cosPhi + this.b * this.yAxis.x * sinPhi;
            p.y += this.a * this.xAxis.y * cosPhi + this.b * this.yAxis.y * sinPhi;
            p.z += this.a * this.xAxis.z * cosPhi + this.b * this.yAxis.z * sinPhi;
            contourEllipse.addPoint(p);
         }

         return contourEllipse;
      }

      public double getArea()
      {
         return Math.PI * this.a * this.b;
      }
   }
}
