/*
 * A tree node holds one value and a list of child nodes. Flatten collects the node and all its
 * descendants into a list with duplicates removed. The two traversals call a callback with each
 * value and its depth: post-order visits children before the parent, and pre-order visits the
 * parent first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarorel.Collections;

namespace Drarorel.ClientSDK.Core
{
    public class TreeNode<T>
    {
        public T Value;
        public List<TreeNode<T>> ChildNodes = new List<TreeNode<T>>();
        

        public List<T> Flatten()
        {
            List<T> list = new List<T>();
            list.Add(Value);
            foreach (TreeNode<T> childNode in ChildNodes)
            {
                list.AddRange(childNode.Flatten());
            }

            // Duplicates are removed with the default equality comparer at every level of the
            // recursion, not only at the root.
            return list.Distinct().ToList();
        }


        /// <summary>
        /// The root gets the given level and each child gets one more. With the default of 1, a
        /// grandchild is visited with level 3.
        /// </summary>
        public void PostOrderTraverse(Action<T, int> func, int level = 1)
        {
            PostOrderTraverseRoutine(func, this, level);
        }

        private void PostOrderTraverseRoutine(Action<T, int> func, TreeNode<T> node, int level)
        {
            foreach (TreeNode<T> child in node.ChildNodes)
            {
                PostOrderTraverseRoutine(func, child, level + 1);  
            }
            // The parent is visited only after all its subtrees, so leaves come first.
            func(node.Value, level);
        }


        public void PreOrderTraverse(Action<T, int> func)
        {
            // Pre-order always starts the root at level 1; unlike post-order, it has no parameter
            // for the starting level.
            PreOrderTraverseRoutine(func, this, 1);
        }

        private void PreOrderTraverseRoutine(Action<T, int> func, TreeNode<T> node, int level)
        {
            func(node.Value, level);
            
            foreach (TreeNode<T> child in node.ChildNodes)
            {
                PreOrderTraverseRoutine(func, child, level + 1);
            }
        }
    }
}
