/*
 * Checks the 3x3 covariance classes against hand-worked values. Points added as a list or with
 * weights, and a matrix given directly, must give the expected sample covariance, mean and entry
 * count. They must also give eigenvalues from largest down and eigenvectors along the known axes.
 * The projection tests remove a direction from a given matrix, or from added points before the
 * matrix is read, and check the eigenvalues that remain.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Geometry;
using MathUtil;

namespace MathUtil.Tests
{
   public class CovarianceTests
   {
      [Fact]
      public void PointsGiveTheirCovarianceAndEigenSystem()
      {
         // +-(2,2,0), +-(1,-1,0), +-(0,0,1): mean 0, sums xx = yy = 10, xy = 6, zz = 2; over n-1 = 5
         CovarianceMatrix3x3 cov = new CovarianceMatrix3x3();
         cov.AddAll(new List<DoublePoint3D> {
            new DoublePoint3D(2, 2, 0), new DoublePoint3D(-2, -2, 0), new DoublePoint3D(1, -1, 0),
            new DoublePoint3D(-1, 1, 0), new DoublePoint3D(0, 0, 1), new DoublePoint3D(0, 0, -1) });

         double[,] mat = cov.GetMat();
         Assert.Equal(2, mat[0, 0], 10);
         Assert.Equal(2, mat[1, 1], 10);
         Assert.Equal(0.4, mat[2, 2], 10);
         // Both off-diagonal cells hold 1.2, so the matrix is read back symmetric.
         Assert.Equal(1.2, mat[0, 1], 10);
         Assert.Equal(1.2, mat[1, 0], 10);
         Assert.Equal(0, mat[0, 2], 10);
         // eigenvalues 2 + 1.2, 2 - 1.2 and 0.4, with axes (1,1,0), (1,-1,0) and (0,0,1)
         double[] ev = cov.GetEigenvals();
         Assert.Equal(3.2, ev[0], 10);
         Assert.Equal(0.8, ev[1], 10);
         Assert.Equal(0.4, ev[2], 10);
         DoubleVector3D[] axes = cov.GetEigenVectors();
         // Eigenvectors are compared through the absolute dot product with the unit axis, so
         // either sign of the returned vector passes.
         Assert.Equal(1, Math.Abs(axes[0].Dot(new DoubleVector3D(1, 1, 0).Normalized())), 10);
         Assert.Equal(1, Math.Abs(axes[1].Dot(new DoubleVector3D(1, -1, 0).Normalized())), 10);
         Assert.Equal(1, Math.Abs(axes[2].z), 10);
      }

      [Fact]
      public void SymmetricMatrixGivesTheSameEigenvalues()
      {
         // This is the matrix the six points above produce, so the same eigenvalues must come out
         // without any points added.
         CovarianceMatrix3x3 cov = new CovarianceMatrix3x3(new double[,] { { 2, 1.2, 0 }, { 1.2, 2, 0 }, { 0, 0, 0.4 } });

         double[] ev = cov.GetEigenvals();

         Assert.Equal(3.2, ev[0], 10);
         Assert.Equal(0.8, ev[1], 10);
         Assert.Equal(0.4, ev[2], 10);
      }

      [Fact]
      public void WeightedPointsGiveTheWeightedMeanAndCovariance()
      {
         CovarianceMatrix3x3 cov = new CovarianceMatrix3x3();

         cov.AddWeighted(new DoublePoint3D(0, 0, 0), 1);
         cov.AddWeighted(new DoublePoint3D(2, 0, 0), 3);

         // W = 4, sum x = 6, sum x^2 = 12: mean 1.5, (12 - 36/4)/(4 - 1) = 1
         Assert.Equal(new[] { 1.5, 0, 0 }, cov.GetMean());
         Assert.Equal(1, cov.GetMat()[0, 0], 12);
         // The entry count is the sum of the weights, 1 + 3, not the two calls.
         Assert.Equal(4, cov.GetNrEntries());
      }

      [Fact]
      public void ProjectingOutAnAxisZeroesItsEigenvalue()
      {
         CovarianceMatrix cov = new CovarianceMatrix(new double[,] { { 4, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0.5 } });
         // A diagonal matrix has its diagonal as eigenvalues, listed from largest down.
         Assert.Equal(new[] { 4, 1, 0.5 }, cov.GetEigenvals());

         // The vector has length 2, yet the x eigenvalue 4 drops to exactly 0 and the others move
         // up a place, so only its direction matters.
         cov.projectOutVectorFromMat(new DoubleVector3D(2, 0, 0));

         Assert.Equal(new[] { 1, 0.5, 0 }, cov.GetEigenvals());
      }

      [Fact]
      public void FullMatrixIsKeptSymmetricAndProjected()
      {
         // (1,1,0)/sqrt2 is an axis of this matrix with eigenvalue 3; projecting it out leaves
         // [[0.5,-0.5,0],[-0.5,0.5,0],[0,0,1]]
         CovarianceMatrix cov = new CovarianceMatrix(new double[,] { { 2, 1, 0 }, { 1, 2, 0 }, { 0, 0, 1 } });

         // The lower cell mirrors the upper one straight after construction.
         Assert.Equal(1, cov.GetMat()[1, 0]);
         // The unnormalised (1,1,0) is passed, and the expected cells match removing the unit
         // direction (1,1,0)/sqrt2.
         cov.projectOutVectorFromMat(new DoubleVector3D(1, 1, 0));

         double[,] mat = cov.GetMat();
         Assert.Equal(0.5, mat[0, 0], 12);
         Assert.Equal(-0.5, mat[0, 1], 12);
         Assert.Equal(-0.5, mat[1, 0], 12);
         Assert.Equal(1, mat[2, 2], 12);
      }

      [Fact]
      public void AddedPointsCanBeProjectedBeforeTheMatrixIsRead()
      {
         // (1,0,0), (-1,0,0), (0,1,1): over n-1 = 2 the matrix is [[1,0,0],[0,1/3,1/3],[0,1/3,1/3]];
         // without x its eigenvalues are 2/3, 0, 0
         CovarianceMatrix cov = new CovarianceMatrix();
         cov.Add(new double[] { 1, 0, 0 });
         cov.Add(new double[] { -1, 0, 0 });
         cov.Add(new double[] { 0, 1, 1 });

         // The projection comes before the matrix is first read, and the eigenvalues below still
         // reflect all three added points.
         cov.projectOutVectorFromMat(new DoubleVector3D(1, 0, 0));

         double[] ev = cov.GetEigenvals();
         // The yz block [[1/3,1/3],[1/3,1/3]] has trace 2/3 and determinant 0, which gives its
         // eigenvalues 2/3 and 0.
         Assert.Equal(2 / 3.0, ev[0], 12);
         Assert.Equal(0, ev[1], 12);
      }
   }
}
