/*
 * Warps 3D points with a thin-plate-spline style mapping fitted to matched source and target
 * landmarks. Each constructor ends in setLandmarks, which checks the counts, detects any nonzero z
 * and fills one regularization value per landmark. It then calls calcCoefficients, which picks the
 * 2D or the 3D solver. The solver builds a kernel matrix bordered by the landmark coordinates,
 * solves it against the targets and splits the result into affineTrans and the per-axis weight
 * arrays that transform reads. The landmark arrays are kept by reference, and the coefficients
 * reflect them only as of the last setLandmarks call.
 */
using System;
using Geometry;
using MathUtil;

namespace MathUtil.Transformation
{
	public class TransformationFieldTPS : TransformationField
	{
		/// <summary>
		/// Selects the kernel in radialFunction: 1 gives r² ln r² and 2 gives |r|. Any other value
		/// has no case there, so every kernel value becomes 0.
		/// </summary>
		public const int FUNCTION_TYPE_BOOKSTEIN2D = 1;
		public const int FUNCTION_TYPE_BOOKSTEIN3D = 2;
		public const int FUNCTION_TYPE_HARDY = 3;
		
		DoublePoint3D[] sourceLandmarks;
		DoublePoint3D[] targetLandmarks;
		bool is3D;
		int nrOfLandmarks;
		int radialFunctionType;
		
		/// <summary>
		/// Holds one value per landmark, placed on the kernel diagonal. Nonzero entries let the fit
		/// miss the targets instead of passing through them exactly.
		/// </summary>
		public double[] regParas;
		/// <summary>
		/// Holds the fitted linear part and translation, which transform applies before adding the
		/// radial terms.
		/// </summary>
		Transform3D affineTrans;
		/// <summary>
		/// Holds one weight per landmark for each output axis, indexed like sourceLandmarks.
		/// </summary>
		double[] xWeights, yWeights, zWeights;
		
		/// <summary>
		/// This overload uses the 2D kernel and zero regularization.
		/// </summary>
		public TransformationFieldTPS(DoublePoint3D[] sourceLandmarks, DoublePoint3D[] targetLandmarks) : this(sourceLandmarks, targetLandmarks, FUNCTION_TYPE_BOOKSTEIN2D) {}
		public TransformationFieldTPS(DoublePoint3D[] sourceLandmarks, DoublePoint3D[] targetLandmarks, int radialFunctionType) : this(sourceLandmarks, targetLandmarks, radialFunctionType, 0.0) {}
		
		/// <summary>
		/// When false, transform returns only the affine part.
		/// </summary>
		bool radialsOn = true;
		
		public TransformationFieldTPS(DoublePoint3D[] sourceLandmarks, DoublePoint3D[] targetLandmarks, int radialFunctionType, double[] regParas)
		{
			this.radialFunctionType = radialFunctionType;
			this.regParas = regParas;
			
			// The 0.0 applies only when regParas is null. A non-null array is used as it is, but
			// its length must equal the landmark count.
			setLandmarks(sourceLandmarks, targetLandmarks, 0.0);
		}
		public TransformationFieldTPS(DoublePoint3D[] sourceLandmarks, DoublePoint3D[] targetLandmarks, int radialFunctionType, double regPara)
		{
			this.radialFunctionType = radialFunctionType;
			setLandmarks(sourceLandmarks, targetLandmarks, regPara);
		}
		
		protected void setLandmarks(DoublePoint3D[] sourceLandmarks, DoublePoint3D[] targetLandmarks, double regPara)
		{
			this.sourceLandmarks = sourceLandmarks;
			// nrOfLandmarks is taken from the source array, and every later loop and matrix size
			// uses it.
			nrOfLandmarks = sourceLandmarks.Length;
			this.targetLandmarks = targetLandmarks;
			
			// The fields are already overwritten by the time this throws.
			if (nrOfLandmarks != targetLandmarks.Length)
				throw new Exception("nr of sourceLandmarks ("+nrOfLandmarks+") != nr of targetLandmarks ("+targetLandmarks.Length+")");
			
			//check if is3D or not. if 2D (z==0 always), then use a faster model
			is3D = false;
			for (int i = 0; i < nrOfLandmarks; i++)
			{				
				// A single nonzero z in either set switches the fit to the four-column 3D system.
				if (sourceLandmarks[i].z != 0 || targetLandmarks[i].z != 0)
				{
					is3D = true;
					break;
				}
			}
			
			if (this.regParas == null) //backward compatible mode, all regParams the same
			{
				this.regParas = new double[nrOfLandmarks];
				for (int i = 0; i < nrOfLandmarks; i++)
					this.regParas[i] = regPara;
			}
			else if (this.regParas.Length != nrOfLandmarks)
			{
				throw new Exception("nrOfLandmarks do not match nr of regParas");
			}
			
			// This must run last, because it reads is3D, regParas and both landmark arrays set
			// above.
			calcCoefficients();
		}
		
