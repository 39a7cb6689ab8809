/*
 * Checks reference lines, vectors and planes. Lines are built from two points and checked for foot
 * point, distance from origin, point distances and closest points. A copied vector must keep a
 * missing start point. Planes in Hessian normal form are checked for signed and absolute
 * distances, projection, reflection, cuts with planes and lines, shifting and flipping the normal.
 */
using System;
using Xunit;
using Geometry;
using MathUtil.GeometryReference;

namespace MathUtil.Tests
{
   public class ReferenceLineTests
   {
      [Fact]
      public void LineFromTwoPointsHasItsFootAndDistances()
      {
         // Both points have x = 1 and z = 0, so the line runs along y at x = 1.
         ReferenceLine line = new ReferenceLine(new DoublePoint3D(1, 1, 0), new DoublePoint3D(1, -1, 0));

         // the foot of the perpendicular from the origin is (1,0,0)
         Assert.Equal(1, line.DistFromOrigin, 12);
         Assert.Equal(1, line.Normal.x, 12);
         // The direction points from the first point to the second: (0,-2,0) normalised.
         Assert.Equal(-1, line.Direction.y, 12);
         // (3,5,4) is 2 from the line in x and 4 in z: sqrt(4 + 16) = sqrt 20.
         Assert.Equal(Math.Sqrt(20), line.distanceToLine(new DoublePoint3D(3, 5, 4)), 12);
         DoublePoint3D closest = line.getClosestPointOnLine(new DoublePoint3D(3, 5, 4));
         Assert.Equal(0, closest.Distance(new DoublePoint3D(1, 5, 0)), 12);
      }

      [Fact]
      public void LineThroughTheOrigin()
      {
         ReferenceLine line = new ReferenceLine(new DoublePoint3D(1, 1, 1), new DoublePoint3D(2, 2, 2));

         // (1,1,1) and (2,2,2) both lie on the diagonal through the origin, so the distance is 0.
         Assert.Equal(0, line.DistFromOrigin, 12);
         // (1,0,0) is sqrt(1 - 1/3) from the diagonal, whose closest point is (1,1,1)/3
         Assert.Equal(Math.Sqrt(2 / 3.0), line.distanceToLine(new DoublePoint3D(1, 0, 0)), 12);
         Assert.Equal(0, line.getClosestPointOnLine(new DoublePoint3D(1, 0, 0)).Distance(new DoublePoint3D(1 / 3.0, 1 / 3.0, 1 / 3.0)), 12);
      }
   }

   public class ReferenceVectorTests
   {
      [Fact]
      public void CopyKeepsAMissingStartPoint()
      {
         ReferenceVector copy = new ReferenceVector(new ReferenceVector(new DoubleVector3D(1, 2, 3)));

         Assert.Null(copy.StartPoint);
         Assert.Equal(2, copy.Vector.y);
      }
   }

   public class ReferencePlaneTests
   {
      private static void AssertPoint(double x, double y, double z, DoublePoint3D p)
      {
         Assert.Equal(0, p.Distance(new DoublePoint3D(x, y, z)), 10);
      }

      [Fact]
      public void CutOfTwoPlanesLiesInBoth()
      {
         ReferencePlane z2 = new ReferencePlane(new DoubleVector3D(0, 0, 1), 2);
         // Normal (1,1,0) with distance sqrt2 is the plane x + y = 2 once the normal is made unit.
         ReferencePlane xPlusY2 = new ReferencePlane(new DoubleVector3D(1, 1, 0), Math.Sqrt(2));

         ReferenceLine line = z2.cut(xPlusY2);

         // The cut line must be orthogonal to both normals, so it runs in the xy plane,
         // perpendicular to (1,1).
         Assert.Equal(0, line.Direction.Dot(new DoubleVector3D(1, 1, 0)), 10);
         Assert.Equal(0, line.Direction.z, 10);
         foreach (double t in new double[] { 0, 5 })
         {
            // Points built from getScaledNormal plus t times the direction, for t of 0 and 5, must
            // lie on both planes.
            DoublePoint3D p = new DoublePoint3D(line.getScaledNormal());
            p.Add(t * line.Direction);
            Assert.Equal(0, z2.signedDistance(p), 10);
            Assert.Equal(0, xPlusY2.signedDistance(p), 10);
         }
      }

      /// <summary>
      /// The two rows are the same case, with the equal component in y or in x, so the cut runs
      /// along x or along y.
      /// </summary>
      [Theory]
      [InlineData(0, 3, 4, 0, 3, -4, 1, 0, 0)]
      [InlineData(3, 0, 4, 3, 0, -4, 0, 1, 0)]
      public void CutOfPlanesWithAnEqualNormalComponent(double ax, double ay, double az, double bx, double by, double bz, double dx, double dy, double dz)
      {
         // 0.6 y + 0.8 z = 1 and 0.6 y - 0.8 z = 1 meet in the line y = 5/3, z = 0 (x likewise)
         ReferencePlane first = new ReferencePlane(new DoubleVector3D(ax, ay, az), 1);
         ReferencePlane second = new ReferencePlane(new DoubleVector3D(bx, by, bz), 1);

         ReferenceLine line = first.cut(second);

         Assert.Equal(1, Math.Abs(line.Direction.Dot(new DoubleVector3D(dx, dy, dz))), 10);
         // (0,3,4)/5 gives 0.6 y + 0.8 z = 1; adding the two plane equations gives 1.2 y = 2, so y
         // = 5/3.
         Assert.Equal(5 / 3.0, line.DistFromOrigin, 10);
      }

