namespace Belvevik.Server.Api
{
	using Belvevik.Server.Core.Utils;
	using Belvevik.Server.Core;
    using Belvevik.Server.State;
    using Belvevik.Server.System;

	/// <summary>
	/// Base class for all services. Populates components for use by subclasses.
	/// </summary>
	public abstract class GSService
	{
        /// <summary>
        /// Components are copied from the context once, so the context's core components must be
        /// built before any service is constructed; later replacements are not seen.
        /// </summary>
        internal GSService(ServerContext _ctx)
        {
            this.Dispatcher = _ctx.Internals.ReqDispatch;
            this.Models = _ctx.Api.Models;
            this.DateTimeFactory = _ctx.Internals.DateTimeFactory;
            this.Services = _ctx.Api.Services;
            this.Errors = _ctx.Internals.ErrorHandler;
        }

        // A bit of a hack, can get around this by separating out registry into interface visible to clients and internal.
        protected GSServiceRegistry Services { get; private set; }

		protected RequestDispatcher Dispatcher { get; private set; }

        protected GSModelRegistry Models { get; private set; }

		protected ErrorHandler Errors { get; private set; }

        protected IDateTimeFactory DateTimeFactory { get; private set; }

        /// <summary>
        /// Called once per ServerContext.Tick, after the scheduler has run; does nothing unless
        /// overridden.
        /// </summary>
        internal virtual void Tick() { }
	}
}
