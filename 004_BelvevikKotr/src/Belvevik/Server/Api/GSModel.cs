#region Namespaces

using System;

#endregion

namespace Belvevik.Server.Api
{
    /// <summary>
    ///     This class represents the abstract concept of a top-level model,
    ///     which is a piece of game state data that comes from the server
    ///     which can exist outside the context of an actor ( such as the
    ///     player or a kingdom.)
    /// 
    ///     Zones should extend this class to indicate what sort of data
    ///     they represent.
    /// </summary>
    public abstract class GSModel : IComparable<GSModel>
    {
        #region Enums

        /// <summary>
        /// The action tells the receiving side whether a parsed model is stored, announced to
        /// listeners, both, kept in the volatile store, or ignored.
        /// </summary>
        public enum ModelAction
        {
            STORE,
            NOTIFY,
            STORE_AND_NOTIFY,
            VOLATILE,
            NONE
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The comparison is reversed, so sorting puts higher-priority models first. A null
        /// argument compares as equal.
        /// </summary>
        public int CompareTo(GSModel model)
        {
            if (model == null)
            {
                return 0;
            }
            return model.Priority.CompareTo(Priority);
        }

        #endregion

        #region Model Members and Methods

        internal abstract ModelAction Action { get; }

        /// <summary>
        ///     This function resets any of the "runtime" state that should not
        ///     survive between logins so that the properties are all fresh and stale
        ///     data is not reused.  For example, if the properties are a mix of "serialized"
        ///     and "runtime" computed values ( ie. SilverPerHour is precomputed by the server
        ///     and displayed to the use, but also computed on the client to handle resource
        ///     accrual behavior) then this function notifies the system to reset the
        ///     properties which are calculated at runtime but leave intact the ones that
        ///     the server calculates.
        /// </summary>
        internal abstract void Reset();

        #endregion

		/// <summary>
		/// Tells who is relevant for the models. The smaller value tells it's the least relevant.
		/// </summary>
		internal virtual int Priority {
			get
			{
				// By default every model has the highest priority; subclasses lower it to be
				// handled later.
				return int.MaxValue;
			}
		}
    }
}
