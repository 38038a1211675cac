/*
 * Outcome of one craft attempt, with VOLATILE as its model action. MaterialLost is nullable, so a
 * result can carry no material figure at all.
 */
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.Items
{
	public class CraftResult : GSModel
	{
		internal CraftResult()
		{
		}

		internal override ModelAction Action
		{
			get { return ModelAction.VOLATILE; }
		}
		internal int XpGained { set; get; }
		internal string ResourceId { set; get; }
		internal int Cost { set; get; }

		public bool CraftSuccessful { get; internal set; }

		public int? MaterialLost { get; internal set; }

		internal override void Reset()
		{
		}
	}
}
