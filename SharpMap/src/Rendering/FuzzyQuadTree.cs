using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ObraZo.Utils;
using ObraZo.Utils.Threading;

namespace SharpMap.Rendering
{
    /// <summary>
    /// Quadtree allowing you to decide between render speed/detain by decreasing the object density you get when asking for
    /// objects to render (instead of just returning the real objects it can also return a specific random subset).
    /// 
    /// The decision is based on the number of pixels you decided that each rendering element should occupy on the screen.
    /// </summary>
    public class FuzzyQuadTree
    {
        private readonly int maxLevels;
        private readonly FuzzyQTNode rootNode;

        /// <summary>
        /// Amount of pixels that should be rendered per element (if rendered with fuzzy enabled)
        /// </summary>
        public float sizeOfElement;

        /// <summary>
        /// When false, GetIndices returns every index in range with no thinning.
        /// </summary>
        private bool actFuzzy = true;

        /// <summary>
        /// Private constructor (does not create all the shizzles) -> Use Create-method instead
        /// </summary>
        private FuzzyQuadTree(RectangleF bounds, int maxLevels)
        {
            this.maxLevels = maxLevels;
            rootNode = new FuzzyQTNode(bounds, 0, this);
        }

        public bool ActFuzzy
        {
            get { return actFuzzy; }
            set { actFuzzy = value; }
        }

        /// <summary>
        /// Pushes data from outer class into this instance
        /// </summary>
        /// <param name="recordIndex"></param>
        /// <param name="bounds">data object that'll be stored int the QTNode</param>
        private void Insert(int recordIndex, RectangleF bounds)
        {
            rootNode.Insert(recordIndex, ref bounds);
        }

        public IEnumerable<int> GetIndices(ref RectangleF rect)
        {
            // A size of zero or less would divide by zero in the sample count, so it falls back to
            // 0.2.
            if (sizeOfElement <= 0)
                sizeOfElement = 0.2f;

            if (rootNode.Bounds.IntersectsWith(rect))
            {
                // Despite the names, these are areas: the root area divided by the query area. For
                // example, a root of 100x100 and a query of 50x50 give 4.
                float ratioOfMapExtendsToViewExtents = rootNode.Bounds.Width * rootNode.Bounds.Height;
                float ratioToSearchRectangle = rect.Width * rect.Height;
                float ratioNormalized = ratioOfMapExtendsToViewExtents / (ratioToSearchRectangle);

                //Base on Ratioly-> so that we get continuous but fluctuating (or hectic) object counts
                FuzzyQTNode.Rand = new Random((int)(10000 * ratioNormalized));

                var indices = new List<int>();
                rootNode.GetIndices(ref rect, indices, ratioNormalized);

                ///Return random subset (substes are ratioed on the total number of object on the screen (= less objects on the screen, 
                ///more details visible))
                return indices;
            }

            return Enumerable.Empty<int>();
        }

        /// <summary>
        /// Creates a final FuzzyQuadTree
        /// </summary>
        /// <param name="extends">would be the whole canvas meassure</param>
        /// <param name="objects">the records containing the objects we want to store in the tree</param>
        /// <param name="boundingBoxMethod">Method that accepts an object from objects and determines its extends/boundaries</param>
        /// <param name="fixedPixelSizeOfElement">optional: the number of pixels, that should at leased be rendered when a 
        /// subrect is drawn - based on this value both the maxlevel and the fuzzy-selection are performed</param>
        /// <param name="createMultiThreaded">optional: ldecide to not create de quadtree in a multithreader way - when exceptions occur</param>
        /// <returns>FuzzyQuadTree instance</returns>
        public static FuzzyQuadTree Create<T>(RectangleF extends, IList<T> objects, Func<T, RectangleF> boundingBoxMethod, float fixedPixelSizeOfElement = 1f, bool createMultiThreaded = true)
        {
            //Inflate so that underlieing Objects are not cliped exactly on top of the bound lies. Also minimize borderlines
            //and circles clipped by the map-extends by faking a bigger map with all objects loaded
            extends.Inflate(extends.Width * 0.01f, extends.Height * 0.01f);

            // The integer division is meant to take one level per factor of 4 above 3000 objects,
            // with a floor of 4 levels. For example, 768000 objects give 256, and log base 4 of
            // 256 is 4.
            var maxLevels = (int)Math.Max(4, Math.Log(objects.Count / 3000) / Math.Log(4));
            var tree = new FuzzyQuadTree(extends, maxLevels)
            {
                sizeOfElement = fixedPixelSizeOfElement
            };

            if (createMultiThreaded)
            {
                //fastest; may use 4 threads or less
                CreateQuadTreeMultiThreaded(objects, boundingBoxMethod, tree);
            }
            else
            {
                // Each object is stored under its position in the list, and callers map the
                // returned indices back to that list.
                for (int index = 0; index < objects.Count; index++)
                {
                    tree.Insert(index, boundingBoxMethod(objects[index]));
                }
            }

            return tree;
        }

