/*
 * Specializes the covariance accumulator to three-dimensional data by fixing size at 3 and
 * offering Add overloads for points, vectors or separate coordinates. Each overload packs x, y and
 * z into a new three-element array and passes it to the base Add or AddWeighted. The getters wrap
 * the base mean and eigenvalue arrays into vectors.
 */
using System.Collections.Generic;

using Geometry;

using MathUtil;

namespace MathUtil
{
   public class CovarianceMatrix3x3 : CovarianceMatrix
   {
      public CovarianceMatrix3x3() : base(3)
      {
      }

      /// <summary>
      /// Uses the base copy of the upper triangle, mirrored into the lower one.
      /// </summary>
      public CovarianceMatrix3x3(double[,] m) : base(m) 
   {
      }

      public void AddAll(List<DoublePoint3D> pList)
      {
         foreach (DoublePoint3D p in pList)
         {
            this.Add(p);
         }
      }
      public void AddAll(List<DoublePoint3DwithValue> pList)
      {
         foreach (DoublePoint3DwithValue p in pList)
         {
            // Only the point p.p is added; the attached value plays no part.
            this.Add(p.p);
         }
      }
      public void Add(DoublePoint3D p)
      {
         this.Add(p.x, p.y, p.z);
      }

      public void Add(DoubleVector3D p)
      {
         this.Add(p.x, p.y, p.z);
      }

      public void AddWeighted(DoublePoint3D p, double w)
      {
         this.AddWeighted(p.x, p.y, p.z, w);
      }


      public void Add(double x, double y, double z)
      {
         double[] vec = new double[3];
         vec[0] = x;
         vec[1] = y;
         vec[2] = z;
         base.Add(vec);
      }

      public void AddWeighted(double x, double y, double z, double w)
      {
         double[] vec = new double[3];
         vec[0] = x;
         vec[1] = y;
         vec[2] = z;
         base.AddWeighted(vec, w);
      }

      public DoubleVector3D GetMeanVector()
      {
         return new DoubleVector3D(this.GetMean());
      }
      public DoubleVector3D GetEigenValueVector()
      {
         // Assumes GetEigenvals returns at least three values. Their order follows the base
         // decomposition.
         return new DoubleVector3D(this.GetEigenvals());
      }
      public DoubleVector3D GetEigenValueSqrtVector()
      {
         return new DoubleVector3D(this.GetEigenvalsSqrt());
      }
   }
}
