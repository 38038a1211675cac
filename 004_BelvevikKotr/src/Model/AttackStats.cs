using System;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Base class for attack stats which return the total units, attack, armour and speed of a army.
	/// </summary>
	[Serializable()]
	public abstract class AttackStats
	{
		#region Public Properties
		/// <summary>
		/// Total attack.
		/// </summary>
		/// <value>The attack.</value>
		public int Attack{ get; internal set; }

		/// <summary>
		/// Total armour.
		/// </summary>
		/// <value>The armour.</value>
		public int Armour{ get; internal set; }

		/// <summary>
		/// Total speed in seconds per tile for the army.
		/// </summary>
		/// <value>The speed.</value>
		public int RoundedTravelSpeed { get; internal set; }

		/// <summary>
		/// Set separately from RoundedTravelSpeed. Nothing in this class keeps the two in step.
		/// </summary>
		public double ActualTravelSpeed { get; internal set; }
			

		/// <summary>
		/// Total carry for this army.
		/// </summary>
		/// <value>The carry.</value>
		public int Carry{ get; internal set; }

		/// <summary>
		/// Total boosted attack.
		/// </summary>
		/// <value>The bonus.</value>
		public int AttackBonus{ get; internal set; }

		/// <summary>
		/// Total boosted armour.
		/// </summary>
		/// <value>The bonus.</value>
		public int ArmourBonus{ get; internal set; }

		/// <summary>
		/// Total boosted speed.
		/// </summary>
		/// <value>The bonus.</value>
		public int SpeedBonus{ get; internal set; }

		/// <summary>
		/// Total boosted carry.
		/// </summary>
		/// <value>The bonus.</value>
		public int CarryBonus{ get; internal set; } 

		/// <summary>
		/// Total attack.
		/// </summary>
		/// <value>The attack.</value>
		public int TotalAttack{ get{ return Attack + AttackBonus;} }

		/// <summary>
		/// Total armor.
		/// </summary>
		/// <value>The armour.</value>
		public int TotalArmour{ get{ return Armour + ArmourBonus;} }

		/// <summary>
		/// Total carry.
		/// </summary>
		/// <value>The carry.</value>
		public int TotalCarry{ get{ return Carry + CarryBonus;} }

		/// <summary>
		/// SpeedBonus has no total property like attack, armour and carry do. Nothing here adds it
		/// to either travel speed.
		/// </summary>
		public int Size { get; internal set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Only subclasses can construct this. All values start at zero and are filled through
		/// internal setters.
		/// </summary>
		protected AttackStats()
		{
		}
		#endregion

	}
}
