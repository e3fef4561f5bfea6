/*
 * Holds one language's strings as a tree of path segments; each leaf carries an
 * EditorLanguageStringItem. String-key lookups split the key on the instance delimiter. Adding
 * from an item, or building with FromReadOnlyLanguage, always splits on '.'. Tree is not set by
 * the constructor, so it must be assigned before any lookup or add. GetFlattened and
 * ToReadOnlyLanguage turn the tree back into a flat map or a nested CustomTable.
 */
using System;
using System.Collections.Generic;
using Drarorel;
using Drarorel.Collections;
using Drarorel.Multiplayer.Languages;
using Drarorel.SDK.Localization.Internal;
using Drarorel.SDK.Utilities;

namespace Drarorel.SDK.Localization.Internal
{
    public class LanguageData
    {
        public const char CONSOLE_KEY_DELIMITER = '.';
        private char delimiter;
        public TreeNodeItem<string, EditorLanguageStringItem> Tree;

        public LanguageData(char delimiter)
        {
            this.delimiter = delimiter;
        }

        public Dictionary<string, string> GetFlattened(char delimiter)
        {
            return GetFlattened(Tree, string.Empty, delimiter);
        }


        /// <summary>
        /// Only nodes without children count as leaves here. An empty inner node (Value null) is
        /// skipped.
        /// </summary>
        private Dictionary<string, string> GetFlattened(TreeNodeItem<string, EditorLanguageStringItem> tree, string parentKey, char delimiter)
        {
            var result = new Dictionary<string, string>();
            foreach (var kv in tree.ChildNodes)
            {
                // The first level gets no leading delimiter. Under the root, child "menu" yields
                // "menu", and its child "title" yields "menu/title" when the delimiter is '/'.
                var newKey = parentKey != string.Empty ? parentKey + delimiter + kv.Key : parentKey + kv.Key;

                if (kv.Value.ChildNodes.Count > 0)
                {
                    var flattenedChild = GetFlattened(kv.Value, newKey, delimiter);
                    foreach (var vkv in flattenedChild)
                        result[vkv.Key] = vkv.Value;
                }
                else if (kv.Value.Value != null)
                    result[newKey] = kv.Value.Value.Value;
            }
            return result;
        }

        public static LanguageData FromReadOnlyLanguage(CustomTable table)
        {
            var flattened = table.Flatten();
            // The instance delimiter becomes '/', even though the tree is built from '.'-split
            // keys. An item with key "menu.title" sits at path [menu, title], so
            // GetValue("menu/title") finds it and GetValue("menu.title") does not.
            var lang = new LanguageData('/');

            var root = lang.Tree = new TreeNodeItem<string, EditorLanguageStringItem>();
            foreach (var elem in flattened)
                root.AddItem(elem.Key.Split('.'),
                    new EditorLanguageStringItem {Key = elem.Key, Value = elem.Value.ToString()});


            return lang;
        }


        public string GetValue(string key)
        {
            var item = Tree.Get(key.Split(delimiter));
            // Returns null both for a missing path and for an inner node, whose Value is null.
            return (item == null || item.Value == null) ? null : item.Value.Value;
        }

        public EditorLanguageStringItem GetTranslationItem(string key)
        {
            return GetTranslationItem(key.Split(delimiter));
        }

        public EditorLanguageStringItem GetTranslationItem(string[] key)
        {
            var item = Tree.Get(key);
            return item != null ? item.Value : null;
        }

        public bool Has(string key)
        {
            // Unlike GetValue, this is true for inner nodes as well as leaves.
            return Tree.HasPath(key.Split(delimiter));
        }

        public bool IsNode(string key)
        {
            var node = Tree.Get(key.Split(delimiter));
            // Only nodes with children count. An empty node created by AddNode has none, so IsNode
            // returns false for it.
            return (node == null) ? false : node.ChildNodes.Count > 0;
        }

        public void Add(string[] key, string value)
        {
            // The stored item key is always joined with '.', whatever the instance delimiter is:
            // ["menu","title"] becomes "menu.title".
            var actualKey = string.Join(CONSOLE_KEY_DELIMITER.ToString(), key);
            Tree.AddItem(key, new EditorLanguageStringItem {Key = actualKey, Value = value});
        }

        public void Add(EditorLanguageStringItem value)
        {
            // Throws from AddItem if a prefix of the path is already a leaf. CanAdd runs the same
            // leaf check without throwing.
            Tree.AddItem(value.Key.Split('.'), value);
        }

        public bool CanAdd(EditorLanguageStringItem value, ref Exception ex)
        {
            return Tree.CanAdd(value.Key.Split('.'), ref ex);
        }

        public void AddNode(string[] key)
        {
            Tree.AddItem(key, null);
        }

        public void RemoveKey(string[] key)
        {
            // RemoveKey and RemoveNode behave the same: both drop the whole subtree at the last
            // segment.
            Tree.RemoveItem(key);
        }

        public void RemoveNode(string[] key)
        {
            Tree.RemoveItem(key);
        }

        public EditorLanguageStringItem[] ToEditorLanguage()
        {
            return Tree.GetValues().Values.ToArray<EditorLanguageStringItem>();
        }

        public CustomTable ToReadOnlyLanguage()
        {
            return ToCustomTable(Tree);
        }

        private CustomTable ToCustomTable(TreeNodeItem<string, EditorLanguageStringItem> tree)
        {
            var ret = new CustomTable();
            foreach (var kv in tree.ChildNodes)
            {
                // A null Value marks an inner node, which becomes a nested table. An empty node
                // added by AddNode therefore becomes an empty CustomTable.
                if (kv.Value.Value == null) //Node
                    ret[kv.Key.ToString()] = ToCustomTable(kv.Value);
                else //Leaf
                    ret[kv.Key.ToString()] = kv.Value.Value.Value;
            }

            return ret;
        }
    }
}
