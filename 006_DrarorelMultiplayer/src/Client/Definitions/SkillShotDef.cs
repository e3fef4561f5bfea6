/*
 * Holds a single lazily created registry of skill shots keyed by Int16 ID, filled through Add or
 * Set and read by ID or as a whole; entries are never removed or replaced.
 */
using System;
using Drarorel.Multiplayer.Game;
using Drarorel.Collections;
using Drarorel.Multiplayer.Client;

namespace Drarorel.Multiplayer.Client.Definitions
{
    public class SkillShotDef
    {
        private static SkillShotDef instance = null;
        private SyncTable<Int16, SkillShot> items;

        private SkillShotDef()
        {
            items = new SyncTable<Int16, SkillShot>();
        }

        public static SkillShotDef Instance
        {
            get
            {
                return instance ?? (instance = new SkillShotDef());
            }
        }

        public void Add(SkillShot item)
        {
            // An ID already present keeps its first skill shot.
            if (!items.ContainsKey(item.ID))
            {
                items.Add(item.ID, item);
            }
        }

        public void Set(Collection<SkillShot> items)
        {
            // Here items is the parameter, which hides the field; Add still writes to the field.
            for (int i = 0; i < items.Count; i++)
            {
                Add(items[i]);
            }
        }

        public SkillShot GetItemById(Int16 id)
        {
            return items.GetValue(id);
        }

        public Collection<SkillShot> GetAllItems()
        {
            return items.Values;
        }
    }
}
