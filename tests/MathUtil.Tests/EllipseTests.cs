/*
 * Samples a turned, possibly shifted ellipse with a slight radial scatter. Checks that direct
 * ellipse fitting recovers its semi-axes to one decimal place, with and without computing the
 * translation. Also checks a 2D ellipse built from parameters or from eigenvector rows (axis
 * lengths, angle, area and inside test). Finally checks that a 3D ellipse drawn as a contour lies
 * on the ellipse in its plane and runs in the chosen direction.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Geometry;
using MathUtil;

namespace MathUtil.Tests
{
   public class EllipseTests
   {
      /// <summary>
      /// Points around an ellipse with semi-axes 3 and 2, centered at (cx, cy) and turned by the
      /// given degrees, with a radial scatter of -1 %, 0 and +1 %.
      /// </summary>
      private static List<DoublePoint3D> rotatedEllipsePoints(double cx = 0, double cy = 0, double degrees = 30)
      {
         List<DoublePoint3D> points = new List<DoublePoint3D>();
         double rot = degrees * Math.PI / 180;
         // 36 steps of pi/18 cover one full turn, 10 degrees apart.
         for (int i = 0; i < 36; i++)
         {
            double phi = i * Math.PI / 18;
            // i % 3 cycles through 0, 1, 2, so the factor cycles through 0.99, 1.00, 1.01.
            double scatter = 1 + 0.01 * ((i % 3) - 1);
            double u = 3 * Math.Cos(phi) * scatter;
            double v = 2 * Math.Sin(phi) * scatter;
            // Local (u, v) is turned by rot about the origin and then moved to (cx, cy); z stays
            // 0, so all points lie in the xy plane.
            points.Add(new DoublePoint3D(cx + u * Math.Cos(rot) - v * Math.Sin(rot), cy + u * Math.Sin(rot) + v * Math.Cos(rot), 0));
         }
         return points;
      }

      [Theory]
      [InlineData(true)]
      [InlineData(false)]
      public void DirectFitFindsSemiAxesOfRotatedEllipse(bool calcTranslation)
      {
         DirectEllipseFitting fit = new DirectEllipseFitting(rotatedEllipsePoints(), calcTranslation);

         // Max and Min let the check hold whichever of A and B carries the longer axis.
         Assert.Equal(3, Math.Max(fit.GetA(), fit.GetB()), 1);
         Assert.Equal(2, Math.Min(fit.GetA(), fit.GetB()), 1);
      }

      [Theory]
      [InlineData(30)]
      [InlineData(0)]
      public void DirectFitFindsSemiAxesOfAnOffCenterEllipse(double degrees)
      {
         DirectEllipseFitting fit = new DirectEllipseFitting(rotatedEllipsePoints(5, -4, degrees), true);

         Assert.Equal(3, Math.Max(fit.GetA(), fit.GetB()), 1);
         Assert.Equal(2, Math.Min(fit.GetA(), fit.GetB()), 1);
      }

      [Fact]
      public void PointInRotatedEllipse()
      {
         // semi-axis 3 turned onto y, semi-axis 1 onto x, around (1,1)
         Ellipse ellipse = new Ellipse(new double[] { 3, 1, Math.PI / 2 }, new DoublePoint3D(1, 1, 0));

         // (1, 3.5) is 2.5 along the long axis of 3, now turned onto y, so it is inside; (2.5, 1)
         // is 1.5 along the short axis of 1, so it is outside.
         Assert.True(ellipse.PointInEllipse(new DoublePoint3D(1, 3.5, 0)));
         Assert.False(ellipse.PointInEllipse(new DoublePoint3D(2.5, 1, 0)));
         // the boundary counts as outside
         Assert.False(ellipse.PointInEllipse(new DoublePoint3D(1, 4, 0)));
         // Area pi times 3 times 1.
         Assert.Equal(3 * Math.PI, ellipse.getArea(), 12);
      }

      [Fact]
      public void EllipseFromEigenvectors()
      {
         double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);

         Ellipse up = new Ellipse(new double[][] { new[] { -s, c, 1 }, new[] { c, s, 4 } });
         // down mirrors up in y, so only the sign of its angle differs.
         Ellipse down = new Ellipse(new double[][] { new[] { s, c, 1 }, new[] { c, -s, 4 } });

         // a = 2 sqrt(4), b = 2 sqrt(1); the major axis of row 1 is turned by +-30 degrees
         Assert.Equal(4, up.a, 12);
         Assert.Equal(2, up.b, 12);
         Assert.Equal(Math.PI / 6, up.angle, 12);
         Assert.Equal(-Math.PI / 6, down.angle, 12);
         // Area pi times 4 times 2.
         Assert.Equal(8 * Math.PI, up.getArea(), 12);
      }

      [Fact]
      public void Ellipse3DContourLiesOnTheEllipse()
      {
         DoublePoint3D origin = new DoublePoint3D(1, 2, 3);
         // Semi-axes 2 and 1 lie along world y and z, so the ellipse sits in the plane x = 1.
         Ellipse3D ellipse = new Ellipse3D(2, 1, origin, new DoubleVector3D(0, 1, 0), new DoubleVector3D(0, 0, 1));

         Contour forward = ellipse.getEllipseAsContour(8);
         Contour backward = ellipse.getEllipseAsContour(8, true);

         // Eight or nine points are accepted, so the contour may or may not repeat its start point
         // at the end.
         Assert.InRange(forward.getNrOfPoints(), 8, 9);
         foreach (DoublePoint3D p in forward.PointList)
         {
            DoubleVector3D d = p - origin;
            Assert.Equal(0, d.x, 12);
            // Each point must satisfy (dy/2)^2 + dz^2 = 1, the ellipse equation for semi-axes 2
            // and 1.
            Assert.Equal(1, d.y * d.y / 4 + d.z * d.z, 12);
         }
         // The normal is y cross z, which is +x.
         Assert.Equal(1, ellipse.calcNormal().x, 12);
         // both start at origin + 2 * xAxis, then go to +z and to -z
         Assert.Equal(0, forward.PointList[0].Distance(new DoublePoint3D(1, 4, 3)), 12);
         // The second of 8 points lies 45 degrees on, so z differs from the origin by 1 * sin 45 =
         // sqrt 0.5.
         Assert.Equal(3 + Math.Sqrt(0.5), forward.PointList[1].z, 12);
         Assert.Equal(3 - Math.Sqrt(0.5), backward.PointList[1].z, 12);
      }
   }
}
