/*
 * Fits an interpolating B-spline through a sequence of 1D, 2D or 3D values and samples it at
 * evenly spaced parameters. Each constructor first gives every input a parameter in [0,1] with
 * calculateParametrisation, then runs calculateSpline once per coordinate. That call builds a
 * clamped, averaged knot vector, solves a square linear system for the de Boor control values, and
 * multiplies a sampled basis matrix by them, storing the results in the arrays picked by the
 * coordinate code. The Cox-de Boor levels from calculateBSplineBasisfunction feed both the solve
 * and the sampling, and the two derivative recurrences reuse those levels. Getters expose the
 * samples as arrays, point lists, derivative vectors, curvature or polyline length.
 */
using System;
using System.Collections.Generic;
using Geometry;

namespace MathUtil
{
	/// <summary>
	/// Which arrays are non-null depends on the constructor: the 3D constructor fills x, y and z,
	/// the 2D one fills x and y, and the two list-of-double constructors fill only x; the
	/// derivative arrays are filled only when calcDerivatives is true.
	/// </summary>
	public class BSpline
	{
		/// <summary>
		/// Number of levels in the basis recurrence, so the polynomial degree is order - 1 (3 for
		/// quadratic, 4 for cubic); calculateKnotVector divides by order - 1.
		/// </summary>
		private int order;
		/// <summary>
		/// Control values from calculateDeBoorPoints, one per input point, per axis.
		/// </summary>
		private double[] deBoorXCoordinates;
		private double[] deBoorYCoordinates;
		private double[] deBoorZCoordinates;
		/// <summary>
		/// Curve samples, steps + 1 per axis, taken at parameters j / steps.
		/// </summary>
		private double[] xSplineCoordinates;
		private double[] ySplineCoordinates;
		private double[] zSplineCoordinates;
		/// <summary>
		/// First derivatives with respect to the [0,1] parameter at the same samples; null unless
		/// calcDerivatives is true.
		/// </summary>
		private double[] xSplineDerivativeCoordinates;
		private double[] ySplineDerivativeCoordinates;
		private double[] zSplineDerivativeCoordinates;
		/// <summary>
		/// Second derivatives at the same samples; also null unless calcDerivatives is true.
		/// </summary>
		private double[] xSplineSecondDerivativeCoordinates;
		private double[] ySplineSecondDerivativeCoordinates;
		private double[] zSplineSecondDerivativeCoordinates;
		/// <summary>
		/// One of the INTERPOLATION_TYPE_ codes below, read by calculateParametrisation; any other
		/// value leaves every parameter at 0.
		/// </summary>
		private int interpolationType;
		/// <summary>
		/// Decides whether calculateSpline also runs the derivative recurrences; the list-of-double
		/// constructors force it to false.
		/// </summary>
		private bool calcDerivatives;

		/// <summary>
		/// All three axes are fitted against one shared parameter vector, so the x, y and z samples
		/// line up index by index.
		/// </summary>
		public BSpline(int order, List<DoublePoint3D> vertices,double stepSize,bool calcDerivatives, int interpolationType)
		{
			this.order = order;
			this.calcDerivatives = calcDerivatives;
			this.interpolationType = interpolationType;

			double[] xValues = new double[vertices.Count];
			double[] yValues = new double[vertices.Count];
			double[] zValues = new double[vertices.Count];
			for (int j = 0; j < vertices.Count; j++)
			{
				xValues[j] = vertices[j].x;
				yValues[j] = vertices[j].y;
				zValues[j] = vertices[j].z;
			}

			double[] parametrisedVector = calculateParametrisation(vertices, 0,1);

			calculateSpline(xValues,parametrisedVector,stepSize,xCoordinate);

			calculateSpline(yValues,parametrisedVector,stepSize,yCoordinate);

			calculateSpline(zValues,parametrisedVector,stepSize,zCoordinate);

		}

		/// <summary>
		/// Same pipeline for planar points; the z arrays stay null, so use getSpline2DPointList and
		/// calculateSplineLength2D with such an instance.
		/// </summary>
		public BSpline(int order, List<DoublePoint2D> vertices, double stepSize, bool calcDerivatives, int interpolationType)
		{
			this.order = order;
			this.calcDerivatives = calcDerivatives;
			this.interpolationType = interpolationType;

			double[] xValues = new double[vertices.Count];
			double[] yValues = new double[vertices.Count];
			
			for (int j = 0; j < vertices.Count; j++)
			{
				xValues[j] = vertices[j].x;
				yValues[j] = vertices[j].y;
				
			}

			double[] parametrisedVector = calculateParametrisation(vertices, 0, 1);

			calculateSpline(xValues, parametrisedVector, stepSize, xCoordinate);

			calculateSpline(yValues, parametrisedVector, stepSize, yCoordinate);

			

		}



