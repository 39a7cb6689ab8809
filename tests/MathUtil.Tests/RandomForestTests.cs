/*
 * Trains small forests on two separable classes and checks several things against them:
 * classification in each split mode, and serial and parallel classification giving the same
 * result. It also checks accuracy, ROC area, out-of-bag figures, scoring on samples left out of
 * training, repeatability with a fixed seed, rejection of non-finite input, and round trips
 * through binary and XML files. Each instance gets its own temporary folder, created in the
 * constructor and deleted with its contents in Dispose, so file tests do not share files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using MathUtil;

namespace MathUtil.Tests
{
   public class RandomForestTests : IDisposable
   {
      /// <summary>
      /// A fresh GUID per instance keeps the folders apart, as xUnit builds a new instance for
      /// every test.
      /// </summary>
      private readonly string folder = Path.Combine(Path.GetTempPath(), "rf-" + Guid.NewGuid());

      public RandomForestTests()
      {
         Directory.CreateDirectory(folder);
      }

      public void Dispose()
      {
         // The recursive delete also removes any forest files a test wrote.
         Directory.Delete(folder, true);
      }

      /// <summary>
      /// 40 vectors: class 0 near (10, 1), class 1 near (1, 10) in the first two features; the last
      /// two features are the same noise in both classes.
      /// </summary>
      private static void makeData(out List<double[]> data, out List<int> labels)
      {
         data = new List<double[]>();
         labels = new List<int>();
         for (int i = 0; i < 40; i++)
         {
            int label = i % 2;
            // a runs over 10.0 to 10.2 and b over 1.0 to 1.3, so the first two features always
            // keep the classes about 9 apart.
            double a = 10 + (i % 3) * 0.1;
            double b = 1 + (i % 4) * 0.1;
            // Class 0 gets (a, b) and class 1 gets (b, a); the last two features ignore the label.
            data.Add(new double[] { label == 0 ? a : b, label == 0 ? b : a, 1 + (i % 5) * 0.1, 1 + (i % 7) * 0.1 });
            labels.Add(label);
         }
      }

      private static readonly double[] clear0 = { 10.05, 1.1, 1.2, 1.3 };
      private static readonly double[] clear1 = { 1.1, 10.05, 1.2, 1.3 };
      /// <summary>
      /// between lies between the two clusters and is used to compare whole probability vectors.
      /// </summary>
      private static readonly double[] between = { 6, 5, 1.2, 1.3 };

      private static RandomForest trainedForest(RFmode mode)
      {
         List<double[]> data;
         List<int> labels;
         makeData(out data, out labels);
         // A fixed seed makes training repeatable, which the comparisons between two trained
         // forests rely on.
         RandomForest forest = new RandomForest { RfMode = mode, NumberOfTrees = 8, FixedRandomSeed = true };
         forest.train(data, labels);
         return forest;
      }

      [Theory]
      [InlineData(RFmode.Gini)]
      [InlineData(RFmode.Shannon)]
      [InlineData(RFmode.Cosine)]
      [InlineData(RFmode.BinaryCosine)]
      [InlineData(RFmode.BinaryCosineSelected)]
      [InlineData(RFmode.BinaryScalarLinear)]
      [InlineData(RFmode.BinaryReduceNegatives)]
      public void EachSplitModeClassifiesClearPoints(RFmode mode)
      {
         RandomForest forest = trainedForest(mode);
         double[] probs0, probs1;

         Assert.Equal(0, forest.classify(clear0, out probs0));
         Assert.Equal(1, forest.classify(clear1, out probs1));
         // The class probabilities must sum to 1.
         Assert.Equal(1, probs0.Sum(), 9);
         Assert.Equal(1, probs1.Sum(), 9);
      }

      [Fact]
      public void ParallelClassificationAccuracyRocAndOutOfBagFigures()
      {
         List<double[]> data;
         List<int> labels;
         makeData(out data, out labels);
         RandomForest forest = trainedForest(RFmode.Gini);
         double[] probs, probsParallel;

         // Parallel classification must give the same label and the same probability vector as the
         // serial one.
         Assert.Equal(forest.classify(between, out probs), forest.classifyParallel(between, out probsParallel));
         Assert.Equal(probs, probsParallel);
         Assert.Equal(1, forest.getAccuracy(data, labels));
         Assert.Equal(1, forest.roc(data, labels));
         // roc also stores its result in rocAuc.
         Assert.Equal(1, forest.rocAuc);
         double[,] confusion = forest.outofBagConfusionMatrix;
         // The out-of-bag confusion matrix totals 40, the number of training vectors, and
         // oobAccuracy is its diagonal share.
         Assert.Equal(40, confusion.Cast<double>().Sum());
         Assert.Equal((confusion[0, 0] + confusion[1, 1]) / 40, forest.oobAccuracy);
         Assert.True(forest.oobAccuracy > 0.9);
      }

      [Fact]
      public void PerformanceIsMeasuredOnTheSamplesNotTrainedOn()
      {
         List<double[]> data;
         List<int> labels;
         makeData(out data, out labels);
         List<int> even = Enumerable.Range(0, 20).Select(i => 2 * i).ToList();
         // trained on class 0 alone, so each of the 20 odd (class 1) vectors is called class 0
         RandomForest forest = new RandomForest { NumberOfTrees = 3, FixedRandomSeed = true };
         forest.train(even.Select(i => data[i]).ToList(), even.Select(i => labels[i]).ToList());

         // The list names the samples to skip. Skipping the evens leaves the 20 odd class 1
         // vectors, all called class 0, giving 0. Skipping the odds leaves the evens, all right,
         // giving 1.
         Assert.Equal(0, forest.performanceOnUnusedSamples(data.ToArray(), labels.ToArray(), even));
         Assert.Equal(1, forest.performanceOnUnusedSamples(data.ToArray(), labels.ToArray(), even.Select(i => i + 1).ToList()));
      }

      [Fact]
      public void FixedRandomSeedGivesTheSameForest()
      {
         double[] probsA, probsB;

         trainedForest(RFmode.Shannon).classify(between, out probsA);
         trainedForest(RFmode.Shannon).classify(between, out probsB);

         Assert.Equal(probsA, probsB);
      }

      [Fact]
      public void NonFiniteTrainingDataThrows()
      {
         List<double[]> data;
         List<int> labels;
         makeData(out data, out labels);
         // NaN and then infinity in one feature of one vector must each stop training with
         // NotFiniteNumberException.
         data[3][1] = double.NaN;
         Assert.Throws<NotFiniteNumberException>(() => new RandomForest().train(data, labels));
         data[3][1] = double.PositiveInfinity;
         Assert.Throws<NotFiniteNumberException>(() => new RandomForest().train(data, labels));
      }

      [Fact]
      public void BinaryFileLoadsTheSameForest()
      {
         RandomForest forest = trainedForest(RFmode.BinaryCosine);
         string file = Path.Combine(folder, "forest.bin");
         double[] probs, probsLoaded;

         forest.saveForest(file);
         // Constructing from a path loads the binary forest; mode, tree count and results must
         // come back unchanged.
         RandomForest loaded = new RandomForest(file);

         Assert.Equal(RFmode.BinaryCosine, loaded.RfMode);
         Assert.Equal(8, loaded.NumberOfTrees);
         Assert.Equal(forest.classify(between, out probs), loaded.classify(between, out probsLoaded));
         Assert.Equal(probs, probsLoaded);
      }

      [Fact]
      public void BinaryFileWithAnotherTypeIsRefused()
      {
         string file = Path.Combine(folder, "other.bin");
         using (Stream s = File.Create(file))
         {
            // A valid binary stream of another type must be refused with SerializationException
            // rather than read as a forest.
            new BinaryFormatter().Serialize(s, new List<string> { "not a forest" });
         }

         Assert.Throws<SerializationException>(() => new RandomForest(file));
      }

      [Theory]
      [InlineData("forest.xml")]
      [InlineData("forest.xml.gz")]
      public void XmlFileLoadsTheSameForest(string name)
      {
         RandomForest forest = trainedForest(RFmode.Cosine);
         // The feature description is set so the round trip can show it is stored and read back.
         forest.FeatureDescription = "a b c d";
         string file = Path.Combine(folder, name);
         double[] probs, probsLoaded;

         forest.saveXmlForest(file);
         RandomForest loaded = RandomForest.readXmlForest(file);

         Assert.Equal(RFmode.Cosine, loaded.RfMode);
         Assert.Equal("a b c d", loaded.FeatureDescription);
         Assert.Equal(forest.classify(between, out probs), loaded.classify(between, out probsLoaded));
         Assert.Equal(probs, probsLoaded);
         // A path with no file gives null rather than an exception.
         Assert.Null(RandomForest.readXmlForest(Path.Combine(folder, "missing.xml")));
      }
   }
}
