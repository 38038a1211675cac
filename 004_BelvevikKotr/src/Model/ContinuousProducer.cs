/*
 * Models a district that produces items continuously. It keeps the server's item count as of the
 * last modification time, together with a per-millisecond rate and a cap. ItemCount projects the
 * current amount from the time elapsed since then, without mutating the stored snapshot.
 */
using System;
using Belvevik.Server.Core.Utils;
using Belvevik.Kotr.Model.WorldMap;
using System.Collections;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model
{
	public class ContinuousProducer : District
	{
		private double _itemCount;
		private int _itemCap;
		private double _productionPerMs;
		private DateTime _dateModifiedServer;

		public ContinuousProducer(string specId, ArrayList completedUpgrades, ArrayList damagedUpgrades, int numWorkers, int workerCap, int workerEfficiency, double itemCount, int itemCap, double productionPerMs, DateTime dateModifiedServer)
			: base(
				specId,
				completedUpgrades,
				damagedUpgrades,
				numWorkers,
				workerCap,
				workerEfficiency,
				District.CONTINUOUS_PRODUCER
			)
		{
			this._dateModifiedServer = dateModifiedServer;
			this._itemCount = itemCount;
			this._itemCap = itemCap;
			this._productionPerMs = productionPerMs;
		}

		public DateTime DateModifiedLocal
		{
			get
			{
				return DateTimeUtils.ServerToLocalTime(_dateModifiedServer);
			}
		}
		
		private long MillisSinceUpdate
		{
			get
			{
				// This is the time from the modification time, converted to local time, to the
				// current UTC time from the context. It goes negative if that time lies in the
				// future.
				return (long) (KotrContext.Instance.DateTimeFactory.UtcNow - DateModifiedLocal).TotalMilliseconds;
			}
		}
    
		public double ItemCount
		{
			get
			{
				// For example, with 100 stored items, a rate of 0.001 per ms and 30000 ms elapsed,
				// the projection is 130. With a cap of 120, the cap is returned instead.
				double itemsProduced = MillisSinceUpdate * ProductionPerMs;
				double projectedItemCount = _itemCount + itemsProduced;
				if(projectedItemCount >= _itemCap)
				{
					return _itemCap;
				}
				// Below the cap, partial items are dropped, so 100.7 is reported as 100.
				return Math.Floor(projectedItemCount);
			}
		}

		/// <summary>
		/// The maximum number of items the mining facility can hold.
		/// </summary>
		/// <returns>The cap.</returns>
    	public int ItemCap
		{
			get
			{
				return _itemCap;
			}
		}

		public double ProductionPerMs
		{
			get
			{
				return _productionPerMs;
			}
		}

		public double ItemsProducedPerHour
		{
			get
			{
				// Returns the same rounded hourly figure as ProductionPerHour.
				return ProductionPerHour;
			}
		}

		/// <summary>
		/// The amount of items produced, per hour.
		/// </summary>
		/// <returns>The production per ms.</returns>
		public double ProductionPerHour
		{
			get
			{
				// Should be configured on the server
				return Math.Round(ProductionPerMs * DateTimeUtils.MILLISECONDS_IN_HOUR);
			}
		}
	}
}