		//calculates the nearest 1D spline 
		public BSpline(int order,List<double> inputData, List<DoublePoint3D> vertices, double stepSize, int interpolationType)
		{
			// Parameters come from the positions of vertices, while the fitted values come from
			// inputData, so both lists must have the same count for the basis matrix in
			// calculateDeBoorPoints to be square; only the x arrays are filled.
			this.order = order;
			this.calcDerivatives = false;
			this.interpolationType = interpolationType;
			double[] xValues = new double[inputData.Count];

			

			for (int j = 0; j < inputData.Count; j++)
			{
				xValues[j] = inputData[j];
			}

			double[] parametrisedVector = calculateParametrisation(vertices, 0, 1);
			calculateSpline(xValues, parametrisedVector, stepSize, xCoordinate);
		}

		/// <summary>
		/// Each value also serves as its own position, as the point (v, 0, 0), so chordal and
		/// centripetal spacing follow the absolute differences between successive values. Example:
		/// inputs 0, 1, 3 with chordal spacing give parameters 0, 1/3, 1.
		/// </summary>
		public BSpline(int order, List<double> inputData, double stepSize, int interpolationType)
		{
			this.order = order;
			this.calcDerivatives = false;
			this.interpolationType = interpolationType;
			List<DoublePoint3D> vertices = new List<DoublePoint3D>();
			double[] xValues = new double[inputData.Count];
			double[] yValues = new double[inputData.Count];
			double[] zValues = new double[inputData.Count];

			for (int j = 0; j < inputData.Count; j++)
			{
				xValues[j] = inputData[j];
				yValues[j] = 0;
				zValues[j] = 0;

				vertices.Add(new DoublePoint3D(xValues[j], yValues[j], zValues[j]));
			}

			double[] parametrisedVector = calculateParametrisation(vertices, 0, 1);
			calculateSpline(xValues, parametrisedVector, stepSize, xCoordinate);
		}

		/// <summary>
		/// Pairs the three de Boor arrays by index, so it needs an instance built by the 3D
		/// constructor.
		/// </summary>
		public List<DoublePoint3D> getDeBoorPointList()
		{
			List<DoublePoint3D> points = new List<DoublePoint3D>();

			for (int j = 0; j < deBoorXCoordinates.Length; j++)
			{
				points.Add(new DoublePoint3D(deBoorXCoordinates[j], deBoorYCoordinates[j], deBoorZCoordinates[j]));
			}

			return points;
		}

		// getter

		public double[] getXSplineCoordinates()
		{
			return xSplineCoordinates;
		}

		/// <summary>
		/// Copies the x samples into a new list; this is where the two scalar constructors leave
		/// their result.
		/// </summary>
		public List<double> getOneDimensionalSpline()
		{
			List<double> values = new List<double>();
			foreach (double val in this.xSplineCoordinates)
			{
				values.Add(val);
			}
			return values;
		}
		public double[] getYSplineCoordinates()
		{
			return ySplineCoordinates;
		}
		public double[] getZSplineCoordinates()
		{
			return zSplineCoordinates;
		}

		public double[] getXSplineDerivativeCoordinates()
		{
			return xSplineDerivativeCoordinates;
		}
		public double[] getYSplineDerivativeCoordinates()
		{
			return ySplineDerivativeCoordinates;
		}
		public double[] getZSplineDerivativeCoordinates()
		{
			return zSplineDerivativeCoordinates;
		}

		public double[] getXSplineSecondDerivativeCoordinates()
		{
			return xSplineSecondDerivativeCoordinates;
		}
		public double[] getYSplineSecondDerivativeCoordinates()
		{
			return ySplineSecondDerivativeCoordinates;
		}
		public double[] getZSplineSecondDerivativeCoordinates()
		{
			return zSplineSecondDerivativeCoordinates;
		}



		/// <summary>
		/// Reads all three sample arrays, so only an instance from the 3D constructor has them all
		/// set.
		/// </summary>
		public List<DoublePoint3D> getSplinePointList()
		{
			List<DoublePoint3D> points = new List<DoublePoint3D>();

			for (int j = 0; j < xSplineCoordinates.Length; j++)
			{
				points.Add(new DoublePoint3D(xSplineCoordinates[j], ySplineCoordinates[j], zSplineCoordinates[j]));
			}

			return points;
		}

		public List<DoublePoint2D> getSpline2DPointList()
		{
			List<DoublePoint2D> points = new List<DoublePoint2D>();

			for (int j = 0; j < xSplineCoordinates.Length; j++)
			{
				points.Add(new DoublePoint2D(xSplineCoordinates[j], ySplineCoordinates[j]));
			}

			return points;
		}

