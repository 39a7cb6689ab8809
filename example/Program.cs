using System;
using System.Collections.Generic;
using Geometry;
using MathUtil;

namespace Example
{
   /// <summary>
   /// Uses a few of the library's classes on made-up input and prints their results.
   /// </summary>
   public static class Program
   {
      public static void Main()
      {
         // Fit an ellipse to points around one with semi-axes 3 and 2.
         List<DoublePoint3D> points = new List<DoublePoint3D>();
         for (int i = 0; i < 36; i++)
         {
            double phi = i * Math.PI / 18;
            double scatter = 1 + 0.01 * ((i % 3) - 1);
            points.Add(new DoublePoint3D(3 * Math.Cos(phi) * scatter, 2 * Math.Sin(phi) * scatter, 0));
         }
         DirectEllipseFitting fit = new DirectEllipseFitting(points, true);
         Console.WriteLine("ellipse fit: a = {0:F3}, b = {1:F3}", fit.GetA(), fit.GetB());

         // A frame from a normal, with a point mapped to world and back.
         CoordinateSystem cs = new CoordinateSystem(new DoubleVector3D(1, 2, 2));
         cs.Origin = new DoublePoint3D(10, 0, 0);
         DoublePoint3D world = cs.transformToWorld(new DoublePoint3D(1, 0, 0));
         DoublePoint3D back = cs.transformFromWorld(world);
         Console.WriteLine("frame: local (1,0,0) -> world ({0:F3}, {1:F3}, {2:F3}) -> local ({3:F3}, {4:F3}, {5:F3})",
            world.x, world.y, world.z, back.x, back.y, back.z);

         // A small random forest on two classes apart in the first feature.
         List<double[]> data = new List<double[]>();
         List<int> labels = new List<int>();
         for (int i = 0; i < 20; i++)
         {
            data.Add(new double[] { i % 2 == 0 ? 0.1 * i : 10 + 0.1 * i, i % 5 });
            labels.Add(i % 2);
         }
         RandomForest forest = new RandomForest { NumberOfTrees = 5, RfMode = RFmode.Gini, FixedRandomSeed = true };
         forest.train(data, labels);
         double[] probs;
         int label = forest.classify(new double[] { 11, 2 }, out probs);
         Console.WriteLine("forest: (11, 2) is class {0} with probability {1:F2}", label, probs[label]);
      }
   }
}
