/*
 * Checks thin plate spline surfaces, which give a height over x and y from 3D anchors, and a 3D
 * variant that interpolates a value over x, y and z. Each must pass through its anchors and
 * reproduce a linear function exactly away from them; the surface must also work in a tilted local
 * frame. Two anchors sharing a position, or a NaN plane parameter, leave the spline not valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Geometry;
using MathUtil;

namespace MathUtil.Tests
{
   public class ThinPlateSplineTests
   {
      /// <summary>
      /// Five anchors with heights that force the surface to bend between them.
      /// </summary>
      private static readonly DoublePoint3D[] bumpy = {
         new DoublePoint3D(0, 0, 0), new DoublePoint3D(1, 0, 1), new DoublePoint3D(0, 1, 2),
         new DoublePoint3D(1, 1, 0), new DoublePoint3D(0.5, 0.5, 3) };

      [Fact]
      public void SurfacePassesThroughItsAnchors()
      {
         ThinPlateSpline tps = new ThinPlateSpline(bumpy);

         Assert.True(tps.valid);
         foreach (DoublePoint3D p in bumpy)
         {
            Assert.Equal(p.z, tps.InterpolateHeight(p.x, p.y), 9);
         }
      }

      [Fact]
      public void AnchorsOnAPlaneGiveThatPlane()
      {
         // z = 1 + 2x - y
         IEnumerable<DoublePoint3D> anchors = new[] { new DoublePoint3D(0, 0, 1), new DoublePoint3D(1, 0, 3), new DoublePoint3D(0, 1, 0),
            new DoublePoint3D(1, 1, 2), new DoublePoint3D(2, 3, 2) };

         ThinPlateSpline tps = new ThinPlateSpline(anchors);

         // z = 1 + 2 * 0.3 - 0.6 = 1 at (0.3, 0.6).
         Assert.Equal(1.0, tps.InterpolateHeight(new DoublePoint2D(0.3, 0.6)), 9);
         // A plane does not bend, so its approximate bending energy is 0.
         Assert.Equal(0, tps.ApproximateBendingEnergy(new DoublePoint2D(0.3, 0.6), new DoubleVector2D(0.01, 0.01)), 6);
         DoubleVector3D normal = tps.ApproximateNormalVector(new DoublePoint2D(0.3, 0.6), new DoubleVector2D(0.01, 0.01));
         // The upward unit normal of z = 1 + 2x - y is (-2, 1, 1)/sqrt6.
         Assert.Equal(-2 / Math.Sqrt(6), normal.x, 6);
         Assert.Equal(1 / Math.Sqrt(6), normal.y, 6);
         Assert.Equal(1 / Math.Sqrt(6), normal.z, 6);
      }

      [Fact]
      public void SurfaceInATiltedFrameReturnsItsAnchors()
      {
         DoublePoint3D origin = new DoublePoint3D(1, 1, 1);
         DoubleVector3D ex = new DoubleVector3D(1, 0, 0);
         DoubleVector3D ey = new DoubleVector3D(0, 1, 1).Normalized();
         DoubleVector3D ez = new DoubleVector3D(0, -1, 1).Normalized();
         // The local (x, y, height) of each anchor becomes origin + x ex + y ey + z ez in world
         // space; the three axes are orthonormal.
         List<DoublePoint3D> world = bumpy.Select(p => origin + p.x * ex + p.y * ey + p.z * ez).ToList();

         ThinPlateSpline tps = new ThinPlateSpline(world, origin, ex, ey, ez);

         foreach (DoublePoint3D p in world)
         {
            // Each world anchor, projected into the frame and given its interpolated height, must
            // map back to itself.
            Assert.Equal(0, tps.InterpolateProjectedPoint(p).Distance(p), 9);
         }
      }

      [Fact]
      public void TwoAnchorsAtTheSamePositionAreNotValid()
      {
         List<ThinPlateSpline.Anchor> anchors = bumpy.Select(p => new ThinPlateSpline.Anchor(p, 1)).ToList();
         // (1,0,5) shares x and y with the anchor (1,0,1) but has another height, and the two
         // heights cannot both be met.
         anchors.Add(new ThinPlateSpline.Anchor(new DoublePoint3D(1, 0, 5), 1));

         Assert.False(new ThinPlateSpline(anchors).valid);
      }

      [Fact]
      public void PlaneFromThreeNumbers()
      {
         ThinPlateSpline plane = new ThinPlateSpline(1, 2, -1);

         Assert.True(plane.valid);
         // The three numbers give z = 1 + 2x - y, as the value at (2,3) shows.
         Assert.Equal(1 + 2 * 2 - 3, plane.InterpolateHeight(2, 3));
         // A NaN coefficient makes the plane not valid.
         Assert.False(new ThinPlateSpline(double.NaN, 2, -1).valid);
      }
   }

   public class ThinPlateSpline3DTests
   {
      private static readonly DoublePoint3D[] corners = {
         new DoublePoint3D(0, 0, 0), new DoublePoint3D(1, 0, 0), new DoublePoint3D(0, 1, 0),
         new DoublePoint3D(0, 0, 1), new DoublePoint3D(1, 1, 1), new DoublePoint3D(1, 0.5, 0.2) };

      [Fact]
      public void InterpolantPassesThroughItsAnchors()
      {
         double[] values = { 0, 1, 4, 2, 5, 3 };
         ThinPlateSpline3D tps = new ThinPlateSpline3D(corners.Select((p, i) => new ThinPlateSpline3D.Anchor3D(p, values[i], 1)));

         Assert.True(tps.valid);
         for (int i = 0; i < corners.Length; i++)
         {
            Assert.Equal(values[i], tps.Interpolate(corners[i].x, corners[i].y, corners[i].z), 9);
         }
      }

      [Fact]
      public void LinearValuesAreReproducedElsewhere()
      {
         // v = 1 + x + 2y - z
         ThinPlateSpline3D tps = new ThinPlateSpline3D(corners.Select(p => new DoublePoint3DwithValue(p, 1 + p.x + 2 * p.y - p.z)));

         // A linear function must come back exactly at a point that is no anchor: 1 + 0.2 + 0.6 -
         // 0.4 = 1.4.
         Assert.Equal(1 + 0.2 + 0.6 - 0.4, tps.Interpolate(0.2, 0.3, 0.4), 9);
      }
   }
}