		/// <summary>
		/// Each vector is the tangent dC/dt at the matching entry of getSplinePointList; it
		/// requires calcDerivatives at construction.
		/// </summary>
		public List<DoubleVector3D> getSplineDerivative()
		{
			List<DoubleVector3D> derivatives = new List<DoubleVector3D>();

			for (int j = 0; j < xSplineDerivativeCoordinates.Length; j++)
			{
				DoubleVector3D ds = new DoubleVector3D(xSplineDerivativeCoordinates[j], ySplineDerivativeCoordinates[j], zSplineDerivativeCoordinates[j]);
				derivatives.Add(ds);
			}

			return derivatives;
		}

		public List<DoubleVector3D> getSplineSecondDerivative()
		{
			List<DoubleVector3D> derivatives = new List<DoubleVector3D>();

			for (int j = 0; j < xSplineSecondDerivativeCoordinates.Length; j++)
			{
				DoubleVector3D ds = new DoubleVector3D(xSplineSecondDerivativeCoordinates[j], ySplineSecondDerivativeCoordinates[j], zSplineSecondDerivativeCoordinates[j]);
				derivatives.Add(ds);
			}

			return derivatives;
		}

		/// <summary>
		/// Curvature at each sample from the first and second parameter derivatives, so
		/// calcDerivatives must have been true; the ratio does not depend on how fast t runs along
		/// the curve. Example: along a circle of radius 2, |ds × dds| / |ds|^3 comes to 0.5 at
		/// every sample.
		/// </summary>
		public List<float> getSplineCurvature()
		{
			List<float> curvature = new List<float>();
			for (int j = 0; j < xSplineDerivativeCoordinates.Length; j++)
			{
				DoubleVector3D ds = new DoubleVector3D(xSplineDerivativeCoordinates[j], ySplineDerivativeCoordinates[j], zSplineDerivativeCoordinates[j]);
				DoubleVector3D dds = new DoubleVector3D(xSplineSecondDerivativeCoordinates[j], ySplineSecondDerivativeCoordinates[j], zSplineSecondDerivativeCoordinates[j]);

				DoubleVector3D dsXdds = new DoubleVector3D();
				// The cross product of the two derivatives lands in dsXdds; the division below is
				// done in float, so where ds has zero length it gives infinity or NaN rather than
				// throwing.
				dsXdds.Cross(ds, dds);
				//k= |Drehgeschwindigkeit*Bogenlaenge^2|/|Ableitung|^3
				//k= |dreh*BL|/|ds|^3
				//k= |(dsXdds)|/|ds^3|

				curvature.Add((float)dsXdds.Length() / (float)Math.Pow(ds.Length(), 3));

			}
			return curvature;
		}

		/// <summary>
		/// Differentiates the basis with N'(i,j) = j/(k[i+j]-k[i])·N(i,j-1) -
		/// j/(k[i+j+1]-k[i+1])·N(i+1,j-1), taking N from BSplineBasisfunctionList, which must come
		/// from calculateBSplineBasisfunction at the same position. The output keeps the same
		/// triangular shape, and its level 0 is all zeros.
		/// </summary>
		private List<List<double>> calculateBSplineBasisfunctionDerivative(double[] knotVector, double position, List<List<double>> BSplineBasisfunctionList)
		{
			List<List<double>> basisfunDot = new List<List<double>>();

			int n = knotVector.Length - 1;

			for (int j = 0; j <= order - 1; j++)
			{
				List<double> basisfunctValues = new List<double>();


				for (int i = 0; i < n; i++)
				{
					if (j == 0)
					{
						basisfunctValues.Add(0);
					}
					else
					{
						double a1 = (position - knotVector[i]) / (knotVector[i + j] - knotVector[i]);
						double a2 = (knotVector[i + j + 1] - position) / (knotVector[i + j + 1] - knotVector[i + 1]);
						double a1dot = j / (knotVector[i + j] - knotVector[i]);
						double a2dot = -j / (knotVector[i + j + 1] - knotVector[i + 1]);

						if (Double.IsNaN(a1) || Double.IsNegativeInfinity(a1) || Double.IsPositiveInfinity(a1))
						{
							a1 = 0;
						}
						if (Double.IsNaN(a2) || Double.IsNegativeInfinity(a2) || Double.IsPositiveInfinity(a2))
						{
							a2 = 0;
						}
						// A zero-width span from a repeated knot makes j/0 infinite; setting the
						// factor to 0 drops that term, as the basis recurrence does.
						if (Double.IsNaN(a1dot) || Double.IsNegativeInfinity(a1dot) || Double.IsPositiveInfinity(a1dot))
						{
							a1dot = 0;
						}
						if (Double.IsNaN(a2dot) || Double.IsNegativeInfinity(a2dot) || Double.IsPositiveInfinity(a2dot))
						{
							a2dot = 0;
						}

						basisfunctValues.Add(a1dot * BSplineBasisfunctionList[j - 1][i] + a2dot * BSplineBasisfunctionList[j - 1][i + 1]);



					}


				}
				n = n - 1;
				basisfunDot.Add(basisfunctValues);
			}

			return basisfunDot;
		}

