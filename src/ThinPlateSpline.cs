using System;
using System.Collections.Generic;
using Geometry;

namespace MathUtil
{
  /// <summary>
  /// A thin plate spline giving height z over (x,y), fitted through anchor points. The r² log r
  /// kernel is paired with an affine plane.
  /// </summary>
  public sealed class ThinPlateSpline
  {
    public struct Anchor
    {
      public DoublePoint3D Position;
      public double Confidence;

      public Anchor( DoublePoint3D position, double confidence )
      {
        Position = position;
        Confidence = confidence;
      }
    }

    const double epsilon = 0.00001;

    private int n;
    private List<Anchor> anchors;
    private double[] coefficients;

    /// <summary>
    /// The points are first expressed in the frame given by origin and axes ex, ey, ez. The spline
    /// then fits the ez coordinate over the ex/ey coordinates.
    /// </summary>
    public ThinPlateSpline( List<DoublePoint3D> points, DoublePoint3D origin, DoubleVector3D ex, DoubleVector3D ey, DoubleVector3D ez, double flatness = 0.0, double confidence = 1.0 )
    {
      this.origin = origin;
      this.ex = ex;
      this.ey = ey;
      this.ez = ez;

      List<DoublePoint3D> ps = getTransformedAnchorPoints( points );

      anchors = new List<Anchor>( );
      foreach( DoublePoint3D p in ps )
      {
        anchors.Add( new Anchor( p, confidence ) );
      }

      n = anchors.Count;
      CalculateCoefficients( flatness );
    }

    public ThinPlateSpline( IEnumerable<Anchor> anchors, double flatness = 0.0 )
    {
      if( anchors == null )
      {
        throw new ArgumentNullException( "anchors" );
      }
      this.anchors = new List<Anchor>( anchors );
      n = this.anchors.Count;
      CalculateCoefficients( flatness );
    }

    public ThinPlateSpline( IEnumerable<DoublePoint3D> anchors, double flatness = 0.0, double confidence = 1.0 )
    {
      if( anchors == null )
      {
        throw new ArgumentNullException( "anchors" );
      }
      this.anchors = new List<Anchor>( );
      foreach( DoublePoint3D p in anchors )
      {
        this.anchors.Add( new Anchor( p, confidence ) );
      }
      n = this.anchors.Count;
      CalculateCoefficients( flatness );
    }

    // plane without anchors: height = d + aX*x + aY*y
    public ThinPlateSpline( double d, double aX, double aY )
    {
      n = 0;
      anchors = new List<Anchor>( );
      coefficients = new double[] { d, aX, aY };
      valid = !double.IsNaN( d ) && !double.IsNaN( aX ) && !double.IsNaN( aY );
    }

    public IEnumerable<Anchor> Anchors
    {
      get
      {
        return anchors;
      }
    }

    public bool valid
    {
      get;
      private set;
    }

    private void CalculateCoefficients( double flatness )
    {
      // The system holds n kernel weights plus 3 plane terms (d, aX, aY). The last 3 rows force
      // the weights to sum to zero and to have zero moments in x and y.
      Matrix coef = new Matrix( n + 3, n + 3 );
      Matrix h = new Matrix( n + 3, 1 );

      for( int i = 0; i<n; i++ )
      {
        var zi = anchors[ i ].Position;
        coef.set( i, n, 1.0 );
        coef.set( i, n+1, zi.x );
        coef.set( i, n+2, zi.y );

        coef.set( n, i, 1.0 );
        coef.set( n + 1, i, zi.x );
        coef.set( n + 2, i, zi.y );

        h.set( i, 0, zi.z );

        for( int j = 0; j<n; j++ )
        {
          // The diagonal is skipped because r²log r tends to 0 as r→0, while Log(0) would give
          // NaN.
          if( i!=j )  //    r2 log(r)
          {
            var zj = anchors[ j ].Position;
            var deltaX = ( zi.x-zj.x );
            var deltaY = ( zi.y-zj.y );
            var delta = Math.Sqrt( deltaX*deltaX + deltaY*deltaY );

            // Two anchors at the same (x,y) but not the same index give 0·(−∞) = NaN here. The
            // equations also become singular.
            coef.set( i, j, delta*delta*Math.Log( delta ) );
          }
        }

        // The diagonal acts as smoothing. With confidence 1 or flatness 0 the surface interpolates
        // exactly. Lower confidence lets the surface miss that anchor.
        coef.set( i, i, flatness * ( 1.0 - anchors[i].Confidence ) );
      }

      var sol = coef.solve( h );

      double[][] rC = sol.getArray( );

      coefficients = new double[ n + 3 ];

      for( int i = 0; i<n + 3; i++ )
      {
        coefficients[ i ] = rC[ i ][ 0 ];
      }

      // valid is false when the solve produced any NaN; callers should check it before
      // interpolating.
      valid = TestForNaN( coefficients );
    }

    private static bool TestForNaN( double[] coefficients )
    {
      foreach( double v in coefficients )
      {
        if( double.IsNaN( v ) )
        {
          return false;
        }
      }
      return true;
    }

    public double InterpolateHeight( DoublePoint2D p )
    {
      return InterpolateHeight( p.x, p.y );
    }

