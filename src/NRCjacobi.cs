using System;
using System.Linq;

namespace MathUtil
{
   /// <summary>
   /// Eigenvalues and eigenvectors of a symmetric matrix by cyclic Jacobi rotations. Only the upper
   /// triangle and the diagonal of the given matrix are read, and the matrix is not changed.
   /// </summary>
   public class NRCjacobi
   {
      /// <summary>
      /// The eigenvalues in descending order.
      /// </summary>
      private double[] d;
      /// <summary>
      /// Row k is the unit eigenvector of d[k].
      /// </summary>
      private double[][] v;

      public NRCjacobi(double[,] a)
      {
         int n = a.GetLength(0);
         double[,] w = new double[n, n];
         double[,] vec = new double[n, n];
         for (int i = 0; i < n; i++)
         {
            vec[i, i] = 1;
            for (int j = i; j < n; j++)
            {
               w[i, j] = w[j, i] = a[i, j];
            }
         }
         for (int sweep = 0; sweep < 50; sweep++)
         {
            double off = 0;
            for (int p = 0; p < n; p++)
            {
               for (int q = p + 1; q < n; q++)
               {
                  off += w[p, q] * w[p, q];
               }
            }
            if (off == 0)
            {
               break;
            }
            for (int p = 0; p < n; p++)
            {
               for (int q = p + 1; q < n; q++)
               {
                  if (w[p, q] != 0)
                  {
                     rotate(w, vec, p, q);
                  }
               }
            }
         }
         int[] order = Enumerable.Range(0, n).OrderByDescending(i => w[i, i]).ToArray();
         d = new double[n];
         v = new double[n][];
         for (int k = 0; k < n; k++)
         {
            d[k] = w[order[k], order[k]];
            v[k] = new double[n];
            for (int i = 0; i < n; i++)
            {
               v[k][i] = vec[i, order[k]];
            }
         }
      }

      /// <summary>
      /// Applies the rotation in the (p, q) plane that zeroes w[p, q], and collects it in vec.
      /// </summary>
      private static void rotate(double[,] w, double[,] vec, int p, int q)
      {
         int n = w.GetLength(0);
         double theta = (w[q, q] - w[p, p]) / (2 * w[p, q]);
         double t = 1.0 / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
         if (theta < 0)
         {
            t = -t;
         }
         double c = 1.0 / Math.Sqrt(t * t + 1);
         double s = t * c;
         for (int k = 0; k < n; k++)
         {
            double wkp = w[k, p];
            double wkq = w[k, q];
            w[k, p] = c * wkp - s * wkq;
            w[k, q] = s * wkp + c * wkq;
            double vkp = vec[k, p];
            double vkq = vec[k, q];
            vec[k, p] = c * vkp - s * vkq;
            vec[k, q] = s * vkp + c * vkq;
         }
         for (int k = 0; k < n; k++)
         {
            double wpk = w[p, k];
            double wqk = w[q, k];
            w[p, k] = c * wpk - s * wqk;
            w[q, k] = s * wpk + c * wqk;
         }
      }

      /// <summary>
      /// The eigenvalues in descending order.
      /// </summary>
      public double[] getEigenvalues()
      {
         return d;
      }

      /// <summary>
      /// The eigenvalues in ascending order.
      /// </summary>
      public double[] getRealEigenvalues()
      {
         return d.Reverse().ToArray();
      }

      /// <summary>
      /// Row k is the unit eigenvector of the k-th eigenvalue of getEigenvalues.
      /// </summary>
      public double[][] getEigenvectors()
      {
         return v;
      }

      public double[] getEigenvaluesSqrt()
      {
         return d.Select(Math.Sqrt).ToArray();
      }

      public string toString()
      {
         string s = "eigenvalues: " + string.Join(" ", d) + "\neigenvectors:\n";
         foreach (double[] row in v)
         {
            s += string.Join(" ", row) + "\n";
         }
         return s;
      }
   }
}
