/*
 * Keeps named RandomSet1D sample sets in a dictionary keyed by name. add routes each value to its
 * set, creating the set on first use through getCreateRandomSetDouble. The other methods read
 * means across the sets or sort the sets by mean.
 */
using System.Collections.Generic;
using Geometry;

namespace MathUtil
{
  public class RandomSet1DTable : Dictionary<string, RandomSet1D>, IEnumerable<RandomSet1D>
  {
    public void add( double val, string name )
    {
      RandomSet1D randomSet = getCreateRandomSetDouble( name );
      randomSet.add( val );
    }

    public RandomSet1D getRandomSet( string setName )
    {
      // The indexer throws KeyNotFoundException for an unknown name, unlike meanVal, which returns
      // NaN.
      return this[ setName ];
    }

    public double meanVal( string name )
    {
      RandomSet1D set = ContainsKey( name ) ? this[ name ] : null;
      if( set!=null )
      {
        return set.getMeanVal( );
      }
      return double.NaN;
    }

    public double meanMeanVal( )
    {
      double meanMean = 0;
      int count = 0;
      foreach( RandomSet1D set in Values )
      {
        meanMean += set.getMeanVal( );
        count++;
      }
      // With no sets, count is 0 and the result is NaN.
      meanMean /= count;
      return meanMean;
    }

    public RandomSet1D getCreateRandomSetDouble( string name )
    {
      RandomSet1D randomSet = null;
      if( ContainsKey( name ) )
      {
        randomSet = this[ name ];
      }
      else
      {
        randomSet = new RandomSet1D( name );
        Add( name, randomSet );
      }
      return randomSet;
    }

    public class ComparerByMeanVal : IComparer<RandomSet1D>
    {
      public int Compare( RandomSet1D set1, RandomSet1D set2 )
      {
        double mean1 = set1.getMeanVal( );
        double mean2 = set2.getMeanVal( );
        if( mean1>mean2 )
        {
          return 1;
        }
        if( mean1<mean2 )
        {
          return -1;
        }
        // Equal means are ordered by hash code so SortedSet does not treat distinct sets as
        // duplicates.
        return set1.GetHashCode( )-set2.GetHashCode( );
      }
    }

    public SortedSet<RandomSet1D> getRandomSetsSortedByMeanVal( )
    {
      SortedSet<RandomSet1D> sortedSet = new SortedSet<RandomSet1D>( new ComparerByMeanVal( ) );
      foreach( RandomSet1D set in Values )
      {
        sortedSet.Add( set );
      }
      if( sortedSet.Count==0 )
      {
        // An empty table yields null rather than an empty set.
        return null;
      }
      return sortedSet;
    }

    public void clear( bool b )
    {
      foreach( RandomSet1D set in Values )
      {
        set.clear( b );
      }
    }

    /// <summary>
    /// When the table is used as IEnumerable&lt;RandomSet1D&gt;, enumeration yields the sets
    /// themselves instead of key/value pairs.
    /// </summary>
    IEnumerator<RandomSet1D> IEnumerable<RandomSet1D>.GetEnumerator( )
    {
      return Values.GetEnumerator( );
    }
  }
}
