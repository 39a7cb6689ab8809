using System;
using System.Collections.Generic;
using System.Linq;
using Geometry;

namespace MathUtil
{
  public class RocAnalysis
  {
    // compute auc. dataNeg should be negative probability, dataPos positive probability.
    public static double getAuc( List<double> dataNeg, List<double> dataPos, double middleExclude=0 )
    {
      // The default exclusion of 0 uses the plain ROC computation.
      if( middleExclude==0 )
      {
        return getAuc2( dataNeg, dataPos );
      }
      return getAuc3( dataNeg, dataPos, middleExclude );
    }

    //https://stackoverflow.com/questions/4578967/cumulative-distribution-function-in-c-sharp
    // computes the ROC curve. Only suitable for equal class probabilities.
    public static double getAuc2( List<double> dataNeg, List<double> dataPos )
    {
      // Every observed score is tried in turn as a threshold.
      List<double> mergedData = new List<double>( dataPos );
      mergedData.AddRange( dataNeg );
      mergedData.Sort( ); // sort by probability. low probability  (ie. negative) to high probability (ie. positive)

      // loop points of the ROC curve
      double sensOld = 0; // sensitivity is known as true positive rate
      double omspecOld = 0; // specificity is known as true negative rate, but stored is inverse: 1-specificity; Initially both points 0/0.
      double auc = 0;
      for( int i = mergedData.Count - 1; i >= 0; i-- ) // decrease treshhold: therefore from high to low probabilities.
      {
        double score = mergedData[ i ];
        // Compute sensitivity 
        double TP = 0;
        double FN = 0;
        double TN = 0;
        double FP = 0;
        for( int j = 0; j<dataPos.Count; j++ )
        {
          // Scores at or above the threshold are called positive, so ties count as positives here
          // and as false positives on the negative side.
          if( dataPos[ j ]>=score )
          {
            TP++;
          }
          else
          {
            FN++;
          }
        }
        // Compute specificity 
        for( int j = 0; j<dataNeg.Count; j++ )
        {
          if( dataNeg[ j ]<score )
          {
            TN++;
          }
          else
          {
            FP++;
          }
        }
        // If either class is empty this divides by zero and gives NaN.
        var sens = TP/( TP+FN );
        var specificity = TN/( FP+TN );
        var omspec = 1-specificity;

        // compute the area under the roc-curve with simple triangles

        auc += ( omspec-omspecOld )*( sens+sensOld )/2;
        sensOld = sens;
        omspecOld = omspec;
      }
      return auc;
    }

    // computes the AUC of a ROC curve with the middle omitted. 
    public static double getAuc3( List<double> dataNeg, List<double> dataPos, double middleExclude )
    {
      List<double> mergedData = new List<double>( dataPos );
      mergedData.AddRange( dataNeg );
      mergedData.Sort( ); // sort by probability. low probability  (ie. negative) to high probability (ie. positive)

      // loop points of the ROC curve
      double sensOld = 0; // sensitivity is known as true positive rate
      double omspecOld = 0; // specificity is known as true negative rate, but stored is inverse: 1-specificity; Initially both points 0/0.
      double auc = 0;
      for( int i = mergedData.Count - 1; i >= 0; i-- ) // decrease treshhold: therefore from high to low probabilities.
      {
        // The thresholds are set apart by middleExclude times the sample count, centred on index
        // i. For 100 scores and 0.2, the gap is ±10 indices, clamped to the list.
        double scoreHigh = mergedData[ Math.Min( mergedData.Count - 1, ( int )Math.Round( i + middleExclude/2*mergedData.Count ) ) ];
        double scoreLow = mergedData[ Math.Max( 0, ( int )Math.Round( i - middleExclude/2*mergedData.Count ) ) ];

        // Compute sensitivity 
        double TP = 0;
        double FN = 0;
        double TN = 0;
        double FP = 0;
        for( int j = 0; j<dataPos.Count; j++ )
        {
          if( dataPos[ j ]>=scoreHigh )
          {
            TP++;
          }
          else if( dataPos[ j ]<=scoreLow )
          {
            FN++;
          }
        }
        // Compute specificity 
        for( int j = 0; j<dataNeg.Count; j++ )
        {
          if( dataNeg[ j ]<=scoreLow )
          {
            TN++;
          }
          else if( dataNeg[ j ]>=scoreHigh )
          {
            FP++;
          }
        }
        var sens = TP/( TP+FN );
        var specificity = TN/( FP+TN );
        var omspec = 1-specificity;

        // compute the area under the roc-curve with simple triangles

        auc += ( omspec-omspecOld )*( sens+sensOld )/2;
        sensOld = sens;
        omspecOld = omspec;
      }
      return auc;
    }


