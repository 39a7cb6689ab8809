using System;
using Geometry;

namespace MathUtil.GeometryReference
	{
	/// <summary>Equation of the referencePlane: ax + by + cz + d = 0</summary>
	/// <remarks>@date 10.07.2012; 11.07.2012; 03.12.2012</remarks>
	public class ReferencePlane
		{
		/// <summary>
		/// Unit length is kept only by set and the vector constructor; the copy constructor copies
		/// the source normal as it is.
		/// </summary>
		private DoubleVector3D normal;
		/// <summary>
		/// Signed offset along the normal: for every point x on the plane, normal.Dot(x) equals
		/// distToOrigin.
		/// </summary>
		private double distToOrigin;
		private DoublePoint3D planePoint;
		// normal = {a,b,c} of length 1
		// DistToOrigin = +-d in coordinates of the normal vector {a,b,c}

		public ReferencePlane(ReferencePlane p)
			{
			// Copies normal and point so the new plane shares no mutable state with p.
			normal = new DoubleVector3D(p.Normal);
			distToOrigin = p.DistanceToOrigin;
			this.planePoint = new DoublePoint3D(p.PlanePoint);
			}

		public ReferencePlane(DoubleVector3D n, DoublePoint3D planePoint)
			{
			set(n, planePoint);			
			}

		public void set(DoubleVector3D n, DoublePoint3D planePoint)
			{
			normal = new DoubleVector3D(n);
			normal.Normalize();

			// Projects the given point onto the unit normal, e.g. normal (0,0,1) through (5,2,3)
			// gives distToOrigin 3.
			distToOrigin = normal.Dot(new DoubleVector3D(planePoint));
			// Stored without a copy, so later changes to the caller's point move PlanePoint but
			// not distToOrigin.
			this.planePoint = planePoint;
			}

		public ReferencePlane(DoubleVector3D n, double d)
			{
			normal = new DoubleVector3D(n);
			normal.Normalize();
			distToOrigin = d;
			// Foot of the perpendicular from the origin: normal scaled by d, e.g. normal (0,2,0),
			// d 4 gives (0,4,0).
			planePoint = new DoublePoint3D(normal);
			planePoint.Scale(distToOrigin);
			}

		/// <summary>Calculating Hesse Normalform --> normal vector with length 1.</summary>
		public void calcHessianNormalForm()
			{
			// With distance zero the sign gives no direction to pick, so the normal is left
			// unchanged.
			if(distToOrigin != 0)
				{
				// Flips normal and distance together so the plane stays the same while
				// distToOrigin becomes non-negative.
				normal.Scale(Math.Sign(distToOrigin));
				distToOrigin *= Math.Sign(distToOrigin);
				}
			else
				System.Console.WriteLine("distToOrigin equals zero");
			}

		public void switchNormalVector()
			{
			// Negating both terms describes the same plane with the opposite orientation.
			this.normal.Scale(-1);
			this.distToOrigin *= -1;
			}

		public DoubleVector3D Normal { get { return normal; } }
		public double DistanceToOrigin { get { return distToOrigin; } }
		public DoublePoint3D PlanePoint { get { return planePoint;} }

		/// <summary> Calculates a 3D line with the cutting line of the given plane and this object.
		/// Both planes must be in the normal form (Hess'sche Normalform). This means that the lenght of 
		/// their normal vectors must be one.
		/// </summary>
		public ReferenceLine cut(ReferencePlane plane2)
			{
			/* this.a * x + this.b * y + this.c * z = this.d * alpha (=1) 
 			 * plane2.a * x + plane2.b * y + plane2.c * z = plane2.d * beta
			 */
			DoubleVector3D v = this.normal;
			DoubleVector3D vp = plane2.normal;
			double d = this.distToOrigin;
			double dp = plane2.distToOrigin;
			DoubleVector3D d12 = new DoubleVector3D(); // direction of the line
			d12.Cross(v, vp);
			double scalar = v.Dot(vp);
			// Catches a dot product near +1 or -1, so opposite normals count as parallel too.
			if(Math.Abs(1.0d-Math.Abs(scalar)) < 1e-15) // planes are parallel
				{
				System.Console.WriteLine("pflh.cl.modeling.geometryReference.Plane.cut(): planes are parallel");
				return null;
				}
			// Solves the two plane equations for one point of the line, fixing one coordinate at 0
			// and solving for the other two.
			Matrix m = new Matrix(2,2);
			Matrix matVector  = new Matrix(2, 1);
			matVector.set(0, 0, d);
			matVector.set(1, 0, dp);

			DoubleVector3D p = new DoubleVector3D(); // origin of the line
			bool firstErr = true;
			// Always true here; the three blocks are tried in order until one solve succeeds.
			if(firstErr)
				{
				// try 1: only one vector component is zero ( [.., 0, ..]; [.., .., 0]; or [..., 0, 0] )
				if((Math.Abs(v.y) > 1e-10 || Math.Abs(vp.y) > 1e-10 ) &&
					(Math.Abs(v.z) > 1e-10 || Math.Abs(vp.z)> 1e-10) && 
					(Math.Abs(v.y) > 1e-10 || Math.Abs(v.z) > 1e-10) &&
					(Math.Abs(vp.y) > 1e-10 || Math.Abs(vp.z) > 1e-10) &&
					(Math.Abs(d12.x) > 1e-10))
					{ // x may be 0 --> x = 0						
					m.set(0, 0, v.y);
					m.set(0, 1, v.z);

					m.set(1, 0, vp.y);
					m.set(1, 1, vp.z);
				
					try
						{
						Matrix result = m.solve(matVector);
						firstErr = false;
						p.y = result.get(0,0);
						p.z = result.get(1,0);
						p.x = 0;
						}
					catch(MatrixSingularException) { firstErr = true; }					
					}
				}

			// Reached when the first set of guards failed or the x = 0 system was singular.
			if(firstErr)
				{
				// y may be 0 --> y = 0
				if((Math.Abs(v.x) > 1e-10 || Math.Abs(vp.x) > 1e-10 ) &&
					(Math.Abs(v.z) > 1e-10 || Math.Abs(vp.z)> 1e-10) && 
					(Math.Abs(v.x) > 1e-10 || Math.Abs(v.z) > 1e-10) &&
					(Math.Abs(vp.x) > 1e-10 || Math.Abs(vp.z) > 1e-10) &&
					(Math.Abs(d12.y) > 1e-10))
					{
					m.set(0, 0, v.x);
					m.set(0, 1, v.z);

					m.set(1, 0, vp.x);
					m.set(1, 1, vp.z);
				
					try
						{
						Matrix result = m.solve(matVector);
						firstErr = false;
						p.x = result.get(0,0);
						p.z = result.get(1,0);
						p.y = 0;
						}
					catch(MatrixSingularException) { firstErr = true; }
					}
				}

			// Last attempt has no guard or catch, so a singular matrix here throws to the caller.
			if(firstErr)
				{
				// z may be 0 --> z = 0
				m.set(0, 0, v.x);
				m.set(0, 1, v.y);

				m.set(1, 0, vp.x);
				m.set(1, 1, vp.y);
				
				Matrix result = m.solve(matVector);
				p.x = result.get(0,0);
				p.y = result.get(1,0);
				p.z = 0;
				}			

			double distFromOrigin = p.Length();

			return new ReferenceLine(d12, p, distFromOrigin);
			}

		/// <summary>Calculates the Point with the cutting line of the given line and this object.</summary>
		/// <remarks>@date 11.07.2012; 03.12.2012</remarks>
		public DoublePoint3D cut(ReferenceLine line, double accuracy)
			{
			DoubleVector3D e = line.Direction;
			// Line nearly parallel to the plane: returns a point of NaN coordinates instead of
			// null, so callers must test for NaN.
			if(Math.Abs(e.Dot(normal)) < accuracy)
				{
				return new DoublePoint3D(double.NaN, double.NaN, double.NaN);
				}
			double distToCheck     = this.distToOrigin;
			double distFromOrigin  = line.DistFromOrigin;
			DoubleVector3D normalLine    = line.Normal; // Hessian Normalform; may be (0,0,0)
			DoubleVector3D direction     = line.Direction;
			// Substitutes the line point DistFromOrigin*Normal + l*Direction into normal.Dot(x) =
			// distToOrigin and solves for l.
			double numerator = distToCheck - distFromOrigin * normalLine.Dot(normal);
			double denominator = direction.Dot(normal);
			double l = numerator / denominator;
			DoublePoint3D p = new DoublePoint3D(direction);
			p.Scale(l);
			// Result is DistFromOrigin*Normal + l*Direction, e.g. distance 2, normal (0,0,1), l 3,
			// direction (1,0,0) gives (3,0,2).
			p.ScaleAdd(line.DistFromOrigin, new DoublePoint3D(line.Normal), p);
			return new DoublePoint3D(p);
			}

		/// <summary> Gets the Hesse-normal distance. The normal vector 
		/// has coordinates from 0 to 1 in this method. </summary>
		/// <returns> The distance from the plane to the given point. </returns>
		public double signedDistance(FloatPoint3D p)
			{
			// Positive on the side the normal points to; a true distance only while the normal has
			// length 1.
			return this.normal.x * p.x + 
				this.normal.y * p.y + 
				this.normal.z * p.z - this.distToOrigin;
			}
		/// <summary> Gets the Hesse-normal distance. The normal vector 
		/// has coordinates from 0 to 1 in this method. </summary>
		/// <returns> The distance from the plane to the given point. </returns>
		public double signedDistance(DoublePoint3D p)
			{
			return this.normal.x * p.x + this.normal.y * p.y + this.normal.z * p.z - this.distToOrigin;
			}

		/// <summary>Calculate a vector that lies in this plane.</summary>
		/// <returns>A vector, that lies in the plane. If the normal vector has the form [0,0,0]
		/// => coordinates of the vector are +infinity respectively</returns>
		public DoubleVector3D getVectorInPlane()
			{
			DoubleVector3D v = new DoubleVector3D(double.PositiveInfinity,
				double.PositiveInfinity, double.PositiveInfinity);
			// Picks a vector orthogonal to the normal from the first non-zero component, e.g.
			// normal (1,1,0) gives (-1,1,0) normalised.
			if(this.normal.x != 0)
				{
				v = new DoubleVector3D(-this.normal.y / this.normal.x, 1, 0);
				v.Normalize();
				}
            else if (this.normal.y != 0)
				{
				v = new DoubleVector3D(1, -this.normal.x / this.normal.y, 0);
				v.Normalize();
				}
            else if (this.normal.z != 0)
				{
				v = new DoubleVector3D(1, 0, -(this.normal.x / this.normal.z));
				v.Normalize();
				}
			return v;
			}

		/// <summary>Gets the Hesse-normal distance. The normal vector 
		/// has coordinates from 0 to 1 in this method.</summary>
		/// <returns>The distance from the plane to the given point.</returns>
		public double absoluteDistance(FloatPoint3D p) { return Math.Abs(this.signedDistance(p));}
		/// <summary>Gets the Hesse-normal distance. The normal vector 
		/// has coordinates from 0 to 1 in this method.</summary>
		/// <returns> The distance from the plane to the given point.</returns>
		public double absoluteDistance(DoublePoint3D p)	{ return Math.Abs(this.signedDistance(p)); }
		/// <summary>
		/// Projects a 3D-Point to this plane with the plane normal through the point
		/// </summary>
		/// <param name="p">the 3D point</param>
		/// <returns>the projected point</returns>
		public DoublePoint3D projectToPlane(DoublePoint3D p)	{			
            DoubleVector3D null2P = new DoubleVector3D(this.normal);            
            // Removes the component of p along the normal, so the result satisfies signedDistance
            // 0.
            null2P.Scale(this.signedDistance(p));
            DoublePoint3D result = new DoublePoint3D(p);
            result.Sub(null2P);			
			return result;
			}
		/// <summary>Gets the mirroring point of the given point 
		/// on the other side of the plane</summary>
		/// <returns>The symetric point of the given point based on this plane</returns>
		public DoublePoint3D reflectPointThroughPlane(DoublePoint3D p)
			{
			DoubleVector3D vp = new DoubleVector3D(projectToPlane(p));
			vp.Sub(p); // vp is the vector from p through its projection on the plane
			// Twice the offset to the projection lands at equal distance on the other side.
			vp.Scale(2);  // to get the symetric point; proof is simple if you use the right hand rule...
			DoublePoint3D mirrorP = new DoublePoint3D(p);
			mirrorP.Add(vp);
			return mirrorP;
			}

		public DoubleVector3D reflectVectorThroughPlane(DoubleVector3D p)
			{
			// Treats the vector as an arrow from its projection to the projection plus p, mirrors
			// the tip and takes the difference, so only the normal component flips.
			DoublePoint3D pProjected = this.projectToPlane(new DoublePoint3D(p));
			DoublePoint3D tp = new DoublePoint3D(pProjected);
			tp.Add(p);
			DoublePoint3D pMirrored = this.reflectPointThroughPlane(new DoublePoint3D(tp));
			DoubleVector3D vp = new DoubleVector3D(pMirrored);
			vp.Sub(pProjected);
			return vp;
			}

		public static void main(String[] args)	{ }

		/// <summary>Sets an arbitrary point on the plane.</summary>
		/// <param name="planePoint">A point.</param>
		public void setPlanePoint(DoublePoint3D planePoint)
			{
			this.planePoint = new DoublePoint3D(planePoint);
			}

		/// <summary>Shift the plane with respect to the origin of the parent frame.</summary>
		/// <param name="dist">The signed distance to the old plane. </param>
		public void shiftPlane(double dist)
			{
			// Moves the stored plane point along the unit normal by dist, then rebuilds
			// distToOrigin from the moved point.
			DoubleVector3D v = new DoubleVector3D(normal);
			v.Normalize();
			v.Scale(dist);
			v.Add(planePoint);
			set(normal, new DoublePoint3D(v));
			}
		} // end of class ReferencePlane
	} // end of namespace
