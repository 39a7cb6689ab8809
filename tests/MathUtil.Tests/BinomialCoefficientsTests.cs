/*
 * Checks BinomialCoefficients, with each expected value worked out by hand. It covers the
 * coefficient rows, their normalised weights and binomial smoothing of doubles, points and
 * vectors. Constant input must come back unchanged, and a middle value must equal the weighted sum
 * of its neighbours. At the ends the tests tell pinning, which repeats the end element, apart from
 * mirroring, which reflects the list about its end, including a list shorter than the kernel.
 */
using System.Collections.Generic;
using Xunit;
using Geometry;
using MathUtil;

namespace MathUtil.Tests
{
   public class BinomialCoefficientsTests
   {
      [Fact]
      public void RowsAndNormalisedWeights()
      {
         // A size n gives row n - 1 of Pascal's triangle, so 5 gives 1, 4, 6, 4, 1.
         Assert.Equal(new[] { 1 }, new BinomialCoefficients(1).getBinomialCoefficients());
         Assert.Equal(new[] { 1, 2, 1 }, new BinomialCoefficients(3).getBinomialCoefficients());
         Assert.Equal(new[] { 1, 4, 6, 4, 1 }, new BinomialCoefficients(5).getBinomialCoefficients());
         // Normalising divides by the row sum 2^(n-1), so size 3 divides by 4 and size 5 by 16,
         // and the weights sum to 1.
         Assert.Equal(new[] { 1.0 }, new BinomialCoefficients(1).getBinomialCoefficientsNormalized());
         Assert.Equal(new[] { 0.25, 0.5, 0.25 }, new BinomialCoefficients(3).getBinomialCoefficientsNormalized());
         Assert.Equal(new[] { 1 / 16.0, 4 / 16.0, 6 / 16.0, 4 / 16.0, 1 / 16.0 }, new BinomialCoefficients(5).getBinomialCoefficientsNormalized());
      }

      [Fact]
      public void SmoothingAConstantListReturnsIt()
      {
         List<DoubleVector3D> line = new List<DoubleVector3D>();
         for (int i = 0; i < 4; i++)
         {
            line.Add(new DoubleVector3D(1, 2, 3));
         }

         // Because the weights sum to 1, a constant stays as it is, even with a kernel of 5 on a
         // 4-element array.
         Assert.Equal(new[] { 2.0, 2, 2, 2 }, BinomialCoefficients.smoothDataArrayBinomial(new[] { 2.0, 2, 2, 2 }, 5));
         // Each component of every vector is expected to keep its value.
         Assert.All(BinomialCoefficients.smoothVectorListBinomial(line, 3), v => Assert.Equal(new[] { 1.0, 2, 3 }, new[] { v.x, v.y, v.z }));
      }

      [Fact]
      public void SmoothedValueIsTheWeightedNeighbourhood()
      {
         List<double> data = new List<double> { 0, 4, 8, 0, 16 };

         List<double> smoothed = BinomialCoefficients.smoothDataListBinomial(data, 3);

         // 0.25*4 + 0.5*8 + 0.25*0 in the middle; at the start index -1 is clamped to 0
         Assert.Equal(5, smoothed[2]);
         // Smoothing a single position must agree with the whole-list result at index 2.
         Assert.Equal(5, BinomialCoefficients.smoothDataListAtPosBinomial(data, 2, 3));
         // Index 0 reads indices 0, 0 and 1: 0.25*0 + 0.5*0 + 0.25*4 = 1.
         Assert.Equal(1, smoothed[0]);
      }

      [Fact]
      public void PointListEndsArePinnedOrMirrored()
      {
         List<DoublePoint3D> points = new List<DoublePoint3D>();
         foreach (double x in new double[] { 0, 1, 2, 3, 10 })
         {
            points.Add(new DoublePoint3D(x, 0, 0));
         }

         // offsets -2..2 at the first point: pinned reads x0, x0, x0, x1, x2; mirrored x2, x1, x0, x1, x2
         DoublePoint3D pinned = BinomialCoefficients.smoothPointListBinomial(points, 5, BinomialCoefficients.EndHandling.EndPinning)[0];
         DoublePoint3D mirrored = BinomialCoefficients.smoothPointListBinomial(points, 5, BinomialCoefficients.EndHandling.Mirroring)[0];

         // Pinned sum with weights 1, 4, 6, 4, 1: 0 + 0 + 0 + 4*1 + 1*2 = 6, over 16.
         Assert.Equal((4 * 1 + 1 * 2) / 16.0, pinned.x);
         // Mirrored sum: 1*2 + 4*1 + 6*0 + 4*1 + 1*2 = 12, over 16.
         Assert.Equal((1 * 2 + 4 * 1 + 4 * 1 + 1 * 2) / 16.0, mirrored.x);
         // Smoothing one position with no end option is expected to pin the ends, giving 6/16
         // here.
         Assert.Equal(pinned.x, BinomialCoefficients.smoothPointListAtPosBinomial(points, 0, 5).x);
         List<DoubleVector3D> vectors = points.ConvertAll(p => new DoubleVector3D(p));
         // The vector variant must give the same 6/16 at the first element.
         Assert.Equal(pinned.x, BinomialCoefficients.smoothVectorListAtPosBinomial(vectors, 0, 5).x);
      }

      [Fact]
      public void MirroringOnAListShorterThanTheKernelStaysInTheList()
      {
         // Two points are fewer than the kernel's five, so one reflection is not enough to reach
         // every offset.
         List<DoublePoint3D> points = new List<DoublePoint3D> { new DoublePoint3D(0, 0, 0), new DoublePoint3D(4, 0, 0) };

         List<DoublePoint3D> mirrored = BinomialCoefficients.smoothPointListBinomial(points, 5, BinomialCoefficients.EndHandling.Mirroring);

         // at the first point offsets -2..2 read x1, x1, x0, x1, x0 (mirrors past an end pinned to it)
         Assert.Equal((1 * 4 + 4 * 4 + 4 * 4) / 16.0, mirrored[0].x);
         // at the second point they read x1, x0, x1, x0, x0
         Assert.Equal((1 * 4 + 6 * 4) / 16.0, mirrored[1].x);
      }
   }
}
