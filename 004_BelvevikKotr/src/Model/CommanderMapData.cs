using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Info;
using System.Collections.Generic;
using Belvevik.Kotr.Buffs;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Pairs a commander snapshot with its map context. Alliance, Kingdom and ShrineBuffs are
	/// filled in after construction.
	/// </summary>
	public class CommanderMapData
	{
		internal CommanderMapData(CommanderInfoModel commander)
		{
			Commander = commander;
			TargetTile = commander.TargetTile;
		}

		/// <summary>
		/// Gets the alliance the commander belong to
		/// </summary>
		/// <value>The alliance.</value>
		public AllianceInfo Alliance
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets the kingom the commander is currently at.
		/// </summary>
		/// <value>The kingdom.</value>
		public KingdomInfo Kingdom
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets the list of buffs currently affecting the commander that was granted by the kingdom shrines.
		/// It defaults to null when the commander is not deployed on a kingdom.
		/// </summary>
		/// <value>The shrine buffs.</value>
		public List<BuffInfo> ShrineBuffs
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets the commander.
		/// </summary>
		/// <value>The commander.</value>
		public CommanderInfoModel Commander
		{
			get;
			private set;
		}

		/// <summary>
		/// The tile the commander is currently at
		/// </summary>
		/// <value>The target.</value>
		public Tile TargetTile
		{
			get;
			internal set;
		}
	}
}
