/*
 * Base for response events carrying an optional list of KOTRError, where a null or empty list
 * means success.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Belvevik.RoboPuppy;
using Belvevik.Server.Events;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Context.Events
{
    [Serializable]
	public abstract class ResponseEvent : Belvevik.RoboPuppy.Event
	{
	    public ResponseEvent(string eventId, List<KOTRError> errors) : base(eventId)
	    {
	        ErrorList = errors;
	    }

		/// <summary>
		/// Passes a null error list, so events built this way report no error and FirstError is
		/// null.
		/// </summary>
		public ResponseEvent(string eventId) : this(eventId, null)
		{
		}

	    public List<KOTRError> ErrorList { get; protected set; }

        /// <summary>
        /// The first error in the list, or null when there are none.
        /// </summary>
        public KOTRError FirstError
	    {
	        get
	        {
	            if (HasAnyErrors())
	            {
	                return ErrorList[0];
	            }
	            return null;
	        }
	    }

	    private bool HasAnyErrors()
	    {
	        return ErrorList != null && ErrorList.Count > 0;
	    }

	    /// <summary>
	    /// True when the list holds at least one error; virtual so subclasses can decide failure
	    /// another way.
	    /// </summary>
	    public virtual bool Error
	    {
	        get { return HasAnyErrors(); }
	    }
	}
}
