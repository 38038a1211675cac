using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.WorldMap
{
    /// <summary>
    /// The shrine and resource tiles of one load; kept in the volatile store under the request's
    /// Uid, where the conquerable tile service pops it.
    /// </summary>
    public class ShrineTileContainer : TileContainer
    {
		internal override GSModel.ModelAction Action
		{
			get { return ModelAction.VOLATILE; }
		}
    }
}