		/// <summary>
		/// Applies the same rule again, this time to the first-derivative levels, so level j holds
		/// the second derivative of the degree-j basis; level 1 comes out zero because derivative
		/// level 0 is zero.
		/// </summary>
		private List<List<double>> calculateBSplineBasisfunctionSecondDerivative(double[] knotVector, double position, List<List<double>> BSplineBasisfunctionDerivativeList)
		{
			List<List<double>> basisfunSecDot = new List<List<double>>();

			int n = knotVector.Length - 1;

			for (int j = 0; j <= order - 1; j++)
			{
				List<double> basisfunctValues = new List<double>();

				for (int i = 0; i < n; i++)
				{
					if (j == 0)
					{
						basisfunctValues.Add(0);
					}
					else
					{
						double a1 = (position - knotVector[i]) / (knotVector[i + j] - knotVector[i]);
						double a2 = (knotVector[i + j + 1] - position) / (knotVector[i + j + 1] - knotVector[i + 1]);
						double a1dot = j / (knotVector[i + j] - knotVector[i]);
						double a2dot = -j / (knotVector[i + j + 1] - knotVector[i + 1]);


						if (Double.IsNaN(a1) || Double.IsNegativeInfinity(a1) || Double.IsPositiveInfinity(a1))
						{
							a1 = 0;
						}
						if (Double.IsNaN(a2) || Double.IsNegativeInfinity(a2) || Double.IsPositiveInfinity(a2))
						{
							a2 = 0;
						}
						if (Double.IsNaN(a1dot) || Double.IsNegativeInfinity(a1dot) || Double.IsPositiveInfinity(a1dot))
						{
							a1dot = 0;
						}
						if (Double.IsNaN(a2dot) || Double.IsNegativeInfinity(a2dot) || Double.IsPositiveInfinity(a2dot))
						{
							a2dot = 0;
						}

						basisfunctValues.Add(a1dot * BSplineBasisfunctionDerivativeList[j - 1][i] + a2dot * BSplineBasisfunctionDerivativeList[j - 1][i + 1]);



					}

				}
				n = n - 1;
				basisfunSecDot.Add(basisfunctValues);
			}

			return basisfunSecDot;
		}

		/// <summary>
		/// Evaluates every basis function of every degree at position with the Cox-de Boor
		/// recurrence and returns levels 0 to order-1; the last level has knotVector.Length - order
		/// entries, which is one per input point for knots from calculateKnotVector.
		/// </summary>
		private List<List<double>> calculateBSplineBasisfunction(double[] knotVector, double position)
		{
			List<List<double>> basisfun = new List<List<double>>();
			double minimum = 0.0;
			double endedgevalue = 0.0;
			// minimum becomes the largest knot not above position (the search starts at 0, which
			// fits the [0,1] parameters), and endedgevalue the index of the first knot equal to
			// the last one. Example: knots 0,0,0,0.375,0.625,1,1,1 at position 0.5 give minimum
			// 0.375 and endedgevalue 5.
			for (int i = 0; i < knotVector.Length; i++)
			{
				if (knotVector[i] <= position && knotVector[i] >= minimum)
				{
					minimum = knotVector[i];
				}
				if (knotVector[i] == knotVector[knotVector.Length - 1] && endedgevalue == 0.0)
				{
					endedgevalue = i;
				}
			}


			int n = knotVector.Length - 1;
			int counter = 0;
			for (int j = 0; j <= order - 1; j++)
			{
				List<double> basisfunctValues = new List<double>();

				for (int i = 0; i < n; i++)
				{

					if (j == 0)
					{
						// Degree 0 is 1 only on the span whose left knot is the last copy of
						// minimum, which is the half-open span holding position; in the example i
						// = 3, span [0.375, 0.625), gets the 1.
						if (knotVector[i] == minimum && knotVector[i + 1] != minimum)
						{
							basisfunctValues.Add(1);
						}
						else if (position == knotVector[knotVector.Length - 1] && counter == (endedgevalue - 1))//nur bei letztem wert für position (ganz rechts)
						{
							// At position equal to the last knot, no half-open span holds it, so
							// the span ending at the clamped right end gets the 1 (index
							// endedgevalue - 1, which is 4 in the example); on this level counter
							// equals i.
							basisfunctValues.Add(1);
						}
						else
						{
							basisfunctValues.Add(0);
						}
						counter++;
					}
					else
					{
						// Cox-de Boor weights; a repeated knot gives 0/0 or x/0, and the checks
						// below turn those into 0 so that term drops out.
						double a1 = (position - knotVector[i]) / (knotVector[i + j] - knotVector[i]);
						double a2 = (knotVector[i + j + 1] - position) / (knotVector[i + j + 1] - knotVector[i + 1]);

						if (Double.IsNaN(a1) || Double.IsNegativeInfinity(a1) || Double.IsPositiveInfinity(a1))
						{
							a1 = 0;
						}
						if (Double.IsNaN(a2) || Double.IsNegativeInfinity(a2) || Double.IsPositiveInfinity(a2))
						{
							a2 = 0;
						}
				
						basisfunctValues.Add(a1*basisfun[j-1][i]+a2*basisfun[j-1][i+1]);



					}

				}
				// Each level is one entry shorter, because entry i reads entries i and i+1 of the
				// level below.
				n = n - 1;
				basisfun.Add(basisfunctValues);
			}

			return basisfun;
		}


