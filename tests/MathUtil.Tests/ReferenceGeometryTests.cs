using System;
using Xunit;
using Geometry;
using MathUtil.GeometryReference;

namespace MathUtil.Tests
{
   public class ReferencePlaneTests
   {
      [Fact]
      public void CutOfTwoPlanesLiesInBoth()
      {
         ReferencePlane z2 = new ReferencePlane(new DoubleVector3D(0, 0, 1), 2);
         ReferencePlane xPlusY2 = new ReferencePlane(new DoubleVector3D(1, 1, 0), Math.Sqrt(2));

         ReferenceLine line = z2.cut(xPlusY2);

         Assert.Equal(0, line.Direction.Dot(new DoubleVector3D(1, 1, 0)), 10);
         Assert.Equal(0, line.Direction.z, 10);
         foreach (double t in new double[] { 0, 5 })
         {
            DoublePoint3D p = new DoublePoint3D(line.getScaledNormal());
            p.Add(t * line.Direction);
            Assert.Equal(0, z2.signedDistance(p), 10);
            Assert.Equal(0, xPlusY2.signedDistance(p), 10);
         }
      }
   }
}
