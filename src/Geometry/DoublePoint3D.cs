/*
 * Holds a mutable 3D point whose Add, Sub and Scale overwrite its coordinates through Set. The
 * operators build new objects instead: a point minus a point gives a DoubleVector3D, and a point
 * plus a vector gives a point.
 */
namespace Geometry
{
   /// <summary>
   /// A 3D point of doubles. The methods change this point in place unless they return a new one.
   /// </summary>
   public class DoublePoint3D
   {
      public double x;
      public double y;
      public double z;

      /// <summary>
      /// Leaves all three coordinates at zero.
      /// </summary>
      public DoublePoint3D()
      {
      }

      public DoublePoint3D(double x, double y, double z)
      {
         Set(x, y, z);
      }

      public DoublePoint3D(DoublePoint3D p) : this(p.x, p.y, p.z)
      {
      }

      public DoublePoint3D(DoubleVector3D v) : this(v.x, v.y, v.z)
      {
      }

      private void Set(double x, double y, double z)
      {
         this.x = x;
         this.y = y;
         this.z = z;
      }

      public void Add(DoublePoint3D t)
      {
         Set(x + t.x, y + t.y, z + t.z);
      }

      public void Add(DoubleVector3D t)
      {
         Set(x + t.x, y + t.y, z + t.z);
      }

      public void Sub(DoubleVector3D t)
      {
         Set(x - t.x, y - t.y, z - t.z);
      }

      public void Scale(double s)
      {
         Set(s * x, s * y, s * z);
      }

      /// <summary>
      /// this = s * t1 + t2
      /// </summary>
      public void ScaleAdd(double s, DoublePoint3D t1, DoublePoint3D t2)
      {
         // t1 or t2 may be this point itself, since all three sums are worked out as arguments
         // before Set writes any field.
         Set(s * t1.x + t2.x, s * t1.y + t2.y, s * t1.z + t2.z);
      }

      /// <summary>
      /// The length of the difference vector, for example (0,0,0) to (1,2,2) gives 3.
      /// </summary>
      public double Distance(DoublePoint3D p)
      {
         return (this - p).Length();
      }

      public static DoubleVector3D operator -(DoublePoint3D a, DoublePoint3D b)
      {
         return new DoubleVector3D(a.x - b.x, a.y - b.y, a.z - b.z);
      }

      public static DoublePoint3D operator +(DoublePoint3D p, DoubleVector3D v)
      {
         return new DoublePoint3D(p.x + v.x, p.y + v.y, p.z + v.z);
      }
   }
}
