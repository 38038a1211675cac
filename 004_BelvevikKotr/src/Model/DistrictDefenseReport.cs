/*
 * Carries a district defence outcome for one commander: XP gained and whether an attack happened,
 * settable only internally.
 */
namespace Belvevik.Kotr.Model
{
	public class DistrictDefenseReport
	{
		public DistrictDefenseReport ()
		{
		}
		
		public int CommanderId {
			get;
			internal set;
		}
		
		public int XpGained {
			get;
			internal set;
		}
		
		public bool WasAttacked {
			get;
			internal set;
		}
	}
}
