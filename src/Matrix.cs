using System;

namespace MathUtil
{
   /// <summary>
   /// A dense matrix of doubles, stored as an array of rows.
   /// </summary>
   public class Matrix
   {
      private double[][] a;
      private int m;
      private int n;

      /// <summary>
      /// An m x n matrix of zeros.
      /// </summary>
      public Matrix(int m, int n)
      {
         this.m = m;
         this.n = n;
         a = new double[m][];
         for (int i = 0; i < m; i++)
         {
            a[i] = new double[n];
         }
      }

      /// <summary>
      /// Keeps the given rows without copying them.
      /// </summary>
      public Matrix(double[][] rows)
      {
         a = rows;
         m = rows.Length;
         n = rows[0].Length;
      }

      public double get(int i, int j)
      {
         return a[i][j];
      }

      public void set(int i, int j, double value)
      {
         a[i][j] = value;
      }

      public double[][] getArray()
      {
         return a;
      }

      public int getRowDimension()
      {
         return m;
      }

      public int getColumnDimension()
      {
         return n;
      }

      public Matrix transpose()
      {
         Matrix t = new Matrix(n, m);
         for (int i = 0; i < m; i++)
         {
            for (int j = 0; j < n; j++)
            {
               t.a[j][i] = a[i][j];
            }
         }
         return t;
      }

      public Matrix times(Matrix b)
      {
         Matrix c = new Matrix(m, b.n);
         for (int i = 0; i < m; i++)
         {
            for (int j = 0; j < b.n; j++)
            {
               double sum = 0;
               for (int k = 0; k < n; k++)
               {
                  sum += a[i][k] * b.a[k][j];
               }
               c.a[i][j] = sum;
            }
         }
         return c;
      }

      /// <summary>
      /// The block from row r0 to r1 and column c0 to c1, bounds included.
      /// </summary>
      public Matrix getMatrix(int r0, int r1, int c0, int c1)
      {
         Matrix s = new Matrix(r1 - r0 + 1, c1 - c0 + 1);
         for (int i = r0; i <= r1; i++)
         {
            for (int j = c0; j <= c1; j++)
            {
               s.a[i - r0][j - c0] = a[i][j];
            }
         }
         return s;
      }

      /// <summary>
      /// X with this * X = b, for a square matrix, by LU decomposition with partial pivoting.
      /// Throws MatrixSingularException when a pivot is exactly zero; NaN entries run through.
      /// </summary>
      public Matrix solve(Matrix b)
      {
         double[][] lu = copy();
         double[][] x = b.copy();
         for (int k = 0; k < n; k++)
         {
            int p = k;
            for (int i = k + 1; i < m; i++)
            {
               if (Math.Abs(lu[i][k]) > Math.Abs(lu[p][k]))
               {
                  p = i;
               }
            }
            double[] row = lu[p]; lu[p] = lu[k]; lu[k] = row;
            row = x[p]; x[p] = x[k]; x[k] = row;
            if (lu[k][k] == 0)
            {
               throw new MatrixSingularException();
            }
            for (int i = k + 1; i < m; i++)
            {
               double f = lu[i][k] / lu[k][k];
               for (int j = k; j < n; j++)
               {
                  lu[i][j] -= f * lu[k][j];
               }
               for (int j = 0; j < b.n; j++)
               {
                  x[i][j] -= f * x[k][j];
               }
            }
         }
         for (int k = n - 1; k >= 0; k--)
         {
            for (int j = 0; j < b.n; j++)
            {
               for (int i = k + 1; i < n; i++)
               {
                  x[k][j] -= lu[k][i] * x[i][j];
               }
               x[k][j] /= lu[k][k];
            }
         }
         return new Matrix(x);
      }

      private double[][] copy()
      {
         double[][] c = new double[m][];
         for (int i = 0; i < m; i++)
         {
            c[i] = (double[])a[i].Clone();
         }
         return c;
      }

      public Matrix inverse()
      {
         Matrix identity = new Matrix(m, m);
         for (int i = 0; i < m; i++)
         {
            identity.a[i][i] = 1;
         }
         return solve(identity);
      }

      /// <summary>
      /// The eigen decomposition of this symmetric matrix.
      /// </summary>
      public NRCjacobi eig()
      {
         double[,] s = new double[m, n];
         for (int i = 0; i < m; i++)
         {
            for (int j = 0; j < n; j++)
            {
               s[i, j] = a[i][j];
            }
         }
         return new NRCjacobi(s);
      }
   }
}
