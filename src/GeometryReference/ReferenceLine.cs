/*
 * Represents an infinite 3D line by a unit direction, a unit normal and a distance from the
 * origin, where normal times distance is the line's point nearest the origin. The point-pair
 * constructors derive that foot point in init, and distanceToLine and getClosestPointOnLine both
 * measure from it.
 */
using System;
using Geometry;
using MathUtil;

namespace MathUtil.GeometryReference{

	public class ReferenceLine{
		
		DoubleVector3D direction;
		DoubleVector3D normal;
		double distFromOrigin;
		
		public DoubleVector3D Direction { get{return direction;} }
		public DoubleVector3D Normal { get{return normal;} }
		public double DistFromOrigin { get{return distFromOrigin;} }
		
		public ReferenceLine(DoublePoint3D p, DoublePoint3D q) : this(new DoubleVector3D(p), new DoubleVector3D(q)){}
		
		/// <summary>
		/// Below this foot-point length the line counts as passing through the origin.
		/// </summary>
		double epsilon = 1e-10;
		public ReferenceLine(DoubleVector3D direction, DoublePoint3D point)
		{
			// The second point is point plus direction, so direction must be nonzero.
			DoublePoint3D p2 = new DoublePoint3D(point);
			p2.Add(direction);
			init(new DoubleVector3D(point), new DoubleVector3D(p2));
		}
		
		public ReferenceLine(DoubleVector3D p, DoubleVector3D q)
		{
			init(p, q);
		}
		
		void init(DoubleVector3D p, DoubleVector3D q)
		{
			//first thing to do is find the shortest distance to the origin, which should be the length of the normal
			DoubleVector3D normal = new DoubleVector3D(p);
			// Computes the foot of the perpendicular from the origin as q + t(p-q) with t =
			// -q·(p-q)/|p-q|², so p and q must differ. Example: p=(1,1,0) and q=(1,-1,0) give
			// t=0.5, foot (1,0,0) and distance 1.
			normal.Sub(q);
			normal.Scale((q.LengthSquared() - q.Dot(p))/normal.LengthSquared());
			normal.Add(q);
			this.normal = normal;
			distFromOrigin = this.normal.Length();
			// A foot point this close to zero cannot be normalized, so a fixed axis is stored
			// instead.
			if (distFromOrigin < epsilon)
			{
				//special case, line is through origin
				this.normal.Set(1,0,0);
			}
			else
			{
				this.normal.Normalize();
			}
			
			direction = new DoubleVector3D(q);
			direction.Sub(p);
			direction.Normalize();
		}
		
		public ReferenceLine(DoubleVector3D dir, DoubleVector3D n, double d)
		{
			direction = new DoubleVector3D(dir);
			direction.Normalize();
			normal = new DoubleVector3D(n);
			normal.Normalize();
			distFromOrigin = d;
		}
		
		public DoubleVector3D getScaledNormal()
		{
			DoubleVector3D sn = new DoubleVector3D(normal);
			sn.Scale(distFromOrigin);
			return sn;
		}
		
		public double distanceToLine(DoublePoint3D p)
		{
			//calculate vector from (rn[0]*rDistFromOrigin, rn[1]*rDistFromOrigin) to p (point)
			DoubleVector3D normalScaled = new DoubleVector3D(normal);
			normalScaled.Scale(distFromOrigin);
			
			// This is the offset from the foot point to p. Its cross product with the unit
			// direction has the perpendicular distance as its length.
			DoubleVector3D pn = new DoubleVector3D(p.x - normalScaled.x, p.y - normalScaled.y, p.z - normalScaled.z);
			
			DoubleVector3D cross = new DoubleVector3D();
			cross.Cross(pn, direction);
			
			//and get the length of the resulting vector. that is the distance to the reference line
			return Math.Abs(cross.Length()/direction.Length());
		}
		
		public DoublePoint3D getClosestPointOnLine(DoublePoint3D p)
		{
			DoubleVector3D pVec = new DoubleVector3D(p);
			
			// Gives the signed position of p's projection along the direction, measured from the
			// foot point.
			double scale = pVec.Dot(direction) - direction.Dot(normal)*distFromOrigin;
			
			DoublePoint3D cp = new DoublePoint3D(direction);
			cp.Scale(scale);
			cp.x += distFromOrigin*normal.x;
			cp.y += distFromOrigin*normal.y;
			cp.z += distFromOrigin*normal.z;
			
			return cp;
		}
		
		public static void main(String[] args)
		{
			DoubleVector3D dir = new DoubleVector3D(-4,1,1);
			DoubleVector3D n = new DoubleVector3D(2, 0, 1);
			// After normalizing, normal times d is n itself, so this line passes through (2,0,1).
			ReferenceLine rl1 = new ReferenceLine(dir, n, n.Length());
			
			DoublePoint3D p = new DoublePoint3D(0,5,6);
			
			rl1.getClosestPointOnLine(p);
		}
	}
}
