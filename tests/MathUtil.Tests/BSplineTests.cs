/*
 * Checks BSpline on inputs whose exact curve is known. Collinear points in 3D and 2D must give a
 * curve on the line with zero curvature and the polyline's length. Points on a circle must give
 * roughly the arc's length and curvature. One-dimensional values that rise linearly must give
 * samples of 3t. Most cases also compare the curve's ends with the first and last input, so the
 * spline is expected to pass through them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Geometry;
using MathUtil;

namespace MathUtil.Tests
{
   public class BSplineTests
   {
      [Theory]
      [InlineData(3, 1)]
      [InlineData(3, 2)]
      [InlineData(3, 3)]
      [InlineData(4, 1)]
      [InlineData(4, 2)]
      [InlineData(4, 3)]
      public void SplineThroughPointsOnALineIsThatLine(int order, int interpolationType)
      {
         // unevenly spaced points along (1,2,2): 3, 6 and 9 apart, 18 from first to last
         List<DoublePoint3D> vertices = new List<DoublePoint3D> {
            new DoublePoint3D(0, 0, 0), new DoublePoint3D(1, 2, 2), new DoublePoint3D(3, 6, 6), new DoublePoint3D(6, 12, 12) };

         // Runs for every order and interpolation type in the data, so all six combinations must
         // keep the curve on the line.
         BSpline spline = new BSpline(order, vertices, 0.01, true, interpolationType);

         List<DoublePoint3D> curve = spline.getSplinePointList();
         // The first and last curve points must match the end vertices to 9 decimals.
         Assert.Equal(0, curve.First().Distance(vertices[0]), 9);
         Assert.Equal(0, curve.Last().Distance(vertices[3]), 9);
         // A length of exactly 18 means the curve neither overshoots the ends nor leaves the line.
         Assert.Equal(18, spline.calculateSplineLength(), 9);
         // Every sampled curvature must be zero to 5 decimals.
         Assert.All(spline.getSplineCurvature(), k => Assert.Equal(0, k, 5));
         // One de Boor point is expected for each of the four vertices.
         Assert.Equal(4, spline.getDeBoorPointList().Count);
         // Parameters 0 and 1 of the linear lookup must land on the first and last vertex.
         Assert.Equal(0, spline.getPointOnSplineByLinearInterpolation(0).Distance(vertices[0]), 9);
         Assert.Equal(0, spline.getPointOnSplineByLinearInterpolation(1).Distance(vertices[3]), 9);
      }

      [Fact]
      public void SplineThroughPointsOnACircleHasItsCurvature()
      {
         // five points on the quarter circle of radius 2: curvature 1/2 and length pi, less the
         // interpolation error of a cubic
         List<DoublePoint3D> vertices = new List<DoublePoint3D>();
         // The angles 0, pi/8, ..., pi/2 give five points 2 apart from the origin.
         for (int i = 0; i <= 4; i++)
         {
            double phi = i * Math.PI / 8;
            vertices.Add(new DoublePoint3D(2 * Math.Cos(phi), 2 * Math.Sin(phi), 0));
         }

         BSpline spline = new BSpline(4, vertices, 0.01, true, BSpline.INTERPOLATION_TYPE_Chordal);

         // A quarter of a circle of radius 2 is 2*pi/4 = pi long; this is checked to 2 decimals
         // only.
         Assert.Equal(Math.PI, spline.calculateSplineLength(), 2);
         List<float> curvature = spline.getSplineCurvature();
         // The middle sample is taken, where 1/2 is expected within 0.05.
         Assert.InRange(curvature[curvature.Count / 2], 0.45, 0.55);
      }

      [Fact]
      public void SplineThroughTwoDimensionalPoints()
      {
         // Three collinear points 5 apart, so the expected length is 10.
         List<DoublePoint2D> vertices = new List<DoublePoint2D> { new DoublePoint2D(0, 0), new DoublePoint2D(3, 4), new DoublePoint2D(6, 8) };

         BSpline spline = new BSpline(3, vertices, 0.01, false, BSpline.INTERPOLATION_TYPE_Equidistant);

         List<DoublePoint2D> curve = spline.getSpline2DPointList();
         Assert.Equal(0, curve.First().Distance(vertices[0]), 9);
         Assert.Equal(0, curve.Last().Distance(vertices[2]), 9);
         Assert.Equal(10, spline.calculateSplineLength2D(), 9);
      }

      [Fact]
      public void OneDimensionalSplinesPassThroughTheValues()
      {
         List<double> values = new List<double> { 0, 1, 2, 3 };
         // The vertices lie 1 apart along y, so the chord lengths are all equal and the chordal
         // spline is spaced as evenly as the equidistant one.
         List<DoublePoint3D> vertices = values.Select(v => new DoublePoint3D(0, v, 0)).ToList();

         List<double> spline = new BSpline(3, values, 0.1, BSpline.INTERPOLATION_TYPE_Equidistant).getOneDimensionalSpline();
         List<double> splineOverVertices = new BSpline(4, values, vertices, 0.1, BSpline.INTERPOLATION_TYPE_Chordal).getOneDimensionalSpline();

         // 11 samples at t = 0, 0.1, ..., 1 of the values 3t
         foreach (List<double> s in new[] { spline, splineOverVertices })
         {
            Assert.Equal(11, s.Count);
            Assert.Equal(0, s[0], 9);
            Assert.Equal(1.5, s[5], 9);
            Assert.Equal(3, s[10], 9);
         }
      }
   }
}
