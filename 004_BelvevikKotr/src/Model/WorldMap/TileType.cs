/*
 * Tile kinds with explicit hexadecimal values that are not contiguous, and 0 names no member.
 */
using System;

using Belvevik.Lumberjack;
using Belvevik.Kotr.Model.Items;

namespace Belvevik.Kotr.Model.WorldMap
{
	public enum TileType
	{
		Kingdom = 0x1,
		Environment = 0x2,
		SpawnPoint = 0x3,
		Portal = 0x06,
		Null = 0x07,
		Conquerable = 0x09,
		Block = 0x0A,
		SpawnBlock = 0x0B
	}
	
}
