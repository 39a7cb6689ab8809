/*
 * Builds one row of Pascal's triangle and uses it, scaled to sum 1, as a weighted moving-average
 * kernel over lists and arrays of numbers and 3D points. Each static smoother constructs a fresh
 * BinomialCoefficients from its smoothingFactor, which fixes the window length. For every output
 * index it then sums the neighbouring samples times the normalized weights. Window positions
 * before the first or after the last sample are pinned to that end sample, though the point-list
 * smoother can instead mirror them about the current index; the per-position variants compute the
 * same weighted sum for one index only.
 */
namespace MathUtil
{
    using System.Collections.Generic;
    using Geometry;

    public class BinomialCoefficients
    {

        /// <summary>
        /// Chooses how smoothPointListBinomial fills window positions that lie outside the list:
        /// EndPinning repeats the nearest end point, while Mirroring reads the point the same
        /// distance away on the other side of the current index.
        /// </summary>
        public enum EndHandling
        {
            EndPinning,
            Mirroring
        }

        /// <summary>
        /// Row length, which is also the smoothing window length; the row built has exactly this
        /// many entries.
        /// </summary>
        private int size;

        private int[] coefficients;

        /// <summary>
        /// Sum of all coefficients, which is 2^(size-1) for a size of 1 or more, and is used as the
        /// divisor when normalizing.
        /// </summary>
        private double sum;

        public BinomialCoefficients(int size)
        {
            this.size = size;
            calcBinomialCoefficients();
        }

        /// <summary>
        /// Rebuilds coefficients from size, and with size 0 leaves the array null. Sum is added to
        /// its current value, which is zero on the constructor's call.
        /// </summary>
        public void calcBinomialCoefficients()
        {
            if (size == 0)
            {
                this.coefficients = null;
                return;
            }
            // Starts from the row [1, 1, 0, ...]. Each pass of the loop below turns the row into
            // the next one in place, and the loop ends on the pass that first makes the last slot
            // nonzero, which is the pass that fills the row of length size.
            this.coefficients = new int[size];
            this.coefficients[0] = 1;
            if (size > 1)
            {
                this.coefficients[1] = 1;
                for (int i = 2; i < size; i++)
                {
                    this.coefficients[i] = 0;
                }
                while (this.coefficients[size - 1] == 0)
                {
                    // y1 and y2 carry the pairwise sum one step ahead, so coefficients[i-1] is
                    // overwritten only after it has been read for the next sum, and
                    // coefficients[0] stays 1. For size 4, [1,1,0,0] becomes [1,2,1,0] and then
                    // [1,3,3,1], which stops the loop.
                    int y1 = this.coefficients[0] + this.coefficients[1];
                    for (int i = 2; i < size; i++)
                    {
                        int y2 = y1;
                        y1 = this.coefficients[i - 1] + this.coefficients[i];
                        this.coefficients[i - 1] = y2;
                    }
                    this.coefficients[size - 1] = y1;
                }
            }
            // For size 4 this gives a sum of 8.
            foreach (int t in this.coefficients)
            {
                this.sum += t;
            }
        }

        /// <summary>
        /// Returns the internal array itself, so changes made by the caller alter this instance's
        /// coefficients.
        /// </summary>
        public int[] getBinomialCoefficients()
        {
            return this.coefficients;
        }

        /// <summary>
        /// Divides each coefficient by sum, so the weights add up to 1 and a constant signal passes
        /// through unchanged; for size 3 the result is [0.25, 0.5, 0.25]. With size 0 coefficients
        /// is null and reading Length throws NullReferenceException, so callers need a size of at
        /// least 1.
        /// </summary>
        public double[] getBinomialCoefficientsNormalized()
        {
            double[] BinomialCoefficientsNormalized = new double[this.coefficients.Length];
            for (int i = 0; i < this.coefficients.Length; i++) 
            {
                BinomialCoefficientsNormalized[i] = this.coefficients[i] / sum;
            }
            return BinomialCoefficientsNormalized;
        }