		protected void calcCoefficients()
		{
			if (is3D)
				calcCoefficients3D();
			else
				calcCoefficients2D();
		}
		
		protected double radialFunction(FloatPoint3D p1, FloatPoint3D p2)
		{
			return radialFunction(p1.Distance(p2));
		}
		protected double radialFunction(DoublePoint3D p1, DoublePoint3D p2)
		{
			return radialFunction(p1.Distance(p2));
		}
		protected double radialFunction(double dist)
		{
			double value = 0.0;
			
			switch (radialFunctionType)
			{
			case FUNCTION_TYPE_BOOKSTEIN2D:
				// r² ln r² tends to 0 as r goes to 0. The explicit case avoids 0 times negative
				// infinity, which would give NaN. Example: dist 2 gives 4·ln 4 ≈ 5.545.
				if (dist == 0)
					value = 0;
				else
					value = dist*dist * Math.Log(dist*dist);
				break;
			case FUNCTION_TYPE_BOOKSTEIN3D:
				value = Math.Abs(dist);
				break;
			}
			return value;
		}
		
		
		protected void calcCoefficients2D()
		{
			Console.WriteLine("calcCoefficients2D");
			// For n landmarks, L is the (n+3)-square system: an n×n kernel block, border rows and
			// columns n..n+2 holding 1, x and y, and a zero 3×3 corner. L must be invertible. That
			// fails when all source landmarks lie on one line or, with zero regularization, when
			// two of them coincide. Example: 4 landmarks give a 7×7 L.
			double[][] L = new double[nrOfLandmarks+3][];
			for (int i = 0; i < nrOfLandmarks+3; i++)
			{
				L[i] = new double[nrOfLandmarks+3];
			}
			
			// Targets are stored as rows. The last three entries stay 0, which forces the weights
			// to sum to zero and to be orthogonal to the x and y coordinates. The z row stays 0.
			double[][] V = new double[3][];
			for (int i = 0; i < 3; i++)
			{
				V[i] = new double[nrOfLandmarks+3];
				L[nrOfLandmarks+i] = new double[nrOfLandmarks+3];
			}
			
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				DoublePoint3D sp = sourceLandmarks[i];
				L[i][nrOfLandmarks] = 1;		L[nrOfLandmarks][i] = 1;
				L[i][nrOfLandmarks+1] = sp.x;	L[nrOfLandmarks+1][i] = sp.x;
				L[i][nrOfLandmarks+2] = sp.y;	L[nrOfLandmarks+2][i] = sp.y;
				for (int j = 0; j < nrOfLandmarks; j++)
				{
					// This value is used only when j equals i, so regParas[i] lands on the
					// diagonal. The off-diagonal entries are kernel values between pairs of source
					// points.
					double v = regParas[j];
					if(j != i)
					{
						DoublePoint3D sp2 = sourceLandmarks[j];
						v = radialFunction(sp, sp2);
					}
					L[i][j] = v;
				}
				
				DoublePoint3D tp = targetLandmarks[i];
				V[0][i] = tp.x;
				V[1][i] = tp.y;
			}
			Matrix Lm = new Matrix(L);
			Matrix Linv = Lm.inverse();
			Matrix Vm = new Matrix(V);
			// coeffMatrix is (n+3)×3: rows 0..n-1 hold the landmark weights, row n the
			// translation, and rows n+1..n+2 the linear coefficients of x and y.
			Matrix coeffMatrix = Linv.times(Vm.transpose());
			double[][] cm = coeffMatrix.getArray();
			
