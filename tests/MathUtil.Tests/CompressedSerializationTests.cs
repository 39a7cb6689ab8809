/*
 * Checks the Save and Load extension methods on files ending in .gz, in a temporary folder that
 * the constructor makes and Dispose deletes with its contents. xUnit builds a new instance for
 * each test, so each test gets its own folder. The tests cover a round trip in both formats, false
 * or null for a missing folder or file, and a binary load of another type yielding null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using MathUtil;

namespace MathUtil.Tests
{
   public class CompressedSerializationTests : IDisposable
   {
      private readonly string folder = Path.Combine(Path.GetTempPath(), "cs-" + Guid.NewGuid());

      public CompressedSerializationTests()
      {
         Directory.CreateDirectory(folder);
      }

      public void Dispose()
      {
         Directory.Delete(folder, true);
      }

      [Theory]
      [InlineData(false)]
      [InlineData(true)]
      public void SaveThenLoadGivesTheObjectBack(bool binary)
      {
         string file = Path.Combine(folder, "values.gz");

         Assert.True(new List<double> { 1.5, -2 }.Save(file, binary));

         Assert.Equal(new List<double> { 1.5, -2 }, file.Load<List<double>>(binary));
      }

      [Serializable]
      public class Marker
      {
         /// <summary>
         /// Static, so it counts every Marker deserialised in the process, not just those of one
         /// test.
         /// </summary>
         public static int loaded;

         [System.Runtime.Serialization.OnDeserialized]
         private void Count(System.Runtime.Serialization.StreamingContext context)
         {
            loaded++;
         }
      }

      [Fact]
      public void BinaryLoadReadsNoTypeOutsideTheRequestedOne()
      {
         string file = Path.Combine(folder, "marker.gz");
         Assert.True(new Marker().Save(file, true));

         Assert.Null(file.Load<List<double>>(true));
         // A count of zero means Marker's OnDeserialized callback never ran, so no Marker was
         // built while loading.
         Assert.Equal(0, Marker.loaded);
      }

      [Fact]
      public void MissingFolderOrFileGivesFalseOrDefault()
      {
         // Save is expected to return false, not throw, when the target folder does not exist.
         Assert.False(new List<double> { 1 }.Save(Path.Combine(folder, "none", "values.gz")));
         Assert.Null(Path.Combine(folder, "missing.gz").Load<List<double>>());
      }

      [Fact]
      public void SaveWithOutExceptionsWritesALoadableFile()
      {
         string file = Path.Combine(folder, "values.gz");

         // The file written here must load back with Load's default arguments.
         Assert.True(new List<int> { 3, 4 }.SaveWithOutExceptions(file));

         Assert.Equal(new List<int> { 3, 4 }, file.Load<List<int>>());
      }
   }
}
