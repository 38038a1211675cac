/*
 * Stores event batches as MessagePack files in Unity's persistent data folder, one file per batch,
 * named by a hex GUID plus the batch extension. The constructor checks or creates that folder and
 * counts the batch files already there. Persist, Delete, PersistedBatches and Get touch disk only
 * while that check succeeded. A running count caps stored files at a hundred, and the persisted
 * and deleted callbacks fire after each successful write or removal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cymetec.Platform.MessagePack;
using UnityEngine;

namespace Cymetec {
	public abstract class FileBasedEventBatchRepository : IEventBatchRepository {
		/// <summary>
		/// Once the running count reaches this, Persist makes no id and returns null.
		/// </summary>
		public const int MaximumPersistedBatches = 100;
		protected const string batchExtension = ".batch";

		protected string docPath;
		/// <summary>
		/// Counted from disk once in the constructor, then kept in step by Persist and Delete
		/// without a rescan.
		/// </summary>
		private int numberOfBatches;
		private string dirSeparator;
		private bool canPersist;

		public FileBasedEventBatchRepository() {
			canPersist = true;
			var documentPath = DocumentPath;
			
			if (string.IsNullOrEmpty(documentPath)) {
				canPersist = false;
			}
			else if (!Directory.Exists(documentPath)) {
				try {
					Directory.CreateDirectory(documentPath);
				}
				catch (Exception ex) {
					UnityEngine.Debug.LogWarning("Unable to create persistence folder at " + documentPath + ": " + ex.Message);
					canPersist = false;
				}
			}
			
			if(canPersist) {
				dirSeparator = "" + Path.DirectorySeparatorChar;
				numberOfBatches = Directory.GetFiles(DocumentPath, "*" + batchExtension).Length;
			}			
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
			string id = null;

			// Below the cap an id is returned even when nothing was written, because persistence
			// is off or the write threw.
			if(numberOfBatches < MaximumPersistedBatches) {
				id = Guid.NewGuid().ToString("N");

				if(canPersist) {
					byte[] data = MsgPackSerializer.SerializeObject(batch);
					try {
						File.WriteAllBytes(Path.Combine(DocumentPath, id + batchExtension), data);
						++numberOfBatches;
						
						if(OnPersisted != null) {
							OnPersisted();
						}
					} catch(IOException e) {
						UnityEngine.Debug.LogWarning("Unable to persist event batch because the disk is full or no longer writable: " + e.Message);
					}
				}
			}

			return id;
		}

		public void Delete(string id) {
			if(id != null && canPersist) {
				string fullPath = Path.Combine(DocumentPath, id + batchExtension);

				if (File.Exists(fullPath)) {
					File.Delete(fullPath);
					--numberOfBatches;

					if(OnDeleted != null) {
						OnDeleted();
					}
				} else {
					UnityEngine.Debug.LogWarning("Failed to delete nonexistent batch at [" + fullPath + "]");
				}
			}
		}

		public IEnumerable<string> PersistedBatches {
			get {
				if(canPersist) {
					foreach(string filename in Directory.GetFiles(DocumentPath, "*" + batchExtension)) {
						// Strips the extension and the folder part so callers get the bare id; a
						// full path ending in abc.batch yields abc.
						string id = filename.Replace(batchExtension, string.Empty);
						if(id.Contains(dirSeparator)) {
							id = id.Substring(id.LastIndexOf(dirSeparator) + 1);
						}
						yield return id;
					}
				}
			}
		}

		public EventBatch Get(string id)
		{
			EventBatch batch = null;
			if (canPersist)
			{
				string fullPath = Path.Combine(DocumentPath, id + batchExtension);
				if (File.Exists(fullPath))
				{
					try
					{
						batch = MsgPackSerializer.Deserialize<EventBatch>(File.ReadAllBytes(fullPath));
					}
					catch (Exception ex)
					{
						UnityEngine.Debug.LogError("Failed to load saved batch id [" + id + "]: " + ex);
					}
				}
			}
			return batch;
		}
		
		/// <summary>
		/// Cached on first read so later calls skip the Unity query.
		/// </summary>
		protected string DocumentPath
		{
			get
			{
				if (docPath == null)
				{
					// set cached string
					docPath = Application.persistentDataPath;
				}
				return docPath;
			}
		}
	}
}
