/*
 * Checks a coordinate frame built from a normal, from three axes and an origin, or from a normal
 * and a reference frame. Its axes must be orthonormal and right-handed. Points, directions and
 * float points mapped to world and back must match hand-worked values.
 */
using System;
using Xunit;
using Geometry;
using MathUtil;

namespace MathUtil.Tests
{
   public class CoordinateSystemTests
   {
      private static void AssertVector(double x, double y, double z, DoubleVector3D v)
      {
         Assert.Equal(x, v.x, 10);
         Assert.Equal(y, v.y, 10);
         Assert.Equal(z, v.z, 10);
      }

      [Fact]
      public void FrameFromNormalIsRightHandedAndOrthonormal()
      {
         CoordinateSystem cs = new CoordinateSystem(new DoubleVector3D(1, 2, 2));

         // z = (1,2,2)/3; x is world x with its z part removed: (8,-2,-2)/9, normalised.
         AssertVector(1 / 3.0, 2 / 3.0, 2 / 3.0, cs.ZAxis);
         AssertVector(4 / (3 * Math.Sqrt(2)), -1 / (3 * Math.Sqrt(2)), -1 / (3 * Math.Sqrt(2)), cs.XAxis);
         // y matches z cross x: (0, 9, -9)/(9 sqrt2) = (0, 1, -1)/sqrt2.
         AssertVector(0, 1 / Math.Sqrt(2), -1 / Math.Sqrt(2), cs.YAxis);
         DoubleVector3D xCrossY = new DoubleVector3D();
         // x cross y equal to z shows the frame is right-handed.
         xCrossY.Cross(cs.XAxis, cs.YAxis);
         AssertVector(cs.ZAxis.x, cs.ZAxis.y, cs.ZAxis.z, xCrossY);
      }

      [Fact]
      public void PointMappedToWorldAndBackIsUnchanged()
      {
         CoordinateSystem cs = new CoordinateSystem(new DoubleVector3D(0, 1, 0), new DoubleVector3D(-1, 0, 0), new DoubleVector3D(0, 0, 1), new DoublePoint3D(1, 2, 3));

         DoublePoint3D world = cs.transformToWorld(new DoublePoint3D(1, 2, 3));
         DoublePoint3D local = cs.transformFromWorld(world);

         // origin + 1*x + 2*y + 3*z = (1,2,3) + (0,1,0) + (-2,0,0) + (0,0,3)
         Assert.Equal(-1, world.x, 10);
         Assert.Equal(3, world.y, 10);
         Assert.Equal(6, world.z, 10);
         Assert.Equal(1, local.x, 10);
         Assert.Equal(2, local.y, 10);
         Assert.Equal(3, local.z, 10);
         // a direction is turned but not moved by the origin
         AssertVector(0, 1, 0, cs.transformToWorld(new DoubleVector3D(1, 0, 0)));
         // World (0,1,0) is the local x axis, so mapping it back gives (1,0,0).
         AssertVector(1, 0, 0, cs.transformFromWorld(new DoubleVector3D(0, 1, 0)));
         FloatPoint3D worldFloat = cs.transformToWorld(new FloatPoint3D(1, 2, 3));
         // Float points go through the same mapping and are checked only to 6 places, for single
         // precision.
         Assert.Equal(0, worldFloat.Distance(new FloatPoint3D(-1, 3, 6)), 6);
      }

      [Fact]
      public void InitByZAxisFollowsTheReferenceXAxis()
      {
         CoordinateSystem cs = new CoordinateSystem();
         DoubleVector3D normal = new DoubleVector3D(1, 0, 1);

         cs.initByZAxis(normal, new CoordinateSystem());

         // world x less its part along z = (0.5, 0, -0.5), normalised
         AssertVector(1 / Math.Sqrt(2), 0, -1 / Math.Sqrt(2), cs.XAxis);
         AssertVector(0, 1, 0, cs.YAxis);
         AssertVector(0, 1, 0, cs.getXYPlaneVector(Math.PI / 2));
         // without a reference the axis of the smallest normal component, y, is taken
         AssertVector(0, 1, 0, new CoordinateSystem(normal).XAxis);
      }
   }
}
