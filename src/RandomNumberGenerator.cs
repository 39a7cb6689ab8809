/*
 * Draws uniform and normal random numbers from one Random shared by every instance. Normal
 * deviates come from the polar form of the Box-Muller method, which yields two values per round,
 * so the second is cached and returned by the next call.
 */
using System;

namespace MathUtil
{
  public sealed class RandomNumberGenerator
  {
    /// <summary>
    /// Static, so all instances draw from one sequence; Random is not thread-safe, hence the lock
    /// around every draw.
    /// </summary>
    private static Random random = new Random();
    private bool hasAnotherNormalDeviate = false;
    /// <summary>
    /// Per-instance lock that guards the cached deviate and its flag together.
    /// </summary>
    private object syncOtherNormalDeviate = new object();
    private double otherNormalDeviate;

    public double StandardUniformDeviate( )
    {
      lock( random )
      {
        return random.NextDouble( );
      }
    }

    public double UniformDeviate( double min, double max )
    {
      return ( ( max - min ) * StandardUniformDeviate( ) + min );
    }

    public double StandardNormalDeviate( )
    {
      lock( syncOtherNormalDeviate )
      {
        if( hasAnotherNormalDeviate )
        {
          hasAnotherNormalDeviate = false;
          return otherNormalDeviate;
        }

        double x1 = 0, x2 = 0, w = 0;
        // Rejection loop that keeps only points strictly inside the unit circle and not at its
        // center, since w = 0 would make Log(w)/w undefined.
        do
        {
          x1 = UniformDeviate( -1, 1 );
          x2 = UniformDeviate( -1, 1 );
          w = x1 * x1 + x2 * x2;
        }
        while( w >= 1 || w == 0 );
        double sqrtTerm = Math.Sqrt( -2.0 * Math.Log( w ) / w );
        hasAnotherNormalDeviate = true;
        otherNormalDeviate = x1 * sqrtTerm;
        return x2 * sqrtTerm;
      }
    }

    public double NormalDeviate( double mean, double stdev )
    {
      return mean + stdev * StandardNormalDeviate( );
    }
  }
}
