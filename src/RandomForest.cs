/*
 * Trains, stores and applies a random forest of binary decision trees over dense double vectors
 * with integer labels. Training fills the tree list in parallel, and each tree is grown
 * recursively by the Node constructor from a row subset drawn without repeats, with the split rule
 * chosen by RFmode. Out-of-bag votes from the finished trees then give an accuracy, a confusion
 * matrix and a mean leaf depth. Classification walks every tree to one leaf and sums the leaf vote
 * counts. Forests are saved either with BinaryFormatter, which on load is limited by ForestBinder
 * to a fixed type list, or as XML, where the linked nodes are flattened into index-addressed lists
 * by Tree and relinked on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using Geometry;
using System.Runtime.Serialization.Formatters.Binary;

namespace MathUtil
{
    /// <summary>
    /// Public fields are settings that train reads, while nLabels and treeList are filled by
    /// training or loading and read by every classify call. A forest with no trees and nLabels 0
    /// gets an empty probability array from classify, and the vote-reading loops never run.
    /// </summary>
    public class RandomForest
    {
        /// <summary>
        /// Flat form of a forest that saveXmlForest writes and readXmlForest reads. Each tree is a
        /// Tree whose nodes refer to their children by list index instead of by object reference,
        /// so the stored form holds no linked objects.
        /// </summary>
        [Serializable]
        public class ForestForSaving
        {
            /// <summary>
            /// Only the constructor that takes trees sets this, to the number of converted trees.
            /// It is -1 on an instance made by the parameterless constructor until a loaded value
            /// replaces it.
            /// </summary>
            public int nTrees = -1;
            public int nLabels;
            /// <summary>
            /// Average number of nodes, inner and leaf, over all trees. It is written on save, but
            /// readXmlForest does not copy it back into the forest.
            /// </summary>
            public double meanNodesPerTree;
            public RFmode rfMode;
            public string featureDescription;
            public List<Tree> trees = new List<Tree>();

            /// <summary>
            /// XmlSerializer needs a public parameterless constructor to create the object before
            /// it fills the fields on load.
            /// </summary>
            public ForestForSaving() { }

            /// <summary>
            /// Trees are converted in list order, so tree i here is treeList[i]. The node counts
            /// are summed and then divided by the tree count, so trees of 3 and 7 nodes give 5. An
            /// empty list leaves nTrees at 0 and, because of the guard, the mean at 0 instead of
            /// dividing by zero.
            /// </summary>
            public ForestForSaving(List<Node> trees, int nLabels, RFmode rfMode, string featureDescription)
            {
                foreach (Node t in trees)
                    this.trees.Add(Tree.convertTree(t));
                this.nLabels = nLabels;
                this.rfMode = rfMode;
                nTrees = this.trees.Count;
                this.featureDescription = featureDescription;
                foreach (Tree t in this.trees)
                    meanNodesPerTree += t.idxNodes.Count;
                if (nTrees > 0)
                    meanNodesPerTree /= nTrees;
            }

        }

        /// <summary>
        /// Tree stored as a list of nodes, with the root at idxNodes[0]. In each node, leftIdx and
        /// rightIdx are positions in this same list, and -1 means the child is absent.
        /// </summary>
        [Serializable]
        public class Tree
        {
            public List<NodeWithIdxPtrs> idxNodes = new List<NodeWithIdxPtrs>();

            /// <summary>
            /// Collects every node reachable from startNode with an explicit stack, depth first,
            /// then turns each child reference into that child's position in the collected list.
            /// The root is added first, so it always ends up at index 0, which convertToStartNode
            /// relies on.
            /// </summary>
            public static Tree convertTree(Node startNode)
            {
                Stack<Node> stack = new Stack<Node>();
                List<Node> nodesOfTree = new List<Node>();
                nodesOfTree.Add(startNode);
                stack.Push(startNode);
                while (stack.Count > 0)
                {
                    Node current = stack.Pop();
                    if (current.left != null)
                    {
                        // The Contains check keeps a node that is reached twice from being stored
                        // twice. Contains and the IndexOf calls below scan the whole list, so the
                        // work grows with the square of the node count.
                        if (!nodesOfTree.Contains(current.left))
                        {
                            nodesOfTree.Add(current.left);
                            stack.Push(current.left);
                        }
                    }
                    if (current.right != null)
                    {
                        if (!nodesOfTree.Contains(current.right))
                        {
                            nodesOfTree.Add(current.right);
                            stack.Push(current.right);
                        }
                    }
                }
                Tree idxTree = new Tree();
                // The index nodes are added in the same order as nodesOfTree, so position i in
                // idxNodes describes nodesOfTree[i]. A null child is not in the list, so IndexOf
                // returns -1 for it, which is the no-child marker.
                for (int i = 0; i < nodesOfTree.Count; i++)
                {
                    Node currentNode = nodesOfTree[i];
                    NodeWithIdxPtrs currentIdxNode = new NodeWithIdxPtrs(nodesOfTree[i]);
                    currentIdxNode.leftIdx = nodesOfTree.IndexOf(currentNode.left);
                    currentIdxNode.rightIdx = nodesOfTree.IndexOf(currentNode.right);
                    idxTree.idxNodes.Add(currentIdxNode);
                }
                return idxTree;
            }

            /// <summary>
            /// Relinks an index tree in two passes. The first pass creates every node. The second
            /// pass sets the child references, and it must come after the first because a child can
            /// sit later in the list than its parent. Depth is not stored, so the rebuilt nodes
            /// keep depth 0.
            /// </summary>
            public static Node convertToStartNode(Tree tree)
            {
                List<Node> nodesOfTree = new List<Node>();
                for (int i = 0; i < tree.idxNodes.Count; i++)
                {
                    nodesOfTree.Add(tree.idxNodes[i].convertToNode());
                }
                for (int i = 0; i < tree.idxNodes.Count; i++)
                {
                    if (tree.idxNodes[i].leftIdx >= 0)
                        nodesOfTree[i].left = nodesOfTree[tree.idxNodes[i].leftIdx];
                    if (tree.idxNodes[i].rightIdx >= 0)
                        nodesOfTree[i].right = nodesOfTree[tree.idxNodes[i].rightIdx];
                }
                // The root is the first entry, matching convertTree. A tree with no nodes makes
                // this list access throw ArgumentOutOfRangeException.
                return nodesOfTree[0];
            }
        }

        /// <summary>
        /// Split and leaf data of one Node, without its child references and depth, plus the child
        /// positions in the owning Tree's list. The array fields are assigned, not copied, so a
        /// node and its index form share the same arrays.
        /// </summary>
        [Serializable]
        public class NodeWithIdxPtrs
        {
            public int leftIdx;
            public int rightIdx;
            public double[] votes;
            public bool isTerminalLeaf;
            public double[] cosineClassifier;
            public double[] meanVecEuc;
            public double threshold;
            public int selectedFeature;
            public int[] selectedFeatureIdcs;
            public double[] selectedFeatureVec;

            public NodeWithIdxPtrs() { }
            public NodeWithIdxPtrs(Node n)
            {
                this.votes = n.votes;
                this.isTerminalLeaf = n.isTerminalLeaf;
                this.cosineClassifier = n.cosineClassifier;
                this.meanVecEuc = n.meanVecEuc;
                this.threshold = n.threshold;
                this.selectedFeature = n.selectedFeature;
                this.selectedFeatureIdcs = n.selectedFeatureIdcs;
                this.selectedFeatureVec = n.selectedFeatureVec;
            }

            /// <summary>
            /// Copies the split and leaf fields back into a new Node. The child references stay
            /// null until Tree.convertToStartNode wires them from leftIdx and rightIdx.
            /// </summary>
            public Node convertToNode()
            {
                Node n = new Node();
                n.votes = votes;
                n.isTerminalLeaf = isTerminalLeaf;
                n.cosineClassifier = cosineClassifier;
                n.meanVecEuc = meanVecEuc;
                n.threshold = threshold;
                n.selectedFeature = selectedFeature;
                n.selectedFeatureIdcs = selectedFeatureIdcs;
                n.selectedFeatureVec = selectedFeatureVec;
                return n;
            }
        }

        /// <summary>
        /// A tree node that is either a leaf holding per-label vote counts, or a split node whose
        /// test depends on the mode. In Cosine mode it uses cosineClassifier and threshold, in
        /// BinaryCosine and BinaryCosineSelected it uses selectedFeatureIdcs, selectedFeatureVec
        /// and threshold, and in the other modes it uses selectedFeature and threshold. The same
        /// rfMode must be passed when classifying as when building, or isLeftOrRight reads fields
        /// that were never set.
        /// </summary>
        [Serializable]
        public class Node
        {
            public Node left;
            public Node right;
            public double[] votes;
            public bool isTerminalLeaf;
            public double[] cosineClassifier;
            public double[] meanVecEuc;
            public double threshold;
            public int selectedFeature;
            public int[] selectedFeatureIdcs;
            public double[] selectedFeatureVec;
            public int depth;

            public Node()
            {
                Console.WriteLine();
            }

            /// <summary>
            /// Builds the whole subtree for the given rows recursively. sample holds row indices
            /// into data and labels, and each label value must lie in 0..nLabels-1 because it
            /// indexes the votes array. The same rnd is passed down to both children, so a tree
            /// built with a fixed seed is reproducible.
            /// </summary>
            public Node(List<int> sample, List<double[]> data, int depth, RFmode rfMode, List<int> labels, int nLabels, int maxTreeDepth, Random rnd, double randomFeatureSize, bool useAllFeatures)
            {
                this.depth = depth;
                // A node becomes a leaf when at most one row is left, when all rows share one
                // label, or when the depth limit is reached. With maxTreeDepth 10, the root is at
                // depth 0 and any node at depth 10 becomes a leaf. A maxTreeDepth of 0 or less
                // means no depth limit.
                if (testIfSingleLabel(sample, labels) || (maxTreeDepth > 0 && depth >= maxTreeDepth))
                {
                    this.isTerminalLeaf = true;
                    this.votes = new double[nLabels];
                    // Leaf votes are raw counts per label. Rows labelled 1, 1 and 0 with nLabels 3
                    // give [1, 2, 0], and an empty sample gives all zeros.
                    foreach (int id in sample)
                        this.votes[labels[id]]++;
                }
                else
                {
                    // Each mode picks its split parameters through its own search. A mode that
                    // matches none of these branches leaves threshold and selectedFeature at 0.
                    if (rfMode == RFmode.Cosine)
                        cosineClassifier = findBestThreshold_Cosine(sample, out threshold, data, labels);
                    else if (rfMode == RFmode.BinaryCosine)
                        selectedFeatureIdcs = findBestThreshold_BinaryCosine(sample, out threshold, out selectedFeatureVec, data, labels, rnd, randomFeatureSize, useAllFeatures);
                    else if (rfMode == RFmode.BinaryCosineSelected)
                        selectedFeatureIdcs = findBestThreshold_BinaryCosineSelected(sample, out threshold, out selectedFeatureVec, data, labels, rnd, randomFeatureSize, useAllFeatures);
                    else if (rfMode == RFmode.Gini)
                        this.selectedFeature = findBestFeatureAndThreshold_Gini(sample, out threshold, data, labels, rnd, randomFeatureSize);
                    else if (rfMode == RFmode.Shannon)
                        this.selectedFeature = findBestFeatureAndThreshold_ShannonEntropy(sample, out threshold, data, labels, rnd, randomFeatureSize, useAllFeatures);
                    else if (rfMode == RFmode.BinaryScalarLinear)
                        this.selectedFeature = findBestFeatureAndThreshold_BinaryScalarLinear(sample, out threshold, data, labels, rnd, randomFeatureSize, useAllFeatures);
                    else if (rfMode == RFmode.BinaryReduceNegatives)
                        this.selectedFeature = findBestFeatureAndThreshold_BinaryReduceNegatives(sample, out threshold, data, labels, rnd, randomFeatureSize, useAllFeatures);
                    if (double.IsNaN(threshold))
                        Console.WriteLine("??");
                    // Rows whose test value is at or above the threshold go left, and all others
                    // go right, using the same isLeftOrRight test that classification applies
                    // later.
                    List<int> sampleLeft = new List<int>();
                    List<int> sampleRight = new List<int>();
                    foreach (int id in sample)
                    {
                        if (isLeftOrRight(data[id], rfMode) > 0)
                            sampleLeft.Add(id);
                        else
                            sampleRight.Add(id);
                    }
                    // When the split sends every row to one side, a random half of them is moved
                    // to the other side. A sample here has at least two rows with mixed labels, so
                    // both children get rows and each is smaller than this node, which keeps the
                    // recursion shrinking.
                    if (sampleLeft.Count == 0)
                    {
                        sampleLeft = popHalfMembersRnd(sampleRight, rnd);
                    }
                    else if (sampleRight.Count == 0)
                    {
                        sampleRight = popHalfMembersRnd(sampleLeft, rnd);
                    }
                    this.left = new Node(sampleLeft,  data, depth + 1, rfMode, labels, nLabels, maxTreeDepth, rnd, randomFeatureSize, useAllFeatures);
                    this.right = new Node(sampleRight, data, depth + 1,  rfMode, labels, nLabels, maxTreeDepth, rnd, randomFeatureSize, useAllFeatures);
                }
            }

            static int popOneRndMember(List<int> sample, Random rnd)
            {
                int idx = rnd.Next(sample.Count);
                int retMember = sample[idx];
                sample.RemoveAt(idx);
                return retMember;
            }

            /// <summary>
            /// Moves random members out of sample into the returned list until the returned list is
            /// at least as long as what remains. Five members give three returned and two kept, and
            /// two members give one each. The argument list is changed in place.
            /// </summary>
            private static List<int> popHalfMembersRnd(List<int> sample, Random rnd)
            {
                List<int> retList = new List<int>();
                while (retList.Count < sample.Count)
                {
                    int idx = rnd.Next(sample.Count);
                    retList.Add(sample[idx]);
                    sample.RemoveAt(idx);
                }
                return retList;

            }

            /// <summary>
            /// Cosine split. The summed vectors of the most frequent label in the sample are scaled
            /// to unit length, and the threshold is placed on the cosine between each row and that
            /// direction. The array of label counts has labels.Count slots and is indexed by label
            /// value.
            /// </summary>
            double[] findBestThreshold_Cosine(List<int> sample, out double threshold, List<double[]> data, List<int> labels)
            {
                int n = labels.Count;
                int[] labelOccurences = new int[n];
                foreach (int id in sample)
                    labelOccurences[labels[id]]++;
                // The count comparison is strict, so on a tie the lowest label value becomes the
                // dominant class.
                int dominantClass = -1;
                int dominatingOccurences = -1;
                for (int i = 0; i < n; i++)
                {
                    if (labelOccurences[i] > dominatingOccurences)
                    {
                        dominatingOccurences = labelOccurences[i];
                        dominantClass = i;
                    }
                }
                List<int> sampleDominant = new List<int>();
                foreach (int id in sample)
                {
                    if (labels[id] == dominantClass)
                        sampleDominant.Add(id);
                }
                // The direction is the sum of the dominant class's vectors, divided by its length.
                // A zero sum stays a zero vector, and getCosine then returns -2 for every row.
                int l = data[0].Length;
                double[] bestVector = new double[l];
                for (int i = 0; i < l; i++)
                {
                    foreach (int idx in sampleDominant)
                        bestVector[i] += data[idx][i];
                }
                double len = 0;
                for (int i = 0; i < l; i++)
                    len += bestVector[i] * bestVector[i];
                if (len > 0)
                {
                    len = Math.Sqrt(len);
                    for (int i = 0; i < l; i++)
                        bestVector[i] /= len;
                }
                List<double> posQueueValues = new List<double>();
                List<double> negQueueValues = new List<double>();
                foreach (int id in sample)
                {
                    double cos = getCosine(bestVector, data[id]);
                    if (labels[id] == dominantClass)
                        posQueueValues.Add(cos);
                    else
                        negQueueValues.Add(cos);
                }
                posQueueValues.Sort();
                negQueueValues.Sort();
                // The threshold lies halfway between the lowest cosine of the dominant class and
                // the highest cosine of the other rows. For example, 0.8 and 0.4 give 0.6. With no
                // other rows, it is set one below the lowest dominant cosine.
                if (negQueueValues.Count > 0)
                    threshold = (posQueueValues[0] + negQueueValues[negQueueValues.Count - 1]) / 2;
                else
                    threshold = posQueueValues[0] - 1;
                return bestVector;
            }


            /// <summary>
            /// Cosine of the angle between two vectors. It returns -2, a value outside the real
            /// range of -1 to 1, when either vector has zero length. The loop runs over s1.Length,
            /// so s2 must be at least that long.
            /// </summary>
            double getCosine(double[] s1, double[] s2)
            {
                double dot = 0;
                double len1 = 0;
                double len2 = 0;
                for (int i = 0; i < s1.Length; i++)
                {
                    dot += s1[i] * s2[i];
                    len1 += s1[i] * s1[i];
                    len2 += s2[i] * s2[i];
                }
                double cos = -2;
                if (len1 > 0 && len2 > 0)
                {
                    cos = dot / Math.Sqrt(len1 * len2);
                }
                return cos;
            }

            private double getEucDist(double[] meanVec, double[] s)
            {
                double dist = 0;
                for (int i = 0; i < s.Length; i++)
                {
                    double diff = meanVec[i] - s[i];
                    dist += diff * diff;
                }
                return Math.Sqrt(dist);
            }

            /// <summary>
            /// Unit vector pointing from vec0 to vec1. Equal inputs give a zero vector, because the
            /// division is skipped when the length is 0.
            /// </summary>
            double[] getNormalizedVecDiff(double[] vec0, double[] vec1)
            {
                double[] vDiff = new double[vec0.Length];
                double vDiffLen = 0;
                for (int i = 0; i < vDiff.Length; i++)
                {
                    vDiff[i] = vec1[i] - vec0[i];
                    vDiffLen += vDiff[i] * vDiff[i];
                }
                vDiffLen = Math.Sqrt(vDiffLen);
                if (vDiffLen > 0)
                {
                    for (int i = 0; i < vDiff.Length; i++)
                        vDiff[i] /= vDiffLen;
                }
                return vDiff;
            }

            /// <summary>
            /// Scales d to unit length in place and returns the same array. A zero vector is
            /// returned unchanged.
            /// </summary>
            double[] getNormalizedVec(double[] d)
            {
                double len = 0;
                for (int i = 0; i < d.Length; i++)
                    len += d[i] * d[i];
                if (len > 0)
                {
                    len = Math.Sqrt(len);
                    for (int i = 0; i < d.Length; i++)
                        d[i] /= len;
                }
                return d;
            }

            /// <summary>
            /// Collects the values of dataVec at the given feature positions, in the order of
            /// featuresIdcs.
            /// </summary>
            double[] getSelectionVector(double[] dataVec, int[] featuresIdcs)
            {
                double[] selectVec = new double[featuresIdcs.Length];
                for (int i = 0; i < featuresIdcs.Length; i++)
                    selectVec[i] = dataVec[featuresIdcs[i]];
                return selectVec;
            }

            /// <summary>
            /// Dot product of v with dataVec taken only at featuresIdcs. The loop runs over
            /// v.Length, so featuresIdcs needs at least that many entries. It is used with the
            /// pairs selectedFeatureIdcs and selectedFeatureVec, whose orders match.
            /// </summary>
            double selectedDot(double[] dataVec, int[] featuresIdcs, double[] v)
            {
                double dot = 0;
                for (int i = 0; i < v.Length; i++)
                    dot += dataVec[featuresIdcs[i]] * v[i];
                return dot;
            }

            /// <summary>
            /// return best feature determined by a gini criterion
            /// </summary>
            /// <param name="sample"></param>
            /// <param name="bestThreshold"></param>
            /// <param name="data"></param>
            /// <param name="labels"></param>
            /// <param name="rnd"></param>
            /// <param name="randomFeatureSize"></param>
            /// <returns></returns>
            int findBestFeatureAndThreshold_Gini(List<int> sample, out double bestThreshold, List<double[]> data, List<int> labels, Random rnd, double randomFeatureSize)
            {
                int nClasses = labels.Count;
                int nFeatures = data[0].Length;
                // By default, about the square root of the feature count is tried, so 100 features
                // give 10. A randomFeatureSize in (0, 1] replaces this with that fraction, so 0.25
                // of 100 gives 25. Either way at least one feature is tried.
                int numRandomFeatures = Math.Max(1, (int)Math.Round(Math.Sqrt(nFeatures)));
                if (randomFeatureSize > 0 && randomFeatureSize <= 1)
                    numRandomFeatures = Math.Max(1, (int)Math.Round(randomFeatureSize * nFeatures));
                int bestFeature = 0;
                double overallBestPurity = double.MaxValue;
                bestThreshold = 0;
                int[] randomFeatures = getRandomSampleOutOfFeatures(numRandomFeatures, rnd, nFeatures);
                for (int fi = 0; fi < numRandomFeatures; fi++)
                {
                    int feature = randomFeatures[fi];
                    List<double> sampleValues = new List<double>();
                    List<int> sampleLabels = new List<int>();
                    foreach (int id in sample)
                    {
                        double sampleVal = data[id][feature];
                        sampleValues.Add(sampleVal);
                        sampleLabels.Add(labels[id]);
                    }
                    double bestPurity = double.MaxValue;
                    double bestThresholdForThisFeature = 0;
                    // Each sample value is a candidate. When the candidate is the smallest value,
                    // nothing falls below it, nSmallerThanThreshold is 0, and dividing by it makes
                    // gini1 and weightedGini NaN. NaN never passes the less-than test, so that
                    // candidate is never kept.
                    for (int ti = 0; ti < sampleValues.Count; ti++)
                    {
                        //   create separation with sample value
                        double currentThreshold = sampleValues[ti];
                        double[] probabilitiesBiggerThanThreshold = new double[nClasses];
                        double[] probabilitiesSmallerThanThreshold = new double[nClasses];
                        double nBiggerThanThreshold = 0;
                        double nSmallerThanThreshold = 0;
                        for (int i = 0; i < sampleValues.Count; i++)
                        {
                            if (sampleValues[i] >= currentThreshold)
                            {

                                probabilitiesBiggerThanThreshold[sampleLabels[i]]++;
                                nBiggerThanThreshold++;
                            }
                            else
                            {
                                probabilitiesSmallerThanThreshold[sampleLabels[i]]++;
                                nSmallerThanThreshold++;

                            }
                        }
                        for (int i = 0; i < nClasses; i++)
                        {
                            probabilitiesBiggerThanThreshold[i] /= nBiggerThanThreshold;
                        }
                        double gini0 = 0;
                        for (int i = 0; i < nClasses; i++)
                        {
                            gini0 += probabilitiesBiggerThanThreshold[i] * (1 - probabilitiesBiggerThanThreshold[i]);
                        }
                        for (int i = 0; i < nClasses; i++)
                        {
                            probabilitiesSmallerThanThreshold[i] /= nSmallerThanThreshold;
                        }
                        double gini1 = 0;
                        for (int i = 0; i < nClasses; i++)
                        {
                            gini1 += probabilitiesSmallerThanThreshold[i] * (1 - probabilitiesSmallerThanThreshold[i]);

                        }
                        // Impurity is weighted by side size. Values 1, 2, 3 and 4 with labels 0,
                        // 0, 1 and 1 and threshold 3 give pure sides, so the weighted Gini is 0,
                        // while threshold 2 gives 3 times 4/9 plus 1 times 0, which is 4/3.
                        double weightedGini = nBiggerThanThreshold * gini0 + nSmallerThanThreshold * gini1;
                        if (weightedGini < bestPurity)
                        {
                            bestPurity = weightedGini;
                            bestThresholdForThisFeature = currentThreshold;
                        }

                    }
                    // The comparison is strict, so on a tie the first feature drawn wins. If every
                    // candidate was NaN, bestPurity stays at MaxValue and the defaults, feature 0
                    // and threshold 0, are returned.
                    if (bestPurity < overallBestPurity)
                    {
                        overallBestPurity = bestPurity;
                        bestThreshold = bestThresholdForThisFeature;
                        bestFeature = feature;
                    }
                }
                return bestFeature;
            }

            /// <summary>
            /// Two-label projection split. Labels must be 0 or 1 because they index the two-element
            /// arrays. The rows are projected onto the unit vector from label 0's mean to label 1's
            /// mean over a random feature subset, and the threshold is placed between the two
            /// projected distributions. The drawn feature positions are returned and become
            /// selectedFeatureIdcs.
            /// </summary>
            int[] findBestThreshold_BinaryCosine(List<int> sample, out double bestThreshold, out double[] bestVector, List<double[]> data, List<int> labels, Random rnd, double randomFeatureSize, bool useAllFeatures)
            {
                int nFeatures = data[0].Length;
                int numRandomFeatures = Math.Max(1, (int)Math.Round(Math.Sqrt(nFeatures)));
                // When a fraction is given, at least two features are drawn. Every rule is then
                // capped at nFeatures, which getRandomSampleOutOfFeatures needs in order to
                // finish. useAllFeatures overrides both rules.
                if (randomFeatureSize > 0 && randomFeatureSize <= 1)
                    numRandomFeatures = Math.Max(2, (int)Math.Round(randomFeatureSize * nFeatures));
                numRandomFeatures = Math.Min(numRandomFeatures, nFeatures);
                if (useAllFeatures)
                    numRandomFeatures = nFeatures;
                int[] randomFeatures = getRandomSampleOutOfFeatures(numRandomFeatures, rnd, nFeatures);
                //  calculate covariance matrices for both labels
                CovarianceMatrix[] covarMatrices = new CovarianceMatrix[] { new CovarianceMatrix(), new CovarianceMatrix() };
                // Each row's selected sub-vector is added to the accumulator for its label. The
                // means read back from the two accumulators give the projection direction.
                foreach (int idx in sample)
                {
                    double[] selectedVector = getSelectionVector(data[idx], randomFeatures);
                    int l = labels[idx];
                    covarMatrices[l].Add(selectedVector);
                }
                if (covarMatrices[0].GetNrEntries() == 0 || covarMatrices[1].GetNrEntries() == 0)
                    Console.WriteLine("??");
                //  the vector connecting the two means
                double[] meanDiffVec = getNormalizedVecDiff(covarMatrices[0].GetMean(), covarMatrices[1].GetMean());
                // calculate standard deviations along the mean direction for each label
                double[] sumCos = new double[2];
                double[] sumCosSquared = new double[2];
                double[] nCos = new double[2];
                // A running sum and a sum of squares per label give the mean and variance of the
                // projections in one pass.
                foreach (int idx in sample)
                {
                    int idxLabel = labels[idx];
                    double cos = selectedDot(data[idx], randomFeatures, meanDiffVec);
                    sumCos[idxLabel] += cos;
                    sumCosSquared[idxLabel] += cos * cos;
                    nCos[idxLabel]++;
                }
                double[] mu = new double[2];
                double[] sigma = new double[2];
                for (int i = 0; i < 2; i++)
                {
                    mu[i] = sumCos[i] / nCos[i];
                    // Variance is taken as the sum of squares minus the squared sum over n, all
                    // divided by n. Math.Max clamps the small negative results that rounding can
                    // produce to 0. A label with no rows makes nCos 0, so mu and sigma become NaN.
                    sigma[i] = Math.Max(0, sumCosSquared[i] - sumCos[i] * sumCos[i] / nCos[i]) / nCos[i];
                }
                //  scale standard deviations and place them on either side of the means
                double meanDiff = mu[1] - mu[0];
                meanDiff = Math.Sign(meanDiff);
                // The threshold is the midpoint of label 0's mean moved one standard deviation
                // toward label 1 and label 1's mean moved one standard deviation toward label 0.
                // With mu0 = 0, sd0 = 1, mu1 = 4 and sd1 = 2, this gives points 1 and 2 and a
                // threshold of 1.5. The direction points toward label 1, so label 1 rows mostly
                // project above the threshold and go left.
                double bestFactor = 1;
                double tmpSigma0 = mu[0] + meanDiff * Math.Sqrt(sigma[0]);
                double tmpSigma1 = mu[1] - bestFactor * meanDiff * Math.Sqrt(sigma[1]);
                bestVector = meanDiffVec;
                bestThreshold = (tmpSigma0 + tmpSigma1) * 0.5;
                if (double.IsNaN(bestThreshold))
                    Console.WriteLine("??");
                return randomFeatures;
            }

            /// <summary>
            /// Like findBestThreshold_BinaryCosine, but the random features are first ranked per
            /// feature by the separation between the two label means, and only the top third or so
            /// is kept. The kept positions and their mean differences become selectedFeatureIdcs
            /// and the unit direction, in the same order.
            /// </summary>
            int[] findBestThreshold_BinaryCosineSelected(List<int> sample, out double bestThreshold, out double[] bestVector, List<double[]> data, List<int> labels, Random rnd, double randomFeatureSize, bool useAllFeatures)
            {
                int nFeatures = data[0].Length;
                int numRandomFeatures = Math.Max(1, (int)Math.Round(Math.Sqrt(nFeatures)));
                if (randomFeatureSize > 0 && randomFeatureSize <= 1)
                    numRandomFeatures = Math.Max(2, (int)Math.Round(randomFeatureSize * nFeatures));
                numRandomFeatures = Math.Min(numRandomFeatures, nFeatures);
                if (useAllFeatures)
                    numRandomFeatures = nFeatures;
                int[] randomFeatures = getRandomSampleOutOfFeatures(numRandomFeatures, rnd, nFeatures);
                double[] meanDiffVec;
                double[,] sums = new double[randomFeatures.Length, 2];
                double[,] squaredsums = new double[randomFeatures.Length, 2];
                double[,] counters = new double[randomFeatures.Length, 2];
                foreach (int idx in sample)
                {
                    int idxLabel = labels[idx];
                    double[] selectedVector = getSelectionVector(data[idx], randomFeatures);
                    for (int i = 0; i < randomFeatures.Length; i++)
                    {
                        double cos = selectedVector[i];
                        sums[i, idxLabel] += cos;
                        squaredsums[i, idxLabel] += cos * cos;
                        counters[i, idxLabel]++;
                    }
                }
                double[,] mus = new double[randomFeatures.Length, 2];
                double[,] sigmas = new double[randomFeatures.Length, 2];
                double[] meandiffs = new double[randomFeatures.Length];
                List<double> meanDiffList = new List<double>();
                for (int i = 0; i < randomFeatures.Length; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        mus[i, j] = sums[i, j] / counters[i, j];
                        sigmas[i, j] = Math.Max(0, squaredsums[i, j] - sums[i, j] * sums[i, j] / counters[i, j]) / counters[i, j];
                    }
                    // The per-feature score is the absolute mean difference divided by the square
                    // root of the summed variances. Means 0 and 3 with variances 1 and 3 give 3/2
                    // = 1.5.
                    meandiffs[i] = Math.Abs(mus[i, 1] - mus[i, 0]) / Math.Sqrt(sigmas[i, 1] + sigmas[i, 0]);
                    meanDiffList.Add(meandiffs[i]);
                }
                meanDiffList.Sort();
                // The cutoff is the score at index 2n/3 of the scores sorted ascending, using
                // integer division. Nine features give index 6, so the three highest scores, plus
                // any ties, are kept. Two features give index 1, so the higher one is kept.
                double minMeanDiff = meanDiffList[(meanDiffList.Count * 2) / 3];
                List<int> selectedFeatures = new List<int>();
                List<double> diffVec = new List<double>();
                for (int i = 0; i < randomFeatures.Length; i++)
                {
                    if (meandiffs[i] >= minMeanDiff)
                    {
                        selectedFeatures.Add(randomFeatures[i]);
                        double d = mus[i, 1] - mus[i, 0];
                        diffVec.Add(d);
                    }
                }
                meanDiffVec = getNormalizedVec(diffVec.ToArray());
                // The returned positions are now only the kept features, matching diffVec element
                // by element, so selectedDot pairs each feature with its own weight.
                randomFeatures = selectedFeatures.ToArray();
                bestVector = meanDiffVec;

                // calculate standard deviations along the mean direction for each label
                double[] sumCos = new double[2];
                double[] sumCosSquared = new double[2];
                double[] nCos = new double[2];
                foreach (int idx in sample)
                {
                    int idxLabel = labels[idx];
                    double cos = selectedDot(data[idx], randomFeatures, meanDiffVec);
                    sumCos[idxLabel] += cos;
                    sumCosSquared[idxLabel] += cos * cos;
                    nCos[idxLabel]++;
                }
                double[] mu = new double[2];
                double[] sigma = new double[2];
                for (int i = 0; i < 2; i++)
                {
                    mu[i] = sumCos[i] / nCos[i];
                    sigma[i] = Math.Max(0, sumCosSquared[i] - sumCos[i] * sumCos[i] / nCos[i]) / nCos[i];
                }
                //  scale standard deviations and place them on either side of the means
                double meanDiff = mu[1] - mu[0];
                meanDiff = Math.Sign(meanDiff);
                double bestFactor = 1;
                double tmpSigma0 = mu[0] + meanDiff * Math.Sqrt(sigma[0]);
                double tmpSigma1 = mu[1] - bestFactor * meanDiff * Math.Sqrt(sigma[1]);
                bestThreshold = (tmpSigma0 + tmpSigma1) * 0.5;
                if (double.IsNaN(bestThreshold))
                    Console.WriteLine("??");
                return randomFeatures;
            }

            /// <summary>
            /// returns the feature index that provides the best binary split
            /// </summary>
            /// <param name="sample"></param>
            /// <param name="bestThreshold"></param>
            /// <param name="data"></param>
            /// <param name="labels"></param>
            /// <param name="rnd"></param>
            /// <param name="randomFeatureSize"></param>
            /// <returns></returns>
            int findBestFeatureAndThreshold_BinaryScalarLinear(List<int> sample, out double bestThreshold, List<double[]> data, List<int> labels, Random rnd, double randomFeatureSize, bool useAllFeatures)
            {
                int nFeatures = data[0].Length;
                int numRandomFeatures = Math.Max(1, (int)Math.Round(Math.Sqrt(nFeatures)));
                if (randomFeatureSize > 0 && randomFeatureSize <= 1)
                    numRandomFeatures = Math.Max(1, (int)Math.Round(randomFeatureSize * nFeatures));
                if (useAllFeatures)
                    numRandomFeatures = nFeatures;

                int bestFeature = -1;
                double bestJ = -1;
                bestThreshold = 0;
                int[] randomFeatures = getRandomSampleOutOfFeatures(numRandomFeatures, rnd, nFeatures);
                foreach (int feature in randomFeatures)
                {
                    //  calculate standard deviations along the mean direction for each label
                    double[] sum = new double[2];
                    double[] squaredsum = new double[2];
                    double[] counter = new double[2];
                    foreach (int id in sample)
                    {
                        double val = data[id][feature];
                        int idxLabel = labels[id];
                        sum[idxLabel] += val;
                        squaredsum[idxLabel] += val * val;
                        counter[idxLabel]++;
                    }
                    if (counter.Min() == 0)
                        Console.WriteLine("??");
                    double[] mu = new double[2];
                    double[] sigma = new double[2];
                    for (int i = 0; i < 2; i++)
                    {
                        mu[i] = sum[i] / counter[i];
                        sigma[i] = Math.Max(0, squaredsum[i] - sum[i] * sum[i] / counter[i]) / counter[i];
                    }
                    //  scale standard deviations and place them on either side of the means
                    double meanDiff = mu[1] - mu[0];
                    // J is the squared mean difference divided by the summed variances. Means 0
                    // and 10 with variances 4 and 4 give 100/8 = 12.5. The threshold then lands at
                    // 10 - 2 * 1 * 2 = 6, so label 1 rows above 6 go left.
                    double currJ = meanDiff * meanDiff / (sigma[0] + sigma[1]);
                    meanDiff = Math.Sign(meanDiff);
                    double bestFactor = 2;
                    double localThreshold = mu[1] - bestFactor * meanDiff * Math.Sqrt(sigma[1]);
                    // Because bestJ starts at -1, the first feature with a non-NaN J is taken, and
                    // after that only a strictly larger J replaces it. A J that is NaN, as with
                    // zero difference and zero variance, never wins.
                    if (currJ > bestJ)
                    {
                        bestJ = currJ;
                        bestFeature = feature;
                        bestThreshold = localThreshold;
                    }
                    if (double.IsNaN(bestThreshold))
                        Console.WriteLine("??");
                }
                return bestFeature;
            }

            // should be best at avoiding too many false positives!
            int findBestFeatureAndThreshold_BinaryReduceNegatives(List<int> sample, out double bestThreshold, List<double[]> data, List<int> labels, Random rnd, double randomFeatureSize, bool useAllFeatures)
            {
                int nFeatures = data[0].Length;
                int numRandomFeatures = Math.Max(1, (int)Math.Round(Math.Sqrt(nFeatures)));
                if (randomFeatureSize > 0 && randomFeatureSize <= 1)
                    numRandomFeatures = Math.Max(1, (int)Math.Round(randomFeatureSize * nFeatures));
                if (useAllFeatures)
                    numRandomFeatures = nFeatures;

                int bestFeature = -1;
                double bestReduction = double.MaxValue;
                bestThreshold = 0;
                int[] randomFeatures = getRandomSampleOutOfFeatures(numRandomFeatures, rnd, nFeatures);
                foreach (int feature in randomFeatures)
                {
                    double aboveMax = double.MinValue;
                    double belowMin = double.MaxValue;
                    int nPositives = 0;
                    foreach (int id in sample)
                    {
                        if (labels[id] > 0)
                        {
                            belowMin = Math.Min(belowMin, data[id][feature]);
                            aboveMax = Math.Max(aboveMax, data[id][feature]);
                            nPositives++;
                        }
                    }
                    // reducedBelow counts the negatives at or above the lowest positive value.
                    // With threshold belowMin, those rows go left together with every positive.
                    // reducedAbove counts the negatives at or below the highest positive value,
                    // for a cut at aboveMax.
                    int reducedBelow = 0;
                    int reducedAbove = 0;
                    foreach (int id in sample)
                    {
                        if (labels[id] <= 0)
                        {
                            if (data[id][feature] >= belowMin)
                                reducedBelow++;
                            if (data[id][feature] <= aboveMax)
                                reducedAbove++;
                        }
                    }
                    // The smallest count wins, and on a tie the earlier feature wins. Within one
                    // feature, the lower-bound cut is checked first, so the upper-bound cut
                    // replaces it only when it is strictly smaller.
                    if (reducedBelow < bestReduction)
                    {
                        bestReduction = reducedBelow;
                        bestFeature = feature;
                        bestThreshold = belowMin;
                    }
                    if (reducedAbove < bestReduction)
                    {
                        bestReduction = reducedAbove;
                        bestFeature = feature;
                        bestThreshold = aboveMax;
                    }
                }
                return bestFeature;
            }

            /// <summary>
            /// returns the feature index that provides the best information gain with respect to Shannon entropy
            /// </summary>
            /// <param name="sample"></param>
            /// <param name="bestThreshold"></param>
            /// <param name="data"></param>
            /// <param name="labels"></param>
            /// <param name="rnd"></param>
            /// <param name="randomFeatureSize"></param>
            /// <returns></returns>
            int findBestFeatureAndThreshold_ShannonEntropy(List<int> sample, out double bestThreshold, List<double[]> data, List<int> labels, Random rnd, double randomFeatureSize, bool useAllFeatures)
            {
                int nClasses = labels.Count;
                int nFeatures = data[0].Length;
                int numRandomFeatures = Math.Max(1, (int)Math.Round(Math.Sqrt(nFeatures)));
                if (randomFeatureSize > 0 && randomFeatureSize <= 1)
                    numRandomFeatures = Math.Max(1, (int)Math.Round(randomFeatureSize * nFeatures));
                if (useAllFeatures)
                    numRandomFeatures = nFeatures;

                int bestFeature = -1;
                double overallBestPurity = double.MaxValue;
                bestThreshold = 0;
                int[] randomFeatures = getRandomSampleOutOfFeatures(numRandomFeatures, rnd, nFeatures);
                foreach (int feature in randomFeatures)
                {
                    List<double> sampleValues = new List<double>();
                    List<int> sampleLabels = new List<int>();
                    foreach (int id in sample)
                    {
                        double sampleVal = data[id][feature];
                        sampleValues.Add(sampleVal);
                        sampleLabels.Add(labels[id]);
                    }
                    double bestPurity = double.MaxValue;
                    double bestThresholdForThisFeature = 0;
                    // When the candidate is the smallest value, the lower side is empty and its
                    // probabilities are NaN. NaN > 0 is false, so entropy1 stays 0, and the score
                    // is the entropy of the whole sample. That score is finite, so a feature is
                    // always chosen when the sample is not empty.
                    foreach (double sampleVal in sampleValues)
                    {
                        //   create separation with sample value
                        double currentThreshold = sampleVal;
                        double[] probabilitiesBiggerThanThreshold = new double[nClasses];
                        double[] probabilitiesSmallerThanThreshold = new double[nClasses];
                        double nBiggerThanThreshold = 0;
                        double nSmallerThanThreshold = 0;
                        for (int i = 0; i < sampleValues.Count; i++)
                        {
                            if (sampleValues[i] >= currentThreshold)
                            {
                                probabilitiesBiggerThanThreshold[sampleLabels[i]]++;
                                nBiggerThanThreshold++;
                            }
                            else
                            {
                                probabilitiesSmallerThanThreshold[sampleLabels[i]]++;
                                nSmallerThanThreshold++;

                            }
                        }
                        for (int i = 0; i < nClasses; i++)
                        {
                            probabilitiesBiggerThanThreshold[i] /= nBiggerThanThreshold;
                        }
                        double entropy0 = 0;
                        for (int i = 0; i < nClasses; i++)
                        {
                            if (probabilitiesBiggerThanThreshold[i] > 0)
                                entropy0 += -probabilitiesBiggerThanThreshold[i] * Math.Log(probabilitiesBiggerThanThreshold[i]);
                        }
                        for (int i = 0; i < nClasses; i++)
                        {
                            probabilitiesSmallerThanThreshold[i] /= nSmallerThanThreshold;
                        }
                        double entropy1 = 0;
                        for (int i = 0; i < nClasses; i++)
                        {
                            if (probabilitiesSmallerThanThreshold[i] > 0)
                                entropy1 += -probabilitiesSmallerThanThreshold[i] * Math.Log(probabilitiesSmallerThanThreshold[i]);
                        }


                        double currEntropy = entropy0 + entropy1;
                        if (currEntropy < bestPurity)
                        {
                            bestPurity = currEntropy;
                            bestThresholdForThisFeature = currentThreshold;
                        }
                    }
                    if (bestPurity < overallBestPurity)
                    {
                        overallBestPurity = bestPurity;
                        bestThreshold = bestThresholdForThisFeature;
                        bestFeature = feature;
                    }
                }
                return bestFeature;
            }


            /// <summary>
            /// Draws distinct feature indices at random until nRandomFeatures have been collected.
            /// The loop only ends when nRandomFeatures is at most nFeatures. The do-while draws at
            /// least one index, even for a request of 0.
            /// </summary>
            int[] getRandomSampleOutOfFeatures(int nRandomFeatures, Random rnd, int nFeatures)
            {
                HashSet<int> bootstrap = new HashSet<int>();
                do
                {
                    int id = rnd.Next(nFeatures);
                    if (!bootstrap.Contains(id))
                        bootstrap.Add(id);
                } while (bootstrap.Count < nRandomFeatures);
                return bootstrap.ToArray();
            }
            /// <summary>
            /// Returns 1 for the left branch when the mode's test value is at or above threshold,
            /// and -1 for the right branch otherwise. The tested value is the cosine to
            /// cosineClassifier in Cosine mode, the dot product over the selected features in the
            /// two BinaryCosine modes, and otherwise the single selected feature.
            /// </summary>
            int isLeftOrRight(double[] dataVec, RFmode rfMode)
            {
                double valueToCheck;
                if (rfMode == RFmode.Cosine)
                    valueToCheck = getCosine(cosineClassifier, dataVec);
                else if (rfMode == RFmode.BinaryCosine || rfMode == RFmode.BinaryCosineSelected)
                    valueToCheck = selectedDot(dataVec, selectedFeatureIdcs, selectedFeatureVec);
                else
                    valueToCheck = dataVec[selectedFeature];
                if (valueToCheck >= threshold)
                    return 1;
                return -1;
            }

            /// <summary>
            /// Zero or one row counts as a single label, which also turns an empty sample into a
            /// leaf.
            /// </summary>
            bool testIfSingleLabel(List<int> sample, List<int> labels)
            {
                if (sample.Count <= 1)
                    return true;
                int firstLabel = labels[sample[0]];
                foreach (int id in sample)
                    if (labels[id] != firstLabel)
                        return false;
                return true;
            }

            /// <summary>
            /// Follows the split tests down to a leaf and returns that leaf's votes array itself,
            /// not a copy. Callers add its counts into their own arrays and must not change it.
            /// </summary>
            public double[] getLeafLabelsFromTree(double[] vector, RFmode rfMode)
            {
                if (isTerminalLeaf)
                    return votes;

                if (isLeftOrRight(vector, rfMode) > 0)
                {
                    return left.getLeafLabelsFromTree(vector, rfMode);
                }
                else
                {
                    return right.getLeafLabelsFromTree(vector, rfMode);
                }
            }

            public int getLeavesOfTree()
            {
                if (isTerminalLeaf)
                    return 1;
                return left.getLeavesOfTree() + right.getLeavesOfTree();
            }

            /// <summary>
            /// Returns the sum of the depths of all leaves, with the root counted as depth 1. A
            /// root whose left child is a leaf and whose right child has two leaves gives 2 + 3 + 3
            /// = 8. Together with getLeavesOfTree, which gives 3, the mean leaf depth is 8/3.
            /// </summary>
            public int getTotalDepthOfLeaves(int currDepth = 0)
            {
                currDepth += 1;
                if (isTerminalLeaf)
                    return currDepth;
                return left.getTotalDepthOfLeaves(currDepth) + right.getTotalDepthOfLeaves(currDepth);
            }
        }

        /// <summary>
        /// Binary save form, holding the trees, the label count and the mode. FeatureDescription is
        /// kept only by the XML form.
        /// </summary>
        [Serializable]
        protected class Forest
        {
            public List<Node> trees;
            public int nLabels;
            public RFmode rfMode;
            public Forest(List<Node> trees, int nLabels, RFmode rfMode)
            {
                this.trees = trees;
                this.nLabels = nLabels;
                this.rfMode = rfMode;
            }
        }

        /// <summary>
        /// During BinaryFormatter reading, each type named in the stream is resolved only if both
        /// its full name and its simple assembly name match an entry in allowedTypes. Any other
        /// type aborts the load with a SerializationException.
        /// </summary>
        private sealed class ForestBinder : SerializationBinder
        {
            /// <summary>
            /// Every type that can occur in a stored Forest graph is listed here. Adding a
            /// serialized field of a new type to Forest or Node requires adding that type here, or
            /// files containing it will no longer load.
            /// </summary>
            private static readonly Type[] allowedTypes = new Type[]
            {
                typeof(Forest), typeof(Node), typeof(Node[]), typeof(List<Node>), typeof(RFmode),
                typeof(double[]), typeof(int[]), typeof(double), typeof(int), typeof(bool)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                string simpleName = new AssemblyName(assemblyName).Name;
                foreach (Type t in allowedTypes)
                {
                    if (t.FullName == typeName && t.Assembly.GetName().Name == simpleName)
                        return t;
                }
                throw new SerializationException("unexpected type in forest file: " + typeName);
            }
        }

        /// <summary>
        /// The split rule. The same mode is used when building and is stored with the forest so
        /// that classification applies the same node test.
        /// </summary>
        public RFmode RfMode = RFmode.Shannon;
        public int NumberOfTrees = 100;
        /// <summary>
        /// Depth limit per tree. A node at this depth becomes a leaf, and 0 or less means no limit.
        /// </summary>
        public int MaxTreeDepth = 10;
        /// <summary>
        /// Fraction of the rows drawn, without repeats, for each tree. 0.67 of 1000 rows gives 670
        /// rows, rounded down by the int cast.
        /// </summary>
        public double RandomSampleSize = 0.67;
        /// <summary>
        /// Fraction of the features tried per split, used only when it lies in (0, 1]. The default
        /// of -1 selects the square-root rule.
        /// </summary>
        public double RandomFeatureSize = -1;
        public string FeatureDescription;
        /// <summary>
        /// When set, tree i is grown from new Random(i), so training on the same data gives the
        /// same trees.
        /// </summary>
        public bool FixedRandomSeed = false;
        public double oobAccuracy = -1;
        /// <summary>
        /// Indexed [predicted label, true label] over the out-of-bag predictions of the last
        /// training run.
        /// </summary>
        public double[,] outofBagConfusionMatrix;
        public double rocAuc = -1;
        /// <summary>
        /// Total leaf depth divided by the total leaf count over all trees, with roots counted as
        /// depth 1.
        /// </summary>
        public double meanDepth = -1;

        public double[] RandomSampleSizePerClass;
        public bool UseClassBalancedSamples = false;
        /// <summary>
        /// One more than the largest training label. It sizes every vote and probability array.
        /// </summary>
        private int nLabels = 0;
        public int getNrOfLabels { get { return nLabels; } }
        public bool UseAllFeatures = false;
        private List<Node> treeList = new List<Node>();

        public RandomForest() { }
        /// <summary>
        /// Loads a forest saved by saveForest. A missing file leaves the new object untrained, with
        /// no trees, and raises no error. NumberOfTrees is set to the loaded tree count.
        /// </summary>
        public RandomForest(string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                Forest forest;
                using (Stream fsOpen = System.IO.File.OpenRead(fileName))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new ForestBinder();
                    forest = (Forest)bf.Deserialize(fsOpen);
                }
                this.treeList = forest.trees;
                this.nLabels = forest.nLabels;
                this.RfMode = forest.rfMode;
                this.NumberOfTrees = forest.trees.Count;
            }
        }

        /// <summary>
        /// Grows all trees from the current settings, replacing any earlier trees, then fills
        /// oobAccuracy, outofBagConfusionMatrix and meanDepth.
        /// </summary>
        public void train(List<double[]> data, List<int> labels)
        {
            buildForestParallel(data, labels, NumberOfTrees, MaxTreeDepth, RfMode, FixedRandomSeed, RandomSampleSize, RandomFeatureSize, UseClassBalancedSamples, RandomSampleSizePerClass, UseAllFeatures);
        }

        /// <summary>
        /// An existing file is deleted and then written again in BinaryFormatter form, which the
        /// file-name constructor reads back.
        /// </summary>
        public void saveForest(string fileName)
        {
            Forest forest = new Forest(treeList, nLabels, RfMode);
            if (System.IO.File.Exists(fileName))
                System.IO.File.Delete(fileName);
            Stream fsWrite = System.IO.File.Create(fileName);
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(fsWrite, forest);
            fsWrite.Close();
        }

        /// <summary>
        /// A name ending in gz turns compression on, whatever the flag says. The compressed path
        /// goes through CompressedSerialization.Save, and the plain path writes XML with
        /// XmlSerializer.
        /// </summary>
        public void saveXmlForest(string fileName, bool compressed = false)
        {
            ForestForSaving forest = new ForestForSaving(treeList, nLabels, RfMode, FeatureDescription);
            if (System.IO.File.Exists(fileName))
                System.IO.File.Delete(fileName);
            if (fileName.EndsWith("gz"))
                compressed = true;
            if (!compressed)
            {
                TextWriter writer = new StreamWriter(fileName);
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ForestForSaving));
                serializer.Serialize(writer, forest);
                writer.Close();
            }
            else
                CompressedSerialization.Save(forest, fileName);
        }

        /// <summary>
        /// Returns null for a missing file. As when saving, a name ending in gz selects the
        /// compressed reader. The trees are relinked from their index form, while NumberOfTrees
        /// keeps the value it has in a new object.
        /// </summary>
        public static RandomForest readXmlForest(string fileName, bool compressed = false)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
            if (!fi.Exists)
                return null;
            if (fileName.EndsWith("gz"))
                compressed = true;
            ForestForSaving forest = null;
            if (!compressed)
            {
                System.IO.FileStream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open);
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ForestForSaving));
                // DTD processing is prohibited and no resolver is set, so the XML is read without
                // fetching external entities. The reader closes the stream, also on an error.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, CloseInput = true };
                using (XmlReader reader = XmlReader.Create(stream, settings))
                    forest = (ForestForSaving)serializer.Deserialize(reader);
                stream.Close();
            }
            else
                forest = CompressedSerialization.Load<ForestForSaving>(fileName);
            RandomForest ret = new RandomForest();
            ret.RfMode = forest.rfMode;
            ret.nLabels = forest.nLabels;
            ret.FeatureDescription = forest.featureDescription;
            foreach (Tree t in forest.trees)
                ret.treeList.Add(Tree.convertToStartNode(t));
            return ret;
        }

        /// <summary>
        /// Draws distinct row indices until sizeOfRandomSample have been collected. It only ends
        /// when that size is at most labels.Count. The do-while adds one row even for a size of 0.
        /// </summary>
        List<int> getRandomSample(int sizeOfRandomSample, List<int> labels, Random rnd)
        {
            HashSet<int> bootstrap = new HashSet<int>();
            do
            {
                int id = rnd.Next(labels.Count);
                if (!bootstrap.Contains(id))
                    bootstrap.Add(id);
            } while (bootstrap.Count < sizeOfRandomSample);
            return bootstrap.ToList();
        }

        /// <summary>
        /// Builds a sample with at most sizeOfRandomSample rows by trimming the largest label
        /// groups first. Every label value must be below nCategories. The rows are then drawn at
        /// random, without repeats, from each label's group.
        /// </summary>
        List<int> getBalancedRandomSample(int sizeOfRandomSample, List<int> labels, Random rnd, int nCategories)
        {
            List<int>[] labelbins = new List<int>[nCategories];
            for (int i = 0; i < nCategories; i++)
                labelbins[i] = new List<int>();
            for (int i = 0; i < labels.Count; i++)
                labelbins[labels[i]].Add(i);
            int[] numbersToTake = new int[nCategories];
            for (int i = 0; i < nCategories; i++)
                numbersToTake[i] = labelbins[i].Count;
            int currsum = 0;
            int maxEntries = 0;
            for (int i = 0; i < nCategories; i++)
            {
                currsum += numbersToTake[i];
                maxEntries = Math.Max(maxEntries, numbersToTake[i]);
            }
            // Each pass takes one row off every group still at the current maximum, then lowers
            // the maximum. Group sizes 10, 4 and 2 with a target of 12 step the first group down
            // to 6, giving 6, 4 and 2, while the smaller groups are kept whole.
            while (currsum > sizeOfRandomSample)
            {
                for (int i = 0; i < nCategories; i++)
                {
                    if (numbersToTake[i] == maxEntries)
                    {
                        numbersToTake[i]--;
                        currsum--;
                    }
                    if (currsum <= sizeOfRandomSample)
                        break;
                }
                maxEntries--;
            }
            List<int> retList = new List<int>();
            for (int h = 0; h < nCategories; h++)
            {
                int counter = 0;
                // Rows already taken are redrawn, so this loop keeps going until the group's quota
                // of distinct rows is filled.
                do
                {
                    int idToTake = rnd.Next(labelbins[h].Count);
                    int id = labelbins[h][idToTake];
                    if (!retList.Contains(id))
                    {
                        retList.Add(id);
                        counter++;
                    }
                } while (counter < numbersToTake[h]);
            }
            return retList;
        }

        /// <summary>
        /// Checks the input, grows the trees in parallel, then collects the out-of-bag votes. Each
        /// row's prediction comes only from the trees that did not train on it. The results go into
        /// oobAccuracy, outofBagConfusionMatrix and meanDepth, and are printed.
        /// </summary>
        private void buildForestParallel(List<double[]> data, List<int> labels, int nNumberOfTrees, int maxTreeDepth, RFmode rfMode, bool fixedRndSeed, double randomSampleSize, double randomFeatureSize, bool useClassBalancedSamples, double[] randomSampleSizePerClass, bool useAllFeatures)
        {
            Console.WriteLine("start building {0} trees on {1} vecs with {2} features ", nNumberOfTrees, data.Count, data[0].Length);
            #region check data
            // Every value must be finite. NaN or infinity throws NotFiniteNumberException, and
            // exactly double.MaxValue or double.MinValue throws ArgumentOutOfRangeException.
            for (int i = 0; i < data.Count; i++)
            {
                foreach (var number in data[i])
                {
                    if (double.IsNaN(number) || double.IsInfinity(number))
                        throw new System.NotFiniteNumberException();
                    if (number >= double.MaxValue || number <= double.MinValue)
                        throw new ArgumentOutOfRangeException();
                }
            }
            #endregion
            int sizeOfRandomSample = (int)(randomSampleSize * data.Count);
            // Labels are taken to be 0 through the largest value. A label of 3 alone makes nLabels
            // 4, and a negative label would index outside the vote arrays.
            nLabels = labels.Max() + 1;
            double[][] votesCounter = new double[data.Count][];
            for (int i = 0; i < data.Count; i++)
                votesCounter[i] = new double[nLabels];
            // One lock per row, because several trees add votes to the same row of votesCounter at
            // the same time during the out-of-bag pass.
            object[] myLocks = new object[data.Count];
            for (int i = 0; i < myLocks.Length; i++)
                myLocks[i] = new object();
            // The list is filled with placeholders first, so that the parallel bodies write
            // treeList[i] by index instead of calling Add on a shared list.
            treeList.Clear();
            for (int i = 0; i < nNumberOfTrees; i++)
                treeList.Add(null);
            double[] treeSize = new double[nNumberOfTrees];
            double[] totalDepth = new double[nNumberOfTrees];
            List<int>[] randomSamplePerTree = new List<int>[nNumberOfTrees];
            Parallel.For(0, nNumberOfTrees, (i) =>
                {
                    // Seeded apart, since generators made at the same tick would share a time seed.
                    Random rnd = new Random(Guid.NewGuid().GetHashCode());
                    // A fixed seed overrides the per-tree random seed with the tree index, so each
                    // tree's sample and splits repeat from run to run.
                    if (fixedRndSeed)
                        rnd = new Random(i);
                    List<int> sample;
                    if (useClassBalancedSamples)
                        sample = getBalancedRandomSample(sizeOfRandomSample, labels, rnd, nLabels);
                    else
                        sample = getRandomSample(sizeOfRandomSample, labels, rnd);
                    randomSamplePerTree[i] = sample;
                    treeList[i] = new Node(sample, data, 0, rfMode, labels, nLabels, maxTreeDepth, rnd, randomFeatureSize, useAllFeatures);
                    var currTree = treeList[i];
                    treeSize[i] = currTree.getLeavesOfTree();
                    totalDepth[i] = currTree.getTotalDepthOfLeaves(0);
                });
            // A row counts as out of bag for tree i when it is missing from that tree's sample.
            // The Contains check scans the whole sample list. A row that every tree trained on
            // keeps all-zero votes.
            Parallel.For(0, nNumberOfTrees, (i) =>
                {
                    for (int j = 0; j < data.Count; j++)
                    {
                        if (!randomSamplePerTree[i].Contains(j))
                        {
                            double[] votes = treeList[i].getLeafLabelsFromTree(data[j], rfMode);
                            lock (myLocks[j])
                            {
                                for (int k = 0; k < nLabels; k++)
                                    votesCounter[j][k] += votes[k];
                            }
                        }
                    }
                });
            meanDepth = totalDepth.Sum() / treeSize.Sum();
            Console.WriteLine("done building forest {0} trees (mean size {1}, depth {2})", treeList.Count, treeSize.Average(), meanDepth);
            int[] oobLabels = new int[data.Count];
            double[] oobConf = new double[data.Count];
            Parallel.For(0, data.Count, (cc) =>
                {
                    // The prediction is the label with the most out-of-bag votes, with ties going
                    // to the lower label. Confidence is 1 minus the runner-up vote count divided
                    // by the top count, so votes 6, 2 and 0 give 1 - 2/6, about 0.67. A row with
                    // all-zero votes predicts label 0 with confidence 0.
                    int maxAt = 0;
                    double maxVal = votesCounter[cc][maxAt];
                    for (int k = 0; k < nLabels; k++)
                    {
                        if (votesCounter[cc][k] > maxVal)
                        {
                            maxVal = votesCounter[cc][k];
                            maxAt = k;
                        }
                    }
                    double runnerUpVotes = 0;
                    for (int k = 0; k < nLabels; k++)
                    {
                        if (k != maxAt)
                        {
                            if (votesCounter[cc][k] > runnerUpVotes)
                                runnerUpVotes = votesCounter[cc][k];
                        }
                    }
                    double confidence = 0;
                    if (maxVal > 0)
                    {
                        confidence = 1.0 - runnerUpVotes / maxVal;
                    }
                    oobLabels[cc] = maxAt;
                    oobConf[cc] = confidence;
                });
            int correct = 0;
            // Rows are the predicted labels and columns the true labels. So a column sum is the
            // number of rows with that true label, and the diagonal holds the correct predictions.
            outofBagConfusionMatrix = new double[nLabels, nLabels];
            for (int i = 0; i < data.Count; i++)
            {
                if (oobLabels[i] == labels[i])
                    correct++;
                outofBagConfusionMatrix[oobLabels[i], labels[i]]++;
            }
            int nTotal = data.Count;
            oobAccuracy = (double)correct / nTotal;
            Console.WriteLine("OOB confusion matrix: ");
            for (int i = 0; i < nLabels; i++)
            {
                for (int j = 0; j < nLabels; j++)
                    Console.Write($"{outofBagConfusionMatrix[i,j]} \t  ");
                Console.WriteLine();
            }
            double[] sums = new double[nLabels];
            Console.WriteLine("OOB class accuracy: ");
            // Per-class accuracy divides each diagonal count by the number of rows with that true
            // label. A label with no rows gives 0/0, which prints as NaN.
            for (int j = 0; j < outofBagConfusionMatrix.GetLength(1); j++)
            {
                for (int i = 0; i < outofBagConfusionMatrix.GetLength(0); i++)
                {
                    sums[j] += outofBagConfusionMatrix[i, j];
                }
            }
            for (int i = 0; i < outofBagConfusionMatrix.GetLength(0); i++)
            {
                Console.Write($"{(outofBagConfusionMatrix[i, i]/sums[i]).ToString("0.00")}\t");
            }
            Console.WriteLine();
            Console.WriteLine($"total {nTotal}  correct {correct}  ratio {((double)correct / nTotal).ToString("0.00")}");
            Console.WriteLine("---------------------------------------");
        } 

        /// <summary>
        /// Convenience overload that drops the class probabilities.
        /// </summary>
        public int classify(double[] vector)
        {
            double[] dummy;
            return classify(vector, out dummy);
        }

        /// <summary>
        /// Adds the leaf vote counts of every tree, so leaves that held more training rows weigh
        /// more. The top label is chosen, with ties going to the lower label, and the sums are then
        /// scaled to add up to 1.
        /// </summary>
        public int classify(double[] vector, out double[] classProbs)
        {
            classProbs = new double[nLabels];
            foreach (Node t in treeList)
            {
                double[] probs = t.getLeafLabelsFromTree(vector, RfMode);
                for (int labelInTree = 0; labelInTree < nLabels; labelInTree++)
                {
                    classProbs[labelInTree] += probs[labelInTree];
                }
            }
            int maxAt = 0;
            double maxVal = classProbs[maxAt];
            for (int labelInTree = 0; labelInTree < nLabels; labelInTree++)
            {
                if (classProbs[labelInTree] > maxVal)
                {
                    maxVal = classProbs[labelInTree];
                    maxAt = labelInTree;
                }
            }
            // Scaling comes after the top label is chosen, so it does not change the result. Two
            // trees with leaves [3, 1] and [0, 4] give [3, 5], return label 1, and give
            // probabilities [0.375, 0.625]. All-zero sums are left as they are.
            double divideBy = classProbs.Sum();
            if (divideBy > 0)
            {
                for (int labelInTree = 0; labelInTree < nLabels; labelInTree++)
                {
                    classProbs[labelInTree] = classProbs[labelInTree] / divideBy;
                }
            }
            return maxAt;
        }

        public int classifyParallel(double[] vector)
        {
            double[] dummy;
            return classify(vector, out dummy);
        } 

        /// <summary>
        /// Each tree writes only its own slot in classProbsPerTree, so no lock is needed. The sums
        /// are then added in tree order after the parallel loop, and the choice and scaling follow
        /// classify exactly.
        /// </summary>
        public int classifyParallel(double[] vector, out double[] classProbs)
        {
            double[][] classProbsPerTree = new double[treeList.Count][];
            Parallel.For(0, treeList.Count, (t)=>
                {  
                    classProbsPerTree[t] = treeList[t].getLeafLabelsFromTree(vector, RfMode);
                });
            classProbs = new double[nLabels];
            for (int t = 0; t < treeList.Count; t++)
            { 
                for (int labelInTree = 0; labelInTree < nLabels; labelInTree++)
                {
                    classProbs[labelInTree] += classProbsPerTree[t][labelInTree];
                }
            }
            int maxAt = 0;
            double maxVal = classProbs[maxAt];
            for (int labelInTree = 0; labelInTree < nLabels; labelInTree++)
            {
                if (classProbs[labelInTree] > maxVal)
                {
                    maxVal = classProbs[labelInTree];
                    maxAt = labelInTree;
                }
            }
            double divideBy = classProbs.Sum();
            if (divideBy > 0)
            {
                for (int labelInTree = 0; labelInTree < nLabels; labelInTree++)
                {
                    classProbs[labelInTree] = classProbs[labelInTree] / divideBy;
                }
            }
            return maxAt;
        }

        /// <summary>
        /// Share of rows whose classify result equals the given label. An empty list gives 0/0,
        /// which is NaN.
        /// </summary>
        public double getAccuracy(List<double[]> features, List<int> labels)
        {
            double correct = 0;
            for (int i = 0; i < features.Count; i++)
            {
                double[] classProbs;
                int classified = this.classify(features[i], out classProbs);
                if (classified == labels[i])
                    correct++;
            }
            return correct / features.Count;
        }

        /// <summary>
        /// Classifies only the rows whose index is not in trainingSample, prints each result and
        /// returns the share that was correct. If every row is in the training sample, the ratio is
        /// 0/0.
        /// </summary>
        public double performanceOnUnusedSamples(double[][] data, int[] labels, List<int> trainingSample)
        {
            int correctSum = 0;
            int totalSamples = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (!trainingSample.Contains(i))
                {
                    int mostProbableCategory = this.classify(data[i]);
                    Console.WriteLine("document = {0,3}, identified category = {1,3}, correct category = {2,3}", i, mostProbableCategory, labels[i]);
                    if (mostProbableCategory == labels[i])
                    {
                        correctSum++;
                    }
                    totalSamples++;
                }
            }
            Console.WriteLine("Total = {0,3}, correct = {1,3}, ratio = {2:f}", totalSamples, correctSum, (double)correctSum / totalSamples);
            return (double)correctSum / totalSamples;
        }

        /// <summary>
        /// Two-class ROC area. The score of each row is the normalized probability of label 1,
        /// label 0 counts as negative and any other label as positive. The result is also stored in
        /// rocAuc.
        /// </summary>
        public double roc(List<double[]> features, List<int> labels)
        {
            List<double> posProbs = new List<double>();
            List<double> negProbs = new List<double>();
            for (int i = 0; i < features.Count; i++)
            {
                double[] classProbs;
                this.classify(features[i], out classProbs);
                double posProb = classProbs[1];
                if (labels[i] == 0)
                    negProbs.Add(posProb);
                else
                    posProbs.Add(posProb);
            }
            List<double> totalProbs = new List<double>(posProbs);
            totalProbs.AddRange(negProbs);
            totalProbs.Sort();
            double lastPosRate = 0;
            double lastFalseRate = 0;
            double intAuc = 0;
            double overallPos = posProbs.Count;
            double overallNeg = negProbs.Count;
            //  compute roc plot
            List<DoublePoint2D> rocPlotPts = new List<DoublePoint2D>();
            rocPlotPts.Add(new DoublePoint2D(lastFalseRate, lastPosRate));
            // Each observed score is used as a threshold, from highest to lowest, and the
            // trapezoid between consecutive points is added to the area. Positive scores 0.9 and
            // 0.6 with negative scores 0.7 and 0.2 pass through the points (0, 0.5), (0.5, 0.5),
            // (0.5, 1) and (1, 1), which gives an area of 0.25 + 0.5 = 0.75.
            for (int thId = totalProbs.Count - 1; thId >= 0; thId--)
            {
                double currTh = totalProbs[thId];
                double posCountBigger = 0;
                double negCountBigger = 0;
                double posCountSmaller = 0;
                double negCountSmaller = 0;
                for (int i = 0; i < posProbs.Count; i++)
                {
                    if (posProbs[i] >= currTh)
                        posCountBigger++;
                    else
                        posCountSmaller++;
                }
                for (int i = 0; i < negProbs.Count; i++)
                {
                    if (negProbs[i] < currTh)
                        negCountSmaller++;
                    else
                        negCountBigger++;
                }
                // Scores at or above the threshold count as predicted positive, so ratePos is the
                // true positive rate and rateFalsePos the false positive rate. If either class has
                // no rows, its rate becomes 0/0.
                double ratePos = posCountBigger / (posCountBigger + posCountSmaller);
                double rateNeg = negCountSmaller / (negCountBigger + negCountSmaller);
                double rateFalsePos = 1.0 - rateNeg;
                rocPlotPts.Add(new DoublePoint2D(rateFalsePos, ratePos));
                intAuc += (rateFalsePos - lastFalseRate) * (ratePos + lastPosRate) / 2;
                lastFalseRate = rateFalsePos;
                lastPosRate = ratePos;
            }
            this.rocAuc = intAuc;
            return rocAuc;
        }
    }
}