        /// <summary>
        /// only: assumes sorted line points (adjazent)
        /// </summary>
        public static List<DoubleVector3D> smoothVectorListBinomial(List<DoubleVector3D> centerline, int smoothingFactor)
        {
            // smoothingFactor is the window length; a value of 1 gives the single weight 1.0 and
            // returns the input values unchanged.
            BinomialCoefficients bcoeffs = new BinomialCoefficients(smoothingFactor);

            List<DoubleVector3D> sLine = new List<DoubleVector3D>();
            for (int i = 0; i < centerline.Count; i++)
            {
                DoubleVector3D p = new DoubleVector3D();
                for (int j = 0; j < bcoeffs.getBinomialCoefficientsNormalized().Length; j++)
                {
                    // The window starts Length/2 before i. For odd lengths it is centred, and for
                    // even lengths it reaches one more sample back than forward, so length 4
                    // covers offsets -2 to +1.
                    int pIdx = i - bcoeffs.getBinomialCoefficientsNormalized().Length / 2 + j;
                    // Out-of-range indices are clamped to the end points, so near the borders the
                    // end samples are counted several times and the weights still sum to 1.
                    if (pIdx < 0)
                    {
                        pIdx = 0;
                    }
                    else if (pIdx > centerline.Count - 1)
                    {
                        pIdx = centerline.Count - 1;
                    }
                    p.x = p.x + centerline[pIdx].x * bcoeffs.getBinomialCoefficientsNormalized()[j];
                    p.y = p.y + centerline[pIdx].y * bcoeffs.getBinomialCoefficientsNormalized()[j];
                    p.z = p.z + centerline[pIdx].z * bcoeffs.getBinomialCoefficientsNormalized()[j];
                }
                sLine.Add(p);
            }
            return sLine;
        }

        /// <summary>
        /// Same weighted sum as smoothVectorListBinomial, but only for the single index pIdx,
        /// without building the whole list.
        /// </summary>
        public static DoubleVector3D smoothVectorListAtPosBinomial(List<DoubleVector3D> centerline, int pIdx, int smoothingFactor)
        {
            BinomialCoefficients bcoeffs = new BinomialCoefficients(smoothingFactor);

            DoubleVector3D p = new DoubleVector3D();
            for (int j = 0; j < bcoeffs.getBinomialCoefficientsNormalized().Length; j++)
            {               
                int smoothIdx = pIdx - bcoeffs.getBinomialCoefficientsNormalized().Length / 2 + j;
                if (smoothIdx < 0)
                {
                    smoothIdx = 0;
                }
                else if (smoothIdx > centerline.Count - 1)
                {
                    smoothIdx = centerline.Count - 1;
                }
                p.x = p.x + centerline[smoothIdx].x * bcoeffs.getBinomialCoefficientsNormalized()[j];
                p.y = p.y + centerline[smoothIdx].y * bcoeffs.getBinomialCoefficientsNormalized()[j];
                p.z = p.z + centerline[smoothIdx].z * bcoeffs.getBinomialCoefficientsNormalized()[j];
            }
            
            return p;
        }

        public static List<double> smoothDataListBinomial(List<double> data, int smoothingFactor)
        {
            BinomialCoefficients bcoeffs = new BinomialCoefficients(smoothingFactor);

            List<double> sData = new List<double>();
            for (int s = 0; s < data.Count; s++)
            {
                double val = 0;
                for (int j = 0; j < bcoeffs.getBinomialCoefficientsNormalized().Length; j++)
                {
                    int pIdx = s - bcoeffs.getBinomialCoefficientsNormalized().Length / 2 + j;
                    if (pIdx < 0)
                    {
                        pIdx = 0;
                    }
                    else if (pIdx > data.Count - 1)
                    {
                        pIdx = data.Count - 1;
                    }
                    // With data [0, 4, 8] and smoothingFactor 3, at s=0 the window reads indices
                    // 0, 0 and 1, giving 0*0.25 + 0*0.5 + 4*0.25 = 1.
                    val = val + data[pIdx] * bcoeffs.getBinomialCoefficientsNormalized()[j];
                }
                sData.Add(val);
            }
            return sData;
        }

        /// <summary>
        /// Array counterpart of smoothDataListBinomial: the result has the same length as data, and
        /// an empty array gives an empty result.
        /// </summary>
        public static double[] smoothDataArrayBinomial(double[] data, int smoothingFactor)
        {
            BinomialCoefficients bcoeffs = new BinomialCoefficients(smoothingFactor);

            double[] sData = new double[data.Length];
            for (int s = 0; s < data.Length; s++)
            {
                double val = 0;
                for (int j = 0; j < bcoeffs.getBinomialCoefficientsNormalized().Length; j++)
                {
                    int pIdx = s - bcoeffs.getBinomialCoefficientsNormalized().Length / 2 + j;
                    if (pIdx < 0)
                    {
                        pIdx = 0;
                    }
                    else if (pIdx > data.Length - 1)
                    {
                        pIdx = data.Length - 1;
                    }
                    val = val + data[pIdx] * bcoeffs.getBinomialCoefficientsNormalized()[j];
                }
                sData[s] = val;
            }
            return sData;
        }