    /// <summary>
    /// Draws 1000 random subsets without replacement, each about randRatio of all samples, and
    /// computes the AUC of each.
    /// </summary>
    public static double[] getAucRandomBootstrap( List<double> dataNeg, List<double> dataPos, double middleExclude=0, double randRatio=0.66 )
    {
      List<DoublePoint2D> data = new List<DoublePoint2D>( );
      foreach( double x in dataNeg )
      {
        // The y coordinate carries the class label: -1 for negative and +1 for positive.
        data.Add( new DoublePoint2D( x, -1 ) );
      }
      foreach( double x in dataPos )
      {
        data.Add( new DoublePoint2D( x, +1 ) );
      }
      List<double> meanHist = new List<double>( );
      Random r = new Random( );
      for( int mc = 0; mc<1000; mc++ )
      {
        List<int> remainingIdxs = new List<int>( );
        for( int i = 0; i<data.Count; i++ )
        {
          remainingIdxs.Add( i );
        }
        List<int> useIdxs = new List<int>( );
        // The loop runs while i is below randRatio*count, so the subset size rounds up. For 10
        // samples and 0.66, it draws 7.
        for( int i = 0; i< randRatio*data.Count; i++ )
        {
          int idx = r.Next( remainingIdxs.Count ); // [ 0, rem. count - 1 ]
          useIdxs.Add( remainingIdxs[ idx ] );
          remainingIdxs.RemoveAt( idx );
        }
        List<double> posData = new List<double>( );
        List<double> negData = new List<double>( );
        foreach( int idx in useIdxs )
        {
          double x = data[ idx ].x;
          if( data[ idx ].y<0 )
          {
            negData.Add( x );
          }
          else
          {
            posData.Add( x );
          }
        }
        double auc = getAuc( negData, posData, middleExclude );

        meanHist.Add( auc );
      }
      meanHist.Sort( );
      // Returns the 5th percentile, the median, the mean and the 95th percentile of the 1000 AUCs.
      // The indices assume exactly 1000 runs.
      return new double[] { meanHist[ 50 ], meanHist[ 500 ], meanHist.Average( ), meanHist[ 950 ] };
    }

    private static double getStdev( List<double> vals )
    {
      double sum = 0, sqrSum = 0, nr = vals.Count;
      foreach( double x in vals )
      {
        sum += x;
        sqrSum += x*x;
      }
      // Population standard deviation, with divisor n.
      return Math.Sqrt( ( sqrSum-sum*sum/nr )/nr );
    }

    private static double getMedian( List<double> vals )
    {
      if( vals.Count==0 )
      {
        return 0;
      }
      List<double> valsSort = new List<double>( vals );
      valsSort.Sort( );
      return valsSort[ valsSort.Count/2 ];
    }

    private static double getRange95( List<double> vals )
    {
      if( vals.Count==0 )
      {
        return 0;
      }
      List<double> valsSort = new List<double>( vals );
      valsSort.Sort( );
      // The spread between the 5% and 95% order statistics. For 21 values it is index 19 minus
      // index 1.
      return valsSort[ ( int )Math.Round( 0.95*( valsSort.Count-1 ) ) ]-valsSort[ ( int )Math.Round( 0.05*( valsSort.Count-1 ) ) ];
    }

    public static double getVarianceSeparation( List<double> dataNeg, List<double> dataPos )
    {
      // Difference of the means divided by the standard deviation of the pooled data; the sign is
      // dropped.
      double meanDiff = dataNeg.Average( ) - dataPos.Average( );
      List<double> allData = new List<double>( dataPos );
      allData.AddRange( dataNeg );
      double stddev = getStdev( allData );
      return Math.Abs( meanDiff/stddev );
    }

    public static double getSeparation95( List<double> dataNeg, List<double> dataPos )
    {
      double gap = getMedian( dataNeg ) - getMedian( dataPos );
      List<double> allData = new List<double>( dataPos );
      allData.AddRange( dataNeg );
      double range = getRange95( allData );
      return Math.Abs( gap/range );
    }
  }
}
