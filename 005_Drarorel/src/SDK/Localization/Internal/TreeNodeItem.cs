/*
 * Implements a generic tree addressed by key arrays, where each node has children keyed by K and a
 * Value. A non-null Value marks a leaf; a null Value marks an inner node. AddItem creates missing
 * intermediate nodes and refuses to pass through a leaf. CanAdd checks the same rule without
 * throwing. Get, HasPath and RemoveItem walk the same path from this node. GetValues and the two
 * traversals visit the whole tree recursively.
 */
using System;
using System.Collections.Generic;
using Drarorel.SDK.Utilities;

namespace Drarorel.SDK.Localization.Internal
{
    public class TreeNodeItem<K, V>
    {
        public Dictionary<K, TreeNodeItem<K, V>> ChildNodes = new Dictionary<K, TreeNodeItem<K, V>>();
        public V Value;

        /// <summary>
        /// Only the prefix segments are checked, never the final one, so an existing item at the
        /// full path does not block adding.
        /// </summary>
        public bool CanAdd(K[] arrayKey, ref Exception ex)
        {
            var node = this;
            for (var i = 0; i < arrayKey.Length - 1; i++)
            {
                var key = arrayKey[i];
                TreeNodeItem<K, V> childNode = null;

                // Path not exists
                if (!node.ChildNodes.TryGetValue(key, out childNode))
                    // No problem to add this path
                    return true;


                // Path exists.
                //  If it's LEAF then conflict
                if (childNode.Value != null)
                {
                    // The message gives the full path, then the prefix up to the leaf. For path
                    // [a, b, c] with a leaf at a: "a.b.c Requsted path: a".
                    ex = new Exception("Attempt to create path through Leaf node " +
                                       string.Join(".", arrayKey.Select(x => x.ToString()).ToArray()) +
                                       " Requsted path: " +
                                       string.Join(".", arrayKey.SubArray(0, i + 1).Select(x => x.ToString()).ToArray())
                    );
                    return false;
                }

                node = childNode;
            }

            return true;
        }

        /// <summary>
        /// The final segment is always replaced by a new childless node. With [a, b] present,
        /// AddItem([a], v) replaces node a and loses b.
        /// </summary>
        public void AddItem(K[] arrayKey, V value)
        {
            var node = this;
            for (var i = 0; i < arrayKey.Length - 1; i++)
            {
                var key = arrayKey[i];
                TreeNodeItem<K, V> childNode = null;
                if (!node.ChildNodes.TryGetValue(key, out childNode))
                {
                    // Path not exists
                    var child = new TreeNodeItem<K, V>();
                    node.ChildNodes[key] = child;
                    node = child;
                    continue;
                }

                // Path exists.
                //  If it's LEAF then conflict
                if (childNode.Value != null)
                    throw new Exception("Attempt to create path through Leaf node " +
                                        string.Join(".", arrayKey.Select(x => x.ToString()).ToArray()) +
                                        " Requsted path: " +
                                        string.Join(".", arrayKey.SubArray(0, i + 1).Select(x => x.ToString()).ToArray())
                    );

                node = childNode;
            }

            node.ChildNodes[arrayKey.Last()] = new TreeNodeItem<K, V> {Value = value};
        }

        /// <summary>
        /// Returns false only when a prefix is missing. It returns true even if the final key was
        /// absent. The whole subtree under the final key goes.
        /// </summary>
        public bool RemoveItem(K[] arrayKey)
        {
            var node = this;
            for (var i = 0; i < arrayKey.Length - 1; i++)
            {
                var key = arrayKey[i];
                if (!node.ChildNodes.TryGetValue(key, out node))
                    return false;
            }

            node.ChildNodes.Remove(arrayKey.Last());
            return true;
        }

        /// <summary>
        /// Returns null for a missing prefix or final key. A path that runs through a leaf also
        /// gives null, because the leaf has no children.
        /// </summary>
        public TreeNodeItem<K, V> Get(K[] arrayKey)
        {
            var node = this;
            for (var i = 0; i < arrayKey.Length - 1; i++)
            {
                var key = arrayKey[i];
                if (!node.ChildNodes.TryGetValue(key, out node))
                    return null;
            }

            TreeNodeItem<K, V> lastNode;
            node.ChildNodes.TryGetValue(arrayKey.Last(), out lastNode);
            return lastNode;
        }

        /// <summary>
        /// Unlike Get, this walks every segment, including the last. It is true for inner nodes and
        /// leaves, and true for an empty path.
        /// </summary>
        public bool HasPath(K[] arrayKey)
        {
            var node = this;
            for (var i = 0; i < arrayKey.Length; i++)
            {
                var key = arrayKey[i];
                if (!node.ChildNodes.TryGetValue(key, out node))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Keys are the full paths from this node. Arrays compare by reference, so a newly built
        /// path array finds no entry; enumerate the result instead.
        /// </summary>
        public Dictionary<K[], V> GetValues()
        {
            var result = new Dictionary<K[], V>();

            PostOrderTraverse(
                (key, value, level) =>
                {
                    if (value.Value != null)
                        result.Add(key, value.Value);
                }, 1);

            return result;
        }

        public void PostOrderTraverse(Action<K[], TreeNodeItem<K, V>, int> func, int level = 1)
        {
            PostOrderTraverseRoutine(func, new K[] { }, this, 1);
        }

        /// <summary>
        /// Children are visited before their parent, and this node last. The root gets an empty key
        /// array and level 1.
        /// </summary>
        private void PostOrderTraverseRoutine(Action<K[], TreeNodeItem<K, V>, int> func, K[] key, TreeNodeItem<K, V> node, int level)
        {
            foreach (var childNode in node.ChildNodes)
            {
                // Each child gets its own copy of the path, so stored keys never share one array.
                var childKeys = new List<K>(key);
                childKeys.Add(childNode.Key);

                PostOrderTraverseRoutine(func, childKeys.ToArray(), childNode.Value, level + 1);
            }

            func.Invoke(key, node, level);
        }

        /// <summary>
        /// Each node is visited before its children, but func receives only the node's own key, not
        /// its path. The root gets default(K).
        /// </summary>
        public void PreOrderTraverse(Action<K, TreeNodeItem<K, V>, int> func)
        {
            PreOrderTraverseRoutine(func, default(K), this, 1);
        }

        private void PreOrderTraverseRoutine(Action<K, TreeNodeItem<K, V>, int> func, K key, TreeNodeItem<K, V> node, int level)
        {
            func.Invoke(key, node, level);
            foreach (var kv in node.ChildNodes)
            {
                PreOrderTraverseRoutine(func, kv.Key, kv.Value, level + 1);
            }
        }
    }
}
