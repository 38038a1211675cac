/*
 * Tile container whose Action reports STORE instead of the base class's NOTIFY, and which adds
 * nothing else.
 */
using Belvevik.Server.Api;
using System;

namespace Belvevik.Kotr.Model.WorldMap
{
    public class StaticGrid : TileContainer
    {
		internal override GSModel.ModelAction Action
		{
			get { return ModelAction.STORE; }
		}
    }
}
