/*
 * Checks random deviates for range, mean and deviation. Checks a one-dimensional sample set for
 * its statistics, median, empirical CDF, behaviour after clearing and a large size. Checks a table
 * of named sets for per-name and overall means and ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Geometry;
using MathUtil;

namespace MathUtil.Tests
{
   public class RandomNumberGeneratorTests
   {
      [Fact]
      public void DeviatesHaveTheirBoundsMeanAndDeviation()
      {
         RandomNumberGenerator rng = new RandomNumberGenerator();

         // Each of 1000 uniform draws must lie in [2, 5].
         Assert.All(Enumerable.Range(0, 1000).Select(i => rng.UniformDeviate(2, 5)), u => Assert.InRange(u, 2, 5));
         RandomSet1D normal = new RandomSet1D();
         for (int i = 0; i < 20000; i++)
         {
            normal.add(rng.NormalDeviate(3, 2));
         }
         // With 20000 draws the standard error of the mean is 2/sqrt(20000), about 0.014, so the
         // 0.1 bounds leave wide room.
         Assert.InRange(normal.getMeanVal(), 2.9, 3.1);
         Assert.InRange(normal.getStdDev(), 1.9, 2.1);
      }
   }

   public class RandomSet1DTests
   {
      [Fact]
      public void StatisticsMedianAndCdfOfAKnownList()
      {
         RandomSet1D set = new RandomSet1D("known");
         foreach (double v in new double[] { 4, 1, 3, 2, 10 })
         {
            set.add(v);
         }

         Assert.Equal(1, set.getMinVal());
         Assert.Equal(10, set.getMaxVal());
         Assert.Equal(4, set.getMeanVal());
         // E[x^2] - E[x]^2 = 130/5 - 16
         Assert.Equal(10, set.getVariance(), 12);
         // Sorted, the values are 1, 2, 3, 4, 10, and the middle of five is 3.
         Assert.Equal(3, set.getMedianVal());
         List<DoublePoint2D> cdf = set.getCDFPointList();
         Assert.Equal(new double[] { 1, 2, 3, 4, 10 }, cdf.Select(p => p.x));
         // Each of the five points raises the CDF by 1/5; rounding to 12 places strips float error
         // from the sums.
         Assert.Equal(new double[] { 0.2, 0.4, 0.6, 0.8, 1.0 }, cdf.Select(p => Math.Round(p.y, 12)));

         set.clear(true);
         Assert.Equal(0, set.getNrOfSamples());
         // clear(true) empties the samples, but getMeanVal still returns 4, so the mean is not
         // reset with them.
         Assert.Equal(4, set.getMeanVal());
         set.add(2);
         set.add(1);
         // an even count takes the upper middle value
         Assert.Equal(2, set.getMedianVal());
      }

      [Fact]
      public void LargeSetsKeepEverySampleAndTheirVariance()
      {
         RandomSet1D set = new RandomSet1D();
         for (int i = 0; i < 200000; i++)
         {
            set.add(i % 2 * 2);
         }

         // values 0 and 2 in equal numbers: mean 1, E[x^2] - E[x]^2 = 2 - 1
         Assert.Equal(1, set.getVariance(), 12);
         // All 200000 values appear in the sorted list.
         Assert.Equal(200000, set.getSortedValueList().Count);
      }

      [Fact]
      public void TableOfNamedSets()
      {
         RandomSet1DTable table = new RandomSet1DTable();
         // An empty table gives null, not an empty list.
         Assert.Null(table.getRandomSetsSortedByMeanVal());

         table.add(10, "b");
         table.add(1, "a");
         table.add(3, "a");

         Assert.Equal(2, table.meanVal("a"));
         // A name never added gives NaN.
         Assert.True(double.IsNaN(table.meanVal("c")));
         // The mean of the per-name means, 2 for a and 10 for b, is 6, not the overall mean 14/3.
         Assert.Equal(6, table.meanMeanVal());
         Assert.Equal(new[] { "a", "b" }, table.getRandomSetsSortedByMeanVal().Select(s => s.getName()));
      }
   }
}
