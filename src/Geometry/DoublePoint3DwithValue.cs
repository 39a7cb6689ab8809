namespace Geometry
{
   /// <summary>
   /// A 3D point p carrying a scalar value v.
   /// </summary>
   public class DoublePoint3DwithValue
   {
      public DoublePoint3D p;
      public double v;

      public DoublePoint3DwithValue(DoublePoint3D p, double v)
      {
         this.p = p;
         this.v = v;
      }
   }
}
