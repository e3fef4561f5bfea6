/*
 * Provides one shared, lazily created table of stages keyed by Int16 ID; Set merges a batch
 * through Add, which skips IDs already present, and lookups read from the same table.
 */
using System;
using Drarorel.Multiplayer.Game;
using Drarorel.Collections;
using Drarorel.Multiplayer.Client;

namespace Drarorel.Multiplayer.Client.Definitions
{
    public class StageDef
    {
        private static StageDef instance = null;
        private SyncTable<Int16, Stage> items;

        private StageDef()
        {
            items = new SyncTable<Int16, Stage>();
        }

        public static StageDef Instance
        {
            get
            {
                return instance ?? (instance = new StageDef());
            }
        }

        public void Add(Stage item)
        {
            if (!items.ContainsKey(item.ID))
            {
                items.Add(item.ID, item);
            }
        }

        /// <summary>
        /// Existing stages are kept: this merges rather than clears, so calling it twice with
        /// overlapping IDs leaves the first versions.
        /// </summary>
        public void Set(Collection<Stage> stages)
        {
            for (int i = 0; i < stages.Count; i++)
            {
                Add(stages[i]);
            }
        }

        public Stage GetItemById(Int16 id)
        {
            return items.GetValue(id);
        }

        public Collection<Stage> GetAllItems()
        {
            return items.Values;
        }
    }
}