        /// <summary>
        /// Single-position form of smoothDataListBinomial, returning the smoothed value at pos.
        /// </summary>
        public static double smoothDataListAtPosBinomial(List<double> data, int pos, int smoothingFactor)
        {
            BinomialCoefficients bcoeffs = new BinomialCoefficients(smoothingFactor);

            double val = 0;
            for (int j = 0; j < bcoeffs.getBinomialCoefficientsNormalized().Length; j++)
            {
                int smoothPos = pos - bcoeffs.getBinomialCoefficientsNormalized().Length / 2 + j;
                if (smoothPos < 0)
                {
                    smoothPos = 0;
                }
                else if (smoothPos > data.Count - 1)
                {
                    smoothPos = data.Count - 1;
                }
                val = val + data[smoothPos] * bcoeffs.getBinomialCoefficientsNormalized()[j];
            }
            return val;
        }

        /// <summary>
        /// Same as smoothVectorListBinomial but for DoublePoint3D, with the border rule chosen by
        /// endhandling; the default keeps the clamping that the other smoothers use.
        /// </summary>
        public static List<DoublePoint3D> smoothPointListBinomial(List<DoublePoint3D> centerline, int smoothingFactor, EndHandling endhandling = EndHandling.EndPinning)
        {
            BinomialCoefficients bcoeffs = new BinomialCoefficients(smoothingFactor);

            List<DoublePoint3D> sLine = new List<DoublePoint3D>();
            for (int i = 0; i < centerline.Count; i++)
            {
                DoublePoint3D p = new DoublePoint3D();
                for (int j = 0; j < bcoeffs.getBinomialCoefficientsNormalized().Length; j++)
                {
                    int pIdx = i - bcoeffs.getBinomialCoefficientsNormalized().Length / 2 + j;
                    if (pIdx < 0) 
                    {
                        if (endhandling == EndHandling.EndPinning)
                        {
                            pIdx = 0;
                        }
                        else
                        {
                            // The reflection about i turns offset -k into +k. For example, at i=0
                            // with size 5, j=0 (offset -2) reads index 2. On a list too short for
                            // that, the reflected index is pinned to the last point.
                            pIdx = System.Math.Min(i + bcoeffs.getBinomialCoefficientsNormalized().Length / 2 - j, centerline.Count - 1);
                        }
                    }
                    else if (pIdx > centerline.Count - 1)
                    {
                        if (endhandling == EndHandling.EndPinning)
                        {
                            pIdx = centerline.Count - 1;
                        }
                        else
                        {
                            // Mirror at the top end, where offset +k reads i-k: at the last index
                            // with size 5, j=4 reads the point two before the last. Max with 0
                            // keeps the index valid when the list is shorter than the window.
                            pIdx = System.Math.Max(i + bcoeffs.getBinomialCoefficientsNormalized().Length / 2 - j, 0);
                        }
                    }
                    p.x = p.x + centerline[pIdx].x * bcoeffs.getBinomialCoefficientsNormalized()[j];
                    p.y = p.y + centerline[pIdx].y * bcoeffs.getBinomialCoefficientsNormalized()[j];
                    p.z = p.z + centerline[pIdx].z * bcoeffs.getBinomialCoefficientsNormalized()[j];
                }
                sLine.Add(p);
            }
            return sLine;
        }

        /// <summary>
        /// Single-index counterpart of smoothPointListBinomial; it always pins out-of-range
        /// positions to the ends and has no mirroring option.
        /// </summary>
        public static DoublePoint3D smoothPointListAtPosBinomial(List<DoublePoint3D> centerline, int pIdx, int smoothingFactor)
        {
            BinomialCoefficients bcoeffs = new BinomialCoefficients(smoothingFactor);

            DoublePoint3D p = new DoublePoint3D();
            for (int j = 0; j < bcoeffs.getBinomialCoefficientsNormalized().Length; j++)
            {
                int smoothIdx = pIdx - bcoeffs.getBinomialCoefficientsNormalized().Length / 2 + j;
                if (smoothIdx < 0)
                {
                    smoothIdx = 0;
                }
                else if (smoothIdx > centerline.Count - 1)
                {
                    smoothIdx = centerline.Count - 1;
                }
                p.x = p.x + centerline[smoothIdx].x * bcoeffs.getBinomialCoefficientsNormalized()[j];
                p.y = p.y + centerline[smoothIdx].y * bcoeffs.getBinomialCoefficientsNormalized()[j];
                p.z = p.z + centerline[smoothIdx].z * bcoeffs.getBinomialCoefficientsNormalized()[j];
            }

            return p;
        }
    }
}
