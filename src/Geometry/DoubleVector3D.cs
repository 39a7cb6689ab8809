using System;

namespace Geometry
{
   /// <summary>
   /// A 3D vector of doubles. The methods change this vector in place unless they return a new one.
   /// </summary>
   public class DoubleVector3D
   {
      public double x;
      public double y;
      public double z;

      public DoubleVector3D()
      {
      }

      public DoubleVector3D(double x, double y, double z)
      {
         Set(x, y, z);
      }

      public DoubleVector3D(DoubleVector3D v) : this(v.x, v.y, v.z)
      {
      }

      public DoubleVector3D(DoublePoint3D p) : this(p.x, p.y, p.z)
      {
      }

      /// <summary>
      /// Takes a[0], a[1] and a[2].
      /// </summary>
      public DoubleVector3D(double[] a) : this(a[0], a[1], a[2])
      {
      }

      public void Set(double x, double y, double z)
      {
         this.x = x;
         this.y = y;
         this.z = z;
      }

      public void Add(DoubleVector3D t)
      {
         Set(x + t.x, y + t.y, z + t.z);
      }

      public void Add(DoublePoint3D t)
      {
         Set(x + t.x, y + t.y, z + t.z);
      }

      public void Sub(DoubleVector3D t)
      {
         Set(x - t.x, y - t.y, z - t.z);
      }

      public void Sub(DoublePoint3D t)
      {
         Set(x - t.x, y - t.y, z - t.z);
      }

      public void Scale(double s)
      {
         Set(s * x, s * y, s * z);
      }

      /// <summary>
      /// this = s * this + t1
      /// </summary>
      public void ScaleAdd(double s, DoubleVector3D t1)
      {
         Set(s * x + t1.x, s * y + t1.y, s * z + t1.z);
      }

      /// <summary>
      /// this = s * t1 + t2
      /// </summary>
      public void ScaleAdd(double s, DoubleVector3D t1, DoubleVector3D t2)
      {
         Set(s * t1.x + t2.x, s * t1.y + t2.y, s * t1.z + t2.z);
      }

      public double Dot(DoubleVector3D v)
      {
         return x * v.x + y * v.y + z * v.z;
      }

      /// <summary>
      /// this = a x b
      /// </summary>
      public void Cross(DoubleVector3D a, DoubleVector3D b)
      {
         Set(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
      }

      public double LengthSquared()
      {
         return Dot(this);
      }

      public double Length()
      {
         return Math.Sqrt(LengthSquared());
      }

      /// <summary>
      /// Scales this vector to unit length; a zero vector stays as it is.
      /// </summary>
      public void Normalize()
      {
         double length = Length();
         if (length > 0)
         {
            Scale(1.0 / length);
         }
      }

      public DoubleVector3D Normalized()
      {
         DoubleVector3D v = new DoubleVector3D(this);
         v.Normalize();
         return v;
      }

      /// <summary>
      /// The angle between this vector and v in radians, from 0 to pi.
      /// </summary>
      public double Angle(DoubleVector3D v)
      {
         double cos = Dot(v) / (Length() * v.Length());
         return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
      }

      /// <summary>
      /// The dot product.
      /// </summary>
      public static double operator *(DoubleVector3D a, DoubleVector3D b)
      {
         return a.Dot(b);
      }

      public static DoubleVector3D operator *(double s, DoubleVector3D v)
      {
         return new DoubleVector3D(s * v.x, s * v.y, s * v.z);
      }
   }
}
