/*
 * Keeps event batches in a dictionary keyed by hex GUID for the life of the object. It offers the
 * same persist, delete, list and get operations as the file store, with no cap.
 */
using System;
using System.Collections.Generic;

namespace Cymetec {
	public class VolatileMemoryBatchRepository : IEventBatchRepository {
		private Dictionary<string, EventBatch> persistedBatches = new Dictionary<string, EventBatch>();

		public VolatileMemoryBatchRepository() {

		}

		public System.Action OnPersisted {
			get;
			set;
		}

		public System.Action OnDeleted {
			get;
			set;
		}

		public string Persist(EventBatch batch) {
			string id = Guid.NewGuid().ToString("N");
			persistedBatches[id] = batch.Clone();
			if(OnPersisted != null)	{
				OnPersisted();
			}
			return id;
		}

		public void Delete(string id) {
			if(id != null) {
				// OnDeleted still fires when the id was not stored.
				persistedBatches.Remove(id);
				if(OnDeleted != null) {
					OnDeleted();
				}
			}
		}

		public IEnumerable<string> PersistedBatches {
			get {
				// Enumerates a copy of the keys, so deleting while iterating doesn't break the
				// enumeration.
				foreach(string id in new List<string>(persistedBatches.Keys)) {
					yield return id;
				}
			}
		}

		public EventBatch Get(string id) {
			EventBatch result;
			persistedBatches.TryGetValue(id, out result);
			return result;
		}
	}
}