		/*
		 *  Solve inverse problem to calculate deBoor points
		 */
		private double[][] calculateDeBoorPoints(double[] parametrisedVector, double[] knotVector, double[] yValues)
		{
			// The input values become a one-column matrix that serves as the right-hand side.
			double[][] deBoorYPoints = new double[yValues.Length][];

			for (int i = 0; i < yValues.Length; i++)
			{
				deBoorYPoints[i] = new double[1];
				deBoorYPoints[i][0] = yValues[i];
			}

			Matrix deBoorMatrix = new Matrix(deBoorYPoints);

			double[][] bsplineValues = new double[yValues.Length][];

			// Row i holds the top-level basis values at parameter i, so this matrix times the
			// control column reproduces the inputs at their parameters; it is square only when
			// parametrisedVector and yValues have equal length.
			for (int i = 0; i < parametrisedVector.Length; i++)
			{
				List<double> values = calculateBSplineBasisfunction(knotVector, parametrisedVector[i])[order - 1];

				bsplineValues[i] = new double[yValues.Length];

				for (int j = 0; j < values.Count; j++)
				{
					bsplineValues[i][j] = values[j];
				}
			}

			Matrix bsplineFunctionMatrix = new Matrix(bsplineValues);

			// The solved control column comes back as an array of one-element rows.
			return bsplineFunctionMatrix.solve(deBoorMatrix).getArray();
			
		}

