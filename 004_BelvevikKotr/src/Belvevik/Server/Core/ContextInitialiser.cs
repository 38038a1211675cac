using Belvevik.Server.Core;

namespace Belvevik.Server.Core
{
	/// <summary>
	/// Sets up a server context with its parsers, services and model pools. Implementations must
	/// populate the given ctx.
	/// </summary>
	public interface ContextInitialiser
	{
		/// <summary>
		/// Register all of the parsers in the context
		/// </summary>
		void RegisterParsers (ServerContext ctx);
		
		/// <summary>
		/// Register any services you wish to be made available to your source
		/// </summary>
		void RegisterServices (ServerContext ctx);
		
		/// <summary>
		/// Register pools of parsed data
		/// </summary>
		void RegisterModelPools (ServerContext ctx);
	}
}