      [Fact]
      public void CutOfPlanesThroughTheOriginIsAnAxis()
      {
         ReferencePlane x0 = new ReferencePlane(new DoubleVector3D(1, 0, 0), 0);
         ReferencePlane y0 = new ReferencePlane(new DoubleVector3D(0, 1, 0), 0);
         ReferencePlane z2 = new ReferencePlane(new DoubleVector3D(0, 0, 1), 2);

         ReferenceLine zAxis = x0.cut(y0);

         Assert.Equal(1, zAxis.Direction.z, 12);
         Assert.Equal(0, zAxis.DistFromOrigin, 12);
         // For a line through the origin Normal has length 0, so it is not a unit vector in that
         // case.
         Assert.Equal(0, zAxis.Normal.Length(), 12);
         // Parallel planes give null, whether their normals point the same way or opposite ways.
         Assert.Null(z2.cut(new ReferencePlane(new DoubleVector3D(0, 0, 1), 5)));
         Assert.Null(z2.cut(new ReferencePlane(new DoubleVector3D(0, 0, -1), 5)));
      }

      [Fact]
      public void DistancesProjectionAndReflections()
      {
         // x + y = 2
         ReferencePlane plane = new ReferencePlane(new DoubleVector3D(1, 1, 0), Math.Sqrt(2));
         DoublePoint3D p = new DoublePoint3D(3, 3, 1);

         // For (3,3,1): (3 + 3)/sqrt2 - sqrt2 = 2 sqrt2, positive on the side the normal points
         // to.
         Assert.Equal(2 * Math.Sqrt(2), plane.signedDistance(p), 10);
         Assert.Equal(2 * Math.Sqrt(2), plane.signedDistance(new FloatPoint3D(3, 3, 1)), 6);
         // (-1,-1,1) is -2 sqrt2 signed, so its absolute distance is 2 sqrt2.
         Assert.Equal(2 * Math.Sqrt(2), plane.absoluteDistance(new DoublePoint3D(-1, -1, 1)), 10);
         Assert.Equal(2 * Math.Sqrt(2), plane.absoluteDistance(new FloatPoint3D(-1, -1, 1)), 6);
         // Projection steps back 2 sqrt2 along the unit normal, (3,3,1) - (2,2,0) = (1,1,1);
         // reflection steps twice as far, to (-1,-1,1).
         AssertPoint(1, 1, 1, plane.projectToPlane(p));
         AssertPoint(-1, -1, 1, plane.reflectPointThroughPlane(p));
         DoubleVector3D reflected = plane.reflectVectorThroughPlane(new DoubleVector3D(1, 0, 0));
         // A direction is reflected without the plane offset: (1,0,0) - 2 * (1/sqrt2) *
         // (1,1,0)/sqrt2 = (0,-1,0).
         AssertPoint(0, -1, 0, new DoublePoint3D(reflected));
         DoubleVector3D inPlane = plane.getVectorInPlane();
         // The in-plane vector (-1,1,0)/sqrt2 is orthogonal to the normal.
         AssertPoint(-1 / Math.Sqrt(2), 1 / Math.Sqrt(2), 0, new DoublePoint3D(inPlane));
      }

      [Fact]
      public void CutWithALine()
      {
         ReferencePlane z2 = new ReferencePlane(new DoubleVector3D(0, 0, 1), 2);
         ReferenceLine crossing = new ReferenceLine(new DoublePoint3D(1, 1, 0), new DoublePoint3D(1, 1, 4));
         ReferenceLine parallel = new ReferenceLine(new DoublePoint3D(0, 0, 5), new DoublePoint3D(1, 0, 5));

         // The vertical line through (1,1) meets z = 2 at (1,1,2).
         AssertPoint(1, 1, 2, z2.cut(crossing, 1e-6));
         // A line parallel to the plane gives a point whose x is NaN rather than null.
         Assert.True(double.IsNaN(z2.cut(parallel, 1e-6).x));
      }

      [Fact]
      public void ShiftAndOrientation()
      {
         ReferencePlane plane = new ReferencePlane(new DoubleVector3D(0, 0, 1), new DoublePoint3D(5, 2, 3));
         // Shifting by 2 moves the plane along its normal: the distance goes from 3 to 5 and the
         // plane point's z from 3 to 5.
         plane.shiftPlane(2);
         Assert.Equal(5, plane.DistanceToOrigin, 12);
         AssertPoint(5, 2, 5, plane.PlanePoint);

         // Flipping negates both the normal and the distance, so the plane keeps the same points.
         plane.switchNormalVector();
         Assert.Equal(-5, plane.DistanceToOrigin, 12);
         Assert.Equal(-1, plane.Normal.z, 12);

         // calcHessianNormalForm turns the normal back so the distance is positive again.
         plane.calcHessianNormalForm();
         Assert.Equal(5, plane.DistanceToOrigin, 12);
         Assert.Equal(1, plane.Normal.z, 12);
      }
   }
}