        private static void CreateQuadTreeMultiThreaded<T>(IList<T> objects, Func<T, RectangleF> boundingBoxMethod, FuzzyQuadTree tree)
        {
            // Each of the four root children is filled by its own worker, so no two threads write
            // to the same subtree.
            tree.rootNode.CreateChildren();

            var threadedWorker = new ThreadedWorker(false);

            // All bounding boxes are computed once up front and shared read-only by the four
            // workers.
            var bounds = new ChunkedArray<RectangleF>(objects.Count);

            for (int index = 0; index < objects.Count; index++)
            {
                bounds[index] = boundingBoxMethod(objects[index]);
            }

            for (int i = 0; i < 4; i++)
            {
                // A fresh local is taken on each pass so every lambda keeps its own child and not
                // the final value of the loop variable.
                FuzzyQTNode subQuadTree = tree.rootNode.children[i];

                threadedWorker.ProcessWorkItemAsync(() =>
                    {
                        for (int index = 0; index < objects.Count; index++)
                        {
                            var boundingBox = bounds[index];
                            // An object that touches more than one quadrant is inserted into each
                            // of them, so an index can be returned more than once.
                            if (FuzzyQTNode.CheckIntersect(ref subQuadTree._bounds, ref boundingBox))
                            {
                                subQuadTree.Insert(index, ref boundingBox);
                            }
                        }
                    });
            }

            threadedWorker.WaitTillAllWorkItemsDone();
        }

        /// <summary>
        /// Internal class representing one QuadTree node
        /// </summary>
        private class FuzzyQTNode
        {
            /// <summary>Top left</summary>
            protected const int TL = 0;

            /// <summary>Top Right</summary>
            protected const int TR = 1;

            /// <summary>Bottom left</summary>
            protected const int BL = 2;

            /// <summary>Bottom right</summary>
            protected const int BR = 3;

            /// <summary>
            /// Bounds of this QuadTree node.
            /// </summary>
            internal RectangleF _bounds;
            internal FuzzyQTNode[] children;
            private int _level;
             
            /// <summary>
            /// Holds all coordinates of this instance
            /// </summary>
            internal List<int> indexList;

            private FuzzyQuadTree tree;

            public FuzzyQTNode(RectangleF bounds, int level, FuzzyQuadTree tree)
            {
                this.tree = tree;
                _bounds = bounds;
                _level = level;

                // Only nodes at the deepest level store indices, and inner nodes only hold
                // children.
                if (_level == tree.maxLevels)
                {
                    //lowest level requires a list of all objects;
                    indexList = new List<int>();
                }
            }

            public RectangleF Bounds
            {
                get { return _bounds; }
            }

            /// <summary>
            /// Internal method to create the child FuzzyQTNodes
            /// </summary>
            internal void CreateChildren()
            {
                children = new FuzzyQTNode[4];

                children[TL] = new FuzzyQTNode(RectangleF.FromLTRB(_bounds.Left, _bounds.Top, 0.5f * (_bounds.Left + _bounds.Right), 0.5f * (_bounds.Top + _bounds.Bottom)), _level + 1, tree);
                children[TR] = new FuzzyQTNode(RectangleF.FromLTRB(0.5f * (_bounds.Left + _bounds.Right), _bounds.Top, _bounds.Right, 0.5f * (_bounds.Top + _bounds.Bottom)), _level + 1, tree);
                children[BL] = new FuzzyQTNode(RectangleF.FromLTRB(_bounds.Left, 0.5f * (_bounds.Top + _bounds.Bottom), 0.5f * (_bounds.Left + _bounds.Right), _bounds.Bottom), _level + 1, tree);
                children[BR] = new FuzzyQTNode(RectangleF.FromLTRB(0.5f * (_bounds.Left + _bounds.Right), 0.5f * (_bounds.Top + _bounds.Bottom), _bounds.Right, _bounds.Bottom), _level + 1, tree);
            }

