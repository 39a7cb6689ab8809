/*
 * Groups contours, sets all their closed flags at once, flattens every point into one array and
 * averages the points into a center.
 */
using System.Collections.Generic;
using Geometry; 

namespace MathUtil
{
	public class ContourSet
	{
		public List<Contour> contourList = new List<Contour>();

		public List<Contour> ContourList
		{
			get { return contourList; }
			set { contourList = value; }
		}

		/// <summary>
		/// Affects only contours already in the list; contours added later keep their own flag.
		/// </summary>
		public void setClosed(bool val)
		{
			foreach (Contour contour in contourList)
			{
				contour.Closed = val;
			}
		}

		public void addContour(Contour contour)
		{
			contourList.Add(contour);
		}

		public Contour getContour(int i)
		{
			if (contourList == null)
				return null;
			return contourList[i];
		}

		public int getNrOfContours()
		{
			if (contourList == null)
				return 0;
			return contourList.Count;
		}

		/// <summary>
		/// Counts first to size the array, then fills it contour by contour with the same point
		/// objects the contours hold.
		/// </summary>
		public DoublePoint3D[] getAllContourPoints()
		{
			int length = 0;
			foreach (Contour contour in contourList)
			{
				length = length + contour.getNrOfPoints();
			}
			DoublePoint3D[] pointList = new DoublePoint3D[length];

			int l = 0;
			foreach (Contour contour in contourList)
			{
				foreach (DoublePoint3D point in contour.pointList)
				{
					pointList[l++] = point;
				}
			}



			return pointList;
		}
		/// <summary>
		/// Averages all points together, so a contour with more points pulls the center further
		/// toward itself; with no points the divisor is 0.
		/// </summary>
		public DoublePoint3D getCenter()
		{
			DoublePoint3D center = new DoublePoint3D();
			float counter = 0;
			foreach (Contour contour in contourList)
			{
				foreach (DoublePoint3D point in contour.pointList)
				{
					center.Add(point);
					counter++;
				}
			}
			center.Scale(1 / counter);

			return center;
		}

	}
}
