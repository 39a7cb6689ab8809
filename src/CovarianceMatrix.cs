/*
 * Accumulates sums of sample vectors, optionally weighted, and derives from them the sample
 * covariance matrix, the mean and an eigen decomposition. Add and AddWeighted only grow sumW, sum1
 * and the upper triangle of sum2. CalcMat turns these sums into the matrix on demand, and
 * CalcEigen passes that matrix to NRCjacobi. The matrix, the decomposition and accumVar are cached
 * and rebuilt lazily: recalculate and its aliases clear the flags, and the getters recompute
 * whatever is missing. A matrix can also be supplied directly, bypassing the sums.
 */
using System;

namespace MathUtil
{
   public class CovarianceMatrix
   {
      int size; //size of the data nrs in one VecTuple
      /// <summary>
      /// sumW counts the added vectors, or sums their weights when AddWeighted is used. sum1 holds
      /// per-component sums and sum2 pairwise products, with only entries where j ≥ i filled.
      /// </summary>
      double sumW;
      double[] sum1;
      double[,] sum2;

      double[,] mat;

      double[] accumVar;

      private NRCjacobi jacobi = null;
      private bool calculated = false;

      public CovarianceMatrix()
      {
      }

      public CovarianceMatrix(int size)
      {
         this.size = size;
         sum1 = new double[size];
         sum2 = new double[size, size];
      }

      /// <summary>
      /// The upper triangle of m is copied and mirrored into the lower one. Because calculated is
      /// set, CalcMat never runs, so the jacobi step sees this symmetric matrix.
      /// </summary>
      public CovarianceMatrix(double[,] m) : this(m.GetLength(0))
      {
         this.mat = new double[m.GetLength(0), m.GetLength(1)];
         for (int i = 0; i < m.GetLength(0); i++)
         {
            for (int j = i; j < m.GetLength(1); j++)
            {
               this.mat[i, j] = this.mat[j, i] = m[i, j];
            }
         }
         this.calculated = true;
         this.jacobi = null;
      }


      public void Add(double[] vec)
      {
         // A default-constructed instance takes its size from the first vector. Later vectors need
         // at least size entries, and any extra entries are ignored.
         if (this.size <= 0)
         {
            this.size = vec.Length;
            this.sum1 = new double[this.size];
            this.sum2 = new double[this.size, this.size];
         }

         // Adding data does not clear calculated, jacobi or accumVar, so results computed earlier
         // stay in place until recalculate, refresh or update is called.
         this.sumW++;
         for (int i = 0; i < this.size; i++)
         {
            this.sum1[i] += vec[i];
            for (int j = i; j < this.size; j++)
            {
               this.sum2[i, j] += vec[i] * vec[j];
            }
         }
      }

      public void AddWeighted(double[] vec, double w)
      {
         if (this.size <= 0)
         {
            this.size = vec.Length;
            this.sum1 = new double[this.size];
            this.sum2 = new double[this.size, this.size];
         }

         this.sumW += w;
         for (int i = 0; i < this.size; i++)
         {
            this.sum1[i] += w * vec[i];
            for (int j = i; j < this.size; j++)
            {
               this.sum2[i, j] += w * vec[i] * vec[j];
            }
         }
      }

      public void refresh()
      {
         this.recalculate();
      }

      public void update()
      {
         this.recalculate();
      }
      /// <summary>
      /// Only clears the caches. The next getter rebuilds the matrix from the sums and then the
      /// eigen results from that matrix.
      /// </summary>
      public void recalculate()
      {
         //mark as not calculated:
         this.calculated = false;
         this.jacobi = null;
         this.accumVar = null;
      }
      public void CalcMat()
      {
         this.accumVar = null;
         this.mat = new double[this.size, this.size];
         for (int i = 0; i < this.size; i++)
         {
            for (int j = i; j < this.size; j++)
            {
               // Sample covariance (Σxᵢxⱼ − Σxᵢ·Σxⱼ/W)/(W − 1), mirrored into the lower triangle.
               // For example, 1-D samples 1 and 3 give (10 − 4·4/2)/(2 − 1) = 2. With W = 1 the
               // divisor is zero.
               this.mat[i, j] = this.mat[j, i] = (this.sum2[i, j] - this.sum1[i] * this.sum1[j] / this.sumW) / (this.sumW - 1);
            }
         }
         this.calculated = true;
      }

