using System.Collections.Generic;

namespace MathUtil
{
   /// <summary>
   /// Union-find over an int array. A negative entry marks a root, and other entries hold the
   /// parent index.
   /// </summary>
   public class FindUnionUtils
   {
      /// <summary>
      /// There is no path compression, so recursion depth is the tree depth.
      /// </summary>
      public static int find(int[] labelFusion, int x)
      {
         if (labelFusion[x] < 0)
         {
            return x;
         }
         else
         {
         return find(labelFusion, labelFusion[x]);
         }
      }

      public static void union(int[] labelFusion, int a, int b)
      {
         unionSets(labelFusion,find(labelFusion,a), find(labelFusion,b));
      }

      /// <summary>
      /// Union by rank. The negative values store -rank-ish heights, so a more negative value means
      /// a taller tree. Both arguments must be roots. Equal heights deepen root1 by one, and the
      /// same root twice is left as it is.
      /// </summary>
      public static int unionSets(int[] labelFusion, int root1, int root2)
      {
         if (root1 == root2)
         {
            return root1;
         }
         if(labelFusion[root2] < labelFusion[root1])
         {
            labelFusion[root1] = root2;
            return root2;
         }
         else
         {
            if (labelFusion[root1] == labelFusion[root2])
            {
               labelFusion[root1]--;
            }
            labelFusion[root2] = root1;

            return root1;
         }
      }

      /// <summary>
      /// Follows the mapping from label to smaller label until a key has no entry. A cycle in the
      /// table would loop forever.
      /// </summary>
      public static int findRootLabel(ref System.Collections.Hashtable labelFusion, int label)
      {
         int curLabel = label;
         while (labelFusion.ContainsKey(curLabel))
         {
            curLabel = (int)labelFusion[curLabel];
         }
         return curLabel;
      }

      /// <summary>
      /// Keeps each label mapped to the smallest label seen. A replaced mapping is re-linked
      /// recursively so no link is lost.
      /// </summary>
      private void addLabel(ref System.Collections.Hashtable labelFusion, int maxVal, int minVal)
      {
         if (labelFusion[maxVal] == null)
         {
            labelFusion.Add(maxVal, minVal);
         }
         else
         {
            //höheren
            if ((int)labelFusion[maxVal] > minVal)
            {
               int tmp = (int)labelFusion[maxVal];
               labelFusion.Remove(maxVal);
               labelFusion.Add(maxVal, minVal);
               addLabel(ref labelFusion, tmp, minVal);
            }
            else if ((int)labelFusion[maxVal] < minVal)
            {
               addLabel(ref labelFusion, minVal, (int)labelFusion[maxVal]);
            }
         }
      }
   }
}
