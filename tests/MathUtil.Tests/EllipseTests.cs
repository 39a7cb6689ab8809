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
      /// Points around an ellipse with semi-axes 3 and 2, turned by 30 degrees, with a radial
      /// scatter of -1 %, 0 and +1 %.
      /// </summary>
      private static List<DoublePoint3D> rotatedEllipsePoints()
      {
         List<DoublePoint3D> points = new List<DoublePoint3D>();
         double rot = Math.PI / 6;
         for (int i = 0; i < 36; i++)
         {
            double phi = i * Math.PI / 18;
            double scatter = 1 + 0.01 * ((i % 3) - 1);
            double u = 3 * Math.Cos(phi) * scatter;
            double v = 2 * Math.Sin(phi) * scatter;
            points.Add(new DoublePoint3D(u * Math.Cos(rot) - v * Math.Sin(rot), u * Math.Sin(rot) + v * Math.Cos(rot), 0));
         }
         return points;
      }

      [Theory]
      [InlineData(true)]
      [InlineData(false)]
      public void DirectFitFindsSemiAxesOfRotatedEllipse(bool calcTranslation)
      {
         DirectEllipseFitting fit = new DirectEllipseFitting(rotatedEllipsePoints(), calcTranslation);

         Assert.Equal(3, Math.Max(fit.GetA(), fit.GetB()), 1);
         Assert.Equal(2, Math.Min(fit.GetA(), fit.GetB()), 1);
      }
   }
}
