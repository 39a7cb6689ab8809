/*
 * Builds two contours of two points each and gathers them in a contour set. Then checks the
 * contour count, the order of the flattened points, that a point changed after adding leaves the
 * set unchanged, and the centre of all points.
 */
using Xunit;
using Geometry;
using MathUtil;

namespace MathUtil.Tests
{
   public class ContourTests
   {
      [Fact]
      public void ContourSetCollectsPointsAndCenter()
      {
         Contour first = new Contour();
         DoublePoint3D p = new DoublePoint3D(0, 0, 0);
         first.addPoint(p);
         first.addPoint(new DoublePoint3D(2, 0, 0));
         Contour second = new Contour();
         second.addPoint(new DoublePoint3D(0, 2, 0));
         second.addPoint(new DoublePoint3D(2, 2, 4));
         ContourSet set = new ContourSet();
         set.addContour(first);
         set.addContour(second);
         // addPoint keeps a copy
         p.x = 100;

         DoublePoint3D[] all = set.getAllContourPoints();

         Assert.Equal(2, set.getNrOfContours());
         Assert.Equal(2, set.getContour(1).getNrOfPoints());
         // Points come out contour by contour in the order added, so the x values read 0, 2 from
         // the first contour and then 0, 2 from the second.
         Assert.Equal(new double[] { 0, 2, 0, 2 }, new[] { all[0].x, all[1].x, all[2].x, all[3].x });
         Assert.Equal(4, all[3].z);
         DoublePoint3D center = set.getCenter();
         // The mean of (0,0,0), (2,0,0), (0,2,0) and (2,2,4) is (4/4, 4/4, 4/4) = (1,1,1); had the
         // changed x of 100 been kept, the mean x would be 104/4 = 26.
         Assert.Equal(new double[] { 1, 1, 1 }, new[] { center.x, center.y, center.z });
      }
   }
}
