/*
 * Describes one chest by Uuid, id, definition and item list, with per-type item counts kept in an
 * internal dictionary. Equals and GetHashCode use only Uuid, so two Chest objects with the same
 * Uuid are equal even if their other fields differ.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class Chest
	{
	    internal Dictionary<ItemType, int> _chestItemCounts;

	    public Chest()
		{
            Items = new List<ChestItem>();
            _chestItemCounts = new Dictionary<ItemType, int>();
		}

	    public string Uuid { get; internal set; }
		public int Id { get; internal set; }
	    internal int Version { set; private get; }
        public List<ChestItem> Items { get; private set; }
        public ChestDefinition Definition { get; internal set; }

        public int GetChestItemCount(ItemType itemType)
        {
            // Item types absent from the dictionary count as 0 instead of throwing.
            return _chestItemCounts.ContainsKey(itemType) ? _chestItemCounts[itemType] : 0;
        }

        public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Exact type check, so an instance of a subclass never equals a Chest.
			if (obj.GetType () != typeof(Chest)) return false; 
			Chest other = (Chest)obj;
			return Uuid == other.Uuid;
		}
		
		public override int GetHashCode()
		{
			// A null Uuid hashes to 0, matching Equals, which treats two null Uuids as equal.
			return Uuid != null ? Uuid.GetHashCode () : 0;
		}
	}
}
