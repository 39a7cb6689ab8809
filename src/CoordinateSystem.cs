/*
 * Represents a frame given by an origin and three axis vectors, and maps points and vectors
 * between that frame and world coordinates. Callers either supply the axes directly or use
 * initByZAxis, which normalizes a given z axis and builds x and y perpendicular to it with the
 * static helpers. The to-world transform places the axes in the columns of its rotation part and
 * uses the origin as its translation; the from-world transform is its numerical inverse. Both are
 * computed together on the first request and cached, and every transformToWorld or
 * transformFromWorld call goes through them.
 */
using System;
using Geometry;

namespace MathUtil
{
   /// <summary>
   /// encapsulates handling of coordinate systems.
   /// includes transforms from and to world coordinates
   /// </summary>
   public class CoordinateSystem
   {
      /// <summary>
      /// Unit world axes. The default field values copy them, so a default-constructed frame equals
      /// world coordinates until its axes or origin are set.
      /// </summary>
      public static DoubleVector3D e0 = new DoubleVector3D(1, 0, 0);
      public static DoubleVector3D e1 = new DoubleVector3D(0, 1, 0);
      public static DoubleVector3D e2 = new DoubleVector3D(0, 0, 1);

      private DoubleVector3D xAxis = new DoubleVector3D(e0);

      public DoubleVector3D XAxis
      {
          get { return this.xAxis; }
          set { this.xAxis = value; }
      }

      private DoubleVector3D yAxis = new DoubleVector3D(e1);

      public DoubleVector3D YAxis
      {
          get { return this.yAxis; }
          set { this.yAxis = value; }
      }

      private DoubleVector3D zAxis = new DoubleVector3D(e2);

      public DoubleVector3D ZAxis
      {
          get { return this.zAxis; }
          set { this.zAxis = value; }
      }

      private DoublePoint3D origin = new DoublePoint3D(0, 0, 0);

      public DoublePoint3D Origin
      {
          get { return this.origin; }
          set { this.origin = value; }
      }

      /// <summary>
      /// Only calcTransforms fills these. The getters call it when either one is still null and
      /// otherwise return the cached pair, so axis or origin changes made after the first request
      /// take effect only through an explicit calcTransforms call.
      /// </summary>
      private Transform3D t3dToWorld;
      private Transform3D t3dFromWorld;

      public CoordinateSystem () 
      {}

      /// <summary>
      /// copy constructor
      /// </summary>
      public CoordinateSystem (CoordinateSystem coor /*coordinates to copy*/)
      {
         // The cached transforms are not copied, so the new instance computes its own on first
         // use.
         this.xAxis = coor.xAxis;
         this.yAxis = coor.yAxis;
         this.zAxis = coor.zAxis;
         this.origin = coor.origin;
      }

      /// <summary>
      /// constructor
      /// p: origin point
      /// </summary>
      public CoordinateSystem (DoubleVector3D v0, DoubleVector3D v1, DoubleVector3D v2, DoublePoint3D p)
      {
         this.xAxis = v0;
         this.yAxis = v1;
         this.zAxis = v2;
         this.origin = p;
      }

      /// <summary>
      /// constructor
      /// p: origin point, vs: x, y and z axis
      /// </summary>
      public CoordinateSystem(DoublePoint3D p, DoubleVector3D[] vs)
      {
         // vs needs at least three entries: vs[0], vs[1] and vs[2] become x, y and z in that
         // order, and any further entries are ignored.
         this.xAxis = vs[0];
         this.yAxis = vs[1];
         this.zAxis = vs[2];
         this.origin = p;
      }

      /// <summary>
      /// constructor creating coordinate system purely on the basis of the normal
      /// </summary>
      public CoordinateSystem(DoubleVector3D vz)
      {
         this.initByZAxis(vz, null);
      }

      public void initByZAxis(DoubleVector3D vz, CoordinateSystem refCS)
      {
         // vz is copied before it is normalized. All three axes are replaced, while the origin
         // keeps its current value.
         zAxis = new DoubleVector3D(vz);
         zAxis.Normalize();

         // With a reference frame, the x axis comes from makeNormalTo applied to refCS's x axis
         // and the new z axis. Without one, any perpendicular that getNormalVector picks is used.
         if (refCS != null)
         {
            xAxis = makeNormalTo(refCS.xAxis, zAxis);
         }
         else
         {
            xAxis = getNormalVector(zAxis);
         }
         // y = z × x completes the frame. When z and x are unit and perpendicular, y is unit as
         // well.
         yAxis = new DoubleVector3D();
         yAxis.Cross(zAxis, xAxis);
      }

      /// <summary>
      /// Returns cos(phi)·xAxis + sin(phi)·yAxis, the in-plane direction at angle phi (radians)
      /// from x toward y; for example phi = π/2 gives yAxis. Both factors pass through float, so
      /// they carry only single precision.
      /// </summary>
      public DoubleVector3D getXYPlaneVector(double phi)
      {
         DoubleVector3D v1 = new DoubleVector3D(this.xAxis);
         v1.Scale((float)Math.Cos(phi));
         DoubleVector3D v2 = new DoubleVector3D(this.yAxis);
         v2.Scale((float)Math.Sin(phi));
         v2.Add(v1);

         return v2;
      }