		/// <summary>
		/// Fits one coordinate and stores its control values and samples in the arrays selected by
		/// coordinate (0 x, 1 y, 2 z); any other code computes the result but stores nothing.
		/// Samples sit at j / steps rather than at multiples of stepSize, so they are evenly spaced
		/// from 0 to 1.
		/// </summary>
		public void calculateSpline(double[] inputVector, double[] parametrisedVector,double stepSize,int coordinate)
		{
			// Example: stepSize 0.25 gives steps = 4 and samples at 0, 0.25, 0.5, 0.75, 1; the int
			// cast truncates, so stepSize 0.3 gives 3 steps.
			int steps = (int)(parametrisedVector[parametrisedVector.Length - 1] / stepSize);


			double[] knotVector = calculateKnotVector(inputVector, parametrisedVector);


		

			//Bestimme De-Boor-Punkte
			double[][] deBoorArray = calculateDeBoorPoints(parametrisedVector, knotVector, inputVector);


			switch (coordinate)
			{
				case 0:
					deBoorXCoordinates = new double[deBoorArray.Length];
					for (int i = 0; i < deBoorArray.Length; i++)
					{
						deBoorXCoordinates[i] = deBoorArray[i][0];
					}
					break;
				case 1:
					deBoorYCoordinates = new double[deBoorArray.Length];
					for (int i = 0; i < deBoorArray.Length; i++)
					{
						deBoorYCoordinates[i] = deBoorArray[i][0];
					}
					break;
				case 2:
					deBoorZCoordinates = new double[deBoorArray.Length];
					for (int i = 0; i < deBoorArray.Length; i++)
					{
						deBoorZCoordinates[i] = deBoorArray[i][0];
					}
					break;

			}



			double position = 0.0;

			// Zeichne Spline
			Matrix DeBoorMatrix = new Matrix(deBoorArray);


			double[][] splineValues = new double[steps + 1][];
			double[][] splineDerivativeValues = null;
			double[][] splineSecondDerivativeValues = null;

			if (calcDerivatives == true)
			{
				splineDerivativeValues = new double[steps + 1][];
				splineSecondDerivativeValues = new double[steps + 1][];
			}

			// Row j holds the top-level basis (and, if requested, its derivatives) at j / steps,
			// one entry per input, so each sample is the sum of basis value times control value.
			for (int j = 0; j <= steps; j++)
			{
				position = (double)j / steps;
				List<List<double>> basisfun = calculateBSplineBasisfunction(knotVector, position);

				List<double> lastlist = basisfun[order - 1];

				List<List<double>> basisfunDot = null;
				List<double> lastlistDot = null;

				List<double> lastlistSecDot = null;
				if (calcDerivatives == true)
				{

					basisfunDot = calculateBSplineBasisfunctionDerivative(knotVector, position, basisfun);
					lastlistDot = basisfunDot[order - 1];

					lastlistSecDot = calculateBSplineBasisfunctionSecondDerivative(knotVector, position, basisfunDot)[order - 1];

					splineDerivativeValues[j] = new double[inputVector.Length];

					splineSecondDerivativeValues[j] = new double[inputVector.Length];
				}

				splineValues[j] = new double[inputVector.Length];


				for (int i = 0; i < lastlist.Count; i++)
				{
					splineValues[j][i] = lastlist[i];

					if (calcDerivatives == true)
					{
						splineDerivativeValues[j][i] = lastlistDot[i];

						splineSecondDerivativeValues[j][i] = lastlistSecDot[i];
					}
				}


			}



			Matrix SBSplineMatrix = new Matrix(splineValues);

			// A (steps+1)×n matrix times an n×1 column gives one column of steps + 1 samples.
			Matrix zeichenVektorX = SBSplineMatrix.times(DeBoorMatrix);


			Matrix zeichenVektordotX = null;
			Matrix zeichenVektorsecDotX = null;
			if (calcDerivatives == true)
			{

				Matrix SBSplineDerivativeMatrix = new Matrix(splineDerivativeValues);

				zeichenVektordotX = SBSplineDerivativeMatrix.times(DeBoorMatrix);
				Matrix SBSplineSecondDerivativeMatrix = new Matrix(splineSecondDerivativeValues);
				zeichenVektorsecDotX = SBSplineSecondDerivativeMatrix.times(DeBoorMatrix);
			}

			switch (coordinate)
			{
				case 0:
					xSplineCoordinates = new double[zeichenVektorX.getRowDimension()];

					if (calcDerivatives == true)
					{
						xSplineDerivativeCoordinates = new double[zeichenVektordotX.getRowDimension()];
						xSplineSecondDerivativeCoordinates = new double[zeichenVektorsecDotX.getRowDimension()];
					}

					for (int i = 0; i < zeichenVektorX.getRowDimension(); i++)
					{
						xSplineCoordinates[i] = zeichenVektorX.get(i, 0);

						if (calcDerivatives == true)
						{
							xSplineDerivativeCoordinates[i] = zeichenVektordotX.get(i, 0);
							xSplineSecondDerivativeCoordinates[i] = zeichenVektorsecDotX.get(i, 0);
						}
					}break;
				case 1:
					ySplineCoordinates = new double[zeichenVektorX.getRowDimension()];

					if (calcDerivatives == true)
					{
						ySplineDerivativeCoordinates = new double[zeichenVektordotX.getRowDimension()];
						ySplineSecondDerivativeCoordinates = new double[zeichenVektorsecDotX.getRowDimension()];
					}

					for (int i = 0; i < zeichenVektorX.getRowDimension(); i++)
					{
						ySplineCoordinates[i] = zeichenVektorX.get(i, 0);

						if (calcDerivatives == true)
						{
							ySplineDerivativeCoordinates[i] = zeichenVektordotX.get(i, 0);
							ySplineSecondDerivativeCoordinates[i] = zeichenVektorsecDotX.get(i, 0);
						}
					}
					break;
				case 2:
					zSplineCoordinates = new double[zeichenVektorX.getRowDimension()];

					if (calcDerivatives == true)
					{
						zSplineDerivativeCoordinates = new double[zeichenVektordotX.getRowDimension()];
						zSplineSecondDerivativeCoordinates = new double[zeichenVektorsecDotX.getRowDimension()];
					}

					for (int i = 0; i < zeichenVektorX.getRowDimension(); i++)
					{
						zSplineCoordinates[i] = zeichenVektorX.get(i, 0);

						if (calcDerivatives == true)
						{
							zSplineDerivativeCoordinates[i] = zeichenVektordotX.get(i, 0);
							zSplineSecondDerivativeCoordinates[i] = zeichenVektorsecDotX.get(i, 0);
						}
					}
					break;

			}


		}

