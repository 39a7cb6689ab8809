/*
 * Checks the union-find helpers on an array where a negative entry marks a root, growing more
 * negative as its tree gets taller, and any other entry names a parent. Also checks the chain
 * lookup through a label table.
 */
using System.Collections;
using Xunit;
using MathUtil;

namespace MathUtil.Tests
{
   public class FindUnionUtilsTests
   {
      [Fact]
      public void UnionOfSeparateSetsGivesOneRoot()
      {
         int[] labels = { -1, -1, -1, -1, -1 };

         FindUnionUtils.union(labels, 0, 1);
         FindUnionUtils.union(labels, 2, 3);
         // Joining 1 and 3 joins their roots 0 and 2.
         FindUnionUtils.union(labels, 1, 3);

         // equal heights hang the second root under the first: 0 is the root, two levels high
         Assert.Equal(new[] { -3, 0, 0, 2, -1 }, labels);
         for (int i = 0; i < 4; i++)
         {
            Assert.Equal(0, FindUnionUtils.find(labels, i));
         }
         Assert.Equal(4, FindUnionUtils.find(labels, 4));
         // the taller tree (root 0) takes the single node 4
         Assert.Equal(0, FindUnionUtils.unionSets(labels, 4, 0));
         Assert.Equal(0, FindUnionUtils.find(labels, 4));
      }

      [Fact]
      public void UnionWithinOneSetChangesNothing()
      {
         int[] labels = { -1, -1 };
         FindUnionUtils.union(labels, 0, 1);

         // Both nodes already share root 0, so the array is left as it was.
         FindUnionUtils.union(labels, 1, 0);

         Assert.Equal(new[] { -2, 0 }, labels);
         Assert.Equal(0, FindUnionUtils.find(labels, 1));
      }

      [Fact]
      public void FindRootLabelFollowsAChain()
      {
         // 5 maps to 3 and 3 maps to 1; 1 has no entry, so it is the root, and 7, with no entry at
         // all, is its own root.
         Hashtable fusion = new Hashtable { { 5, 3 }, { 3, 1 } };

         Assert.Equal(1, FindUnionUtils.findRootLabel(ref fusion, 5));
         Assert.Equal(7, FindUnionUtils.findRootLabel(ref fusion, 7));
      }
   }
}