      public void projectOutVectorFromMat(Geometry.DoubleVector3D v)
      {
         // Calling GetMat first ensures mat exists. Any shape other than 3×3 leaves the matrix
         // untouched.
         if (this.GetMat().GetLength(0) != 3 || this.mat.GetLength(1) != 3)
         {
            return;
         }

         v.Normalize();
         // The cached eigen results describe the old matrix, so they are cleared.
         this.jacobi = null;
         this.accumVar = null;
         // Pij = I − v vᵀ for the unit v. Left-multiplying mat by it projects each column of mat
         // onto the plane perpendicular to v.
         double[,] Pij = new double[3, 3];
         Pij[0, 0] = 1.0 - v.x * v.x;
         Pij[1, 1] = 1.0 - v.y * v.y;
         Pij[2, 2] = 1.0 - v.z * v.z;

         Pij[0, 1] = -v.x * v.y;
         Pij[0, 2] = -v.x * v.z;
         Pij[1, 2] = -v.y * v.z;

         Pij[1, 0] = Pij[0, 1];
         Pij[2, 0] = Pij[0, 2];
         Pij[2, 1] = Pij[1, 2];

         double[,] erg = new double[3, 3];

         for (int i = 0; i < 3; i++)
         {
            for (int j = 0; j < 3; j++)
            {
               for (int k = 0; k < 3; k++)
               {
                  erg[i, j] += Pij[i, k] * this.mat[k, j];
               }
            }
         }
         // calculated stays true, so later eigen results use this projected matrix rather than one
         // rebuilt from the sums.
         this.mat = erg;
      }

      public void CalcAccumulatedVariance()
      {
         if (this.accumVar != null)
         {
            return;
         }

         // accumVar[i] ends up as the square root of the sum of all eigenvalues after index i, in
         // the order NRCjacobi returns them. For example, eigenvalues 4, 1, 0 give prefix sums 4,
         // 5, 5 and therefore results √1 = 1, √0, √0.
         this.CalcEigen();
         this.accumVar = new double[this.size];
         double sum = 0;
         double[] evArray = this.jacobi.getEigenvalues();
         for (int i = 0; i < this.size; i++)
         {
            this.accumVar[i] = evArray[i];
            sum += evArray[i];
         }
         Math.Sqrt(sum);

         for (int i = 1; i < this.size; i++)
         {
            this.accumVar[i] += this.accumVar[i - 1];
         }

         for (int i = 0; i < this.size; i++)
         {
            this.accumVar[i] = Math.Sqrt(sum - this.accumVar[i]);
         }
      }
      protected void CalcEigen()
      {
         // Builds whatever is missing, in order: first the matrix from the sums, then the
         // decomposition. All eigen getters reuse the decomposition until it is cleared.
         if (!this.calculated)
         {
            this.CalcMat();
         }
         if (this.jacobi == null)
         {
            this.jacobi = new NRCjacobi(this.mat);
         }
      }

      public double[][] GetEigenVectorsAsDoubleArray()
      {
         this.CalcEigen();
         return this.jacobi.getEigenvectors();
      }

      public Geometry.DoubleVector3D[] GetEigenVectors()
      {
         // Needs at least three inner arrays of three entries each; each inner array becomes one
         // vector.
         double[][] eigenvs = GetEigenVectorsAsDoubleArray();

         return new Geometry.DoubleVector3D[3] { new Geometry.DoubleVector3D(eigenvs[0][0], eigenvs[0][1], eigenvs[0][2]),
                                                 new Geometry.DoubleVector3D(eigenvs[1][0], eigenvs[1][1], eigenvs[1][2]),
                                                 new Geometry.DoubleVector3D(eigenvs[2][0], eigenvs[2][1], eigenvs[2][2])};
      }

      public double[,] GetMat()
      {
         if (!this.calculated)
         {
            this.CalcMat();
         }
         return this.mat;
      }

      public double[] GetEigenvals()
      {
         this.CalcEigen();
         return this.jacobi.getEigenvalues();
      }

      public double[] RecalculateEigenvals()
      {
         // Discards both caches, so the matrix is rebuilt from the sums even when it was supplied
         // directly or projected.
         this.calculated = false;
         this.jacobi = null;
         this.CalcEigen();
         return this.jacobi.getEigenvalues();
      }

      public double[] GetEigenvalsSqrt()
      {
         this.CalcEigen();
         return this.jacobi.getEigenvaluesSqrt();
      }

      public double[] GetMean()
      {
         // Divides by sumW, so with nothing added the entries are NaN.
         double[] erg = new double[this.sum1.Length];
         for (int i = 0; i < this.sum1.Length; i++)
         {
            erg[i] = this.sum1[i] / this.sumW;
         }
         return erg;
      }
      public string toString()
      {
         CalcEigen();
         return "CovarianceMatrix\n" + this.jacobi.toString();
      }
      public double GetNrEntries()
      {
         return this.sumW;
      }
   }
}
