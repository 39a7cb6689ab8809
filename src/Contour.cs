/*
 * Holds one ordered list of 3D points and a flag marking whether the contour is closed; the public
 * field and the PointList property share the same list.
 */
using System.Collections.Generic;
using Geometry; 

namespace MathUtil
{
	public class Contour
	{


		public List<DoublePoint3D> pointList = new List<DoublePoint3D>();

		private bool closed;


		public List<DoublePoint3D> PointList
		{
			get { return pointList; }
			set { pointList = value; }
		}
		public bool Closed
		{
			get { return closed; }
			set { closed = value; }
		}


		public int getNrOfPoints()
		{
			// Covers a list set to null through PointList.
			if (pointList == null)
				return 0;
			return pointList.Count;
		}

		public void addPoint(DoublePoint3D point)
		{
			pointList.Add(new DoublePoint3D(point));
		}
	}
}
