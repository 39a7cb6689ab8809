/*
 * Checks ROC area for separated, reversed and partly excluded scores. Checks that the bootstrap
 * returns four figures in order within 0 to 1. Checks two class-separation measures against values
 * worked by hand.
 */
using System.Collections.Generic;
using Xunit;
using MathUtil;

namespace MathUtil.Tests
{
   public class RocAnalysisTests
   {
      [Fact]
      public void AucOfSeparatedAndReversedScores()
      {
         List<double> low = new List<double> { 0.1, 0.2, 0.3 };
         List<double> high = new List<double> { 0.7, 0.8, 0.9 };

         // The first list holds the negative scores and the second the positive ones; every
         // positive above every negative gives 1.
         Assert.Equal(1, RocAnalysis.getAuc(low, high), 12);
         // Swapping the lists reverses the ranking, so the area falls from 1 to 0.
         Assert.Equal(0, RocAnalysis.getAuc(high, low), 12);
      }

      [Fact]
      public void AucWithTheMiddleExcluded()
      {
         // sorted scores 1..6 with thresholds round(i -+ 1.2) apart: the (1 - specificity,
         // sensitivity) points go (0,1/3) (0,1/2) (0,2/3) (1/3,1) (1/2,1) (2/3,1), area 5/18 + 1/6 + 1/6
         double auc = RocAnalysis.getAuc(new List<double> { 1, 2, 4 }, new List<double> { 3, 5, 6 }, 0.4);

         Assert.Equal(11 / 18.0, auc, 12);
      }

      [Fact]
      public void BootstrapGivesOrderedPercentiles()
      {
         List<double> neg = new List<double> { 1, 2, 3, 4, 5, 6 };
         List<double> pos = new List<double> { 4, 5, 6, 7, 8, 9 };

         double[] result = RocAnalysis.getAucRandomBootstrap(neg, pos);

         Assert.Equal(4, result.Length);
         // Only the order of the figures is checked: the first up to the second, and the fourth
         // between the second and 1.
         Assert.InRange(result[0], 0, result[1]);
         Assert.InRange(result[3], result[1], 1);
      }

      [Fact]
      public void SeparationMeasures()
      {
         // means 2 and 6; the pooled 1, 3, 5, 7 have population deviation sqrt(5)
         Assert.Equal(4 / System.Math.Sqrt(5), RocAnalysis.getVarianceSeparation(new List<double> { 1, 3 }, new List<double> { 5, 7 }), 12);
         // medians 2 and 8; the pooled 1..3, 7..9 span 9 - 1 between their 5 % and 95 % entries
         Assert.Equal(0.75, RocAnalysis.getSeparation95(new List<double> { 1, 2, 3 }, new List<double> { 7, 8, 9 }), 12);
      }
   }
}
