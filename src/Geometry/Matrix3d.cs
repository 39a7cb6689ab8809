namespace Geometry
{
   /// <summary>
   /// A 3x3 matrix, zero when new.
   /// </summary>
   public class Matrix3d
   {
      internal double[,] m = new double[3, 3];

      public void set(int row, int col, double value)
      {
         m[row, col] = value;
      }

      public void setColumn(int col, DoubleVector3D v)
      {
         m[0, col] = v.x;
         m[1, col] = v.y;
         m[2, col] = v.z;
      }
   }
}