    public double InterpolateHeight( double x, double y )
    {
      double height = coefficients[ n ] + coefficients[ n+1 ]*x + coefficients[ n+2 ]*y;

      for( int i = 0; i<n; i++ )
      {
        var zi = anchors[ i ].Position;
        var deltaX = zi.x-x;
        var deltaY = zi.y-y;
        var delta = Math.Sqrt( deltaX*deltaX + deltaY*deltaY );
        // Near an anchor the kernel tends to 0, so it is skipped to avoid Log(0).
        if( delta>epsilon )
        {
          height += coefficients[ i ]*( delta*delta*Math.Log( delta ) );
        }
      }

      return height;
    }

    public DoubleVector3D ex;
    public DoubleVector3D ey;
    public DoubleVector3D ez;
    public DoublePoint3D origin;

    public DoublePoint3D InterpolateProjectedPoint( DoublePoint3D pMM )
    {
      DoubleVector3D v = pMM - origin;
      // The 2D position comes from projecting onto ex and ey. The dot products match the spline's
      // own coordinates only if the axes are orthonormal.
      DoublePoint3D pUsedPlane = new DoublePoint3D( v*ex, v*ey, 0 );
      // interpolate height at transformed point and add back origin displacement
      pUsedPlane.z = InterpolateHeight( pUsedPlane.x, pUsedPlane.y );

      // Maps the point on the surface back to the original coordinate frame.
      return origin + pUsedPlane.x*ex + pUsedPlane.y*ey + pUsedPlane.z*ez;
    }

    

    public List<DoublePoint3D> getTransformedAnchorPoints( List<DoublePoint3D> points )
    {
      List<DoublePoint3D> transformedPoints = new List<DoublePoint3D>( );

      foreach( DoublePoint3D q in points )
      {
        DoubleVector3D v = q-origin;
        DoublePoint3D p = new DoublePoint3D( v*ex, v*ey, v*ez );
        transformedPoints.Add( p );
      }
      return transformedPoints;

    }

    /// <summary>
    /// Calculates the bending energy at a specific surface point
    /// </summary>
    /// <param name="p">The surface point</param>
    /// <param name="delta">The central absolute delta to calculate the partial second derivatives</param>
    /// <returns>The bending energy at the specified surface point</returns>
    public double ApproximateBendingEnergy( DoublePoint2D p, DoubleVector2D delta )
    {
      return ApproximateBendingEnergy( p.x, p.y, delta.x, delta.y );
    }

    /// <summary>
    /// Calculates the bending energy at a specific surface point
    /// </summary>
    /// <param name="x">The surface point X coordinate</param>
    /// <param name="y">The surface point Y coordinate</param>
    /// <param name="deltaX">The central absolute x-delta to calculate the partial second derivatives</param>
    /// <param name="deltaY">The central absolute y-delta to calculate the partial second derivatives</param>
    /// <returns>The bending energy at the specified surface point</returns>
    public double ApproximateBendingEnergy( double x, double y, double deltaX, double deltaY )
    {
      var f = InterpolateHeight( x, y );
      // The samples lie 2·delta apart, so the differences span 4·delta. The division below uses
      // only delta², so A and C come out 4 times the second derivative. B is the mixed difference
      // over 2·delta steps, which is likewise 4 times the mixed derivative.
      double d2zdx2 = InterpolateHeight( x - 2 * deltaX, y ) + InterpolateHeight( x + 2 * deltaX, y ) - 2 * f;
      double d2zdy2 = InterpolateHeight( x, y - 2 * deltaY ) + InterpolateHeight( x, y + 2 * deltaY ) - 2 * f;
      double d2zdxy = InterpolateHeight( x - deltaX, y - deltaY ) + InterpolateHeight( x + deltaX, y + deltaY ) - InterpolateHeight( x + deltaX, y - deltaY ) - InterpolateHeight( x - deltaX, y + deltaY );

      var A = d2zdx2/( deltaX*deltaX );
      var C = d2zdy2/( deltaY*deltaY );
      var B = d2zdxy/( deltaX*deltaY );

      return A*A+2*B*B+C*C;
    }

    public DoubleVector3D ApproximateNormalVector( DoublePoint2D p, DoubleVector2D delta )
    {
      return ApproximateNormalVector( p.x, p.y, delta.x, delta.y );
    }

    /// <summary>
    /// Calculates the normal vector at the specified surface position
    /// </summary>
    /// <param name="x">The surface point X coordinate</param>
    /// <param name="y">The surface point Y coordinate</param>
    /// <param name="deltaX">The central absolute x-delta to calculate the partial first derivatives</param>
    /// <param name="deltaY">The central absolute y-delta to calculate the partial first derivatives</param>
    /// <returns>The normal vector of the surface at the specified surface position</returns>
    public DoubleVector3D ApproximateNormalVector( double x, double y, double deltaX, double deltaY )
    {
      // First derivatives by central difference. The normal of z=f(x,y) is (−fx, −fy, 1).
      double dzdx = ( InterpolateHeight( x + deltaX, y ) - InterpolateHeight( x - deltaX, y ) )/( 2 * deltaX );
      double dzdy = ( InterpolateHeight( x, y + deltaY ) - InterpolateHeight( x, y - deltaY ) )/( 2 * deltaY );

      var A = -dzdx;
      var C = -dzdy;

      return new DoubleVector3D( A, C, 1 ).Normalized( );
    }
  }
}