            /// <summary>
            /// Should only be called on the root note
            /// </summary>
            /// <param name="recordIndex"></param>
            /// <param name="recBounds"> </param>
            internal virtual void Insert(int recordIndex, ref RectangleF recBounds)
            {
                // Inserting at the deepest level stops the recursion. Objects reach a leaf only
                // through the children whose bounds they touch.
                if (_level == tree.maxLevels)
                {
                    indexList.Add(recordIndex);
                    return;
                }

                if (children == null)
                {
                    //expand
                    CreateChildren();
                }

                int inserted = 0;

                var child1Bounds = children[TL]._bounds;
                if (CheckIntersect(ref child1Bounds, ref recBounds))
                {
                    ++inserted;
                    children[TL].Insert(recordIndex, ref recBounds);
                }
                var child2Bounds = children[TR]._bounds;
                if (CheckIntersect(ref child2Bounds, ref recBounds))
                {
                    ++inserted;
                    children[TR].Insert(recordIndex, ref recBounds);
                }
                var child3Bounds = children[BL]._bounds;
                if (CheckIntersect(ref child3Bounds, ref recBounds))
                {
                    ++inserted;
                    children[BL].Insert(recordIndex, ref recBounds);
                }
                var child4Bounds = children[BR]._bounds;
                if (CheckIntersect(ref child4Bounds, ref recBounds))
                {
                    ++inserted;
                    children[BR].Insert(recordIndex, ref recBounds);
                }

                // Every object is expected to touch at least one child. One lying fully outside
                // the root bounds makes this throw.
                if (inserted == 0)
                {
                    throw new InvalidOperationException("Not inserted!");
                }
            }

            /// <summary>
            /// Checks whether two rectangles intersect (touching edges count as intersecting)
            /// </summary>
            /// <param name="one"></param>
            /// <param name="two"></param>
            /// <returns></returns>
            internal static bool CheckIntersect(ref RectangleF one, ref RectangleF two)
            {
                // The comparisons are inclusive, so a rectangle lying on a shared border counts
                // for both neighbours.
                if (one.X <= two.Right &&
                    two.X <= one.Right &&
                    one.Y <= two.Bottom &&
                    two.Y <= one.Bottom)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Internal method for recursively locating elements
            /// </summary>
            /// <param name="indices"> </param>
            /// <param name="rect"> </param>
            /// <param name="ratioToSearchRectangle"></param>
            internal virtual void GetIndices(ref RectangleF rect, List<int> indices, float ratioToSearchRectangle)
            {
                if (children != null)
                {
                    //perform further tree traversal (since far down the tree lvl is smaller, the selected rects will be smaller to)
                    float nextRatio = ratioToSearchRectangle / 4;
                    var child1Bounds = children[TL]._bounds;
                    if (CheckIntersect(ref child1Bounds, ref rect))
                    {
                        children[TL].GetIndices(ref rect, indices, nextRatio);
                    }
                    var child2Bounds = children[TR]._bounds;
                    if (CheckIntersect(ref child2Bounds, ref rect))
                    {
                        children[TR].GetIndices(ref rect, indices, nextRatio);
                    }
                    var child3Bounds = children[BL]._bounds;
                    if (CheckIntersect(ref child3Bounds, ref rect))
                    {
                        children[BL].GetIndices(ref rect, indices, nextRatio);
                    }
                    var child4Bounds = children[BR]._bounds;
                    if (CheckIntersect(ref child4Bounds, ref rect))
                    {
                        children[BR].GetIndices(ref rect, indices, nextRatio);
                    }
                }
                else if (indexList != null && indexList.Count > 0)
                {
                    if (!tree.actFuzzy)
                    {
                        indices.AddRange(indexList);
                    }
                    else
                    {
                        //Lowest node (Smallest map-extend): ALL Objects are in this rectangle
                        //Calculates the pure number of objects that are to be rendered
                        //
                        //fixedPixelSize = Sp, your screen/img
                        //640'000 = Sp / Gp,
                        //((ratioToSearchRectangle* 640'000) - / sizeOfElement) = Gp
                        //
                        float grainRatio = ratioToSearchRectangle * 640000 / tree.sizeOfElement;
                        // Sp ... Spatial - aka your beamer/img/screen - what ever
                        // Gp ... Gobal, aka real world

                        int amountToSample = (int)Math.Max(1, grainRatio);
                        indices.AddRange(TakeSpreaded(indexList, amountToSample));
                    }
                }
            }

            /// <summary>
            /// Picks spreaded but random enumerable IDS out of an input enumerable
            /// </summary>
            /// <param name="indices"> input of array of ints - id's</param>
            /// <param name="amountToTake">the amount of spread (random) element ids to take from indices</param>
            /// <returns></returns>
            private static IEnumerable<T> TakeSpreaded<T>(IList<T> indices, int amountToTake)
            {
                // When there are no more items than requested, the list itself is returned and
                // nothing is sampled.
                if (indices.Count <= amountToTake)
                {
                    return indices;
                }

                IList<T> result = new List<T>();

                for (int t = 0; t < indices.Count; t++)
                {
                    // This is selection sampling: the chance is the number still needed divided by
                    // the number left. It returns exactly amountToTake items and keeps them in
                    // their original order.
                    var currentProbality = (double)(amountToTake - result.Count) / (indices.Count - t);
                    if (Rand.NextDouble() < currentProbality)
                    {
                        result.Add(indices[t]);
                    }
                }
                return result;
            }

            /// <summary>
            /// This random generator is shared and static, and GetIndices reseeds it. Two trees
            /// queried at once use the same instance.
            /// </summary>
            internal static Random Rand = new Random();
        }
    }
}