		/// <summary>
		/// Polyline length through the 3D samples, which approaches the arc length from below as
		/// stepSize shrinks; it needs the y and z arrays.
		/// </summary>
		public double calculateSplineLength()
		{
			List<DoublePoint3D> points = this.getSplinePointList();
			double length = 0.0;
			for (int i = 1; i < points.Count; i++)
			{
				length = length + Math.Abs(points[i].Distance(points[i - 1]));
			}


			return length;
		}

		/// <summary>
		/// Same sum over the x and y samples, for instances made with the 2D constructor.
		/// </summary>
		public double calculateSplineLength2D()
		{
			List<DoublePoint2D> points = this.getSpline2DPointList();
			double length = 0;
			for (int i = 1; i < points.Count; i++)
			{
				length = length + Math.Abs(points[i].Distance(points[i - 1]));
			}

			return length;
		}

		/// <summary>
		/// Builds a clamped knot vector by averaging: order copies of the first and last parameter,
		/// with each knot between them the mean of order - 1 consecutive interior parameters.
		/// Example: parameters 0, 0.25, 0.5, 0.75, 1 with order 3 give 0, 0, 0, 0.375, 0.625, 1, 1,
		/// 1.
		/// </summary>
		public double[] calculateKnotVector(double[] inputVector, double[] xValues)
		{

			// Simplifies to inputVector.Length + order, which makes the top basis level exactly
			// one entry per input.
			int knotVectorSize = inputVector.Length - 1 - order + 2 + 2 * order - 1;
			double[] knotVector = new double[knotVectorSize];


			for (int i = 0; i < order; i++)
			{
				knotVector[i] = xValues[0];
				knotVector[knotVector.Length - 1 - i] = xValues[inputVector.Length - 1];
			}


			// There are n - order interior knots; knot i + order - 1 averages parameters i through
			// i + order - 2.
			for (int i = 1; i <= inputVector.Length - 1 - order + 1; i++)
			{
				double sum = 0.0;
				for (int j = i; j <= i + order - 2; j++)
				{

					sum = sum + xValues[j];
				}



				knotVector[i + order - 1] = (1 / (double)(order - 1)) * sum;


			}
			return knotVector;
		}

		/// <summary>
		/// Assigns each vertex a parameter from startValue to endValue. Equidistant spaces them
		/// evenly; chordal makes each step proportional to the distance between neighbouring
		/// vertices, centripetal to its square root. Any other interpolationType prints a message
		/// and returns all zeros.
		/// </summary>
		public double[] calculateParametrisation(List<DoublePoint3D> vertices, int startValue, int endValue)
		{
			double[] parametrisedVector = new double[vertices.Count];


			if (interpolationType == INTERPOLATION_TYPE_Equidistant)
			{
				//Equidistent
				double step = (endValue - startValue) / (double)(vertices.Count - 1);

				// Example: five vertices give 0, 0.25, 0.5, 0.75, 1.
				for (int i = 0; i < vertices.Count; i++)
				{
					parametrisedVector[i] = startValue + i * step;
				}
			}
			else if (interpolationType == INTERPOLATION_TYPE_Chordal)
			{
				//Chordal
				// step is normalized: 
				double sum = 0.0;
				// Example: distances 1 and 3 between three vertices give a total of 4 and
				// parameters 0, 0.25, 1.
				for (int i = 0; i < vertices.Count - 1; i++)
				{
					sum = sum + Math.Abs(vertices[i + 1].Distance(vertices[i]));
				}

				double stepIncrease = 0;
				for (int i = 0; i < vertices.Count - 1; i++)
				{
					if (i > 0)
					{
						stepIncrease = Math.Abs(vertices[i].Distance(vertices[i - 1])) / sum * (endValue - startValue);
						parametrisedVector[i] = parametrisedVector[i - 1] + stepIncrease;
					}
					else
					{
						parametrisedVector[i] = startValue;
					}
				}

				// The loop stops one entry short and the last entry is set directly, so rounding
				// in the running sum cannot move the end off endValue.
				parametrisedVector[parametrisedVector.Length - 1] = endValue;

			}
			else if (interpolationType == INTERPOLATION_TYPE_Centripetal)
			{
				//Centripedal
				// step is normalized: 
				double sum = 0.0;
				// Example: distances 1 and 4 have square roots 1 and 2, so the parameters are 0,
				// 1/3, 1.
				for (int i = 0; i < vertices.Count - 1; i++)
				{
					sum = sum + Math.Sqrt(Math.Abs(vertices[i + 1].Distance(vertices[i])));
				}

				double stepIncrease = 0;
				for (int i = 0; i < vertices.Count - 1; i++)
				{
					if (i > 0)
					{
						stepIncrease = Math.Sqrt(Math.Abs(vertices[i].Distance(vertices[i - 1]))) / sum * (endValue - startValue);
						parametrisedVector[i] = parametrisedVector[i - 1] + stepIncrease;
					}
					else
					{
						parametrisedVector[i] = startValue;
					}
				}

				parametrisedVector[parametrisedVector.Length - 1] = endValue;
			}
			else
			{
				Console.WriteLine("Choose Parametrisation");
			}

			return parametrisedVector;
		}