			DoubleVector3D translation = new DoubleVector3D(cm[nrOfLandmarks][0], cm[nrOfLandmarks][1], 0);
			
			// The block is transposed so that row i holds the x and y coefficients of output axis
			// i. It is then embedded in a 3×3 matrix whose z entry is 1.
			double[][] affTArray = coeffMatrix.getMatrix(nrOfLandmarks+1, nrOfLandmarks+2, 0, 1).transpose().getArray();
			double[][] affTArray3D = new double[3][];
			for (int i = 0; i < 2; i++)
			{
				affTArray3D[i] = new double[3];
				for (int j = 0; j < 2; j++)
				{
					affTArray3D[i][j] = affTArray[i][j];
				}
			}
			affTArray3D[2] = new double[3];
			affTArray3D[2][2] = 1;
			affineTrans = new Transform3D();
			for (int i = 0; i < affTArray3D.Length; i++)
				for (int j = 0; j < affTArray3D[i].Length; j++)
					affineTrans.set(i, j, affTArray3D[i][j]);
			affineTrans.setTranslation(translation);
			
			double[][] wArray = coeffMatrix.getMatrix(0, nrOfLandmarks-1, 0, 1).transpose().getArray();
			xWeights = wArray[0];
			yWeights = wArray[1];
			// Zero z weights keep the radial terms from moving z in 2D mode.
			zWeights = new double[nrOfLandmarks];
		}
		
		protected void calcCoefficients3D()
		{
			bool debugSystem = false;
			
			// Uses the same layout as the 2D system plus a fourth border row and column for z, so
			// L is (n+4)-square. It must be invertible, which needs four source landmarks that do
			// not all lie in one plane.
			double[][] L = new double[nrOfLandmarks+4][];
			for (int i = 0; i < nrOfLandmarks+4; i++)
			{
				L[i] = new double[nrOfLandmarks+4];
			}
			
			double[][] V = new double[3][];
			for (int i = 0; i < 3; i++)
			{
				V[i] = new double[nrOfLandmarks+4];
			}
			
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				DoublePoint3D sp = sourceLandmarks[i];
				L[i][nrOfLandmarks] = 1;	L[nrOfLandmarks][i] = 1;
				L[i][nrOfLandmarks+1] = sp.x;	L[nrOfLandmarks+1][i] = sp.x;
				L[i][nrOfLandmarks+2] = sp.y;	L[nrOfLandmarks+2][i] = sp.y;
				L[i][nrOfLandmarks+3] = sp.z;	L[nrOfLandmarks+3][i] = sp.z;
				for (int j = 0; j < nrOfLandmarks; j++)
				{
					double v = regParas[j];
					if(j != i)
					{
						DoublePoint3D sp2 = sourceLandmarks[j];
						v = radialFunction(sp, sp2);
					}
					L[i][j] = v;
				}
				
				DoublePoint3D tp = targetLandmarks[i];
				V[0][i] = tp.x;
				V[1][i] = tp.y;
				V[2][i] = tp.z;
			}
			Matrix Lm = new Matrix(L);
			Matrix Linv = Lm.inverse();
			Matrix Vm = new Matrix(V);
			Matrix coeffMatrix = Linv.times(Vm.transpose());
			
			if (debugSystem)
				Console.WriteLine("coeffMatrix:"+coeffMatrix.get(8,4));
			
			double[][] cm = coeffMatrix.getArray();
			
			// Row n holds the translation for x, y and z.
			DoubleVector3D translation = new DoubleVector3D(cm[nrOfLandmarks][0], cm[nrOfLandmarks][1], cm[nrOfLandmarks][2]);
			if (debugSystem)
				Console.WriteLine("translation:"+translation);
			// Rows n+1..n+3 give the 3×3 linear part, transposed so that row i maps to output axis
			// i.
			double[][] affTArray = coeffMatrix.getMatrix(nrOfLandmarks+1, nrOfLandmarks+3, 0, 2).transpose().getArray();
			
