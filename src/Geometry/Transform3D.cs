namespace Geometry
{
   /// <summary>
   /// A 4x4 affine transform, the identity when new. The transform methods return new objects and
   /// leave their argument unchanged.
   /// </summary>
   public class Transform3D
   {
      private double[,] m = { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };

      /// <summary>
      /// Copies the 3x3 matrix into the upper-left block.
      /// </summary>
      public void set(Matrix3d m3)
      {
         for (int i = 0; i < 3; i++)
         {
            for (int j = 0; j < 3; j++)
            {
               m[i, j] = m3.m[i, j];
            }
         }
      }

      public void set(int row, int col, double value)
      {
         m[row, col] = value;
      }

      public void setTranslation(DoubleVector3D t)
      {
         m[0, 3] = t.x;
         m[1, 3] = t.y;
         m[2, 3] = t.z;
      }

      public double[,] getMatrix()
      {
         return m;
      }

      public DoublePoint3D transform(DoublePoint3D p)
      {
         return new DoublePoint3D(transform(p.x, p.y, p.z, 1));
      }

      public FloatPoint3D transform(FloatPoint3D p)
      {
         DoubleVector3D r = transform(p.x, p.y, p.z, 1);
         return new FloatPoint3D((float)r.x, (float)r.y, (float)r.z);
      }

      /// <summary>
      /// Applies only the 3x3 part: a direction is not moved.
      /// </summary>
      public DoubleVector3D transform(DoubleVector3D v)
      {
         return transform(v.x, v.y, v.z, 0);
      }

      private DoubleVector3D transform(double x, double y, double z, double w)
      {
         double[] r = new double[3];
         for (int i = 0; i < 3; i++)
         {
            r[i] = m[i, 0] * x + m[i, 1] * y + m[i, 2] * z + m[i, 3] * w;
         }
         return new DoubleVector3D(r);
      }
   }
}
