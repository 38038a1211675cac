using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.WorldMap
{
    /// <summary>
    /// The dynamic tiles (kingdoms, conquerable tiles) of one region; the whole grid is stored so
    /// the realm service can fetch it once the request has completed.
    /// </summary>
    public class DynamicGrid : TileContainer
    {
		internal override GSModel.ModelAction Action
		{
			get { return ModelAction.STORE; }
		}
    }
}