      public Transform3D getTransformFromWorld()
      {
         if (t3dToWorld == null || t3dFromWorld == null)
         {
            this.calcTransforms();
         }
         return this.t3dFromWorld;
      }
      public Transform3D getTransformToWorld()
      {
         if (t3dToWorld == null || t3dFromWorld == null)
         {
            this.calcTransforms();
         }
         return this.t3dToWorld;
      }

      public void calcTransforms()
      {
         // The axes go into the columns, so a local point (u, v, w) maps to origin + u·xAxis +
         // v·yAxis + w·zAxis.
         Matrix3d m = new Matrix3d();
         m.setColumn(0, this.xAxis);
         m.setColumn(1, this.yAxis);
         m.setColumn(2, this.zAxis);

         this.t3dToWorld = new Transform3D ();
// directy set coordinate system matrix.
         t3dToWorld.set(m);
         t3dToWorld.setTranslation(new DoubleVector3D(this.origin));

         // The 4×4 homogeneous matrix is copied into a general Matrix and inverted there. This
         // also covers axes that are not orthonormal, where a plain transpose would not be the
         // inverse.
         MathUtil.Matrix mToWorld = new MathUtil.Matrix(4, 4);
         
         for (int i = 0; i < 4; i++)
         {
            for (int j = 0; j < 4; j++)
            {
               mToWorld.set(i, j, this.t3dToWorld.getMatrix()[i, j]);
            }
         }

         MathUtil.Matrix mFromWorld = mToWorld.inverse ();

         // The upper-left 3×3 block of the inverse is its linear part and column 3 is its
         // translation. The bottom row is not read.
         Matrix3d m2 = new Matrix3d();
         for (int i = 0; i < 3; i++)
         {
            for (int j = 0; j < 3; j++)
            {
               m2.set(i, j, mFromWorld.get(i, j));
            }
         }
         this.t3dFromWorld = new Transform3D();
         this.t3dFromWorld.set(m2);
         this.t3dFromWorld.setTranslation(new DoubleVector3D(mFromWorld.get(0, 3), mFromWorld.get(1, 3), mFromWorld.get(2, 3)));
      }

      public DoublePoint3D transformToWorld(DoublePoint3D inPoint)
      {
         return getTransformToWorld().transform(inPoint);
      }

      public FloatPoint3D transformToWorld(FloatPoint3D inPoint)
      {
         return getTransformToWorld().transform(inPoint);
      }

      public DoubleVector3D transformToWorld(DoubleVector3D inVec)
      {
         return this.transformToWorld(inVec, new DoubleVector3D());
      }

      public DoubleVector3D transformFromWorld(DoubleVector3D inVec)
      {
         return this.getTransformFromWorld().transform(inVec);
      }

      public DoubleVector3D transformToWorld(DoubleVector3D inVec, DoubleVector3D outVec)
      {
         return getTransformToWorld().transform(inVec);
      }

      public DoublePoint3D transformFromWorld(DoublePoint3D inPoint)
      {
         return getTransformFromWorld().transform(inPoint);
      }

      /// <summary>
      /// given an arbitrary vector, this method create a second vector normal to the given vector
      /// </summary>
      public static DoubleVector3D makeNormalTo(DoubleVector3D normVec, DoubleVector3D tangVec)
      {
         // s is the negated dot product of normVec and tangVec. The result is tangVec combined
         // with normVec through ScaleAdd and then normalized to unit length.
         double s = -1 * normVec.Dot(tangVec);

         DoubleVector3D resultVec = new DoubleVector3D(tangVec);

         resultVec.ScaleAdd(s, normVec);

         resultVec.Normalize();

         return resultVec;
      }

      /// <summary>
      /// given an arbitrary vector, this method create a second vector perpendicular to the given vector
      /// </summary>
      public static DoubleVector3D getNormalVector(DoubleVector3D inVec)
      {
         // Normalizing happens on a new vector built from inVec, so the argument itself is not
         // normalized.
         inVec = new DoubleVector3D(inVec);
         inVec.Normalize();
         DoubleVector3D aux;
         // aux is the world axis along inVec's smallest absolute component, the axis least
         // parallel to inVec, which keeps the result away from a zero vector. For example, inVec
         // (0, 0, 1) picks (1, 0, 0); ties go to x before y.
         if (Math.Abs(inVec.x) <= Math.Abs(inVec.y) && Math.Abs(inVec.x) <= Math.Abs(inVec.z))
         {
            aux = new DoubleVector3D(1, 0, 0);
         }
         else if (Math.Abs(inVec.y) <= Math.Abs(inVec.x) && Math.Abs(inVec.y) <= Math.Abs(inVec.z))
         {
            aux = new DoubleVector3D(0, 1, 0);
         }
         else
         {
            aux = new DoubleVector3D(0, 0, 1);
         }

         // With inVec normalized, s = −(aux · inVec) is the negated amount of inVec contained in
         // aux. ScaleAdd then combines it with inVec and aux before the result is normalized.
         double s = -1 * aux.Dot(inVec);

         DoubleVector3D resultVec = new DoubleVector3D();

         resultVec.ScaleAdd(s, inVec, aux);

         resultVec.Normalize();

         return resultVec;
      }

   }
}
