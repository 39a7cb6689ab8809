/*
 * Fits a thin-plate-style interpolant of a scalar over 3D points, where each anchor carries a
 * position, a value and a confidence. The constructors copy the anchors and call
 * CalculateCoefficients, which solves one linear system for a weight per anchor plus an affine
 * part. Interpolate then sums the weighted r² log r kernel over all anchors and adds the affine
 * term. Interpolate does not check valid, so a failed fit produces NaN results.
 */
using System;
using System.Collections.Generic;
using Geometry;

namespace MathUtil
{
  public sealed class ThinPlateSpline3D
  {
    public struct Anchor3D
    {
      public DoublePoint3DwithValue posWithVal;
      public double confidence;

      public Anchor3D( DoublePoint3D position, double val, double confidence )
      {
        posWithVal = new DoublePoint3DwithValue( position, val );
        this.confidence = confidence;
      }

      public Anchor3D( DoublePoint3DwithValue valuedPosition, double confidence )
      {
        posWithVal = valuedPosition;
        this.confidence = confidence;
      }
    }

    const double epsilon = 0.00001;

    private int n;
    private List<Anchor3D> anchors;
    /// <summary>
    /// Layout: entries 0..n-1 are the anchor weights, n is the constant, and n+1..n+3 are the x, y
    /// and z slopes.
    /// </summary>
    private double[] coefficients;

    public ThinPlateSpline3D( IEnumerable<Anchor3D> anchors, double flatness = 0.0 )
    {
      if( anchors == null )
      {
        throw new ArgumentNullException( "anchors" );
      }
      this.anchors = new List<Anchor3D>( anchors );
      n = this.anchors.Count;
      CalculateCoefficients( flatness );
    }

    public ThinPlateSpline3D( IEnumerable<DoublePoint3DwithValue> anchors, double flatness = 0.0, double confidence = 1.0 )
    {
      if( anchors == null )
      {
        throw new ArgumentNullException( "anchors" );
      }
      this.anchors = new List<Anchor3D>( );
      foreach( DoublePoint3DwithValue p in anchors )
      {
        this.anchors.Add( new Anchor3D( p, confidence ) );
      }
      n = this.anchors.Count;
      CalculateCoefficients( flatness );
    }


    public IEnumerable<Anchor3D> Anchors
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
      // System of size n+4: a kernel block for anchor pairs, bordered by rows and columns [1, x,
      // y, z] per anchor that tie the weights to the affine part.
      Matrix coef = new Matrix( n + 4, n + 4 );
      Matrix h = new Matrix( n + 4, 1 );

      for( int i = 0; i<n; i++ )
      {
        var zi = anchors[ i ].posWithVal.p;
        var val = anchors[ i ].posWithVal.v;
        coef.set( i, n, 1.0 );
        coef.set( i, n + 1, zi.x );
        coef.set( i, n + 2, zi.y );
        coef.set( i, n + 3, zi.z );

        coef.set( n, i, 1.0 );
        coef.set( n + 1, i, zi.x );
        coef.set( n + 2, i, zi.y );
        coef.set( n + 3, i, zi.z );

        h.set( i, 0, val );

        for( int j = 0; j<n; j++ )  // different anchors influence each other
        {
          // The diagonal is skipped here because Log(0) is negative infinity; it is set below
          // instead.
          if( i!=j )  //    r2 log(r)
          {
            var zj = anchors[ j ].posWithVal.p;
            var deltaX = ( zi.x-zj.x );
            var deltaY = ( zi.y-zj.y );
            var deltaZ = ( zi.z-zj.z );
            var delta = Math.Sqrt( deltaX*deltaX + deltaY*deltaY + deltaZ*deltaZ );

            coef.set( i, j, delta*delta*Math.Log( delta ) );
          }
        }

        // Diagonal regularization: with confidence 1 the entry is 0 and the fit passes exactly
        // through the anchor value. Lower confidence and higher flatness let the surface miss it;
        // for example, flatness 2 and confidence 0.5 put 1.0 on the diagonal.
        coef.set( i, i, flatness * ( 1.0 - anchors[ i ].confidence ) );
      }

      var sol = coef.solve( h );

      double[][] rC = sol.getArray( );

      coefficients = new double[ n + 4 ];

      for( int i = 0; i<n + 4; i++ )
      {
        coefficients[ i ] = rC[ i ][ 0 ];
      }

      // valid is false when any solved coefficient is NaN.
      valid = TestForNaN( coefficients );
    }


    public double Interpolate( double x, double y, double z )
    {
      double valInterpolated = coefficients[ n ] + coefficients[ n+1 ]*x + coefficients[ n+2 ]*y + coefficients[ n+3 ]*z;

      for( int i = 0; i<n; i++ ) // for each anchor
      {
        var zi = anchors[ i ].posWithVal.p;
        var deltaX = zi.x-x;
        var deltaY = zi.y-y;
        var deltaZ = zi.z-z;
        var delta = Math.Sqrt( deltaX*deltaX + deltaY*deltaY + deltaZ*deltaZ );
        // Anchors within epsilon of the query point are skipped: r² log r tends to 0, but at r = 0
        // it would evaluate to 0 times negative infinity, which is NaN.
        if( delta>epsilon )
        {
          valInterpolated += coefficients[ i ]*( delta*delta*Math.Log( delta ) );
        }
      }

      return valInterpolated;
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
  }
}
