using System;

namespace MathUtil
{
   public static class Maths
   {
      /// <summary>
      /// Solves A u = lambda B u for symmetric A and symmetric positive definite B, both n x n and
      /// row-major, n = evals.Length. The eigenvalues go ascending into evals and eigenvector k into
      /// column k of U. Returns false when B is not positive definite.
      /// </summary>
      public static bool geneigen(double[] A, double[] B, double[] evals, double[] U)
      {
         int n = evals.Length;
         // Cholesky factor B = L L^T.
         double[,] L = new double[n, n];
         for (int i = 0; i < n; i++)
         {
            for (int j = 0; j <= i; j++)
            {
               double sum = B[i * n + j];
               for (int k = 0; k < j; k++)
               {
                  sum -= L[i, k] * L[j, k];
               }
               if (i != j)
               {
                  L[i, j] = sum / L[j, j];
               }
               else if (sum > 0)
               {
                  L[i, i] = Math.Sqrt(sum);
               }
               else
               {
                  return false;
               }
            }
         }
         // Linv = L^-1 by forward substitution.
         double[,] Linv = new double[n, n];
         for (int c = 0; c < n; c++)
         {
            for (int i = c; i < n; i++)
            {
               double sum = (i == c) ? 1 : 0;
               for (int k = c; k < i; k++)
               {
                  sum -= L[i, k] * Linv[k, c];
               }
               Linv[i, c] = sum / L[i, i];
            }
         }
         // C = L^-1 A L^-T has the same eigenvalues; its eigenvectors y give u = L^-T y.
         double[,] C = new double[n, n];
         for (int i = 0; i < n; i++)
         {
            for (int j = 0; j < n; j++)
            {
               for (int k = 0; k < n; k++)
               {
                  for (int l = 0; l < n; l++)
                  {
                     C[i, j] += Linv[i, k] * A[k * n + l] * Linv[j, l];
                  }
               }
            }
         }
         NRCjacobi jacobi = new NRCjacobi(C);
         double[] ascending = jacobi.getRealEigenvalues();
         double[][] y = jacobi.getEigenvectors();
         for (int k = 0; k < n; k++)
         {
            evals[k] = ascending[k];
            for (int j = 0; j < n; j++)
            {
               double u = 0;
               for (int i = 0; i < n; i++)
               {
                  u += Linv[i, j] * y[n - 1 - k][i];
               }
               U[j * n + k] = u;
            }
         }
         return true;
      }
   }
}