			affineTrans = new Transform3D();
			for (int i = 0; i < affTArray.Length; i++)
				for (int j = 0; j < affTArray[i].Length; j++)
					affineTrans.set(i,j,affTArray[i][j]);
			affineTrans.setTranslation(translation);
			
			double[][] wArray = coeffMatrix.getMatrix(0, nrOfLandmarks-1, 0, 2).transpose().getArray();
			xWeights = wArray[0];
			yWeights = wArray[1];
			zWeights = wArray[2];
			
			// Row n of L forces each axis's weights to sum to zero. These sums, printed only in
			// debug mode, therefore show how exact the solve was.
			double sumWx = 0;
			double sumWy = 0;
			double sumWz = 0;
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				sumWx += xWeights[i];
				sumWy += yWeights[i];
				sumWz += zWeights[i];
			}
			if (debugSystem)
			{
				Console.WriteLine("sumWx="+sumWx);
				Console.WriteLine("sumWy="+sumWy);
				Console.WriteLine("sumWz="+sumWz);
			}
		}
		
		
		protected void calcCoefficients3D_extended()
		{
			// the symmetric kernel matrix k, here
			// identified as {l ij}, is calculated using the radial 
			// basis function:
			// {l ij} = r(Pi ,Pj), and the matrix M looks like this
			// M={l ij 1 X1 , Y1 , Z1 1 XN YN ZN 0 0 0 0},
			// row i = xi, yi, zi
			
			bool debugSystem = false;
			// Keeps the kernel block apart from L so it can be used in the bending product at the
			// end.
			double[][] Ml = new double[nrOfLandmarks][];
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				Ml[i] = new double[nrOfLandmarks];
			}
			
			double[][] L = new double[nrOfLandmarks+4][];
			for (int i = 0; i < nrOfLandmarks+4; i++)
			{
				L[i] = new double[nrOfLandmarks+4];
			}
			
			double[][] V = new double[3][];
			for (int i = 0; i < 3; i++)
			{
				V[i] = new double[nrOfLandmarks+4];
			}
			
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				DoublePoint3D sp = sourceLandmarks[i];
				L[i][nrOfLandmarks] = 1;		L[nrOfLandmarks][i] = 1;
				L[i][nrOfLandmarks+1] = sp.x;	L[nrOfLandmarks+1][i] = sp.x;
				L[i][nrOfLandmarks+2] = sp.y;	L[nrOfLandmarks+2][i] = sp.y;
				L[i][nrOfLandmarks+3] = sp.z;	L[nrOfLandmarks+3][i] = sp.z;
				for (int j = 0; j < nrOfLandmarks; j++)
				{
					double v = regParas[j];
					if(j != i)
					{
						DoublePoint3D sp2 = sourceLandmarks[j];
						v = radialFunction(sp, sp2);
					}
					Ml[i][j] = v;
					L[i][j] = v;
				}
				
				DoublePoint3D tp = targetLandmarks[i];
				V[0][i] = tp.x;
				V[1][i] = tp.y;
				V[2][i] = tp.z;
			}
			Matrix Md = new Matrix(Ml);
			Matrix Lm = new Matrix(L);
			if (debugSystem)
				Console.WriteLine("L:"+Lm.get(8,4));
			Matrix Linv = Lm.inverse();
			if (debugSystem)
				Console.WriteLine("Linv:"+Linv.get(8,4));
			Matrix Vm = new Matrix(V);
			Matrix coeffMatrix = Linv.times(Vm.transpose());
			if (debugSystem)
				Console.WriteLine("coeffMatrix:"+coeffMatrix.get(8,4));
			double[][] cm = coeffMatrix.getArray();
			
			DoubleVector3D translation = new DoubleVector3D(cm[nrOfLandmarks][0], cm[nrOfLandmarks][1], cm[nrOfLandmarks][2]);
			if (debugSystem)
				Console.WriteLine("translation:"+translation);
			double[][] affTArray = coeffMatrix.getMatrix(nrOfLandmarks+1, nrOfLandmarks+3, 0, 2).transpose().getArray();
			
			affineTrans = new Transform3D();
			for (int i = 0; i < affTArray.Length; i++)
				for (int j = 0; j < affTArray[i].Length; j++)
					affineTrans.set(i,j,affTArray[i][j]);
			affineTrans.setTranslation(translation);
			
			Matrix W = coeffMatrix.getMatrix(0, nrOfLandmarks-1, 0, 2).transpose();
			double[][] wArray = W.getArray();
			
			xWeights = wArray[0];
			yWeights = wArray[1];
			zWeights = wArray[2];
			
			double sumWx = 0;
			double sumWy = 0;
			double sumWz = 0;
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				sumWx += xWeights[i];
				sumWy += yWeights[i];
				sumWz += zWeights[i];
			}
			if (debugSystem)
			{
				Console.WriteLine("sumWx="+sumWx);
				Console.WriteLine("sumWy="+sumWy);
				Console.WriteLine("sumWz="+sumWz);
			}
			
			// The 3×3 product W·K·Wᵀ is printed only when debugSystem is on.
			Matrix bendingMatrix = W.times(Md.times(W.transpose()));
			if (debugSystem)
				Console.WriteLine("bendingMatrix:"+bendingMatrix.get(8,4));
		}
		
		protected void calcCoefficients3D_pureRadial()
		{
			bool debugSystem = false;
			if (debugSystem)
				Console.WriteLine("calcCoefficients3D_pureRadial");
			double[][] Ml = new double[nrOfLandmarks+4][];
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				Ml[i] = new double[nrOfLandmarks];
			}
			
			double[][] V = new double[3][];
			for (int i = 0; i < 3; i++)
			{
				V[i] = new double[nrOfLandmarks+4];
			}
			
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				DoublePoint3D sp = sourceLandmarks[i];
				Ml[nrOfLandmarks][i] = 1;	//Mp[0]
				V[0][nrOfLandmarks] = 0;	//target Mp[0]
				V[1][nrOfLandmarks] = 0;	//target Mp[0]
				V[2][nrOfLandmarks] = 0;	//target Mp[0]
				for (int j = 0; j < nrOfLandmarks; j++)
				{
					double v = regParas[j];
					if(j != i)
					{
						DoublePoint3D sp2 = sourceLandmarks[j];
						v = radialFunction(sp, sp2);
					}
					Ml[i][j] = v;
				}
				
				DoublePoint3D tp = targetLandmarks[i];
				V[0][i] = tp.x;
				V[1][i] = tp.y;
				V[2][i] = tp.z;
			}
			// The four rows after the landmarks get zero targets.
			for (int i = 0; i < 4; i++)
			{
				V[0][nrOfLandmarks+i] = 0;		//Mp[i] target = (0,0,0).
				V[1][nrOfLandmarks+i] = 0;
				V[2][nrOfLandmarks+i] = 0;
			}
			
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				DoublePoint3D sp = sourceLandmarks[i];
				Ml[nrOfLandmarks][i] = 1;
				// These border rows hold 1, x, y and z of each source landmark, below the kernel
				// block rather than beside it.
				Ml[nrOfLandmarks+1][i] = sp.x;	//homogeneous coordinates Pi.x, Pi.y .. 
				Ml[nrOfLandmarks+2][i] = sp.y;	
				Ml[nrOfLandmarks+3][i] = sp.z;	//.. and Pi.z.
			}
			
			Matrix Mm = new Matrix(Ml);
			Matrix Vm = new Matrix(V);
			
			//So: Mw = V, where we need w given M and V.
			//the solution is, w = M^-1 * V
			//and then we also need to re-weight w with M:  w'=M*w
			
			Matrix Minv = Mm.inverse();
			Matrix Wm = Minv.times(Vm.transpose());	//dont forget to transpose the target-matrix
			Matrix Wm2 = Mm.times(Wm);
			
			// Wm_tps repeats the Wm product. It and Wm2 feed only the debug output.
			Matrix Wm_tps = Minv.times(Vm.transpose());
												
			if (debugSystem)
			{
				Console.WriteLine("K:"+Mm.get(8,4));
				Console.WriteLine("V:"+Vm.get(8,4));
				Console.WriteLine("W:"+Wm.get(8,4));
				Console.WriteLine("KW:"+Wm2.get(8,4));
				Console.WriteLine("KinvV:"+Wm_tps.get(8,4));
			}
			
			double[][] wArray = Wm.transpose().getArray();
			xWeights = wArray[0];
			yWeights = wArray[1];
			zWeights = wArray[2];
			
			double sumWx = 0;
			double sumWy = 0;
			double sumWz = 0;
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				sumWx += xWeights[i];
				sumWy += yWeights[i];
				sumWz += zWeights[i];
			}
			if (debugSystem)
			{
				Console.WriteLine("sumWx="+sumWx);
				Console.WriteLine("sumWy="+sumWy);
				Console.WriteLine("sumWz="+sumWz);
			}
		}
		protected void calcCoefficients3D_pureRadial2()
		{
			bool debugSystem = false;
			if (debugSystem)
				Console.WriteLine("calcCoefficients3D_pureRadial");
			
			// Builds a kernel-only n×n system with no affine border, so the weights alone must
			// reproduce the targets.
			double[][] Ml = new double[nrOfLandmarks][];
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				Ml[i] = new double[nrOfLandmarks];
			}
			
			double[][] V = new double[3][];
			for (int i = 0; i < 3; i++)
			{
				V[i] = new double[nrOfLandmarks];
			}
			
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				DoublePoint3D sp = sourceLandmarks[i];
				for (int j = 0; j < nrOfLandmarks; j++)
				{
					double v = regParas[j];
					if(j != i)
					{
						DoublePoint3D sp2 = sourceLandmarks[j];
						v = radialFunction(sp, sp2);
					}
					Ml[i][j] = v;
				}
				
				DoublePoint3D tp = targetLandmarks[i];
				V[0][i] = tp.x;
				V[1][i] = tp.y;
				V[2][i] = tp.z;
			}
			Matrix Mm = new Matrix(Ml);
			Matrix Vm = new Matrix(V);
			
			//So: Mw = V, where we need w given M and V.
			//the solution is, w = M^-1 * V
			//and then we also need to re-weight w with M:  w'=M*w
			
			Matrix Minv = Mm.inverse();
			Matrix Wm = Minv.times(Vm.transpose());	//dont forget to transpose the target-matrix
			Matrix Wm2 = Mm.times(Wm);
			
			Matrix Wm_tps = Minv.times(Vm.transpose());
												
			if (debugSystem)
			{
				Console.WriteLine("K:"+Mm.get(8,4));
				Console.WriteLine("V:"+Vm.get(8,4));
				Console.WriteLine("W:"+Wm.get(8,4));
				Console.WriteLine("KW:"+Wm2.get(8,4));
				Console.WriteLine("KinvV:"+Wm_tps.get(8,4));
			}
			
			double[][] wArray = Wm.transpose().getArray();
			xWeights = wArray[0];
			yWeights = wArray[1];
			zWeights = wArray[2];
			// affineTrans is replaced by a new default Transform3D, because this fit produces no
			// affine coefficients.
			affineTrans = new Transform3D();
			
			double sumWx = 0;
			double sumWy = 0;
			double sumWz = 0;
			for (int i = 0; i < nrOfLandmarks; i++)
			{
				sumWx += xWeights[i];
				sumWy += yWeights[i];
				sumWz += zWeights[i];
			}
			if (debugSystem)
			{
				Console.WriteLine("sumWx="+sumWx);
				Console.WriteLine("sumWy="+sumWy);
				Console.WriteLine("sumWz="+sumWz);
			}
		}
		
		public override DoublePoint3D transform(DoublePoint3D inPoint)
		{
			// The affine part is applied first. radialFunction then measures from the
			// untransformed point to each source landmark.
			DoublePoint3D newp = affineTrans.transform(inPoint);
			
			// At source landmark k, its own term uses r(0)=0. With zero regularization the result
			// therefore equals target k exactly; a nonzero regParas[k] shifts it by regParas[k]
			// times landmark k's weight.
			if (radialsOn)
			for (int i = 0; i < xWeights.Length; i++)
			{
				double value = radialFunction(inPoint, sourceLandmarks[i]);
				newp.x += xWeights[i]*value;
				newp.y += yWeights[i]*value;
				newp.z += zWeights[i]*value;
			}
			return newp;
		}
	}
}
