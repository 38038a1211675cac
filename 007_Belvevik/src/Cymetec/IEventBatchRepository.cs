using System;
using System.Collections.Generic;

namespace Cymetec
{
	/// <summary>
	/// Describes the interface for the batch repository,
	/// </summary>
	public interface IEventBatchRepository
	{
		/// <summary>
		/// Will persist the batch, and return an identifier that can be used to retrieve the batch
		/// later on.
		/// </summary>
		/// <returns>The batch identifier.</returns>
		/// <param name="batch">The batch data.</param>
		string Persist(EventBatch batch);

		/// <summary>
		/// Retrieves a persisted batch.
		/// </summary>
		/// <returns>The persisted batch data.</returns>
		EventBatch Get(string id);

		/// <summary>
		/// Deletes a persisted batch.
		/// </summary>
		/// <param name="id">The id of the batch to delete.</param>
		void Delete(string id);

		/// <summary>
		/// Gets the collection of identifiers for persisted batches.
		/// </summary>
		/// <value>The persisted batches identifier collection.</value>
		IEnumerable<string> PersistedBatches { get; }

		/// <summary>
		/// A handler for a callback when a batch is successfully persisted.
		/// </summary>
		/// <value>The on persisted callback.</value>
		Action OnPersisted { get; set; }

		/// <summary>
		/// A handler for a callback when a batch is successfully deleted.
		/// </summary>
		/// <value>The ondeleted callback.</value>
		Action OnDeleted { get; set; }
	}
}
