/*
 * Collects double samples and computes statistics on demand: min, max, mean, mean of squares,
 * population variance and standard deviation, plus a sorted empirical CDF and a median read from
 * it. calcStatistic and getCDFPointList cache their results. add clears both caches through
 * invalidateStatistics, so a getter recomputes only after new samples arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Geometry;

namespace MathUtil
{
  public class RandomSet1D : IEnumerable<double>
  {
    protected List<double> valueList = new List<double>( );
    protected string name;
    protected List<DoublePoint2D> cdfPointList = null;

    protected double minVal;
    protected double meanVal;
    protected double sqrValMean;
    protected double maxVal;
    protected double variance;
    protected double stdDev;
    protected double meanValSqr;
    protected double? medianVal;
    /// <summary>
    /// True while the cached figures in the fields above match valueList.
    /// </summary>
    protected bool statisticValid = false;

    public void invalidateStatistics( )
    {
      statisticValid = false;
      medianVal = null;
      cdfPointList = null;
    }

    /// <summary>
    /// Wrapper so that equal values still count as separate entries in the SortedSet: each one
    /// carries its own id.
    /// </summary>
    private class UniqueVal
    {
      public double val;
      public int id;

      public UniqueVal( double val, int id )
      {
        this.val = val;
        this.id = id;
      }
    }

    private class UniqueComparer : IComparer<UniqueVal>
    {
      public int Compare( UniqueVal arg0, UniqueVal arg1 )
      {
        if( arg0.val < arg1.val )
        {
          return -1;
        }
        if( arg0.val > arg1.val )
        {
          return 1;
        }
        // Equal values are ordered by id so they are not collapsed as duplicates.
        return arg0.id.CompareTo( arg1.id );
      }
    }


    public List<double> getSortedValueList( )
    {
      SortedSet<UniqueVal> set = new SortedSet<UniqueVal>( new UniqueComparer( ) );
      foreach( double val in valueList )
      {
        // Each value gets set.Count as its id, which rises by one per insertion. Ids are therefore
        // unique, no value is dropped, and equal values keep their insertion order.
        set.Add( new UniqueVal( val, set.Count ) );
      }

      List<double> sortedVals = new List<double>( );
      foreach( UniqueVal val in set )
      {
        sortedVals.Add( val.val );
      }

      return sortedVals;
    }

    public List<DoublePoint2D> getCDFPointList( )
    {
      if( cdfPointList!=null )
      {
        return cdfPointList;
      }
      List<double> sortedvalList = getSortedValueList( );
      List<DoublePoint2D> pointList = new List<DoublePoint2D>( );
      // Each sample adds 1/n, so 4 samples give the points (v1,0.25), (v2,0.5), (v3,0.75) and
      // (v4,1.0). On an empty set the fraction is infinite, but the loop never runs and an empty
      // list is cached.
      double valFraction = 1.0/sortedvalList.Count( );
      double cumVal = 0.0;
      foreach( double val in sortedvalList )
      {
        cumVal += valFraction;
        // Clamped because summing n fractions can round to slightly above 1.
        if( cumVal>1.0 )
        {
          cumVal = 1.0;
        }
        pointList.Add( new DoublePoint2D( val, cumVal ) );
      }
      cdfPointList = pointList;
      return cdfPointList;
    }

    public RandomSet1D( ) : this( "random set" )
    {
    }

    public RandomSet1D( string name )
    {
      this.name = name;
    }

    public void clear( )
    {
      clear( false );
    }

    public void clear( bool calcStatisticsBeforeClear )
    {
      if( calcStatisticsBeforeClear )
      {
        // Computes and caches the statistics first. Clearing does not reset statisticValid, so the
        // getters keep returning the figures of the removed samples.
        calcStatistic( );
      }
      valueList.Clear( );
    }

    public void add( double val )
    {
      valueList.Add( val );
      invalidateStatistics( );
    }

    protected void calcStatistic( )
    {
      if( statisticValid )
      {
        return;
      }
      // Min and max start at the infinities so the first sample replaces both. With no samples
      // they stay there, and the mean and variance become NaN from 0/0.
      minVal = double.PositiveInfinity;
      maxVal = double.NegativeInfinity;
      meanVal = 0;
      double valSum = 0;
      double sqrValSum = 0;
      for( int i = 0; i<valueList.Count( ); i++ )
      {
        double val = valueList[ i ];
        if( minVal>val )
        {
          minVal = val;
        }
        if( maxVal<val )
        {
          maxVal = val;
        }
        meanVal += val;
        valSum += val;
        sqrValSum += val*val;
      }
      meanVal /= valueList.Count( );
      sqrValMean = sqrValSum/valueList.Count( );
      // Population variance as the mean of squares minus the squared mean. For the samples 1 and 3
      // this is 10/2 - 16/4 = 1, so stdDev is 1.
      variance = sqrValSum/valueList.Count( )-valSum*valSum/( (double)valueList.Count( )*valueList.Count( ) );
      stdDev = Math.Sqrt( variance );
      statisticValid = true;
    }

    public double getMinVal( )
    {
      calcStatistic( );
      return minVal;
    }

    public double getMaxVal( )
    {
      calcStatistic( );
      return maxVal;
    }

    public double getMeanVal( )
    {
      calcStatistic( );
      return meanVal;
    }

    public double getSqrValMean( )
    {
      calcStatistic( );
      return sqrValMean;
    }

    public double getMedianVal( )
    {
      List<DoublePoint2D> cdfPointList = getCDFPointList( );
      if( cdfPointList==null||cdfPointList.Count==0 )
      {
        return double.NaN;
      }
      // For even counts this takes the upper middle element: 4 samples give index 2, the third
      // smallest value. 5 samples also give index 2, the middle value.
      return getCDFPointList( )[ getCDFPointList( ).Count( )/2 ].x;
    }

    public double getVariance( )
    {
      calcStatistic( );
      return variance;
    }

    public double getStdDev( )
    {
      calcStatistic( );
      return stdDev;
    }

    public int getNrOfSamples( )
    {
      return valueList.Count( );
    }

    public void setName( string name )
    {
      this.name = name;
    }

    public string getName( )
    {
      return name;
    }

    public int size( )
    {
      return valueList.Count( );
    }

    public IEnumerator<double> GetEnumerator( )
    {
      return valueList.GetEnumerator( );
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator( )
    {
      return GetEnumerator( );
    }

    public List<double> getValueList( )
    {
      // Returns the internal list itself, not a copy; adding to it directly does not invalidate
      // the cached statistics.
      return valueList;
    }
  }
}
