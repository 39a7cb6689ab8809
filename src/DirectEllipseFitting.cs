/*
 * Fits an ellipse to the x and y coordinates of a point list by direct least squares on the conic
 * Ax² + Bxy + Cy² (+ Dx + Ey) + F = 0. It then turns the chosen coefficient vector into semi-axes
 * a and b, a rotation angle and, optionally, a translation. The constructor runs the whole fit at
 * once, z coordinates are ignored, and only a and b are exposed through getters. If the eigen
 * solver fails, the fit returns early and every result stays at its default of 0.
 */
using Geometry;
using System;
using System.Collections.Generic;

namespace MathUtil
{
   public class DirectEllipseFitting
   {
      private double a;
      private double b;
      private double alpha;
      private double tx;
      private double ty;
      private double[] aparam;

      private List<DoublePoint3D> pointList = new List<DoublePoint3D>();

      public DirectEllipseFitting(List<DoublePoint3D> pointList, bool calcTranslation)
      {
         this.pointList = pointList;
         this.calcDirectEllipseFitting(calcTranslation);
      }
      private bool calcDirectEllipseFitting(bool calcTranslation)
      {
         int numofP = pointList.Count;
         // Without translation the conic has only A, B, C and F, which fixes the center at the
         // origin. With translation, D and E are added, giving six unknowns.
         int dim = 4;
         if (calcTranslation)
         {
            dim = 6;
         }
         double[][] CMatrix = new double[dim][];
         double[] Tmatrix;
         Matrix CMatrixM, bigTM;
         double[][] bigM;
         for (int i = 0; i < dim; i++)
         {
            CMatrix[i] = new double[dim];
         }
         // Constraint matrix with aᵀCa = 4AC − B², the ellipse condition. All other entries,
         // including the rows for D, E and F, stay zero.
         CMatrix[0][2] = 2;
         CMatrix[1][1] = -1;
         CMatrix[2][0] = 2;
         CMatrixM = new Matrix(CMatrix);

         bigM = new double[numofP][];
         for (int i = 0; i < numofP; i++)
         {
            bigM[i] = new double[dim];
         }

         double[] Umat = new double[dim * dim];
         double[] d2 = new double[dim * dim];
         double[] d1 = new double[dim * dim];

         if(calcTranslation)
         {
            // Each row of the design matrix holds one point's monomials in coefficient order. For
            // example, the point (2, 1) gives 4, 2, 1, 2, 1, 1.
            for (int i = 0; i < numofP; i++)
            {
               bigM[i][0] = this.pointList[i].x * this.pointList[i].x;
               bigM[i][1] = this.pointList[i].x * this.pointList[i].y;
               bigM[i][2] = this.pointList[i].y * this.pointList[i].y;
               bigM[i][3] = this.pointList[i].x;
               bigM[i][4] = this.pointList[i].y;
               bigM[i][5] = 1;
            }
         }
         else
         {
            for (int i = 0; i < numofP; i++)
            {
               bigM[i][0] = this.pointList[i].x * this.pointList[i].x;
               bigM[i][1] = this.pointList[i].x * this.pointList[i].y;
               bigM[i][2] = this.pointList[i].y * this.pointList[i].y;
               bigM[i][3] = 1;
            }
         }

         bigTM = new Matrix(bigM);
         Matrix bigMt = bigTM.transpose();
         // Scatter matrix DᵀD, of size dim × dim. Its entries and those of the constraint matrix
         // are flattened row-major for Maths.geneigen.
         Matrix scatterM = bigMt.times(bigTM);

         double[] evals = new double[dim];

         for (int i = 0; i < scatterM.getRowDimension(); i++)
         {
            for (int j = 0; j < scatterM.getColumnDimension(); j++)
            {
               d2[i * dim + j] = scatterM.get(i, j);
            }
         }
         for (int i = 0; i < CMatrixM.getRowDimension(); i++)
         {
            for (int j = 0; j < CMatrixM.getColumnDimension(); j++)
            {
               d1[i * dim + j] = CMatrixM.get(i, j);
            }
         }

         if (!Maths.geneigen(d1, d2, evals, Umat))
         {
            Console.WriteLine("jsMath fitEllipse - solving eigen problem failed");
            return false; // error
         }
         Tmatrix = new double[dim];
         // Picks the last index with a positive eigenvalue. When there is none, posEval stays dim
         // and Tmatrix is left as all zeros.
         int posEval = dim;
         for (int i = 0; i < dim; i++)
         {
            if (evals[i] > 0)
            {
               posEval = i;
            }
         }

         if (posEval >= dim)
         {
            // no positive eigenvalue, there is no elliptic solution
            Console.WriteLine(" jsMath fitEllipse - No positive eigenvalue found \n");
         }
         else
         {
            // selects eigenvector corresponding to the positive eigenvalue
            for (int j = 0; j < dim; j++)
            {
               // The eigenvectors sit in the columns of the row-major Umat, so column posEval is
               // read one element at a time.
               Tmatrix[j] = Umat[j * dim + posEval];
            }
         }

         Matrix dd = new Matrix(2, 2);
         dd.set(0, 0, Tmatrix[0]);
         dd.set(1, 1, Tmatrix[2]);
         dd.set(0, 1, Tmatrix[1] / 2);
         dd.set(1, 0, Tmatrix[1] / 2);
         double[] quadEigenvalues = dd.eig().getRealEigenvalues();
         // The constant term of the conic, taken at the ellipse's center (x0, y0), where the
         // linear terms D and E vanish: F + (D x0 + E y0) / 2.
         double f = Tmatrix[Tmatrix.Length - 1];
         if (calcTranslation)
         {
            // Center of the conic, where both partial derivatives vanish: with det = 4AC − B², x0
            // = (BE − 2CD)/det and y0 = (BD − 2AE)/det.
            double det = 4 * Tmatrix[0] * Tmatrix[2] - Tmatrix[1] * Tmatrix[1];
            double x0 = (Tmatrix[1] * Tmatrix[4] - 2 * Tmatrix[2] * Tmatrix[3]) / det;
            double y0 = (Tmatrix[1] * Tmatrix[3] - 2 * Tmatrix[0] * Tmatrix[4]) / det;
            f += (Tmatrix[3] * x0 + Tmatrix[4] * y0) / 2;
         }
         // The semi-axes come from the centered constant term over the eigenvalues of the
         // quadratic form [[A, B/2], [B/2, C]]. a is paired with quadEigenvalues[1] and b with
         // quadEigenvalues[0].
         a = Math.Sqrt(Math.Abs(-f / quadEigenvalues[1]));
         b = Math.Sqrt(Math.Abs(-f / quadEigenvalues[0]));
         aparam = Tmatrix;
         double ua = Tmatrix[0];
         double ub = Tmatrix[1];
         // Dividing A and B by the centered constant removes the arbitrary sign of the
         // eigenvector. Flipping both then makes ua positive.
         ua /= f;
         ub /= f;

         if (ua < 0)
         {
            ua = -ua;
            ub = -ub;
         }
         alpha = 0;

         // A circle (a == b) has no axis direction, so alpha stays 0. The ratio is cos²(alpha);
         // it is kept within [0, 1], where rounding near 0° or 90° would take acos out of range.
         if (a != b)
         {
            alpha = Math.Acos(Math.Sqrt(Math.Max(0, Math.Min(1, (ua * Math.Pow(b, 2) - 1) / (Math.Pow(b, 2) / Math.Pow(a, 2) - 1)))));
            double sinCos = Math.Sin(alpha) * Math.Cos(alpha);
            // acos of a value in [0, 1] only yields angles in [0, π/2], so the sign of alpha comes
            // from B relative to 2/a² − 2/b².
            if (Math.Sign(ub / (2 / Math.Pow(a, 2) - 2 / Math.Pow(b, 2))) * Math.Sign(sinCos) < 0)
            {
               alpha = -alpha;
            }
         }


         if (calcTranslation)
         {
            // Computed only with translation; otherwise tx and ty stay 0.
            tx = (Tmatrix[3] - Tmatrix[3] * Math.Pow(Math.Sin(alpha), 2) - Tmatrix[4] * Math.Sin(alpha) * Math.Cos(alpha)) * Math.Pow(a, 2) / 2.0;
            ty = (Tmatrix[4] * Math.Cos(alpha) + Tmatrix[3] * Math.Sin(alpha)) * Math.Pow(b, 2) / 2.0;
         }


         return true;
      }

      public double GetA()
      {
         return this.a;
      }

      public double GetB()
      {
         return this.b;
      }

   }
}