		/// <summary>
		/// The same three schemes for planar vertices, using the 2D distance.
		/// </summary>
		public double[] calculateParametrisation(List<DoublePoint2D> vertices, int startValue, int endValue)
		{
			double[] parametrisedVector = new double[vertices.Count];


			if (interpolationType == INTERPOLATION_TYPE_Equidistant)
			{
				//Equidistent
				double step = (endValue - startValue) / (double)(vertices.Count - 1);

				for (int i = 0; i < vertices.Count; i++)
				{
					parametrisedVector[i] = startValue + i * step;
				}
			}
			else if (interpolationType == INTERPOLATION_TYPE_Chordal)
			{
				//Chordal
				// step is normalized: 
				double sum = 0.0;
				for (int i = 0; i < vertices.Count - 1; i++)
				{
					sum = sum + Math.Abs(vertices[i + 1].Distance(vertices[i]));
				}

				double stepIncrease = 0;
				for (int i = 0; i < vertices.Count - 1; i++)
				{
					if (i > 0)
					{
						stepIncrease = Math.Abs(vertices[i].Distance(vertices[i - 1])) / sum * (endValue - startValue);
						parametrisedVector[i] = parametrisedVector[i - 1] + stepIncrease;
					}
					else
					{
						parametrisedVector[i] = startValue;
					}
				}

				parametrisedVector[parametrisedVector.Length - 1] = endValue;

			}
			else if (interpolationType == INTERPOLATION_TYPE_Centripetal)
			{
				//Centripedal
				// step is normalized: 
				double sum = 0.0;
				for (int i = 0; i < vertices.Count - 1; i++)
				{
					sum = sum + Math.Sqrt(Math.Abs(vertices[i + 1].Distance(vertices[i])));
				}

				double stepIncrease = 0;
				for (int i = 0; i < vertices.Count - 1; i++)
				{
					if (i > 0)
					{
						stepIncrease = Math.Sqrt(Math.Abs(vertices[i].Distance(vertices[i - 1]))) / sum * (endValue - startValue);
						parametrisedVector[i] = parametrisedVector[i - 1] + stepIncrease;
					}
					else
					{
						parametrisedVector[i] = startValue;
					}
				}

				parametrisedVector[parametrisedVector.Length - 1] = endValue;
			}
			else
			{
				Console.WriteLine("Choose Parametrisation");
			}

			return parametrisedVector;
		}

		// get point on spline for parameter t, using linear interpolation
		public DoublePoint3D getPointOnSplineByLinearInterpolation(double t)
		{
			// Samples are evenly spaced at j / steps, so sample k sits at k·tStep.
			double tStep = 1 / (double)(this.xSplineCoordinates.Length - 1);

			int index = (int)(t / tStep);

			// Example: with 5 samples and t = 0.6, t / tStep = 2.4, so index is 2 and alpha 0.4,
			// blending 0.6 of sample 2 with 0.4 of sample 3. t must lie in [0,1], and x, y and z
			// must all be set.
			double alpha = (t / tStep) - index;

			// t = 1 lands exactly on the last sample, which has no successor to blend with.
			if (index == this.xSplineCoordinates.Length - 1)
			{
				return new DoublePoint3D(xSplineCoordinates[index], ySplineCoordinates[index], zSplineCoordinates[index]);
			}
			else
			{
				return new DoublePoint3D()
				{
					x = xSplineCoordinates[index] * (1 - alpha) + alpha * xSplineCoordinates[index + 1],
					y = ySplineCoordinates[index] * (1 - alpha) + alpha * ySplineCoordinates[index + 1],
					z = zSplineCoordinates[index] * (1 - alpha) + alpha * zSplineCoordinates[index + 1]
				};
			}
		}

		/// <summary>
		/// Codes for the interpolationType argument, compared in calculateParametrisation.
		/// </summary>
		public static int INTERPOLATION_TYPE_Equidistant = 1;
		public static int INTERPOLATION_TYPE_Chordal = 2;
		public static int INTERPOLATION_TYPE_Centripetal = 3;

		/// <summary>
		/// Coordinate codes that the constructors pass to calculateSpline to pick the x, y or z
		/// arrays.
		/// </summary>
		static int xCoordinate = 0;
		static int yCoordinate = 1;
		static int zCoordinate = 2;

	}
}
