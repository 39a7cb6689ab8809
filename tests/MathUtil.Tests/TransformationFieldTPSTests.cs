/*
 * Tests that the thin-plate-spline warp built from paired source and target landmarks interpolates
 * them and reproduces an affine map. The tests check this in both the 2D and 3D function types,
 * and check that mismatched input lengths are rejected. Fixed landmark arrays are shared by all
 * tests, and results are compared by point distance to nine decimal places.
 */
using System;
using System.Linq;
using Xunit;
using Geometry;
using MathUtil.Transformation;

namespace MathUtil.Tests
{
   public class TransformationFieldTPSTests
   {
      private static DoublePoint3D P(double x, double y, double z)
      {
         return new DoublePoint3D(x, y, z);
      }

      /// <summary>
      /// The first four 2D sources are the unit-square corners, so a count of 4 uses only those;
      /// all 2D points lie in z = 0.
      /// </summary>
      private static readonly DoublePoint3D[] source2D = { P(0, 0, 0), P(1, 0, 0), P(0, 1, 0), P(1, 1, 0), P(0.5, 0.5, 0), P(2, 0, 0), P(0, 2, 0) };
      private static readonly DoublePoint3D[] target2D = { P(0, 0, 0), P(1, 0, 0), P(0, 1, 0), P(1.5, 1.5, 0), P(0.6, 0.4, 0), P(2, 0.2, 0), P(0.1, 2, 0) };
      private static readonly DoublePoint3D[] source3D = { P(0, 0, 0), P(1, 0, 0), P(0, 1, 0), P(0, 0, 1), P(1, 1, 1) };
      private static readonly DoublePoint3D[] target3D = { P(0, 0, 0.1), P(1, 0, 0), P(0, 1.2, 0), P(0, 0, 1), P(1.5, 1, 1) };

      [Theory]
      [InlineData(4, TransformationFieldTPS.FUNCTION_TYPE_BOOKSTEIN2D)]
      [InlineData(7, TransformationFieldTPS.FUNCTION_TYPE_BOOKSTEIN2D)]
      [InlineData(5, TransformationFieldTPS.FUNCTION_TYPE_BOOKSTEIN3D)]
      public void SourceLandmarksMapOntoTheirTargets(int count, int functionType)
      {
         bool is3D = functionType == TransformationFieldTPS.FUNCTION_TYPE_BOOKSTEIN3D;
         // Take(count) uses a prefix of the shared landmarks, so one pair of arrays serves several
         // landmark counts.
         DoublePoint3D[] source = (is3D ? source3D : source2D).Take(count).ToArray();
         DoublePoint3D[] target = (is3D ? target3D : target2D).Take(count).ToArray();

         TransformationFieldTPS warp = new TransformationFieldTPS(source, target, functionType);

         for (int i = 0; i < count; i++)
         {
            Assert.Equal(0, warp.transform(source[i]).Distance(target[i]), 9);
         }
      }

      [Fact]
      public void TwoArgumentWarpMapsLandmarksOntoTheirTargets()
      {
         // With no function type given, the warp is still expected to hit all seven 2D targets.
         TransformationFieldTPS warp = new TransformationFieldTPS(source2D, target2D);

         for (int i = 0; i < source2D.Length; i++)
         {
            Assert.Equal(0, warp.transform(source2D[i]).Distance(target2D[i]), 9);
         }
      }

      [Theory]
      [InlineData(TransformationFieldTPS.FUNCTION_TYPE_BOOKSTEIN2D)]
      [InlineData(TransformationFieldTPS.FUNCTION_TYPE_BOOKSTEIN3D)]
      public void AffinelyRelatedLandmarksGiveThatMap(int functionType)
      {
         bool is3D = functionType == TransformationFieldTPS.FUNCTION_TYPE_BOOKSTEIN3D;
         // 2D: (2x + y + 1, y - 1, 0); 3D: (2x + y + 1, y + z/2 - 1, 3z + 2)
         Func<DoublePoint3D, DoublePoint3D> map = p => is3D ? P(2 * p.x + p.y + 1, p.y + 0.5 * p.z - 1, 3 * p.z + 2) : P(2 * p.x + p.y + 1, p.y - 1, 0);
         DoublePoint3D[] source = is3D ? source3D : source2D;

         // Targets are the affine image of the sources, so the warp is expected to equal that map
         // at non-landmark points too.
         TransformationFieldTPS warp = new TransformationFieldTPS(source, source.Select(map).ToArray(), functionType);

         DoublePoint3D between = is3D ? P(0.5, 0.25, 0.5) : P(0.5, 0.25, 0);
         // Tracing the map at (0.5, 0.25, 0.5): x gives 1 + 0.25 + 1 = 2.25, y gives 0.25 + 0.25 -
         // 1 = -0.5, z gives 1.5 + 2 = 3.5.
         DoublePoint3D expected = is3D ? P(2.25, -0.5, 3.5) : P(2.25, -0.75, 0);
         Assert.Equal(0, warp.transform(between).Distance(expected), 9);
      }

      [Fact]
      public void MismatchedLandmarksOrRegParasThrow()
      {
         // Assert.Throws matches the exact type Exception, not a subclass; here six targets face
         // seven sources.
         Assert.Throws<Exception>(() => new TransformationFieldTPS(source2D, target2D.Take(6).ToArray(), TransformationFieldTPS.FUNCTION_TYPE_BOOKSTEIN2D));
         // A fourth argument of three values against seven landmarks must also throw.
         Assert.Throws<Exception>(() => new TransformationFieldTPS(source2D, target2D, TransformationFieldTPS.FUNCTION_TYPE_BOOKSTEIN2D, new double[3]));
      }
   }
}
